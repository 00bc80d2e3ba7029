/*
 * On Awake, registers every stats element under its ScrollRect as a scroll item, adding the item
 * component where it is missing, so each item forwards drags to this ScrollRect and shares one
 * items list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class UI_ScrollRect_InteractableItemControl : MonoBehaviour {
	ScrollRect _scrollRect;
	public ScrollRect scrollRect {
		get {
			if(_scrollRect == null) { _scrollRect = GetComponent<ScrollRect>(); }
			return _scrollRect;
		}
	}
	[NonSerialized]
	public List<UI_ScrollRect_InteractableItem> items = new List<UI_ScrollRect_InteractableItem>();
	void Awake() {
		CreateItemsOnAwake();
	}
	public void CreateItemsOnAwake() {
		UI_Stats_Element[] itemElements = GetComponentsInChildren<UI_Stats_Element>(true);
		for(int itemElementI = 0; itemElementI < itemElements.Length; itemElementI++) {
			UI_Stats_Element itemElement = itemElements[itemElementI];
			UI_ScrollRect_InteractableItem newItem = itemElement.GetComponent<UI_ScrollRect_InteractableItem>();
			if(newItem == null) {
				newItem = itemElement.gameObject.AddComponent<UI_ScrollRect_InteractableItem>();
			}
			// The setter is used instead of the getter, so the item does not look up a control or
			// add itself to the list a second time.
			newItem.itemCreator = this;
			items.Add(newItem);
		}
	}
}
