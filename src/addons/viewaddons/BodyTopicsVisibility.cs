/*
 * Hides body topic labels each view frame after element transforms and stats are updated. The
 * first body at or above the focus loses its own topic when it is not valid for stats. Unless
 * allowDistant is set, every other topic is then hidden too, apart from the selected and hovered
 * bodies and small spacecraft of that body. Unless allowDistant, it also hides topics around the
 * nearest proximity level found by PathLineVisibility, and the topic of any focus ancestor whose
 * planet, dwarf or moon children sit too close to it on screen.
 */
using System.Collections.Generic;

namespace DrariFen.ViewAddons {

using UnityEngine;

public class BodyTopicsVisibility: ViewAddon
{
	public bool allowDistant;
	
	protected override void Register()
	{
		base.Register();
		view.onUpdateView_AfterElementTransformsAndStats -= UpdateBodyTopicsVisibility;
		view.onUpdateView_AfterElementTransformsAndStats += UpdateBodyTopicsVisibility;
	}

	protected override void Unregister()
	{
		base.Unregister();
		view.onUpdateView_AfterElementTransformsAndStats -= UpdateBodyTopicsVisibility;
	}

	void UpdateBodyTopicsVisibility()
	{
		// topicIDs and items are read at the same index, so they are treated as parallel lists.
		var bodyTopics = view.addons.screenTopics.bodyTopics;
		var elementSel = view.pointerEvents.GetElementSel();
		var elementOver = view.pointerEvents.GetElementOver();
		var sel = elementSel.GetBody();
		var over = elementOver.GetBody();
		// Empty strings stand for no selection or hover in the id comparisons below.
		string selID = sel != null ? sel.id : "";
		string overID = over != null ? over.id : "";

		//body (planet or not) in mid distance shouldn't have its topic visible
		Body body = FindFirstBodyUpwards(view.target.focus);
		if (body != null && !PointerEvents.IsElementValidForStats(body))
		{
			for (int i = 0; i < bodyTopics.items.Count; i++)
			{
				if (bodyTopics.topicIDs[i].id == body.id) 
				{
					bodyTopics.items[i].gameObject.SetActive(false);
					break;
				}
			}
			if (!allowDistant)
			{
				float bodyViewSize = body.viewPosition.size;
				int bodyViewSpace = body.viewPosition.space;
				for (int i = 0; i < bodyTopics.items.Count; i++)
				{
					var b = bodyTopics.items[i].id;
					if (b.id != body.id && b.id != selID && b.id != overID)
					{
						if (b.type == Body.BodyType.Spacecraft)
						{
							Element.Target parentTarget = b.selfTarget.GetParent();
							// A spacecraft whose parent is this body and whose position size is
							// below half the body's view size keeps its topic.
							if (parentTarget != null && !parentTarget.IsEmpty() 
								&& parentTarget.EqualsCountingWithCreatedGroupChild(body.selfTarget)
								&& b.position.GetSize(bodyViewSpace) < (bodyViewSize * 0.5f)) continue;
						}
						bodyTopics.items[i].gameObject.SetActive(false);
					}
				}
			}
		}

		if (allowDistant) return;
		
		{
		var detachBody = PathLineVisibility.FindNearestProximityLevelUpwards(view.target.focus);
		if (detachBody != null)
		{
			DisableSameLevelAndUpwards(detachBody, detachBody.selfTarget, null, selID, overID);
		}
		}

		var focus = view.target.focus;
		// Skipped when the focus is the selected or hovered element.
		if (!focus.EqualsCountingWithCreatedGroupChild(elementSel) && !focus.EqualsCountingWithCreatedGroupChild(elementOver))
		{
			for (; focus != null && !focus.IsEmpty(); focus = focus.GetParent())
			{
				var e = focus.GetElementOrCreatedGroupKeyElement();
				if (e != null && e.body != null)
				{
					float viewSize = e.viewPosition.size;
					// Example: if a moon's position size in the parent's view space times
					// screenSizePer is 0.2, below 0.25, the parent's topic is hidden.
					float screenSizePer = view.camera.QuadScreenSizePer(viewSize);
					var topic = bodyTopics.GetTopicID(e.body);
					if (topic != null && topic.gameObject.activeSelf)
					{
						for (int i = 0; i < e.childs.Count; i++)
						{
							var child = e.childs[i];
							if (child.view != null && child.body != null)
							{
								if (child.body.type == Body.BodyType.Planet 
									|| child.body.type == Body.BodyType.Dwarf 
									|| child.body.type == Body.BodyType.Moon)
								{
									if (child.position.GetSize(e.viewPosition.space) * screenSizePer < 0.25f)
									{
										topic.gameObject.SetActive(false);
										break;
									}
								}
							}
						}
					}
				}
			}
		}
	}
	

	Body FindFirstBodyUpwards(Element.Target target)
	{
		for (; target != null && !target.IsEmpty(); target = target.GetParent()) 
		{
			var e = target.GetElementOrCreatedGroupKeyElement();
			Body b = e != null ? e.body : null;
			if (b != null) return b;
		}
		return null;
	}

	/// <summary>
	/// Recursive walk over the body tree starting at originalBody, where from is the element just
	/// come from. The first call passes null, so it only climbs to the parent; later levels enter
	/// children except the one come from, and climb unless the parent is from, which keeps the walk
	/// from going back. elementComparison is 0 at originalBody, 1 at the parent reached directly
	/// from it and 2 elsewhere. Topics are hidden at 2, or at 1 when the type differs, sparing the
	/// selected and hovered ids.
	/// </summary>
	void DisableSameLevelAndUpwards(Body originalBody, Element.Target target, Element.Target from, string selID, string overID)
	{
		if (target == null || target.IsEmpty()) return;
		var e = target.GetElementOrElementGroup();
		Body b = e != null ? e.body : null;
		int elementComparison = originalBody.selfTarget.EqualsCountingWithCreatedGroupChild(target) ? 0 : 
			originalBody.selfTarget.EqualsCountingWithCreatedGroupChild(from) ? 1 : 2;
			
		var bodyTopics = view.addons.screenTopics.bodyTopics;
		if (from != null && b != null)
		{
			//planets are showing their partner planet (Jupiter has Saturn; Saturn has Jupiter)
			if (elementComparison >= 2 || b.type != originalBody.type)
			{
				for (int i = 0; i < bodyTopics.items.Count; i++)
				{
					if (bodyTopics.topicIDs[i].id == b.id && bodyTopics.topicIDs[i].id != selID && bodyTopics.topicIDs[i].id != overID) 
					{
						bodyTopics.items[i].gameObject.SetActive(false);
					}
				}
			}
		}
		if (from != null && b != null)
		{
			foreach (Element e2 in b.childs)
			{
				//not evaluated for the Element it came from			
				if (!from.EqualsCountingWithCreatedGroupChild(e2.selfTarget)) DisableSameLevelAndUpwards(originalBody, e2.selfTarget, target, selID, overID);
			}
		}
		Element.Target parentTarget = target.GetParent();
		if (from == null || !from.EqualsCountingWithCreatedGroupChild(parentTarget)) DisableSameLevelAndUpwards(originalBody, parentTarget, target, selID, overID);
	}
	
	List<string> enabledIDs = new List<string>();
}
}
