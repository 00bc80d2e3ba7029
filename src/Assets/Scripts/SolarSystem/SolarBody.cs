/*
 * Holds one solar-system body's model, orbit line and moons, and keeps their display in step with
 * the camera and the selection. hideBody counts the callers asking to hide the body, and its
 * change event reruns UpdateOnChange, which picks between the sphere and the point quad by pixel
 * size. The hover and selection flags in Stats drive the orbit's colour and style. A selected body
 * also stays active even when SetActive(false) has been called. LateUpdate flags an update
 * whenever the model moves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

public class SolarBody : ObjectViewUpdater
{
	public enum Type{None, Star, Planet, Moon, Dwarf, Comet};

	public Type type;

	public Transform Model;
	/// <summary>
	/// The last world matrix seen, used to notice when the model has moved.
	/// </summary>
	Matrix4x4 ModelMatrix;
	public SphereBody ModelSphere;
	public CometModel ModelComet;
	public QuadParticle Quad;

	public CalcOrbital Calc;
	public SolarBody[] PlanetSystem;
	
	[HideInInspector]
	public int id = -1;

	public OrbitalLine Orbit;

	[NonSerialized]
	public UI_Stats Stats = new UI_Stats();

	[NonSerialized]
	protected bool Created;

	/// <summary>
	/// -1 means no layer has been recorded yet. Awake, SetLayer or SetOriginalLayer records the
	/// first one.
	/// </summary>
	[NonSerialized]
	int LayerOriginal = -1;

	/// <summary>
	/// The requested state. The game object stays active while the body is selected, whatever this
	/// holds.
	/// </summary>
	bool active = true;
	[NonSerialized]
	public BodyBoolCaller hideBody = new BodyBoolCaller();
	/// <summary>
	/// v is true while at least one caller holds it, and change fires only when v flips. For
	/// example, A sets true and the event fires. B sets true and nothing fires. A sets false and v
	/// stays true. B sets false, v becomes false and the event fires.
	/// </summary>
	public class BodyBoolCaller{public bool v;List<object> callers = new List<object>();public event Action change;
		public void Set(bool _v, object caller){
			if (_v) {
				if (callers.Contains (caller))
					return;
				callers.Add (caller);
			} else {
				if (!callers.Contains (caller))
					return;
				callers.Remove (caller);
			}

			bool _new = callers.Count > 0;
			if (v == _new)
				return;
			
			v = _new;

			if (change != null)
				change ();
		}
		/// <summary>
		/// All callers are dropped, and the event fires only if v was true.
		/// </summary>
		public void Clear(){
			callers.Clear ();
			if (v == false)
				return;
			v = false;
			if (change != null)
				change ();
		}
	}

	[NonSerialized]
	public Vector2 screenPosition;
	public bool forceOrbitVisibilityFromSelection = false;

	public SolarBody(){
		// Hooked up in the constructor so that any change to hideBody refreshes what is visible.
		hideBody.change += UpdateOnChange;
	}

	void Awake(){

		if (LayerOriginal == -1)
			LayerOriginal = gameObject.layer;

		Stats.over.change += UpdateStats;
		Stats.sel.change += UpdateStats;

		UpdateStats ();
	}

	public void SetForceOrbitVisibilityFromSelection(bool _force){
		if (forceOrbitVisibilityFromSelection == _force)
			return;
		forceOrbitVisibilityFromSelection = _force;
		UpdateStats ();
	}

	void UpdateStats(){

		if (Orbit != null) {
			// Dwarfs and comets have their own colour tables, and every other type uses the planet
			// colours.
			if (type == Type.Dwarf)
				Orbit.SetColor (OrbitalLine.LineColorDwarfs.Get (Stats.over.v, Stats.sel.v));
			else if (type == Type.Comet)
				Orbit.SetColor (OrbitalLine.LineColorComets.Get (Stats.over.v, Stats.sel.v));
			else
				Orbit.SetColor (OrbitalLine.LineColorPlanets.Get (Stats.over.v, Stats.sel.v));

			// Only the switch between Orbital and OrbitalSelected is made here, and any other
			// graphics type is left alone.
			if (Orbit.graphicsType == OrbitalLine.GraphicsType.Orbital || Orbit.graphicsType == OrbitalLine.GraphicsType.OrbitalSelected) {
				Orbit.SetGraphicsType( (!Stats.sel.v&&!Stats.over.v) ? OrbitalLine.GraphicsType.Orbital : OrbitalLine.GraphicsType.OrbitalSelected );
			}

			Orbit.SetActiveForceFromSelected (forceOrbitVisibilityFromSelection && (Stats.over.v || Stats.sel.v));
		}

		UpdateActive ();
	}

	protected override void LateUpdate(){
		// The full matrix is compared every frame, and any change sets updatePending before the
		// base LateUpdate runs.
		if (ModelMatrix != Model.transform.localToWorldMatrix) {
			ModelMatrix = Model.transform.localToWorldMatrix;
			updatePending = true;
		}
		base.LateUpdate ();
	}

	protected override void UpdateOnChange(){

		Camera _camera = camera;
		if (_camera == null)
			return;

		if (ModelSphere != null) {
			ModelSphere.UpdateScreenSize (_camera);
			// The sphere shows at 2 pixels or more. The quad shows only when it would be larger
			// than the sphere. For example, a 1.5 px sphere with a 4 px quad hides the sphere and
			// shows the quad.
			ModelSphere.gameObject.SetActive (!hideBody.v && ModelSphere.ScreenSizePX >= 2);
			if (Quad != null) {
				Quad.gameObject.SetActive (!hideBody.v && Quad.ScreenSizePX > ModelSphere.ScreenSizePX);
			}
		} else{
			if(Quad != null)
				Quad.gameObject.SetActive (!hideBody.v);
		}

		screenPosition = _camera.WorldToScreenPoint (transform.position);
	}

	public void SetQuadHideDistancePercent(float hideDistancePercent){
		if (Quad != null) {
			// A percent of 0 gives a multiplier of 1 and a percent of 1 gives 0. The comet model
			// is used only when there is no quad.
			Quad.SetScreenSizeMult (1f - hideDistancePercent);
		} else {
			if (ModelComet != null) {
				ModelComet.SetScreenSizeMult (1f - hideDistancePercent);
			}
		}
	}
	public void SetDefaultQuadSizes(){
		if (Quad != null) {
			Quad.SetDefaultScreenSizes ();
		} else {
			if (ModelComet != null) {
				ModelComet.SetDefaultScreenSizes ();
			}
		}
	}

	public void SetLayer(int Layer){

		if (LayerOriginal == -1)
			LayerOriginal = gameObject.layer;

		// Only the root's layer is compared. If it already matches, the children are left as they
		// are.
		if (gameObject.layer == Layer)
			return;

		foreach (Transform t in transform.GetComponentsInChildren<Transform>(true) ) {
			t.gameObject.layer = Layer;
		}
	}

	public void SetOriginalLayer(){
		// The first call records the current layer instead of restoring one.
		if (LayerOriginal == -1)
			LayerOriginal = gameObject.layer;
		else
			SetLayer (LayerOriginal);
	}

	public void SetActive(bool _active){

		if (active == _active)
			return;
		active = _active;

		UpdateActive ();
	}

	void UpdateActive(){
		gameObject.SetActive (Stats.sel.v || active);
	} 
}
