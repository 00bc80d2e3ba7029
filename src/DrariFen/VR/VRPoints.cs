/*
 * Tracks the active VR viewpoint type and configures the shared view for it. SetPoint makes a type
 * current and applies its settings, while ClearPoint drops the current type and can still apply
 * one type's settings. SetPointParams always starts from VROptions.ResetDefaultValues and hooks
 * OnRecenter into the engine's VR rotation. It then sets focus, position, visible bodies, terrain,
 * addons, eye scale, date play mode and interact per type. OnRecenter later rebuilds the view
 * rotation for the current type and stores its yaw as the default.
 */
using UnityEngine;
using System;
using static DrariFen.Model;

//----------------------------------------------------
// Base class for Viewpoint collection (use with VRPoint).
//----------------------------------------------------
namespace DrariFen.VR {
	public class VRPoints : MonoBehaviour {
		/// <summary>
		/// SetPointParams pauses the date at MarsCuriosityLandingDate or MoonApollo11FirstStepDate
		/// for the two surface viewpoints.
		/// </summary>
		static public DateTime MarsCuriosityLandingDate = new DateTime(2012, 8, 6, 5, 17, 0, 0, DateTimeKind.Utc);
		static public DateTime MoonApollo11LandingDate = new DateTime(1969, 7, 20, 20, 17, 0, 0, DateTimeKind.Utc);
		static public DateTime MoonApollo11FirstStepDate = new DateTime(1969, 7, 21, 2, 56, 15, 0, DateTimeKind.Utc);
		public enum VRPointType {None, ISS, SolarSystem, Nightsky, MarsCuriosity, MoonApollo11, OrbiterEarth, OrbiterMoon, OrbiterMars};
		public VREngine engine;
		public View view {get{return engine.view;}} 
		public VROptions options {get{return engine.options;}} 
		public LatLonElement latlon;
		public Terrain terrainEarth;
		public Terrain[] terrainMars;
		public Terrain[] terrainMoon;
		/// <summary>
		/// NonSerialized keeps Unity from saving these fields, so every run starts from None.
		/// </summary>
		[NonSerialized]
		public VRPointType pointType = VRPointType.None;
		[NonSerialized]
		public VRPointType pointTypePending = VRPointType.None;
		/// <summary>
		/// Only the night sky viewpoint counts as a compass view, whether it is active or pending.
		/// </summary>
		public bool compassView {get{return pointType == VRPointType.Nightsky;}}
		public bool compassViewSwitching {get{return pointTypePending == VRPointType.Nightsky;}}
		/// <summary>
		/// Reused by OnRecenter for its target point, so each recenter avoids a new allocation.
		/// </summary>
		private MSpace recenterCenter = new MSpace();
		
		public void SetPoint(VRPointType _pointType) {
			pointType = _pointType;
			pointTypePending = VRPointType.None;
			SetPointParams(pointType);
		}
		
		/// <summary>
		/// The settings of usePointTypeParams are applied while pointType stays None, so
		/// OnRecenter, which switches on pointType, then does nothing.
		/// </summary>
		public void ClearPoint(VRPointType usePointTypeParams = VRPointType.None) {
			pointType = VRPointType.None;
			pointTypePending = VRPointType.None;
			if (usePointTypeParams != VRPointType.None) SetPointParams(usePointTypeParams);
		}
		
		public void SetPointParams(VRPointType _pointType) {
			// Resetting first means each case only sets what differs from the baseline, and
			// settings from the previously active type do not carry over.
			options.ResetDefaultValues();
			// Hooked on every call so recentering follows this component's rules.
			engine.vrRotation.onRecenter = OnRecenter;
			switch (_pointType) {
				case VRPointType.ISS:
					view.addons.interactFirstPerson.moveSpeedMaxMSpace.size = 2f;
					view.target.focus.SetElement(view.elementsAll.bodyIDDict["iss"]);
					// The ISS viewpoint sits at a spherical position given in meters relative to
					// the focus, turns toward the center, and stores that yaw as the default for
					// recentering.
					view.target.position.SetSphereMetrics(MDist.MType.m, 180f, 34f, 20f);
					view.target.SetRotationTowardsCenter();
					engine.vrRotation.SetCurrentViewRotationYAsDefault(view.target.rotation);
					engine.eyesScale.size = 1f;
					engine.eyesScale.space = 0;
					view.addons.SetInteract(view.addons.interactFirstPerson);
					engine.date.SetPlayType(Date.PlayType.Actual);
				break;
				case VRPointType.SolarSystem:
					view.addons.pathLineVisibility.gameObject.SetActive(true);
					foreach (Body b in view.elementsAll.bodies) {
						b.enablePathLine = true;
					}
					view.addons.screenTopics.gameObject.SetActive(true);
					view.addons.screenTopics.bodyTopics.gameObject.SetActive(true);
					view.addons.screenTopics.bodyTopics.enableType = ViewAddons.ScreenTopics.ScreenTopicsAddon.EnableType.All;
					view.addons.screenTopics.bodyTopics.SetEnableTypeToAllBodyTypeParams(ViewAddons.ScreenTopics.ScreenTopicsAddon.EnableType.All);
					view.addons.groundGrid.gameObject.SetActive(false);
					view.addons.bodiesEnabler.DisableType(Body.BodyType.Dwarf, true);
					view.addons.schematizer.gameObject.SetActive(true);
					view.addons.schematizer.SchematizeSizes(1f, false);
					view.addons.schematizer.enableAsteroidBelt = true;
					view.addons.schematizer.enableKuiperBelt = true;
					view.addons.interactFirstPerson.moveSpeedMaxType = ViewAddons.ViewInteractFirstPerson.MoveSpeedMaxType.RelativeToBody;
					view.addons.interactFirstPerson.moveSpeedMaxMSpace.space = 10;
					view.addons.interactFirstPerson.moveSpeedMaxMSpace.size = 1f;
					view.addons.interactFirstPerson.characterRadius = 1f;
					view.addons.interactFirstPerson.characterHeight = 1f;
					view.addons.interactFirstPerson.characterSpace = 10;
					view.addons.interactFirstPerson.characterYCenterPercent = 0f;
					// Focus is the stars group with the focus rotation excluded, and the position
					// comes from AU sphere coordinates with the view facing the center. Eyes are
					// scaled to size 6 in space 10, the same space used for first-person movement
					// and the character.
					view.target.focus.SetElement(view.elementsAll.starsGroup, 0);
					view.target.includeFocusRotation = false;
					view.target.position.SetSphereAU(180, 34, 3);
					view.target.SetRotationTowardsCenter();
					engine.vrRotation.SetCurrentViewRotationYAsDefault(view.target.rotation);
					engine.eyesScale.size = 6f;
					engine.eyesScale.space = 10;
					view.addons.SetInteract(view.addons.interactFirstPerson);
					engine.date.SetPlayType(Date.PlayType.Actual);
				break;
				// The night sky view stands 1.7 up from the Earth terrain in space 0, with topics
				// for bodies and constellations. No interact is set and no default yaw is stored
				// here, and recentering resets to identity rotation.
				case VRPointType.Nightsky:
					terrainEarth.enableElement = true;
					view.elementsAll.starsGroup.constellations.enableAsterismLines = true;
					view.addons.screenTopics.gameObject.SetActive(true);
					view.addons.screenTopics.bodyTopics.gameObject.SetActive(true);
					view.addons.screenTopics.bodyTopics.enableType = ViewAddons.ScreenTopics.ScreenTopicsAddon.EnableType.All;
					view.addons.screenTopics.bodyTopics.SetEnableTypeToAllBodyTypeParams(ViewAddons.ScreenTopics.ScreenTopicsAddon.EnableType.All);
					view.addons.screenTopics.constellationTopics.gameObject.SetActive(true);
					view.addons.screenTopics.constellationTopics.enableType = ViewAddons.ScreenTopics.ScreenTopicsAddon.EnableType.All;
					view.target.focus.SetElement(terrainEarth);
					view.target.position.vector = Vector3.up * 1.7f;
					view.target.position.space = 0;
					engine.eyesScale.size = 1f;
					engine.eyesScale.space = 0;
					engine.date.SetPlayType(Date.PlayType.Actual);
				break;
				case VRPointType.MarsCuriosity:
					foreach (Terrain t in terrainMars) {
						t.enableElement = true;
					}
					// All planets are disabled and then Mars alone is re-enabled. The first entry
					// of terrainMars becomes the focus, so the array must not be empty.
					view.addons.bodiesEnabler.DisableType(Body.BodyType.Planet, false);
					view.addons.bodiesEnabler.ReenableIDs("mars", true);
					view.target.focus.SetElement(terrainMars[0]);
					view.target.position.vector = Vector3.up * 1.7f;
					view.target.position.space = 0;
					engine.vrRotation.SetCurrentViewRotationYAsDefault(view.target.rotation);
					engine.eyesScale.size = 1f;
					engine.eyesScale.space = 0;
					view.addons.SetInteract(view.addons.interactFirstPerson);
					// The date is paused at the fixed landing time instead of playing actual time.
					engine.date.SetPlayType(Date.PlayType.Pause);
					engine.date.SetDate(MarsCuriosityLandingDate);
				break;
				case VRPointType.MoonApollo11:
					foreach (Terrain t in terrainMoon) {
						t.enableElement = true;
					}
					view.addons.bodiesEnabler.DisableType(Body.BodyType.Planet, false);
					// Same pattern for the Moon: planets off with Earth re-enabled, asterism lines
					// off, focus on the first Moon terrain, and the date paused at the first-step
					// time.
					view.addons.bodiesEnabler.ReenableIDs("earth", true);
					view.elementsAll.starsGroup.constellations.enableAsterismLines = false;
					view.target.focus.SetElement(terrainMoon[0]);
					view.target.position.vector = Vector3.up * 1.7f;
					view.target.position.space = 0;
					engine.vrRotation.SetCurrentViewRotationYAsDefault(view.target.rotation);
					engine.eyesScale.size = 1f;
					engine.eyesScale.space = 0;
					view.addons.SetInteract(view.addons.interactFirstPerson);
					engine.date.SetPlayType(Date.PlayType.Pause);
					engine.date.SetDate(MoonApollo11FirstStepDate);
				break;
				case VRPointType.OrbiterEarth:
				case VRPointType.OrbiterMoon:
				case VRPointType.OrbiterMars:
					// The inner switch picks Earth, Moon or Mars as the one planet left enabled,
					// and the orbit interact replaces first-person movement.
					Body focusBody = null;
					switch (_pointType) {
						case VRPointType.OrbiterEarth: focusBody = view.elementsAll.bodyIDDict["earth"]; break;
						case VRPointType.OrbiterMoon: focusBody = view.elementsAll.bodyIDDict["moon"]; break;
						case VRPointType.OrbiterMars: focusBody = view.elementsAll.bodyIDDict["mars"]; break;
					}
					view.addons.bodiesEnabler.DisableType(Body.BodyType.Planet, false);
					view.addons.bodiesEnabler.ReenableIDs(focusBody.id, true);
					view.elementsAll.starsGroup.constellations.enableAsterismLines = false;
					view.target.focus.SetElement(focusBody);
					engine.eyesScale.size = 1f;
					engine.eyesScale.space = 0;
					view.addons.SetInteract(view.addons.interactOrbit);
					engine.date.SetPlayType(Date.PlayType.Actual);
				break;
			}
		}
		
		/// <summary>
		/// Assigned as the VR rotation's recenter callback; the orbiter types and None are not
		/// listed and leave the rotation unchanged.
		/// </summary>
		private void OnRecenter() {
			switch (pointType) {
				case VRPointType.ISS:
				case VRPointType.SolarSystem:
					view.target.SetRotationTowardsCenter();
					engine.vrRotation.SetCurrentViewRotationYAsDefault(view.target.rotation);
				break;
				case VRPointType.Nightsky:
					view.target.rotation = Quaternion.identity;
					engine.vrRotation.SetCurrentViewRotationYAsDefault(view.target.rotation);
				break;
				case VRPointType.MarsCuriosity:
					// The Mars and Moon viewpoints face a fixed point given in meters with
					// Vector3.up as up, so each recenter turns toward the same spot.
					recenterCenter.SetVectorMetrics(MDist.MType.m, -1.4f, 0, 3.5f);
					view.target.SetRotationTowardsCenter(recenterCenter, Vector3.up);
					engine.vrRotation.SetCurrentViewRotationYAsDefault(view.target.rotation);
				break;
				case VRPointType.MoonApollo11:
					recenterCenter.SetVectorMetrics(MDist.MType.m, -4.0f, 0f, 8.25f);
					view.target.SetRotationTowardsCenter(recenterCenter, Vector3.up);
					engine.vrRotation.SetCurrentViewRotationYAsDefault(view.target.rotation);
				break;
			}
		}
	}
}
