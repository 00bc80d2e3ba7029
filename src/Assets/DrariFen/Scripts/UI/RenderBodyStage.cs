/*
 * Renders single body models (planets, comets, star models) into render textures, using this
 * object's own camera and light. GetOrCloneBodyModel makes one clone per target ID and strips its
 * atmosphere, cloud, corona and prominence components. It moves the clone onto the "Selection"
 * layer under this object and records which callers use it. ClearTarget drops a caller and
 * destroys the clone once no caller is left. Render gets or makes the clone, frames the camera
 * from its size, applies offsets and a rotation mode, aims the light, renders, and restores the
 * active render texture.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace DrariFen.UI
{
    public class RenderBodyStage : MonoBehaviour
    {
        /// <summary>
        /// Set by the constructor, so it points at the most recently constructed stage.
        /// </summary>
        public static RenderBodyStage Instance;

        public Camera camera;
        public Light light;
        public Material renderMaterialDefault;
        public Material renderMaterialAdditive;
        public RenderTexture renderTexture;

        /// <summary>
        /// Target ID to the objects using that clone; models uses the same keys, since both are
        /// added together in GetOrCloneBodyModel and removed together in ClearTarget.
        /// </summary>
        private Dictionary<string, List<Object>> callers = new Dictionary<string, List<Object>>();
        private Dictionary<string, Model> models = new Dictionary<string, Model>();

        private static Color cameraColorTransparent = new Color(0, 0, 0, 0);
        private static Color cameraColorSolid = new Color(0, 0, 0, 1);

        public RenderBodyStage()
        {
            RenderBodyStage.Instance = this;
        }

        /// <summary>
        /// A scale of 0 or NaN returns without rendering. Each caller passed here is registered on
        /// the clone, which stays alive until ClearTarget is called with that same caller. A null
        /// renderTexture falls back to the shared texture.
        /// </summary>
        public void Render(Object caller, Element.Target target, RenderTexture renderTexture, float scale = 1, float offsetX = 0, float offsetY = 0, float scaleToMaxRings = 0, bool transparent = true, Color? backgroundColor = null, MotionType motionType = MotionType.None, float addAxisRotation = 0)
        {
            if (scale == 0 || float.IsNaN(scale))
                return;

            Model model = GetOrCloneBodyModel(caller, target);
            if (model == null)
                return;
            ModelPlanet modelPlanet = model.GetComponent<ModelPlanet>();
            ModelComet modelComet = model.GetComponent<ModelComet>();
            if (renderTexture == null)
                renderTexture = GetRenderTextureForTarget(target);

            Vector3 scaleV = model.transform.lossyScale;
            // The framing size is the largest axis of the model's world scale.
            float diameter = Mathf.Max(scaleV.x, scaleV.y, scaleV.z);

            // scaleToMaxRings blends the framing size toward the ring's outer radius, only for
            // Saturn and Uranus models; e.g. diameter 2, outer radius 5 and a value of 0.5 give
            // 3.5.
            if (!Mathf.Approximately(scaleToMaxRings, 0) && modelPlanet != null)
            {
                if (modelPlanet is ModelSaturn)
                {
                    SgtRing ring = modelPlanet.GetRing();
                    if (ring != null)
                    {
                        diameter = Mathf.Lerp(diameter, ring.OuterRadius, scaleToMaxRings);
                    }
                }
                else if (modelPlanet is ModelUranus)
                {
                    SgtRing ring = modelPlanet.GetRing();
                    if (ring != null)
                    {
                        diameter = Mathf.Lerp(diameter, ring.OuterRadius, scaleToMaxRings);
                    }
                }
            }

            if (modelComet != null)
            {
                // Comets always use a fixed framing size, replacing anything worked out above.
                diameter = 1.1764705f;
            }

            float distance = View.Camera.SphereDistance(diameter, scale, camera.fieldOfView);
            // alwaysray at 0 orbital lattitude
            camera.transform.rotation = Quaternion.identity;

            if (motionType == MotionType.AxisRotation)
            {
                camera.transform.rotation = Quaternion.AngleAxis(10, Vector3.right);
            }

            // The camera is placed back along its forward vector, so the rotation must be set
            // before this line.
            camera.transform.position = model.transform.position - camera.transform.forward * distance;

            // offsets
            if (offsetX != 0 || offsetY != 0)
            {
                // Offsets are measured in half-units of scr; a positive offsetX moves the camera
                // to its left, so the model appears shifted right, and a positive offsetY likewise
                // makes it appear higher.
                float scr = 1 / View.Camera.QuadScreenSizePer(distance, camera.fieldOfView);

                if (offsetX != 0)
                {
                    camera.transform.position -= camera.transform.right * (scr * 0.5f * offsetX);
                }
                if (offsetY != 0)
                {
                    camera.transform.position -= camera.transform.up * (scr * 0.5f * offsetY);
                }
            }

            Element element = null;

            switch (motionType)
            {
                case MotionType.AxisRotation:

                    // Turns the model by a fixed -20 degree yaw, then its axial tilt about
                    // forward, then addAxisRotation about up; with no element or body the tilt is
                    // 0. The camera was already tipped 10 degrees for this mode.
                    element = target.GetElementOrCreatedGroupKeyElement();
                    var tilt = (element != null && element.body != null) ? element.body.calc.axialTilt : 0;
                    model.transform.rotation = Quaternion.AngleAxis(-20, Vector3.up) * Quaternion.AngleAxis(tilt, Vector3.forward) * Quaternion.AngleAxis(addAxisRotation, Vector3.up);
                    break;
                case MotionType.ViewRotation:
                    // Walks up through the target's parents to the first element attached to the
                    // view in this frame; if there is none, the model keeps its current rotation.
                    for (Element.Target checkTarget = target; checkTarget != null && !checkTarget.IsEmpty(); checkTarget = checkTarget.GetParent())
                    {
                        switch (checkTarget.GetTypeValue())
                        {
                            case Element.Target.Type.Element:
                                Element targetElement = checkTarget.GetElement();

                                if (targetElement.frame_AttachToView == Time.frameCount)
                                {
                                    element = targetElement;
                                }
                                break;
                            case Element.Target.Type.Group:
                                Element groupKeyElement = checkTarget.GetElementOrCreatedGroupKeyElement();
                                if (groupKeyElement != null && groupKeyElement.frame_AttachToView == Time.frameCount)
                                {
                                    element = groupKeyElement;
                                }
                                break;
                        }

                        if (element != null)
                            break;
                    }

                    if (element != null)
                    {
                        model.transform.rotation = element.viewRotation;
                    }

                    break;
            }

            // Runs only after the camera has its final pose, because the camera is passed in.
            if (modelComet != null)
                modelComet.FinalizeOnStaticCamera(camera);

            // Points the light from the camera toward the model, so the body is lit from the
            // viewer's side.
            light.transform.rotation = Quaternion.LookRotation(model.transform.position - (camera.transform.position), Vector3.up);

            // The active render texture is saved here and put back at the end, so the caller's
            // rendering state is left unchanged.
            RenderTexture stccam_active = RenderTexture.active;
            RenderTexture.active = camera.targetTexture;

            camera.gameObject.SetActive(true);
            camera.targetTexture = renderTexture;

            // The planet LOD mesh is refreshed after the camera is placed and just before
            // rendering.
            if (modelPlanet != null)
                modelPlanet.UpdateLODMesh();

            // A transparent render ignores backgroundColor; an opaque render without a color uses
            // solid black.
            camera.backgroundColor = transparent ? cameraColorTransparent : (backgroundColor != null ? (Color)backgroundColor : cameraColorSolid);
            camera.Render();

            // Clears the target so the texture does not stay bound to the shared camera.
            camera.targetTexture = null;

            RenderTexture.active = stccam_active;
        }

        /// <summary>
        /// Comets get the additive material; everything else, including targets with no element or
        /// body, gets the default.
        /// </summary>
        public Material GetRenderMaterialForTarget(Element.Target target)
        {
            Element element = target.GetElementOrCreatedGroupKeyElement();
            if (element!=null && element.body!=null && element.body.type == Body.BodyType.Comet)
            {
                return renderMaterialAdditive;
            }
            return renderMaterialDefault;
        }

        /// <summary>
        /// Ignores the target and always returns the one shared texture.
        /// </summary>
        public RenderTexture GetRenderTextureForTarget(Element.Target target)
        {
            return this.renderTexture;
        }

        /// <summary>
        /// Makes a square texture at the given resolution, copying depth, format, dimension,
        /// anti-aliasing, wrap and filter from the shared texture. This class keeps no reference to
        /// it.
        /// </summary>
        public RenderTexture CreateRenderTextureForTarget(Element.Target target, int resolution)
        {
            RenderTexture defTexture = GetRenderTextureForTarget(target);

            RenderTexture renderTexture = new RenderTexture(resolution, resolution, defTexture.depth, defTexture.format);
            renderTexture.dimension = defTexture.dimension;
            renderTexture.antiAliasing = defTexture.antiAliasing;
            renderTexture.wrapMode = defTexture.wrapMode;
            renderTexture.filterMode = defTexture.filterMode;
            renderTexture.name = "renderTexture_" + target.GetID();

            return renderTexture;
        }

        /// <summary>
        /// Returns null for a null or empty target. For a known ID it adds the caller once,
        /// skipping duplicates, and returns the existing clone. Otherwise it builds, strips and
        /// registers a new clone.
        /// </summary>
        public Model GetOrCloneBodyModel(Object caller, Element.Target target)
        {
            if (target == null || target.IsEmpty())
                return null;

            string id = target.GetID();
            if (this.callers.ContainsKey(id))
            {
                if (!this.callers[id].Contains(caller))
                    this.callers[id].Add(caller);

                return this.models[id];
            }

            Model model = null;

            ModelPlanet modelPlanet = null;
            ModelComet modelComet = null;
            // Star groups get a star model built from the group's generic star system for the
            // group key, at unit scale.
            if (target.GetTypeValue() == Element.Target.Type.Group && target.GetElementGroup() as Stars.StarsGroup != null)
            {
                Stars.StarsGroup stG = target.GetElementGroup() as Stars.StarsGroup;
                int stK = target.GetElementGroupKey();
                modelPlanet = stG.genericStarSystem.CreateStarModel(stK);
                model = modelPlanet;
                model.name = "SelModel_" + model.name;
                model.transform.localScale = Vector3.one;
            }
            else
            {
                // If this fails or the element has no body, it logs an error and returns null, and
                // nothing is registered.
                Element element = target.GetElementOrCreateGroupKeyElement();
                if (element == null)
                {
                    Debug.LogError("error - was not able to create element from target in RenderBodyStage");
                    return null;
                }

                if (element.body == null)
                {
                    Debug.LogError("error - trying to add element to RenderBodyStage which is not Body");
                    return null;
                }

                Body body = element.body;

                // The planet model is used first, then the comet model, then the plain model.
                if (body.modelPlanet != null)
                {
                    modelPlanet = body.modelPlanet.ClonePlanet();
                    model = modelPlanet;
                }
                else
                if (body.modelComet != null)
                {
                    modelComet = Instantiate<ModelComet>(body.modelComet);
                    model = modelComet;
                }
                else
                {
                    model = Instantiate<Model>(body.model);
                }

                model.name = "SelModel_" + body.name;
                model.transform.localScale = body.calc.radiusScale;
            }

            // Each component is disabled before Destroy because Destroy only takes effect at the
            // end of the frame, which would leave it drawing in a render made this frame.
            if (modelPlanet != null)
            {
                SgtAtmosphere atmosphere = modelPlanet.GetComponent<SgtAtmosphere>();
                SgtCloudsphere cloudsphere = modelPlanet.GetComponent<SgtCloudsphere>();
                SgtCorona corona = modelPlanet.GetComponent<SgtCorona>();
                SgtProminence prominence = modelPlanet.GetComponent<SgtProminence>();

                if (atmosphere != null)
                {
                    atmosphere.enabled = false;
                    Destroy(atmosphere);
                }
                if (cloudsphere != null)
                {
                    cloudsphere.enabled = false;
                    Destroy(cloudsphere);
                }
                if (corona != null)
                {
                    corona.enabled = false;
                    Destroy(corona);
                }
                if (prominence != null)
                {
                    prominence.enabled = false;
                    Destroy(prominence);
                }

                modelPlanet.SetLOD(SE.BodyModelDefaults.BodyModelLOD.RENDER_MODEL);
            }
            else
            if (modelComet != null){
                // bring comet closer to camera
                modelComet.cometCirc.localPosition = new Vector3(modelComet.cometCirc.localPosition.x, modelComet.cometCirc.localPosition.y, modelComet.cometCirc.localPosition.z - 1);
                modelComet.cometTail.localPosition = new Vector3(modelComet.cometTail.localPosition.x, modelComet.cometTail.localPosition.y, modelComet.cometTail.localPosition.z - 1);
                // Unit scale, so the comet is framed by the fixed size used in Render.
                modelComet.transform.localScale = Vector3.one; // reset model scale
                modelComet.ResetForStaticView();
            }            

            // Registration happens only after setup; Add cannot hit a duplicate key because known
            // IDs returned earlier.
            this.callers.Add(id, new List<Object>() { caller });
            this.models.Add(id, model);

            // set layer, so we do not clip with rings etc and go with mask
            int layerMask = LayerMask.NameToLayer("Selection");
            // The true argument includes inactive children, so objects enabled later also render
            // on this layer.
            foreach (Transform t in model.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.layer = layerMask;
            }

            model.transform.SetParent(this.transform, false);
            // Toggling the object off and on makes its components run OnDisable and OnEnable again
            // after reparenting.
            model.gameObject.SetActive(false);
            model.gameObject.SetActive(true);

            // Spaces out every registered clone, including the new one.
            UpdateModelPositions();

            return model;
        }

        /// <summary>
        /// Does nothing if the ID is unknown or the caller never registered. The clone is destroyed
        /// only when its last caller is removed. The remaining clones are not moved.
        /// </summary>
        public void ClearTarget(Element.Target target, Object caller)
        {
            string id = target.GetID();

            if (!this.callers.ContainsKey(id) || !this.callers[id].Contains(caller))
                return;

            this.callers[id].Remove(caller);

            if (this.callers[id].Count > 0)
                return;

            this.callers.Remove(id);
            // DestroyImmediate removes the clone at once rather than at the end of the frame.
            GameObject.DestroyImmediate(models[id].gameObject);
            this.models.Remove(id);
        }

        private void UpdateModelPositions()
        {
            int i = 0;
            foreach (Model m in this.models.Values)
            {
                // Places each clone 100 units apart along this object's local x axis, 100 units
                // up, in dictionary order; e.g. i = 2 gives (200, 100, 0).
                m.transform.localPosition = Vector3.up * 100 + Vector3.right * 100 * i;
                i++;
            }
        }

        /// <summary>
        /// Selects how Render orients the model: unchanged, spun about its tilted axis, or matched
        /// to the view rotation of an attached element.
        /// </summary>
        public enum MotionType
        {
            None,
            AxisRotation,
            ViewRotation
        }
    }
}
