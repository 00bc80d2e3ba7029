/*
 * Lets items inside a ScrollRect pass drag and scroll input on to it, so dragging on an item
 * scrolls the list, and keeps item hover fixed while any item of the group is dragged. Items in
 * one group share one UI_ScrollRect_InteractableItemControl and its items list. A drag start or
 * end sets the item's own dragging flag, and SetDraggingAny is sent to every item when the group
 * state changes. During a group drag, hover is recorded on the side and applied when the drag
 * ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(UI_Stats_Element))]
public class UI_ScrollRect_InteractableItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler {
	UI_Stats_Element _statsElement;
	public UI_Stats_Element statsElement {
		get {
			if(_statsElement == null) { _statsElement = gameObject.GetComponent<UI_Stats_Element>(); }
			if(_statsElement == null) { _statsElement = gameObject.AddComponent<UI_Stats_Element>(); }
			return _statsElement;
		}
	}
	public delegate void ButtonActionDelegate(UI_ScrollRect_InteractableItem Button);
	public ButtonActionDelegate ButtonAction;
	public UI_Stats stats {get {return statsElement.stats;}}
	[NonSerialized]
	public bool dragging;
	[NonSerialized]
	public bool draggingAny;
	UI_ScrollRect_InteractableItemControl _itemCreator;
	public UI_ScrollRect_InteractableItemControl itemCreator {
		get
		{
			// The control is found in a parent or added to the nearest parent ScrollRect. With no
			// ScrollRect ancestor this returns null, and scrollRect and items then cannot be used.
			if(_itemCreator == null) {
				_itemCreator = GetComponentInParent<UI_ScrollRect_InteractableItemControl>();
				if(_itemCreator == null) {
					ScrollRect _scrollRect = transform.GetComponentInParent<ScrollRect>();
					if(_scrollRect == null) {  return null; }
					_itemCreator = _scrollRect.gameObject.AddComponent<UI_ScrollRect_InteractableItemControl>();
				}
				if(_itemCreator.items.IndexOf(this) == -1) {
					_itemCreator.items.Add(this);
				}
			}
			return _itemCreator;
		}
		set
		{
			_itemCreator = value;
		}
	}
	public ScrollRect scrollRect {get {return itemCreator.scrollRect;}}
	public List<UI_ScrollRect_InteractableItem> items {get {return itemCreator.items;}}
	void SetDragging(bool _dragging) {
		if(dragging == _dragging) { return; }
		dragging = _dragging;
		bool _anyDragging = false;
		// The group counts as dragging while any item's flag is set, so one item ending its drag
		// does not clear the state while another item still drags.
		for(int itemI = 0; itemI < items.Count; itemI++) {
			var item = items[itemI];
			if(item.dragging) {
				_anyDragging = true;
				break;
			}
		}
		if(draggingAny != _anyDragging) {
			for(int itemI = 0; itemI < items.Count; itemI++) {
				var item = items[itemI];
				item.SetDraggingAny(_anyDragging);
			}
		}
	}
	bool _pendingOver;
	public void SetDraggingAny(bool _draggingAny) {
		if(draggingAny == _draggingAny) { return; }
		draggingAny = _draggingAny;
		// The entries are built once and reused, so Remove at drag end finds the same objects that
		// were added.
		if(_triggerEntryOver == null) {
			_triggerEntryOver = new EventTrigger.Entry();
			_triggerEntryOver.eventID = EventTriggerType.PointerEnter;
			_triggerEntryOver.callback.AddListener((data) => { if(this.isActiveAndEnabled) { _pendingOver = true; } });
		}
		if(_triggerEntryOut == null) {
			_triggerEntryOut = new EventTrigger.Entry();
			_triggerEntryOut.eventID = EventTriggerType.PointerExit;
			_triggerEntryOut.callback.AddListener((data) => { if(this.isActiveAndEnabled) { _pendingOver = false; } });
		}	

		EventTrigger eventTrigger = gameObject.GetComponent<EventTrigger>();
		if(_draggingAny) {
			// Disabling the stats element stops its own hover and press callbacks, which check
			// isActiveAndEnabled. Turning clearStatsOnDisable off around this keeps OnDisable from
			// clearing over and down.
			statsElement.clearStatsOnDisable = false;
			statsElement.enabled = false;	// tmp don't know why enabling and disabling the object - it does not set 'over' properly.
			statsElement.clearStatsOnDisable = true;
            _pendingOver = stats.over.v;
			if(eventTrigger == null) {
				eventTrigger = gameObject.AddComponent<EventTrigger>();
			}
			_pendingOver = stats.over.v;
			eventTrigger.triggers.Add(_triggerEntryOver);
			eventTrigger.triggers.Add(_triggerEntryOut);
		} else
		{
			statsElement.enabled = true;
			if(eventTrigger != null) {
				if(_triggerEntryOver != null) { eventTrigger.triggers.Remove(_triggerEntryOver); }
				if(_triggerEntryOut != null) { eventTrigger.triggers.Remove(_triggerEntryOut); }
			}
			// For example, if the item was hovered when the drag started and the pointer left
			// during it, the exit entry set _pendingOver to false, so over ends false here.
			stats.over.v = _pendingOver;
		}
	}	
	EventTrigger.Entry _triggerEntryOver;
	EventTrigger.Entry _triggerEntryOut;
	void OnDisable() {
		// Clears this item's part of the group drag so a disabled item does not keep the group in
		// the dragging state.
		SetDragging(false);
	}
	void OnDestroy() {
		if(_itemCreator != null && _itemCreator.items.IndexOf(this) != -1) {
			_itemCreator.items.Remove(this);
		}
	}
	public void OnBeginDrag(PointerEventData eventData) {
		scrollRect.OnBeginDrag(eventData);
		SetDragging(true);
	}
	public void OnDrag(PointerEventData eventData) {
		scrollRect.OnDrag(eventData);
	}
	public void OnEndDrag(PointerEventData eventData) {
		scrollRect.OnEndDrag(eventData);
		SetDragging(false);
	}
	public void OnScroll (PointerEventData data) {
		scrollRect.OnScroll(data);
	}
}
