// Stand-in for the Unity engine: UI graphics (Graphic, MaskableGraphic, Text, Image, RawImage) and Canvas.
// Text on the screen is the console: a Text prints `[text Name] value` when it changes while shown, and when it is shown.
using System;
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum HorizontalWrapMode { Wrap, Overflow }

    // A root canvas (not under another canvas) covers the whole screen: it drives its RectTransform to the screen size.
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] int _sortingOrder;

        public int sortingOrder { get { return _sortingOrder; } set { _sortingOrder = value; } }
        public bool isRootCanvas { get { var p = transform.parent; return p == null || p.GetComponentInParent<Canvas>() == null; } }

        void OnEnable()
        {
            if (!isRootCanvas) return;
            var rt = (RectTransform)transform;
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = Vector2.zero;
            rt.anchoredPosition = Vector2.zero;
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color _color = Color.white;
        [SerializeField] bool _raycastTarget = true;
        // The alpha the canvas renderer multiplies in (CrossFadeAlpha); not the color's.
        [NonSerialized] float _rendererAlpha = 1f;
        [NonSerialized] Coroutine _fade;

        public virtual Color color { get { return _color; } set { _color = value; } }
        public virtual bool raycastTarget { get { return _raycastTarget; } set { _raycastTarget = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

        // Tweens the renderer alpha over time on this graphic; an inactive graphic jumps to the end, as in Unity.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            if (_fade != null) StopCoroutine(_fade);
            _fade = null;
            if (!gameObject.activeInHierarchy || duration <= 0f) { _rendererAlpha = alpha; return; }
            _fade = StartCoroutine(Fade(_rendererAlpha, alpha, duration, ignoreTimeScale));
        }

        IEnumerator Fade(float from, float to, float duration, bool ignoreTimeScale)
        {
            for (float t = 0f; t < duration; )
            {
                t += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                _rendererAlpha = Mathf.Lerp(from, to, t / duration);
                yield return null;
            }
            _fade = null;
        }

        // Whether a screen point falls in this graphic's rect, mapping the screen onto the root canvas's rect.
        internal bool Contains(Canvas root, Vector2 screenPoint)
        {
            var rootRt = (RectTransform)root.transform;
            var r = rootRt.rect;
            var p = new Vector2(r.x + screenPoint.x / Screen.width * r.width, r.y + screenPoint.y / Screen.height * r.height);
            var corners = new Vector3[4];
            rectTransform.GetWorldCorners(corners);
            var a = rootRt.InverseTransformPoint(corners[0]);
            var b = rootRt.InverseTransformPoint(corners[2]);
            return p.x >= Mathf.Min(a.x, b.x) && p.x <= Mathf.Max(a.x, b.x) && p.y >= Mathf.Min(a.y, b.y) && p.y <= Mathf.Max(a.y, b.y);
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] string _text = "";
        [SerializeField] FontStyle _fontStyle;
        [SerializeField] HorizontalWrapMode _horizontalOverflow;

        public virtual string text
        {
            get { return _text; }
            set
            {
                value = value ?? "";
                if (_text == value) return;
                _text = value;
                if (_enabledCalled && gameObject.activeInHierarchy) Show();
            }
        }
        public FontStyle fontStyle { get { return _fontStyle; } set { _fontStyle = value; } }
        public HorizontalWrapMode horizontalOverflow { get { return _horizontalOverflow; } set { _horizontalOverflow = value; } }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (_text.Length > 0) Show();
        }

        void Show() { Engine.Show("text " + gameObject.name, _text); }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite _sprite;
        [SerializeField] bool _preserveAspect;

        public Sprite sprite { get { return _sprite; } set { _sprite = value; } }
        public bool preserveAspect { get { return _preserveAspect; } set { _preserveAspect = value; } }

        // The rect takes the sprite's size in canvas units (sprite and canvas both at 100 pixels per unit).
        public void SetNativeSize()
        {
            if (_sprite == null) return;
            var ppu = _sprite.pixelsPerUnit / 100f;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(_sprite.rect.width / ppu, _sprite.rect.height / ppu);
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture _texture;

        public Texture texture { get { return _texture; } set { _texture = value; } }
    }
}
