/*
 * Builds the terms screen as a canvas holding the terms box. Agreeing raises InvokeComplete with
 * true. A link opens an in-app web view for its URL, and that view is destroyed when it reports
 * close.
 */
using mg.Event;
using UnityEngine;

//
// 利用規約ビューの制御
//
namespace Main
{
    public class TermsView : MonoBehaviour
    {
        //--------------------------------------------------------------
        // inspector
        //--------------------------------------------------------------
        [SerializeField]
        protected UICanvas _canvasPrefab;
        [SerializeField]
        protected UITermsBox _termsPrefab;
        [SerializeField]
        protected WebView _webViewPrefab;

        //--------------------------------------------------------------
        // EventHandler
        //--------------------------------------------------------------
        public event EventHandler<bool> InvokeComplete = (bool a) => { };

        //--------------------------------------------------------------
        // messages, lifecycle
        //--------------------------------------------------------------
        private void Start()
        {
            UICanvas canvas = Instantiate(_canvasPrefab, transform);
            UITermsBox terms = Instantiate(_termsPrefab, canvas.container);

            // Only true is ever raised here. The event starts with an empty handler, so it can be
            // raised with no subscribers.
            terms.InvokeAgree += () => InvokeComplete(true);
            terms.InvokeWebView += (string url) => _ShowWebView(url);
        }


        protected void _ShowWebView(string url)
        {
            // A new web view is created for each link, parented to this view rather than the
            // canvas. Its own close handler removes it.
            WebView webView = Instantiate(_webViewPrefab, transform);
            webView.url = url;
            webView.InvokeClose += () =>
            {
                Destroy(webView.gameObject);
            };
        }
    }
}
