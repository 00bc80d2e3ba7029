/*
 * ViewValue holds the active view and raises change when the reference changes. Enabling a
 * ViewConstruct makes it current, which runs Disable on the view that was subscribed before. It
 * then subscribes itself and resets shared scene state to a baseline through ResetDefaults.
 */
using UnityEngine;

public class ViewValue {
	public delegate void EventHandler();
	ViewConstruct _v;
	public event EventHandler change;
	

	public ViewConstruct v { set {
		// Assigning the current reference again raises no event.
		if (_v == value) { return; }
		_v = value;
		if (change != null) { change(); }
	} get {
		return _v;
	}}
}

public class ViewConstruct : MonoBehaviour {
	public string id;

	public ViewConstruct (string _id) {
		if (!string.IsNullOrEmpty(_id)) {
			id = _id;
		}
	}
	
	protected virtual void OnEnable () {
		Current.v = this;
		// Subscribing after the assignment keeps this view's own Disable from running for its own
		// change. Removing first avoids a duplicate handler.
		Current.change -= Disable;
		Current.change += Disable;
		ResetDefaults();
	}

	protected virtual void OnDisable () {
		Current.change -= Disable;
		// Current is cleared only if it still points here, so a newer view is not wiped.
		if (Current.v == this) {
			Current.v = null;
		}
	}

	public virtual void Enable () {
		enabled = true;
		gameObject.SetActive(true);
	}
	public void Disable () {
		enabled = false;
		// If the new current view shares this GameObject, only this component is disabled and the
		// object stays active.
		if (Current.v == null || Current.v.gameObject != gameObject) {
			gameObject.SetActive(false);
		}
		// Outside play mode the unsubscribe and Current reset from OnDisable run here directly.
		if (!Application.isPlaying) {
			OnDisable();
		}
	}

	public static ViewValue Current = new ViewValue();
	/// <summary>
	/// Puts every base camera back to field of view 60, inactive and at the origin. It clears the
	/// selection, hides the belts, orbits and star overlays, resets body and topic state, and sets
	/// ambient light to zero.
	/// </summary>
	public static void ResetDefaults () {
		foreach(Camera c in Control.A.camera.CamerasBase) {
			c.fieldOfView = 60;
			c.gameObject.SetActive(false);
			c.transform.position = Vector3.zero;
		}
		Control.A.sel.ClearOverAndSel();

		Control.A.solarSystem.asteroidBelt.SetActive(false);
		Control.A.solarSystem.kuiperBelt.SetActive(false);
		Control.A.solarSystem.EnableBodiesCalc();
		Control.A.solarSystem.UnhideBodies();
		Control.A.solarSystem.DeactivateBodies();
		Control.A.solarSystem.ClearCalcOverrides();
		Control.A.solarSystem.DisableOrbits();
		Control.A.solarSystem.ForceOrbitVisibilitiesFromSelection(false);
		Control.A.solarSystem.SetOriginalBodyLayers();
		Control.A.solarSystem.SetDefaultBodyQuadSizes();
		Control.A.solarSystem.SunFlare.SetDefaults();
		Control.A.solarSystem.SunFlare.gameObject.SetActive(true);
		Control.A.solarSystem.Selection.camera = Control.A.camera.Camera_SolarSystem;
		Control.A.solarSystem.Selection.ClearDefaults();
		Control.A.solarSystem.Topics.camera = Control.A.camera.Camera_SolarSystem;
		Control.A.solarSystem.Topics.DisableAll();
		Control.A.solarSystem.Topics.ResetTopicColor();

		Control.A.stars.constLines.SetActive(false);
		Control.A.stars.constLines.SetOpacity(1);
		Control.A.stars.constTopics.SetActive(false);
		Control.A.stars.starsTopics.SetActive(false);
		Control.A.stars.starsTopics.SetDegKeysBase();
		Control.A.stars.starsTopics.ResetTopicColor();
		Control.A.stars.selection.ClearDefaults();
		Control.A.stars.particles.ShowSun(false);

		RenderSettings.ambientIntensity = 0.0f;
	}
}
