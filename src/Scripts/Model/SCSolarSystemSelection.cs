/*
 * Turns mouse input into hover, press, selection and drag state for solar bodies, kept in
 * SolarBodyValue holders. Changes to the selection and hover holders are written into each body's
 * Stats flags. Each Update finds the body under the pointer, first by 3D raycast and then by
 * nearest screen position, unless UI covers the pointer. It then turns press and release edges
 * into selection, double-click or second-click callbacks, and drag candidacy. While a body is
 * dragged, time is paused and the shared date is shifted so the body's orbital position follows
 * the pointer. Without an assigned camera, Update only records pointer positions.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Events;

public class SCSolarSystemSelection : MonoBehaviour
{
	/// <summary>
	/// Hover radius in pixels, 2% of screen height, computed on first read and then cached. On a
	/// 1080-pixel screen that is 21.6 px, and minDistMoved is 10.8 px.
	/// </summary>
	public static float minDistOver
	{
		get
		{
			if(_minDistOver == -1)
                _minDistOver = Screen.height * 0.02f;
			return _minDistOver;
		}
	}
	private static float _minDistOver = -1;
	public static float minDistMoved { get { return minDistOver * 0.5f; } }

	public bool selectable = false;
	public bool enableDrag = false;

	[NonSerialized]
	public SolarBodyValue bodyOver = new SolarBodyValue();
	[NonSerialized]
	public SolarBodyValue bodyDown = new SolarBodyValue();
    [NonSerialized]
	public SolarBodyValue bodyDownLast = new SolarBodyValue();
    [NonSerialized]
	public SolarBodyValue bodyDrag = new SolarBodyValue();
	[NonSerialized]
	public SolarBodyValue bodyOverPendingDrag = new SolarBodyValue();
	[NonSerialized]
	public SolarBodyValue bodySel = new SolarBodyValue();
	[Space]
	public List<SolarBody> notSelectable = new List<SolarBody>();
	public List<SolarBody> notDraggable = new List<SolarBody>();

	public System.Action OnBodyDoubleClick;
    public System.Action OnBodySecondClick;

    /// <summary>
    /// bodyDragStatus is 0 with no drag target, 1 once a drag target is pressed but not yet moved 3
    /// px, and 2 while actively dragging.
    /// </summary>
    bool pointerDown;
    Vector2 pointerDownPosition;
    Vector2 pointerDownPositionOffsetFromBody;
    Vector2 pointerPosition;
    Vector2 pointerPositionLast;
    int bodyDragStatus;

    public Camera camera;
    /// <summary>
    /// Compared with Time.time to ignore clicks and deselection in the same frame as a screen
    /// change.
    /// </summary>
    public float lastScreenChangeTime = -1;

    void Awake()
    {
        bodySel.change += UpdateBodySel;
        bodyOver.change += UpdateBodyOver;
        // Needs Control.A.solarSystem.Bodies to be available by Awake.
        UpdateBodySel();
    }

	public void ClearDefaults()
    {
        bodyOver.v = null;
        bodyDown.v = null;
        bodyDownLast.v = null;
        bodySel.v = null;
        bodyDrag.v = null;
        bodyOverPendingDrag.v = null;
        bodyDragStatus = 0;
        selectable = false;
        enableDrag = false;
        notSelectable.Clear();
        notDraggable.Clear();
    }

    void UpdateBodySel()
    {
        // Exactly the selected body gets sel true, and a null selection clears every flag.
        foreach (SolarBody body in Control.A.solarSystem.Bodies)
            body.Stats.sel.v = body == bodySel.v;
    }
    void UpdateBodyOver()
    {
        foreach (SolarBody body in Control.A.solarSystem.Bodies)
            body.Stats.over.v = body == bodyOver.v;
    }

    public void Update()
    {
        // Recorded before the camera check so the last and current pair stays one frame apart for
        // drag thresholds.
        pointerPositionLast = pointerPosition;
        pointerPosition = Input.mousePosition;

        if (camera == null)
            return;


        bool prev2TouchInputBraek = false;
        
        if (selectable)
        {
            //calculate pointer variables
            bool wasPointerDown = pointerDown;
            pointerDown = Input.GetMouseButton(0);
            //---- 2 Touch break owf function
            if (prev2TouchInputBraek && Input.touchCount >= 2)
            {
                wasPointerDown = false;
                pointerDown = false;
            }

            //check for UI Block
            bool pointerOverUI = Control.A.camera.ScreenRaycastUI(pointerPosition).Count > 0;
            
            //screen raycast
            Collider hit = null;
            // UI under the pointer blocks both the raycast and the proximity fallback below.
            if (!pointerOverUI)
                hit = Control.A.camera.ScreenRaycast3D(pointerPosition, camera);

            //check which body is over
            SolarBody bodyHit = null;
            SolarBody newDown = bodyDown.v;
            SolarBody bodySelected = bodySel.v;
            SolarBody DoubleClicked = null;
            SolarBody SecondClicked = null;

            if (!pointerOverUI)
            {
                //get body by raycast hit
                if (hit != null)
                {
                    //try to get body on the hit collider
                    bodyHit = hit.GetComponent<SolarBody>();

                    //try search the body on children of the hit collider
                    if (bodyHit == null)
                        bodyHit = hit.GetComponentInChildren<SolarBody>();

                    //try search the body on parents of the hit collider
                    if (bodyHit == null)
                        bodyHit = hit.GetComponentInParent<SolarBody>();
                }

                //get body by near body screen distance
                if (bodyHit == null)
                {
                    // Proximity fallback: picks the active body whose screen position lies nearest
                    // to the pointer.
                    SolarBody nearBody = null;
                    float dist = float.MaxValue;

                    //search distance from click point to each body screen position
                    foreach (SolarBody body in Control.A.solarSystem.Bodies)
                    {
                        if (!body.isActiveAndEnabled)
                            continue;

                        Camera bodyCam = body.camera;
                        if (bodyCam == null || !bodyCam.isActiveAndEnabled)
                            continue;

                        // Skips bodies behind the camera or well off its forward axis.
                        if (Vector3.Dot((body.transform.position - bodyCam.transform.position).normalized, bodyCam.transform.forward) < 0.4f)
                            continue;

                        float d = Vector2.Distance(pointerPosition, body.screenPosition);

                        // Subtracting half the sphere's on-screen size measures distance to the
                        // disk edge, so the value goes negative inside it. A pointer 30 px from
                        // the centre of a 40 px sphere gives 10, within 21.6.
                        if (body.ModelSphere != null && body.ModelSphere.isActiveAndEnabled)
                            d -= body.ModelSphere.ScreenSizePX / 2f;

                        if (d < dist)
                        {
                            nearBody = body;
                            dist = d;
                        }
                    }

                    //Register as Body Over only if near to some body on screen distance parameters
                    if (dist < minDistOver)
                        bodyHit = nearBody;
                }

                //cancel body hit if its not selectable
                if (bodyHit != null && notSelectable.IndexOf(bodyHit) != -1)
                    bodyHit = null;
            }

            // Acts only on the frame the button changes state.
            if (pointerDown != wasPointerDown)
            {
                if (pointerDown)
                {
                    pointerDownPosition = pointerPosition;
                    if (bodyHit != null)
                    {
                        newDown = bodyHit;
                        pointerDownPositionOffsetFromBody = newDown.screenPosition - pointerDownPosition;
						// A new press on the previously pressed body counts only if it was not
						// actively dragged and this is not a screen-change frame. Within 0.3 s of
						// bodyDown's recorded time it is a double click; otherwise it is a second
						// click.
						if (bodyDownLast.v != null && bodyDownLast.v == newDown && bodyDragStatus < 2 && lastScreenChangeTime != Time.time)
                        {
                            if(Time.time - bodyDown.time < 0.3f)
                                DoubleClicked = bodyHit;
							else
                            {
                                SecondClicked = bodyHit;
                            }
                        }
                    }
                }
                else
                {
                    newDown = null;
                    // Release rules in order: a release on the pressed body without moving selects
                    // it, a dragged body stays selected, and a still click on empty space
                    // deselects. Deselection is skipped if the selection changed this frame.
                    bool moved = Vector3.Distance(pointerDownPosition, pointerPosition) > minDistMoved;

                    //If pointer down and up were on the same body it means that will be selected
                    if (bodyHit != null && bodyHit == bodyDown.v && !moved)
                        bodySelected = bodyHit;
                    //new unselect status: bodies cant be unselected presiounsly selected but if has been dragged
                    else if (bodyDrag.v != null)
                        bodySelected = bodyDrag.v;
                    //new unselect status: bodies cant be unselected presiounsly selected when clicking empty space but if has been dragged
                    else if (!moved && !pointerOverUI && bodySel.time != Time.time && lastScreenChangeTime != Time.time)
                        bodySelected = null;
                }
            }

			// Hover is frozen while the button is held, so it stays on the pressed body during a
			// drag.
			if (!pointerDown || !wasPointerDown)
				if (!prev2TouchInputBraek)
                    bodyOver.v = bodyHit;

            // Taken before bodyDown is overwritten, so it keeps the last non-null press target for
            // the next click test.
            if (bodyDown.v)
                bodyDownLast.v = bodyDown.v;

            bodyDown.v = newDown;
            bodySel.v = bodySelected;

            // A click callback returns early, skipping drag candidacy for this frame.
            if (DoubleClicked != null && OnBodyDoubleClick != null) { OnBodyDoubleClick(); return; }
            if (SecondClicked != null && OnBodySecondClick != null) { OnBodySecondClick(); return; }

            // Drag needs enableDrag, an orbital calculator, and a body not listed in notDraggable.
            bodyOverPendingDrag.v = enableDrag && bodyOver.v != null && bodyOver.v.Calc != null && notDraggable.IndexOf(bodyOver.v) == -1 ? bodyOver.v : null;
            SolarBody newDrag = enableDrag && bodyDown.v != null && bodyDown.v.Calc != null && notDraggable.IndexOf(bodyDown.v) == -1 ? bodyDown.v : null;
            if (bodyDrag.v != newDrag)
            {
                bodyDrag.v = newDrag;
                // Status restarts at 1 for each new drag target.
                bodyDragStatus = bodyDrag.v != null ? 1 : 0;
            }
        }
        else
        {
            if (bodySel.v != null)
            {
                // When selection is off, the selected body's flag is cleared directly and the
                // selection is dropped.
                bodySel.v.Stats.sel.v = false;
            }
            bodySel.v = null;
        }

        //DragMode
        //-------------------
        if (bodyDrag.v != null)
        {
            //pause time
            if (Control.A.date.playType != DateControl.PlayType.Pause)
                Control.A.date.SetPlayType(DateControl.PlayType.Pause);

            // Dragging begins after the pointer moves 3 px from the press point, then updates
            // whenever it moves at least 0.1 px in a frame.
            if((bodyDragStatus == 1 && Vector2.Distance(pointerPosition, pointerDownPosition) >= 3) || (bodyDragStatus == 2 && Vector2.Distance(pointerPosition, pointerPositionLast) >= 0.1f))
            {
                CalcOrbital c = bodyDrag.v.Calc;
                Vector3 focusPos = c.transform.parent.position;

                bodyDragStatus = 2;
                // The search window in days is the period (8 years when unknown) times deltaTime
                // times 2. A 1-year orbit at 60 fps allows about 12.2 days per frame, with
                // precision about 0.012 days and a first step about 3 days.
                float orbitalPeriod = (bodyDrag.v.Calc.orbitalPeriod > 0 ? bodyDrag.v.Calc.orbitalPeriod : 8f) * 365.25f;
                double jd = bodyDrag.v.Calc.jd;
                float orbitalPeriodCap = (float)(orbitalPeriod * Time.deltaTime * 2);
                float precision = orbitalPeriodCap * 0.001f;
                // Adding the press offset keeps the body at the same position relative to the
                // pointer as when grabbed.
                Vector2 mousePos = pointerPosition + pointerDownPositionOffsetFromBody;

                float offsetBest = 0;
                float subDist = orbitalPeriodCap * 0.25f;

                // Same step-halving descent as CalculateNearestPerihelion, but it minimises the
                // screen distance between the projected orbit point and the target.
                float minus = Vector2.Distance(mousePos, camera.WorldToScreenPoint(focusPos + c.CalcJDPosition(jd - precision)));
                float plus = Vector2.Distance(mousePos, camera.WorldToScreenPoint(focusPos + c.CalcJDPosition(jd + precision)));

                float dir = minus < plus ? -1f : 1f;
                float nearDist = Vector2.Distance(mousePos, camera.WorldToScreenPoint(bodyDrag.v.transform.position));
                float offsetDist = Vector2.Distance(mousePos, camera.WorldToScreenPoint(focusPos + c.CalcJDPosition(jd + offsetBest + dir * subDist)));
                for (int i = 0; i < 20; i++) //20 is the precision nested iterations count, generally with 10 its fine, but use more if there is any problem
                {
                    if (nearDist < offsetDist)
                    {
                        subDist *= 0.5f;
                        if (subDist < precision)
                            break;
                    }
                    else
                        offsetBest += dir * subDist;

                    nearDist = Vector2.Distance(mousePos, camera.WorldToScreenPoint(focusPos + c.CalcJDPosition(jd + offsetBest)));

                    // Caps the date jump per frame at the window size in the current direction.
                    if (Mathf.Abs(offsetBest) > orbitalPeriodCap)
                    {
                        offsetBest = orbitalPeriodCap * dir;
                        break;
                    }

                    minus = Vector2.Distance(mousePos, camera.WorldToScreenPoint(focusPos + c.CalcJDPosition(jd + offsetBest - precision)));
                    plus = Vector2.Distance(mousePos, camera.WorldToScreenPoint(focusPos + c.CalcJDPosition(jd + offsetBest + precision)));
                    dir = minus < plus ? -1f : 1f;
                    offsetDist = Vector2.Distance(mousePos, camera.WorldToScreenPoint(focusPos + c.CalcJDPosition(jd + offsetBest + dir * subDist)));
                }

                //------Hiper Jump for parabolic orbits!
                if (bodyDrag.v.Calc is CalcParabolic)
                {
                    // For parabolic orbits the jump is clamped so the date stays within the
                    // calculator's available JD range.
                    CalcParabolic paC = (CalcParabolic)bodyDrag.v.Calc; //convert to paC;

                    //Test if is out of boundaries
                    float actualJD = (float)Control.A.date.JDate;
                    float testJD = actualJD + offsetBest;

                    if (testJD > paC.jd_available_max)
                    {
                        offsetBest = paC.jd_available_max - actualJD;
                    }
                    else if (testJD < paC.jd_available_min)
                    {
                        offsetBest = paC.jd_available_min - actualJD;
                    }
                }

                // The drag does not move the body's transform; it changes the shared simulation
                // date.
                Control.A.date.SetDate(Control.A.date.Date.AddDays(offsetBest));
            }
        }
    }
}
