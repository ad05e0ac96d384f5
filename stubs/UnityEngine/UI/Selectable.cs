// Stand-in for UnityEngine.UI.Selectable, Navigation, ColorBlock, SpriteState, Button, Toggle, Slider, InputField (Unity UI package; not rebuilt).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct Navigation : IEquatable<Navigation>
    {
        [Flags]
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }

        [SerializeField] private Mode m_Mode;
        private Selectable m_SelectOnUp, m_SelectOnDown, m_SelectOnLeft, m_SelectOnRight;

        public Mode mode { get => m_Mode; set => m_Mode = value; }
        public Selectable selectOnUp { get => m_SelectOnUp; set => m_SelectOnUp = value; }
        public Selectable selectOnDown { get => m_SelectOnDown; set => m_SelectOnDown = value; }
        public Selectable selectOnLeft { get => m_SelectOnLeft; set => m_SelectOnLeft = value; }
        public Selectable selectOnRight { get => m_SelectOnRight; set => m_SelectOnRight = value; }
        internal static Navigation defaultNavigation => new Navigation { m_Mode = Mode.Automatic };

        public bool Equals(Navigation other) => m_Mode == other.m_Mode && m_SelectOnUp == other.m_SelectOnUp
            && m_SelectOnDown == other.m_SelectOnDown && m_SelectOnLeft == other.m_SelectOnLeft && m_SelectOnRight == other.m_SelectOnRight;
    }

    /// <summary>
    /// Holds only the normal color, unlike Unity's ColorBlock, which also carries highlighted,
    /// pressed, selected and disabled colors, a multiplier and a fade duration.
    /// </summary>
    [Serializable]
    public struct ColorBlock : IEquatable<ColorBlock>
    {
        [SerializeField] private Color m_NormalColor;
        public Color normalColor { get => m_NormalColor; set => m_NormalColor = value; }
        internal static ColorBlock defaultColorBlock => new ColorBlock { m_NormalColor = Color.white };
        public bool Equals(ColorBlock other) => m_NormalColor == other.m_NormalColor;
    }

    [Serializable]
    public struct SpriteState : IEquatable<SpriteState>
    {
        private Sprite m_HighlightedSprite, m_PressedSprite, m_SelectedSprite;
        public Sprite highlightedSprite { get => m_HighlightedSprite; set => m_HighlightedSprite = value; }
        public Sprite pressedSprite { get => m_PressedSprite; set => m_PressedSprite = value; }
        public Sprite selectedSprite { get => m_SelectedSprite; set => m_SelectedSprite = value; }

        public bool Equals(SpriteState other) => m_HighlightedSprite == other.m_HighlightedSprite
            && m_PressedSprite == other.m_PressedSprite && m_SelectedSprite == other.m_SelectedSprite;
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        internal static readonly List<Selectable> s_Selectables = new List<Selectable>();
        static void ResetStandIn() { s_Selectables.Clear(); }

        [SerializeField] private Navigation m_Navigation = Navigation.defaultNavigation;
        /// <summary>
        /// Colors and sprite state are stored but never applied; unlike Unity, no state transition
        /// tints or swaps the target graphic on hover, press or selection.
        /// </summary>
        [SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] private SpriteState m_SpriteState;
        [SerializeField] private bool m_Interactable = true;
        private Graphic m_TargetGraphic;

        internal bool isPointerInside, isPointerDown, hasSelection;

        public Selectable() { }

        public ColorBlock colors { get => m_Colors; set => m_Colors = value; }
        public Navigation navigation { get => m_Navigation; set => m_Navigation = value; }
        public SpriteState spriteState { get => m_SpriteState; set => m_SpriteState = value; }

        public Graphic targetGraphic
        {
            get
            {
                if (m_TargetGraphic == null)
                {
                    m_TargetGraphic = GetComponent<Graphic>();
                }
                return m_TargetGraphic;
            }
            set => m_TargetGraphic = value;
        }

        public Image image { get => targetGraphic as Image; set => m_TargetGraphic = value; }

        public bool interactable
        {
            get => m_Interactable;
            set
            {
                if (m_Interactable == value)
                {
                    return;
                }
                m_Interactable = value;
                var es = EventSystem.current;
                if (!value && es != null && es.currentSelectedGameObject == gameObject)
                {
                    es.SetSelectedGameObject(null);
                }
            }
        }

        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
            {
                return false;
            }
            // Every enabled CanvasGroup up to the root is checked; Unity stops climbing at a group
            // with ignoreParentGroups set, which this stub does not read.
            for (var t = transform; t != null; t = t.parent)
            {
                foreach (var c in UIUtil.Components(t.gameObject))
                {
                    if (c is CanvasGroup g && g.enabled && !g.interactable)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        protected override void Awake()
        {
            if (m_TargetGraphic == null)
            {
                m_TargetGraphic = GetComponent<Graphic>();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            s_Selectables.Add(this);
            var es = EventSystem.current;
            if (es != null && es.currentSelectedGameObject == gameObject)
            {
                hasSelection = true;
            }
        }

        protected override void OnDisable()
        {
            s_Selectables.Remove(this);
            isPointerInside = isPointerDown = hasSelection = false;
            base.OnDisable();
        }

        public virtual void Select()
        {
            var es = EventSystem.current;
            if (es == null || es.alreadySelecting)
            {
                return;
            }
            es.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            var es = EventSystem.current;
            if (IsInteractable() && navigation.mode != Navigation.Mode.None && es != null)
            {
                es.SetSelectedGameObject(gameObject, eventData);
            }
            isPointerDown = true;
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                isPointerDown = false;
            }
        }

        public virtual void OnPointerEnter(PointerEventData eventData) { isPointerInside = true; }
        public virtual void OnPointerExit(PointerEventData eventData) { isPointerInside = false; }
        public virtual void OnSelect(BaseEventData eventData) { hasSelection = true; }
        public virtual void OnDeselect(BaseEventData eventData) { hasSelection = false; }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public Button() { }

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        private void Press()
        {
            if (!isActiveAndEnabled || !IsInteractable())
            {
                return;
            }
            m_OnClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                Press();
            }
        }

        public virtual void OnSubmit(BaseEventData eventData) { Press(); }
    }

    /// <summary>
    /// No ToggleGroup support here, unlike Unity, where a group can switch other toggles off when
    /// this one turns on.
    /// </summary>
    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] private bool m_IsOn;

        public Toggle() { }

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value)
                {
                    return;
                }
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }

        private void InternalToggle()
        {
            if (isActiveAndEnabled && IsInteractable())
            {
                isOn = !isOn;
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                InternalToggle();
            }
        }

        public virtual void OnSubmit(BaseEventData eventData) { InternalToggle(); }
    }

    /// <summary>
    /// Has no fill or handle rects and no drag handling, so the value changes only through code,
    /// unlike Unity, which moves it with the pointer and updates the visuals.
    /// </summary>
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public Slider() { }

        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public float minValue
        {
            get => m_MinValue;
            set
            {
                if (m_MinValue != value)
                {
                    m_MinValue = value;
                    Set(m_Value);
                }
            }
        }

        public float maxValue
        {
            get => m_MaxValue;
            set
            {
                if (m_MaxValue != value)
                {
                    m_MaxValue = value;
                    Set(m_Value);
                }
            }
        }

        public virtual float value { get => m_Value; set => Set(value); }

        public bool wholeNumbers { get => m_WholeNumbers; set => m_WholeNumbers = value; }

        public float normalizedValue
        {
            get => Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, value);
            set => this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value);
        }

        private void Set(float input)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_WholeNumbers)
            {
                v = Mathf.Round(v);
            }
            if (m_Value == v)
            {
                return;
            }
            m_Value = v;
            m_OnValueChanged.Invoke(v);
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] protected string m_Text = "";

        public InputField() { }

        /// <summary>
        /// Text is only stored; Unity's InputField also applies its character limit and raises
        /// onValueChanged when text is set.
        /// </summary>
        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }
}
