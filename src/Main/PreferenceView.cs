/*
 * Builds the settings screen from the "preference" array in a bundled JSON text resource. Entries
 * with type "sound" become sound items, entries with type "web" become web items with a url, and
 * any other type is skipped. Closing the box raises InvokeClose and destroys the view.
 */
using UnityEngine;
using SimpleJSON;

namespace Main
{
  // 設定
  public class PreferenceView : MonoBehaviour, PlayMaker.IInvokeClose
  {
    [SerializeField]
    protected UICanvas _canvasPrefab;

    [SerializeField]
    protected UIPreferenceBox _preferenceBoxPrefab;

    public event  mg.Event.EventHandler InvokeClose = () => {};

    private void Start ()
    {
      var canvas = Instantiate(_canvasPrefab, this.transform).VisibleHeader(true).VisibleFooter(true); 
      var box = Instantiate(_preferenceBoxPrefab, canvas.container);
      box.InvokeClose += () => {
        InvokeClose();
        Destroy(gameObject);
      };
      // Resources.Load returns null when the asset is absent, and reading `text` would then throw.
      var textAsset = Resources.Load<TextAsset>("Data/Preference/Preference");
      var json = JSON.Parse(textAsset.text);
      var list = json["preference"];
      for (int i = 0, l = list.Count; i < l; i++) {
        var d = list[i];
        var type = d["type"].Value;
        // Items are added in the array's order; an entry with an unknown type adds nothing and
        // does not stop the loop.
        switch (type) {
          case "sound":
            box.AddItem(new PreferenceSoundItemModel()
            {
              title = d["title"], type = type
            });
            break;
          case "web":
            box.AddItem(new PreferenceWebItemModel()
            {
              title = d["title"], url = d["url"], type = type
            });
            break;
        }
      }
    }
  }
}
