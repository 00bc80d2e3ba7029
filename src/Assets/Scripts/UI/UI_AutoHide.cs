/*
 * Deactivates its game object when the left mouse button goes down outside it. On each new press,
 * the first UI raycast hit under the mouse and each of its parents are checked against
 * IgnoreObjects and this transform. A match keeps the object open, and a press on no UI hides it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class UI_AutoHide : MonoBehaviour {
	public delegate void EventHandler();
	public event EventHandler OnEnableChange;
	public bool isDown = false;
	public Transform[] IgnoreObjects;
	void OnEnable() {
		isDown = false;
		if(OnEnableChange != null) { OnEnableChange(); }
	}
	void OnDisable() {
		if(OnEnableChange != null) { OnEnableChange(); }
	}
	void Update () {
		bool down = Input.GetMouseButton(0);
		// Only the frame on which the button goes down counts, not the frames it is held.
		if(down != isDown && down == true) {
			if(this.gameObject.activeSelf) {
				bool allow = false;
				List<RaycastResult> raycastResults = Control.A.camera.ScreenRaycastUI(Input.mousePosition);
				Transform raysastTransform = raycastResults.Count>0?raycastResults[0].gameObject.transform:null;
				if(IgnoreObjects != null && IgnoreObjects.Length > 0) {
					Transform t = raysastTransform;
					while(t != null && !allow) {
						allow = Array.IndexOf(IgnoreObjects, t) != -1;
						t = t.parent;
					}
				}
				if(!allow) {
					Transform t = raysastTransform;
					while(t != null && !allow) {
						allow = t == this.transform;
						t = t.parent;
					}
				}
				if(!allow) {
					this.gameObject.SetActive(false);
				}
			}
		}
		isDown = down;
	}
}
