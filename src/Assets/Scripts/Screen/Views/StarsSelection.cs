/*
 * Each frame, turns the mouse position into hovered and clicked stars and constellations. Update
 * skips the frame when the pointer is over UI. Otherwise it looks for the nearest star first among
 * prioritizeStars, then among StarKeysIndi. The per-kind flags and the current selection decide
 * whether that hit may respond. starOver/constOver follow the pointer except during a held drag.
 * starSel/constSel change only on a release close to where the press began, and they are written
 * back at the end of every frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class StarsSelection : MonoBehaviour
{
    public bool selectable = false;
    public bool hoverable = false;
    public bool selectableConst = false;
    public bool hoverableConst = false;
    public StarValue starOver = new StarValue();
    public StarValue starSel = new StarValue();
    public ConstValue constOver = new ConstValue();
    public ConstValue constSel = new ConstValue();
    private bool pointerDown = false;
    private Vector3 pointerDownPosition;
    private Vector2 pointerPosition;
    private Vector2 pointerPositionLast;

    public static float minDistOver { get { return SCSolarSystemSelection.minDistOver; } }
    public static float minDistMoved { get { return SCSolarSystemSelection.minDistMoved; } }

    public List<int> prioritizeStars = new List<int>();
    public bool prioritizeStarsAreHoverable = true;
    public bool prioritizeStarsAreSelectable = true;

    public void ClearDefaults()
    {
        starOver.v = null;
        starSel.v = null;
        constOver.v = null;
        constSel.v = null;
        hoverable = false;
        selectable = false;
        hoverableConst = false;
        selectableConst = false;
    }

    public void Update()
    {
        pointerPositionLast = pointerPosition;
        pointerPosition = Input.mousePosition;

        var cameraStars = Control.A.camera.Camera_Stars;

        bool ignoreSelection = false;
        bool pointerDownLast = pointerDown;
        pointerDown = Input.GetMouseButton(0);
        // The return comes after pointerDown is read, so press and release are still tracked while
        // the pointer is over UI.
        if (Control.A.camera.ScreenRaycastUI(pointerPosition).Count > 0) return;

        StarInfo starOnPointer = null;
        StarInfo starSelOnPointer = starSel.v;
        ConstellationInfo constOnPointer = null;
        ConstellationInfo constSelOnPointer = constSel.v;

        // && binds tighter than ||, so the prioritized keys count only when the list is non-empty
        // and one of its two flags is set.
        if (hoverable || selectable || hoverableConst || selectableConst || starSel.v != null || constSel.v != null || (this.prioritizeStarsAreSelectable || this.prioritizeStarsAreHoverable) && prioritizeStars.Count > 0)
        {
            FindNearestPointerStar(prioritizeStars, out starOnPointer, out constOnPointer);
            if (starOnPointer == null)
            {
                if (hoverable || selectable || hoverableConst || selectableConst || starSel.v != null || constSel.v != null)
                {
                    // The full catalogue is scanned only when the prioritized search found nothing
                    // within minDistOver. The scan is capped at the first LimitCount.v indexed
                    // stars.
                    FindNearestPointerStar(out starOnPointer, out constOnPointer, StarsList.LimitCount.v);
                }
            }
        }

        // A star already selected may always respond, even when hovering is off, so the selection
        // can be clicked again.
        bool allowRespondStarOnPointer = starOnPointer != null && (this.hoverable || this.starSel.v == starOnPointer || this.prioritizeStarsAreHoverable && this.prioritizeStars.IndexOf(starOnPointer.key) != -1);
        bool allowRespondStarSelOnPointer = starOnPointer != null && (this.selectable || this.starSel.v == starOnPointer || this.prioritizeStarsAreSelectable && this.prioritizeStars.IndexOf(starOnPointer.key) != -1);
        bool allowRespondConstOnPointer = constOnPointer != null && (hoverableConst || constSel.v == constOnPointer);
        bool allowRespondConstSelOnPointer = constOnPointer != null && (selectableConst || constSel.v == constOnPointer);

        if (!ignoreSelection)
        {
            // While the button stays held across frames, hover is frozen, so a drag doesn't change
            // starOver or constOver.
            if (!(pointerDown && pointerDownLast))
            {
                starOver.v = allowRespondStarOnPointer ? starOnPointer : null;
                constOver.v = allowRespondConstOnPointer ? constOnPointer : null;
            }
        }

        if (pointerDown != pointerDownLast)
        {
            if (pointerDown) pointerDownPosition = pointerPosition;
            else
            {
                // A release counts as a click only if the pointer moved less than minDistMoved
                // pixels since the press. A click on empty space, or on a star that may not
                // respond, clears the selection.
                if (Vector3.Distance(pointerDownPosition, pointerPosition) < StarsSelection.minDistMoved)
                {
                    // If starSel.time already equals this frame's Time.time, the click leaves the
                    // star selection as it was.
                    if (starSel.time != Time.time) starSelOnPointer = allowRespondStarSelOnPointer ? starOnPointer : null;
                    if (constSel.time != Time.time) constSelOnPointer = allowRespondConstSelOnPointer ? constOnPointer : null;
                }
            }
        }

        // The selection starts each frame as the current value, so without a click these writes
        // put back the same star and constellation.
        starSel.v = starSelOnPointer;
        constSel.v = constSelOnPointer;
    }

    public void FindNearestPointerStar(List<int> starKeys, out StarInfo star, out ConstellationInfo constellation)
    {
        var cameraStars = Control.A.camera.Camera_Stars;
        star = null;
        constellation = null;
        float minDist = float.MaxValue;
        foreach (var k in starKeys)
        {
            StarInfo starTemp = StarsList.Stars[k];
            if (starTemp.key == 0 && !(Control.A.stars.particles.showSun)) continue;
            // Stars whose direction is more than about 66 degrees from the camera's forward axis
            // (dot below 0.4) are skipped before projecting.
            if (Vector3.Dot((starTemp.Pos3D - cameraStars.transform.position).normalized, cameraStars.transform.forward) < 0.4f) continue;
            float dist = Vector2.Distance(pointerPosition, cameraStars.WorldToScreenPoint(starTemp.Pos3D));
            if (minDist > dist)
            {
                star = starTemp;
                minDist = dist;
                // The constellation is tracked together with the nearest star. An ID_Con of -1
                // means the star has none.
                constellation = star.ID_Con != -1 ? StarsList.Constellations[star.ID_Con] : null;
            }
        }
        // The nearest star is kept only within minDistOver screen pixels of the pointer.
        if (minDist > StarsSelection.minDistOver) star = null;
    }

    public void FindNearestPointerStar(out StarInfo star, out ConstellationInfo constellation, int limitCount = -1)
    {
        var cameraStars = Control.A.camera.Camera_Stars;

        star = null;
        constellation = null;
        float minDist = float.MaxValue;

        var starKeys = StarsList.StarKeysIndi;
        int count = starKeys.Length;
        // Only a positive limit below the array length truncates. For example, a limit of 1000
        // over 5000 keys scans the first 1000, while 0 or -1 scans all.
        if (limitCount > 0 && limitCount < starKeys.Length) count = limitCount;
        for (int i = 0; i < count; ++i)
        {
            StarInfo starTemp = StarsList.Stars[starKeys[i]];
            if (starTemp.key == 0 && !(Control.A.stars.particles.showSun)) continue;
            if (Vector3.Dot((starTemp.Pos3D - cameraStars.transform.position).normalized, cameraStars.transform.forward) < 0.4f) continue;
            float dist = Vector2.Distance(pointerPosition, cameraStars.WorldToScreenPoint(starTemp.Pos3D));
            if (minDist > dist)
            {
                star = starTemp;
                minDist = dist;
                constellation = star.ID_Con != -1 ? StarsList.Constellations[star.ID_Con] : null;
            }
        }
        if (minDist > StarsSelection.minDistOver) star = null;
    }
}
