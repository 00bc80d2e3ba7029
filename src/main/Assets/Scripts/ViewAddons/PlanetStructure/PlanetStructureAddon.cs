/*
 * Shows an interior layer model for one body in place of its rendered planet. SetTarget resolves
 * the target's element and the body's layer data, then hands both to modelStructure. While a body
 * is set, each finished view update syncs the structure model with the planet model and switches
 * off the planet's sphere mesh, atmosphere, clouds and star effects. ClearTarget turns these back
 * on and hides the structure model; Register subscribes the per-update handler, and Unregister
 * removes it and clears the target.
 */
using DG.Tweening;
using UnityEngine;

using static DrariFen.PlanetStructure;

namespace DrariFen.ViewAddons.PlanetStructure
{
    public class PlanetStructureAddon : ViewAddon
    {
        public Element.Target target { get {
                return _target;
        } }
        private Element.Target _target = new Element.Target();
        public PlanetStructureModel modelStructure;
        Body body;
        BodyLayers layers;

        public override void Init(View _view)
        {
            // Repeat calls do nothing, and the structure model starts hidden.
            if (initDone)
                return;
            base.Init(_view);

            modelStructure.gameObject.SetActive(false);
        }

        public void SetTarget(Element.Target __target) {
            // The same target, counting created group children, keeps the current state.
            if (_target.EqualsCountingWithCreatedGroupChild(__target))
            {
                return;
            }
            // The previous body's graphics are restored before switching.
            ClearTarget();

            // The target is stored even when it cannot be shown; body then stays null, so the next
            // OnUpdateViewFinish calls ClearTarget and drops it.
            _target.CopyFrom(__target);
            
            if (__target == null || __target.IsEmpty())
                return;

            var element = __target.GetElementOrCreatedGroupKeyElement();
            if (element == null || element.body == null || element.body.modelPlanet == null)
                return;

            var body = element.body;
            var bodyLayers = DrariFen.PlanetStructure.GetBodyLayers(body.id);
            if (bodyLayers == null)
            {
                return;
            }

            this.body = body;
            this.layers = bodyLayers;
            modelStructure.SetFromBody(body, layers);
        }

        public Body GetCurrentBody() {
            return body;
        }

        public void ClearTarget()
        {
            if (body != null)
            {
                // restore graphical (ModelPlanet) meshes and effects
                if (body.modelPlanet != null)
                {
                    body.modelPlanet.EnableSphereMesh(true);
                    body.modelPlanet.enableAtmosphere = true;
                    body.modelPlanet.enableCloudsphere = true;
                }
                if (body.type == Body.BodyType.Star && body.modelPlanet is ModelStar)
                {
                    var starModel = body.modelPlanet as ModelStar;
                    starModel.enableProminence = true;
                    starModel.enableCorona = true;
                }
                if (body.modelPlanet != null)
                {
                    body.modelPlanet.UpdateEffects(false);
                }
            }

            _target.ClearElement();
            body = null;
            modelStructure.gameObject.SetActive(false);
        }

        protected override void Register()
        {
            base.Register();
            // Removing the handler first keeps a repeated Register from subscribing it twice.
            view.onUpdateView_Finish -= OnUpdateViewFinish;
            view.onUpdateView_Finish += OnUpdateViewFinish;
        }

        protected override void Unregister()
        {
            base.Unregister();
            view.onUpdateView_Finish -= OnUpdateViewFinish;

            ClearTarget();
        }

        private void OnUpdateViewFinish()
        {
            if (body == null)
            {
                ClearTarget();
                return;
            }

            // Runs after every view update, so the planet stays hidden for as long as a body is
            // set.
            modelStructure.UpdateFromPlanetModel(body.modelPlanet, body.viewGroup);

            // hide all graphical (ModelPlanet) meshes and disable all effects of the current target
            if (body.modelPlanet != null)
            {
                body.modelPlanet.EnableSphereMesh(false);
                body.modelPlanet.enableAtmosphere = false;
                body.modelPlanet.enableCloudsphere = false;
            }
            if (body.type == Body.BodyType.Star && body.model is ModelStar)
            {
                var starModel = body.modelPlanet as ModelStar;
                starModel.enableProminence = false;
                starModel.enableCorona = false;
            }
            if (body.modelPlanet != null)
            {
                body.modelPlanet.UpdateEffects(false);
            }
        }
    }
}
