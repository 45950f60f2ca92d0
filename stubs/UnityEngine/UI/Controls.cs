// Stand-in for the Unity engine: UI controls (Selectable, Button, Toggle, Slider, Dropdown, InputField, ScrollRect).
// A control reacts to the user only while active, enabled and interactable; code may set values at any time.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] bool _interactable = true;

        public bool interactable { get { return _interactable; } set { _interactable = value; } }
        /// <summary>
        /// Only this control's own flag counts in this stub, while Unity's Selectable also returns
        /// false when an enclosing CanvasGroup blocks interaction.
        /// </summary>
        public virtual bool IsInteractable() { return _interactable; }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return _onClick; } set { _onClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            _onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        /// <summary>
        /// No toggle group is kept in this stub, so turning one toggle on never turns others off,
        /// unlike Unity's Toggle in a ToggleGroup.
        /// </summary>
        [SerializeField] bool _isOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value) return;
                _isOn = value;
                onValueChanged.Invoke(_isOn);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    /// <summary>
    /// Nothing here answers pointer presses or drags, unlike Unity's Slider, so only code that sets
    /// value moves it.
    /// </summary>
    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float _minValue;
        [SerializeField] float _maxValue = 1f;
        [SerializeField] bool _wholeNumbers;
        [SerializeField] float _value;
        [SerializeField] SliderEvent _onValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get { return _onValueChanged; } set { _onValueChanged = value; } }
        public float minValue { get { return _minValue; } set { _minValue = value; Set(_value); } }
        public float maxValue { get { return _maxValue; } set { _maxValue = value; Set(_value); } }
        public bool wholeNumbers { get { return _wholeNumbers; } set { _wholeNumbers = value; Set(_value); } }
        public virtual float value { get { return _wholeNumbers ? Mathf.Round(_value) : _value; } set { Set(value); } }

        // Clamped to [minValue, maxValue] and rounded for whole numbers; listeners hear only real changes.
        void Set(float input)
        {
            var v = Mathf.Clamp(input, _minValue, _maxValue);
            if (_wholeNumbers) v = Mathf.Round(v);
            if (_value == v) return;
            _value = v;
            _onValueChanged.Invoke(v);
        }
    }

    /// <summary>
    /// No click handler here, so a click opens no option list, unlike Unity's Dropdown; the choice
    /// changes only when value is set.
    /// </summary>
    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string _text;
            [SerializeField] Sprite _image;

            public OptionData() { }
            public OptionData(string text) { _text = text; }
            public OptionData(Sprite image) { _image = image; }
            public OptionData(string text, Sprite image) { _text = text; _image = image; }
            public string text { get { return _text; } set { _text = value; } }
            public Sprite image { get { return _image; } set { _image = value; } }
        }

        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] Text _captionText;
        [SerializeField] List<OptionData> _options = new List<OptionData>();
        [SerializeField] int _value;
        [SerializeField] DropdownEvent _onValueChanged = new DropdownEvent();

        public Text captionText { get { return _captionText; } set { _captionText = value; RefreshShownValue(); } }
        public List<OptionData> options { get { return _options; } set { _options = value; RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get { return _onValueChanged; } set { _onValueChanged = value; } }

        // Clamped to the options; listeners hear only real changes, and nothing changes without options.
        public int value
        {
            get { return _value; }
            set
            {
                if (value == _value || _options.Count == 0) return;
                _value = Mathf.Clamp(value, 0, _options.Count - 1);
                RefreshShownValue();
                _onValueChanged.Invoke(_value);
            }
        }

        public void AddOptions(List<OptionData> options) { _options.AddRange(options); RefreshShownValue(); }
        public void ClearOptions() { _options.Clear(); _value = 0; RefreshShownValue(); }

        public void RefreshShownValue()
        {
            if (_captionText != null) _captionText.text = _value < _options.Count ? _options[_value].text : "";
        }
    }

    // Editing goes through the device's on-screen keyboard: a click opens it, its text flows into the field each frame,
    // and when the user finishes (done or cancel) the edit ends with onEndEdit.
    public class InputField : Selectable, IPointerClickHandler
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] Text _textComponent;
        [SerializeField] Text _placeholder;
        [SerializeField] string _text = "";
        [SerializeField] OnChangeEvent _onValueChanged = new OnChangeEvent();
        [SerializeField] SubmitEvent _onEndEdit = new SubmitEvent();
        [NonSerialized] protected TouchScreenKeyboard m_Keyboard;
        [NonSerialized] string _originalText;

        public Text textComponent { get { return _textComponent; } set { _textComponent = value; UpdateLabel(); } }
        public Graphic placeholder { get { return _placeholder; } set { _placeholder = (Text)value; UpdateLabel(); } }
        public OnChangeEvent onValueChanged { get { return _onValueChanged; } set { _onValueChanged = value; } }
        public SubmitEvent onEndEdit { get { return _onEndEdit; } set { _onEndEdit = value; } }
        public bool isFocused { get { return m_Keyboard != null; } }

        public string text
        {
            get { return _text; }
            set
            {
                // No character limit or content-type validation is applied to the new text in this
                // stub, unlike Unity's InputField.
                value = value ?? "";
                if (_text == value) return;
                _text = value;
                if (m_Keyboard != null) m_Keyboard.text = _text;
                _onValueChanged.Invoke(_text);
                UpdateLabel();
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            ActivateInputField();
        }

        public void ActivateInputField()
        {
            // The keyboard opens at once, even with no text component, while Unity's InputField
            // does nothing without a textComponent and opens it on its next LateUpdate.
            if (!IsActive() || !IsInteractable()) return;
            if (m_Keyboard != null) { m_Keyboard.active = true; return; }
            _originalText = _text;
            m_Keyboard = TouchScreenKeyboard.Open(_text);
        }

        // Ends the edit: the keyboard closes, a cancel restores the text, and onEndEdit hears the final text.
        public void DeactivateInputField()
        {
            if (m_Keyboard == null) return;
            var canceled = m_Keyboard.wasCanceled;
            m_Keyboard.active = false;
            m_Keyboard = null;
            if (!IsInteractable()) return;
            if (canceled) text = _originalText;
            _onEndEdit.Invoke(_text);
        }

        protected virtual void LateUpdate()
        {
            if (m_Keyboard == null) return;
            if (m_Keyboard.status != TouchScreenKeyboard.Status.Canceled) text = m_Keyboard.text;
            if (m_Keyboard.status != TouchScreenKeyboard.Status.Visible) DeactivateInputField();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateLabel();
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }

        void UpdateLabel()
        {
            if (_textComponent != null) _textComponent.text = _text;
            if (_placeholder != null) _placeholder.enabled = _text.Length == 0;
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] bool _horizontal = true;
        [SerializeField] bool _vertical = true;
        [SerializeField] Vector2 _normalizedPosition = new Vector2(0f, 1f);

        public bool horizontal { get { return _horizontal; } set { _horizontal = value; } }
        public bool vertical { get { return _vertical; } set { _vertical = value; } }
        // (0, 0) is the bottom left of the content, (0, 1) its top.
        public Vector2 normalizedPosition
        {
            get { return _normalizedPosition; }
            // The value is only stored and read back, while Unity's ScrollRect moves its content
            // and computes the position from it.
            set { _normalizedPosition = value; }
        }
    }
}
