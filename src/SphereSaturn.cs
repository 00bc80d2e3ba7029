/*
 * Adds ring and shadow handling to SphereBody. After the base sphere is built, every side is set
 * to cast and receive shadows. The shadow layer, sphere shadow, ring and ring shadow are then
 * found on this object or its children and enabled according to the two flags. The ring texture is
 * loaded and cleared along with the body textures, and LateUpdate refreshes lights on layer
 * change. SetTypeHalf with inv removes this half's ring parts and points its shadow layer at the
 * other half's ring shadow.
 */
using UnityEngine;
using System.Collections.Generic;

public class SphereSaturn : SphereBody
{
	public SgtShadowLayer shadowLayer;

	public SgtSphereShadow sphereShadow;

	public bool enableShadowFromRing = true;

	public SgtRing ring;

	public SgtRingShadow ringShadow;

	public bool enableShadowOnRing = true;

	private int LastLayer = -1;

	public override void CreateSphere()
	{
		base.CreateSphere();

		// Make sure all sides cast/receive shadows
		for (var i = 0; i < Sides.Length && i < 6; i++)
		{
			if (Sides[i] != null)
			{
				var meshRenderer = Sides[i].GetComponent<Renderer>();

				meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
				meshRenderer.receiveShadows    = true;
			}
		}

		shadowLayer = GetComponent<SgtShadowLayer>();

		sphereShadow = GetComponent<SgtSphereShadow>(); // Shadowing the ring

		ring = GetComponentInChildren<SgtRing>();

		ringShadow = GetComponentInChildren<SgtRingShadow>(); // Faking shadowing from the rings

		if (shadowLayer != null) shadowLayer.enabled = enableShadowFromRing;

		if (ringShadow != null) ringShadow.enabled = enableShadowFromRing;

		if (sphereShadow != null) sphereShadow.enabled = enableShadowOnRing;

		// Side renderers are registered with the shadow layer only when a ring and a shadow layer
		// exist and ring shadows are enabled.
		if (ring != null && shadowLayer != null && enableShadowFromRing == true)
		{
			if (shadowLayer.Renderers.Count != Sides.Length || shadowLayer.Renderers[0] != Sides[0].GetComponent<MeshRenderer>())
			{
				if (shadowLayer.Renderers == null)
				{
					shadowLayer.Renderers = new List<MeshRenderer>(); // Assign new list
				}
				else
				{
					shadowLayer.Renderers.Clear(); // Clear old list
				}

				for (var i = 0; i < Sides.Length; i++)
				{
					if (Sides[i] != null)
					{
						shadowLayer.Renderers.Add(Sides[i].GetComponent<MeshRenderer>());
						// ApplyMaterial runs after every added renderer, once per non-null side.
						shadowLayer.ApplyMaterial();
					}
				}
			}
		}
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
		var lights = FindObjectsOfType<Light>();

		// The ring receives every qualifying light. Each shadow component takes only the first
		// qualifying light in FindObjectsOfType order.
		if (ring != null) ring.Lights.Clear();

		if (sphereShadow != null) sphereShadow.Light = null;

		if (ringShadow != null) ringShadow.Light = null;

		foreach (var light in lights)
		{
			if ((light.cullingMask & (1 << gameObject.layer)) > 0)
			{
				if (ring != null) ring.Lights.Add(light);

				if (sphereShadow != null && sphereShadow.Light == null) sphereShadow.Light = light;

				if (ringShadow != null && ringShadow.Light == null) ringShadow.Light = light;
			}
		}
	}

	public override void SetTypeHalf(bool inv, CubeSphere halfA = null)
	{
		base.SetTypeHalf(inv, halfA);
		enableShadowFromRing = true;
		enableShadowOnRing = true;
		
		// With inv set, halfA must be a SphereSaturn, or the cast throws. This half must also
		// still have ring and shadowLayer, or the calls on them throw.
		if (inv == true)
		{
			var a = (SphereSaturn)halfA;
			enableShadowOnRing = false;
			DestroyImmediate(sphereShadow);
			DestroyImmediate(ringShadow);
			DestroyImmediate(ring.gameObject);
			// Clearing the fields makes the null checks in UpdateLights, LoadTexturesFinished and
			// UnloadTextures skip the destroyed parts.
			sphereShadow = null;
			ringShadow  = null;
			ring = null;
			shadowLayer.Shadows.Clear();
			shadowLayer.Shadows.Add(a.ringShadow);
		}
		// enableShadowFromRing is always true at this point, so only the sphere shadow can end up
		// disabled.
		if (shadowLayer != null) { shadowLayer.enabled = enableShadowFromRing; }
		if (ringShadow != null) { ringShadow.enabled = enableShadowFromRing; }
		if (sphereShadow != null) {sphereShadow.enabled = enableShadowOnRing; }
	}
}
