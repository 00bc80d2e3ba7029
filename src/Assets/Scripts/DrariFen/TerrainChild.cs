/*
 * Keeps a child of a Terrain at its own position and size when the parent's transform is scaled,
 * by dividing out the parent's radius-to-original ratio.
 */
using UnityEngine;

namespace DrariFen 
  {
  public class TerrainChild : MonoBehaviour
    {
    [SerializeField]
    protected MSpace position = new MSpace();
    [SerializeField]
    protected MDist radius = new MDist();
    [SerializeField]
    protected float originalTransformRadius = 1f;
    public Terrain parentTerrain;

    /// <summary>
    /// Does nothing without a parent. For child radius 2 over original 1 and parent 10 over 5, the
    /// scale is 2 / 2 = 1.
    /// </summary>
    public void UpdateTransform()
      {
      if (parentTerrain == null)
        {
        return;
        }

      // Revert the change from scaling the parent
      transform.localScale = Vector3.one * (radius.GetSize(parentTerrain.radius.space) / originalTransformRadius) / (parentTerrain.radius.size / parentTerrain.originalTransformRadius);
      transform.localPosition = position.GetVector(parentTerrain.radius.space) / (parentTerrain.radius.size) * (parentTerrain.originalTransformRadius);
      }
    }
  }
