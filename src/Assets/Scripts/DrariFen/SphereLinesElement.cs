/*
 * Same ribbon-line container as SphereLines, but hosted in an Element so the view pipeline drives
 * it. FinalizeView_Layer copies the view group's layer onto this object and every line, and
 * FinalizeView_Transform recomputes the width when its inputs change. Lines are added and
 * destroyed through the same AddLine and ClearLines pattern, and SphereLines.LineMeshObject builds
 * the meshes.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DrariFen
  {
  /// <summary>
  /// Sphere lines.
  /// </summary>
  public class SphereLinesElement : Element
    {
    public float opacity = 1f;
    public float lineWidth = 2.5f; // screen pixels
    public Material material;
    public Color colorMobile = Color.white;
    public Color colorDesktop = Color.white;
    protected float tan = View.Camera.tan60;

    float lineWidthLast;
    protected float screenHeight;
    /// <summary>
    /// Set by CreateLines so the next FinalizeView_Transform rewidens even if nothing else changed.
    /// </summary>
    protected bool lineWidthPending;
    /// <summary>
    /// Tracked with width, tangent and screen height; a change in any one of them triggers a
    /// recompute.
    /// </summary>
    float lineDPIScreenScaleLast;

    public Color color { get { return (colorDesktop); } }
    [System.NonSerialized]
    public List<SphereLines.LineMeshObject> lines = new List<SphereLines.LineMeshObject>();

    /// <summary>
    /// Create lines
    /// </summary>
    public virtual void CreateLines()
      {
      lineWidthPending = true;
      }

    /// <summary>
    /// Clear all lines.
    /// </summary>
    public virtual void ClearLines()
      {
      for (int i = lines.Count - 1; i >= 0; i--)
        {
        if (lines[i] != null)
          {
          DestroyImmediate(lines[i].gameObject);
          }
        }
      lines.Clear();

      // Resetting screenHeight to 0 makes the next FinalizeView_Transform see a change and
      // recompute.
      tan = View.Camera.tan60;
      screenHeight = 0f;
      lines.Clear();
      }

    /// <summary>
    /// Add a line to the component.
    /// </summary>
    /// <returns>The line.</returns>
    public virtual SphereLines.LineMeshObject AddLine(string name, Material material)
      {
      SphereLines.LineMeshObject line = new GameObject(name).AddComponent<SphereLines.LineMeshObject>();
      line.transform.SetParent(transform, false);
      line.gameObject.layer = gameObject.layer;
      line.Init(material);
      lines.Add(line);
      return line;
      }

    /// <summary>
    /// Add a line with points and initial setup.
    /// </summary>
    public SphereLines.LineMeshObject AddLine(string name, Material material, List<Vector3> points, bool continuous)
      {
      SphereLines.LineMeshObject line = AddLine(name, material);
      line.SetPointsAndFinalize(points, continuous);
      return (line);
      }

    /// <summary>
    /// Add a line with color and opacity setup.
    /// </summary>
    public SphereLines.LineMeshObject AddLine(string name, Material material, Color color, float opacity)
      {
      SphereLines.LineMeshObject line = AddLine(name, material);
      line.SetColor(color, opacity);
      return (line);
      }

    protected override void FinalizeView_Layer()
      {
      gameObject.layer = viewGroup.layer;
      foreach (SphereLines.LineMeshObject line in lines)
        {
        line.gameObject.layer = viewGroup.layer;
        }
      }

    protected override void FinalizeView_Transform()
      {
      // Runs the base transform step first, then rewidens; view's camera and DPI scale are read
      // directly here, so this step expects a view to be assigned.
      base.FinalizeView_Transform();

      // Update LineWidth
      if (lineWidthPending || 
        lineWidthLast != lineWidth || 
        tan != view.camera.tan || 
        screenHeight != Screen.height || 
        lineDPIScreenScaleLast != view.lineDPIScreenScale)
        {
        // Caches every compared value before computing, so the same inputs next frame skip the
        // loop.
        lineWidthPending = false;
        lineWidthLast = lineWidth;
        lineDPIScreenScaleLast = view.lineDPIScreenScale;
        tan = view.camera.tan;
        screenHeight = Screen.height;

        // Update
        float unitsPerPx = 1f / (2f * tan);
        // Same conversion as SphereLines, lineWidth * 2 * tan / Screen.height, then scaled by DPI:
        // tan 0.5, 1000 px and 2.5 px give 0.0025 before scaling.
        float screenH = Screen.height * unitsPerPx;
        float _lineWidth = lineWidth / screenH;

        _lineWidth *= view.lineDPIScreenScale;

        foreach (SphereLines.LineMeshObject line in lines)
          {
          line.UpdateLineWidth(_lineWidth);
          }
        }
      }

    public virtual void UpdateColor()
      {
      // Applies the desktop color with opacity to each line's shared material.
      foreach (SphereLines.LineMeshObject line in lines)
        {
        line.SetColor(color, opacity);
        }
      }
    }
  }
