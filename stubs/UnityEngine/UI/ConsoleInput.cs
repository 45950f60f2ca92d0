// Stand-in only (no Unity counterpart): what the start's console does to the UI, standing in for a finger on the
// screen. Each command acts on the ACTIVE GameObject of that name (GameObject.Find) and returns false when there is none
// (or, for the value commands, when no usable control of that kind is on it or its parents).
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public static class ConsoleInput
    {
        // A click goes to the nearest object, from the named one up through its parents, with an enabled click handler.
        // The name also matches a copy's "NAME(Clone)"; nth picks among the active objects of that name (1 = first,
        // in the order they were made, e.g. list rows).
        public static bool Click(string name, int nth = 1)
        {
            var go = Engine.Objects.Where(g => g.activeInHierarchy && (g.name == name || g.name == name + "(Clone)")).Skip(nth - 1).FirstOrDefault();
            if (go == null) return false;
            var eventData = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, clickCount = 1 };
            for (var t = go.transform; t != null; t = t.parent)
            {
                var handlers = t.GetComponents<IPointerClickHandler>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray();
                if (handlers.Length == 0) continue;
                // As the event system does, an exception in a handler is logged and the app goes on.
                foreach (var h in handlers)
                {
                    try { h.OnPointerClick(eventData); }
                    catch (System.Exception e) { Debug.LogException(e); }
                }
                break;
            }
            return true;
        }

        // With the keyboard open on the field, the text is typed on it; otherwise the field is edited at once:
        // its text is set (onValueChanged) and the edit ends (onEndEdit).
        public static bool Type(string name, string text)
        {
            var field = Usable<InputField>(name);
            if (field == null) return false;
            if (field.isFocused) return TouchScreenKeyboard.Type(text);
            field.text = text;
            field.onEndEdit.Invoke(field.text);
            return true;
        }

        public static bool Slide(string name, float value)
        {
            var slider = Usable<Slider>(name);
            if (slider == null) return false;
            slider.value = value;
            return true;
        }

        public static bool Toggle(string name, bool on)
        {
            var toggle = Usable<Toggle>(name);
            if (toggle == null) return false;
            toggle.isOn = on;
            return true;
        }

        public static bool Choose(string name, int index)
        {
            var dropdown = Usable<Dropdown>(name);
            if (dropdown == null || index < 0 || index >= dropdown.options.Count) return false;
            dropdown.value = index;
            return true;
        }

        static T Usable<T>(string name) where T : Selectable
        {
            var control = GameObject.Find(name)?.GetComponentInParent<T>();
            return control != null && control.IsActive() && control.IsInteractable() ? control : null;
        }
    }
}
