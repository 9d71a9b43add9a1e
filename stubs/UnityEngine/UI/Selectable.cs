// Stand-in for the engine's selectable UI controls: Selectable with navigation and transitions, Button, Toggle, Slider, Dropdown and InputField holding their values.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct Navigation : IEquatable<Navigation>
    {
        [Flags] public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }
        [SerializeField] Mode m_Mode;
        [SerializeField] Selectable m_SelectOnUp, m_SelectOnDown, m_SelectOnLeft, m_SelectOnRight;
        public Mode mode { get => m_Mode; set => m_Mode = value; }
        public Selectable selectOnUp { get => m_SelectOnUp; set => m_SelectOnUp = value; }
        public Selectable selectOnDown { get => m_SelectOnDown; set => m_SelectOnDown = value; }
        public Selectable selectOnLeft { get => m_SelectOnLeft; set => m_SelectOnLeft = value; }
        public Selectable selectOnRight { get => m_SelectOnRight; set => m_SelectOnRight = value; }
        public static Navigation defaultNavigation => new Navigation { m_Mode = Mode.Automatic };
        public bool Equals(Navigation o) => m_Mode == o.m_Mode && m_SelectOnUp == o.m_SelectOnUp && m_SelectOnDown == o.m_SelectOnDown && m_SelectOnLeft == o.m_SelectOnLeft && m_SelectOnRight == o.m_SelectOnRight;
    }

    [Serializable]
    public struct ColorBlock : IEquatable<ColorBlock>
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color selectedColor { get; set; }
        public Color disabledColor { get; set; }
        public float colorMultiplier { get; set; }
        public float fadeDuration { get; set; }
        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.gray,
            selectedColor = Color.white, disabledColor = new Color(0.5f, 0.5f, 0.5f, 0.5f), colorMultiplier = 1f, fadeDuration = 0.1f,
        };
        public bool Equals(ColorBlock o) => normalColor == o.normalColor && highlightedColor == o.highlightedColor && pressedColor == o.pressedColor && selectedColor == o.selectedColor && disabledColor == o.disabledColor && colorMultiplier == o.colorMultiplier && fadeDuration == o.fadeDuration;
    }

    [Serializable]
    public struct SpriteState : IEquatable<SpriteState>
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
        public Sprite selectedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
        public bool Equals(SpriteState o) => highlightedSprite == o.highlightedSprite && pressedSprite == o.pressedSprite && selectedSprite == o.selectedSprite && disabledSprite == o.disabledSprite;
    }

    [Serializable]
    public class AnimationTriggers
    {
        public string normalTrigger { get; set; } = "Normal";
        public string highlightedTrigger { get; set; } = "Highlighted";
        public string pressedTrigger { get; set; } = "Pressed";
        public string selectedTrigger { get; set; } = "Selected";
        public string disabledTrigger { get; set; } = "Disabled";
    }

    public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        protected enum SelectionState { Normal, Highlighted, Pressed, Selected, Disabled }

        static readonly List<Selectable> s_Selectables = new List<Selectable>();

        [SerializeField] Navigation m_Navigation = Navigation.defaultNavigation;
        [SerializeField] Transition m_Transition = Transition.ColorTint;
        [SerializeField] ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] SpriteState m_SpriteState;
        [SerializeField] AnimationTriggers m_AnimationTriggers = new AnimationTriggers();
        [SerializeField] Graphic m_TargetGraphic;
        [SerializeField] bool m_Interactable = true;
        bool m_Pointer, m_Pressed, m_Selected;

        public Navigation navigation { get => m_Navigation; set => m_Navigation = value; }
        public Transition transition { get => m_Transition; set => m_Transition = value; }
        public ColorBlock colors { get => m_Colors; set { m_Colors = value; OnSetProperty(); } }
        public SpriteState spriteState { get => m_SpriteState; set { m_SpriteState = value; OnSetProperty(); } }
        public Graphic targetGraphic { get => m_TargetGraphic; set { m_TargetGraphic = value; OnSetProperty(); } }
        public Image image { get => m_TargetGraphic as Image; set => m_TargetGraphic = value; }
        public Animator animator => GetComponent<Animator>();
        public bool interactable
        {
            get => m_Interactable;
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                if (!value && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject) EventSystem.current.SetSelectedGameObject(null);
                OnSetProperty();
            }
        }

        // Not interactable when itself or a CanvasGroup above it says so (up to a group that ignores its parents).
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (g.enabled && !g.interactable) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }

        protected SelectionState currentSelectionState => !IsInteractable() ? SelectionState.Disabled : m_Pressed && m_Pointer ? SelectionState.Pressed : m_Selected ? SelectionState.Selected : m_Pointer ? SelectionState.Highlighted : SelectionState.Normal;

        protected override void Awake() { base.Awake(); if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>(); }
        protected override void OnEnable()
        {
            base.OnEnable();
            s_Selectables.Add(this);
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject) m_Selected = true;
            DoStateTransition(currentSelectionState, true);
        }
        protected override void OnDisable()
        {
            s_Selectables.Remove(this);
            m_Pointer = m_Pressed = m_Selected = false;
            // Unity clears the state at once on disable, tinting plain white, clearing the sprite
            // override or firing the normal trigger. This stub runs the usual transition for the
            // cleared state instead, which returns at once when the GameObject is inactive.
            DoStateTransition(currentSelectionState, true);
            base.OnDisable();
        }
        void OnSetProperty() { if (isActiveAndEnabled) DoStateTransition(currentSelectionState, false); }

        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
            if (!gameObject.activeInHierarchy) return;
            switch (m_Transition)
            {
                case Transition.ColorTint:
                    var c = state switch { SelectionState.Highlighted => m_Colors.highlightedColor, SelectionState.Pressed => m_Colors.pressedColor, SelectionState.Selected => m_Colors.selectedColor, SelectionState.Disabled => m_Colors.disabledColor, _ => m_Colors.normalColor };
                    if (m_TargetGraphic != null) m_TargetGraphic.CrossFadeColor(c * m_Colors.colorMultiplier, instant ? 0f : m_Colors.fadeDuration, true, true);
                    break;
                case Transition.SpriteSwap:
                    if (image != null) image.overrideSprite = state switch { SelectionState.Highlighted => m_SpriteState.highlightedSprite, SelectionState.Pressed => m_SpriteState.pressedSprite, SelectionState.Selected => m_SpriteState.selectedSprite, SelectionState.Disabled => m_SpriteState.disabledSprite, _ => null };
                    break;
                case Transition.Animation:
                    var trigger = state switch { SelectionState.Highlighted => m_AnimationTriggers.highlightedTrigger, SelectionState.Pressed => m_AnimationTriggers.pressedTrigger, SelectionState.Selected => m_AnimationTriggers.selectedTrigger, SelectionState.Disabled => m_AnimationTriggers.disabledTrigger, _ => m_AnimationTriggers.normalTrigger };
                    // Unity resets the other triggers first and skips this when the animator is
                    // disabled, has no controller or the trigger is empty. This stub only sets the
                    // trigger.
                    animator?.SetTrigger(trigger);
                    break;
            }
        }

        // Explicit navigation returns its targets; automatic picks the nearest interactable selectable lying in that direction.
        public Selectable FindSelectable(Vector3 dir)
        {
            // Unity measures from the edge of each RectTransform that faces the direction. This
            // stub measures between transform positions.
            dir = dir.normalized;
            var from = transform.position;
            Selectable best = null;
            float bestScore = float.NegativeInfinity;
            foreach (var s in s_Selectables)
            {
                if (s == this || !s.IsInteractable() || s.navigation.mode == Navigation.Mode.None) continue;
                var v = s.transform.position - from;
                float dot = Vector3.Dot(dir, v);
                if (dot <= 0f) continue;
                float score = dot / v.sqrMagnitude;
                if (score > bestScore) { bestScore = score; best = s; }
            }
            return best;
        }
        Selectable Find(Func<Navigation, Selectable> explicitTarget, Vector3 dir, Navigation.Mode axis)
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit) return explicitTarget(m_Navigation);
            return (m_Navigation.mode & axis) != 0 ? FindSelectable(transform.rotation * dir) : null;
        }
        public virtual Selectable FindSelectableOnLeft() => Find(n => n.selectOnLeft, Vector3.left, Navigation.Mode.Horizontal);
        public virtual Selectable FindSelectableOnRight() => Find(n => n.selectOnRight, Vector3.right, Navigation.Mode.Horizontal);
        public virtual Selectable FindSelectableOnUp() => Find(n => n.selectOnUp, Vector3.up, Navigation.Mode.Vertical);
        public virtual Selectable FindSelectableOnDown() => Find(n => n.selectOnDown, Vector3.down, Navigation.Mode.Vertical);

        public virtual void OnMove(AxisEventData eventData)
        {
            var target = eventData.moveDir switch
            {
                MoveDirection.Left => FindSelectableOnLeft(), MoveDirection.Right => FindSelectableOnRight(),
                MoveDirection.Up => FindSelectableOnUp(), MoveDirection.Down => FindSelectableOnDown(), _ => null,
            };
            if (target != null && target.IsActive()) { eventData.selectedObject = target.gameObject; eventData.Use(); }
        }
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsInteractable() && navigation.mode != Navigation.Mode.None && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            m_Pressed = true;
            DoStateTransition(currentSelectionState, false);
        }
        public virtual void OnPointerUp(PointerEventData eventData) { if (eventData.button != PointerEventData.InputButton.Left) return; m_Pressed = false; DoStateTransition(currentSelectionState, false); }
        public virtual void OnPointerEnter(PointerEventData eventData) { m_Pointer = true; DoStateTransition(currentSelectionState, false); }
        public virtual void OnPointerExit(PointerEventData eventData) { m_Pointer = false; DoStateTransition(currentSelectionState, false); }
        public virtual void OnSelect(BaseEventData eventData) { m_Selected = true; DoStateTransition(currentSelectionState, false); }
        public virtual void OnDeselect(BaseEventData eventData) { m_Selected = false; DoStateTransition(currentSelectionState, false); }
        public virtual void Select()
        {
            if (EventSystem.current == null || EventSystem.current.alreadySelecting) return;
            EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        void Press() { if (IsActive() && IsInteractable()) m_OnClick.Invoke(); }
        public virtual void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) Press(); }
        /// <summary>
        /// Unity skips the state change when the button is inactive or not interactable, and fades
        /// back after the fade duration. Here Pressed is always applied and stays until the next
        /// transition.
        /// </summary>
        public virtual void OnSubmit(BaseEventData eventData) { Press(); DoStateTransition(SelectionState.Pressed, false); }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler, ICanvasElement
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        public Graphic graphic;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn { get => m_IsOn; set => Set(value, true); }

        void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            // There is no ToggleGroup here, and alpha is set at once. Unity's Toggle crossfades it
            // over a short time unless its transition is None.
            if (graphic != null) graphic.canvasRenderer.SetAlpha(m_IsOn ? 1f : 0f);
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }
        void InternalToggle() { if (IsActive() && IsInteractable()) isOn = !isOn; }
        public virtual void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) InternalToggle(); }
        public virtual void OnSubmit(BaseEventData eventData) => InternalToggle();
        public virtual void Rebuild(CanvasUpdate executing) { }
    }

    public class Slider : Selectable, ICanvasElement
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();
        public Direction direction { get; set; }
        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value, true); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value, true); } }
        public virtual float value { get => m_Value; set => Set(value, true); }
        protected virtual void Set(float input, bool sendCallback = true)
        {
            float v = Mathf.Clamp(input, Math.Min(m_MinValue, m_MaxValue), Math.Max(m_MinValue, m_MaxValue));
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }
        float Step => (m_MaxValue - m_MinValue) * 0.1f;
        /// <summary>
        /// Unity hands the move to navigation when inactive or not interactable, and in explicit
        /// mode still steps when that side has no target. This stub steps regardless of
        /// interactability and never steps in explicit mode.
        /// </summary>
        public override void OnMove(AxisEventData eventData)
        {
            bool horizontal = direction == Direction.LeftToRight || direction == Direction.RightToLeft;
            bool reverse = direction == Direction.RightToLeft || direction == Direction.TopToBottom;
            var d = eventData.moveDir;
            if (horizontal && (d == MoveDirection.Left || d == MoveDirection.Right) && navigation.mode != Navigation.Mode.Explicit)
                value += (d == MoveDirection.Right) != reverse ? Step : -Step;
            else if (!horizontal && (d == MoveDirection.Up || d == MoveDirection.Down) && navigation.mode != Navigation.Mode.Explicit)
                value += (d == MoveDirection.Up) != reverse ? Step : -Step;
            else base.OnMove(eventData);
        }
        public virtual void Rebuild(CanvasUpdate executing) { }
    }

    public class Dropdown : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;
            [SerializeField] Sprite m_Image;
            public OptionData() { }
            public string text { get => m_Text; set => m_Text = value; }
            public Sprite image { get => m_Image; set => m_Image = value; }
        }
        [Serializable]
        public class OptionDataList
        {
            [SerializeField] List<OptionData> m_Options = new List<OptionData>();
            public List<OptionData> options { get => m_Options; set => m_Options = value; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] OptionDataList m_Options = new OptionDataList();
        [SerializeField] int m_Value;
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();
        public Text captionText { get; set; }
        public Image captionImage { get; set; }
        public List<OptionData> options { get => m_Options.options; set { m_Options.options = value; RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public int value { get => m_Value; set => Set(value, true); }
        void Set(int input, bool sendCallback)
        {
            if (m_Value == input || options.Count == 0) return;
            m_Value = Mathf.Clamp(input, 0, options.Count - 1);
            RefreshShownValue();
            if (sendCallback) m_OnValueChanged.Invoke(m_Value);
        }
        public void RefreshShownValue()
        {
            // Unity clamps an out-of-range value to a valid option. Here such a value shows empty
            // text and no image.
            var data = m_Value >= 0 && m_Value < options.Count ? options[m_Value] : new OptionData();
            if (captionText != null) captionText.text = data.text ?? "";
            if (captionImage != null) { captionImage.sprite = data.image; captionImage.enabled = data.image != null; }
        }
        /// <summary>
        /// Both do nothing here, whereas Unity's Dropdown builds its option list on Show and
        /// destroys it on Hide.
        /// </summary>
        public void Show() { }
        public void Hide() { }
        public virtual void OnPointerClick(PointerEventData eventData) => Show();
        public virtual void OnSubmit(BaseEventData eventData) => Show();
        public virtual void OnCancel(BaseEventData eventData) => Hide();
    }

    public class InputField : Selectable, ISubmitHandler, IPointerClickHandler
    {
        public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        bool m_Focused;
        public Text textComponent { get; set; }
        public Graphic placeholder { get; set; }
        public int characterLimit { get; set; }
        public CharacterValidation characterValidation { get; set; }
        public OnValidateInput onValidateInput { get; set; }
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
        public string text { get => m_Text; set => Set(value, true); }
        /// <summary>
        /// characterValidation and onValidateInput are ignored here. Unity's InputField runs each
        /// character of new text through the validator and drops rejected ones.
        /// </summary>
        void Set(string value, bool sendCallback)
        {
            value ??= "";
            if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
            if (m_Text == value) return;
            m_Text = value;
            if (textComponent != null) textComponent.text = value;
            if (placeholder != null) placeholder.enabled = value.Length == 0;
            if (sendCallback) onValueChanged.Invoke(value);
        }
        public void ActivateInputField() { if (IsActive() && IsInteractable()) m_Focused = true; }
        public void DeactivateInputField() { if (!m_Focused) return; m_Focused = false; onEndEdit.Invoke(m_Text); }
        public virtual void OnSubmit(BaseEventData eventData) { if (m_Focused) { onSubmit.Invoke(m_Text); DeactivateInputField(); } else ActivateInputField(); }
        public virtual void OnPointerClick(PointerEventData eventData) => ActivateInputField();
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }
    }
}
