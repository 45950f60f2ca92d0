/*
 * Returns true when any raycaster of the current EventSystem hits something at the given screen
 * point.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace fentedor.Util
{
    public class InputUtil
    {
        public static bool HitTestUI(Vector2 screenPoint)
        {
            var data = new PointerEventData(EventSystem.current);
            data.position = screenPoint;
            var results = new System.Collections.Generic.List<RaycastResult>();
            EventSystem.current.RaycastAll(data,results);
            return results.Count > 0;
        }
    }
}
