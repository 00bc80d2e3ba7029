/*
 * Tracks whether the slider is pressed or dragged and merges both into one drag flag. It also
 * mirrors that flag onto the handle's selection stat. OnDisable clears both flags so that
 * disabling mid-drag cannot leave drag stuck on. The Slider and the handle stats are looked up
 * once and cached.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Slider))]
public class ControlUI_Zoombar_Slider : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler {
	public UI_Stats_Value drag = new UI_Stats_Value();

	bool _down;
	bool _drag;
	Slider _slider;
	UI_Stats _sliderHandleStats;

	public Slider slider { get {
		if (_slider == null) {
			_slider = GetComponent<Slider>();
		}
		return _slider;
	} }
	public UI_Stats sliderHandleStats { get {
		if (_sliderHandleStats == null) {
			_sliderHandleStats = slider.handleRect.GetComponent<UI_Stats_Element>().stats;
		}
		return _sliderHandleStats;
	} }

	public event System.Action OnDragChange;

	void OnDisable () {
		_drag = false;
		_down = false;
		UpdateStats();
	}

	public void OnBeginDrag(PointerEventData eventData) {
		_drag = true;
		UpdateStats();
	}
	public void OnEndDrag(PointerEventData eventData) {
		_drag = false;
		UpdateStats();
	}
	public void OnPointerDown(PointerEventData eventData) {
		_down = true;
		UpdateStats();
	}
	public void OnPointerUp(PointerEventData eventData) {
		_down = false;
		UpdateStats();
	}

	void UpdateStats () {
		// Drag stays true from pointer down until both the drag has ended and the pointer is up.
		drag.v = _drag || _down;
		sliderHandleStats.sel.v = drag.v;
	}
}
