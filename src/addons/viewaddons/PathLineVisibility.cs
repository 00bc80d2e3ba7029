/*
 * Chooses which orbit path lines stay attached to the view each frame. Before attach, it sets
 * every body's path-line flag from allow. After attach, it detaches lines when they are
 * disallowed, then detaches lines of focus ancestors the camera is very close to. Unless
 * allowDistant, it then keeps only the lines of the children of the nearest proximity level above
 * the focus, dropping all lines when the camera is near a sphere body or no such level exists.
 * FindNearestProximityLevelUpwards is static and is also called by BodyTopicsVisibility.
 */
using System.Collections.Generic;

namespace DrariFen.ViewAddons {

using UnityEngine;

public class PathLineVisibility: ViewAddon
{
	public bool allowDistant;
	public bool allow = true;

	public const float ProximityDistanceRatio = 30f;

	/// <summary>
	/// Ids detached as too near this frame; cleared and refilled in each AfterElementsAttach.
	/// </summary>
	List<string> disabledNearIDs = new List<string>();

	protected override void Register()
	{
		base.Register();
		view.onUpdateView_BeforeElementsAttach -= BeforeElementsAttach;
		view.onUpdateView_BeforeElementsAttach += BeforeElementsAttach;
		view.onUpdateView_AfterElementsAttach -= AfterElementsAttach;
		view.onUpdateView_AfterElementsAttach += AfterElementsAttach;
	}

	protected override void Unregister()
	{
		base.Unregister();
		view.onUpdateView_BeforeElementsAttach -= BeforeElementsAttach;
		view.onUpdateView_AfterElementsAttach -= AfterElementsAttach;
	}

	void BeforeElementsAttach()
	{
		foreach (var e in view.elementsAll.elements)
		{
			if (e.body != null)
			{
				e.body.enablePathLine = allow;
			}
		}
	}

	void AfterElementsAttach()
	{
		for (int i = view.elements.Count - 1; i >= 0 ; i--)
		{
			if (view.elements[i].body != null)
			{
				view.elements[i].body.enablePathLine = allow;
				if (allow == false && view.elements[i].body.pathLine != null && view.elements[i].body.pathLine.view != null)
				{
					view.elements[i].body.pathLine.DetachFromView();
				}
			}
		}
		
		if (!allow) return;

		disabledNearIDs.Clear();

		DetachNearPathLinesUpwards(view.target.focus, disabledNearIDs);

		if (allowDistant) return;
		Body body = FindFirstSphereBodyUpwards(view.target.focus);
		if (body != null)
		{
			 	// A view distance below a thousandth of the radius of the nearest sphere body
			 	// above the focus drops every line.
			 	if (body.CalculateViewDistanceFromRadius(view.target, body.radius.space) < body.radius.size * 0.001f)
			 	{
					DetachAllBasedOnDistance();
					return;
				}
		}
		var detachBody = FindNearestProximityLevelUpwards(view.target.focus);
		if (detachBody == null) 
		{
			DetachAllBasedOnDistance();
			return;
		}
		// If one of the proximity level's own children was detached as too near, every line is
		// dropped.
		foreach (var e in detachBody.childs)
		{
			foreach (string id in disabledNearIDs)
			{
				if (e.id == id) 
				{
					DetachAllBasedOnDistance();
					return;
				}
			}
		}
		enabledIDs.Clear();
		foreach (var e in detachBody.childs)
		{
			if (e.body != null && e.body.pathLine != null && e.body.pathLine.view != null) enabledIDs.Add(e.id);
		}
		if (detachBody.type == Body.BodyType.Planet)
		{
			int childIndex = 0;
			foreach (var e in detachBody.childs)
			{
				var sel = view.pointerEvents.GetElementSel();
				var focus = view.pointerEvents.elementFocus;
				if (e.body != null && e.body.type == Body.BodyType.Spacecraft 
					&& e.body.calc.tle != null && e.body.pathLine != null)
				{
					bool selected = e.selfTarget == sel || e.selfTarget == focus;
					// Spacecraft with TLE data under a planet are counted in child order. The
					// first 20 draw half their points, indices 20 to 79 draw 0.15, and any
					// selected or focused one draws all. From index 80 on the rest are dropped,
					// e.g. index 85 is removed from enabledIDs and detached below.
					if (childIndex < 80 || selected)
					{
						e.body.pathLine.limitLinePointsRatio = selected ? 1.0f : childIndex < 20 ? 0.5f : 0.15f;
					}
					else if (enabledIDs.Contains(e.body.id)) enabledIDs.Remove(e.body.id);
					childIndex++;
				}
			}
		}
		
		foreach (Body b in view.elementsAll.bodies)
		{
			if (b.pathLine != null && b.pathLine.view != null)
			{
				if (!enabledIDs.Contains(b.id))
				{
					b.pathLine.DetachFromView();
				}
				else if (b.calc.elliptic != null && b.pathLine.viewPosition < b.pathLine.radius)
				{
					// An enabled elliptic line still detaches when the view position is inside its
					// radius and the view distance over the radius is below 2.0 for stars or 0.1
					// otherwise, unless it uses parabolic exponential date points.
					float viewRadius = b.pathLine.viewPosition.GetSize(b.pathLine.radius.space);
					float viewRadiusRatio = viewRadius / b.pathLine.radius.size;
					if (viewRadiusRatio < (b.type == Body.BodyType.Star ? 2.0f : 0.1f) 
						&& b.pathLine.datePointsType != PathLine.DatePoints.Type.ParabolicExponentialFromPerihelion) 
					{
						b.pathLine.DetachFromView();
					}
				}
			}
		}
	}

	void DetachAllBasedOnDistance()
	{
		foreach (Body b in view.elementsAll.bodies)
		{
			if (b.pathLine != null && b.pathLine.view != null) 
			{
				b.pathLine.DetachFromView();
			}
		}
	}

	List<string> enabledIDs = new List<string>();

	void DetachNearPathLinesUpwards(Element.Target target, List<string> detachedNearIDs)
	{
		for (; target != null && !target.IsEmpty(); target = target.GetParent()) 
		{
			Element e = target.GetElementOrCreatedGroupKeyElement();
			Body b = e != null ? e.body : null;
			// Detaches a line when its body's view distance is under 2.5% of the line's radius,
			// e.g. a radius of 100 gives a limit of 2.5.
			if (b != null && b.pathLine != null && b.pathLine.view != null
				&& b.viewPosition.size < (b.pathLine.radius.GetSize(b.viewPosition.space) * 0.025f))
			{
				b.pathLine.DetachFromView();
				detachedNearIDs.Add(b.id);
			}
		}
	}

	Body FindFirstSphereBodyUpwards(Element.Target target)
	{
		for (; target != null && !target.IsEmpty(); target = target.GetParent()) 
		{
			Element e = target.GetElementOrCreatedGroupKeyElement();
			Body b = e != null ? e.body : null;
			if (b != null && (b.type == Body.BodyType.Planet || 
				b.type == Body.BodyType.Moon || 
				b.type == Body.BodyType.Dwarf || 
				b.type == Body.BodyType.Star))
			{
				return b;
			}
		}
		return null;
	}

	public static Body FindNearestProximityLevelUpwards(Element.Target target)
	{
		for (; target != null && !target.IsEmpty(); target = target.GetParent()) 
		{
			Element e = target.GetElementOrCreatedGroupKeyElement();
			Body body = e != null ? e.body : null;
			if (body != null)
			{
				// Starts from the body's radius and grows to the largest child semi-major axis, or
				// the child's position for children without an elliptic solution.
				MDist childSMA = body.radius;
				foreach (Element e2 in body.childs)
				{
					if (e2.body != null)
					{
						if (e2.body.calc != null && e2.body.calc.elliptic != null)
						{						
							if (childSMA == null || childSMA < e2.body.calc.elliptic.smAxis) 
								childSMA = e2.body.calc.elliptic.smAxis;
						}
						else if (childSMA < e2.body.position) 
							childSMA = e2.body.position;
					}
				}
				// A body is a proximity level when its view distance is below 30 times that
				// extent, e.g. an extent of 10 gives a limit of 300.
				if (body.viewPosition.size < (childSMA.GetSize(body.viewPosition.space) * ProximityDistanceRatio))
				{
					return body;
				}
			}
		}
		return null;
	}
}
}
