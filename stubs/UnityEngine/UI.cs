// Stand-in for Unity's UI module (UnityEngine.UI and UIBehaviour): uGUI components that keep their state so that it can be read; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    // The life-cycle methods are virtual so that UI subclasses override them; the engine calls them by name.
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField]
        private Color m_Color = Color.white;
        [SerializeField]
        private bool m_RaycastTarget = true;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        [SerializeField]
        private string m_Text = string.Empty;
        [SerializeField]
        private Font m_Font;
        [SerializeField]
        private int m_FontSize = 14;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public Font font
        {
            get { return m_Font; }
            set { m_Font = value; }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }

        // No font is laid out here: half an em per character is the width a line would take.
        public virtual float preferredWidth
        {
            get { return text.Length * fontSize * 0.5f; }
        }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField]
        private Sprite m_Sprite;
        [SerializeField]
        private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = value < 0f ? 0f : (value > 1f ? 1f : value); }
        }

        // Sizes the image to its sprite in Unity; there are no pixels here.
        public virtual void SetNativeSize()
        {
        }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField]
        private bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        // Interactable unless switched off here or by a CanvasGroup above it (up to one that ignores its parents).
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
            {
                return false;
            }
            Transform t = transform;
            while (t != null)
            {
                bool ignoreParents = false;
                foreach (Component c in t.gameObject.components)
                {
                    CanvasGroup group = c as CanvasGroup;
                    if (group == null)
                    {
                        continue;
                    }
                    if (group.enabled && !group.interactable)
                    {
                        return false;
                    }
                    if (group.enabled && group.ignoreParentGroups)
                    {
                        ignoreParents = true;
                    }
                }
                if (ignoreParents)
                {
                    break;
                }
                t = t.parent;
            }
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField]
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        [NonSerialized]
        private long stateOwner;

        // A cloned button gets its own event: runtime listeners are not copied by Instantiate.
        public ButtonClickedEvent onClick
        {
            get
            {
                if (RuntimeStateGuard.IsNewOwner(this, ref stateOwner) || m_OnClick == null)
                {
                    m_OnClick = new ButtonClickedEvent();
                }
                return m_OnClick;
            }
            set
            {
                RuntimeStateGuard.IsNewOwner(this, ref stateOwner);
                m_OnClick = value;
            }
        }

        // A click: the listeners run when the button is active and interactable.
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // The pointer event is not read, so a click with any mouse button counts; Unity's
            // button reacts only to the left button.
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            onClick.Invoke();
        }
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        // Not marked serialized, so that nothing fills it with a bare Graphic: see placeholder.
        private Graphic m_Placeholder;
        [SerializeField]
        private string m_Text = string.Empty;
        [SerializeField]
        private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [NonSerialized]
        private long stateOwner;

        public OnChangeEvent onValueChanged
        {
            get
            {
                if (RuntimeStateGuard.IsNewOwner(this, ref stateOwner) || m_OnValueChanged == null)
                {
                    m_OnValueChanged = new OnChangeEvent();
                }
                return m_OnValueChanged;
            }
            set
            {
                RuntimeStateGuard.IsNewOwner(this, ref stateOwner);
                m_OnValueChanged = value;
            }
        }

        // An input field on a placeholder object (scene content nobody wrote) gets the "Placeholder"
        // child with a Text that Unity's default input field has.
        public Graphic placeholder
        {
            get
            {
                if (m_Placeholder == null && gameObject != null && gameObject.placeholder && !destroyed)
                {
                    Transform child = transform.Find("Placeholder");
                    if (child != null)
                    {
                        m_Placeholder = child.GetComponent<Text>();
                        UpdateLabel();
                    }
                }
                return m_Placeholder;
            }
            set
            {
                m_Placeholder = value;
                UpdateLabel();
            }
        }

        public string text
        {
            get { return m_Text; }
            set { SetText(value, true); }
        }

        private void SetText(string value, bool sendCallback)
        {
            if (value == null)
            {
                value = string.Empty;
            }
            // Only null characters are removed here; Unity also applies the field's character
            // limit and validation before storing.
            value = value.Replace("\0", string.Empty);
            if (m_Text == value)
            {
                return;
            }
            m_Text = value;
            UpdateLabel();
            if (sendCallback)
            {
                onValueChanged.Invoke(m_Text);
            }
        }

        // As in Unity, the placeholder shows only while the field is empty.
        private void UpdateLabel()
        {
            if (m_Placeholder != null)
            {
                m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateLabel();
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField]
        private float m_MinValue = 0f;
        [SerializeField]
        private float m_MaxValue = 1f;
        [SerializeField]
        private bool m_WholeNumbers;
        [SerializeField]
        private float m_Value;
        [SerializeField]
        private SliderEvent m_OnValueChanged = new SliderEvent();
        [NonSerialized]
        private long stateOwner;

        public SliderEvent onValueChanged
        {
            get
            {
                if (RuntimeStateGuard.IsNewOwner(this, ref stateOwner) || m_OnValueChanged == null)
                {
                    m_OnValueChanged = new SliderEvent();
                }
                return m_OnValueChanged;
            }
            set
            {
                RuntimeStateGuard.IsNewOwner(this, ref stateOwner);
                m_OnValueChanged = value;
            }
        }

        public float minValue
        {
            get { return m_MinValue; }
            set
            {
                if (m_MinValue != value)
                {
                    m_MinValue = value;
                    Set(m_Value, true);
                }
            }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set
            {
                if (m_MaxValue != value)
                {
                    m_MaxValue = value;
                    Set(m_Value, true);
                }
            }
        }

        public bool wholeNumbers
        {
            get { return m_WholeNumbers; }
            set
            {
                if (m_WholeNumbers != value)
                {
                    m_WholeNumbers = value;
                    Set(m_Value, true);
                }
            }
        }

        public virtual float value
        {
            get { return m_WholeNumbers ? (float)Math.Round(m_Value) : m_Value; }
            set { Set(value, true); }
        }

        private float ClampValue(float input)
        {
            float newValue = input;
            if (newValue < m_MinValue)
            {
                newValue = m_MinValue;
            }
            else if (newValue > m_MaxValue)
            {
                newValue = m_MaxValue;
            }
            if (m_WholeNumbers)
            {
                newValue = (float)Math.Round(newValue);
            }
            return newValue;
        }

        private void Set(float input, bool sendCallback)
        {
            float newValue = ClampValue(input);
            if (m_Value == newValue)
            {
                return;
            }
            m_Value = newValue;
            if (sendCallback)
            {
                onValueChanged.Invoke(newValue);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            Set(m_Value, false);
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField]
        private bool m_IsOn;
        // Not marked serialized, so that a toggle is never put in a blank group of its own.
        private ToggleGroup m_Group;
        [SerializeField]
        private ToggleEvent m_OnValueChanged = new ToggleEvent();
        [NonSerialized]
        private long stateOwner;

        // A field in Unity; a property here so that a cloned toggle gets its own event.
        public ToggleEvent onValueChanged
        {
            get
            {
                if (RuntimeStateGuard.IsNewOwner(this, ref stateOwner) || m_OnValueChanged == null)
                {
                    m_OnValueChanged = new ToggleEvent();
                }
                return m_OnValueChanged;
            }
            set
            {
                RuntimeStateGuard.IsNewOwner(this, ref stateOwner);
                m_OnValueChanged = value;
            }
        }

        public ToggleGroup group
        {
            get { return m_Group; }
            set { SetToggleGroup(value, true); }
        }

        public bool isOn
        {
            get { return m_IsOn; }
            set { Set(value, true); }
        }

        public void SetIsOnWithoutNotify(bool value)
        {
            Set(value, false);
        }

        // A click flips the toggle when it is active and interactable.
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // The pointer event is not read here, so any mouse button flips the toggle; Unity's
            // toggle reacts only to the left button.
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            isOn = !isOn;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetToggleGroup(m_Group, false);
        }

        protected override void OnDisable()
        {
            SetToggleGroup(null, false);
            base.OnDisable();
        }

        private void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
        {
            if (m_Group != null)
            {
                m_Group.UnregisterToggle(this);
            }
            if (setMemberValue)
            {
                m_Group = newGroup;
            }
            if (newGroup != null && IsActive())
            {
                newGroup.RegisterToggle(this);
                if (m_IsOn)
                {
                    newGroup.NotifyToggleOn(this);
                }
            }
        }

        // As in Unity: turning on one toggle of a group turns the others off, and the last one on
        // stays on unless the group allows switching off.
        private void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value)
            {
                return;
            }
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this, sendCallback);
                }
            }
            if (sendCallback)
            {
                onValueChanged.Invoke(m_IsOn);
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField]
        private bool m_AllowSwitchOff;
        [NonSerialized]
        private List<Toggle> m_Toggles;
        [NonSerialized]
        private long stateOwner;

        // The toggles registered with this group (they register while enabled); a clone starts with none.
        private List<Toggle> Toggles
        {
            get
            {
                if (RuntimeStateGuard.IsNewOwner(this, ref stateOwner) || m_Toggles == null)
                {
                    m_Toggles = new List<Toggle>();
                }
                m_Toggles.RemoveAll(t => t == null);
                return m_Toggles;
            }
        }

        public bool allowSwitchOff
        {
            get { return m_AllowSwitchOff; }
            set { m_AllowSwitchOff = value; }
        }

        protected override void Start()
        {
            EnsureValidState();
            base.Start();
        }

        private void ValidateToggleIsInGroup(Toggle toggle)
        {
            if (toggle == null || !Toggles.Contains(toggle))
            {
                throw new ArgumentException(string.Format("Toggle {0} is not part of ToggleGroup {1}", toggle, this));
            }
        }

        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            ValidateToggleIsInGroup(toggle);
            foreach (Toggle other in Toggles.ToArray())
            {
                if (other == toggle)
                {
                    continue;
                }
                if (sendCallback)
                {
                    other.isOn = false;
                }
                else
                {
                    other.SetIsOnWithoutNotify(false);
                }
            }
        }

        public void UnregisterToggle(Toggle toggle)
        {
            Toggles.Remove(toggle);
        }

        public void RegisterToggle(Toggle toggle)
        {
            if (!Toggles.Contains(toggle))
            {
                Toggles.Add(toggle);
            }
        }

        public void EnsureValidState()
        {
            List<Toggle> toggles = Toggles;
            if (!m_AllowSwitchOff && !AnyTogglesOn() && toggles.Count != 0)
            {
                toggles[0].isOn = true;
                NotifyToggleOn(toggles[0]);
            }
            List<Toggle> active = Toggles.FindAll(t => t.isOn);
            if (active.Count > 1)
            {
                Toggle first = active[0];
                foreach (Toggle toggle in active)
                {
                    if (toggle != first)
                    {
                        toggle.isOn = false;
                    }
                }
            }
        }

        public bool AnyTogglesOn()
        {
            return Toggles.Exists(t => t.isOn);
        }

        public IEnumerable<Toggle> ActiveToggles()
        {
            return Toggles.FindAll(t => t.isOn);
        }

        public void SetAllTogglesOff(bool sendCallback = true)
        {
            bool oldAllowSwitchOff = m_AllowSwitchOff;
            m_AllowSwitchOff = true;
            foreach (Toggle toggle in Toggles.ToArray())
            {
                if (sendCallback)
                {
                    toggle.isOn = false;
                }
                else
                {
                    toggle.SetIsOnWithoutNotify(false);
                }
            }
            m_AllowSwitchOff = oldAllowSwitchOff;
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField]
            private string m_Text;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                m_Text = text;
            }

            public string text
            {
                get { return m_Text; }
                set { m_Text = value; }
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField]
        private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField]
        private int m_Value;
        [SerializeField]
        private DropdownEvent m_OnValueChanged = new DropdownEvent();
        [NonSerialized]
        private long stateOwner;

        // A cloned dropdown gets a copy of the options (they are serialized) and an event of its own.
        private void OwnState()
        {
            if (RuntimeStateGuard.IsNewOwner(this, ref stateOwner))
            {
                List<OptionData> copy = new List<OptionData>();
                if (m_Options != null)
                {
                    foreach (OptionData option in m_Options)
                    {
                        copy.Add(option == null ? null : new OptionData(option.text));
                    }
                }
                m_Options = copy;
                m_OnValueChanged = new DropdownEvent();
            }
            if (m_Options == null)
            {
                m_Options = new List<OptionData>();
            }
            if (m_OnValueChanged == null)
            {
                m_OnValueChanged = new DropdownEvent();
            }
        }

        public List<OptionData> options
        {
            get
            {
                OwnState();
                return m_Options;
            }
            set
            {
                OwnState();
                m_Options = value ?? new List<OptionData>();
            }
        }

        public DropdownEvent onValueChanged
        {
            get
            {
                OwnState();
                return m_OnValueChanged;
            }
            set
            {
                OwnState();
                m_OnValueChanged = value;
            }
        }

        // As in Unity: ignored while there are no options or when unchanged, else clamped to the
        // options and reported (even when the clamp gives the old value back).
        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || options.Count == 0)
                {
                    return;
                }
                int newValue = value;
                if (newValue < 0)
                {
                    newValue = 0;
                }
                else if (newValue > options.Count - 1)
                {
                    newValue = options.Count - 1;
                }
                m_Value = newValue;
                onValueChanged.Invoke(m_Value);
            }
        }

        public void AddOptions(List<string> options)
        {
            foreach (string option in options)
            {
                // Unity refreshes the caption after adding options; this stub has no caption, so
                // nothing shown changes.
                this.options.Add(new OptionData(option));
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
        }
    }

    public class ScrollRect : UIBehaviour
    {
        private RectTransform m_Content;
        [SerializeField]
        private float m_HorizontalNormalizedPosition;
        [SerializeField]
        private float m_VerticalNormalizedPosition = 1f;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        // 0 is the left edge of the content, 1 the right edge; a scroll rect comes to rest inside them.
        public float horizontalNormalizedPosition
        {
            get { return m_HorizontalNormalizedPosition; }
            // The value is only clamped and stored, and content never moves; Unity derives it from
            // where the content sits in the viewport and moves the content when it is set.
            set { m_HorizontalNormalizedPosition = Clamp01(value); }
        }

        // 0 is the bottom of the content, 1 the top, where a list starts.
        public float verticalNormalizedPosition
        {
            get { return m_VerticalNormalizedPosition; }
            set { m_VerticalNormalizedPosition = Clamp01(value); }
        }

        private static float Clamp01(float value)
        {
            return value < 0f ? 0f : (value > 1f ? 1f : value);
        }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
    }

    /// <summary>
    /// No children are arranged here; in Unity the grid places child rect transforms in cells of
    /// cellSize with spacing between them.
    /// </summary>
    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField]
        private Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField]
        private Vector2 m_Spacing = new Vector2(0f, 0f);

        public Vector2 cellSize
        {
            get { return m_CellSize; }
            set { m_CellSize = value; }
        }

        public Vector2 spacing
        {
            get { return m_Spacing; }
            set { m_Spacing = value; }
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
    }

    public class Shadow : BaseMeshEffect
    {
        [SerializeField]
        private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

        public Color effectColor
        {
            get { return m_EffectColor; }
            set { m_EffectColor = value; }
        }
    }

    public class Outline : Shadow
    {
    }
}
