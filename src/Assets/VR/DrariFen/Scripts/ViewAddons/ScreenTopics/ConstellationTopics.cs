/*
 * Labels constellations using whichever of the stars group or its skybox currently has a view; the
 * skybox wins when both do. Each update first gives this container the same transform as that
 * element. It then builds the set of constellation IDs to show: every constellation under All,
 * plus any hovered, pressed or selected one. Topics outside that set are cleared and the rest are
 * created and layered. Text refresh is flagged when the name source changes, base.UpdateTopics
 * updates text and positions, and interacting constellations are turned white last.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using DrariFen.Stars;

namespace DrariFen.ViewAddons.ScreenTopics {
	/**
	DrariFen - Screen Topics Addon - Constellation Topics
	*/
	public class ConstellationTopics : ElementTopicsGeneric<ConstellationTopic, int> {

		/// <summary>
		/// Source of the constellation data. Each created topic gets this reference.
		/// </summary>
		public StarsGroup starsGroup;
		public bool updatePerFrame = false;
		
		/// <summary>
		/// Filled once with every index from 0 to the constellation count minus one, on the first
		/// update that passes the checks below.
		/// </summary>
		private List<int> constellationIDsMain = new List<int>();
		/// <summary>
		/// Hovered, pressed and selected constellation IDs for this frame, without duplicates.
		/// </summary>
		private List<int> constellationIDsStat = new List<int>();
		private List<int> constellationIDsNext = new List<int>();

		private MSpace viewPosition = new MSpace();
		private Quaternion viewRotation = Quaternion.identity;

		/// <summary>
		/// Last name source seen. A mismatch with the data's current name source flags all texts
		/// for refresh.
		/// </summary>
		protected ConstellationsData.ConstellationNameSource nameSource;

		/**
		Update/build the topics on the Element tree per-target. (e.g. focused, selected)
		*/
		public override void UpdateTopics() {
			// Get Stars or Skybox attached
			Element starsOrSkyboxAttached = null;
			if(starsGroup.view != null) { starsOrSkyboxAttached = starsGroup; } ;
			// Checked second, so the skybox takes precedence when both have a view.
			if(starsGroup.skybox.view != null) { starsOrSkyboxAttached = starsGroup.skybox; };

			if(enableType == ScreenTopicsAddon.EnableType.None || starsOrSkyboxAttached == null) {
				ClearItems();
				return;
			}
			
			// Create MainConstellations
			if(constellationIDsMain.Count == 0) {
				// Initialize mainConstellations
				for(int i=0; i < starsGroup.constellations.data.constellations.Length; i++) {
					constellationIDsMain.Add(i);
				}
			}

			// Create Constellation topics for targets, Skip if not over/down/sel
			int constellationIDOver = GetConstellationIDOverFromTarget(view.pointerEvents.GetElementOver());
			int constellationIDDown = GetConstellationIDDownFromTarget(view.pointerEvents.GetElementDown());
			int constellationIDSel = GetConstellationIDSelFromTarget(view.pointerEvents.GetElementSel());
			bool interacting = (constellationIDOver != -1 || constellationIDDown != -1 || constellationIDSel != -1);

			if(enableType == ScreenTopicsAddon.EnableType.StatsOnly && !interacting) {
				ClearItems();
				return;
			}

			// Update Shared Transform from StarsGroup
			gameObject.layer = starsOrSkyboxAttached.viewGroup.layer;
			if(starsOrSkyboxAttached == starsGroup) { // use from StarsGroup
				// When the stars group itself is shown, its transform is copied directly.
				transform.localScale = starsGroup.transform.localScale;
				transform.localPosition = starsGroup.transform.localPosition;
				transform.localRotation = starsGroup.transform.localRotation;
			} else { // use calculated viewPosition
				ViewGroup viewGroup = starsOrSkyboxAttached.viewGroup;
				view.target.FindElementViewPositonAndRotation(starsGroup.selfTarget, ref viewPosition, ref viewRotation, double.NaN);
				// Scales by the radius in the view group's space divided by the original transform
				// radius. For example, 500 / 1000 gives a scale of 0.5.
				transform.localScale = Vector3.one * (starsGroup.radius.GetSize(viewGroup.space) * (1f/starsGroup.originalTransformRadius));
				// Negated, as in the topic classes, to turn the found view position into a local
				// position.
				transform.localPosition = -viewPosition.GetVector(viewGroup.space);
				transform.localRotation = viewRotation;
			}

			// Merge constellations Over/Down/Sel from Target to display
			constellationIDsStat.Clear();
			if(constellationIDOver!=-1 && !constellationIDsStat.Contains(constellationIDOver)) { constellationIDsStat.Add(constellationIDOver); };
			if(constellationIDDown!=-1 && !constellationIDsStat.Contains(constellationIDDown)) { constellationIDsStat.Add(constellationIDDown); };
			if(constellationIDSel!=-1 && !constellationIDsStat.Contains(constellationIDSel)) { constellationIDsStat.Add(constellationIDSel); };

			// Manage constellations
			constellationIDsNext.Clear();
			// Under StatsOnly this block is skipped, so only the interacting constellations are
			// labelled.
			if(enableType == ScreenTopicsAddon.EnableType.All) {
				foreach (int constellationID in constellationIDsMain) {
					constellationIDsNext.Add(constellationID);
				}
			}
			foreach (int constellationID in constellationIDsStat) {
				if (!constellationIDsNext.Contains(constellationID)) {
					constellationIDsNext.Add(constellationID);
				}
			}

			// Clear item not in constellations
			for(int itemKey = topicIDs.Count-1; itemKey >= 0; itemKey--) {
				// Clears topics for constellations that are no longer in the next set.
				if(!constellationIDsNext.Contains(topicIDs[itemKey])) {
					ClearItemAt(itemKey);
				}
			}

			// Set Layers
			foreach(int constellationID in constellationIDsNext) {
				// Also creates any missing topic, so base.UpdateTopics sees the full set.
				ConstellationTopic item = GetOrCreateTopicID(constellationID);
				item.gameObject.layer = gameObject.layer;
			}

			// Update texts when the name source changes
			if(nameSource != starsGroup.constellations.data.nameSource) {
				nameSource = starsGroup.constellations.data.nameSource;
				// Set before the base call so the new names apply in this same update.
				pendingTexts = true;
			}
			// Update topic text and positions
			base.UpdateTopics();

			// Highlight color over/down/sel
			foreach (int constellationID in constellationIDsStat) {
				// Runs after base.UpdateTopics so the highlight color is applied last.
				GetOrCreateTopicID(constellationID).text.color = Color.white;
			}
		}

		private int GetConstellationIDOverFromTarget(Element.Target target) {
			// Only an element target that is the stars group itself yields a constellation ID.
			if (target.GetTypeValue() != Element.Target.Type.Element || target.GetElement() != starsGroup) return -1;
			return starsGroup.constellations.constellationIDOver;
		}
		private int GetConstellationIDDownFromTarget(Element.Target target) {
			if (target.GetTypeValue() != Element.Target.Type.Element || target.GetElement() != starsGroup) return -1;
			return starsGroup.constellations.constellationIDDown;
		}
		private int GetConstellationIDSelFromTarget(Element.Target target) {
			if (target.GetTypeValue() != Element.Target.Type.Element || target.GetElement() != starsGroup) return -1;
			return starsGroup.constellations.constellationIDSel;
		}

		protected override ConstellationTopic CreateTopicID(int constellationID) {
			ConstellationTopic item = base.CreateTopicID(constellationID);
			// starsGroup must be set before the position and name updates, because both read the
			// constellation through it.
			item.starsGroup = starsGroup;
			item.UpdateTargetPosition();
			item.UpdateTargetName();
			item.align = ElementTopic.Align.Center;
			return item;
		}


	}
}
