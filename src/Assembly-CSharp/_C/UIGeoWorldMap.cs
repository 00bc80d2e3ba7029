/*
 * Lets the user pick a geographic position by pressing or dragging on a world map image, and moves
 * a pointer to the position Control.A.geo holds. Pointer events write latitude and longitude
 * through Control.A.geo.Set. The onUpdateGeo event, subscribed while enabled, runs OnGeoChange to
 * reposition the pointer.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class UIGeoWorldMap : TechUI_ButtonHover {
	public RectTransform pointer;

	bool isDrag;
	bool isDown;
	bool isOver;

	protected override void CreateEvents(){
		base.CreateEvents ();

		EventTrigger et = GetComponent<EventTrigger> ();
		EventTrigger.Entry entry;

		entry = new EventTrigger.Entry ();
		entry.eventID = EventTriggerType.Drag;
		// Dragging and pressing both set the position, so a single tap also moves the pointer.
		entry.callback.AddListener((data) => { 
			UpdateLatLonFromEvent((PointerEventData)data); 
		});
		et.triggers.Add(entry);

		entry = new EventTrigger.Entry ();
		entry.eventID = EventTriggerType.BeginDrag;
		entry.callback.AddListener((data) => { 
			// The selected state is held only for the length of a drag.
			stats.sel.v = true; 
		});
		et.triggers.Add(entry);

		entry = new EventTrigger.Entry ();
		entry.eventID = EventTriggerType.EndDrag;
		entry.callback.AddListener((data) => { 
			stats.sel.v = false; 
		});
		et.triggers.Add(entry);

		entry = new EventTrigger.Entry ();
		entry.eventID = EventTriggerType.PointerDown;
		entry.callback.AddListener((data) => { 
			UpdateLatLonFromEvent((PointerEventData)data); 
		});
		et.triggers.Add(entry);
	}

	protected override void OnEnable(){
		base.OnEnable ();
		// Removing before adding guards against a double subscription.
		Control.A.geo.onUpdateGeo -= OnGeoChange;
		Control.A.geo.onUpdateGeo += OnGeoChange;
		OnGeoChange ();
	}

	protected override void OnDisable(){
		Control.A.geo.onUpdateGeo -= OnGeoChange;
		base.OnDisable ();
	}

	void OnGeoChange(){
		float lonPinPer = (Control.A.geo.lon / 180f) * 0.5f;
		float latPinPer = (Control.A.geo.lat / 90f) * 0.5f;
		// The anchors span the whole map shifted by the fractions, so the pointer's centre lands
		// at (0.5 + lonPinPer, 0.5 + latPinPer); lon 90 and lat -45 put it 75% across and 25% up.
		pointer.anchorMin = new Vector2 (0 + lonPinPer, 0 + latPinPer);
		pointer.anchorMax = new Vector2 (1 + lonPinPer, 1 + latPinPer);
		pointer.offsetMin = Vector2.zero;
		pointer.offsetMax = Vector2.zero;
	}

	void UpdateLatLonFromEvent(PointerEventData eventData){
		RectTransform rt = GetComponent<RectTransform> ();
		Vector2 localPosition;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, eventData.position, Control.A.camera.Camera_UI, out localPosition);
		// The local point becomes 0..1 across the rect, clamped so drags past the map stop at its
		// edges, then is scaled to -1..1; a point 75% across and 25% up gives Set(-45, 90), the
		// inverse of OnGeoChange.
		float xP = Mathf.Clamp01 ((localPosition.x - rt.rect.x) / rt.rect.width) * 2f - 1;
		float yP = Mathf.Clamp01 ((localPosition.y - rt.rect.y) / rt.rect.height) * 2f - 1;
		Control.A.geo.Set (yP * 90f, xP * 180, true);
	}
}
