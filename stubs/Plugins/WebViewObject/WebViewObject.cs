// Stand-in for WebViewObject (the unity-webview plugin's native web view). LoadURL fetches the page from this
// machine over HttpClient and shows it on the console screen: "[web] url", then the page's text lines with the
// tags stripped. Messages that page JavaScript would send come in through CallFromJS (as the native view
// sends them) or the stand-in-only SendFromPage.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    public delegate void Callback(string msg);

    static readonly HttpClient _client = new HttpClient(new SocketsHttpHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(30) };

    Callback _onJS, _onError, _onLoaded;
    bool _visible;
    int[] _margins = new int[4];
    string _url;
    List<string> _page;

    public void Init(Callback cb = null, bool transparent = false, string ua = "", Callback err = null, Callback ld = null, bool enableWKWebView = false)
    {
        _onJS = cb;
        _onError = err;
        _onLoaded = ld;
    }

    public void SetMargins(int left, int top, int right, int bottom)
    {
        _margins = new[] { left, top, right, bottom };
    }

    // The page is on the screen only while visible: it is shown when it loads, or when the view becomes visible.
    public void SetVisibility(bool v)
    {
        var shown = !_visible && v;
        _visible = v;
        if (shown && _page != null) ShowPage();
    }

    public void LoadURL(string url)
    {
        _url = url;
        _page = null;
        Uri uri;
        if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || !uri.IsLoopback)
        {
            Engine.Show("web", url + " (not loaded: only this machine is contacted)");
            if (_onError != null) _onError("Cannot resolve destination host: " + url);
            return;
        }
        Engine.BeginWork();
        Task.Run(async () =>
        {
            string text = null, failure = null;
            try
            {
                text = await _client.GetStringAsync(uri);
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
            finally
            {
                Engine.Post(() => Loaded(url, text, failure));
                Engine.EndWork();
            }
        });
    }

    void Loaded(string url, string text, string failure)
    {
        if (this == null || url != _url) return;
        if (failure != null)
        {
            Engine.Show("web", url + " (error: " + failure + ")");
            if (_onError != null) _onError(failure);
            return;
        }
        _page = TextLines(text);
        if (_visible) ShowPage();
        if (_onLoaded != null) _onLoaded(url);
    }

    void ShowPage()
    {
        Engine.Show("web", _url);
        foreach (var line in _page) Engine.Show("web", "  " + line);
    }

    static List<string> TextLines(string html)
    {
        var s = Regex.Replace(html, @"<(script|style)\b.*?</\1\s*>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        s = Regex.Replace(s, @"<(br|/p|/div|/li|/tr|/h[1-6]|/title)\b[^>]*>", "\n", RegexOptions.IgnoreCase);
        s = WebUtility.HtmlDecode(Regex.Replace(s, "<[^>]*>", ""));
        var lines = new List<string>();
        foreach (var line in s.Split('\n'))
            if (line.Trim().Length > 0) lines.Add(line.Trim());
        return lines;
    }

    // There is no script engine: the script the app runs in the page is shown.
    public void EvaluateJS(string js)
    {
        Engine.Show("web", "js " + js);
    }

    // What the page's JavaScript sends to the app (the native view calls this by name).
    public void CallFromJS(string message)
    {
        if (_onJS != null) _onJS(message);
    }

    // Stand-in only: a message from the page shown in the first active web view. False when none is open.
    public static bool SendFromPage(string message)
    {
        var views = FindObjectsOfType<WebViewObject>();
        if (views.Length == 0) return false;
        views[0].CallFromJS(message);
        return true;
    }
}
