/*
 * Shows one distance ring as a tinted quad with a text label, sized relative to the plane that
 * holds it; Init must run before UpdateMeter, which writes to the cached material.
 */
using System;
using UnityEngine;
using com.kleberswf.lib.core;
using TMPro;

namespace DrariFen.ViewAddons.GroundGrid {
public class PlaneMeter : MonoBehaviour {

public GameObject quad;
public TextMeshPro text;

[NonSerialized] public MDist meterRadius = new MDist();

public Color colorRect = Color.white;
public Color colorText = Color.white;

private Material material;

private bool initDone = false;

public void Init() {
    if(initDone) {
        return;
    }
    initDone = true;

    material = quad.GetComponent<Renderer>().material;
}
    
public void SetLayer(int layer) {
    gameObject.layer = layer;
    quad.gameObject.layer = layer;
    text.gameObject.layer = layer;
}

public void UpdateMeter(MDist _holderRadius, MDist _meterRadius, string _name, float _opacity) {

    meterRadius.CopyFrom(_meterRadius);
    name = "Meter_" + _name;

    // Quad scale is the meter radius in the holder's space over the holder radius, doubled: a
    // meter of 1 on a holder of 2 gives scale 1.
    quad.transform.localScale = Vector3.one * (meterRadius.GetSize(_holderRadius.space) / _holderRadius.size * 2.0f);

    Color colorRectCopy = colorRect;
    Color colorTextCopy = colorText;

    colorRectCopy.a *= _opacity;
    colorTextCopy.a *= _opacity;

    material.SetColor("_TintColor", colorRectCopy);
    text.color = colorTextCopy;
    text.text = _name;

}

}
} //namespace
