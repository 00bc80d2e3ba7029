/*
 * Draws a ground grid from three quads whose materials tile at three consecutive powers of ten.
 * UpdateSize takes the screen radius at the plane's distance, sets each layer's tiling from it and
 * cross-fades the layers' alpha as that radius moves through a decade, so fine lines fade out
 * while coarser ones take over. opacity and color are read inside UpdateSize, so set them first.
 */
using System;
using UnityEngine;

using com.kleberswf.lib.core;

namespace DrariFen.ViewAddons.GroundGrid {
public class PlaneGrid : MonoBehaviour {

public GameObject quad0;
public GameObject quad1;
public GameObject quad2;

public MDist.MType metrics = MDist.MType.AU;
    
public MDist screenRadius = new MDist();

public int tilesDensity = 3;
public int tiles = 10;

private Material material0;
private Material material1;
private Material material2;


public Color color = Color.white;

public float opacity = 1.0f;
public float opacityLinesNear = 0.3f;
public float opacityLinesFar = 0.4f;

public void SetLayer(int layer) {
    gameObject.layer = layer;
    quad0.gameObject.layer = layer;
    quad1.gameObject.layer = layer;
    quad2.gameObject.layer = layer;
}

[NonSerialized] public float previewAlpha0;
[NonSerialized] public float previewAlpha1;
[NonSerialized] public float previewAlpha2;
    
public void UpdateSize(MDist planeDist, MDist planeRadius, float cameraTan) {

    // Materials are fetched once, on the first UpdateSize, and reused afterwards.
    if(material0 == null) {
        material0 = quad0.GetComponent<Renderer>().material;
        material1 = quad1.GetComponent<Renderer>().material;
        material2 = quad2.GetComponent<Renderer>().material;
    }
        
    screenRadius.CopyFrom(planeDist);
    screenRadius.size *= cameraTan;

    // Plane radius over screen radius, both in the plane radius's space, so tiling grows when the
    // plane covers more than the screen.
    float screenToPlaneRatio = planeRadius.size / screenRadius.GetSize(planeRadius.space);

    //Convert size to multiplyed metrics
    switch(metrics) {
        case MDist.MType.AU: screenRadius.size *= 6.684587f; screenRadius.space -= 12; break;
        case MDist.MType.PC: screenRadius.size *= 3.2407792f; screenRadius.space -= 17; break;
        case MDist.MType.LY: screenRadius.size *= 1.0577248f; screenRadius.space -= 16; break;
    }

    screenRadius.NormalizeSpace(-1);

    float tilesScale = screenRadius.size * 2.0f * screenToPlaneRatio;

    //Normalized screen radius value between current and next meter size ([0..1))
    float cmp = ((screenRadius.size - 0.1f) / 0.9f);

    // Layer k tiles at tilesScale times 10^(tilesDensity-1+k), so tilesDensity 3 gives 100, 1000
    // and 10000. cmp maps a normalized size of 0.1 to 0 and 1 to 1.
    material0.mainTextureScale = Vector2.one * (tilesScale * Mathf.Pow(10.0f, tilesDensity - 1));
    material1.mainTextureScale = Vector2.one * (tilesScale * Mathf.Pow(10.0f, tilesDensity));
    material2.mainTextureScale = Vector2.one * (tilesScale * Mathf.Pow(10.0f, tilesDensity + 1));
        
    //Make sure origin is always in center
    if(tiles % 2 == 0) {
        // Scaling by -0.5 centres the texture on the origin; an even tile count needs a further
        // half-tile shift.
        Vector2 offset = Vector2.one * 0.5f;
        material0.mainTextureOffset = material0.mainTextureScale * -0.5f - offset;
        material1.mainTextureOffset = material1.mainTextureScale * -0.5f - offset;
        material2.mainTextureOffset = material2.mainTextureScale * -0.5f - offset;
    } else {
        material0.mainTextureOffset = material0.mainTextureScale * -0.5f;
        material1.mainTextureOffset = material1.mainTextureScale * -0.5f;
        material2.mainTextureOffset = material2.mainTextureScale * -0.5f;
    }

    //Fade effect selection
    Color color0 = color; 
    Color color1 = color; 
    Color color2 = color;

    // Mathf.Lerp clamps cmp. With line opacities 0.3 and 0.4, the alphas go from 0, 0.4, 0.3 at
    // cmp 0 to 0.4, 0.3, 0 at cmp 1, each times opacity and color.a.
    color0.a = (opacity * color.a) * Mathf.Lerp(0.0f, opacityLinesFar, cmp);
    color1.a = (opacity * color.a) * Mathf.Lerp(opacityLinesFar, opacityLinesNear, cmp);
    color2.a = (opacity * color.a) * opacityLinesNear * (1.0f - (cmp > 0.5 ? (cmp - 0.5f) / 0.5f : 0.0f));

    material0.SetColor("_TintColor",color0);
    material1.SetColor("_TintColor",color1);
    material2.SetColor("_TintColor",color2);

    previewAlpha0 = color0.a;
    previewAlpha1 = color1.a;
    previewAlpha2 = color2.a;

    }
}
} //namespace
