/*
 * Each update works out which bodies get a text label this frame, then brings the topic objects in
 * line with that set. UpdateTopics walks the element tree from the view root, adds the selected
 * body when the walk skipped it but it is on screen, and adds the body IDs that callers
 * registered. It then drops bodies with display turned off and bodies drawn too close to their
 * parent. Topics for bodies no longer listed are cleared. The rest are created or reused, styled
 * from per-type parameters and prefab fonts, and placed by calling BodyTopic's name, position and
 * placement methods in that order.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

namespace DrariFen.ViewAddons.ScreenTopics {
	/**
	DrariFen - Screen Topics Addon - Body Topics
	*/
	public class BodyTopics : ElementTopicsGeneric<BodyTopic, Body> {

		/// <summary>
		/// GetBodyTypeParams picks one of these six by body type and returns null for any other
		/// type.
		/// </summary>
		public BodyTypeParams paramsPlanet;
		public BodyTypeParams paramsMoon;
		public BodyTypeParams paramsDwarf;
		public BodyTypeParams paramsStar;
		public BodyTypeParams paramsComet;
		public BodyTypeParams paramsSpacecraft;

		[System.Serializable]
		public class BodyTypeParams {
			/// <summary>
			/// When false, color and scale below are ignored: the addon-wide topicColor is used and
			/// the scale factor is 1.
			/// </summary>
			public bool overrideScaleAndColor = false;
			public Color color = Color.white; // Default: Use global color (overrideScaleAndColor only)
			public float scale = 1.0f; // Default: Use global scale (overrideScaleAndColor only)
			/// <summary>
			/// All labels every on-screen body of this type that has a view. Any value but None
			/// still labels a body while it is hovered, pressed or selected. None hides this type
			/// even then.
			/// </summary>
			public ScreenTopicsAddon.EnableType enableType = ScreenTopicsAddon.EnableType.All;
		}
		
		/// <summary>
		/// Scratch list that UpdateTopics refills on every call with the bodies to label this
		/// frame.
		/// </summary>
		private List<Body> bodiesNext = new List<Body>();
		/// <summary>
		/// Keyed by the caller object, so each caller adds and clears its own body IDs without
		/// touching anyone else's. UpdateTopics removes IDs that are no longer in the body
		/// dictionary.
		/// </summary>
		private Dictionary<object, List<string>> dictBodyIDsManual = new Dictionary<object, List<string>>();
		
		private MSpace bodySelViewPosition = new MSpace();
		/// <summary>
		/// Threshold for a body's on-screen distance from its parent, computed as distance times
		/// QuadScreenSizePer. Stars use 0.15 instead.
		/// </summary>
		public const float HideOnScreenSizeDistBetweenBodies = 0.05f;
		
		/**
		Update/build the topics on the Element tree per-target. (e.g. focused, selected)
		*/
		public override void UpdateTopics() {
			// None removes every topic, including those of hovered or selected bodies.
			if(enableType == ScreenTopicsAddon.EnableType.None) {
				ClearItems();
				return;
			}

			// Get the bodies of the targets, Skip if not over/down/sel
			Body bodyOver = view.pointerEvents.GetElementOver().GetBody();
			Body bodyDown = view.pointerEvents.GetElementDown().GetBody();
			Body bodySel = view.pointerEvents.GetElementSel().GetBody();
			Body bodyFocus = view.pointerEvents.elementFocus.GetBody();
			bool interacting = (bodyOver != null || bodyDown != null || bodySel != null);

			// StatsOnly shows labels only while something is being interacted with.
			if(enableType == ScreenTopicsAddon.EnableType.StatsOnly && !interacting) {
				ClearItems();
				return;
			}

			// Process Bodies
			bodiesNext.Clear();
			// Depth-first walk over the whole tree that appends matching bodies to bodiesNext.
			ProcessElementsFromRoot(view.GetRootElement(), bodyOver, bodyDown, bodySel, bodyFocus);

			// Add the selected body without view when it is on screen
			if(bodySel != null && !bodiesNext.Contains(bodySel) && bodySel.view == null) {
				// Covers a selected body without a view that the tree walk did not add. Its
				// position comes from the view target, is negated as in BodyTopic, and the body is
				// added only if that point is on screen.
				view.target.FindElementViewPositonAndRotation(bodySel.selfTarget, ref bodySelViewPosition, double.NaN);
				if(view.camera.CheckOnScreen(-bodySelViewPosition.vector)) {
					bodiesNext.Add(bodySel);
				}
			}
			
			// Add manual entries
			foreach(List<string> bodyIDs in dictBodyIDsManual.Values) {
				// Walks backwards so that RemoveAt on a stale ID does not skip the next entry.
				for(int bodyIDsKey = bodyIDs.Count-1; bodyIDsKey >= 0; bodyIDsKey--) {
					string bodyID = bodyIDs[bodyIDsKey];
					if (!view.elementsAll.bodyIDDict.ContainsKey(bodyID)) {
						bodyIDs.RemoveAt(bodyIDsKey);
						continue;
					}
					Body body = view.elementsAll.bodyIDDict[bodyID];
					// A manual ID can name a body that the walk already added, so duplicates are
					// checked for.
					if(!bodiesNext.Contains(body)) {
						bodiesNext.Add(body);
					}
				}
			}

			// Final cap
			for(int bodyNextKey = bodiesNext.Count-1; bodyNextKey >= 0; bodyNextKey--) {
				Body body = bodiesNext[bodyNextKey];
				// Walks backwards so removals are safe. Bodies with display turned off are always
				// dropped, even when interacting.
				if (!body.enableDisplay) {
					bodiesNext.RemoveAt(bodyNextKey);
				} else if(body.parentTarget.GetBody() != null && bodyOver != body && bodyDown != body && bodySel != body) {
					Body parentBody = body.parentTarget.GetBody();
					float parentDist = parentBody.viewPosition.size;
					float parentQScreenSize = view.camera.QuadScreenSizePer(parentDist);
					// The separation is measured in the parent's space and scaled by the parent's
					// per-distance screen factor. For example, 0.1 × 0.3 = 0.03 is below 0.05, so
					// a moon's label is dropped. A star's label would be dropped under 0.15.
					if(body.position.GetSize(parentBody.viewPosition.space) * parentQScreenSize < (body.type == Body.BodyType.Star ? 0.15f : HideOnScreenSizeDistBetweenBodies)) { // Skip Topic if the body is too close to its parent on screen
						bodiesNext.RemoveAt(bodyNextKey);
					}
				}
			}

			// Clear item not in bodies
			if(bodiesNext.Count == 0) {
				// Nothing to show, so all topics are cleared at once instead of one by one.
				ClearItems();
				return;
			}
			for(int itemKey = topicIDs.Count-1; itemKey >= 0; itemKey--) {
				// Clears topics whose body left the list. GetOrCreateTopicID below reuses the
				// others.
				if(!bodiesNext.Contains(topicIDs[itemKey])) {
					ClearItemAt(itemKey);
				}
			}

			// Set topic details and color for each topics.
			float topicScaleBase = CalculateTopicScaleBase();
			foreach(Body body in bodiesNext) {
				bool bodyInteracting = (body == bodyOver || body == bodyDown || body == bodySel);
				BodyTypeParams params_ = GetBodyTypeParams(body.type);

				BodyTopic topicID = GetOrCreateTopicID(body);
				// Interacting bodies are labelled above the body, all others below it.
				topicID.align = bodyInteracting ? ElementTopic.Align.Top : ElementTopic.Align.Bottom;
				topicID.text.color = params_.overrideScaleAndColor ? params_.color : topicColor;
				// An override scale is taken relative to the global topicScale. For example,
				// topicScale 2 and a type scale 3 give base × 1.5.
				topicID.baseScale = topicScaleBase * (params_.overrideScaleAndColor ? params_.scale/topicScale : 1f);

				TextMeshPro pText = topicID.text;
				TextMeshPro prefabText = prefab.text;
				if(body.type == Body.BodyType.Star) {
					// Star labels copy their font settings from the star topics prefab instead of
					// this addon's prefab.
					prefabText = view.addons.screenTopics.starTopics.prefab.text; // Star Topics
				}
				// The font asset is refreshed only when the font actually changes.
				if(pText.font != prefabText.font) { // Update font (for space font only)
					pText.font = prefabText.font;
					pText.UpdateFontAsset();
				}
				pText.fontStyle = prefabText.fontStyle;
				pText.fontSize = prefabText.fontSize;
				
				if(bodyInteracting) {
					// White overrides the type or global color set above.
					topicID.text.color = Color.white;
				}
				// Order matters: UpdateTargetPosition sets targetPosition and targetDistance, and
				// UpdatePositionAndScaleFromTarget reads them.
				topicID.UpdateTargetName();
				topicID.UpdateTargetPosition();
				topicID.UpdatePositionAndScaleFromTarget();
				if(body.view!=null) {
					topicID.gameObject.layer = body.viewGroup.layer;
				}
				// Topics of bodies without a view stay allocated but inactive.
				topicID.gameObject.SetActive(body.view!=null); // Hide topics of bodies without view
			}

		}


		public BodyTopic GetTopicID(ElementGroup elementGroup, int elementGroupKey) {
			for(int i=0; i < topicIDs.Count; i++) {
				if(topicIDs[i].keyElementGroup == elementGroup && topicIDs[i].keyElementKey == elementGroupKey) {
					// Returns from items at the same index as the match in topicIDs, so the two
					// lists must stay index-aligned. Returns null when nothing matches.
					return items[i];
				}
			}
			return null;
		}


		private void ProcessElementsFromRoot(Element element, Body bodyOver, Body bodyDown, Body bodySel, Body bodyFocus) {
			Body body = element.body;
			if(body != null) {
				bool bodyInteracting = (body == bodyOver || body == bodyDown || body == bodySel);
				// The addon-wide enableType and the per-type enableType must both allow the body.
				if((enableType == ScreenTopicsAddon.EnableType.All && body.view!=null) || bodyInteracting) {
					BodyTypeParams params_ = GetBodyTypeParams(body.type);
					if((params_.enableType == ScreenTopicsAddon.EnableType.All && body.view!=null) || (params_.enableType != ScreenTopicsAddon.EnableType.None && bodyInteracting)) {
						// Off-screen bodies are skipped, except interacting bodies without a view.
						// Those are added wherever they are.
						if (topicsAddon.view.camera.CheckOnScreen(body.transformPosition) || (body.view == null && bodyInteracting)) {
							bodiesNext.Add(body);
						}
					}
				}
			}
			foreach(Element child in element.childs) {
				ProcessElementsFromRoot(child, bodyOver, bodyDown, bodySel, bodyFocus);
			}
			// Runs after the children are processed, so their bodies are already in bodiesNext.
			// Counts spacecraft children that have TLE data. Past index 40 (so after the first
			// 41), they are removed unless selected or focused.
			if(body!=null && body.type == Body.BodyType.Planet) { // Die out spacecraft topics (prevent performance impacts if possible and un-impactful to the user)
				int index = 0;
				foreach(Element child in body.childs) {
					if(child.body != null && child.body.type == Body.BodyType.Spacecraft && child.body.calc.tle != null) {
						bool bodyInteracting = (child == bodySel || child == bodyFocus); // Keep the interactiting bodies topic even if limit has passed
						if(index > 40 && !bodyInteracting && bodiesNext.Contains(child.body)) {
							bodiesNext.Remove(child.body);
						}
						++index;
					}
				}
			}

		}

		

		protected override BodyTopic CreateTopicID(Body body) {
			BodyTopic topicID = base.CreateTopicID(body);
			// Names the created GameObject after the body id.
			topicID.name = "Topic_" + body.id;
			return topicID;
		}

		/// <summary>
		/// Sets the same enableType on all six per-type parameter sets.
		/// </summary>
		public void SetEnableTypeToAllBodyTypeParams(ScreenTopicsAddon.EnableType _enableType) {
			paramsPlanet.enableType = _enableType;
			paramsMoon.enableType = _enableType;
			paramsDwarf.enableType = _enableType;
			paramsStar.enableType = _enableType;
			paramsComet.enableType = _enableType;
			paramsSpacecraft.enableType = _enableType;
		}
		public BodyTypeParams GetBodyTypeParams(Body.BodyType bodyType) {
			switch(bodyType) {
				case Body.BodyType.Planet: return paramsPlanet;
				case Body.BodyType.Moon: return paramsMoon;
				case Body.BodyType.Dwarf: return paramsDwarf;
				case Body.BodyType.Star: return paramsStar;
				case Body.BodyType.Comet: return paramsComet;
				case Body.BodyType.Spacecraft: return paramsSpacecraft;
				default: return null;
			}
		}

		public void AddBodyIDManual(object caller, string bodyID) {
			// A new caller gets its own list. An ID the caller already added is ignored.
			if (!dictBodyIDsManual.ContainsKey(caller)) {
				dictBodyIDsManual[caller] = new List<string>();
			} else if(dictBodyIDsManual[caller].Contains(bodyID)) {
				return;
			}
			dictBodyIDsManual[caller].Add(bodyID);
		}
		/// <summary>
		/// Removes one ID for this caller. Does nothing if the caller or the ID is unknown.
		/// </summary>
		public void ClearBodyIDsManual(object caller, string bodyID) {
			if (dictBodyIDsManual.ContainsKey(caller) && dictBodyIDsManual[caller].Contains(bodyID)) {
				dictBodyIDsManual[caller].Remove(bodyID);
			}
		}
		/// <summary>
		/// Empties the caller's list but keeps the caller's key in the dictionary.
		/// </summary>
		public void ClearBodyIDsManual(object caller) {
			if (dictBodyIDsManual.ContainsKey(caller)) {
				dictBodyIDsManual[caller].Clear();
			}
		}
	}
}
