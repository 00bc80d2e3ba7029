/*
 * Holds a static reference, A, to the last constructed Control and the scene-wide parts it links,
 * including the list of views that other code fills.
 */
using UnityEngine;
using System.Collections.Generic;
using Vectrosity;

public class Control : MonoBehaviour {

	public static Control A;

	public SCStars stars;
	public SCSolarSystem solarSystem;
	public SC_PlanetStructure planetStructure;

	public CameraControl camera;

	public List<ViewConstruct> views;

	public DateControl date;
	public GeoControl geo;
	public SelControl sel;
	
	public CanvasScalerAdvanced canvasScaler;
	
	public Control() {
		Control.A = this;
		this.views = new List<ViewConstruct>();
	}
	
	void Awake() {
		VectorManager.useDraw3D = true;
		ViewConstruct.ResetDefaults();
	}
	
	/// <summary>
	/// Linear search; returns the first view whose id matches, or null if none matches or the list
	/// is empty.
	/// </summary>
	public static ViewConstruct GetViewFromID(string id) {
		foreach(ViewConstruct view in Control.A.views) {
			if(view.id == id) return view;
		}
		return null;
	}
}
