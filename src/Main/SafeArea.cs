/*
 * Gives the screen rectangle UI should fit inside, which is the whole screen while no ISafeArea
 * provider is set, and stretches a RectTransform to a given rectangle.
 */
namespace Main {


public class SafeArea
{
	protected static ISafeArea _safeArea;

	static SafeArea()
	{
		_safeArea = null;
	}

	static public UnityEngine.Rect GetSafeArea()
	{
	  if( _safeArea != null )
	  {
		return _safeArea.GetSafeArea();
	  }

	  var defaultArea = new UnityEngine.Rect(0f, 0f, UnityEngine.Screen.width, UnityEngine.Screen.height);

	  return defaultArea;
	}

	static public void ApplySafeArea(UnityEngine.RectTransform panel, UnityEngine.Rect area)
	{
	  var anchorMin = area.position;
	  var anchorMax = area.position + area.size;
	  // Pixels become screen fractions: on a 1080-wide screen, an area starting at x 40 gives
	  // anchorMin.x 40/1080 ≈ 0.037.
	  anchorMin.x /= UnityEngine.Screen.width;
	  anchorMin.y /= UnityEngine.Screen.height;
	  anchorMax.x /= UnityEngine.Screen.width;
	  anchorMax.y /= UnityEngine.Screen.height;
	  panel.anchorMin = anchorMin;
	  panel.anchorMax = anchorMax;
	}
}

}
