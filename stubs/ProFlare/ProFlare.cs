// Stand-in for ProFlare: a lens flare and the batch that would draw its flares; nothing is drawn, the values are kept.
using System.Collections.Generic;
using UnityEngine;

public class ProFlare : MonoBehaviour
{
    public float GlobalScale = 100f;
    public Color GlobalTintColor = Color.white;
}

public class ProFlareBatch : MonoBehaviour
{
    public Camera GameCamera;
    public Camera FlareCamera;
    public List<ProFlare> Flares = new List<ProFlare>();

    public void AddFlare(ProFlare flare) { if (flare != null && !Flares.Contains(flare)) Flares.Add(flare); }
    public void RemoveFlare(ProFlare flare) => Flares.Remove(flare);
    public void SwitchCamera(Camera newCamera) => GameCamera = newCamera;
}
