/*
 * Builds and maintains flat ribbon meshes that draw polylines on a sphere centered at the local
 * origin, with a width given in screen pixels. A subclass overrides CreateLines, calls
 * base.CreateLines to flag the width as pending, then adds child LineMeshObject components through
 * AddLine, which parents each one here and records it in lines. Each LineMeshObject turns its
 * point list into one quad per segment, offsetting the corners along the normal of the plane
 * through the origin and both segment ends. Width is recomputed when UpdateLineWidth(View) sees a
 * new camera tangent, a new screen height or the pending flag, and in LateUpdate when lineWidth
 * itself changes.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DrariFen
  {
  /// <summary>
  /// Sphere lines.
  /// </summary>
  public class SphereLines : MonoBehaviour
    {
    protected float fov = 60f;
    /// <summary>
    /// Cached camera tangent used by the pixel-to-world width conversion; ClearLines resets it
    /// along with screenHeight, so the next UpdateLineWidth(View) comparison fails unless
    /// Screen.height is zero.
    /// </summary>
    protected float tan = View.Camera.tan60;
    protected View view;
    protected float screenHeight;

    /// <summary>
    /// Target width in screen pixels; LateUpdate compares it with lineWidthLast, so editing it at
    /// runtime rewidens every line.
    /// </summary>
    public float lineWidth = 2.5f; // screen pixels
    public Material material;
    public Color colorMobile = Color.white;
    public Color colorDesktop = Color.white;
    public Color color { get { return (colorDesktop); } }
    public float opacity = 1f;

    /// <summary>
    /// The lines are owned children: ClearLines destroys the GameObject of each entry.
    /// </summary>
    [System.NonSerialized]
    public List<LineMeshObject> lines = new List<LineMeshObject>();
    float lineWidthLast;
    /// <summary>
    /// Set by CreateLines so the next UpdateLineWidth(View) runs even when the camera and screen
    /// are unchanged, giving newly added lines their real width.
    /// </summary>
    protected bool lineWidthPending;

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
      // Walks backward and skips entries that are already destroyed; DestroyImmediate removes the
      // objects at once, so they are gone before any rebuild in the same frame.
      for (int i = lines.Count - 1; i >= 0; i--)
        {
        if (lines[i] != null)
          {
          DestroyImmediate(lines[i].gameObject);
          }
        }
      lines.Clear();

      fov = 60f;
      tan = View.Camera.tan60;
      screenHeight = 0f;
      lines.Clear();
      }

    /// <summary>
    /// Add a line to the component.
    /// </summary>
    /// <returns>The line.</returns>
    public virtual LineMeshObject AddLine(string name, Material material)
      {
      // Each line gets its own child GameObject, kept in local space (worldPositionStays false),
      // with the parent's layer so the same cameras render it.
      LineMeshObject line = new GameObject(name).AddComponent<LineMeshObject>();
      line.transform.SetParent(transform, false);
      line.gameObject.layer = gameObject.layer;
      line.Init(material);
      lines.Add(line);
      return line;
      }

    /// <summary>
    /// Add a line with points and initial setup.
    /// </summary>
    public LineMeshObject AddLine(string name, Material material, List<Vector3> points, bool continuous)
      {
      LineMeshObject line = AddLine(name, material);
      // Copies the points and then builds the mesh; the caller's list is not kept, so later edits
      // to it do not reach the line.
      line.SetPointsAndFinalize(points, continuous);
      return (line);
      }

    /// <summary>
    /// Add a line with color and opacity setup.
    /// </summary>
    public LineMeshObject AddLine(string name, Material material, Color color, float opacity)
      {
      LineMeshObject line = AddLine(name, material);
      line.SetColor(color, opacity);
      return (line);
      }

    /// <summary>
    /// Sets the layer.
    /// </summary>
    /// <param name="layer">Layer.</param>
    public void SetLayer(int layer)
      {
      gameObject.layer = layer;
      foreach (LineMeshObject line in lines)
        {
        line.gameObject.layer = layer;
        }
      }

    public virtual void UpdateColor()
      {
      foreach (LineMeshObject line in lines)
        {
        // Uses the color property, which returns colorDesktop, with opacity folded into alpha by
        // SetColor.
        line.SetColor(color, opacity);
        }
      }

    private void LateUpdate()
      {
      // Only lineWidth is watched here; camera and screen changes reach the lines through
      // UpdateLineWidth(View).
      if (lineWidthLast != lineWidth)
        {
        UpdateLineWidth();
        }
      }

    /// <summary>
    /// Updates the line width.
    /// </summary>
    protected void UpdateLineWidth()
      {
      lineWidthPending = false;
      lineWidthLast = lineWidth;
      // The result is lineWidth * 2 * tan / Screen.height. For tan 0.5 and a 1000-pixel screen,
      // screenH is 1000 and a 2.5 px line becomes 0.0025 units.
      float unitsPerPx = 1f / (2f * tan);
      float screenH = Screen.height * unitsPerPx;
      float _lineWidth = lineWidth / screenH;
      // Before the first UpdateLineWidth(View) call, view is null and the DPI factor is left out.
      if (view != null)
        {
        _lineWidth *= view.lineDPIScreenScale;
        }

      foreach (LineMeshObject line in lines)
        {
        line.UpdateLineWidth(_lineWidth);
        }
      }

    public void UpdateLineWidth(View _view)
      {
      // Returns early when tangent and screen height match the cached values and nothing is
      // pending; otherwise it caches view, fov and tan first, because UpdateLineWidth reads tan
      // and view.
      if (tan == _view.camera.tan && screenHeight == Screen.height && !lineWidthPending)
        {
        return;
        }
      view = _view;
      fov = view.camera.fov;
      tan = view.camera.tan;
      screenHeight = Screen.height;
      UpdateLineWidth();
      }

#region LineMeshObject
    /// <summary>
    /// One polyline as a ribbon mesh. The points, the continuity flag and the per-segment normals
    /// must stay in step with the vertex array, because UpdateLineWidth rewrites the vertices by
    /// segment index.
    /// </summary>
    public class LineMeshObject: MonoBehaviour
      {
      public MeshFilter meshFilter;
      public MeshRenderer meshRenderer;
      public Mesh mesh { get { return (meshFilter.sharedMesh); } }

      List<Vector3> points = new List<Vector3>();
      Vector3[] lineNormals;

      bool continuous;
      /// <summary>
      /// Last applied width; it starts at 0, so the UpdateLineWidth(1f) call inside the first
      /// CreateMesh fills in the vertices.
      /// </summary>
      float lineScale;

      public void Init(Material _material)
        {
        if (meshFilter == null)
          {
          meshFilter = gameObject.AddComponent<MeshFilter>();
          }
        meshFilter.sharedMesh = new Mesh();
        meshFilter.sharedMesh.name = name;

        if (meshRenderer == null)
          {
          meshRenderer = gameObject.AddComponent<MeshRenderer>();
          }
        meshRenderer.sharedMaterial = _material;
        }

      public void SetMaterial(Material _material)
        {
        if (meshRenderer.sharedMaterial == _material)
          {
          return;
          }

        meshRenderer.sharedMaterial = _material;
        }

      public void SetColor(Color _color, float _opacity)
        {
        // Writes _TintColor on the shared material with alpha scaled by opacity, e.g. alpha 0.8
        // and opacity 0.5 give 0.4; every renderer sharing that material changes too.
        meshRenderer.sharedMaterial.SetColor("_TintColor", new Color(_color.r, _color.g, _color.b, _color.a * _opacity));
        }

      public void AddPoint(Vector3 point)
        {
        // Points are only appended; the mesh is built when Finalize is called, so call it after
        // the last point.
        points.Add(point);
        }

      public void Finalize(bool _continuous)
        {
        continuous = _continuous;
        CreateMesh();
        }

      public void SetPointsAndFinalize(List<Vector3> _points, bool _continuous)
        {
        for (int i = 0; i < _points.Count; i++)
          {
          points.Add(_points[i]);
          }
        Finalize(_continuous);
        }

      void CreateMesh()
        {
        // A continuous line adds a closing segment from the last point back to the first. Four
        // points give 4 segments (16 vertices, 24 indices) when continuous and 3 otherwise; a
        // non-continuous line needs at least one point, or the count goes negative.
        int lineCount = continuous ? points.Count : points.Count - 1;
        int vertCount = lineCount * 4;
        int triangleCount = lineCount * 3 * 2;

        lineNormals = new Vector3[lineCount];
        // Each segment's side direction is the normalized cross product of its endpoints,
        // perpendicular to the plane through the origin and both points; parallel endpoints give a
        // zero vector, and that segment gets no width.
        for (int i = 0; i < lineNormals.Length; i++)
          {
          if (i < points.Count - 1)
            {
            lineNormals[i] = Vector3.Cross(points[i], points[i + 1]).normalized;
            }
          else
            {
            // Only the closing segment of a continuous line reaches this branch, which wraps
            // around to point 0.
            lineNormals[i] = Vector3.Cross(points[i], points[0]).normalized;
            }
          }

        Vector3[] _vertices;
        Vector3[] _pointNormals = new Vector3[points.Count * 2];
        Vector3[] _vertexNormals;
        int[] triangles;
        Vector3[] normals;
        Vector2[] uv;

        // Vertices stay at zero here; UpdateLineWidth fills them in below.
        _vertices = new Vector3[vertCount];
        triangles = new int[triangleCount];
        normals = new Vector3[vertCount];
        uv = new Vector2[vertCount];
        for (int i = 0; i < points.Count; i++)
          {
          _pointNormals[i] = points[i].normalized;
          }

        Vector2 uv00 = new Vector2(0f, 0f);
        Vector2 uv10 = new Vector2(1f, 0f);
        Vector2 uv01 = new Vector2(0f, 1f);
        Vector2 uv11 = new Vector2(1f, 1f);

        // For segment i, vertices ii and ii+1 sit at the start point on either side, and ii+2 and
        // ii+3 at the end point; the indices form triangles (ii+2, ii+3, ii+1) and (ii+2, ii+1,
        // ii).
        for (int i = 0; i < lineCount; i++)
          {
          int ii = i * 4;
          int t = i * 3 * 2;
          triangles[t + 5] = ii;
          triangles[t + 4] = ii + 1;
          triangles[t + 3] = ii + 2;
          triangles[t + 2] = ii + 1;
          triangles[t + 1] = ii + 3;
          triangles[t] = ii + 2;

          // Each normal points outward from the origin through its endpoint.
          normals[ii] = _pointNormals[i];
          normals[ii + 1] = _pointNormals[i];

          if (i < points.Count - 1)
            {
            normals[ii + 2] = _pointNormals[i + 1];
            normals[ii + 3] = _pointNormals[i + 1];
            }
          else
            {
            normals[ii + 2] = _pointNormals[0];
            normals[ii + 3] = _pointNormals[0];
            }

          // V runs across the ribbon (1 on the plus side, 0 on the minus side) and U along it (0
          // at the start, 1 at the end).
          uv[ii] = uv01;
          uv[ii + 1] = uv00;
          uv[ii + 2] = uv11;
          uv[ii + 3] = uv10;
          }

        Mesh _mesh = meshFilter.sharedMesh; 
        _mesh.name = name;
        // Marked dynamic because UpdateLineWidth rewrites the vertex array whenever the width
        // changes.
        _mesh.MarkDynamic();
        _mesh.vertices = _vertices;
        _mesh.triangles = triangles;
        _mesh.normals = normals;
        _mesh.uv = uv;

        // Fills the vertex positions at width 1 before bounds and normals are recomputed from
        // them.
        UpdateLineWidth(1f);

        _mesh.RecalculateBounds();
        _mesh.RecalculateNormals();
        }

      public void UpdateLineWidth(float _lineScale)
        {
        // An unchanged width does nothing, so calling this often is cheap.
        if (lineScale == _lineScale)
          {
          return;
          }
        lineScale = _lineScale;

        Mesh _mesh = meshFilter.sharedMesh; 
        float halfLineScale = lineScale * 0.5f;
        // Mesh.vertices returns a copy, so the edited array is assigned back at the end.
        Vector3[] _vertices = _mesh.vertices;
        int lineCount = continuous ? points.Count : points.Count - 1;
        for (int i = 0; i < lineCount; i++)
          {
          int ii = i * 4;
          // Each corner is an endpoint shifted by half the width along the segment's side normal;
          // width 0.0025 moves it 0.00125 either way.
          _vertices[ii] = points[i] + lineNormals[i] * halfLineScale;
          _vertices[ii + 1] = points[i] - lineNormals[i] * halfLineScale;

          if (i < points.Count - 1)
            {
            _vertices[ii + 2] = points[i + 1] + lineNormals[i] * halfLineScale;
            _vertices[ii + 3] = points[i + 1] - lineNormals[i] * halfLineScale;
            }
          else
            {
            _vertices[ii + 2] = points[0] + lineNormals[i] * halfLineScale;
            _vertices[ii + 3] = points[0] - lineNormals[i] * halfLineScale;
            }
          }
        _mesh.vertices = _vertices;
        }
      }
#endregion
    }
  }
