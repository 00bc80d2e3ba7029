/*
 * Builds a planet or moon sphere from up to six cube-side meshes, gives each side its own
 * material, and loads that side's diffuse and normal textures from a named bundle while the
 * component is enabled. CreateSphere records the owning SolarBody, turns off reflection probes and
 * shadows on each side, and makes the materials. OnEnable starts loading, and the queue calls
 * LoadTexturesFinished, which fills material i from texture i. OnDisable strips the textures and
 * unloads the queue. OnDestroy clears it.
 */
using UnityEngine;
using UnityEngine.Rendering;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Jobs;

public class SphereBody : CubeSphere
{
	public float NormalStrength = 1f;

	public string bundleName = "";

	/// <summary>
	/// Created on the first LoadTextures call and reused after that, so the bundle name is resolved
	/// only once.
	/// </summary>
	protected BodyBundleLoader.BodyBundleQueueAuto loadQueue;

	/// <summary>
	/// Set in CreateSphere from the nearest SolarBody above this object, and keeps its old value if
	/// none is found. LoadTextures uses its name when bundleName is empty.
	/// </summary>
	public SolarBody originalBody;
	public Material[] materials;

	public override void CreateSphere ()
	{
		SolarBody body = GetBody ();

		if (body != null) {
			originalBody = body;
		}
	
		base.CreateSphere ();

		// The loop is capped at six because materials has six slots, and material index s always
		// matches side index s.
		for (int s = 0; s < Sides.Length && s < 6; s++) {
			if (Sides [s] == null)
				continue;

			Renderer r = Sides [s].GetComponent<Renderer> ();
			r.reflectionProbeUsage = ReflectionProbeUsage.Off;
			r.shadowCastingMode = ShadowCastingMode.Off;
			r.receiveShadows = false;
		}

		CreateMaterials ();
	}

	public virtual void CreateMaterials(){

		// A new array replaces the old one on each call, and each side's sharedMaterial is
		// reassigned. That is what gives a Clone its own materials.
		materials = new Material[6];

		for (int s = 0; s < Sides.Length && s < 6; s++) {
			if (Sides [s] == null)
				continue;


			materials [s] = new Material (Control.A.solarSystem.DefaultPlanetShader);
			// Not every shader has this property, so it is checked before it is set.
			if (materials [s].HasProperty ("_Glossiness"))
				materials [s].SetFloat ("_Glossiness", 0.3f);

			Sides [s].GetComponent<Renderer> ().sharedMaterial = materials [s];
		}
	}

	public SphereBody Clone(){
		SphereBody b = Instantiate(this) as SphereBody;
		b.CreateMaterials ();
		return b;
	}
		
	public void LoadTextures(){

		if (loadQueue == null) {
			loadQueue = new BodyBundleLoader.BodyBundleQueueAuto (this, LoadTexturesFinished);

			// An empty name falls back to the owning body's name, and the name is then
			// lower-cased. If the queue rejects it, the fixed name "hyperion" is added instead.
			// Later calls skip all of this and only call Load again.
			if (bundleName == "")
				bundleName = originalBody.name;

			bundleName = bundleName.ToLower ();

			if (loadQueue.Add (bundleName) == false) {
				bundleName = "hyperion";
				loadQueue.Add (bundleName);
			}
		}
		loadQueue.Load ();
	}

	public virtual void LoadTexturesFinished(){

		// Either array may be null, and each is indexed by side in the same order as materials.
		Texture[] tDiffuse = loadQueue.GetTex6 (bundleName, BodyBundleLoader.Tex6.Type.Diffuse);
		Texture[] tNormal = loadQueue.GetTex6 (bundleName, BodyBundleLoader.Tex6.Type.Normal);

		for (int i = 0; i < materials.Length; i++) {
			if (materials [i] == null)
				continue;

			materials [i].SetTexture ("_MainTex", (tDiffuse != null) ? tDiffuse [i] : null);
			// The _NORMALMAP keyword follows whether normals arrived, so the shader never samples
			// a cleared bump map.
			if (tNormal != null) {
				if (materials [i].HasProperty ("_BumpMap")) {
					materials [i].SetTexture ("_BumpMap", tNormal [i]);
				}
				if (materials [i].HasProperty ("_BumpScale")) {
					materials [i].SetFloat ("_BumpScale", NormalStrength);
				}
				materials [i].EnableKeyword ("_NORMALMAP");
			} else {
				if (materials [i].HasProperty ("_BumpMap")) {
					materials [i].SetTexture ("_BumpMap", null);
				}
				materials [i].DisableKeyword ("_NORMALMAP");
			}
		}
	}

	public virtual void UnloadTextures(){
		// The queue is unloaded but not dropped, so the next OnEnable can reload the same bundle.
		if (materials != null) {
			foreach (Material m in materials) {
				if (m == null)
					continue;
				
				if (m.HasProperty ("_MainTex"))
					m.SetTexture ("_MainTex", null);
				if (m.HasProperty ("_BumpMap"))
					m.SetTexture ("_BumpMap", null);
				m.DisableKeyword ("_NORMALMAP");
			}
		}

		if (loadQueue != null)
			loadQueue.Unload ();
	}

	public virtual void EnableEffects(bool enable){}

	protected SolarBody GetBody(){
		// The search includes inactive parents and this object itself, so element 0 is the nearest
		// SolarBody.
		SolarBody[] bodies = GetComponentsInParent<SolarBody> (true);
		return (bodies != null && bodies.Length > 0) ? bodies [0] : null;
	}

	/// <summary>
	/// Texture memory is held only while the sphere is enabled.
	/// </summary>
	void OnEnable(){
		LoadTextures ();
	}
	void OnDisable(){
		UnloadTextures ();
	}
	void OnDestroy(){
		if (loadQueue != null) {
			loadQueue.Clear ();
		}
	}
}
