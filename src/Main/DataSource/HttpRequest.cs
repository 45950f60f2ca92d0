/*
 * Sends HTTP requests through coroutines on a hidden singleton component and exposes each one as a
 * UniRx observable. PostJson builds a JSON POST through CreateJsonRequest, and GetTexture builds a
 * texture GET. Both hand the request to _WaitForRequest, which yields until the request finishes,
 * calls the success or error callback, then disposes the request. Nothing is sent until the
 * observable is subscribed, and each subscription sends a fresh request.
 */
using System;
using System.Collections;
using System.Text;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;

namespace Main.DataSource
{
    public class HttpRequest : MonoBehaviour
    {
        protected static HttpRequest _instance;

        public static HttpRequest instance
        {
            get
            {
                // Unity's overloaded comparison treats a destroyed component as null, so a
                // destroyed instance is replaced by a new "[Api]" GameObject.
                if (null != _instance) {
                    return _instance;
                }

                var go = new GameObject("[Api]");
                return _instance = go.AddComponent<HttpRequest>();
            }
        }

        protected HttpRequest()
        {
        }

        public UnityWebRequest CreateJsonRequest(string url, string jsonString)
        {
            var encoding = Encoding.UTF8;
            // The body is encoded as UTF-8 to match the charset in the header. The timeout is in
            // seconds, so a request taking longer than 10 seconds is aborted and reported as an
            // error.
            var request = new UnityWebRequest(url, "POST", new DownloadHandlerBuffer(), new UploadHandlerRaw(encoding.GetBytes(jsonString)));
            request.SetRequestHeader("Content-Type", "application/json; charset=UTF-8");
            request.timeout = 10;
            return request;
        }

        public IObservable<string> PostJson(string url, string jsonString, bool resLogDetail=true)
        {
            // After an error, Retry re-subscribes, which re-runs this whole lambda and sends a new
            // request. The error reaches subscribers only once the retries are used up.
            return Observable.Create<string>(observer =>
            {
                if (Debug.isDebugBuild) {
                    Debug.Log("---- POST : " + url);
                    Debug.Log("req > " + jsonString);
                }

                // When the tune flag is set, the numeric trackCode 12 is rewritten as the string
                // "1,2" and the flag is cleared. Because jsonString is the captured parameter,
                // retries of this lambda keep sending the rewritten text.
                if (TuneModel.instance.TuneTalk && jsonString.Contains("trackCode")) {
                    var builder = new StringBuilder(jsonString);
                    builder.Replace("\"trackCode\":12", "\"trackCode\":\"1,2\"");
                    jsonString = builder.ToString();
                    TuneModel.instance.TuneTalk = false;
                }

                var request = CreateJsonRequest(url, jsonString);
                StartCoroutine(_WaitForRequest(
                    request, 
                    () => {
                        // This runs inside _WaitForRequest's using block, so the body must be read
                        // here, before the request is disposed.
                        var result = request.downloadHandler.text;
                        if(Debug.isDebugBuild){
                            Debug.Log(resLogDetail ? "res < " + result : "res < ...");
                        }
                        observer.OnNext(result);
                        observer.OnCompleted();
                    },
                    error => {
                        // The body is logged before disposal. The exception carries only Unity's
                        // error string, not the body or the status code.
                        Debug.LogError(request.downloadHandler.text);
                        observer.OnError(new Exception(error));
                    })
                );

                return UniRx.Disposable.Empty;
            }).Retry(3);
        }

        public IObservable<Texture2D> GetTexture(string url)
        {
            return Observable.Create<Texture2D>(observer =>
            {
                if (Debug.isDebugBuild) {
                    Debug.Log("---- GET : " + url);
                }

                // Passing true makes the downloaded texture readable from script. Unlike PostJson,
                // this request is not retried.
                var request = new UnityWebRequest(url);
                var textureHandler = new DownloadHandlerTexture(true);
                request.downloadHandler = textureHandler;

                StartCoroutine(_WaitForRequest(
                    request, 
                    () => {
                        observer.OnNext(textureHandler.texture);
                        observer.OnCompleted();
                    },
                    error => observer.OnError(new Exception(error)))
                );
                return UniRx.Disposable.Empty;
            });
        }

        /// <summary>
        /// Shared driver for both request kinds. The using block disposes the request only after
        /// the callback returns. Status codes of 400 and up count as errors, along with network
        /// failures.
        /// </summary>
        protected IEnumerator _WaitForRequest(UnityWebRequest request, Action onSuccess, Action<string> onError)
        {
            using (request)
            {
                // Yielding the send operation resumes the coroutine once the request has completed
                // or failed.
                yield return request.Send();
                if(null == request){
                    Debug.LogWarning("* null request");
                    yield break;
                }

                if (request.isNetworkError || request.isHttpError)
                {
                    var error = request.error;
                    Debug.LogError("- Error : " + error + ", " + request.responseCode);
                    if(null != onError){
                        onError(error);    
                    }
                }
                else if(null != onSuccess)
                {
                    onSuccess();
                }
            }
        }
    }
}
