/*
 * Replaces the default side meshes with LOD meshes shaped by six height textures, one per cube
 * side, scaled by textureMeshHeightRatio.
 */
using UnityEngine;
using UnityEngine.Rendering;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Jobs;

public class SphereBodyCustomHeight : SphereBody
{
	public Texture2D[] textureMeshHeight;
	public float textureMeshHeightRatio = 0.25f;

	protected override void CreateMesh(){
		// If the array is missing or does not hold exactly six textures, the ordinary mesh is
		// built instead.
		if (textureMeshHeight == null || textureMeshHeight.Length != 6) {
			base.CreateMesh ();
			return;
		}

		CubeSideMeshLODs = CubeSphereCreateCustomHeight.CreateLODs (textureMeshHeight, textureMeshHeightRatio);
	}
}
