namespace Main
{
    /// <summary>
    /// The screen area free of notches and bars.
    /// </summary>
    public interface ISafeArea
    {
        UnityEngine.Rect GetSafeArea();
    }
}
