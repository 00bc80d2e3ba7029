/*
 * A star body: side materials carry only a diffuse texture, and corona and prominence components
 * come from the same GameObject. CreateSphere looks up both components before the base setup runs.
 * UpdateLOD keeps the corona's outer mesh and inner renderers in step with the LOD and the sides,
 * and switches the prominence by its flag. The prominence texture is loaded and cleared along with
 * the body textures. SetTypeHalf turns both effects off.
 */
using UnityEngine;
using System.Collections.Generic;

public class SphereSun : SphereBody
{
	public bool enableCorona        = true;

	public bool enableProminence    = true;

	public SgtCorona corona;

	public SgtProminence prominence;

	public Shader shaderSun;
	
	public override void CreateSphere()
	{
		corona = GetComponent<SgtCorona>();

		prominence = GetComponent<SgtProminence>();

		base.CreateSphere();
	}

	public override void UpdateLOD()
	{
		base.UpdateLOD();

		if (Sides == null) return;

		var mesh = CubeSingleMeshLODs[LOD];

		if (corona != null)
		{
			// The assignment sets corona.enabled, and the condition then tests that assigned
			// value.
			if ((corona.enabled = Sides != null && enableCorona == true) == true)
			{
				// Update list of Outer meshes?
				if (corona.OuterMeshes == null || corona.OuterMeshes.Count != 1 || corona.OuterMeshes[0] != mesh)
				{
					if (corona.OuterMeshes == null)
					{
						corona.OuterMeshes = new List<Mesh>() { mesh }; // Assign new list
					}
					else
					{
						corona.OuterMeshes.Clear(); // Clear old list
						corona.OuterMeshes.Add(mesh);
					}

					corona.UpdateOuters();

					corona.Outers[0].gameObject.name = "Corona";
				}

				// Update renderers?
				if (corona.InnerRenderers == null || corona.InnerRenderers.Count != Sides.Length || corona.InnerRenderers[0] != Sides[0].GetComponent<MeshRenderer>())
				{
					// Rebuild happens when the list size differs from Sides.Length or its first
					// entry is not side 0's renderer. Old renderers pass through RemoveRenderer
					// before the clear.
					if (corona.InnerRenderers == null)
					{
						corona.InnerRenderers = new List<MeshRenderer>(); // Assign new list
					}
					else
					{
						for (var i = 0; i < Sides.Length; i++)
						{
							if (Sides[i] != null) corona.RemoveRenderer(Sides[i].GetComponent<MeshRenderer>());
						}

						corona.InnerRenderers.Clear(); // Clear old list
					}

					for (var i = 0; i < Sides.Length; i++)
					{
						if (Sides[i] != null) corona.AddInnerRenderer(Sides[i].GetComponent<MeshRenderer>());
					}
				}
			}
		}

		if (prominence != null) prominence.enabled = Sides != null && enableProminence == true;
	}

	public override void CreateMaterials()
	{
		materials = new Material[6];

		for (var i = 0; i < Sides.Length && i < 6; i++)
		{
			if (Sides[i] != null)
			{
				// Only the shader is set; no colours or floats are configured.
				materials[i] = new Material(shaderSun);
				Sides[i].GetComponent<Renderer>().sharedMaterial = materials[i];
			}
		}
	}

	public override void LoadTexturesFinished()
	{
		var diffuse = loadQueue.GetTex6(bundleName, BodyBundleLoader.Tex6.Type.Diffuse);

		for (var i = 0; i < materials.Length; i++)
		{
			if (materials[i] != null)
			{
				// A null diffuse array clears every side's texture.
				if (materials[i].HasProperty("_MainTex")) materials[i].SetTexture("_MainTex", diffuse != null ? diffuse[i] : null);
			}
		}

		if (prominence != null)
		{
			prominence.MainTex = loadQueue.GetTex1(bundleName, "prominence");
			prominence.UpdateMaterial();
		}
	}

	public override void UnloadTextures()
	{
		if (prominence != null)
		{
			prominence.MainTex = null;
			prominence.UpdateMaterial();
		}

		base.UnloadTextures();
	}

	public override void EnableEffects(bool enable)
	{
		enableCorona     = enable;
		enableProminence = enable;

		UpdateLOD();
	}

	/// <summary>
	/// Only the prominence flag changes, while the corona keeps its current flag.
	/// </summary>
	public void EnableProminence(bool enable)
	{
		enableProminence = enable;

		UpdateLOD();
	}

	public override void SetTypeHalf(bool inv, CubeSphere halfA = null)
	{
		base.SetTypeHalf(inv, halfA);
		// Both effects are switched off for a half sphere, and UpdateLOD disables the components.
		enableCorona = false;
		enableProminence = false;
		UpdateLOD();
	}
}
