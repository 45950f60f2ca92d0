/*
 * Wraps a Canvas that has a content panel fitted to the screen's safe area and two cover strips
 * sized to fill the gaps above and below it. Awake hides both covers. Callers toggle them with the
 * chainable VisibleHeader and VisibleFooter and add their content under container.
 */
using UnityEngine;

namespace Main
{
    [RequireComponent(typeof(Canvas))]
    public class UICanvas : MonoBehaviour
    {
		#region inspector
		[SerializeField]
		protected RectTransform _panel;
		[SerializeField]
		protected RectTransform _headerCover;
		[SerializeField]
		protected RectTransform _footerCover;
		#endregion

        #region field
        protected Canvas _canvas;

        public UICanvas VisibleFooter(bool b)
        {
            _footerCover.gameObject.SetActive(b);
            return this;
        }

        public UICanvas VisibleHeader(bool b)
        {
            _headerCover.gameObject.SetActive(b);
            return this;
        }
        #endregion

        #region property
        public int sortingOrder
        {
            get
            {
                return _canvas.sortingOrder;
            }
            set
            {
                _canvas.sortingOrder = value;
            }
        }

        public RectTransform container
        {
            get { return _panel; }
        }
        #endregion

        void Awake()
        {
            _canvas = GetComponent<Canvas>();
            VisibleFooter(false);
            VisibleHeader(false);
        }

        void Start()
        {
            var rect = SafeArea.GetSafeArea();
            SafeArea.ApplySafeArea(_panel, rect);

            // Converts screen pixels to panel units; a lossy scale of 0.5 gives 2 units per pixel.
            var unitsPerPixel = 1f / _panel.lossyScale.y;

            var footerCoverSize = _footerCover.sizeDelta;
            // The footer cover spans from the screen bottom up to the safe area's lower edge,
            // which is rect.y pixels.
            footerCoverSize.y = rect.y * unitsPerPixel;
            _footerCover.sizeDelta = footerCoverSize;

            var headerCoverSize = _headerCover.sizeDelta;
            // The header cover spans from the safe area's top to the screen top. A 2436-pixel
            // screen with rect.y 102 and height 2202 gives 132 pixels.
            headerCoverSize.y = (Screen.height - rect.height - rect.y) * unitsPerPixel;
            _headerCover.sizeDelta = headerCoverSize;
        }
    }
}
