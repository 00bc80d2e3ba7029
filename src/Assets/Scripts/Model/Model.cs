/*
 * Base for visual models: it builds itself on enable and clears on disable or destroy, and fetches
 * or adds a ScreenObject the first time screenObject is read.
 */
using UnityEngine;

namespace DrariFen {
public class Model : MonoBehaviour {
	protected ScreenObject _screenObject;
	public virtual ScreenObject screenObject {
	get {
		// If the component is missing, one is added and cached for later reads.
		if(_screenObject == null) {
			_screenObject = GetComponent<ScreenObject>();
			if(_screenObject == null) { _screenObject = gameObject.AddComponent<ScreenObject>(); }
		}
		return _screenObject;
	}}

	public virtual void Create() {
	}

	public virtual void Clear() {
	}

	public virtual void FinalizeOnViewGroupsReady (ViewGroup viewGroup) {
	}

	protected virtual void OnEnable() {
		Create();
	}

	protected virtual void OnDisable() {
		// When an active object is destroyed, Unity calls OnDisable and then OnDestroy, so Clear
		// can run twice.
		Clear();
	}

	protected virtual void OnDestroy() {
		Clear();
	}
		
	public virtual void SetLayer (int layer) {
		// Skips all children when the root already has this layer, so children that differ from it
		// are left unchanged.
		if(gameObject.layer == layer) { return; }
		gameObject.layer = layer;
		foreach(Transform child in GetComponentsInChildren<Transform>(true)) {
			child.gameObject.layer = layer;
		}
	}
}
}
