/*
 * Builds thin line strips as quad meshes from ordered point lists. LineMesh collects points
 * through AddPoint, and Finalize turns each pair of neighbouring points into one quad (four
 * vertices, two triangles), with a closing quad from last to first when the line is continuous.
 * Each quad is widened along the cross product of its two end points, which is perpendicular to
 * the plane through the origin and both points, and UpdateLineWidth moves the vertices to a new
 * width. LineObject puts a LineMesh on a GameObject through a mesh filter and renderer.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DrariFen
{
    public class ModelSphereLines : Model
    {
        /// Monobehaviour hook script
        public class LineObject : MonoBehaviour
        {
            /// <summary>
            /// The LineMesh whose mesh this object shows.
            /// </summary>
            public LineMesh line;

            public void CreateLine(LineMesh _line, Material _material)
            {
                line = _line;
                name = _line.name;

                MeshFilter meshFilter = gameObject.AddComponent<MeshFilter>();
                MeshRenderer meshRenderer = gameObject.AddComponent<MeshRenderer>();

                // The filter uses the LineMesh's mesh itself, so later width changes show on this
                // object.
                meshFilter.sharedMesh = _line.mesh;
                meshRenderer.sharedMaterial = _material;
            }
        }

        #region Nested classes
        [System.Serializable]
        public class LineMesh
        {
        #region private
            /// <summary>
            /// Points in line order; the quads join each point to the next one.
            /// </summary>
            private List<Vector3> points;
            /// <summary>
            /// One width direction per quad, filled in CreateMesh and reused by UpdateLineWidth.
            /// </summary>
            private Vector3[] lineNormals;
            private bool continuous = false;
        #endregion //private
        #region public
            public string name;
            public Mesh mesh;
            /// <summary>
            /// Last width applied; it starts at 0, so the first UpdateLineWidth call with the
            /// default 1 writes the vertex positions.
            /// </summary>
            private float lineScale;
        #endregion

            public LineMesh(string _name)
            {
                points = new List<Vector3>();
                name = _name;
            }
            public void AddPoint(Vector3 point)
            {
                points.Add(point);
            }
            /// <summary>
            /// Call after all points are added; the mesh is built from the points present at this
            /// moment.
            /// </summary>
            public void Finalize(bool _continuous)
            {
                continuous = _continuous;
                CreateMesh();
            }
            private void CreateMesh()
            {
                mesh = new Mesh();

                // Mesh specs
                int numQuads = (continuous) ? points.Count : points.Count - 1;
                int numVertices = numQuads * 4;

                int numIndices = numQuads * 3 * 2;

                // Normals
                lineNormals = new Vector3[numQuads];
                for (int i = 0; i < lineNormals.Length; i++) {
                    if (i < points.Count - 1) {
                        // The cross product is perpendicular to both points; if the two points are
                        // parallel it is zero, normalizes to zero, and that quad has no width.
                        lineNormals[i] = Vector3.Cross(points[i], points[i+1]).normalized;
                    }
                    else {
                        // Only the closing quad of a continuous line reaches this branch; it wraps
                        // back to the first point.
                        lineNormals[i] = Vector3.Cross(points[i], points[0]).normalized;
                    }
                }

                // Declare arrays
                var _diskVertices = new Vector3[points.Count*2];
                var _vertices = new Vector3[numVertices];
                var _triangles = new int[numIndices];
                var _normals = new Vector3[numVertices];
                var _uv = new Vector2[numVertices];


                // Disk Points
                for (int i = 0; i < points.Count; i++) {
                    // Unit directions from the origin, later used as vertex normals so that each
                    // quad faces outward at its ends.
                    _diskVertices[i] = points[i].normalized;
                }

                // Mesh points
                var uv00 = new Vector2(0f, 0f);
                var uv10 = new Vector2(1f, 0f);
                var uv01 = new Vector2(0f, 1f);
                var uv11 = new Vector2(1f, 1f);

                for (int q = 0; q < numQuads; q++) {
                    int vi = q * 4;
                    int ti = q * 3 * 2;

                    // Vertices 0 and 1 sit at the start point and 2 and 3 at the end point; the
                    // triangles 0-1-2 and 1-3-2 cover the quad.
                    _triangles[ti + 0] = vi + 0;
                    _triangles[ti + 1] = vi + 1;
                    _triangles[ti + 2] = vi + 2;

                    _triangles[ti + 3] = vi + 1;
                    _triangles[ti + 4] = vi + 3;
                    _triangles[ti + 5] = vi + 2;

                    _normals[vi + 0] = _diskVertices[q];
                    _normals[vi + 1] = _diskVertices[q];
                    if (q < points.Count - 1) {
                        _normals[vi + 2] = _diskVertices[q+1];
                        _normals[vi + 3] = _diskVertices[q+1];
                    }
                    else {
                        _normals[vi + 2] = _diskVertices[0];
                        _normals[vi + 3] = _diskVertices[0];
                    }

                    // V is 1 on the plus side of the width and 0 on the minus side; U runs from 0
                    // at the start point to 1 at the end point.
                    _uv[vi + 0] = uv01;
                    _uv[vi + 1] = uv00;
                    _uv[vi + 2] = uv11;
                    _uv[vi + 3] = uv10;
                }

                mesh.name = name;
                mesh.MarkDynamic();
                // The vertex positions are still all zero here; UpdateLineWidth fills them in the
                // next step.
                mesh.vertices = _vertices;
                mesh.triangles = _triangles;
                mesh.normals = _normals;
                mesh.uv = _uv;
                UpdateLineWidth();
                // Bounds are computed after UpdateLineWidth so they cover the real positions.
                mesh.RecalculateBounds();
                mesh.RecalculateNormals();
            }

            /// <summary>
            /// Width is in the same units as the points; e.g. 0.2 puts each edge 0.1 from the
            /// point, on either side along lineNormals[p].
            /// </summary>
            public void UpdateLineWidth(float _lineScale = 1f)
            {
                // An unchanged width returns early and leaves the vertices as they are.
                if (lineScale == _lineScale) return;
                lineScale = _lineScale;

                float halfLineScale = lineScale * .5f;
                Vector3[] _vertices = mesh.vertices;
                // Same quad count as in CreateMesh, so every quad is rewritten.
                int n = continuous ? points.Count : points.Count - 1;
                int i = 0;
                for (int p = 0; p < n; p++)
                {
                    i = p*4;
                    _vertices[i + 0] = points[p] + lineNormals[p] * halfLineScale;
                    _vertices[i + 1] = points[p] - lineNormals[p] * halfLineScale;
                    if (p < points.Count - 1) {
                        _vertices[i + 2] = points[p + 1] + lineNormals[p] * halfLineScale;
                        _vertices[i + 3] = points[p + 1] - lineNormals[p] * halfLineScale;
                    }
                    else {
                        _vertices[i + 2] = points[0] + lineNormals[p] * halfLineScale;
                        _vertices[i + 3] = points[0] - lineNormals[p] * halfLineScale;
                    }
                }
                mesh.vertices = _vertices;
            }
        }
        #endregion
    }
}
