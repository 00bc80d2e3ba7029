using System;
using UnityEngine;

/// <summary>
/// The six side meshes of a cube sphere at one LOD (0 Top, 1 Left, 2 Front, 3 Right, 4 Bottom, 5 Back),
/// or the five meshes of a half sphere (Top, Bottom, two whole sides, Cut).
/// </summary>
[Serializable]
public class CubeMeshSides
{
    public Mesh[] sides;
}
