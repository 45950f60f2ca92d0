/*
 * Opens a web view on the given URL under the parent and stores its object for later states. When
 * the view is closable, closing it destroys it. The state finishes right after creating the view.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace Main.PlayMaker {
public class WebStateAction : FsmStateAction
{
    public FsmString url;
    public WebView prefab;
    public FsmGameObject storeGameObject;
    public FsmGameObject parent;
    public bool worldPositionStays;
    public bool closable = true;

    public override void OnEnter()
    {
        WebView webView = Object.Instantiate(prefab);
        webView.transform.SetParent(parent.Value.transform, worldPositionStays);
        webView.url = url.Value;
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
