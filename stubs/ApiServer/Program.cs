// Stand-in for the app's API server: an HttpListener on 127.0.0.1 only (port from API_SERVER_PORT,
// default 8765). Every /api call and /voice/speech answers 200 with the envelope
// {"data":…,"error":{"code":0,"title":"","text":""}}; it also serves the news, terms, policy and store
// pages, images, the sticker bundle and song previews. API_SERVER_MODE (normal|maintenance|update) or
// POST /admin/mode {"mode":"…"[,"background":"image|day|night"]} switches the fatal modes and the stage background.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;

namespace ApiServer
{
    /// <summary>The non-API pages and the files computed once.</summary>
    public static class Pages
    {
        public static readonly (DateTime date, string title)[] News = {
            (new DateTime(2025, 6, 1, 10, 0, 0), "スタンプを8種類追加しました"),
            (new DateTime(2025, 5, 1, 12, 0, 0), "アプリをリリースしました"),
        };
        public static readonly byte[] StickerBundle = Media.StickerBundle();

        /// <summary>One item a line, each starting with "yyyy-MM-dd HH:mm:ss" as the title screen reads it.</summary>
        public static string NewsHtml()
        {
            var sb = new StringBuilder("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>NEWS</title></head><body>\n<h1>お知らせ</h1>\n<ul>\n");
            foreach (var n in News) sb.Append("<li>").Append(n.date.ToString("yyyy-MM-dd HH:mm:ss")).Append(' ').Append(n.title).Append("</li>\n");
            return sb.Append("</ul>\n</body></html>\n").ToString();
        }

        public static string Html(string title, string body)
        {
            return "<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>" + WebUtility.HtmlEncode(title) + "</title></head><body>\n<h1>"
                + WebUtility.HtmlEncode(title) + "</h1>\n<p>" + WebUtility.HtmlEncode(body) + "</p>\n</body></html>\n";
        }
    }

    public static class Program
    {
        private static readonly JsonSerializerOptions _json = new JsonSerializerOptions {
            IncludeFields = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };
        private static readonly object _lock = new object();
        private static string _mode = "normal";
        private static Api _api;
        private static string _root;

        public static int Main(string[] args)
        {
            int port = int.TryParse(Environment.GetEnvironmentVariable("API_SERVER_PORT"), out var p) ? p : 8765;
            _mode = Environment.GetEnvironmentVariable("API_SERVER_MODE") ?? "normal";
            string root = _root = "http://127.0.0.1:" + port;
            _api = new Api(root);
            var listener = new HttpListener();
            listener.Prefixes.Add(root + "/");
            listener.Start();
            Console.WriteLine("ApiServer listening on " + root + (_mode != "normal" ? " (mode " + _mode + ")" : ""));
            while (true)
            {
                var context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => _Handle(context));
            }
        }

        private static void _Handle(HttpListenerContext context)
        {
            var req = context.Request;
            string path = req.Url.AbsolutePath, note = "";
            int status = 200;
            try
            {
                string body = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
                if (req.HttpMethod == "POST" && (path.StartsWith("/api/") || path == "/voice/speech" || path == "/admin/mode"))
                {
                    note = _Envelope(context, path, body);
                }
                else if (req.HttpMethod == "GET")
                {
                    status = _Get(context, path);
                }
                else
                {
                    status = _Send(context, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
                }
            }
            catch (Exception e)
            {
                note = e.Message;
                status = 500;
                try { _Send(context, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message)); } catch (Exception) { }
            }
            Console.WriteLine(req.HttpMethod + " " + req.RawUrl + " -> " + status + (note.Length > 0 ? " " + note : ""));
        }

        /// <summary>Answers a POST with the envelope; returns a note for the log line.</summary>
        private static string _Envelope(HttpListenerContext context, string path, string body)
        {
            object data = null;
            var error = new ApiError(0, "", "");
            try
            {
                var root = JsonDocument.Parse(body.Length > 0 ? body : "{}").RootElement;
                var payload = root.ValueKind == JsonValueKind.Object && root.TryGetProperty("data", out var d) && d.ValueKind == JsonValueKind.Object
                    ? d : JsonDocument.Parse("{}").RootElement;
                lock (_lock)
                {
                    if (path == "/admin/mode")
                    {
                        var mode = Api.Str(root, "mode");
                        if (mode != "normal" && mode != "maintenance" && mode != "update") throw new ApiError(100, "不正なリクエスト", "mode は normal, maintenance, update のいずれかです。");
                        _mode = mode;
                        Api.Background = Api.Str(root, "background") is { Length: > 0 } bg ? bg : Api.Background;
                        data = new { mode, background = Api.Background };
                    }
                    else if (path == "/voice/speech")
                    {
                        data = Api.Speech(payload);
                    }
                    else if (_mode == "maintenance")
                    {
                        throw new ApiError(901, "メンテナンス中", "ただいまメンテナンス中です。しばらくしてから再度お試しください。");
                    }
                    else if (_mode == "update")
                    {
                        throw new ApiError(900, "アップデートのお知らせ", "新しいバージョンがあります。ストアからアップデートしてください。");
                    }
                    else
                    {
                        data = _api.Call(path.Substring("/api/".Length), Api.Str(root, "userToken"), payload);
                    }
                }
            }
            catch (ApiError e)
            {
                error = e;
            }
            catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is FormatException)
            {
                error = new ApiError(100, "不正なリクエスト", e.Message);
            }
            var envelope = new JsonObject {
                ["data"] = JsonSerializer.SerializeToNode(data, _json),
                ["error"] = new JsonObject { ["code"] = error.code, ["title"] = error.title, ["text"] = error.text },
            };
            _Send(context, 200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(envelope.ToJsonString(_json)));
            return "code " + error.code;
        }

        private static int _Get(HttpListenerContext context, string path)
        {
            const string html = "text/html; charset=utf-8";
            var image = Regex.Match(path, "^/images/([A-Za-z0-9_-]+)\\.png$");
            if (image.Success) return _Send(context, 200, "image/png", Media.Image(image.Groups[1].Value));
            switch (path)
            {
                case "/news":
                    return _Send(context, 200, html, Encoding.UTF8.GetBytes(Pages.NewsHtml()));
                case "/terms":
                    return _Send(context, 200, html, Encoding.UTF8.GetBytes(Pages.Html("利用規約", "本アプリのご利用にあたっては、この規約に同意していただく必要があります。")));
                case "/policy":
                    return _Send(context, 200, html, Encoding.UTF8.GetBytes(Pages.Html("プライバシーポリシー", "お預かりした情報は、本アプリの提供のためにのみ利用します。")));
                case "/qr.png":
                    // The QR code the shop shows for a coupon, for the camera stand-in to read (WEBCAM_IMAGE).
                    return _Send(context, 200, "image/png", Media.Qr(_root + "/qr?code=" + context.Request.QueryString["code"]));
                case "/store":
                    return _Send(context, 200, html, Encoding.UTF8.GetBytes(Pages.Html("Store", "track " + context.Request.QueryString["track"])));
                case "/assets/stickers.bundle":
                    return _Send(context, 200, "application/zip", Pages.StickerBundle);
                case "/aac2mp3":
                    // The client appends the preview URL unescaped, so take everything after "url=".
                    var raw = context.Request.RawUrl;
                    int at = raw.IndexOf("url=", StringComparison.Ordinal);
                    if (at < 0) return _Send(context, 400, "text/plain", Encoding.UTF8.GetBytes("url is missing"));
                    return _Send(context, 200, "audio/wav", Media.Preview(raw.Substring(at + 4)));
                default:
                    return _Send(context, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
            }
        }

        private static int _Send(HttpListenerContext context, int status, string type, byte[] bytes)
        {
            var res = context.Response;
            res.StatusCode = status;
            res.ContentType = type;
            res.ContentLength64 = bytes.Length;
            res.OutputStream.Write(bytes, 0, bytes.Length);
            res.OutputStream.Close();
            return status;
        }
    }
}
