// Stand-in for TextMeshPro (TMPro): TMP_Text and TextMeshProUGUI with their text. Like the engine stand-in's
// UI Text, a change on an active object is shown on the console screen as "[text Name] value", and so is
// non-empty text when its object becomes active.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] string _text = "";
        bool _enabled;   // between OnEnable and OnDisable

        public virtual string text
        {
            get { return _text; }
            set
            {
                value = value ?? "";
                if (_text == value) return;
                _text = value;
                if (_enabled && gameObject.activeInHierarchy) Show();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            _enabled = true;
            if (_text.Length > 0) Show();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            _enabled = false;
        }

        void Show() { Engine.Show("text " + gameObject.name, _text); }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
