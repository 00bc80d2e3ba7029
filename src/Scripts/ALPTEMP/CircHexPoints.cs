/*
 * Precomputes, for six detail levels, unit-circle sample points and matching points on a hexagon
 * outline, and publishes them through the static A instance. The constructor stores itself in A.
 * Create sets hexRadius to cos 30° and then builds one LOD per entry of subdCountForLOD. Each LOD
 * constructor reads A.hexRadius, so A must be set and hexRadius assigned before any LOD is built.
 * Within each LOD, hexTR[i] lies on the same ray from the origin as circTR[i].
 */
using System;
using UnityEngine;

#pragma warning disable 0436
#pragma warning disable 0109

public class CircHexPoints : MonoBehaviour
{
    /// <summary>
    /// Entry i gives the subdivision count of LOD i, so LODs 0 and 1 use 1, LODs 2 and 3 use 2, and
    /// LODs 4 and 5 use 3.
    /// </summary>
    int[] subdCountForLOD = new int[]{1, 1, 2, 2, 3, 3};

    public static CircHexPoints A;

    public float hexRadius;

    [Serializable]
    public class LOD
    {
        public Vector2[] circSingle;
        public Vector2[] circTR;
        public Vector2[] hexTR;

        public LOD(int subd)
        {
            const float ang = 60;

            // With subd = 2, dAng is 15°. halfVertCount is 7 points covering 0° to 90°, and
            // vertCount is 25 points covering 0° to 360° inclusive, so the first and last
            // circSingle points coincide.
            int halfVertCount = 3*subd + 1;
            int vertCount = 3*subd*4 + 1;

            circSingle = new Vector2[vertCount];
            circTR = new Vector2[halfVertCount];
            hexTR = new Vector2[halfVertCount];

            float dAng = 90.0f/(3*subd);
            float u = 0;
            float h = A.hexRadius;
            for (int x = 0; x < halfVertCount; x++)
            {
                circTR[x] = new Vector2(Mathf.Cos(u*Mathf.Deg2Rad), Mathf.Sin(u*Mathf.Deg2Rad));
                u += dAng;
            }

            // The first 2*subd hex points, below 60°, go onto the slanted edge between the corners
            // at 0° and 60°. Each point is taken 30° lower, projected along its ray onto x = h,
            // then rotated back by 30°.
            int leftSteepLim = (halfVertCount-1)/3;
            int flatCount = halfVertCount-1-leftSteepLim;

            u = -ang/2;
            for (int x = 0; x < flatCount; x++)
            {
                hexTR[x] = new Vector2(Mathf.Cos(u*Mathf.Deg2Rad), Mathf.Sin(u*Mathf.Deg2Rad));
                hexTR[x].y *= h/hexTR[x].x;
                hexTR[x].x = h;
                hexTR[x] = Quaternion.AngleAxis(ang/2, Vector3.forward)*hexTR[x];
                u += dAng;
            }

            // The 60° point is a hexagon corner, which lies on the unit circle because h is cos
            // 30°.
            hexTR[flatCount] = circTR[flatCount];

            // Points above 60° are pushed along their ray onto the flat edge y = h.
            for (int x = flatCount+1; x < halfVertCount; x++)
            {
                hexTR[x] = circTR[x];
                hexTR[x].x *= h/hexTR[x].y;
                hexTR[x].y = h;
            }

            // scale + 1 equals 1/h, so the hexagon grows until its edges are at distance 1 and its
            // corners at 1/h (about 1.155).
            float scale = 1.0f/h - 1;
            for (int x = 0; x < halfVertCount; x++)
            {
                hexTR[x].x *= scale + 1;
                hexTR[x].y *= scale + 1;
            }

            u = 0;
            for (int v = 0; v < vertCount; v++)
            {
                circSingle[v] = new Vector2(Mathf.Cos(u*Mathf.Deg2Rad), Mathf.Sin(u*Mathf.Deg2Rad));
                u += dAng;
            }
        }
    }

    public LOD[] LODs;

    public CircHexPoints()
    {
        A = this;
    }

    public void Create()
    {
        hexRadius = Mathf.Cos(30*Mathf.Deg2Rad);

        int lodCnt = subdCountForLOD.Length;
        LODs = new LOD[lodCnt];
        for (int i = 0; i < lodCnt; i++)
        {
            LODs[i] = new LOD(subdCountForLOD[i]);
        }
    }
}
