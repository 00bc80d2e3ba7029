/*
 * Passes pointer and drag events from an element inside a Slider on to the Slider. This object
 * handles these events itself, so the event system stops here instead of reaching the Slider. Each
 * handler therefore calls the method of the same name, with the same event data, on every
 * component of the Slider's game object, and no receiver is required.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(UI_Stats_Element))]
public class UI_Slider_InteractableItem : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerDownHandler,IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler {
	UI_Stats_Element _statsElement;
	UI_Stats _stats;
	public UI_Stats_Element statsElement {
		get {
			if(_statsElement == null) { _statsElement = GetComponent<UI_Stats_Element>(); }
			return _statsElement;
		}
		set {
			_statsElement = value;
		}
	}
	/// <summary>
	/// The value is cached on first access, so assigning a different statsElement later does not
	/// refresh it.
	/// </summary>
	public UI_Stats stats {get {if(_stats == null && statsElement != null) { _stats = statsElement.stats; } return _stats;}}
	Slider _slider;
	public Slider slider { 
		get { 
			// GetComponentInParent also checks this object. A Slider must be found here or above,
			// or every handler throws.
			if(_slider == null) { _slider = GetComponentInParent<Slider>(); }
			return _slider;
		}
		set {
			_slider = value;
		}
	}
	void Awake() {

	}
	public void OnBeginDrag(PointerEventData eventData) {
		slider.gameObject.SendMessage("OnBeginDrag", eventData, SendMessageOptions.DontRequireReceiver);
	}
	public void OnEndDrag(PointerEventData eventData) {
		slider.gameObject.SendMessage("OnEndDrag", eventData, SendMessageOptions.DontRequireReceiver);
	}
	public void OnDrag(PointerEventData eventData) {
		slider.gameObject.SendMessage("OnDrag", eventData, SendMessageOptions.DontRequireReceiver);
	}
	public void OnPointerDown(PointerEventData eventData) {
		slider.gameObject.SendMessage("OnPointerDown", eventData, SendMessageOptions.DontRequireReceiver);
	}
	public void OnPointerUp(PointerEventData eventData) {
		slider.gameObject.SendMessage("OnPointerUp", eventData, SendMessageOptions.DontRequireReceiver);
	}
	public void OnPointerEnter(PointerEventData eventData) {
		slider.gameObject.SendMessage("OnPointerEnter", eventData, SendMessageOptions.DontRequireReceiver);
	}
	public void OnPointerExit (PointerEventData eventData) {
		slider.gameObject.SendMessage("OnPointerExit", eventData, SendMessageOptions.DontRequireReceiver);
	}
}
