/*
 * Builds a cube-sphere planet model with one material per cube side, loads that model's diffuse
 * and normal textures through a body bundle queue, and drives optional atmosphere, cloud, ring and
 * shadow effect components. Create makes the six materials first, then lets the base build the
 * model, then starts the texture load; LoadTexturesFinished copies the loaded textures into the
 * materials when the queue calls back. Effect components are looked up once by CheckComponents and
 * cached in fields that the getters, UpdateEffects and UpdateLights share. UpdateEffects turns the
 * atmosphere on only at lod 4 or higher and clouds at lod 1 or higher, and rebinds them to the
 * meshes of the current LOD.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace DrariFen
{
    /// <summary>
    /// Planetary body 3D model.
    /// Has shadows.
    /// </summary>
    public class ModelPlanet : ModelCubeSphere
    {
#region public_members

        /// <summary>
        /// Key for the texture bundle, read through loadID.
        /// </summary>
        public string id;

        /// <summary>
        /// Six materials indexed by cube side; CreateMaterials builds them and CreateMesh puts them
        /// on the side renderers.
        /// </summary>
        public Material[] materials;

#endregion //public_members

#region protected_members

        /// <summary>
        /// Optional; when null, CreateMaterials falls back to Prefabs.A.defaultPlanetShader.
        /// </summary>
        [SerializeField] protected Shader shader;

        // Rendering effects
        protected SgtAtmosphere atmosphere;
        protected SgtCloudsphere cloudsphere;
        protected SgtRing ring;
        protected SgtRingShadow ringShadowOnSphere;
        protected SgtSphereShadow sphereShadowOnRing;
        protected SgtShadowLayer shadowLayer;

        /// <summary>
        /// Set on the first CheckComponents call; while it stays true, effect components added or
        /// removed later are not seen.
        /// </summary>
        protected bool componentsChecked;
        /// <summary>
        /// Bundle key used for loading and texture lookup: the two listed ids map to "phobos", any
        /// other id is used as is.
        /// </summary>
        public virtual string loadID {
            get {
                if (id == "puck" || id == "proteus") { // Loads with the same textures as phobos.
                    return "phobos";
                }
                return id;
            }
        }

        /// <summary>
        /// Guards CreateMaterials; ClonePlanet clears it on the clone so the clone builds its own
        /// set of six materials.
        /// </summary>
        protected bool materialsCreated;

        /// <summary>
        /// Created on the first LoadTextures call with LoadTexturesFinished as its callback, then
        /// reused for later loads, lookups and unloads.
        /// </summary>
        protected BodyBundleLoader.BodyBundleQueueAuto loadQueue;

#endregion //protected_members

#region public_events

        /// <summary>
        /// ANDed into atmosphereShouldBeEnabled; it only allows the effect, since LOD and mesh
        /// state must also agree.
        /// </summary>
        public bool enableAtmosphere;

        /// <summary>
        /// ANDed into cloudsphereShouldBeEnabled together with the LOD and mesh checks.
        /// </summary>
        public bool enableCloudsphere;

        /// <summary>
        /// Written to _BumpScale on each material whenever normal textures are present after
        /// loading.
        /// </summary>
        [SerializeField] protected float normalStrength = 1f;

#endregion //public_events

        /// <summary>
        /// Get rendering effects and refresh checks
        /// </summary>
        public SgtAtmosphere GetAtmosphere()
        {
            // Each getter runs CheckComponents so it returns a cached component even if no other
            // method has looked them up yet.
            CheckComponents();
            return atmosphere;
        }

        public SgtCloudsphere GetCloudsphere()
        {
            CheckComponents();
            return cloudsphere;
        }

        public SgtRing GetRing()
        {
            CheckComponents();
            return ring;
        }

        public SgtRingShadow GetRingShadowOnSphere()
        {
            CheckComponents();
            return ringShadowOnSphere;
        }

        public SgtSphereShadow GetSphereShadowOnRing()
        {
            CheckComponents();
            return sphereShadowOnRing;
        }

        public SgtShadowLayer GetShadowLayer()
        {
            CheckComponents();
            return shadowLayer;
        }

        protected virtual void CheckComponents()
        {
            if (componentsChecked) return;
            componentsChecked = true;
            
            atmosphere = GetComponent<SgtAtmosphere>();
            cloudsphere = GetComponent<SgtCloudsphere>();
            // Ring and ring shadow are searched in children; the other effects are read from this
            // object only.
            ring = GetComponentInChildren<SgtRing>();
            ringShadowOnSphere = GetComponentInChildren<SgtRingShadow>();
            sphereShadowOnRing = GetComponent<SgtSphereShadow>();
            shadowLayer = GetComponent<SgtShadowLayer>();
        }

        /// <summary>
        /// Materials must exist before the base builds the sides, because CreateMesh copies
        /// materials[i] onto each side renderer.
        /// </summary>
        public override void Create()
        {
            CreateMaterials();
            base.Create();
            LoadTextures();
        }

        /// <summary>
        /// Textures are unloaded after the base clears, which also unloads the bundle queue if one
        /// exists.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            UnloadTextures();
        }

        public virtual ModelPlanet ClonePlanet()
        {
            // The clone is cleared and its side children removed so that it builds its own sides
            // rather than keeping copies of this model's sides.
            ModelPlanet _model = Instantiate(this);

            _model.Clear();

            for (int i = _model.transform.childCount - 1; i >= 0; i--) {
                if (_model.transform.GetChild(i).name.Substring(0, 4) == "Side") {
                    Destroy(_model.transform.GetChild(i).gameObject);
                }
            }

            // Resetting the guard makes CreateMaterials replace the materials array on the clone
            // with six new materials.
            _model.materialsCreated = false;
            _model.CreateMaterials();

            // Texture loading is started only when the clone is active in the hierarchy.
            if (_model.gameObject.activeInHierarchy) {
                _model.LoadTextures();
            }

            return _model;
        }

        protected override void CreateMesh()
        {
            base.CreateMesh();

            // Caps at six sides to match the six materials; null sides are skipped.
            for (int i = 0; i < sides.Length && i < 6; i++) {
                if (sides[i] != null) {
                    sides[i].GetComponent<Renderer>().material = materials[i];
                }
            }
        }

        protected virtual void CreateMaterials()
        {
            if (materialsCreated) return;
            materialsCreated = true;

            // Always six entries, one per cube face, whatever the current sides array holds.
            materials = new Material[6];

            Shader _shader = shader;
            if (_shader == null) {
                _shader = Prefabs.A.defaultPlanetShader;
            }

            for (int i = 0; i < 6; i++) {
                materials[i] = new Material(_shader);
                // Glossiness is set only when the chosen shader has that property.
                if (materials[i].HasProperty("_Glossiness")) {
                    materials[i].SetFloat("_Glossiness", 0.3f);
                }
            }
        }

        protected virtual void LoadTextures()
        {
            // The queue is built and given loadID only once; later calls just ask the same queue
            // to load again.
            if (loadQueue == null) {
                loadQueue = new BodyBundleLoader.BodyBundleQueueAuto(this, LoadTexturesFinished);
                loadQueue.Add(loadID);
            }
            loadQueue.Load();
        }

        public BodyBundleLoader.BodyBundleQueueAuto GetLoadQueue()
        {
            return loadQueue;
        }

        protected virtual void LoadTexturesFinished()
        {
            // Each array holds one texture per side and is indexed by material index, so a
            // non-null array needs at least six entries; either array may be null.
            Texture[] array1 = loadQueue.GetTex6(loadID, BodyBundleLoader.Tex6.Type.Diffuse);
            Texture[] array2 = loadQueue.GetTex6(loadID, BodyBundleLoader.Tex6.Type.Normal);

            for (int i = 0; i < materials.Length; i++) {
                if (materials[i] == null) continue;
                // diffuse
                materials[i].SetTexture("_MainTex", (array1 != null) ? array1[i] : null); // missing file?

                // normal
                if (array2 != null) {
                    if (materials[i].HasProperty("_BumpMap")) {
                        materials[i].SetTexture("_BumpMap", array2[i]);
                    }
                    if (materials[i].HasProperty("_BumpScale")) {
                        materials[i].SetFloat("_BumpScale", normalStrength);
                    }
                    // The keyword turns the shader's normal-map path on only when normal textures
                    // exist; the else branch clears the map and turns it off.
                    materials[i].EnableKeyword("_NORMALMAP");
                }
                else {
                    if (materials[i].HasProperty("_BumpMap")) {
                        materials[i].SetTexture("_BumpMap", null);
                    }
                    materials[i].DisableKeyword("_NORMALMAP");
                }
            }

            // Once the side textures change, the atmosphere re-applies its inner material.
            CheckComponents();

            if (atmosphere != null) {
                atmosphere.ApplyInnerMaterial();
            }
        }

        /// <summary>
        /// Texture slots are cleared before the queue unloads, so the materials no longer point at
        /// textures that are being released.
        /// </summary>
        protected virtual void UnloadTextures()
        {
            if (materials != null) {
                for (int i = 0; i < materials.Length; i++) {
                    if (materials[i] == null) continue;

                    if (materials[i].HasProperty("_MainTex")) {
                        materials[i].SetTexture("_MainTex", null);
                    }
                    if (materials[i].HasProperty("_BumpMap")) {
                        materials[i].SetTexture("_BumpMap", null);
                    }
                    materials[i].DisableKeyword("_NORMALMAP");
                }
            }

            if (loadQueue != null) {
                loadQueue.Unload();
            }
        }

        protected override void OnDestroy()
        {
            // Clearing the queue on destroy ends this model's part in bundle loading.
            if (loadQueue != null) {
                loadQueue.Clear();
            }
            base.OnDestroy();
        }

        public override void FinalizeOnViewGroupsReady(ViewGroup viewGroup)
        {
            // LOD is set from screen size first so that UpdateEffects judges the effects against
            // the new lod; lights are assigned last.
            UpdateLODFromScreenSizePX(screenObject.screenSizePX);
            UpdateEffects();
            UpdateLights(viewGroup.lights);
        }

        public override void UpdateLODMesh()
        {
            base.UpdateLODMesh();
            // A LOD mesh change forces both effects to rebind, even if their enabled state did not
            // change.
            UpdateEffects(true);
        }

        public virtual void UpdateEffects(bool forceUpdate = false)
        {
            // Without forceUpdate, an effect is touched only when its enabled state differs from
            // what it should be; e.g. an enabled atmosphere at a lod that drops from 4 to 3
            // differs, so UpdateAtmosphere disables it.
            if (atmosphere != null && (atmosphere.enabled != atmosphereShouldBeEnabled || forceUpdate)) {
                UpdateAtmosphere();
            }
            if (cloudsphere != null && (cloudsphere.enabled != cloudsphereShouldBeEnabled || forceUpdate)) {
                UpdateCloudsphere();
            }
        }
        protected virtual bool atmosphereShouldBeEnabled
        {
            get {
                // The atmosphere needs the single-mesh LOD list, because UpdateAtmosphere reads
                // mesh1LODs[lod].
                return (atmosphere != null && enableAtmosphere && lod >= 4 && meshCreated && mesh1LODs != null);
            }
        }
        protected virtual bool cloudsphereShouldBeEnabled
        {
            get {
                return (cloudsphere != null && enableCloudsphere && lod >= 1 && meshCreated);
            }
        }

        /// <summary>NOTE: Reset components before calling this function.</summary>
        protected virtual void UpdateAtmosphere()
        {
            CheckComponents();

            if (atmosphere == null) return;

            atmosphere.enabled = atmosphereShouldBeEnabled;
            if (!atmosphere.enabled) return;

            // The outer shell uses the whole-sphere mesh for the current LOD.
            Mesh _mesh = mesh1LODs[lod];

            // Update outer mesh
            if (atmosphere.OuterMeshes != null && atmosphere.OuterMeshes.Count == 1 && atmosphere.OuterMeshes[0] == _mesh) {
                // already updated
            } else {
                // The outer list is replaced only when it does not already hold exactly this mesh,
                // so UpdateOuters runs only after a real change.
                if (atmosphere.OuterMeshes == null) {
                    atmosphere.OuterMeshes = new List<Mesh> { _mesh };
                }
                else {
                    atmosphere.OuterMeshes.Clear();
                    atmosphere.OuterMeshes.Add(_mesh);
                }
                atmosphere.UpdateOuters();
                atmosphere.Outers[0].gameObject.name = "Atmosphere";
            }

            // Update inner renderers
            if (atmosphere.InnerRenderers != null && atmosphere.InnerRenderers.Count == 6 && atmosphere.InnerRenderers[0] == sides[0].GetComponent<MeshRenderer>()) {
                // already updated
            }
            else {
                if (atmosphere.InnerRenderers == null) {
                    atmosphere.InnerRenderers = new List<MeshRenderer>();
                }
                else {
                    // Old side renderers are removed from the atmosphere before the list is
                    // cleared and rebuilt from the current sides.
                    for (int i = 0; i < sides.Length; i++) {
                        if (sides[i] != null) {
                            atmosphere.RemoveRenderer(sides[i].GetComponent<MeshRenderer>());
                        }
                    }
                    atmosphere.InnerRenderers.Clear();
                }

                for (int i = 0; i < sides.Length; i++) {
                    if (sides[i] != null) {
                        atmosphere.AddInnerRenderer(sides[i].GetComponent<MeshRenderer>());
                    }
                }
                // The inner material is applied again so the newly added renderers get it.
                atmosphere.ApplyInnerMaterial();
            }
        }

        /// <summary>NOTE: Reset components before calling this function.</summary>
        protected virtual void UpdateCloudsphere()
        {
            CheckComponents();

            if (cloudsphere == null) return;

            cloudsphere.enabled = cloudsphereShouldBeEnabled;
            if (!cloudsphere.enabled) return;

            // The clouds use the per-side meshes of the current LOD, unlike the atmosphere.
            CubeMeshSides _meshLOD = mesh6LODs[lod];

            // Update meshes
            if (cloudsphere.Meshes != null && cloudsphere.Meshes.Count == sides.Length && cloudsphere.Meshes[0] == _meshLOD.sides[0]) {
                // already updated
            } else {
                cloudsphere.Meshes = new List<Mesh>();
                // Maps each position in Meshes back to its side index, because null sides are
                // skipped; e.g. with sides 0, 1 and 3 present, Meshes[2] is side 3 and its model
                // is named "Cloudsphere3".
                int[] _sideIndexes = new int[6];
                for (int i = 0; i < 6; i++) {
                    if (sides[i] != null) {
                        _sideIndexes[cloudsphere.Meshes.Count] = i;
                        cloudsphere.Meshes.Add(_meshLOD.sides[i]);
                    }
                }
                cloudsphere.UpdateModels();

                for (int i = 0; i < cloudsphere.Models.Count; i++) {
                    if (cloudsphere.Models[i] != null && cloudsphere.Models[i].gameObject != null) {
                        cloudsphere.Models[i].gameObject.name = "Cloudsphere" + _sideIndexes[i];
                    }
                }
            }

            // The material is refreshed on every call, even when the meshes were already current.
            cloudsphere.UpdateMaterial();
        }

        protected virtual void UpdateLights(List<Light> lights)
        {
            CheckComponents();

            if (atmosphere != null) {
                atmosphere.Lights = lights;
            }
            if (cloudsphere != null) {
                cloudsphere.Lights = lights;
            }
            if (ring != null) {
                ring.Lights = lights;
            }

            // Atmosphere, clouds and ring take the whole light list, but both shadows use only the
            // first light, or null when the list is empty.
            Light light = (lights.Count > 0) ? lights[0] : null;

            if (ringShadowOnSphere) {
                ringShadowOnSphere.Light = light;
            }
            if (sphereShadowOnRing != null) {
                sphereShadowOnRing.Light = light;
            }
        }
    }
}
