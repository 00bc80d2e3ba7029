/*
 * Tracks the hover, press and selected state of a UI element as three observable booleans.
 * CreateEvents runs on Start and adds EventTrigger entries that set over and down and raise the
 * click, on press or on full click depending on onClickType. A static field remembers the element
 * last entered; when that element is enabled again it assumes hover and checks it with a raycast
 * at the end of the frame. Each UI_Stats_Value raises change only when its value really changes,
 * and can hold the notice while changes are disabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UI_Stats_Element : MonoBehaviour {
	public enum OnClickType {
		OnClick,
		OnPointerDown
	}
	public UI_Stats _stats;
	[NonSerialized]
	public bool clearStatsOnDisable = true;
	public OnClickType onClickType;
	public event System.Action onClick;
	protected virtual void Start() {
		CreateEvents();
	}
	public UI_Stats stats
	{
		get 
		{
			if(_stats == null) {
				_stats = new UI_Stats();
			}
			return _stats;
		}
	}
	protected virtual void OnDisable() {
		// The pointer-up callback ignores a disabled element, so down is cleared here instead of
		// staying set; over is cleared with it.
		if(clearStatsOnDisable) {
			stats.over.v = false;
			stats.down.v = false;
		}
	}
	protected virtual void OnEnable() {
		if(overElement == this) {
			stats.over.v = true;
			StartCoroutine(CheckOverCoroutine());
		}
	}
	/// <summary>
	/// Only the first raycast hit counts, and only if that exact object carries the element, not a
	/// parent. overElement is cleared only when the hit has no element or nothing is hit.
	/// </summary>
	IEnumerator CheckOverCoroutine() {
		yield return new WaitForEndOfFrame();
		UI_Stats_Element element = null;
		if(EventSystem.current.IsPointerOverGameObject()) {
			List<RaycastResult> raycastResults = Control.A.camera.ScreenRaycastUI(Input.mousePosition);
			if(raycastResults.Count > 0) {
				element = raycastResults[0].gameObject.GetComponent<UI_Stats_Element>();
			}
		}
		stats.over.v = element == this;
		if(overElement == this && element == null) { overElement = null; }
	}
	protected virtual void CreateEvents() {
		EventTrigger eventTrigger = gameObject.GetComponent<EventTrigger>();
		if(eventTrigger == null) {
			eventTrigger = gameObject.AddComponent<EventTrigger>();
		}
		EventTrigger.Entry entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.PointerEnter;
		entry.callback.AddListener((data) => { if(this.isActiveAndEnabled) { overElement = this; stats.over.v = true; } });
		eventTrigger.triggers.Add(entry);

		entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.PointerExit;
		entry.callback.AddListener((data) => { if(this.isActiveAndEnabled && overElement == this) { overElement = null; } stats.over.v = false; }  );
		eventTrigger.triggers.Add(entry);

		entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.PointerDown;
		entry.callback.AddListener((data) => {
			if(this.isActiveAndEnabled) { stats.down.v = true; }
			if(onClickType == OnClickType.OnPointerDown) { ClickTrigger(); }
		});
		eventTrigger.triggers.Add(entry);

		entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.PointerUp;
		entry.callback.AddListener((data) => { if(this.isActiveAndEnabled) { stats.down.v = false; } });
		eventTrigger.triggers.Add(entry);

		if(onClickType == OnClickType.OnClick) {
			entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.PointerClick;
			entry.callback.AddListener((data) => { ClickTrigger(); });
			eventTrigger.triggers.Add(entry);
		}
	}
	protected virtual void ClickTrigger() {
		if(this.isActiveAndEnabled) {
			// Toggling happens only when selectable is set, but onClick fires either way.
			if(stats.selectable) {
				stats.sel.v = !stats.sel.v;
			}
			if(onClick != null) { onClick(); }
		}
	}
	static UI_Stats_Element overElement = null;
}
[Serializable]
public class UI_Stats_Value {
	protected bool _v;
	bool _changePending;
	bool _changeEnabled = true;
	public event System.Action change;
	public bool changeEnabled {
		set {
			if(_changeEnabled == value) { return; }
			_changeEnabled = value;
			// For example, with changes off, setting v to true and then false leaves v false with
			// pending set, so turning changes back on raises change once.
			if(change != null && _changeEnabled == true && _changePending) {
				_changePending = false;
				change();
			}
		}
	}
	public virtual bool v {
		get {
			return _v;
		} 
		set {
			if(_v == value) { return; }
			_v = value;
			if(change != null) {
				if(_changeEnabled) {
					change();
				}
				else {
					// A pending change is recorded only if a listener exists at the moment of the
					// change.
					_changePending = true;
				}
			}
		}
	}
	/// <summary>
	/// Raises change whether or not v changed, and ignores changeEnabled.
	/// </summary>
	public virtual void sendUpdates() {
		if(change != null) { change(); }
	}
}
public class UI_Stats {
	public bool selectable;
	public UI_Stats_Value over;
	public UI_Stats_Value down;
	public UI_Stats_Value sel;
	public UI_Stats() {
		over = new UI_Stats_Value();
		down = new UI_Stats_Value();
		sel = new UI_Stats_Value();
	}
}
