// Stand-in for Space Graphics Toolkit: cloudsphere, ring, prominence and the shadows; values kept, not drawn.
using System.Collections.Generic;
using UnityEngine;

public abstract class SgtTextured : MonoBehaviour
{
	public Color Color = Color.white;
	public float Brightness = 1.0f;
	public List<Light> Lights = new List<Light>();
	[System.NonSerialized] public Material Material;
	protected abstract Texture Tex { get; }

	// the kept values go to the material that Space Graphics Toolkit would draw with
	public void UpdateMaterial()
	{
		if (Material == null) Material = new Material(Shader.Find("Space Graphics Toolkit/" + GetType().Name.Substring(3)));
		Material.SetColor("_Color", Color * Brightness);
		Material.SetTexture("_MainTex", Tex);
	}

	protected virtual void OnEnable() => UpdateMaterial();
}

public class SgtCloudsphere : SgtTextured
{
	public Cubemap MainTex;
	public float Radius = 1.0f;
	public List<Mesh> Meshes;
	public List<SgtCloudsphereModel> Models = new List<SgtCloudsphereModel>();
	protected override Texture Tex => MainTex;
	public void UpdateModels() => SgtHelper.SyncChildren(this, "Cloudsphere Model", Meshes, Models);
}

public class SgtRing : SgtTextured
{
	public Texture MainTex;
	public float InnerRadius = 1.0f;
	public float OuterRadius = 2.0f;
	protected override Texture Tex => MainTex;
}

public class SgtProminence : SgtTextured
{
	public Texture MainTex;
	public int Seed;
	public float InnerRadius = 1.0f;
	public float OuterRadius = 2.0f;
	protected override Texture Tex => MainTex;
}

// a shadow cast from Light on the renderers of a shadow layer
public abstract class SgtShadow : MonoBehaviour { public Light Light; }
public class SgtSphereShadow : SgtShadow { public float InnerRadius = 1.0f; public float OuterRadius = 1.0f; }
public class SgtRingShadow : SgtShadow { public Texture Texture; public float InnerRadius = 1.0f; public float OuterRadius = 2.0f; }

public class SgtShadowLayer : MonoBehaviour
{
	public float Radius = 1.0f;
	public List<SgtShadow> Shadows = new List<SgtShadow>();
	public List<MeshRenderer> Renderers = new List<MeshRenderer>();
	[System.NonSerialized] public Material Material;

	// the shadows that fall on the layer now: enabled, with a light
	public List<SgtShadow> ActiveShadows => Shadows.FindAll(s => s != null && s.isActiveAndEnabled && s.Light != null);

	public void ApplyMaterial()
	{
		if (Material == null) Material = new Material(Shader.Find("Space Graphics Toolkit/ShadowLayer"));
		Material.SetInt("_ShadowCount", ActiveShadows.Count);
	}
}
