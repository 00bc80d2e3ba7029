/*
 * Generates a unit sphere as six separately meshed cube faces, one set for every detail level.
 * Each face is a square grid whose points are normalized onto the sphere. CreateLODs builds levels
 * 0 to CubeSphereSource.A.MaxLOD by calling CreateMeshSides. CreateMeshSides first fills one index
 * buffer shared by all faces, then fills vertex, normal and UV arrays per face with the same loop
 * but a different fixed axis and axis directions. The faces are stored in order top (y = +1), left
 * (x = +1), front (z = +1), right (x = -1), bottom (y = -1) and back (z = -1), matching the child
 * names in CubeSphere.
 */
using UnityEngine;

#pragma warning disable 0436
#pragma warning disable 0109

public class CubeSphereCreateFull : MonoBehaviour
{
    //-------------------------------------------------------------------

    public static CubeMeshSides[] CreateLODs(bool normalSame)
    {
        // MaxLOD is the highest level index, so the table has MaxLOD + 1 entries and the loop
        // includes MaxLOD.
        int lodCnt = CubeSphereSource.A.MaxLOD;

        CubeMeshSides[] CubeSideMeshLODs = new CubeMeshSides[lodCnt + 1];

        for (int i = 0; i <= lodCnt; i++)
        {
            CubeSideMeshLODs[i] = new CubeMeshSides();

            CubeSideMeshLODs[i].sides = CreateMeshSides(i, normalSame);

            for (int n = 0; n < 6; n++)
            {
                CubeSideMeshLODs[i].sides[n].name = CubeSideMeshLODs[i].sides[n].name + "_LOD" + i;
            }
        }

        return CubeSideMeshLODs;
    }

    //-------------------------------------------------------------------

    public static Mesh[] CreateMeshSides(int LOD, bool normalSame)
    {
        #region Original
        // Cells per face row by level: level 0 keeps 1, then 4, 12, 16, 24 and 32 for levels 1 to
        // 5. Any other level also keeps 1. cubeSize stays 1, so every vertex lies on the unit
        // sphere.
        int gridSize   = 1; //    4    12    16      24     32
        float cubeSize = 1;

        if (LOD == 1)
        {
            gridSize = 4;
            cubeSize = 1;
        }

        if (LOD == 2)
        {
            gridSize = 12;
            cubeSize = 1;
        }
        else if (LOD == 3)
        {
            gridSize = 16;
            cubeSize = 1;
        }
        else if (LOD == 4)
        {
            gridSize = 24;
            cubeSize = 1;
        }
        else if (LOD == 5)
        {
            gridSize = 32;
            cubeSize = 1;
        }
        #endregion

        #region Start
        int trisSize = gridSize;
        int vertSize = gridSize + 1;

        // numTris counts indices rather than triangles: 6 per cell for its two triangles. For
        // gridSize 4 that is 96 indices over 25 vertices.
        int numTris = gridSize*gridSize*6;

        int numVerts = vertSize*vertSize;

        var meshs = new Mesh[6];              //Create our basic result mesh set

        int[] Triangles;
        int triIndex, tlIndex, brIndex, trIndex, blIndex;

        Vector3[] vertices;
        Vector3[] normals;
        Vector2[] uvs;

        float y, u, v, xp, yp;
        int ix, iy;

        // One index array serves all six faces because every face uses the same grid layout.
        Triangles = new int[numTris];         //Create triangles array

        triIndex = 0;                         //Fill triangles array
        for (ix = 0; ix < trisSize; ix++)
        {
            for (iy = 0; iy < trisSize; iy++)
            {
                // Vertices are row-major with vertSize per row. br is the next column, bl the next
                // row and tr both, so each cell becomes the triangles (tl, br, bl) and (bl, br,
                // tr).
                tlIndex = ix + (vertSize*iy);
                brIndex = tlIndex + 1;
                trIndex = brIndex + vertSize;
                blIndex = tlIndex + vertSize;

                Triangles[triIndex++] = tlIndex;
                Triangles[triIndex++] = brIndex;
                Triangles[triIndex++] = blIndex;
                Triangles[triIndex++] = blIndex;
                Triangles[triIndex++] = brIndex;
                Triangles[triIndex++] = trIndex;
            }
        }
        #endregion

        #region Top
        {
            vertices = new Vector3[numVerts];     //Create working verts array
            normals = new Vector3[numVerts];      //Create working normals array
            uvs = new Vector2[numVerts];          //Create working UVs array

            // The fixed coordinate is y = 1. The vector is built as (v, y, xp), so v is x and xp
            // is z, each running from -1 to 1 across the grid.
            y = 1;
            triIndex = 0;                         //Fill normals, UVs & verts arrays
            for (iy = 0; iy < vertSize; iy++)
            {
                for (ix = 0; ix < vertSize; ix++)
                {
                    v = (iy)/(float)gridSize*2-1;
                    xp = (ix/(float)gridSize*2)-1;
                    yp = 1-(ix)/(float)gridSize;
                    u = 1-(iy)/(float)gridSize;

                    // Normalizing the cube point puts it on the unit sphere and also gives the
                    // outward normal. For example, gridSize 4, ix 1, iy 0 gives (-1, 1, -0.5) /
                    // 1.5 = (-0.667, 0.667, -0.333), with UV (1, 0.75).
                    normals[triIndex] = new Vector3(v, y, xp).normalized;
                    vertices[triIndex] = normals[triIndex]*cubeSize;
                    uvs[triIndex++] = new Vector2(u, yp);
                }
            }


            var meshT = new Mesh();               //Make resulting mesh & fill it

            meshT.vertices = vertices;
            meshT.normals = normals;
            meshT.uv = uvs;
            meshT.triangles = Triangles;

            // Without normalSame, TangentSolver supplies tangents and the analytic normals are
            // assigned again afterwards, replacing anything Solve wrote. With normalSame, no
            // tangents are computed here.
            if (!normalSame)
            {
                TangentSolver.Solve(meshT, false);
                meshT.normals = normals;
            }

            meshs[0] = meshT;
        }
        #endregion

        #region Left
        {
            vertices = new Vector3[numVerts];     //Create working verts array
            normals = new Vector3[numVerts];      //Create working normals array
            uvs = new Vector2[numVerts];          //Create working UVs array

            // The fixed coordinate is x = +1. y follows iy and z runs from +1 to -1 with ix. UV u
            // comes from ix and UV v from iy, the reverse of the top face.
            v = 1;
            triIndex = 0;                         //Fill normals, UVs & verts arrays
            for (iy = 0; iy < vertSize; iy++)
            {
                for (ix = 0; ix < vertSize; ix++)
                {
                    y = (iy)/(float)gridSize*2-1;
                    xp = 1-(ix/(float)gridSize*2);
                    yp = iy/(float)gridSize;
                    u = 1-(ix)/(float)gridSize;

                    normals[triIndex] = new Vector3(v, y, xp).normalized;
                    vertices[triIndex] = normals[triIndex]*cubeSize;
                    uvs[triIndex++] = new Vector2(u, yp);
                }
            }

            var meshL = new Mesh();               //Make resulting mesh & fill it
            meshL.vertices = vertices;
            meshL.normals = normals;
            meshL.uv = uvs;
            meshL.triangles = Triangles;

            if (!normalSame)
            {
                TangentSolver.Solve(meshL, false);
                meshL.normals = normals;
            }

            meshs[1] = meshL;
        }
        #endregion

        #region Front
        {
            vertices = new Vector3[numVerts];     //Create working verts array
            normals = new Vector3[numVerts];      //Create working normals array
            uvs = new Vector2[numVerts];          //Create working UVs array

            // The fixed coordinate is z = +1. x follows iy and y runs from +1 to -1 with ix, with
            // the same UV formulas as the top face.
            xp = 1;
            triIndex = 0;                         //Fill normals, UVs & verts arrays
            for (iy = 0; iy < vertSize; iy++)
            {
                for (ix = 0; ix < vertSize; ix++)
                {
                    v = (iy)/(float)gridSize*2-1;
                    y = 1-(ix/(float)gridSize*2);
                    yp = 1-(ix)/(float)gridSize;
                    u = 1-(iy)/(float)gridSize;

                    normals[triIndex] = new Vector3(v, y, xp).normalized;
                    vertices[triIndex] = normals[triIndex]*cubeSize;
                    uvs[triIndex++] = new Vector2(u, yp);
                }
            }

            var meshF = new Mesh();               //Make resulting mesh & fill it
            meshF.vertices = vertices;
            meshF.normals = normals;
            meshF.uv = uvs;
            meshF.triangles = Triangles;

            if (!normalSame)
            {
                TangentSolver.Solve(meshF, false);
                meshF.normals = normals;
            }

            meshs[2] = meshF;
        }
        #endregion

        #region Right
        {
            vertices = new Vector3[numVerts];     //Create working verts array
            normals = new Vector3[numVerts];      //Create working normals array
            uvs = new Vector2[numVerts];          //Create working UVs array

            // The fixed coordinate is x = -1. z runs from -1 to +1 with ix, opposite to the x = +1
            // face, whose UV formulas this face shares.
            v = -1;
            triIndex = 0;                         //Fill normals, UVs & verts arrays
            for (iy = 0; iy < vertSize; iy++)
            {
                for (ix = 0; ix < vertSize; ix++)
                {
                    y = (iy)/(float)gridSize*2-1;
                    xp = (ix/(float)gridSize*2)-1;
                    yp = iy/(float)gridSize;
                    u = 1-(ix)/(float)gridSize;

                    normals[triIndex] = new Vector3(v, y, xp).normalized;
                    vertices[triIndex] = normals[triIndex]*cubeSize;
                    uvs[triIndex++] = new Vector2(u, yp);
                }
            }

            var meshB = new Mesh();               //Make resulting mesh & fill it
            meshB.vertices = vertices;
            meshB.normals = normals;
            meshB.uv = uvs;
            meshB.triangles = Triangles;

            if (!normalSame)
            {
                TangentSolver.Solve(meshB, false);
                meshB.normals = normals;
            }

            meshs[3] = meshB;
        }
        #endregion

        #region Bottom
        {
            vertices = new Vector3[numVerts];     //Create working verts array
            normals = new Vector3[numVerts];      //Create working normals array
            uvs = new Vector2[numVerts];          //Create working UVs array

            // The fixed coordinate is y = -1. z runs from +1 to -1, the reverse of the top face,
            // with the top face's UV formulas.
            y = -1;
            triIndex = 0;                         //Fill normals, UVs & verts arrays
            for (iy = 0; iy < vertSize; iy++)
            {
                for (ix = 0; ix < vertSize; ix++)
                {
                    v = (iy)/(float)gridSize*2-1;
                    xp = 1-(ix/(float)gridSize*2);
                    yp = 1-(ix)/(float)gridSize;
                    u = 1-(iy)/(float)gridSize;

                    normals[triIndex] = new Vector3(v, y, xp).normalized;
                    vertices[triIndex] = normals[triIndex]*cubeSize;
                    uvs[triIndex++] = new Vector2(u, yp);
                }
            }

            var meshD = new Mesh();               //Make resulting mesh & fill it
            meshD.vertices = vertices;
            meshD.normals = normals;
            meshD.uv = uvs;
            meshD.triangles = Triangles;

            if (!normalSame)
            {
                TangentSolver.Solve(meshD, false);
                meshD.normals = normals;
            }

            meshs[4] = meshD;
        }
        #endregion

        #region Back
        {
            vertices = new Vector3[numVerts];     //Create working verts array
            normals = new Vector3[numVerts];      //Create working normals array
            uvs = new Vector2[numVerts];          //Create working UVs array

            // The fixed coordinate is z = -1. y runs from -1 to +1, the reverse of the front face,
            // with the front face's UV formulas.
            xp = -1;
            triIndex = 0;                         //Fill normals, UVs & verts arrays
            for (iy = 0; iy < vertSize; iy++)
            {
                for (ix = 0; ix < vertSize; ix++)
                {
                    v = (iy)/(float)gridSize*2-1;
                    y = (ix/(float)gridSize*2)-1;
                    yp = 1-(ix)/(float)gridSize;
                    u = 1-(iy)/(float)gridSize;

                    normals[triIndex] = new Vector3(v, y, xp).normalized;
                    vertices[triIndex] = normals[triIndex]*cubeSize;
                    uvs[triIndex++] = new Vector2(u, yp);
                }
            }

            var meshR = new Mesh();               //Make resulting mesh & fill it
            meshR.vertices = vertices;
            meshR.normals = normals;
            meshR.uv = uvs;
            meshR.triangles = Triangles;

            if (!normalSame)
            {
                TangentSolver.Solve(meshR, false);
                meshR.normals = normals;
            }

            meshs[5] = meshR;
        }
        #endregion

        #region Start
        for (int i = 0; i < 6; i++)
        {
            // Bounds are recomputed once all data is set. normalSame meshes get a _NormalsSame
            // suffix, and CreateLODs later appends _LOD and the level.
            meshs[i].RecalculateBounds();
            meshs[i].name = "CubeSideMesh" + i + (normalSame ? "_NormalsSame" : "");
        }

        return meshs;
        #endregion
    }
}
