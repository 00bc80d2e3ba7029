/*
 * Draws position lines from the view's focus to a chosen set of nearby stars and Messier objects,
 * and also to the hovered and selected object. Register hooks BeforeElementsAttach into the view
 * update. Each call decides whether the candidate list must be rebuilt or only repositioned,
 * filters it into a visible list by a distance band scaled from the view distance, and matches
 * that list against pooled PositionLinesElement instances. Candidate stars come from
 * FindStarsValidForLines, which keeps static caches between calls, and Messier objects come from
 * FindMessiersValidForLines.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DrariFen.DeepSpace;
using DrariFen.Stars;

namespace DrariFen.ViewAddons.PositionLines
{
	public class PositionLinesAddon : ViewAddon
	{
		/// <summary>
		/// Chooses how the focus is reduced before it is compared with the previous one. StarAndDSO
		/// walks up to the nearest star or deep-sky ancestor, so moving the focus between bodies
		/// under that ancestor keeps the current line set. AnyElement uses the focus itself, so
		/// every focus change rebuilds the lines.
		/// </summary>
		public enum UpdateOnTargetFocusTypeChange
		{
			AnyElement = 0,
			StarAndDSO,
		}

		/// <summary>
		/// One line endpoint: the referenced element, its classified kind, and its position
		/// relative to the focus, which UpdatePositionFrom refreshes.
		/// </summary>
		public class LineTarget
		{
			public enum Type
			{
				None = 0,
				Star,
				StarGeneric,
				Messier,
			}


			public Element.Target target;
			public Type type;
			public MSpace position;


			public LineTarget()
			{
				target = new Element.Target();
				type = Type.None;
				position = new MSpace();
			}

			public LineTarget(Element _element, Type _type)
			{
				target = new Element.Target(_element);
				type = _type;
				position = new MSpace();
			}

			public LineTarget(ElementGroup _elementGroup, int _groupKey, Type _type)
			{
				target = new Element.Target(_elementGroup, _groupKey);
				type = _type;
				position = new MSpace();
			}

			/// <summary>
			/// The fields are allocated before SetFromElementTarget runs, because that method
			/// copies into target and, when nothing matches, clears all three fields.
			/// </summary>
			public LineTarget(Element.Target _target)
			{
				target = new Element.Target();
				type = Type.None;
				position = new MSpace();

				SetFromElementTarget(_target);
			}

			public void CopyFrom(LineTarget _lineTarget)
			{
				target.CopyFrom(_lineTarget.target);
				type = _lineTarget.type;
				position.CopyFrom(_lineTarget.position);
			}

			/// <summary>
			/// The stars-group test runs first, so a star addressed through the group becomes Star
			/// and not StarGeneric. A target that matches none of the three kinds is not copied;
			/// the line target is cleared to None instead, and callers test for None to skip it.
			/// </summary>
			public void SetFromElementTarget(Element.Target _target)
			{
				if (IsElementTargetStar(_target)) { type = Type.Star; }
				else if (IsElementTargetStarGenericAndValid(_target)) { type = Type.StarGeneric; }
				else if (IsElementTargetMessier(_target)) { type = Type.Messier; }
				else { Clear(); return; }

				target.CopyFrom(_target);
			}

			public void Clear()
			{
				target.ClearElement();
				type = Type.None;
				position.Clear();
			}

			/// <summary>
			/// Writes into position where this target lies as seen from parent; every caller here
			/// passes the current focus target.
			/// </summary>
			public void UpdatePositionFrom(Element.Target parent)
			{
				parent.FindRelativePositionAndRotation(target, ref position, double.NaN);
			}

			/// <summary>
			/// Orders targets by ascending distance from the focus, for List.Sort. When the two
			/// positions are in different spaces, both are converted to the integer mean of the two
			/// spaces before their squared lengths are compared. For example, spaces 10 and 13 are
			/// compared in space 11.
			/// </summary>
			public static int DistanceComparer(LineTarget lineTarget0, LineTarget lineTarget1)
			{
				if (lineTarget0.position.space == lineTarget1.position.space)
				{
					if      (lineTarget0.position.vector.sqrMagnitude < lineTarget1.position.vector.sqrMagnitude) { return -1; }
					else if (lineTarget0.position.vector.sqrMagnitude > lineTarget1.position.vector.sqrMagnitude) { return  1; }
					else { return 0; }
				}
				else
				{
					int space = (lineTarget0.position.space + lineTarget1.position.space) / 2;
					Vector3 vector0 = lineTarget0.position.GetVector(space);
					Vector3 vector1 = lineTarget1.position.GetVector(space);

					if      (vector0.sqrMagnitude < vector1.sqrMagnitude) { return -1; }
					else if (vector0.sqrMagnitude > vector1.sqrMagnitude) { return  1; }
					else { return 0; }
				}
			}
		}


		public PositionLinesElement lineElementPrefab;
		public Material material; // Base material for the lines; copies get the tint colors of materialTypeStar, materialTypeMessier and materialSel
		[NonSerialized]
		public Material materialTypeStar;
		[NonSerialized]
		public Material materialTypeMessier;
		[NonSerialized]
		public Material materialDef;
		[NonSerialized]
		public Material materialSel;

		public float lineWidth = 2.5f;

		public float lineShowDuration = 0.4f;
		public float particleScale = 2.5f;

		public Color colorTypeStar;
		public Color colorTypeMessier;
		public Color colorSel;

		public float alphaLineVertical = 1.0f;
		public float alphaLineHorizontal = 0.6f;
		public float alphaOnTop = 0.75f;
		public float alphaOnPlaneFront = 1.0f;
		public float alphaOnPlaneBack = 0.5f;

		public bool findPointerStar = true;
		public UpdateOnTargetFocusTypeChange updateOnTargetFocusTypeChange = UpdateOnTargetFocusTypeChange.StarAndDSO;

		/// <summary>
		/// The focus the line positions were last computed from; each update compares it with the
		/// view focus to detect a change.
		/// </summary>
		[NonSerialized]
		public Element.Target focusTarget = new Element.Target();
		/// <summary>
		/// The stored FindNearestFocusTargetOfType result; a change here triggers a full rebuild of
		/// lineTargets.
		/// </summary>
		[NonSerialized]
		public Element.Target focusTargetOfType = new Element.Target();
		/// <summary>
		/// The view distance stored at the end of each update, used on the next update to detect a
		/// zoom jump.
		/// </summary>
		[NonSerialized]
		public MDist focusDist = new MDist();

		/// <summary>
		/// Reused every update for the hovered element; lineTargetSel does the same for the
		/// selection, and either may be handed to a line element.
		/// </summary>
		[NonSerialized]
		public LineTarget lineTargetOver = new LineTarget();
		[NonSerialized]
		public LineTarget lineTargetSel = new LineTarget();
		/// <summary>
		/// The nearest star or DSO ancestor of the focus; it is appended to the visible list
		/// whenever any other line is shown.
		/// </summary>
		[NonSerialized]
		public LineTarget lineTargetFocus = new LineTarget();

		/// <summary>
		/// Line candidates, sorted by distance from the focus when rebuilt; the visibility pass
		/// relies on that order to stop early.
		/// </summary>
		[NonSerialized]
		public List<LineTarget> lineTargets = new List<LineTarget>();
		/// <summary>
		/// Hover and selection targets of the current update; the selection is left out when it
		/// equals the hover target.
		/// </summary>
		[NonSerialized]
		public List<LineTarget> lineTargetsStats = new List<LineTarget>();
		/// <summary>
		/// Rebuilt every update from in-band lineTargets, in-band stats targets and the focus
		/// target.
		/// </summary>
		[NonSerialized]
		public List<LineTarget> lineTargetsVisible = new List<LineTarget>();
		/// <summary>
		/// Active line elements; these stay in the list even after their target leaves the visible
		/// list.
		/// </summary>
		[NonSerialized]
		public List<PositionLinesElement> lineElements = new List<PositionLinesElement>();
		/// <summary>
		/// Elements returned by ClearLineElements or ClearLineElement; one is popped before any new
		/// element is instantiated.
		/// </summary>
		[NonSerialized]
		public Stack<PositionLinesElement> lineElementsPool = new Stack<PositionLinesElement>();

		/// <summary>
		/// Distance band for showing lines, recomputed each update by dividing the view distance by
		/// the two screen-size constants.
		/// </summary>
		private MDist targetsViewDistMin = new MDist();
		private MDist targetsViewDistMax = new MDist();
		/// <summary>
		/// These two are used only for distStepSize: Lerp(0.30, 1.30, 0.2) / 0.30 = 0.50 / 0.30 ≈
		/// 1.67.
		/// </summary>
		private const float BaseDistScreenSizeMin = 0.30f;
		private const float BaseDistScreenSizeMax = 1.30f;
		/// <summary>
		/// Computed once with View.Camera.QuadDistance. The view distance is divided by the Near
		/// value for the upper band limit and by the Far value for the lower limit.
		/// </summary>
		private static float BaseDistScreenSizeNear = View.Camera.QuadDistance(0.65f, 60.0f);
		private static float BaseDistScreenSizeFar = View.Camera.QuadDistance(0.15f, 60.0f);
		private static List<int> genericStarsWithIDs = new List<int>();

		/// <summary>
		/// Returns early once initDone is set, so the tinted copies are made only on the first
		/// pass. Each copy takes its matching serialized color through the _TintColor shader
		/// property before base.Init runs.
		/// </summary>
		public override void Init(View _view)
		{
			if (initDone) { return; }

			// Create materials

			materialTypeStar = new Material(material);
			materialTypeMessier = new Material(material);
			materialSel = new Material(material);

			materialTypeStar.SetColor("_TintColor", new Color(colorTypeStar.r, colorTypeStar.g, colorTypeStar.b, colorTypeStar.a));
			materialTypeMessier.SetColor("_TintColor", new Color(colorTypeMessier.r, colorTypeMessier.g, colorTypeMessier.b, colorTypeMessier.a));
			materialSel.SetColor("_TintColor", new Color(colorSel.r, colorSel.g, colorSel.b, colorSel.a));


			base.Init(_view);
		}

		protected override void Register()
		{
			base.Register();

			view.onUpdateView_BeforeElementsAttach += BeforeElementsAttach;
		}

		/// <summary>
		/// Besides unhooking the update, this returns every active line element to the pool.
		/// </summary>
		protected override void Unregister()
		{
			base.Unregister();

			view.onUpdateView_BeforeElementsAttach -= BeforeElementsAttach;

			ClearLineElements();
		}

		/// <summary>
		/// Order of steps: detect a focus change, rebuild or reposition the candidates, sort, take
		/// hover and selection, filter into the visible list, then create any missing line elements
		/// and flag which elements remain visible.
		/// </summary>
		private void BeforeElementsAttach()
		{
			// This local hides the field of the same name; the comparison below uses
			// this.focusTargetOfType for the stored value.
			Element.Target focusTargetOfType = FindNearestFocusTargetOfType(view.target.focus, updateOnTargetFocusTypeChange);

			bool focusTargetChanged = !focusTarget.EqualsCountingWithCreatedGroupChild(view.target.focus);
			bool focusTargetOfTypeChanged = !this.focusTargetOfType.EqualsCountingWithCreatedGroupChild(focusTargetOfType);
			bool lineTargetsChanged = false;

			// Also entered when the focus is unchanged, focusDist has a positive size, and
			// Metrics.LogDist between the stored distance and the view position exceeds 1. In that
			// case only the show animation of the existing lines restarts.
			if (focusTargetChanged || (focusDist.size > 0 && Metrics.LogDist(focusDist, view.target.position) > 1))
			{
				if (focusTargetChanged)
				{
					focusTarget.CopyFrom(view.target.focus);
					this.focusTargetOfType.CopyFrom(focusTargetOfType);

					// A full rebuild happens only when the star or DSO ancestor changed; otherwise
					// the existing candidates are kept and only their positions are refreshed from
					// the new focus.
					if (focusTargetOfTypeChanged)
					{
						lineTargets.Clear();

						// FindIDs returns its own static list, which its next call clears, so the
						// IDs are copied into LineTarget objects immediately.
						List<int> starIDs = FindStarsValidForLines.FindIDs(view.elementsAll.starsGroup, focusTarget);
						List<MessierObject> messiers = FindMessiersValidForLines.FindMessiers(view.elementsAll.messier);

						foreach (int starID in starIDs)
						{
							lineTargets.Add(new LineTarget(view.elementsAll.starsGroup, starID, LineTarget.Type.Star));
						}
						foreach (MessierObject messier in messiers)
						{
							lineTargets.Add(new LineTarget(messier.dso, LineTarget.Type.Messier));
						}
						for (int i = 0; i < lineTargets.Count; i++)
						{
							lineTargets[i].UpdatePositionFrom(focusTarget);
						}

						lineTargetsChanged = true;
					}
					else
					{
						for (int i = 0; i < lineTargets.Count; i++)
						{
							lineTargets[i].UpdatePositionFrom(focusTarget);
						}
					}

					// Always uses StarAndDSO, so the focus endpoint is a star or DSO whatever
					// updateOnTargetFocusTypeChange says.
					lineTargetFocus.SetFromElementTarget(FindNearestFocusTargetOfType(view.target.focus, UpdateOnTargetFocusTypeChange.StarAndDSO));

					// On a focus change every element is pooled, because each one is parented to
					// the focus target when it is created.
					ClearLineElements();
				}
				else
				{
					foreach (PositionLinesElement lineElement in lineElements)
					{
						lineElement.showPercent = 0; // instantly reset to create scale-up animation on focus
					}
				}
			}

			// Find star IDs that represent children of generic star systems

			genericStarsWithIDs.Clear();

			foreach (int genericStarID in view.elementsAll.starsGroup.genericStarSystem.starIDs.Keys)
			{
				view.elementsAll.starsGroup.stars.data.GetAllStarIDsInStarSystem(genericStarID, ref genericStarsWithIDs);
			}

			// The list is sorted only after a rebuild; repositioning alone keeps the previous
			// order.
			if (lineTargetsChanged)
			{
				lineTargets.Sort(LineTarget.DistanceComparer);
			}


			focusDist.CopyFrom(view.target.position);
			lineTargetOver.SetFromElementTarget(view.pointerEvents.GetElementOver());
			lineTargetSel.SetFromElementTarget(view.pointerEvents.GetElementSel());

			lineTargetsStats.Clear();

			// Hover and selection are also measured from the focus. The selection is skipped when
			// it refers to the same target as the hover, so a selected element under the pointer
			// gets one stats entry.
			if (lineTargetOver.type != LineTarget.Type.None)
			{
				lineTargetOver.UpdatePositionFrom(focusTarget);
				lineTargetsStats.Add(lineTargetOver);
			}
			if (lineTargetSel.type != LineTarget.Type.None)
			{
				lineTargetSel.UpdatePositionFrom(focusTarget);
				if (!lineTargetSel.target.EqualsCountingWithCreatedGroupChild(lineTargetOver.target)) { lineTargetsStats.Add(lineTargetSel); }
			}

			lineTargetsVisible.Clear();

			// With no candidates nothing is visible, including the hover, selection and focus
			// lines.
			if (lineTargets.Count > 0)
			{
				targetsViewDistMin.CopyFrom(view.target.position);
				targetsViewDistMax.CopyFrom(view.target.position);
				// Dividing the view distance by the far and near constants gives the lower and
				// upper distance limits.
				targetsViewDistMin.size /= BaseDistScreenSizeFar;
				targetsViewDistMax.size /= BaseDistScreenSizeNear;


				foreach (LineTarget lineTarget in lineTargets)
				{
					// Because lineTargets is sorted ascending, the first target beyond the upper
					// limit ends the scan, while targets below the lower limit are only skipped.
					if (lineTarget.position < targetsViewDistMin) { continue; }
					if (lineTarget.position > targetsViewDistMax) { break; }

					lineTargetsVisible.Add(lineTarget);
				}
				// Stats targets are unsorted, so each one is range-checked individually and added
				// only when no visible candidate refers to the same target.
				foreach (LineTarget lineTarget in lineTargetsStats)
				{
					if (lineTarget.position >= targetsViewDistMin && lineTarget.position <= targetsViewDistMax)
					{
						bool alreadyInLineTargetsVisible = false;

						foreach (LineTarget lineTargetCompare in lineTargetsVisible)
						{
							if (lineTarget.target.EqualsCountingWithCreatedGroupChild(lineTargetCompare.target))
							{
								alreadyInLineTargetsVisible = true;
								break;
							}
						}

						if (!alreadyInLineTargetsVisible) { lineTargetsVisible.Add(lineTarget); }
					}
				}
			}
			// The focus endpoint is appended only when at least one other line is shown, and it is
			// None when the focus has no star or DSO ancestor.
			if (lineTargetsVisible.Count > 0) { lineTargetsVisible.Add(lineTargetFocus); }


			// Update line elements

			foreach (LineTarget lineTarget in lineTargetsVisible)
			{
				// Matching to existing elements uses EqualsCountingWithCreatedGroupChild on the
				// targets, not LineTarget reference identity.
				bool created = false;

				foreach (PositionLinesElement lineElement in lineElements)
				{
					if (lineElement.lineTarget.target.EqualsCountingWithCreatedGroupChild(lineTarget.target))
					{
						created = true;
						break;
					}
				}

				if (!created)
				{
					// SetAsLastSibling places the reused or new element last among this
					// transform's children.
					PositionLinesElement lineElement = (lineElementsPool.Count > 0 ? lineElementsPool.Pop() : Instantiate(lineElementPrefab, transform));
					lineElement.transform.SetAsLastSibling();
					lineElement.SetParent(focusTarget);
					lineElement.Init(this, lineTarget, view);
					lineElements.Add(lineElement);
				}
			}

			// Elements whose target left the visible list are not pooled here; they stay in
			// lineElements with lineTargetVisible set to false.
			foreach (PositionLinesElement lineElement in lineElements)
			{
				lineElement.lineTargetVisible = false;

				foreach (LineTarget lineTarget in lineTargetsVisible)
				{
					if (lineElement.lineTarget.target.EqualsCountingWithCreatedGroupChild(lineTarget.target))
					{
						lineElement.lineTargetVisible = true;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Walks up through GetParent and returns the first target that is a stars-group entry, an
		/// element with a DSO, or an element with a star body. It returns the focus itself when
		/// nothing matches before an empty target, when the mode is AnyElement, or when the focus
		/// is null or empty.
		/// </summary>
		private static Element.Target FindNearestFocusTargetOfType(Element.Target focusTarget, UpdateOnTargetFocusTypeChange updateOnTargetFocusTypeChange)
		{
			if (focusTarget != null && !focusTarget.IsEmpty() && updateOnTargetFocusTypeChange == UpdateOnTargetFocusTypeChange.StarAndDSO)
			{
				for (Element.Target target = focusTarget; !target.IsEmpty(); target = target.GetParent())
				{
					if ((target.GetTypeValue() == Element.Target.Type.Group   && target.GetElementGroup() is StarsGroup) ||
						(target.GetTypeValue() == Element.Target.Type.Element && (target.GetElement().dso != null || (target.GetBody() != null && target.GetBody().type == Body.BodyType.Star))))
					{
						return target;
					}
				}
			}

			return focusTarget;
		}

		/// <summary>
		/// True for a star addressed as a key of a StarsGroup rather than as its own element.
		/// </summary>
		private static bool IsElementTargetStar(Element.Target target)
		{
			return target.GetTypeValue() == Element.Target.Type.Group && target.GetElementGroup() is StarsGroup;
		}

		private static bool IsElementTargetStarGenericAndValid(Element.Target target)
		{
			return target.GetBody() != null && target.GetBody().type == Body.BodyType.Star;
		}

		/// <summary>
		/// Only element targets whose DSO carries Messier data qualify.
		/// </summary>
		private static bool IsElementTargetMessier(Element.Target target)
		{
			if (target.GetTypeValue() != Element.Target.Type.Element) { return false; }

			Element element = target.GetElement();
			return element.dso != null && element.dso.messier != null;
		}

		/// <summary>
		/// Pools every active element; called on a focus change and on unregister.
		/// </summary>
		private void ClearLineElements()
		{
			foreach (PositionLinesElement lineElement in lineElements)
			{
				lineElement.ClearLineElement();
				lineElementsPool.Push(lineElement);
			}

			lineElements.Clear();
		}

		/// <summary>
		/// The single-element counterpart of ClearLineElements.
		/// </summary>
		public void ClearLineElement(PositionLinesElement lineElement)
		{
			lineElement.ClearLineElement();
			lineElements.Remove(lineElement);
			lineElementsPool.Push(lineElement);
		}


		/// <summary>
		/// Greedy grouping in source order: an object is dropped when an earlier kept object has an
		/// absolute log-size difference under 0.25 and a direction within 20 degrees, so one object
		/// represents each such cluster.
		/// </summary>
		private static class FindMessiersValidForLines
		{
			public static List<MessierObject> FindMessiers(List<MessierObject> source)
			{
				List<MessierObject> ids = new List<MessierObject>();

				for (int i = 0; i < source.Count; i++)
				{
					int parentID = -1;
					MSpace position = source[i].dso.position;

					for (int i2 = 0; i2 < ids.Count; i2++)
					{
						MSpace compPosition = ids[i2].dso.position;

						if (Mathf.Abs(Metrics.GetDeltaLogSize(position, compPosition)) < 0.25f) // 0.25 ~ 44px size difference
						{
							if (Vector3.Angle(position.vector.normalized, compPosition.vector.normalized) < 20.0f)
							{
								parentID = i2;
								break;
							}
						}
					}

					// A clustered object replaces its representative when it has a localized
					// common name and the representative has none. Later objects are then compared
					// against the replacement's position.
					if (parentID == -1) { ids.Add(source[i]); }
					else if (!string.IsNullOrEmpty(source[i].GetLocalizedCommonName()) && string.IsNullOrEmpty(ids[parentID].GetLocalizedCommonName())) { ids[parentID] = source[i]; } // override if parent doesn't have name
				}

				return ids;
			}
		}

		/// <summary>
		/// Picks stars for lines in widening distance shells around the focus. All state is static:
		/// sourceIDs is a permutation of up to the first 20000 star indices, created once and
		/// re-sorted on every call, and sourcePositions holds each star's offset from the focus,
		/// indexed by star ID.
		/// </summary>
		private static class FindStarsValidForLines
		{
			private static List<int> sourceIDs = null;
			private static List<Vector3> sourcePositions = null;
			private static StarsGroup starsGroup;

			private static Element.Target focusTarget = new Element.Target();
			private static MSpace focusPosition = new MSpace();

			private static List<int> ids = new List<int>();

			public static List<int> FindIDs(StarsGroup _starsGroup, Element.Target _focusTarget)
			{
				starsGroup = _starsGroup;

				if (sourceIDs != null && focusTarget == _focusTarget) { return ids; }

				ids.Clear();
				focusTarget.CopyFrom(_focusTarget);


				// Reset source if not yet created

				if (sourceIDs == null)
				{
					// Caps the pool at 20000 stars, or fewer if the data has fewer positions; with
					// no stars, an empty list is returned.
					int sourceCount = 20000;
					if (sourceCount > starsGroup.stars.data.starPositions.Count) { sourceCount = starsGroup.stars.data.starPositions.Count; }

					sourceIDs = new List<int>(sourceCount);
					sourcePositions = new List<Vector3>(sourceCount);

					for (int i = 0; i < sourceCount; i++)
					{
						sourceIDs.Add(i);
						sourcePositions.Add(Vector3.zero);
					}

					if (sourceCount == 0) { return ids; }
				}


				// Find position of focus target relative to stars

				starsGroup.selfTarget.FindRelativePositionAndRotation(focusTarget, ref focusPosition, double.NaN);

				// The focus position found relative to the stars group is negated and rotated by
				// the inverse group rotation before it is converted to space 16 and subtracted
				// from starPositions.
				focusPosition.vector = Quaternion.Inverse(starsGroup.rotation) * -focusPosition.vector;


				// Update source positions with respect to focus target

				Vector3 offsetPosition = focusPosition.GetVector(16);

				// For an offset below 0.0001, the raw positions are copied and the subtraction is
				// skipped.
				if (offsetPosition.magnitude > 0.0001f)
				{
					for (int i = 0; i < sourceIDs.Count; i++)
					{
						sourcePositions[i] = starsGroup.stars.data.starPositions[i] - offsetPosition;
					}
				}
				else
				{
					for (int i = 0; i < sourceIDs.Count; i++)
					{
						sourcePositions[i] = starsGroup.stars.data.starPositions[i];
					}
				}


				// Sort by distance to focus target

				sourceIDs.Sort(StarDistComparer);


				// Find closest and most distant star

				int distIndexClosest = 0;
				// sourceIDs is now ascending by distance, so the last index holds the farthest
				// star.
				int distIndexFarthest = (sourceIDs.Count - 1);

				// Entries at exactly zero offset are skipped when finding the closest star; if
				// every entry is zero, an empty list is returned.
				while (sourcePositions[sourceIDs[distIndexClosest]].magnitude == 0)
				{
					distIndexClosest++;
					if (distIndexClosest >= sourceIDs.Count) { return ids; }
				}

				float distClosest = sourcePositions[sourceIDs[distIndexClosest]].magnitude;
				float distFarthest = sourcePositions[sourceIDs[distIndexFarthest]].magnitude;


				// Find stars within predefined size distances in iterative steps

				int i0 = 0;
				float dist = distClosest;
				// Each step widens the shell radius by about 1.67. For example, a closest star at
				// 3 gives shell limits of 5, 8.33, 13.9 and so on, until the limit reaches the
				// farthest star.
				float distStepSize = Mathf.Lerp(BaseDistScreenSizeMin, BaseDistScreenSizeMax, 0.2f) / BaseDistScreenSizeMin;
				// Per shell, at most 10 stars are examined, and after 5 are accepted, stars dimmer
				// than apparent magnitude 2 stop the shell.
				int maxCountPerStep = 5;
				int maxSiblingsTotal = 10;
				int step = 0;

				List<int> starIDsFiltered = new List<int>();
				List<int> starIDsDone = new List<int>();

				// i0 carries over between steps, so each shell holds only the stars between the
				// previous and the current radius, and zero-offset entries are passed over.
				while (i0 < sourceIDs.Count && dist < distFarthest)
				{
					step++;

					dist *= distStepSize;
					starIDsFiltered.Clear();
					starIDsDone.Clear();
					while (i0 < sourceIDs.Count && sourcePositions[sourceIDs[i0]].sqrMagnitude < dist * dist)
					{
						if (sourcePositions[sourceIDs[i0]].sqrMagnitude > 0) { starIDsFiltered.Add(sourceIDs[i0]); }
						i0++;
					}
					if (starIDsFiltered.Count > 0)
					{
						// Brightest first, since a lower apparent magnitude is brighter; the
						// magnitude break below therefore ends the shell, because every later star
						// is at least as dim.
						starIDsFiltered.Sort(StarAppMagComparer);

						for (int starIDsI = 0; starIDsI < starIDsFiltered.Count && starIDsI < maxSiblingsTotal; starIDsI++)
						{
							if (starIDsDone.Count >= maxCountPerStep && starsGroup.stars.data.ComputeStarAppMag(starIDsFiltered[starIDsI]) > 2.0f) { break; } // too many stars, maximal of 5 and not among the brightest

							// A star within 10 degrees of one already accepted in this shell is
							// dropped. starIDsDone is reset for each shell, so stars in different
							// shells may share a direction.
							bool similarFoundInPrevious = false;
							Vector3 starPosition = sourcePositions[starIDsFiltered[starIDsI]];

							for (int starIDsDoneI = 0; starIDsDoneI < starIDsDone.Count; starIDsDoneI++)
							{
								Vector3 starDonePosition = sourcePositions[starIDsDone[starIDsDoneI]];

								if (Vector3.Angle(starPosition, starDonePosition) < 10.0f)
								{
									similarFoundInPrevious = true;
									break;
								}
							}

							if (!similarFoundInPrevious) { starIDsDone.Add(starIDsFiltered[starIDsI]); }
						}

						for (int starIDsI = 0; starIDsI < starIDsDone.Count; starIDsI++)
						{
							ids.Add(starIDsDone[starIDsI]);
						}
					}
				}

				return ids;
			}

			/// <summary>
			/// Compares star IDs by the squared length of their offset from the focus; sourceIDs
			/// values index sourcePositions directly.
			/// </summary>
			private static int StarDistComparer(int starKey0, int starKey1)
			{
				Vector3 vector0 = sourcePositions[starKey0];
				Vector3 vector1 = sourcePositions[starKey1];

				if      (vector0.sqrMagnitude < vector1.sqrMagnitude) { return -1; }
				else if (vector0.sqrMagnitude > vector1.sqrMagnitude) { return  1; }
				else { return 0; }
			}

			private static int StarAbsMagComparer(int starKey0, int starKey1)
			{
				float absMag0 = starsGroup.stars.data.starAbsMags[starKey0];
				float absMag1 = starsGroup.stars.data.starAbsMags[starKey1];

				if      (absMag0 < absMag1) { return -1; }
				else if (absMag0 > absMag1) { return  1; }
				else { return 0; }
			}

			/// <summary>
			/// Recomputes the apparent magnitude on every comparison and sorts ascending.
			/// </summary>
			private static int StarAppMagComparer(int starKey0, int starKey1)
			{
				float appMag0 = starsGroup.stars.data.ComputeStarAppMag(starKey0);
				float appMag1 = starsGroup.stars.data.ComputeStarAppMag(starKey1);

				if      (appMag0 < appMag1) { return -1; }
				else if (appMag0 > appMag1) { return  1; }
				else { return 0; }
			}
		}
	}
}
