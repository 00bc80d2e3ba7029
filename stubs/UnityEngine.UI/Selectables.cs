// Stand-in for Unity's UnityEngine.UI: the controls (Button, Toggle, Slider, Scrollbar, InputField) keep their values and call their listeners as Unity does; a slider follows the pointer that presses or drags it.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	// the tints of a control's states, kept (nothing is drawn)
	public struct ColorBlock
	{
		public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;
		public float colorMultiplier, fadeDuration;
		public static ColorBlock defaultColorBlock => new ColorBlock
		{
			normalColor = new Color32(255, 255, 255, 255), highlightedColor = new Color32(245, 245, 245, 255), pressedColor = new Color32(200, 200, 200, 255),
			selectedColor = new Color32(245, 245, 245, 255), disabledColor = new Color32(200, 200, 200, 128), colorMultiplier = 1f, fadeDuration = 0.1f
		};
	}

	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
	{
		[SerializeField] bool m_Interactable = true;
		public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
		protected bool isPointerInside { get; set; }
		protected bool isPointerDown { get; set; }
		public bool interactable { get => m_Interactable; set => m_Interactable = value; }
		public Graphic targetGraphic;
		public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
		// interactable, and no enclosing CanvasGroup forbids it
		public virtual bool IsInteractable() => m_Interactable && CanvasGroup.Allows(transform, g => g.interactable);
		protected bool CanUse => IsActive() && IsInteractable();
		public virtual void OnPointerDown(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) isPointerDown = true; }
		public virtual void OnPointerUp(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) isPointerDown = false; }
		public virtual void OnPointerEnter(PointerEventData eventData) { isPointerInside = true; }
		public virtual void OnPointerExit(PointerEventData eventData) { isPointerInside = false; }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left && CanUse) onClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		[SerializeField] bool m_IsOn;
		public bool isOn { get => m_IsOn; set => Set(value, true); }
		public void SetIsOnWithoutNotify(bool value) => Set(value, false);
		void Set(bool value, bool notify) { if (m_IsOn == value) return; m_IsOn = value; if (notify) onValueChanged.Invoke(value); }
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left && CanUse) isOn = !isOn;
		}
	}

	public class Slider : Selectable, IDragHandler
	{
		public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		[SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value;
		public bool wholeNumbers;
		public RectTransform handleRect;
		public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value, true); } }
		public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value, true); } }
		public float value { get => m_Value; set => Set(value, true); }
		public float normalizedValue { get => Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, m_Value); set => Set(Mathf.Lerp(m_MinValue, m_MaxValue, value), true); }
		public void SetValueWithoutNotify(float input) => Set(input, false);
		void Set(float input, bool notify)
		{
			float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
			if (wholeNumbers) v = Mathf.Round(v);
			if (m_Value == v) return;
			m_Value = v;
			if (notify) onValueChanged.Invoke(v);
		}

		// pressing or dragging sets the value at the pointer, left to right across the slider's rect
		public override void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !CanUse) return;
			base.OnPointerDown(eventData);
			UpdateDrag(eventData);
		}
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left && CanUse) UpdateDrag(eventData);
		}
		void UpdateDrag(PointerEventData eventData)
		{
			RectTransform rt = GetComponent<RectTransform>();
			Canvas canvas = GetComponentInParent<Canvas>();
			Camera cam = canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay ? canvas.worldCamera : null;
			if (rt == null || rt.rect.width <= 0f || !RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, eventData.position, cam, out Vector2 local)) return;
			normalizedValue = Mathf.Clamp01((local.x - rt.rect.x) / rt.rect.width);
		}
	}

	public class Scrollbar : Selectable
	{
		public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
		public class ScrollEvent : UnityEvent<float> { }
		public ScrollEvent onValueChanged = new ScrollEvent();
		public Direction direction = Direction.LeftToRight;
		[SerializeField] float m_Value, m_Size = 0.2f;
		public float value { get => m_Value; set => Set(value, true); }
		public float size { get => m_Size; set => m_Size = Mathf.Clamp01(value); }
		public void SetValueWithoutNotify(float input) => Set(input, false);
		void Set(float input, bool notify)
		{
			float v = Mathf.Clamp01(input);
			if (m_Value == v) return;
			m_Value = v;
			if (notify) onValueChanged.Invoke(v);
		}
	}

	public class InputField : Selectable, IPointerClickHandler
	{
		public class OnChangeEvent : UnityEvent<string> { }
		public class SubmitEvent : UnityEvent<string> { }
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public SubmitEvent onEndEdit = new SubmitEvent();
		public Text textComponent;
		public Graphic placeholder;
		public int characterLimit;
		[SerializeField] string m_Text = "";
		public bool isFocused { get; private set; }

		public string text { get => m_Text; set => Set(value, true); }
		public void SetTextWithoutNotify(string value) => Set(value, false);
		void Set(string value, bool notify)
		{
			value ??= "";
			if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
			if (m_Text == value) return;
			m_Text = value;
			if (textComponent != null) textComponent.text = value;
			if (notify) onValueChanged.Invoke(value);
		}

		public void ActivateInputField() { if (CanUse) isFocused = true; }
		// leaving the field ends the edit
		public void DeactivateInputField() { if (!isFocused) return; isFocused = false; onEndEdit.Invoke(m_Text); }
		public virtual void OnPointerClick(PointerEventData eventData) => ActivateInputField();
	}
}
