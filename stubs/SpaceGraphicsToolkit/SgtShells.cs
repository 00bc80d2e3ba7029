// Stand-in for Space Graphics Toolkit: atmosphere and corona (an outer shell mesh around a body plus inner renderers); values kept, not drawn.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps shell settings and, on enable, builds inner and outer materials from shaders named after
/// the concrete type, gives both Color times Brightness and Height, and makes one outer child per
/// mesh; the corona bakes DensityColor into a 64-by-1 texture.
/// </summary>
public abstract class SgtShell<TOuter> : MonoBehaviour where TOuter : SgtChild
{
	public Color Color = Color.white;
	public float Brightness = 1.0f;
	public float InnerMeshRadius = 1.0f;
	public float Height = 0.1f;
	public float OuterRadius => InnerMeshRadius + Height;
	public List<Light> Lights = new List<Light>();
	public List<Mesh> OuterMeshes;
	public List<MeshRenderer> InnerRenderers;
	public List<TOuter> Outers = new List<TOuter>();
	[System.NonSerialized] public Material InnerMaterial, OuterMaterial;

	protected abstract string OuterName { get; }

	public void AddInnerRenderer(MeshRenderer renderer)
	{
		if (renderer == null) return;
		if (InnerRenderers == null) InnerRenderers = new List<MeshRenderer>();
		if (!InnerRenderers.Contains(renderer)) InnerRenderers.Add(renderer);
	}

	public void RemoveRenderer(MeshRenderer renderer) { if (InnerRenderers != null) InnerRenderers.Remove(renderer); }

	// one outer child a mesh in OuterMeshes
	public void UpdateOuters() => SgtHelper.SyncChildren(this, OuterName, OuterMeshes, Outers);

	public void UpdateMaterials()
	{
		if (InnerMaterial == null) InnerMaterial = new Material(Shader.Find("Space Graphics Toolkit/" + GetType().Name + "Inner"));
		if (OuterMaterial == null) OuterMaterial = new Material(Shader.Find("Space Graphics Toolkit/" + GetType().Name + "Outer"));
		foreach (var m in new[] { InnerMaterial, OuterMaterial }) { m.SetColor("_Color", Color * Brightness); m.SetFloat("_Height", Height); }
	}

	protected virtual void OnEnable() { UpdateMaterials(); if (OuterMeshes != null) UpdateOuters(); }
}

public class SgtAtmosphere : SgtShell<SgtAtmosphereOuter>
{
	public bool GroundScattering;
	protected override string OuterName => "Atmosphere Outer";
	public void ApplyInnerMaterial() => UpdateMaterials();
}

public class SgtCorona : SgtShell<SgtCoronaOuter>
{
	public Gradient DensityColor = new Gradient();
	[System.NonSerialized] public Texture2D AtmosphereLut;
	protected override string OuterName => "Corona Outer";

	// the look-up texture: the density colour along its width
	public void UpdateAtmosphereLut()
	{
		if (AtmosphereLut == null) AtmosphereLut = new Texture2D(64, 1);
		for (int x = 0; x < 64; x++) AtmosphereLut.SetPixel(x, 0, DensityColor.Evaluate(x / 63f));
		AtmosphereLut.Apply();
		if (OuterMaterial != null) OuterMaterial.SetTexture("_AtmosphereLut", AtmosphereLut);
	}
}
