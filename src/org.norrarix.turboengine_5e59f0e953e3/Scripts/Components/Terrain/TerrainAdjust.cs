/*
 * Empty component that can only be added to a Terrain object.
 */
using UnityEngine;

namespace DrariFen
{
    [RequireComponent(typeof(Terrain))]
    public class TerrainAdjust : MonoBehaviour
    {
    }
}
