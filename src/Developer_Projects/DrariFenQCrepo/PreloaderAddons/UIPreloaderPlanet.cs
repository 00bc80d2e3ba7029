/*
 * Builds six new materials from the assigned shader and fills their texture slots from a preloaded
 * body bundle looked up by id. It then assigns them one per renderer in sides. Each texture set
 * (diffuse, night diffuse, normal, specular) is an array indexed by face. A missing set clears
 * that slot and disables the matching shader keyword, so no stale map or feature carries over.
 * AttachMaterials does its work only on the first call per instance, and LateUpdate spins the
 * object frame-rate independently.
 */
using com.kleberswf.lib.core;
using UnityEngine;

namespace DrariFen.PreloaderAddons {

	public class UIPreloaderPlanet : MonoBehaviour {

		public Renderer[] sides;
		public Shader shader;
		public string id;

		private Material[] materials = new Material[6];
		private bool materialsAttached;

		public void AttachMaterials() {
			// The flag is set before any work, so every later call returns at once even if this
			// one fails partway.
			if (materialsAttached) return;
			materialsAttached = true;

			materials = new Material[6];
			for (int i = 0; i < 6; ++i) {
				materials[i] = new Material(shader);
				// The float is set only where the shader declares the property, so other shaders
				// are left untouched.
				if (materials[i].HasProperty("_Glossiness")) materials[i].SetFloat("_Glossiness", 0.3f);
			}

			// A null bundle makes every GetTex6 call return null, so all four slots are cleared
			// and their keywords turned off.
			BodyBundleLoader.BodyBundleSource bundle = Singleton<BodyBundleLoader>.Instance.GetBodyBundlePreloaded(id);
			Texture[] diffuse = GetTex6(bundle, BodyBundleLoader.Tex6.Type.Diffuse);
			Texture[] diffuseNight = GetTex6(bundle, BodyBundleLoader.Tex6.Type.DiffuseNight);
			Texture[] normal = GetTex6(bundle, BodyBundleLoader.Tex6.Type.Normal);
			Texture[] specular = GetTex6(bundle, BodyBundleLoader.Tex6.Type.Specular);

			// When a set is present, it is indexed 0..5 by face, so each present array must hold
			// at least six textures.
			for (int i = 0; i < materials.Length; ++i) {

				if (diffuse != null) {
					if (materials[i].HasProperty("_MainTex")) materials[i].SetTexture("_MainTex", diffuse[i]);
				}
				else {
					if (materials[i].HasProperty("_MainTex")) materials[i].SetTexture("_MainTex", null);
				}

				if (diffuseNight != null) {
					if (materials[i].HasProperty("_Illum")) materials[i].SetTexture("_Illum", diffuseNight[i]);
					// The keyword is toggled even if the shader has no _Illum property, because
					// only the texture assignment is guarded.
					materials[i].EnableKeyword("_EMISSION");
				}
				else {
					if (materials[i].HasProperty("_Illum")) materials[i].SetTexture("_Illum", null);
					materials[i].DisableKeyword("_EMISSION");
				}

				if (specular != null) {
					if (materials[i].HasProperty("_SpecMap")) materials[i].SetTexture("_SpecMap", specular[i]);
					materials[i].EnableKeyword("_SPECGLOSSMAP");
				}
				else {
					if (materials[i].HasProperty("_SpecMap")) materials[i].SetTexture("_SpecMap", null);
					materials[i].DisableKeyword("_SPECGLOSSMAP");
				}

				if (normal != null) {
					if (materials[i].HasProperty("_BumpMap")) materials[i].SetTexture("_BumpMap", normal[i]);
					materials[i].EnableKeyword("_NORMALMAP");
				}
				else {
					if (materials[i].HasProperty("_BumpMap")) materials[i].SetTexture("_BumpMap", null);
					materials[i].DisableKeyword("_NORMALMAP");
				}
			}

			// A count mismatch is only logged and the loop still runs over sides, so sides must
			// not hold more than six renderers.
			if (sides.Length != materials.Length) Debug.LogError("cannot attach materials to preloader planet - count mismatch");
			for (int i = 0; i < sides.Length; ++i)
				sides[i].sharedMaterial = materials[i];
		}

		private Texture[] GetTex6(BodyBundleLoader.BodyBundleSource bundle, BodyBundleLoader.Tex6.Type type) {
			// A null at any step, whether bundle, texture table or entry, is reported as "no
			// textures of this type".
			if (bundle == null || bundle.textures == null) return null;
			BodyBundleLoader.Tex6 tex6 = bundle.textures.GetTex6ByType(type);
			if (tex6 == null) return null;
			return tex6.textures;
		}

		private Texture GetTex1(BodyBundleLoader.BodyBundleSource bundle, string name) {
			if (bundle == null || bundle.textures == null) return null;
			BodyBundleLoader.Tex1 tex = bundle.textures.GetTex1ByName(name);
			if (tex == null) return null;
			return tex.texture;
		}

		private void LateUpdate() {
			// Rotates about transform.up at 30 degrees per second, scaled by frame time so speed
			// does not depend on frame rate.
			transform.localRotation = Quaternion.AngleAxis(Time.deltaTime * 30, transform.up) * transform.localRotation;
		}
	}
}
