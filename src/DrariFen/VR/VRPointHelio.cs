/*
 * Heliocentric viewpoint that gives planet models sphere colliders while it is active and removes
 * them when it is left.
 */
using UnityEngine;
using System.Collections.Generic;
using static DrariFen.Model;

//----------------------------------------------------
// VR3 -- VR ViewPoint at Planetary (Heliocentric) View (Only needed to control planet colliders for raytracing).
//----------------------------------------------------
namespace DrariFen.VR {
	public class VRPointHelio : VRPoint {
		List<Element> elementsAll = new List<Element>();
		
		/// <summary>
		/// Hides constellation topics, then adds a SphereCollider of radius 1 to each planet model
		/// that lacks one and disables that body's particle before running the base setup. The list
		/// is a reused buffer, cleared before each fill.
		/// </summary>
		public override void SetPoint() {
			view.addons.screenTopics.constellationTopics.gameObject.SetActive(false);
			elementsAll.Clear();
			view.GetElements(true, elementsAll);
			foreach (Element e in elementsAll) {
				if (e.body != null && e.body.modelPlanet != null && e.body.modelPlanet.GetComponent<SphereCollider>() == null) {
					SphereCollider sphereCollider = e.body.modelPlanet.gameObject.AddComponent<SphereCollider>();
					sphereCollider.radius = 1f;
					e.body.enableParticle = false;
				}
			}
			base.SetPoint();
		}
		
		public override void UnsetPoint() {
			base.UnsetPoint();
			elementsAll.Clear();
			view.GetElements(true, elementsAll);
			foreach (Element e in elementsAll) {
				// Removes any SphereCollider on a planet model, including one SetPoint did not
				// add, and re-enables that body's particle.
				if (e.body != null && e.body.modelPlanet != null && e.body.modelPlanet.GetComponent<SphereCollider>() != null) {
					DestroyImmediate(e.body.modelPlanet.GetComponent<SphereCollider>());
					e.body.enableParticle = true;
				}
			}
		}
		
		public override string GetText1() {
			return "Solar System";
		}
		
		public override string GetText2() {
			return "[Orrery Model, Current Time]<br>" + GetDateTextAct();
		}
	}
}
