namespace Main
{
    /// <summary>
    /// The ISafeArea that SafeArea asks: the area the engine reports free of notches and bars (Screen.safeArea).
    /// Install sets it as SafeArea's hook, so UICanvas and UIWebBox lay out within it.
    /// </summary>
    public class ScreenSafeArea : SafeArea, ISafeArea
    {
        public static void Install()
        {
            _safeArea = new ScreenSafeArea();
        }

        UnityEngine.Rect ISafeArea.GetSafeArea()
        {
            return UnityEngine.Screen.safeArea;
        }
    }
}
