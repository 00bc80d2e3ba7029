using UnityEngine;
using System.Collections.Generic;
using Vectrosity;

/// <summary>
/// Base of the older edition's 3D line sets (orbits, sphere grid, constellation lines): keeps the Vectrosity lines,
/// makes them on enable (CreateLines) and destroys them on disable (DestroyLines), and in LateUpdate calls
/// UpdateOnChange (colours, visibility) when updatePending is set or the camera has moved, then draws the active lines.
/// </summary>
public class LinesManager : MonoBehaviour
{
    protected List<VectorLine> lines = new List<VectorLine>();

    [System.NonSerialized]
    public bool updatePending = true;

    private Vector3 cameraPositionLast = new Vector3(float.NaN, float.NaN, float.NaN);
    private Quaternion cameraRotationLast = Quaternion.identity;

    // the camera set (the older edition's views set it), else the one that renders this object's layer, else the main camera
    private Camera _camera;
    public new Camera camera
    {
        set { _camera = value; }
        get
        {
            if (_camera != null) return _camera;
            foreach (Camera c in Camera.allCameras)
            {
                if ((c.cullingMask & (1 << gameObject.layer)) != 0) return c;
            }
            return Camera.main;
        }
    }

    // of the cameras that render this object's layer, the one with the nearest clip plane
    public Camera cameraNearestClipPlane
    {
        get
        {
            Camera nearest = null;
            foreach (Camera c in Camera.allCameras)
            {
                if ((c.cullingMask & (1 << gameObject.layer)) == 0) continue;
                if (nearest == null || c.nearClipPlane < nearest.nearClipPlane) nearest = c;
            }
            return nearest != null ? nearest : Camera.main;
        }
    }

    public virtual void CreateLines()
    {
    }

    public virtual void DestroyLines()
    {
        for (int i = 0; i < lines.Count; i++)
        {
            VectorLine line = lines[i];
            if (line != null) VectorLine.Destroy(ref line);
        }
        lines.Clear();
    }

    protected virtual void OnEnable()
    {
        CreateLines();
        updatePending = true;
    }

    protected virtual void OnDisable()
    {
        DestroyLines();
    }

    protected virtual void OnDestroy()
    {
        DestroyLines();
    }

    protected virtual void LateUpdate()
    {
        Camera c = camera;
        if (c != null && (c.transform.position != cameraPositionLast || c.transform.rotation != cameraRotationLast))
        {
            cameraPositionLast = c.transform.position;
            cameraRotationLast = c.transform.rotation;
            updatePending = true;
        }
        if (updatePending)
        {
            updatePending = false;
            UpdateOnChange();
        }
    }

    // sets the lines' looks for the current camera; the base draws the active lines
    protected virtual void UpdateOnChange()
    {
        foreach (VectorLine line in lines)
        {
            if (line != null && line.active) line.Draw3D();
        }
    }
}
