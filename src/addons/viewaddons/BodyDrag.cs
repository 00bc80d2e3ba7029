/*
 * Lets the user drag a body across the screen and turns the drag into a change of the simulation
 * date. Each frame after the view updates, it picks the date at which the body's projected
 * position lies closest to the pointer. A drag starts only on the frame the pointer goes down and
 * ends on release. While dragging, the orbit or look interaction is switched off and playback is
 * paused. The search probes small steps either side of the current date, then walks in the better
 * direction with a shrinking step, clamped for parabolic orbits.
 */
namespace DrariFen.ViewAddons {

using UnityEngine;

public class BodyDrag: ViewAddon
{
	/// <summary>
	/// Scratch position shared by every instance because it is static; each
	/// CalculateBodyScreenPosition call overwrites it and reads it straight back.
	/// </summary>
	static MSpace viewPosition = new MSpace();

	Body dragBody;
	DragPhase dragPhase;
	Vector2 pointerPosition;
	/// <summary>
	/// Body screen position minus the press point, so pointer plus this offset is where the body
	/// should land and the body keeps its grab offset instead of jumping under the pointer.
	/// </summary>
	Vector2 pointerBodyOffset;
	/// <summary>
	/// Interaction addon hidden when the drag began, shown again on release or ClearDrag; null when
	/// none was hidden.
	/// </summary>
	ViewInteract interactDisabledOnDrag;

	protected override void Register()
	{
		base.Register();
		view.onUpdateView_Finish -= CheckDragFrame;
		// Removing first keeps a repeated Register from subscribing CheckDragFrame twice.
		view.onUpdateView_Finish += CheckDragFrame;
	}

	protected override void Unregister()
	{
		base.Unregister();
		view.onUpdateView_Finish -= CheckDragFrame;
	}

	public void ClearDrag()
	{
		dragBody = null;
		dragPhase = DragPhase.None;
		if (interactDisabledOnDrag != null)
		{
			interactDisabledOnDrag.gameObject.SetActive(true);
			interactDisabledOnDrag = null;
		}
	}
	
	void CheckDragFrame()
	{
		if (dragBody == null)
		{
			// Only the frame the press changes to down can start a drag, so holding the pointer
			// and sliding onto a body does not start one.
			if (view.pointerEvents.down && view.pointerEvents.downChange)
			{
				var elementDown = view.pointerEvents.GetElementDown().GetElementOrCreatedGroupKeyElement();
				if (elementDown != null && elementDown.body != null)
				{
					// Bodies listed as children of the focus's ancestors can be dragged; the focus
					// itself and its ancestors cannot.
					if (CheckIfBodyIsChildInHierarchyUpwardsButNotFocus(elementDown.body, view.target.focus))
					{
						dragBody = elementDown.body;
						dragPhase = DragPhase.Init;
						pointerPosition = view.pointerEvents.position;
						pointerBodyOffset = (Vector2) dragBody.viewGroup.camera.WorldToScreenPoint((Vector3)dragBody.transformPosition) - pointerPosition;
						// Only one of orbit and look is disabled, orbit taking precedence, and it
						// is remembered so the release can re-enable it.
						if (view.addons.interactOrbit.gameObject.activeSelf)
						{
							view.addons.interactOrbit.Stop();
							view.addons.interactOrbit.gameObject.SetActive(false);
							interactDisabledOnDrag = view.addons.interactOrbit;
						}
						else if (view.addons.interactLook.gameObject.activeSelf)
						{
							view.addons.interactLook.Stop();
							view.addons.interactLook.gameObject.SetActive(false);
							interactDisabledOnDrag = view.addons.interactLook;
						}
						// No date change on the press frame; movement is measured from the next
						// frame.
						return;
					}
				}
			}
		}
		else if (!view.pointerEvents.down)
		{
			// On release, the same reset as ClearDrag.
			dragBody = null;
			dragPhase = DragPhase.None;
			if (interactDisabledOnDrag != null)
			{
				interactDisabledOnDrag.gameObject.SetActive(true);
				interactDisabledOnDrag = null;
			}
		}
		if (dragBody == null)
		{
			return; 
		}
		// Paused so playback does not move the date while the drag is setting it.
		if (view.engine.date.playType != Date.PlayType.Pause) view.engine.date.SetPlayType(Date.PlayType.Pause);
		var touchDir = pointerPosition - view.pointerEvents.position;
		bool moved = false;
		switch (dragPhase)
		{
			case DragPhase.Init:
				// pointerPosition stays at the press point during Init, so total travel must reach
				// 3 screen units before dragging starts; after that, 0.1 units since the last
				// update is enough.
				moved = touchDir.magnitude >= 3.0f;
				if (moved) dragPhase = DragPhase.Drag;
				break;
			case DragPhase.Drag:
				 moved = touchDir.magnitude >= 0.1f;
				break;
		}
		if (!moved)
		{
			return;
		}
		Calc calc = dragBody.calc;
		double deltaJD;
		// The search span is the orbital period times 365.25 when the period is positive, e.g. a
		// period of 1 gives 365.25; otherwise a fixed 2922 is used.
		if (calc.elliptic != null && calc.elliptic.orbitalPeriod > 0.0f) deltaJD = calc.elliptic.orbitalPeriod * 365.25f;
		else deltaJD = 2922.0f;
		calc.SetJD(view.engine.date.jd);
		double initialJD = view.engine.date.jd;
		// The probe offset scales with frame time: for deltaJD 365.25 at deltaTime 0.02 it is
		// 365.25*0.02*2*0.001 = 0.01461 on each side of the current date.
		double displacementForSearchJD = deltaJD * Time.deltaTime * 2 * 0.001;		
		pointerPosition = view.pointerEvents.position;
		Vector2 pointer = pointerPosition + pointerBodyOffset;
		double jdB = initialJD - displacementForSearchJD;
		double jdA = initialJD + displacementForSearchJD;
		Vector2 bodyScreenPositionB = CalculateBodyScreenPosition(dragBody, jdB);
		Vector2 bodyScreenPositionA = CalculateBodyScreenPosition(dragBody, jdA);		
		float distanceB = Vector2.Distance(bodyScreenPositionB, pointer);
		float distanceA = Vector2.Distance(bodyScreenPositionA, pointer);
		if (distanceA == distanceB) 
		{
			return; //this may happen if we pause and then drag to a new position with the time of the initial body position
		}
		double direction;
		float currDist;
		// The closer probe sets the search direction, the starting best date and its distance.
		if (distanceA < distanceB)
		{
			direction = 1.0f;
			initialJD = jdA;
			currDist = distanceA;
		}
		else
		{
			direction = -1.0f;
			initialJD = jdB;
			currDist = distanceB;
		}
		// Up to 10 steps of deltaJD/10 (36.525 in the example) in the chosen direction. A step
		// that gets no closer halves the step; a step that gets closer re-probes both sides of the
		// new best date to choose the direction again.
		double deltaJDFactor = deltaJD / 10;
		for (int i = 0; i < 10; ++i)
		{
			jdA = initialJD + deltaJDFactor * direction;
			bodyScreenPositionA = CalculateBodyScreenPosition(dragBody, jdA);
			distanceA = Vector2.Distance(bodyScreenPositionA, pointer);
			// An equal distance means no progress, so the search stops.
			if (distanceA == currDist) 
			{
				break;
			}
			if (distanceA < currDist)
			{
				currDist = distanceA;
				initialJD = jdA;

				jdB = initialJD - displacementForSearchJD;
				jdA = initialJD + displacementForSearchJD;
				bodyScreenPositionB = CalculateBodyScreenPosition(dragBody, jdB);
				bodyScreenPositionA = CalculateBodyScreenPosition(dragBody, jdA);		

				distanceB = Vector2.Distance(bodyScreenPositionB, pointer);
				distanceA = Vector2.Distance(bodyScreenPositionA, pointer);
				if (distanceA == distanceB) 
				{
					break;
				}
				if (distanceA < distanceB)
				{
					direction = 1.0f;
					initialJD = jdA;
					currDist = distanceA;
				}
				else
				{
					direction = -1.0f;
					initialJD = jdB;
					currDist = distanceB;
				}
			}
			else
			{
				deltaJDFactor *= 0.5;
			}
		}
		// Parabolic solutions only cover a date window, so the result is clamped into it.
		if (calc.parabolic != null)
		{
			if (initialJD > calc.parabolic.jd_available_max) initialJD = calc.parabolic.jd_available_max;
			else if (initialJD < calc.parabolic.jd_available_min) initialJD = calc.parabolic.jd_available_min;
		}
		view.engine.date.SetJDate(initialJD);
    }

    public Vector2 CalculateBodyScreenPosition(Body body, double jd)
    {
		// Resolves the body's view position at the given date into the shared scratch MSpace, then
		// projects its negated vector through the body's view-group camera.
		view.target.FindElementViewPositonAndRotation(body.selfTarget, ref viewPosition, jd);
        Vector3 viewPos = - viewPosition.GetVector(body.viewGroup.space);
        return (Vector2)body.viewGroup.camera.WorldToScreenPoint(viewPos);        
    }

	/// <summary>
	/// Walks from hierarchyTarget up through parents. Returns true once an ancestor's element lists
	/// a child with the body's id, and false if the walk reaches the body's own target or runs out
	/// of parents.
	/// </summary>
	bool CheckIfBodyIsChildInHierarchyUpwardsButNotFocus(Body body, Element.Target hierarchyTarget)
	{
		if (hierarchyTarget == null || hierarchyTarget.IsEmpty()) return false;
		if (body.selfTarget == hierarchyTarget) return false;
		var elementDown = hierarchyTarget.GetElementOrCreatedGroupKeyElement();
		if (elementDown != null && elementDown.body != null)
		{
			foreach (var e in elementDown.childs)
			{
				if (e.id == body.id) return true;
			}
		}
		return CheckIfBodyIsChildInHierarchyUpwardsButNotFocus(body, hierarchyTarget.GetParent());
	}

    /// <summary>
    /// Returns the body of the nearest element at or above the focus that has a body and at least
    /// one child with both a body and a view, or null.
    /// </summary>
    public Body FindFirstValidDraggableParent()
	{
		return FindFirstValidDraggableParent(view.target.focus);
	}

	Body FindFirstValidDraggableParent(Element.Target hierarchyTarget)
	{
		if (hierarchyTarget == null || hierarchyTarget.IsEmpty()) return null;
		var elementDown = hierarchyTarget.GetElementOrCreatedGroupKeyElement();
		if (elementDown != null && elementDown.body != null)
		{
			foreach (var e in elementDown.childs)
			{
				if (e.body != null && e.view != null) return elementDown.body;
			}
		}
		return FindFirstValidDraggableParent(hierarchyTarget.GetParent());
	}

	private enum DragPhase {None, Init, Drag}
}
}
