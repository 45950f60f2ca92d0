// Stand-in for the Unity engine: UnityEngine.EventSystems (UIBehaviour, EventSystem with its UI raycast, pointer events).
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Only the rect test and raycastTarget decide a hit in this stub; Unity's GraphicRaycaster
    /// also asks Graphic.Raycast, so a CanvasGroup that blocks no raycasts, or a mask, can drop a
    /// graphic there but not here.
    /// </summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class BaseEventData
    {
        readonly EventSystem _eventSystem;
        public BaseEventData(EventSystem eventSystem) { _eventSystem = eventSystem; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public int pointerId { get; set; } = -1;
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public InputButton button { get; set; }
        public int clickCount { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public int sortingOrder;
        public int depth;
        public Vector2 screenPosition;
    }

    // Raycasts go to every graphic that is drawn on an active canvas and is a raycast target, as a GraphicRaycaster on
    // each canvas would do. Topmost first: higher sorting order, then later in the hierarchy.
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        protected override void OnEnable() { if (current == null) current = this; }
        protected override void OnDisable() { if (current == this) current = null; }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var canvas in FindObjectsOfType<Canvas>())
            {
                if (!canvas.isActiveAndEnabled || !canvas.isRootCanvas) continue;
                var depth = 0;
                foreach (var g in canvas.GetComponentsInChildren<Graphic>())
                {
                    depth++;
                    if (g.isActiveAndEnabled && g.raycastTarget && g.Contains(canvas, eventData.position))
                        raycastResults.Add(new RaycastResult { gameObject = g.gameObject, sortingOrder = g.canvas.sortingOrder, depth = depth, screenPosition = eventData.position });
                }
            }
            raycastResults.Sort((a, b) => a.sortingOrder != b.sortingOrder ? b.sortingOrder.CompareTo(a.sortingOrder) : b.depth.CompareTo(a.depth));
        }
    }
}
