// Stand-in for Unity's UnityEngine.UI: the controls (Button, Toggle, Slider, Scrollbar, InputField) keep their values and call their listeners as Unity does; a slider or scrollbar follows the pointer that presses or drags it.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	// the tint of a control, kept (nothing is drawn)
	public struct ColorBlock
	{
		public Color normalColor;
	}

	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
	{
		[SerializeField] bool m_Interactable = true;
		public ColorBlock colors { get; set; } = new ColorBlock { normalColor = Color.white };
		public bool interactable { get => m_Interactable; set => m_Interactable = value; }
		public Graphic targetGraphic;
		public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
		// interactable, and no enclosing CanvasGroup forbids it
		public virtual bool IsInteractable() => m_Interactable && CanvasGroup.Allows(transform, g => g.interactable);
		protected bool CanUse => IsActive() && IsInteractable();
		// where the pointer is across the control's rect, from its left (0) to its right (1), or up it from its bottom (0) to its top (1)
		protected bool PointerPercent(PointerEventData eventData, out float percent, bool vertical = false)
		{
			percent = 0f;
			RectTransform rt = GetComponent<RectTransform>();
			Canvas canvas = GetComponentInParent<Canvas>();
			Camera cam = canvas != null && canvas.renderMode == RenderMode.WorldSpace ? canvas.worldCamera : null;
			if (rt == null || (vertical ? rt.rect.height : rt.rect.width) <= 0f || !RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, eventData.position, cam, out Vector2 local)) return false;
			percent = vertical ? Mathf.Clamp01((local.y - rt.rect.y) / rt.rect.height) : Mathf.Clamp01((local.x - rt.rect.x) / rt.rect.width);
			return true;
		}
		// the pointer's state only tints the control in Unity; nothing is drawn
		public virtual void OnPointerDown(PointerEventData eventData) { }
		public virtual void OnPointerUp(PointerEventData eventData) { }
		public virtual void OnPointerEnter(PointerEventData eventData) { }
		public virtual void OnPointerExit(PointerEventData eventData) { }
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
		public enum Direction { LeftToRight, TopToBottom }
		public Direction direction;
		public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value); } }
		public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value); } }
		public float value { get => m_Value; set => Set(value); }
		void Set(float input)
		{
			float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
			if (wholeNumbers) v = Mathf.Round(v);
			if (m_Value == v) return;
			m_Value = v;
			onValueChanged.Invoke(v);
		}

		// pressing or dragging sets the value at the pointer, along the slider's rect in its direction
		public override void OnPointerDown(PointerEventData eventData)
		{
			bool vertical = direction == Direction.TopToBottom;
			if (eventData.button == PointerEventData.InputButton.Left && CanUse && PointerPercent(eventData, out float percent, vertical)) value = Mathf.Lerp(m_MinValue, m_MaxValue, vertical ? 1f - percent : percent);
		}
		public virtual void OnDrag(PointerEventData eventData) => OnPointerDown(eventData);
	}

	public class Scrollbar : Selectable, IDragHandler
	{
		public class ScrollEvent : UnityEvent<float> { }
		public ScrollEvent onValueChanged = new ScrollEvent();
		[SerializeField] float m_Value;
		public float value { get => m_Value; set => Set(value, true); }
		public void SetValueWithoutNotify(float input) => Set(input, false);
		void Set(float input, bool notify)
		{
			float v = Mathf.Clamp01(input);
			if (m_Value == v) return;
			m_Value = v;
			if (notify) onValueChanged.Invoke(v);
		}

		// pressing or dragging sets the value at the pointer, left to right across the scrollbar's rect
		public override void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left && CanUse && PointerPercent(eventData, out float percent)) value = percent;
		}
		public virtual void OnDrag(PointerEventData eventData) => OnPointerDown(eventData);
	}

	// what InputField and TMPro's TMP_InputField share (a base of the stand-ins): the text, focus and listeners
	public abstract class TextInput : Selectable, IPointerClickHandler
	{
		public class OnChangeEvent : UnityEvent<string> { }
		public class SubmitEvent : UnityEvent<string> { }
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public SubmitEvent onEndEdit = new SubmitEvent();
		public Graphic placeholder;
		[SerializeField] string m_Text = "";
		public bool isFocused { get; private set; }

		public string text
		{
			get => m_Text;
			set
			{
				value ??= "";
				if (m_Text == value) return;
				m_Text = value;
				Show(value);
				onValueChanged.Invoke(value);
			}
		}
		// the text component shows the text
		protected abstract void Show(string value);

		public void ActivateInputField() { if (CanUse) isFocused = true; }
		public virtual void OnPointerClick(PointerEventData eventData) => ActivateInputField();
	}

	public class InputField : TextInput
	{
		public Text textComponent;
		protected override void Show(string value) { if (textComponent != null) textComponent.text = value; }
	}
}
