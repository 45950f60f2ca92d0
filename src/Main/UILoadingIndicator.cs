/*
 * Cycles the loading image through a sprite list every 0.1 seconds, and can show or hide a
 * blocking image.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Main
{
    public class UILoadingIndicator : MonoBehaviour 
    {
		#region inspector
		[SerializeField]
		protected Image _blockImage;
		[SerializeField]
		protected Sprite[] _loadingSprite;
		#endregion

		#region field
		protected Image _loadingImage;
		#endregion

		#region property
		public bool blockScreen {
			set { _blockImage.gameObject.SetActive(value); }
		}
		#endregion

        void Start()
        {
            _loadingImage = GameObject.Find("LoadingImage").GetComponent<Image>();
            var index = 0;
            var max   = _loadingSprite.Length;

            Observable.Interval(System.TimeSpan.FromSeconds(0.1f)).Subscribe(_ =>
            {
                // The index advances before use, so with 4 sprites the order is 1, 2, 3, 0. AddTo
                // ends the interval when this object is destroyed.
                index = ++index % max;
                _loadingImage.sprite = _loadingSprite[index];
            }).AddTo(gameObject);
        }
    }
}
