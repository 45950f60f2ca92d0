/*
 * Shows a talk tutorial tips overlay on a background image that doubles as a button. The
 * background is faded on open and then this component is enabled. Tapping the background after
 * that fades it the other way, raises InvokeClose and destroys the view. The tips apply use case
 * runs as soon as the overlay is built.
 */
using UnityEngine;
using UnityEngine.UI;
using fentedor.Tween;

namespace Main
{
  // 会話チュートリアルTipsView
  public class TalkTutorialTipsView : MonoBehaviour, PlayMaker.IInvokeClose
  {
    [SerializeField]
    protected UICanvas _canvasPrefab;

    [SerializeField]
    protected GameObject _backgroundImageButtonPrefab;

    [SerializeField]
    protected GameObject _talkTutorialTipsPrefab;

    public event mg.Event.EventHandler InvokeClose = () => {};

    void Awake ()
    {
      var canvas = Instantiate(_canvasPrefab, this.transform); 
      var backgroundImageButtonGameObject = Instantiate(_backgroundImageButtonPrefab, canvas.transform);
      // Sibling index 0 draws the background behind the canvas's other children, so the tips stay
      // on top.
      backgroundImageButtonGameObject.transform.SetSiblingIndex(0);
      var backgroundImageButtonImage = backgroundImageButtonGameObject.GetComponent<Image>();
      var backgroundImageButton = backgroundImageButtonGameObject.GetComponent<Button>();
      Instantiate(_talkTutorialTipsPrefab, canvas.container);

      // フェードインバックグラウンド
      new FadeInOut().FadeOut(backgroundImageButtonImage, 0.03f, 10, () => {
        // The component is enabled only when the opening fade finishes, and the tap handler checks
        // this to accept input.
        this.enabled = true;
      }); 
      backgroundImageButton.onClick.AddListener(() => {
        // Taps are ignored while disabled, and the first accepted tap disables it again, so
        // repeated taps cannot start a second closing fade.
        if(!this.enabled){
          return;
        }
        this.enabled = false;
        new FadeInOut().FadeIn(backgroundImageButtonImage, 0.03f, 10, () => {
          InvokeClose();
          Destroy(gameObject);
        }); 
      });

      new ApplyTutorialtalkTips().Execute();
    }
  }
}
