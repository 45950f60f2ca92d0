/*
 * Slides a camera panel in and reads QR codes from a webcam feed, reporting the first text read
 * through InvokeQR. Start asks for camera permission on mobile and stops if it is refused;
 * otherwise it calls StartQRReader, which shows the camera texture in the child RawImage and reads
 * it every frame. A successful read disables the component and stops the reader before raising the
 * event. The close button made in Awake calls Hide, which stops the reader, slides the panel out,
 * raises InvokeClose and destroys the object.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using fentedor.Util;
using mg.Event;
using fentedor.Dialog;

namespace Main
{
	public class UICouponQRBox : MonoBehaviour
	{
		public event mg.Event.EventHandler<string> InvokeQR = (string text) => {};
		public event mg.Event.EventHandler InvokeClose = () => {};

		[SerializeField] protected Transform _closeButtonContainer;
		[SerializeField] protected GameObject _closeButtonPrefab;

		protected WebCamTexture _webCamTexture;
		protected IDisposable _webCamUpdateDisposable;
		/// <summary>
		/// Set by the first Hide call and never cleared, because the panel is destroyed after that
		/// call.
		/// </summary>
		protected bool _hiding;

		public void Show()
		{
			iTween.MoveFrom(gameObject, iTween.Hash(
				"y", -960,
				"time", 0.6f));
		}

		public void Hide()
		{
			// Only the first call closes; the panel is already on its way out after it.
			if (_hiding) {
				return;
			}
			_hiding = true;
			_StopQRReader();

			// The slide-out starts 0.1 s after Hide. The panel moves to y = -960 over 0.4 s, and
			// Destroy gets the same 0.4 s delay so the object is removed when the slide ends.
			Observable.Timer(TimeSpan.FromSeconds(0.1f)).Subscribe(_ => {
				const float time = 0.4f;
				iTween.MoveTo(gameObject, iTween.Hash(
					"y", -960,
					"time", time));
				InvokeClose();
				Destroy(gameObject, time);
			});
		}

		public void StartQRReader()
		{
			if (!Application.HasUserAuthorization(UserAuthorization.WebCam)) {
				Debug.LogWarning("* invalid auhthorization webcam");
				return;
			}

			WebCamDevice[] devices = WebCamTexture.devices;
			// Asks the first listed camera for 320x320 at 30 fps; the device may deliver a
			// different size.
			var webCamTexture = new WebCamTexture(devices[0].name, 320, 320, 30);
			webCamTexture.Play();
			_webCamTexture = webCamTexture;

 			RawImage rawImage = GetComponentInChildren<RawImage>();
			if (Application.isMobilePlatform) {
                // iOS端末で用いる調整
                Vector3 eulerAngles = rawImage.transform.eulerAngles;
                eulerAngles.y = 180f;
                eulerAngles.z = -90f;
                rawImage.transform.eulerAngles = eulerAngles;
            }
   			rawImage.texture = webCamTexture;

            // The reader runs every frame until a read succeeds. The subscription is kept so
            // _StopQRReader can end it, and AddTo also ends it if the panel is destroyed.
            _webCamUpdateDisposable = this.UpdateAsObservable()
                .Subscribe(_ => {
                    // QRリーダー
                    string text = QRUtil.Read(webCamTexture);
                    // 読み取りに成功
                    if (!String.IsNullOrEmpty(text)) {
                        // 自身を無効化
                        enabled = false;
                        // リーダー破棄
                        _StopQRReader();
                        // 通知
						InvokeQR(text);
                    }
                })
                .AddTo(this);
		}

		/// <summary>
		/// The camera texture is stopped and destroyed. Both fields are set to null, so calling
		/// this twice is harmless.
		/// </summary>
		protected void _StopQRReader()
		{
            if (_webCamUpdateDisposable != null) {
                _webCamUpdateDisposable.Dispose();
            }
            _webCamUpdateDisposable = null;

            if (null != _webCamTexture) {
                _webCamTexture.Stop();
                Destroy(_webCamTexture);
            }
            _webCamTexture = null;
		}

		private void Awake()
		{
			Button button = Instantiate(_closeButtonPrefab, _closeButtonContainer).GetComponent<Button>();
			RectTransform rectTransform = button.GetComponent<RectTransform>();
			rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
			rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
			rectTransform.localPosition = Vector3.zero;

			button.onClick.AddListener(() => {
				Hide();
			});
		}

		private void OnEnable()
		{
			if (null != _webCamTexture) {
				_webCamTexture.Play();
			}
		}

        /// <summary>
        /// Permission is requested only on mobile; on other platforms StartQRReader checks
        /// authorization itself and returns with a warning if it is missing.
        /// </summary>
        private IEnumerator Start()
        {
            if (Application.isMobilePlatform && !Application.HasUserAuthorization(UserAuthorization.WebCam))
            {
                yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);
                if (!Application.HasUserAuthorization(UserAuthorization.WebCam))
                {
                    Debug.LogWarning("* false UserAuthorization.WebCam");

					AlertDialog.Builder().Title("カメラが有効になっていません")
						.Message("「設定」からカメラを有効にしてください").Build();
					yield break;
                }
            }

			StartQRReader();
        }

		private void OnDisable()
		{
			if (null != _webCamTexture) {
				_webCamTexture.Stop();
			}

		}
	}
}
