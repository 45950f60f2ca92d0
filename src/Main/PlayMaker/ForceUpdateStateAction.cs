/*
 * Opens a web view on the app's store page for the running platform and stores its object for
 * later states. iPhone uses appStoreUrl and Android uses googlePlayUrl, while any other platform
 * keeps a fixed fallback address. When the view is closable, closing it destroys it; otherwise it
 * stays until something else removes it. The state finishes right after creating the view.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace Main.PlayMaker {
public class ForceUpdateStateAction : FsmStateAction
{
    public FsmString appStoreUrl;
    public FsmString googlePlayUrl;

    public WebView prefab;
    public FsmGameObject storeGameObject;
    public FsmGameObject parent;
    public bool worldPositionStays;
    public bool closable = true;

    public override void OnEnter()
    {
        WebView webView = Object.Instantiate(prefab);
        webView.transform.SetParent(parent.Value.transform, worldPositionStays);
        string url = "http://www.store.example/";
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            url = appStoreUrl.Value;
        }
        else if (Application.platform == RuntimePlatform.Android) {
            url = googlePlayUrl.Value;
        }
        Debug.Log("Force Update Url : " + url);
        webView.url = url;
        webView.Closable(closable);
        if (closable) {
            webView.InvokeClose += () => {
                Object.Destroy(webView.gameObject);
            };
        }
        storeGameObject.Value = webView.gameObject;
        Finish();
    }
}

} // Main.PlayMaker
