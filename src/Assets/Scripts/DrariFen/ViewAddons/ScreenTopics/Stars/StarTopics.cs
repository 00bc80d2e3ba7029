/*
 * Keeps star name topics in sync with the view on each update. UpdateTopics gathers candidate star
 * IDs from primary stars, generic star systems, hover, selection, the last selected star,
 * per-caller manual requests and the focus star. It then drops stars drawn as bodies and stars
 * crowding the focus star on screen, clears stale topics, creates or updates the rest, and
 * recolors them. AddStarIDManual and the ClearStarIDsManual overloads maintain the per-caller
 * requests that UpdateTopics reads from dictStarIDsManual.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DrariFen.Stars;

namespace DrariFen.ViewAddons.ScreenTopics
{
	public class StarTopics : ElementTopicsGeneric<StarTopic, int>
	{
		/// <summary>
		/// Primary star IDs, filled once and kept until cleared, unless updatePerFrame refills the
		/// list each update.
		/// </summary>
		private List<int> starIDsMain = new List<int>();
		private List<int> starIDsInSystem = new List<int>();
		private List<int> starIDsStat = new List<int>();
		private List<int> starIDsNext = new List<int>();
		/// <summary>
		/// The most recently selected star; it is kept while nothing is selected and reset to -1
		/// when a non-star is selected.
		/// </summary>
		private int starIDSelLast = -1;

		/// <summary>
		/// The union of all callers' manual star IDs; each caller's own list lives in
		/// dictStarIDsManual.
		/// </summary>
		private List<int> starIDsManual = new List<int>();
		private Dictionary<object, List<int>> dictStarIDsManual = new Dictionary<object, List<int>>();

		public StarsGroup starsGroup;
		public bool updatePerFrame = false; // will make name of nearest stars flicker slightly

		/// <summary>
		/// A star is hidden when its offset from the focus star times the focus star's screen size
		/// per unit falls below this value.
		/// </summary>
		public const float HideOnScreenSizeDistBetweenStars = 0.15f;

		private static Dictionary<int, float> starAppMagDict = new Dictionary<int, float>();


		public override void UpdateTopics()
		{
			// Without a view, all topics are cleared.
			if (starsGroup.view == null)
			{
				ClearItems();
				return;
			}

			gameObject.layer = starsGroup.viewGroup.layer;


			// Get star IDs to show topics for

			if (enableType == ScreenTopicsAddon.EnableType.All)
			{
				if (starIDsMain.Count == 0 || updatePerFrame)
				{
					starIDsMain.Clear();
					for (int i = 0; i < starsGroup.stars.data.primaryStarIDs.Count; i++)
					{
						starIDsMain.Add(starsGroup.stars.data.primaryStarIDs[i]);
					}
				}
			}
			else
			{
				starIDsMain.Clear();
			}

			starIDsInSystem.Clear();

			foreach (int starID in starsGroup.genericStarSystem.starIDs.Keys)
			{
				starsGroup.stars.data.GetAllStarIDsInStarSystem(starID, ref starIDsInSystem);
			}

			Element.Target elementOver = view.pointerEvents.GetElementOver();
			Element.Target elementSel = view.pointerEvents.GetElementSel();

			int starIDOver = GetStarIDFromTarget(elementOver);
			int starIDSel = GetStarIDFromTarget(elementSel);

			starIDsStat.Clear();

			// Hovered and selected stars form the stats list: they get top alignment and white
			// text, and the crowding filter does not remove them.
			if (starIDOver != -1 && !starIDsStat.Contains(starIDOver)) { starIDsStat.Add(starIDOver); }
			if (starIDSel != -1 && !starIDsStat.Contains(starIDSel)) { starIDsStat.Add(starIDSel); }

			if (starIDSel != -1)
			{
				starIDSelLast = starIDSel;
			}
			else if (elementSel != null && !elementSel.IsEmpty())
			{
				starIDSelLast = -1;
			}

			// Sources are merged without duplicates; main stars are added without a duplicate
			// check.
			starIDsNext.Clear();

			foreach (int starID in starIDsMain)
			{
				starIDsNext.Add(starID);
			}
			foreach (int starID in starIDsInSystem)
			{
				if (!starIDsNext.Contains(starID)) { starIDsNext.Add(starID); }
			}
			foreach (int starID in starIDsStat)
			{
				if (!starIDsNext.Contains(starID)) { starIDsNext.Add(starID); }
			}

			if (starIDSelLast != -1 && !starIDsNext.Contains(starIDSelLast)) { starIDsNext.Add(starIDSelLast); }

			foreach (List<int> starIDsManual in dictStarIDsManual.Values)
			{
				foreach (int starID in starIDsManual)
				{
					if (!starIDsNext.Contains(starID)) { starIDsNext.Add(starID); }
				}
			}

			int focusStarID = StarsGroup.FindStarIDFromTargetHierarchy(view.target.focus, true);
			if (focusStarID != -1 && !starIDsNext.Contains(focusStarID)) { starIDsNext.Add(focusStarID); }


			// Remove topics for star bodies that are rendered with body (instead of intensity lines)

			foreach (KeyValuePair<int, Element> keyChild in starsGroup.keyChilds)
			{
				// Stars whose key child has a displayed body lose their topic.
				if (keyChild.Value.body != null && keyChild.Value.body.enableDisplay && starIDsNext.Contains(keyChild.Key)) { starIDsNext.Remove(keyChild.Key); }
			}


			// Remove topics near focus by screen size

			// First get star position from starsGroup.keyChilds because if not yet created, it returns default and allows more stars to be listed from the start

			if (focusStarID != -1)
			{
				Vector3 focusStarPosition = starsGroup.GetKeyChildTransformPosition(focusStarID);
				float focusStarDist = focusStarPosition.magnitude;

				if (focusStarDist > 0.001f)
				{
					// Example: with a screen size per unit of 0.05, any other non-stats star
					// closer than 3 units to the focus star is removed, since 3 × 0.05 = 0.15.
					float focusStarSizeOnScreenPer = view.camera.QuadScreenSizePer(focusStarDist);

					// The loop runs backwards so that RemoveAt does not skip entries.
					for (int i = starIDsNext.Count - 1; i >= 0; i--)
					{
						if (starIDsNext[i] != focusStarID && !starIDsStat.Contains(starIDsNext[i]))
						{
							Vector3 starPosition = starsGroup.GetKeyChildTransformPosition(starIDsNext[i]);
							float posDist = (starPosition - focusStarPosition).magnitude;

							if (posDist * focusStarSizeOnScreenPer < HideOnScreenSizeDistBetweenStars)
							{
								starIDsNext.RemoveAt(i);
							}
						}
					}
				}
			}


			// Remove existing topics for stars not in starIDsNext

			for (int i = topicIDs.Count - 1; i >= 0; i--)
			{
				// Topics are cleared by index while looping backwards, for the same reason.
				if (!starIDsNext.Contains(topicIDs[i]))
				{
					ClearItemAt(i);
				}
			}


			// Create new topics for star IDs in starIDsNext

			starsGroup.manualStarIDNearFar.Clear();

			// manualStarIDNearFar is rebuilt to hold exactly the stars that get topics this
			// update.
			foreach (int starID in starIDsNext)
			{
				Vector3 position = starsGroup.GetKeyChildTransformPosition(starID);
				StarTopic topic = GetOrCreateTopicID(starID);
				topic.targetPosition = position;
				topic.targetDistance = position.magnitude;
				topic.align = (starIDsStat.Contains(starID) ? StarTopic.Align.Top : StarTopic.Align.Bottom);
				topic.gameObject.layer = gameObject.layer;
				starsGroup.manualStarIDNearFar.Add(starID);

				if (starsGroup.keysWithCreatedKeyChilds.Contains(starID)) { topic.UpdateTargetName(); } // Update target name only if child is already created by element related to this key. If its not created, we use the generic name
			}
			base.UpdateTopics();


			// Update colors

			foreach (StarTopic topic in this.items)
			{
				// Generic system stars take the body topic color first, and stats stars are set to
				// white afterwards, so hover and selection override it.
				if (starsGroup.genericStarSystem.starIDs.ContainsKey(topic.id)) { topic.text.color = view.addons.screenTopics.bodyTopics.topicColor; }
			}
			foreach (int starID in starIDsStat)
			{
				StarTopic topic = GetTopicID(starID);
				if (topic != null) { topic.text.color = Color.white; }
			}
		}

		/// <summary>
		/// Returns the key in view.elementsAll.starsGroup for a group target of that group or for
		/// an element keyed into it; otherwise returns -1.
		/// </summary>
		private int GetStarIDFromTarget(Element.Target target)
		{
			switch (target.GetTypeValue())
			{
				case Element.Target.Type.Group:
				{
					if (target.GetElementGroup() == view.elementsAll.starsGroup) { return target.GetElementGroupKey(); }
					break;
				}

				case Element.Target.Type.Element:
				{
					Element element = target.GetElement();

					if (element.keyElementGroup == view.elementsAll.starsGroup) { return element.keyElementKey; }
					break;
				}
			}

			return -1;
		}


		/// <summary>
		/// The game object is named from the text that UpdateTargetName produces, so that call must
		/// run first.
		/// </summary>
		protected override StarTopic CreateTopicID(int starID)
		{
			StarTopic topic = base.CreateTopicID(starID);
			topic.starsGroup = starsGroup;
			topic.UpdateTargetName();
			topic.name = "Topic_" + topic.text.text;
			return topic;
		}

		public override void UpdateTexts()
		{
		}


		/// <summary>
		/// Each caller holds a given star at most once, and the shared union gains the star if it
		/// is not already there.
		/// </summary>
		public void AddStarIDManual(object caller, int starID)
		{
			if (!dictStarIDsManual.ContainsKey(caller)) { dictStarIDsManual[caller] = new List<int>(); }
			else if (dictStarIDsManual[caller].Contains(starID)) { return; }

			dictStarIDsManual[caller].Add(starID);

			if (!starIDsManual.Contains(starID)) { starIDsManual.Add(starID); }
		}

		/// <summary>
		/// Drops one caller's hold on a star and removes the star from the union when no caller
		/// still holds it. An unknown caller skips the per-caller step but still runs the owner
		/// check, while a known caller without that star returns at once.
		/// </summary>
		public void ClearStarIDsManual(object caller, int starID)
		{
			if (dictStarIDsManual.ContainsKey(caller))
			{
				if (dictStarIDsManual[caller].Contains(starID))
				{
					dictStarIDsManual[caller].Remove(starID);
				}
				else
				{
					return;
				}
			}

			bool starHasOwnerLeft = true;

			foreach (List<int> starIDList in dictStarIDsManual.Values)
			{
				if (starIDList.Contains(starID))
				{
					starHasOwnerLeft = false;
					break;
				}
			}

			if (starHasOwnerLeft) { starIDsManual.Remove(starID); }
		}

		/// <summary>
		/// Removes the caller's stars from the union unless another caller's list also has them,
		/// then empties the caller's list; the caller's key stays in the dictionary.
		/// </summary>
		public void ClearStarIDsManual(object caller)
		{
			if (dictStarIDsManual.ContainsKey(caller))
			{
				List<int> starIDsCaller = dictStarIDsManual[caller];

				foreach (int starID in starIDsCaller)
				{
					bool starHasOwnerLeft = true;

					foreach (List<int> starIDList in dictStarIDsManual.Values)
					{
						if (!ReferenceEquals(starIDList, starIDsCaller) && starIDList.Contains(starID))
						{
							starHasOwnerLeft = false;
							break;
						}
					}

					if (starHasOwnerLeft) { starIDsManual.Remove(starID); }
				}

				starIDsCaller.Clear();
			}
		}
	}
}
