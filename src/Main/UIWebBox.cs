/*
 * Opens a web view below a header and answers messages from its page. Parse turns a
 * slash-separated message into JSON, and ToEvaluateJS wraps that JSON in a call to a window
 * function named after the method; Start evaluates that call back in the page. Start also fits the
 * view between the header and the safe area, then loads the URL.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using System;
using System.Collections;
using Main;
using mg.Event;
using SimpleJSON;

namespace Main
{
    public static class WebViewJavaScript
    {
        public static JSONNode Parse(string message)
        {
            // Example: "Ready/userToken" yields {"method":"Ready","userToken":<current token>};
            // keys after the first segment other than userToken are ignored.
            var split = message.Split('/');

            var json = new JSONObject();
            json.Add("method", split[0]);

            for (int i = 1, l = split.Length; i < l; i++)
            {
                var val = split[i];
                switch (val)
                {
                    case "userToken":
                        json.Add(val, App.instance.user.userToken);
                        break;
                }
            }

            return json;
        }

        public static string ToEvaluateJS(JSONNode json)
        {
            var onMethod = "window.on" + json["method"].Value;
            // Backslashes are doubled before quotes are escaped, so the JSON fits inside the
            // single-quoted argument; the example above becomes window.onReady('{...}').
            var escaped = json.ToString().Replace("\\", "\\\\").Replace("'", "\\'");
            return onMethod + "('" + escaped + "')";
        }
    }

    public class UIWebBox : MonoBehaviour
    {
        [SerializeField] protected string _url;
        [SerializeField] protected UIHeader _headerPrefab;

        protected WebViewObject _webViewObject;
        protected UIHeader _header;
        public event mg.Event.EventHandler InvokeClose = () => { };

        public string url
        {
            get { return _url; }
            set { _url = value; }
        }

        public UIWebBox Closable(bool active)
        {
            // _header is created in Awake, so this works only after Awake has run.
            _header.SetActiveLeftButton(active);
            return this;
        }

        // Lifecycle

        void Awake()
        {
            _header = Instantiate(_headerPrefab, this.transform)
                .LeftButton("戻る", true, () =>
                {
                    InvokeClose();
                },
                true);
        }

        IEnumerator Start()
        {
            var webViewObject = this.gameObject.AddComponent<WebViewObject>();
            webViewObject.Init(
                msg =>
                {
                    Debug.Log("MSG : " + msg);
                    // Any failure in parsing or building the reply is logged as a warning instead
                    // of leaving the callback.
                    try
                    {
                        var json = WebViewJavaScript.Parse(msg);
                        var script = WebViewJavaScript.ToEvaluateJS(json);
                        Debug.Log("JS : window.on" + json["method"].Value);
                        webViewObject.EvaluateJS(script);
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning(e);
                    }
                },
                false,
                string.Empty,
                msg => Debug.Log(msg),
                msg => { },
                true);

            webViewObject.transform.SetParent(this.transform);

            var safeArea = SafeArea.GetSafeArea();

            var headerTransform = _header.GetComponent<RectTransform>();
            // The top margin is the inset above the safe area plus the header's on-screen height:
            // a 2000-pixel screen, safe yMax 1900 and a 100-tall header at scale 1.5 give 100 +
            // 150 = 250. The bottom margin is the inset below the safe area.
            int top = (int)(Screen.height - safeArea.yMax + (headerTransform.sizeDelta.y * headerTransform.lossyScale.y));
            int bottom = (int)(safeArea.yMin);

            webViewObject.SetMargins(0, top, 0, bottom);

            webViewObject.SetVisibility(true);
            // The URL is read only here, so changing url afterwards does not reload the page.
            webViewObject.LoadURL(_url);

            _webViewObject = webViewObject;

            yield break;
        }
    }
}
