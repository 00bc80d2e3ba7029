/*
 * Puts the VR view back into one baseline configuration that each viewpoint then adjusts.
 * ResetDefaultValues turns off path lines, deep-sky elements and terrain, and it disables and
 * clears every addon and interact. It then re-enables only the bodies enabler (with comets, dwarfs
 * and spacecraft hidden), body topics and lens flares. It also sets the first-person character
 * sizes and the star and constellation display, and it puts the view target at the origin with no
 * rotation and no stored default VR yaw.
 */
using UnityEngine;
using static DrariFen.Model;
using DrariFen.Stars;
using DrariFen.ViewAddons;
//----------------------------------------------------
// vr default view options.
//----------------------------------------------------
namespace DrariFen.VR {
	public class VROptions : MonoBehaviour {
		public VREngine engine;
		public LatLonElement latLon;
		public View view {get{return engine.view;}}
		bool initDone = false;
		
		/// <summary>
		/// Guarded by initDone, so calls after the first do nothing; later resets call
		/// ResetDefaultValues directly.
		/// </summary>
		public void Init() { // must be called once (deferred)
			if (initDone) return;
			initDone = true;
			ResetDefaultValues();
		}
		
		public void ResetDefaultValues() {
			View _view = view;
			foreach (Body b in _view.elementsAll.bodies) {
				b.enablePathLine = false;
			}
			foreach (Element e in _view.elementsAll.elements) {
				if (e.dso != null) {
					e.enableElement = false;
				} else if (e.proxy != null && e is Terrain) {
					e.enableElement = false;
				}
			}
			// Everything is switched off first, so the lines below only turn back on what the
			// baseline keeps.
			_view.addons.DisableAll();
			_view.addons.interactFirstPerson.moveSpeedMaxType = ViewInteractFirstPerson.MoveSpeedMaxType.MSpace;
			_view.addons.interactFirstPerson.characterHeight = 1.6f;
			// These character values are the baseline that VRPoints.SetPointParams and
			// VRPoint.SetPoint overwrite per viewpoint.
			_view.addons.interactFirstPerson.characterYCenterPercent = -1f;
			_view.addons.interactFirstPerson.characterRadius = 0.4f;
			_view.addons.interactFirstPerson.characterSpace = 0;
			_view.addons.interactFirstPerson.moveSpeedMaxMSpace.size = 1f;
			_view.addons.interactFirstPerson.moveSpeedMaxMSpace.space = 0;
			_view.addons.ClearInteracts();
			_view.addons.bodiesEnabler.gameObject.SetActive(true);
			_view.addons.bodiesEnabler.ClearOverrides();
			_view.addons.bodiesEnabler.DisableType(Body.BodyType.Comet, true);
			_view.addons.bodiesEnabler.DisableType(Body.BodyType.Dwarf, true);
			_view.addons.bodiesEnabler.DisableType(Body.BodyType.Spacecraft, true);
			_view.addons.schematizer.gameObject.SetActive(false);
			_view.addons.schematizer.SchematizeSizes(0f, false);
			_view.addons.schematizer.enableAsteroidBelt = false;
			_view.addons.schematizer.enableKuiperBelt = false;
			_view.addons.groundGrid.gameObject.SetActive(false);
			_view.addons.pathLineVisibility.gameObject.SetActive(false);
			_view.addons.pathLineVisibility.allowDistant = false;
			_view.addons.bodyTopicsVisibility.gameObject.SetActive(true);
			_view.addons.bodyTopicsVisibility.allowDistant = false;
			_view.addons.screenTopics.gameObject.SetActive(false);
			_view.addons.screenTopics.DisableAllTypes();
			_view.addons.positionLines.gameObject.SetActive(false);
			_view.addons.lensFlares.gameObject.SetActive(true);
			_view.elementsAll.starsGroup.stars.enableParticles = true;
			_view.elementsAll.starsGroup.constellations.enableType = ConstellationsControl.EnableType.All;
			_view.elementsAll.starsGroup.constellations.enableBoundaryLines = false;
			_view.elementsAll.starsGroup.constellations.enableAsterismLines = false;
			_view.elementsAll.starsGroup.constellations.enableLinesAsterisSwitch2DTo3D = true;
			_view.elementsAll.starsGroup.constellations.data.nameSource = ConstellationsData.ConstellationNameSource.Localized;
			_view.elementsAll.starsGroup.enableFindingPointerObject = StarsGroup.EnableFindingPointerObject.None;
			foreach (Terrain t in _view.elementsAll.terrains) { // disable all terrain
				t.enableElement = false;
			}
			_view.target.includeFocusRotation = true;
			_view.target.position.vector = Vector3.zero;
			_view.target.position.space = 0;
			_view.target.rotation = Quaternion.identity;
			// Clears the default yaw so recentering holds no stale viewpoint rotation until a
			// viewpoint stores a new one.
			engine.vrRotation.ClearDefaultViewRotationY();
		}
	}
}
