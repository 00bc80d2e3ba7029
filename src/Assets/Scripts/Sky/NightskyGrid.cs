/*
 * Builds a sky coordinate grid of line meshes: the horizon circle, elevation circles every 10
 * degrees up to 80, and 24 meridian arcs, limited by Type to the upper hemisphere, the lower one
 * or both. The geometry and each line's material index are generated once per Type and cached in
 * static dictionaries that all instances share. CreateLines makes sure three tinted materials
 * exist, rebuilds the line objects from the cached lines, and assigns material 0 to the base, 1 to
 * major lines and 2 to minor lines. SetType only marks the lines for recreation.
 */
using System.Collections.Generic;
using UnityEngine;


public class NightskyGrid : SphereGrid
{
    public Type type;

    public Color color0;
    public Color color1;
    public Color color2;

    public Material[] materials;

    #region AUTO GENERATOR
    /// <summary>
    /// The angular length of one segment. A full circle gets 48 points.
    /// </summary>
    static float stepAngle = 7.5f;

    /// <summary>
    /// Parallel lists: entry i of a type's lines matches entry i of its material indices.
    /// </summary>
    static Dictionary<Type, List<LineMesh>> TypeLines = new Dictionary<Type, List<LineMesh>>();
    static Dictionary<Type, List<int>> TypeMTypes = new Dictionary<Type, List<int>>();
    public List<int> mTypes = new List<int>();

    public override void CreateLines()
    {
        // Materials are reused across rebuilds. Only ClearLines destroys them.
        if (materials == null || materials.Length == 0)
        {
            materials = new Material[3];
            materials[0] = new Material(material);
            materials[1] = new Material(material);
            materials[2] = new Material(material);

            materials[0].name = "SphereGrid_" + gameObject.name + "_Color0";
            materials[1].name = "SphereGrid_" + gameObject.name + "_Color1";
            materials[2].name = "SphereGrid_" + gameObject.name + "_Color2";

            materials[0].SetColor("_TintColor", color0);
            materials[1].SetColor("_TintColor", color1);
            materials[2].SetColor("_TintColor", color2);
        }

        //GET LINE PATTERN BY TYPE
        GetLinesOfType(type, out lines, out mTypes);

        //DESTROY
        for (int i = 0; i < lineObjects.Count; i++)
        {
            // DestroyImmediate also works in edit mode.
            GameObject.DestroyImmediate(lineObjects[i].gameObject);
        }
        lineObjects.Clear();

        //CREATE
        foreach (var line in lines)
        {
            CreateLineObject(line);
        }

        for (int i = 0; i < lineObjects.Count; i++)
        {
            // Lines and material indices are paired by position, which relies on each created line
            // adding one lineObject in order.
            lineObjects[i].GetComponent<MeshRenderer>().sharedMaterial = materials[mTypes[i]];
        }

        // The new objects still need scaling, which the flag requests.
        linesCreatePending = false;
        linesScalePending = true;
    }

    public override void ClearLines()
    {
        for (int i = 0; i < lineObjects.Count; i++)
        {
            GameObject.DestroyImmediate(lineObjects[i].gameObject);
        }
        lineObjects.Clear();
        if (materials != null)
        {
            for (int i = 0; i < materials.Length; i++)
            {
                DestroyImmediate(materials[i]);
            }   
        }
        materials = null;
        // This assigns a new list instead of calling Clear, because the old one is the cached list
        // shared by every grid of this type.
        mTypes = new List<int>();
    }

    /// <summary>
    /// Returns the cached list instances themselves, so the caller's fields alias the shared cache.
    /// Type.None adds no lines and caches empty lists.
    /// </summary>
    static void GetLinesOfType(NightskyGrid.Type type, out List<LineMesh> lines, out List<int> mTypes)
    {
        if (!TypeLines.TryGetValue(type, out lines))
        {
            lines = new List<LineMesh>();
            mTypes = new List<int>();

            switch (type)
            {
                // CircleBase draws only the horizon.
                case Type.CircleBase:
                    lines.Add(CreateLineHorizontal(0));
                    mTypes.Add(0);
                    break;
                case Type.SphereTop:
                case Type.SphereBottom:
                case Type.SphereFull:

                    //Angulos verticales
                    float[] angleYList = new float[]
                    {
                        0,
                        1 * 10,
                        2 * 10,
                        3 * 10,
                        4 * 10,
                        5 * 10,
                        6 * 10,
                        7 * 10,
                        8 * 10,
                    };

                    //base
                    lines.Add(CreateLineHorizontal(0));
                    mTypes.Add(0);

                    //Generar puntos

                    //rangos
                    for (int i = 1; i < angleYList.Length; i++)
                    {
                        // Elevations at i 3, 6 and 8 (30, 60 and 80 degrees) are major lines. The
                        // rest are minor.
                        int mType = (i % 3 == 0 || i == angleYList.Length - 1) ? 1 : 2;

                        if (type == Type.SphereFull || type == Type.SphereTop)
                        {
                            lines.Add(CreateLineHorizontal(angleYList[i]));
                            mTypes.Add(mType);
                        }

                        if (type == Type.SphereFull || type == Type.SphereBottom)
                        {
                            lines.Add(CreateLineHorizontal(-angleYList[i]));
                            mTypes.Add(mType);
                        }
                    }

                    //Laterales
                    int verticalLines = 24;

                    // 24 meridians are 15 degrees apart.
                    float perAngle = 360f / verticalLines;
                    for (int i = 0; i < verticalLines; i++)
                    {
                        float x = i * perAngle;

                        // Every third meridian (every 45 degrees) is major. The x == 0 case is
                        // already covered by i % 3.
                        int mType = x == 0 ? 1 : (i % 3 == 0) ? 1 : 2;

                        if (type == Type.SphereFull || type == Type.SphereTop)
                        {
                            // Every meridian runs from 0 to 70 degrees.
                            lines.Add(CreateLineVertical(x, angleYList[0], angleYList[angleYList.Length - 2]));
                            mTypes.Add(mType);
                        }

                        if (type == Type.SphereFull || type == Type.SphereBottom)
                        {
                            lines.Add(CreateLineVertical(x, angleYList[0], -angleYList[angleYList.Length - 2]));
                            mTypes.Add(mType);
                        }

                        // Only the major meridians continue from 70 to 80 degrees, which keeps the
                        // area near the pole uncluttered.
                        if (i % 3 == 0)
                        {
                            if (type == Type.SphereFull || type == Type.SphereTop)
                            {
                                lines.Add(CreateLineVertical(x, angleYList[angleYList.Length - 2], angleYList[angleYList.Length - 1]));
                                mTypes.Add(mType);
                            }

                            if (type == Type.SphereFull || type == Type.SphereBottom)
                            {
                                lines.Add(CreateLineVertical(x, -angleYList[angleYList.Length - 2], -angleYList[angleYList.Length - 1]));
                                mTypes.Add(mType);
                            }
                        }
                    }
                    break;
            }

            // Both caches are filled together, so a hit in TypeLines implies an entry in
            // TypeMTypes.
            TypeLines.Add(type, lines);
            TypeMTypes.Add(type, mTypes);
        }
        else
        {
            TypeMTypes.TryGetValue(type, out mTypes);
        }
    }

    static LineMesh CreateLineHorizontal(float angleY)
    {
        // The step is recomputed from the rounded count, so the circle divides evenly even if
        // stepAngle does not divide 360. Finalize gets true here and false for open arcs.
        int steps = Mathf.RoundToInt(360.0f / stepAngle);
        float stepAngleCurrent = 360.0f / steps;
        // A point on the unit sphere at elevation angleY has height sin and horizontal radius cos.
        float distY = Deg.sin(angleY);
        float distXZ = Mathf.Abs(Deg.cos(angleY));

        LineMesh line = new LineMesh("GridLine_H : angleY[" + angleY + "]");

        for (int i = 0; i < steps; i++)
        {
            float to = stepAngleCurrent * i;

            var to0 = new Vector3(distXZ * Deg.sin(to), distY, distXZ * Deg.cos(to));

            line.AddPoint(to0);
        }
        line.Finalize(true);

        return line;
    }

    static LineMesh CreateLineVertical(float angleX, float angleY0, float angleY1)
    {
        float distAngle = angleY1 - angleY0;
        // E.g. 0 to 70 gives 9 steps (10 points) and 70 to 80 gives 1 step. At least one step
        // keeps a line from being empty.
        int steps = Mathf.RoundToInt(Mathf.Abs(distAngle) / stepAngle);

        if (steps < 1)
            steps = 1;

        float stepAngleCurrent = distAngle / steps;

        LineMesh line = new LineMesh("GridLine_V : angleX[" + angleX + "]");

        for (int i = 0; i <= steps; i++)
        {
            float angleYNew = angleY0 + stepAngleCurrent * i;

            // A point at the given elevation in the XY plane, rotated about Y to azimuth angleX.
            var point = (Quaternion.Euler(0, angleX, 0) * new Vector3(Deg.cos(angleYNew), Deg.sin(angleYNew), 0));

            line.AddPoint(point);
        }

        line.Finalize(false);
        return line;
    }
    #endregion

    public void SetType(Type _type)
    {
        if (type == _type)
            return;
        type = _type;
        // The rebuild is deferred through the flag rather than done here.
        linesCreatePending = true;
    }

    public enum Type
    {
        None,
        CircleBase,
        SphereTop,
        SphereBottom,
        SphereFull
    }
}
