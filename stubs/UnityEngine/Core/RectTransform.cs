// Stand-in for the Unity engine: RectTransform (anchors, pivot and size; the rect follows the parent's rect).
using System;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        Vector2 _anchorMin = new Vector2(0.5f, 0.5f), _anchorMax = new Vector2(0.5f, 0.5f), _pivot = new Vector2(0.5f, 0.5f);
        Vector2 _sizeDelta = new Vector2(100f, 100f);
        Vector2 _anchoredPosition;
        float _z;

        internal RectTransform() { }

        public Vector2 anchorMin { get { return _anchorMin; } set { _anchorMin = value; } }
        public Vector2 anchorMax { get { return _anchorMax; } set { _anchorMax = value; } }
        public Vector2 pivot { get { return _pivot; } set { _pivot = value; } }
        public Vector2 sizeDelta { get { return _sizeDelta; } set { _sizeDelta = value; } }

        // The parent's rect, or the screen for a root (a canvas).
        Rect ParentRect
        {
            get
            {
                var p = parent as RectTransform;
                return p != null ? p.rect : new Rect(-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height);
            }
        }
        Vector2 AnchorReference
        {
            get
            {
                var r = ParentRect;
                return new Vector2(r.x + r.width * Mathf.Lerp(_anchorMin.x, _anchorMax.x, _pivot.x),
                                   r.y + r.height * Mathf.Lerp(_anchorMin.y, _anchorMax.y, _pivot.y));
            }
        }
        // The anchored position is kept; the local position follows from it and the parent's rect.
        public Vector2 anchoredPosition { get { return _anchoredPosition; } set { _anchoredPosition = value; } }
        public override Vector3 localPosition
        {
            get { var a = AnchorReference + _anchoredPosition; return new Vector3(a.x, a.y, _z); }
            set { _anchoredPosition = (Vector2)value - AnchorReference; _z = value.z; }
        }
        public Rect rect
        {
            get
            {
                var p = ParentRect;
                var size = new Vector2(p.width * (_anchorMax.x - _anchorMin.x), p.height * (_anchorMax.y - _anchorMin.y)) + _sizeDelta;
                return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
            }
        }
        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(_sizeDelta, _pivot); }
            set
            {
                var d = value - offsetMin;
                _sizeDelta -= d;
                anchoredPosition += Vector2.Scale(d, Vector2.one - _pivot);
            }
        }
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(_sizeDelta, Vector2.one - _pivot); }
            set
            {
                var d = value - offsetMax;
                _sizeDelta += d;
                anchoredPosition += Vector2.Scale(d, _pivot);
            }
        }
        public void GetWorldCorners(Vector3[] corners)
        {
            // A null array or one shorter than four throws here; Unity logs an error and returns
            // instead.
            var r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin)); corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax)); corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }

        internal override void CopyFrom(Transform t)
        {
            base.CopyFrom(t);
            if (t is RectTransform r) { _anchorMin = r._anchorMin; _anchorMax = r._anchorMax; _pivot = r._pivot; _sizeDelta = r._sizeDelta; _anchoredPosition = r._anchoredPosition; _z = r._z; }
        }
    }
}
