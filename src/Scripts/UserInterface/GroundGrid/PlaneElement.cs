using System;
using System.Collections.Generic;
using UnityEngine;
using com.kleberswf.lib.core;
using UnityEngine.XR;


namespace DrariFen.ViewAddons.GroundGrid {
/// <summary>
/// Ground plane under a target: a tiled grid plus one ring meter with a distance label per visible
/// power of ten. It is rebuilt on every attach to a view.
/// </summary>
public class PlaneElement : Element {
public float opacity = 1.0f;

public float distaceRadiusRatio = 2.0f;
public float positionOffsetRatio = 0.3f;

private List<PlaneMeter> meters = new List<PlaneMeter>();
private List<PlaneMeter> metersPool = new List<PlaneMeter>();
private MDist screenRadiusMeterMin = new MDist();
private MDist screenRadiusMeterMax = new MDist();

private static MDist distCheck = new MDist();
private static MDist MDist10MillionKm = new MDist(1.0f, 10); //10 000 000 km
private static MDist MDist10MillionMi = MDist.CreateMi(10000000.0f); //10 000 000 mi

public Element.Target target = new Element.Target();
private MDist targetMoveDown = new MDist();
private static MDist radiusCheck = new MDist();
private static MSpace orbitCheck = new MSpace();

public PlaneGrid grid;
public PlaneMeter meterPrefab;

public override Shape shape { get { return Element.Shape.Plane; } }

public bool includeTargetRotation;

override public void AttachAsViewChild(ref List<Element> __elements, ref List<Element> __lightSources, View __view) {

    //Calculate element's view position.
    ClearMeters();
    
    // Stays disabled when the target is empty. Position and rotation then keep their previous
    // values.
    enableElement = false;

    if(!target.IsEmpty()) {

        enableElement = true;
        __view.target.FindElementViewPositonAndRotation(target, ref _position, ref _rotation, double.NaN);

        _radius.space = _position.space;
        // The plane radius follows the distance to the view. With ratio 2, a position 5 units away
        // gives a radius of 10 in the same space.
        _radius.size = _position.size * distaceRadiusRatio;

        // Cancels the target's own rotation so the plane does not turn with the body.
        if(!includeTargetRotation) {
            Quaternion rotationInv = Quaternion.Inverse(target.GetRotation(double.NaN));
            _rotation *= rotationInv;
        }

        // The offset uses the target radius and the child moon orbits at the engine's current
        // date.
        GetPositionMoveDownFromTarget(target, ref targetMoveDown, __view.engine.date.jd, positionOffsetRatio);
        // Shifts the position along the plane's rotated local up axis by the offset, in the
        // offset's own space.
        _position.AddVector(
            _rotation * (targetMoveDown.size * -Vector3.down),
            targetMoveDown.space
        );
    }

    //View must call base Element.AttachViewAsChild !
    base.AttachAsViewChild(ref __elements, ref __lightSources, __view);

    if(view == null) {
        return;
    }

    //Do not show elements that are behind us.
    float opacityByView = -Vector3.Dot(viewPlane.normal, Vector3.forward);
    // A negative value hides the grid. Meters were already cleared above, so no part of the plane
    // shows.
    if(opacityByView < 0.0f) {
        grid.gameObject.SetActive(false);
        return;
    }
    
    //Apply fade for elements with 90 degree angle to camera view direction
    float opacityByViewFadeConstant = 0.1f;
    // Linear fade over the last 0.1 of the dot product: 0.05 gives half opacity, 0.1 and above
    // gives full opacity.
    float opacityFade = Mathf.Clamp01(
        opacityByView < opacityByViewFadeConstant
        ? opacityByView / opacityByViewFadeConstant
        : 1.0f
    );

    // Under XR the grazing-angle fade is skipped and the grid keeps full opacity.
    if(XRSettings.enabled) {//xr cardboard
        opacityFade = 1.0f;
    }

    float opacityFinal = opacity * opacityFade;

    grid.gameObject.SetActive(true);
    grid.opacity = opacityFinal;
    grid.UpdateSize(viewPosition, radius, view.camera.tan);

    screenRadiusMeterMin.CopyFrom(viewPosition);
    screenRadiusMeterMax.CopyFrom(viewPosition);
    // Labels span 0.1 to 2 times the screen half-size at the plane distance. Ticks outside that
    // span are not added.
    screenRadiusMeterMin.size *= view.camera.tan * 0.1f;
    screenRadiusMeterMax.size *= view.camera.tan * 2.0f;

    // Metric uses one series up to 10 million km. Imperial splits that span into inch, foot and
    // mile series whose limits meet. AU and LY series are added in both modes.
    if(!Singleton<MetricSystem>.Instance.distance.IsImperial()) {
        AddVisibleMeters(MDist.MType.m , screenRadiusMeterMin, screenRadiusMeterMax, null, MDist10MillionKm, opacityFinal);
    } else {
        AddVisibleMeters(MDist.MType.In, screenRadiusMeterMin, screenRadiusMeterMax, null, MDist.OneFt, opacityFinal);
        AddVisibleMeters(MDist.MType.Ft, screenRadiusMeterMin, screenRadiusMeterMax, MDist.OneFt, MDist.OneMi, opacityFinal);
        AddVisibleMeters(MDist.MType.Mi, screenRadiusMeterMin, screenRadiusMeterMax, MDist.OneMi, MDist10MillionMi, opacityFinal);
    }

    AddVisibleMeters(MDist.MType.AU, screenRadiusMeterMin, screenRadiusMeterMax, MDist.OneAU, MDist.OneLY, opacityFinal);
    AddVisibleMeters(MDist.MType.LY, screenRadiusMeterMin, screenRadiusMeterMax, MDist.OneLY, null, opacityFinal);
}


/// <summary>
/// Adds a meter per power of ten of the given unit inside the clamped range. A null limit leaves
/// that side bounded only by the screen range.
/// </summary>
private void AddVisibleMeters(MDist.MType metrics, MDist distScreenMin, MDist distScreenMax,
    MDist distLimitMin = null, MDist distLimitMax = null, float opacity = 1.0f) {

    //Clamp min and max limits by selected screen range and by given metric range
    MDist distMin = distLimitMin != null && distLimitMin > distScreenMin ? distLimitMin : distScreenMin;
    // The effective range is the overlap of the screen range and the unit's own range.
    MDist distMax = distLimitMax != null && distLimitMax < distScreenMax ? distLimitMax : distScreenMax;

    //Meters in this range are not visible on screen
    if(distMin > distMax) {
        return;
    }

    distCheck.CopyFrom(distMin);

    //Approximately convert screen size to selected metric
    switch(metrics) {
        // This switch and the one below must stay exact inverses. Ticks land on round values in
        // the chosen unit but are stored back in internal units.
        case MDist.MType.In: distCheck.size *= 0.39370078f; distCheck.space += 2; break;
        case MDist.MType.Ft: distCheck.size *= 0.328084f; ;distCheck.space += 1; break;
        case MDist.MType.Mi: distCheck.size *= 0.6213712f; distCheck.space -= 3; break;
        case MDist.MType.AU: distCheck.size *= 6.684587f; distCheck.space -= 12; break;
        case MDist.MType.LY: distCheck.size *= 1.0577248f; distCheck.space -= 16; break;
        case MDist.MType.PC: distCheck.size *= 3.2407792f; distCheck.space -= 17; break;

        case MDist.MType.m: break;
        case MDist.MType.Km: break;
    }

    distCheck.NormalizeSpace();

    //Round to lowest multiplier (of 10-th power) that larger or equal than screen radius
    //Normalize size to [1..10)
    if(Mathf.Approximately(distCheck.size, 1.0f)) {
        distCheck.size = 1.0f; //Exact
    } else {
        // Rounding up keeps the first tick at or above distMin. For example, 3.7 in space 5
        // becomes 1 in space 6.
        distCheck.size = 1.0f; //Round to upper one (because screen half of distance is lower, then middle distance)
        distCheck.space += 1;
    }

    //Convert to internal metrics back
    switch(metrics) {
        case MDist.MType.In: distCheck.size /= 0.39370078f; distCheck.space -= 2;  break;
        case MDist.MType.Ft: distCheck.size /= 0.328084f;   distCheck.space -= 1;  break;
        case MDist.MType.Mi: distCheck.size /= 0.6213712f;  distCheck.space += 3;  break;
        case MDist.MType.AU: distCheck.size /= 6.684587f;   distCheck.space += 12; break;
        case MDist.MType.LY: distCheck.size /= 1.0577248f;  distCheck.space += 16; break;
        case MDist.MType.PC: distCheck.size /= 3.2407792f;  distCheck.space += 17;  break;

        case MDist.MType.m: break;
        case MDist.MType.Km: break;
    }

    int logCmpSpace = distScreenMax.space; //comparison should be done in one unit

    float logCmpMin = Mathf.Log(distScreenMin.GetSize(logCmpSpace));
    float logCmpMax = Mathf.Log(distScreenMax.GetSize(logCmpSpace));

    //Tick metrics, add labels for each
    while(distCheck <= distMax) {

        //Label
        string label = distCheck.ToStringLabel(metrics, MDist.NameType.Longest, 
            Singleton<MetricSystem>.Instance.distance.IsImperial());

        //Fade-in effect on labels comes close to limits
        //Reason for fade-in implementation (effect can be constant):
        //Alpha channel on blended additive objects cannot be done properly using artist base tools,
        //but this can.

        float lerp = (Mathf.Log(distCheck.GetSize(logCmpSpace)) - logCmpMin) / (logCmpMax - logCmpMin);
        // Triangle fade in log scale: zero at both screen limits, full in the middle. A lerp of
        // 0.25 or 0.75 gives 0.5.
        float opacityLerp = lerp < 0.5f ? lerp * 2.0f : 1.0f - (lerp - 0.5f) * 2.0f;

        AddMeter(distCheck, label, opacity * opacityLerp);

        // Each step multiplies the tick by ten. The loop ends once it passes distMax.
        distCheck.space += 1;
    }

}

/// <summary>
/// Meters are parked in the pool, not destroyed, so the next attach can reuse them.
/// </summary>
private void ClearMeters() {
    foreach(var meter in meters) {
        meter.gameObject.SetActive(false);
        meter.name = "Meter Pending";
        metersPool.Add(meter);
    }

    meters.Clear();
}

private PlaneMeter AddMeter(MDist meterRadius, string name, float opacity) {

    PlaneMeter meter = null;

    if(metersPool.Count > 0) {

        foreach(var item in metersPool) {
            // Prefers a pooled meter with the same radius, so a ring that stays in range keeps its
            // object. Otherwise it takes the first pooled one.
            if(item.meterRadius.space == meterRadius.space && item.meterRadius.size == meterRadius.size) {
                meter = item;
                break;
            }
        }

        if(meter == null) {
            meter = metersPool[0];
        }

        metersPool.Remove(meter);
    } else {

        // Only new instances need Init; pooled meters already hold their material.
        meter = Instantiate(meterPrefab, transform);
        meter.Init();
    }

    meters.Add(meter);
    meter.UpdateMeter(radius, meterRadius, name, opacity);
    meter.gameObject.SetActive(true);

    return meter;
}


protected override void FinalizeView_Layer() {
    base.gameObject.layer = viewGroup.layer;
    grid.SetLayer(viewGroup.layer);

    // Meters get the same layer as the grid so both render in the same view group.
    foreach(var meter in meters) {
        meter.SetLayer(viewGroup.layer);
    }
}

/// <summary>
/// Offset is the target radius, raised to the depth of the lowest child moon orbit point if that is
/// deeper, plus radius times ratio. For example, radius 1, no moons and ratio 0.3 give 1.3.
/// </summary>
static private void GetPositionMoveDownFromTarget(Target target,
    ref MDist moveDown, double jd, float positionOffsetRatio) {

    moveDown.Clear();

    target.GetRadius(ref radiusCheck);

    Element targetElement = target.GetElementOrCreatedGroupKeyElement();

    moveDown.space = radiusCheck.space;
    moveDown.size = radiusCheck.size;

    if(targetElement != null && targetElement.body != null && targetElement.body.FindLowestOrbitPointOfChildMoons(ref orbitCheck, jd)) {

        //Keap the highest space (as screen space depends from target distance to camera)
        int maxSpace = moveDown.space > orbitCheck.space ? moveDown.space : orbitCheck.space;
        orbitCheck.ConvertSpace(maxSpace);
        moveDown.ConvertSpace(maxSpace);

        //Make sure orbit is encapsulated into plane
        if(moveDown.size < -orbitCheck.vector.y) {
            moveDown.size = -orbitCheck.vector.y;
        }

        //This point is 0 level from plane center, but plane center is lowered by positionOffsetRatio
    }

    //Radius is already normalized, but checking it anyway
    radiusCheck.ConvertSpace(moveDown.space);
    // The ratio applies to the radius only, never to the orbit depth.
    moveDown.size += radiusCheck.size * positionOffsetRatio;
}



} //namespace
} //namespace
