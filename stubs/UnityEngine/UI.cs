// Stand-in for UnityEngine.UI and UnityEngine.EventSystems: the widgets' state and events, with no
// drawing and no layout.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    public class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Text : Graphic
    {
        [SerializeField] private string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }
    }

    public class Button : Selectable
    {
        private readonly UnityEvent m_OnClick = new UnityEvent();

        public UnityEvent onClick => m_OnClick;
    }

    /// <summary>
    /// Setting isOn to a new value raises onValueChanged; SetIsOnWithoutNotify doesn't. Switching
    /// on a toggle of a group first switches the group's others off, silently when it is silent.
    /// </summary>
    public class Toggle : Selectable
    {
        [SerializeField] private bool m_IsOn;
        private ToggleGroup m_Group;
        private readonly UnityEvent<bool> m_OnValueChanged = new UnityEvent<bool>();

        public UnityEvent<bool> onValueChanged => m_OnValueChanged;

        public ToggleGroup group
        {
            set
            {
                m_Group = value;
                // A null group throws here, unlike Unity, where it takes the toggle out of its
                // group; a toggle given a second group also stays in the first one's list here.
                value.toggles.Add(this);
            }
        }

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (Set(value, true))
                {
                    m_OnValueChanged.Invoke(value);
                }
            }
        }

        public void SetIsOnWithoutNotify(bool value)
        {
            Set(value, false);
        }

        private bool Set(bool value, bool notify)
        {
            if (m_IsOn == value)
            {
                return false;
            }
            m_IsOn = value;
            if (value && m_Group != null)
            {
                foreach (Toggle other in m_Group.toggles)
                {
                    if (other == this)
                    {
                        continue;
                    }
                    if (notify)
                    {
                        other.isOn = false;
                    }
                    else
                    {
                        other.SetIsOnWithoutNotify(false);
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// The toggles that leave exactly one of them on.
    /// </summary>
    public class ToggleGroup : UIBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
    }

    /// <summary>
    /// The value is clamped to 0–1; a change raises onValueChanged.
    /// </summary>
    public class Slider : Selectable
    {
        [SerializeField] private float m_Value;
        private readonly UnityEvent<float> m_OnValueChanged = new UnityEvent<float>();

        public UnityEvent<float> onValueChanged => m_OnValueChanged;

        public float value
        {
            get { return m_Value; }
            set
            {
                // The range is fixed at 0 to 1, Unity's default, with no minValue, maxValue or
                // wholeNumbers to change it.
                float clamped = Mathf.Clamp(value, 0f, 1f);
                if (m_Value == clamped)
                {
                    return;
                }
                m_Value = clamped;
                m_OnValueChanged.Invoke(clamped);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        [SerializeField] private float m_Size = 0.2f;
        [SerializeField] private float m_Value;

        public float size
        {
            get { return m_Size; }
            set { m_Size = Mathf.Clamp(value, 0f, 1f); }
        }

        public float value
        {
            get { return m_Value; }
            // Raises no event, unlike Unity's Scrollbar, whose value changes raise onValueChanged.
            set { m_Value = Mathf.Clamp(value, 0f, 1f); }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public bool horizontal = true;
        public bool vertical = true;
    }

    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout;
        public float preferredHeight = -1f;
    }
}
