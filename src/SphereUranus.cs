/*
 * Adds a ring child to SphereBody, found after base creation. The ring texture is loaded and
 * cleared along with the body textures. Ring lights are re-collected whenever the layer changes.
 * SetTypeHalf with inv destroys the ring object.
 */
using UnityEngine;

public class SphereUranus : SphereBody
{
	public SgtRing ring;

	private int LastLayer = -1;

	public override void CreateSphere()
	{
		base.CreateSphere();

		ring = GetComponentInChildren<SgtRing>();
	}

	public override void LoadTexturesFinished()
	{
		base.LoadTexturesFinished();
		
		if (ring != null)
		{
			ring.MainTex = loadQueue.GetTex1(bundleName, "ring");
			ring.UpdateMaterial();
		}
	}

	public override void UnloadTextures()
	{
		if (ring != null)
		{
			ring.MainTex = null;
			ring.UpdateMaterial();
		}

		base.UnloadTextures();
	}

	void LateUpdate()
	{
		if (gameObject.layer != LastLayer)
		{
			LastLayer = gameObject.layer;

			UpdateLights();
		}
	}

	void UpdateLights()
	{
		// Without a ring there is nothing to light, so the scene search is skipped.
		if (ring == null) return;

		var lights = FindObjectsOfType<Light>();

		ring.Lights.Clear();

		foreach (var light in lights)
		{
			if ((light.cullingMask & (1 << gameObject.layer)) > 0)
			{
				ring.Lights.Add(light);
			}
		}
	}

	public override void SetTypeHalf(bool inv, CubeSphere halfA = null)
	{
		base.SetTypeHalf(inv, halfA);
		if(inv == true)
		{
			// ring must be set here or this throws. After destruction, Unity's null comparison
			// treats the field as null, so the later ring checks skip it.
			DestroyImmediate(ring.gameObject);
		}
	}
}
