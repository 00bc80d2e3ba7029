/*
 * Extends SphereBody with Earth rendering: per-side materials for a day, night, specular and
 * normal-mapped shader, plus an atmosphere and a cloudsphere taken from components on the same
 * GameObject. CreateSphere looks up those two components first, then runs the base setup.
 * CreateMaterials builds the side materials, LoadTexturesFinished binds textures from loadQueue,
 * and UnloadTextures clears them again. UpdateLOD keeps the atmosphere's outer mesh, its inner
 * renderers and the cloudsphere meshes in step with the current LOD. UpdateScreenSize fades the
 * atmosphere by on-screen size, and LateUpdate re-collects lights whenever the object's layer
 * changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class SphereEarth : SphereBody
{
	/// <summary>
	/// Filled by CreateSphere from this GameObject. UpdateLOD, UpdateScreenSize and UpdateLights
	/// use it without a null check, so an SgtAtmosphere component must be present.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	private SgtAtmosphere atmosphere;

	/// <summary>
	/// Filled by CreateSphere from this GameObject and used without a null check by
	/// LoadTexturesFinished, UpdateLOD and UpdateLights.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	private SgtCloudsphere cloudsphere;

	public bool enableAtmosphere = true;

	public bool enableCloudsphere = true;

	/// <summary>
	/// Starts at -1, which no layer uses, so the first LateUpdate always runs UpdateLights.
	/// </summary>
	private int LastLayer = -1;

	public Shader shaderEarth;

	/// <summary>
	/// When true, Update draws every vertex normal of each side as a debug line on every frame.
	/// </summary>
	public bool normalShow = false;

	/// <summary>
	/// This field, v0 and v0Trans are written only by Update while normalShow is on.
	/// </summary>
	public Matrix4x4 matrix;

	public Vector3 v0;

	public Vector3 v0Trans;

	public override void CreateSphere()
	{
		atmosphere = GetComponent<SgtAtmosphere>();

		cloudsphere = GetComponent<SgtCloudsphere>();

		base.CreateSphere();
	}

	public override void CreateMaterials()
	{
		materials = new Material[6];

		// Bounded by 6 as well as Sides.Length so a longer Sides array cannot overrun the six
		// materials. A null side leaves a null slot, which the texture loops skip.
		for (var i = 0; i < Sides.Length && i < 6; i++)
		{
			if (Sides[i] != null)
			{
				// 150/255 is about 0.59, a mid-grey tint for every side.
				var diffuse    = 150/255f;
				materials[i] = new Material(shaderEarth);
				materials[i].SetColor("_Color", new Color(diffuse, diffuse, diffuse));
				materials[i].SetColor("_SpecColor", new Color(140/255f, 132/255f, 66/255f));
				materials[i].SetFloat("_Shininess", 0.4f);
				materials[i].SetFloat("_Divide", 0f);
				materials[i].SetFloat("_Sharpness", 3);
				// The bump scale is read from NormalStrength when the material is created.
				materials[i].SetFloat("_BumpScale", NormalStrength);
				Sides[i].GetComponent<Renderer>().sharedMaterial = materials[i];
			}
		}
	}

	public override void UnloadTextures()
	{
		if (materials != null)
		{
			for (var i = 0; i < materials.Length; i++)
			{
				if (materials[i] != null)
				{
					// Only SetTexture is guarded by HasProperty. Each DisableKeyword that follows
					// on the same line runs on every material.
					if (materials[i].HasProperty("_MainTex")) materials[i].SetTexture("_MainTex", null);
					if (materials[i].HasProperty("_Illum")) materials[i].SetTexture("_Illum", null); materials[i].DisableKeyword("_EMISSION");
					if (materials[i].HasProperty("_BumpMap")) materials[i].SetTexture("_BumpMap", null); materials[i].DisableKeyword("_NORMALMAP");
					if (materials[i].HasProperty("_SpecMap")) materials[i].SetTexture("_SpecMap", null); materials[i].DisableKeyword("_SPECGLOSSMAP");
				}
			}
		}

		base.UnloadTextures();
	}

	public override void LoadTexturesFinished()
	{
		// GetTex6 returns one texture per side, indexed by the side number i. When an array is
		// null, that map is cleared and its keyword disabled.
		var diffuse     = loadQueue.GetTex6(bundleName, BodyBundleLoader.Tex6.Type.Diffuse);
		var diffuseNight= loadQueue.GetTex6(bundleName, BodyBundleLoader.Tex6.Type.DiffuseNight);
		var normal      = loadQueue.GetTex6(bundleName, BodyBundleLoader.Tex6.Type.Normal);
		var specular    = loadQueue.GetTex6(bundleName, BodyBundleLoader.Tex6.Type.Specular);

		for (var i = 0; i < materials.Length; i++)
		{
			if (materials[i] != null)
			{
				if (diffuse != null) { if (materials[i].HasProperty("_MainTex")) materials[i].SetTexture("_MainTex", diffuse[i]); }
				else                 {  if (materials[i].HasProperty("_MainTex")) materials[i].SetTexture("_MainTex", null); }

				// The keyword is switched together with the texture, so the shader's emission path
				// is on only while a night texture is bound.
				if (diffuseNight != null) { if (materials[i].HasProperty("_Illum")) materials[i].SetTexture("_Illum", diffuseNight[i]); materials[i].EnableKeyword("_EMISSION"); }
				else                      {  if (materials[i].HasProperty("_Illum")) materials[i].SetTexture("_Illum", null); materials[i].DisableKeyword("_EMISSION"); }

				if (specular != null) { if (materials[i].HasProperty("_SpecMap")) materials[i].SetTexture("_SpecMap", specular[i]); materials[i].EnableKeyword("_SPECGLOSSMAP"); }
				else                  {  if (materials[i].HasProperty("_SpecMap")) materials[i].SetTexture("_SpecMap", null); materials[i].DisableKeyword("_SPECGLOSSMAP"); }

				if (normal != null) { if (materials[i].HasProperty("_BumpMap")) materials[i].SetTexture("_BumpMap", normal[i]); materials[i].EnableKeyword("_NORMALMAP"); }
				else                {  if (materials[i].HasProperty("_BumpMap")) materials[i].SetTexture("_BumpMap", null); materials[i].DisableKeyword("_NORMALMAP"); }
			}
		}

		// The explicit cast throws if the "cld" texture is not a Cubemap. A null result passes
		// through the cast.
		cloudsphere.MainTex = (Cubemap)loadQueue.GetTex1(bundleName, "cld");
		cloudsphere.UpdateMaterial();
	}

	public override void UpdateScreenSize(Camera relCamera)
	{
		base.UpdateScreenSize(relCamera);

		// Linear ramp from 16 px to 64 px. At 40 px the alpha is (40 - 16) / 48 = 0.5. At 16 px or
		// less it is 0, and at 64 px or more it is 1.
		var alpha = Mathf.Clamp01((ScreenSizePX - 16.0f) / 48.0f);
		var color = atmosphere.Color;

		// The colour is written back and the materials rebuilt only when the alpha actually
		// changes, not on every call.
		if (Mathf.Approximately(alpha, color.a) == false)
		{
			color.a            = alpha;
			atmosphere.Color = color;

			atmosphere.UpdateMaterials();
		}
	}

	public override void UpdateLOD()
	{
		base.UpdateLOD();

		if (Sides == null) return;

		// The single-mesh version of the current LOD is used as the atmosphere's outer shell.
		var mesh = CubeSingleMeshLODs[LOD];

		// The atmosphere only runs at LOD 3 or higher.
		var atmosphereEnabled = Sides != null && enableAtmosphere == true && LOD >= 3;
		atmosphere.enabled = atmosphereEnabled;
		if (atmosphereEnabled == true)
		{
			// Update list of Outer meshes?
			if (atmosphere.OuterMeshes == null || atmosphere.OuterMeshes.Count != 1 || atmosphere.OuterMeshes[0] != mesh)
			{
				if (atmosphere.OuterMeshes == null)
				{
					atmosphere.OuterMeshes = new List<Mesh>() { mesh }; // Assign new list
				}
				else
				{
					atmosphere.OuterMeshes.Clear(); // Clear old list
					atmosphere.OuterMeshes.Add(mesh);
				}

				// UpdateOuters rebuilds the outer objects from OuterMeshes. The rename assumes
				// Outers[0] exists afterwards.
				atmosphere.UpdateOuters();

				atmosphere.Outers[0].gameObject.name = "Atmosphere";
			}

			// Update renderers?
			if (atmosphere.InnerRenderers == null || atmosphere.InnerRenderers.Count != 6 || atmosphere.InnerRenderers[0] != Sides[0].GetComponent<MeshRenderer>())
			{
				// Rebuild happens when the list does not hold exactly six renderers or its first
				// entry is not side 0's renderer. Old side renderers go through RemoveRenderer
				// before the list is cleared.
				if (atmosphere.InnerRenderers == null)
				{
					atmosphere.InnerRenderers = new List<MeshRenderer>(); // Assign new list
				}
				else
				{
					for (var i = 0; i < Sides.Length; i++)
					{
						if (Sides[i] != null) atmosphere.RemoveRenderer(Sides[i].GetComponent<MeshRenderer>());
					}

					atmosphere.InnerRenderers.Clear(); // Clear old list
				}

				for (var i = 0; i < Sides.Length; i++)
				{
					if (Sides[i] != null) atmosphere.AddInnerRenderer(Sides[i].GetComponent<MeshRenderer>());
				}
			}
		}

		cloudsphere.enabled = Sides != null && enableCloudsphere == true;
		if (cloudsphere.enabled == true)
		{
			// Update meshes?
			if (cloudsphere.Meshes == null || cloudsphere.Meshes.Count != Sides.Length || cloudsphere.Meshes[0] != CubeSideMeshLODs[LOD].sides[0])
			{
				// A fresh list is assigned instead of clearing the old one.
				cloudsphere.Meshes = new List<Mesh>(); // Assign new list

				// Maps each position in Meshes to the side it came from. If side 1 is null,
				// Meshes[1] holds side 2 and is named "Cloudsphere2".
				var indices = new int[6];

				// Fixed at six iterations, so Sides must hold at least six entries.
				for (var i = 0; i < 6; i++)
				{
					if (Sides[i] != null)
					{
						indices[cloudsphere.Meshes.Count] = i;

						cloudsphere.Meshes.Add(CubeSideMeshLODs[LOD].sides[i]);
					}
				}

				// The naming loop below relies on Models following the same order as Meshes.
				cloudsphere.UpdateModels();

				// Update cloudsphere names
				for (var i = 0; i < cloudsphere.Models.Count; i++)
				{
					if (cloudsphere.Models[i] != null && cloudsphere.Models[i].gameObject != null)
					{
						cloudsphere.Models[i].gameObject.name = "Cloudsphere" + indices[i];
					}
				}
			}
		}
	}

	/// <summary>
	/// Both flags take effect inside UpdateLOD, which sets the components' enabled state.
	/// </summary>
	public override void EnableEffects(bool enable)
	{
		enableCloudsphere = enable;
		enableAtmosphere = enable;

		UpdateLOD();
	}

	public void EnableAtmosphere(bool enable)
	{
		enableAtmosphere = enable;

		UpdateLOD();
	}

	// This updates the lights on this sphere
	void LateUpdate()
	{
		// Lights are gathered only when the layer changes, so lights added later are not picked up
		// until the next layer change.
		if (gameObject.layer != LastLayer)
		{
			LastLayer = gameObject.layer;

			UpdateLights();
		}
	}

	// Find lights that shine on this object and update references
	void UpdateLights()
	{
		var lights = FindObjectsOfType<Light>();

		atmosphere.Lights.Clear();
		cloudsphere.Lights.Clear();

		foreach (var light in lights)
		{
			// A light qualifies when its culling mask has this layer's bit set. For layer 8 that
			// is bit 256.
			if ((light.cullingMask & (1 << gameObject.layer)) > 0)
			{
				atmosphere.Lights.Add(light);
				cloudsphere.Lights.Add(light);
			}
		}
	}

	/// <summary>
	/// A half sphere keeps clouds but drops the atmosphere. UpdateLOD applies both flags.
	/// </summary>
	public override void SetTypeHalf(bool inv, CubeSphere halfA = null)
	{
		base.SetTypeHalf(inv, halfA);
		enableAtmosphere = false;
		enableCloudsphere = true;
		UpdateLOD();
	}

	void Update()
	{
		if (this.normalShow)
		{
			matrix = this.transform.localToWorldMatrix;
			// One colour per side index, so the normals of each face can be told apart.
			var color = new Color[] { Color.red, Color.green, Color.blue, Color.white, Color.cyan, Color.magenta };
			for (var i = 0; i < Sides.Length && i < 6; i++)
			{
				if (Sides[i] != null)
				{
					var side = Sides[i].GetComponent<Renderer>();
					var mesh = Sides[i].GetComponent<MeshFilter>().sharedMesh;
					var vertices = mesh.vertices;
					var normals = mesh.normals;
					var count = vertices.Length;
					for(var j = 0; j < count; j++)
					{
						var v = vertices[j];
						var n = normals[j];
						// The normal is added in local space before the transform, so the drawn
						// length scales with the object's scale.
						Debug.DrawLine(matrix.MultiplyPoint(v), matrix.MultiplyPoint(v + n), color[i]);
						// Overwritten for every vertex, so the field ends up holding the last
						// vertex of the last non-null side.
						v0 = v;
						v0Trans = matrix.MultiplyPoint(v);
					}
				}
			}
		}
	}
}
