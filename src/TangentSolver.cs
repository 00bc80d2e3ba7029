/*
 * Each triangle adds its u-direction (tangent) and v-direction (bitangent) to its three corner
 * vertices. Each vertex's summed tangent is then made perpendicular to its normal, and w records
 * whether normal × tangent points along the summed bitangent. The result is written back to
 * mesh.tangents.
 */
using UnityEngine;

/// <summary>
/// Tangents of a mesh from its vertices, normals and uvs (Lengyel's method).
/// invertBinormal flips the handedness (w) of every tangent, for a side whose uvs are mirrored.
/// </summary>
public static class TangentSolver
{
    public static void Solve(Mesh mesh, bool invertBinormal)
    {
        Vector3[] vertices  = mesh.vertices;
        Vector3[] normals   = mesh.normals;
        Vector2[] uvs       = mesh.uv;
        int[]     triangles = mesh.triangles;
        int vertexCount     = vertices.Length;

        // If the normal or uv count differs from the vertex count (for example a mesh with no uvs,
        // whose uv array is empty), the method returns before the tangents are touched.
        if (normals.Length != vertexCount || uvs.Length != vertexCount)
        {
            return;
        }

        Vector3[] tan1     = new Vector3[vertexCount];
        Vector3[] tan2     = new Vector3[vertexCount];
        Vector4[] tangents = new Vector4[vertexCount];

        // The t + 2 bound skips a trailing group of fewer than three indices.
        for (int t = 0; t + 2 < triangles.Length; t += 3)
        {
            int i1 = triangles[t], i2 = triangles[t + 1], i3 = triangles[t + 2];

            Vector3 v1 = vertices[i1], v2 = vertices[i2], v3 = vertices[i3];
            Vector2 w1 = uvs[i1], w2 = uvs[i2], w3 = uvs[i3];

            float x1 = v2.x - v1.x, x2 = v3.x - v1.x;
            float y1 = v2.y - v1.y, y2 = v3.y - v1.y;
            float z1 = v2.z - v1.z, z2 = v3.z - v1.z;
            float s1 = w2.x - w1.x, s2 = w3.x - w1.x;
            float t1 = w2.y - w1.y, t2 = w3.y - w1.y;

            // div is the determinant of the two uv edges. It is zero when the triangle's uvs are
            // equal or collinear; r is then 0, so that triangle adds zero vectors.
            float div = s1 * t2 - s2 * t1;
            float r   = (div == 0.0f) ? 0.0f : 1.0f / div;

            // This solves edge = s·T + t·B for T and B. For example, uv edges (1,0) and (0,1) give
            // div 1, so sdir is the first edge and tdir is the second.
            Vector3 sdir = new Vector3((t2 * x1 - t1 * x2) * r, (t2 * y1 - t1 * y2) * r, (t2 * z1 - t1 * z2) * r);
            Vector3 tdir = new Vector3((s1 * x2 - s2 * x1) * r, (s1 * y2 - s2 * y1) * r, (s1 * z2 - s2 * z1) * r);

            // The per-face vectors are not normalised before they are summed, so larger triangles
            // count for more at a shared vertex.
            tan1[i1] += sdir; tan1[i2] += sdir; tan1[i3] += sdir;
            tan2[i1] += tdir; tan2[i2] += tdir; tan2[i3] += tdir;
        }

        for (int a = 0; a < vertexCount; a++)
        {
            Vector3 n = normals[a];
            Vector3 t = tan1[a];

            Vector3.OrthoNormalize(ref n, ref t);

            // w is -1 when the summed bitangent runs against normal × tangent, as it does where
            // the uvs are mirrored.
            float w = (Vector3.Dot(Vector3.Cross(n, t), tan2[a]) < 0.0f) ? -1.0f : 1.0f;
            if (invertBinormal) w = -w;

            tangents[a] = new Vector4(t.x, t.y, t.z, w);
        }

        mesh.tangents = tangents;
    }
}
