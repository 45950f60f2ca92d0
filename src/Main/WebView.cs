/*
 * Builds a canvas with header and footer covers shown and puts a web box in it. url and Closable
 * pass straight to the box, and the box's close is raised again as InvokeClose.
 */
using mg.Event;
using UnityEngine;

namespace Main {
	public class WebView : MonoBehaviour {
		#region inspector
		[SerializeField]
		protected UICanvas _canvasPrefab;
		[SerializeField]
		protected UIWebBox _webBoxPrefab;
		#endregion
	
		#region field
		protected UIWebBox _webBox;
		#endregion
	
		#region property
		public event EventHandler InvokeClose = delegate {};
		public string url {
			set { _webBox.url = value; }
		}
		#endregion
	
		/// <summary>
		/// This and url work only after Awake has created _webBox.
		/// </summary>
		public WebView Closable(bool active)
		{
			_webBox.Closable(active);
			return this;
		}

		void Awake() {
			var canvas = Instantiate(_canvasPrefab, transform)
				.VisibleHeader(true)
				.VisibleFooter(true);

			_webBox = Instantiate(_webBoxPrefab, canvas.container);
			_webBox.InvokeClose += delegate
			{
				InvokeClose();
			};
		}
	}
}
