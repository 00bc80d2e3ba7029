/*
 * Builds a tree of Unity scene objects and places it in a camera-relative view on each pass. Each
 * element links to one parent, which is either another element or a key inside an element group,
 * and keeps a list of children. AttachToView starts at the view's target and walks outward through
 * parents and children, passing the neighbour's view position and rotation along. At each element
 * it applies a distance limit and an on-screen test, and it collects the accepted elements and
 * light sources into the caller's lists. FinalizeView then writes the layer, scene position, scale
 * and rotation. The nested Target type is a small tagged reference to an element or a group key,
 * used for equality, hierarchy edits, relative-position searches and string serialization.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DrariFen.Stars;

namespace DrariFen
{
    /// <summary>
    /// Fields fall into three groups: serialized local transform data (position, radius, rotation
    /// relative to the parent), per-pass view state rewritten by every attach, and scene transform
    /// values written by FinalizeView.
    /// </summary>
    public class Element : MonoBehaviour
    {
        /// <summary>
        /// SerializeString writes this value, and DeserializeString_Element finds an element by
        /// scanning view.elementsAll.elements and taking the first element whose id matches.
        /// </summary>
        public string id; // id should be unique across elements in all databases  
        [SerializeField]
        protected Target _parentTarget = null; // normal parent to keep transform hierarchy
        [NonSerialized]
        public ElementGroup keyElementGroup = null; // is this element a key element which can later become a group?
        [NonSerialized]
        public List<SolarBundleExternal> externalBundles = null; // is this element with external bundles?

        // is this sphere element including parent's rotation? for comet normally. rings will not include parent rotation
        public bool includeParentRotation = false; // rings not include parent's rotation

        /// <summary>
        /// When false the element is not attached, and because its children then receive false for
        /// __attachAllowed, none of its descendants attach either; its parent is still attached
        /// normally.
        /// </summary>
        public bool enableElement = true;


        // attached to views
        [NonSerialized]
        public List<Element> childs = new List<Element>(); // childs elements      
        /// <summary>
        /// Key of this element inside keyElementGroup; it stays -1 while the element is not a key
        /// element.
        /// </summary>
        [NonSerialized]
        public int keyElementKey = -1;
        /// <summary>
        /// Rebuilt on every enabled attach: its normal is the view rotation applied to local up,
        /// and it passes through the scene point -viewPosition.vector.
        /// </summary>
        [NonSerialized]
        public Plane viewPlane; // if shape is a plane, this is the plane view space
        /// <summary>
        /// Space of viewPosition at the moment viewPlane was built, so UpdateViewNearFar can
        /// convert position and radius into the same space before the plane test.
        /// </summary>
        [NonSerialized]
        public int viewPlaneSpace;
        /// <summary>
        /// Rewritten at the end of each attach pass: it holds the attaching view when the element
        /// was accepted and null otherwise, and FinalizeActiveStatusIncludingChilds activates or
        /// deactivates the GameObject from it.
        /// </summary>
        [NonSerialized]
        public View view;
        /// <summary>
        /// Must be assigned before FinalizeView, because the layer and transform steps read its
        /// layer and space; DetachFromView removes the element from its list and clears it.
        /// </summary>
        [NonSerialized]
        public ViewGroup viewGroup;


        // view drawing system
        [SerializeField]
        protected MSpace _position = new MSpace(); // distance from parent's position  
        [SerializeField]
        protected MDist _radius = new MDist(); // size of element (diameter of a sphere) normally based on KM in float.  radius.space < 0 -->  largest size unit  .  radius.space > 0 --> smallest unit
        [SerializeField]
        protected Quaternion _rotation = Quaternion.identity; // sphere rotation    



        // attached to camera view space , values will be updated during view attachment
        protected MSpace _viewPosition = new MSpace(); // distance from view center
        /// <summary>
        /// Rotation of the element in view space, rebuilt by each attach and copied into
        /// viewTransform.localRotation by FinalizeView_Transform.
        /// </summary>
        protected Quaternion _viewRotation = Quaternion.identity; // element rotation
        /// <summary>
        /// Culling distance filled by UpdateViewDistanceMax; the element attaches only when this
        /// size is approximately zero, which means no limit, or when the view position is below it.
        /// </summary>
        protected MDist _viewDistanceMax = new MDist();



        // begin of view
        [NonSerialized]
        public MDist viewNear = new MDist(); // view distance of near edge
        /// <summary>
        /// viewNear and viewFar are z distances computed by UpdateViewNearFar after the element
        /// passes the distance check; for zero-size elements both equal the view position's z.
        /// </summary>
        [NonSerialized]
        public MDist viewFar = new MDist(); // view distance of far edge , can be calculated as (viewPosition + radius)
        public float originalTransformRadius = 1.0f; // Do not get confused with real sphere radius, this radius is only for calculating transform scale, for sphere models with visible surface of this radius.
        /// <summary>
        /// Set by FinalizeView_Transform to the radius, converted to the view group's space,
        /// divided by originalTransformRadius.
        /// </summary>
        [NonSerialized]
        public float _transformScale = 1.0f; // is at scene space, transform.scale = this
        [NonSerialized]
        public Vector3 _transformPosition = Vector3.zero; // is at scene space, transform.position = this
        /// <summary>
        /// Holds Time.frameCount of the last pass in which the element was enabled and reached the
        /// attach logic; a later failed distance or screen test does not reset it.
        /// </summary>
        [NonSerialized]
        public int frame_AttachToView = -1;
        // end of view



        public Target parentTarget { get { if (_parentTarget == null) { _parentTarget = new Target(); } return _parentTarget; } }

        // element transform relative to parent 
        public MSpace position { get { return _position; } }
        public MDist radius { get { return _radius; } }
        public Quaternion rotation { get { return _rotation; } }
        /// <summary>
        /// The only direct setter of the local rotation; view rotation and plane are not recomputed
        /// until the next attach pass.
        /// </summary>
        public void SetRotation(Quaternion __rotation)
        {
            _rotation = __rotation;
        }

        // element transform at view space
        public MSpace viewPosition { get { return _viewPosition; } }
        public Quaternion viewRotation { get { return _viewRotation; } }

        /// <summary>
        /// Size used for culling and near/far evaluation, whereas FinalizeView_Transform scales by
        /// radius; subclasses can return a different visible size.
        /// </summary>
        public virtual MDist visibleRadius { get { return _radius; } }
        /// <summary>
        /// Read by the distance gate in both attach methods; subclasses can return a limit other
        /// than the one stored in _viewDistanceMax.
        /// </summary>
        public virtual MDist viewDistanceMax { get { return _viewDistanceMax; } }


        /// <summary>
        /// Selects the sphere branch or the plane branch of UpdateViewNearFar; the plane's normal
        /// comes from viewRotation applied to local up.
        /// </summary>
        public virtual Shape shape { get { return Shape.Sphere; } } // if plane, rotation is used to determine the plane's normal direction in view space
        public virtual void UpdateViewDistanceMax() // normally this shall be called once for each UpdatePositionAndRotation call , to update viewDistanceMax.  for example, dso radius changes after each update
        {
            CalculateViewDistanceMax(_radius, ref _viewDistanceMax);
        }
        /// <summary>
        /// Splits the MDist into its size and space and forwards them to the float overload.
        /// </summary>
        public static void CalculateViewDistanceMax(MDist radius, ref MDist viewDistanceMax)
        {
            CalculateViewDistanceMax(radius.size, radius.space, ref viewDistanceMax);
        }
        /// <summary>
        /// The result size comes from View.Camera.SphereDistance called with the radius and two
        /// fixed constants. It is tagged with the radius's own space, and NormalizeSpace then
        /// rebalances the size and space pair.
        /// </summary>
        public static void CalculateViewDistanceMax(float radius, int radiusSpace, ref MDist viewDistanceMax)
        {
            viewDistanceMax.size = View.Camera.SphereDistance(radius, 0.003f, 60f);
            viewDistanceMax.space = radiusSpace;
            viewDistanceMax.NormalizeSpace();
        }


        [SerializeField]
        protected bool _useLight = false;
        /// <summary>
        /// Subclasses may derive this from state other than the serialized flag.
        /// </summary>
        public virtual bool useLight { get { return _useLight; } }
        [SerializeField]
        protected LightShadows _lightShadows = LightShadows.None;
        public LightShadows lightShadows { get { return _lightShadows; } }

        [SerializeField]
        protected int _zIndex = 0;
        public int zIndex { get { return _zIndex; } }

        /// <summary>
        /// FinalizeView_Transform writes position, scale and rotation into this transform;
        /// overrides can redirect those writes to another transform.
        /// </summary>
        public virtual Transform viewTransform { get { return transform; } }

        /// <summary>
        /// Backing field for selfTarget, which is created lazily as an Element target pointing at
        /// this component.
        /// </summary>
        private Target _selfTarget = null;
        /// <summary>
        /// Passed as __from to neighbours during the attach walk and the relative search;
        /// neighbours compare it by content, so a parent's selfTarget equals a child's parentTarget
        /// when the parent is an element.
        /// </summary>
        public Target selfTarget { get { if (_selfTarget == null) { _selfTarget = new Target(this); } return _selfTarget; } }

        public Element element { get { return this; } }
        /// <summary>
        /// The base class reports no group, body, DSO or proxy; subclasses override these to expose
        /// their specialised form without casts.
        /// </summary>
        public virtual ElementGroup elementGroup { get { return null; } }
        public virtual Body body { get { return null; } }
        public virtual DeepSpace.DSO dso { get { return null; } }
        public virtual ProxyElement proxy { get { return null; } }



        /// <summary>
        /// Light sources are added to the light list on passing the distance gate, and
        /// UpdateViewNearFar always returns true for them.
        /// </summary>
        public virtual bool isLightSource { get { return false; } }
        /// <summary>
        /// The base class returns 0 for any light position; overrides return a value between 0 and
        /// 1.
        /// </summary>
        public virtual float CalculateLightOcclusionIntensity(MSpace lightViewPositon) { return 0f; } // a light can be occluded by element. 0 (completely occluded by element) ~ 1 (not occluded)




        public float transformScale { get { return _transformScale; } }
        public Vector3 transformPosition { get { return _transformPosition; } }
   



        #region Hierarchies

        /// <summary>
        /// Follows parent links recursively: an element parent recurses into that element, a group
        /// parent delegates to the group's GetRootElement, and a None parent ends the walk at this.
        /// Example: sphere, then planet, then star with no parent returns star.
        /// </summary>
        public Element GetRootElement()
        {
            switch (parentTarget.GetTypeValue())
            {
                case Target.Type.Element: return parentTarget.GetElement().GetRootElement();
                case Target.Type.Group: return parentTarget.GetElementGroup().GetRootElement();
            }

            return this;
        }


        #endregion



        // attached to views
        // get element's childs, called before attach to view
        public virtual void GetDeepChilds(ref List<Element> list)
        {
            // Pre-order depth-first walk that skips null children and appends to the caller's list
            // without clearing it. Example: A with children B (child D) and C yields [B, D, C].
            foreach (Element child in childs)
            {
                bool temp = false;
                if (child != null) temp = true;
                if (temp)
                {
                    list.Add(child);
                    child.GetDeepChilds(ref list);
                }
            }
        }
        /// <summary>
        /// Convenience overload that collects the same pre-order list into a fresh list.
        /// </summary>
        public virtual List<Element> GetDeepChilds()
        {
            List<Element> deepChilds = new List<Element>();
            GetDeepChilds(ref deepChilds);

            return deepChilds;
        }



        // attach to view as a trunk element
        public virtual void UpdatePositionRotationAndRadius(View __view)
        {
            // Uses the view's engine date so every element in one pass is evaluated at the same
            // jd.
            UpdatePositionRotationAndRadius(__view.engine.date.jd);
        }
        /// <summary>
        /// The base class computes no motion itself; assigned handlers set position, rotation and
        /// radius for the given jd, and UpdateViewDistanceMax runs only after a handler was
        /// invoked.
        /// </summary>
        public Action<Element, double> onUpdatePositionRotationAndRadius;
        public virtual void UpdatePositionRotationAndRadius(double jd)
        {
            if (double.IsNaN(jd)) return; // if date is out of range

            // Without a handler nothing is recomputed, and _viewDistanceMax keeps whatever value
            // it held before.
            if (onUpdatePositionRotationAndRadius != null)
            {
                onUpdatePositionRotationAndRadius(this, jd);

                UpdateViewDistanceMax();
            }
        }
        /// <summary>
        /// The base class only forwards to each child; overrides can prepare state before the
        /// attach walk begins.
        /// </summary>
        public virtual void BeforeAttachToViewIncludingChilds(View view)
        {
            for (int i = 0; i < childs.Count; i++) childs[i].BeforeAttachToViewIncludingChilds(view);
        }

        /// <summary>
        /// Starts a walk with this element as the root: no __from, identity rotations, no
        /// from-position and attachment allowed.
        /// </summary>
        public void AttachToView(ref List<Element> elements, ref List<Element> lightSources, View view)
        {
            AttachToView(ref elements, ref lightSources, view, null, null, Quaternion.identity, null, Quaternion.identity, true);
        }
        // default initial __from = null
        // case 1 . attach to view's target element directly
        /*
             view-->target
              |-->element
              |-->element
                    |-->element
        */
        // case 2 . attach to view's target's parent
        /*
                      element
 view-->target--->      parent--->   element
                        |-->target-->element
                        |               |-->element
                        |-->element
        */
        // __addRotation pass to child 
        public virtual void AttachToView(ref List<Element> __elements, ref List<Element> __lightSources, View __view, Target __from, MSpace __fromViewPosition, Quaternion __fromViewRotation, MSpace __fromPosition, Quaternion __addRotation, bool __attachAllowed, Action<View> __callOnViewPositionAndRotationReady = null)
        {
            // child attach (trunck as start point, no going to parent)
            bool attach = false;
            // attach decides whether this element itself is listed, while attachForChild decides
            // whether its children may attach. An element that passes the distance gate but fails
            // the near/far or screen test is dropped, yet its children can still attach.
            bool attachForChild = false;

            bool __enableElement = enableElement;
            if (__attachAllowed == false) __enableElement = false; // block attachment of decnedant of disabled  element


            if (__enableElement)
            {
                // Stamped before any culling, so it marks enabled visits rather than successful
                // attachments.
                frame_AttachToView = Time.frameCount;

                UpdatePositionRotationAndRadius(__view); // update system like binary star-->bodygroup-->body, here we need to update orbit calculations. this is also for the efficiency, after distance check , the object will hide

                // attach case
                if (__from == null) // attach to center of the view, view.target only centers but positions are not centered.  e.g. trunk->rotation->parent->sphere
                {
                    __addRotation = Quaternion.Inverse(__view.target.rotation); // The view rotation is relative to groups or trunks normally.  Views, Enities , ElementGroup keyelements and Trunks will only use addRotation to transform objects' local translation and position vectors. 
                    // Root case: the view position starts at zero, and the view target's position,
                    // rotated into the view frame by the inverse target rotation, is added to it.
                    _viewPosition.Clear();
                    _viewPosition.AddVectorRotated(__view.target.position, __addRotation);

                    // When the view follows the target's own rotation, the element's view rotation
                    // is just the add-rotation and its own rotation is removed from what passes on
                    // to neighbours; otherwise its own rotation is applied to its view rotation.
                    if (__view.target.includeFocusRotation)
                    {
                        _viewRotation = __addRotation;
                        __addRotation *= Quaternion.Inverse(_rotation); // normally use Inverse of self rotation if this element include self rotation
                    }
                    else
                    {
                        _viewRotation = __addRotation * rotation;
                    }
                }
                else
                {
                    // Non-root case: the neighbour we arrived from supplies the starting view
                    // position.
                    _viewPosition.CopyFrom(__fromViewPosition);
                    // Children call this with the parent's selfTarget, which equals this element's
                    // parentTarget by content, so this branch is the downward step; on the upward
                    // step __from is the child's selfTarget.
                    if (__from == parentTarget) // center to child
                    {
                        if (includeParentRotation) // e.g. trunk->rotation->parent->sphere
                        {
                            // View positions have the opposite sign of scene positions, since the
                            // transform is placed at -viewPosition, so moving down to a child
                            // subtracts its local offset. Example: parent view position (0,0,-10)
                            // and child offset (0,0,2) with identity rotation give (0,0,-12),
                            // which is scene (0,0,12).
                            _viewPosition.SubVectorRotated(position, __fromViewRotation); // let view become new center 
                            _viewRotation = __fromViewRotation * _rotation; // e.g. trunk->rotation(visible)->parent(visible)->sphere[0 rotation]
                        }
                        else // it seems rings use this case
                        {
                            // Uses the accumulated add-rotation instead of the parent's full view
                            // rotation, so the parent's own rotation is left out of this element's
                            // placement and orientation.
                            _viewPosition.SubVectorRotated(position, __addRotation); // rotation should be added by its childs
                            _viewRotation = __addRotation * _rotation;
                        }
                    }
                    else // parent to child
                    {
                        // Upward step: __fromPosition is the child's local position, so adding it
                        // (rotated) cancels the child's offset and gives this parent's view
                        // position.
                        _viewPosition.AddVectorRotated(__fromPosition, __addRotation);

                        var tempTargetType = __from.GetTypeValue();
                        // If the child we came from takes its parent's rotation, or the caller is
                        // a group, this element's rotation is moved out of the add-rotation so it
                        // is not applied twice to the rest of the walk.
                        if (tempTargetType == Target.Type.Element && __from.GetElement().includeParentRotation || tempTargetType == Target.Type.Group) // e.g. planet(rotation to north)->plain model bundle(includeParentRotation = false)->cloud(includeparentrotation = true)
                        {
                            _viewRotation = __addRotation;
                            __addRotation *= Quaternion.Inverse(_rotation); // Quaternion * Quaternion =  new cirection changing using first oriention as zero 
                        }
                        else // rings or sphere with includeparentrotation = false. sphere[rotation to north] children -> trunk[rotation(may be visible)] -> parent[rotation to north] -> sphere[rotation = axial rotation]
                        {
                            _viewRotation = __addRotation * _rotation;
                        }
                    }
                }

                // The plane is rebuilt before culling because UpdateViewNearFar's plane branch
                // reads viewPlane and viewPlaneSpace.
                viewPlaneSpace = viewPosition.space;
                viewPlane.SetNormalAndPosition(viewRotation * Vector3.up, -viewPosition.vector);
                // Hook that runs once position, rotation and plane are known but before any
                // culling, so it also fires for elements that end up rejected.
                if (__callOnViewPositionAndRotationReady != null) __callOnViewPositionAndRotationReady(__view);

                // The comparison uses the MSpace versus MDist operator; a zero limit bypasses
                // distance culling entirely.
                if (Mathf.Approximately(viewDistanceMax.size, 0) || _viewPosition < viewDistanceMax) { attach = true; attachForChild = true; }
                if (attach)
                {
                    // Light sources are listed before the near/far check; since that check always
                    // returns true for light sources, every light added here also reaches
                    // __elements.
                    if (isLightSource) __lightSources.Add(this);
                }

                if (attach)
                {
                    // A false result removes only this element from the list; attachForChild keeps
                    // its value.
                    if (!UpdateViewNearFar(__view)) attach = false;
                }

                if (attach)
                {
                    __elements.Add(this);
                }
            }



            // view's element pointer may be set here then attachment invalid in following code, 
            view = (attach ? __view : null);



            // attach external bundles
            if (externalBundles != null)
                foreach (SolarBundleExternal externalBundle in externalBundles)
                {
                    // Bundles receive attachForChild, which is false for disabled, blocked or
                    // out-of-range elements.
                    externalBundle.AttachToView(this, attachForChild);
                }


            // attach parent
            // attach what iam parenting and not from the hierarchy that reached me
            if (__from == null || __from != parentTarget)
            {
                // Climbs to the parent unless we arrived from it, and always passes true for
                // __attachAllowed, so a disabled or culled child never blocks its parent.
                switch (parentTarget.GetTypeValue())
                {
                    case Target.Type.Element: parentTarget.GetElement().AttachToView(ref __elements, ref __lightSources, __view, selfTarget, _viewPosition, _viewRotation, _position, __addRotation, true); break;
                    // Group parents also need the key under which this element hangs, taken from
                    // parentTarget.
                    case Target.Type.Group: parentTarget.GetElementGroup().AttachToView(ref __elements, ref __lightSources, __view, selfTarget, _viewPosition, _viewRotation, _position, __addRotation, parentTarget.GetElementGroupKey(), true); break;
                }
            }
            // attach childs
            if (childs != null)
                for (int c = 0; c < childs.Count; c++)
                {
                    // Skips null entries and the child we arrived from, so the walk never returns
                    // along the edge it came in on; children inherit this element's
                    // attachForChild.
                    if (childs[c] != null && childs[c].selfTarget != __from)
                    {
                        childs[c].AttachToView(ref __elements, ref __lightSources, __view, selfTarget, _viewPosition, _viewRotation, _position, __addRotation, attachForChild);

                    }
                }
        }
        /// <summary>
        /// Variant of the attach walk that never climbs to the parent: the element's local position
        /// and rotation serve directly as its view values, and children start with an identity
        /// add-rotation.
        /// </summary>
        public virtual void AttachAsViewChild(ref List<Element> __elements, ref List<Element> __lightSources, View __view)
        {
            // child attach (trunck as start point, no going to parent)
            bool attach = false;
            bool attachForChild = false;
            if (enableElement)
            {
                UpdatePositionRotationAndRadius(__view); // update system like binary star-->bodygroup-->body, here we need to update orbit calculations. this is also for the efficiency, after distance check , the object will hide

                _viewPosition.CopyFrom(_position);
                _viewRotation = _rotation;

                // Same distance gate as AttachToView, with a zero limit meaning no distance
                // culling.
                if (Mathf.Approximately(viewDistanceMax.size, 0) || _viewPosition < viewDistanceMax) { attach = true; attachForChild = true; }
                if (attach)
                {
                    if (isLightSource) __lightSources.Add(this);
                }
                // Plane and near/far are computed whether or not the distance gate passed; attach
                // stays false either way when the gate failed.
                viewPlaneSpace = viewPosition.space;
                viewPlane.SetNormalAndPosition(viewRotation * Vector3.up, -viewPosition.vector);
                if (!UpdateViewNearFar(__view))
                    attach = false;
                if (attach)
                {
                    __elements.Add(this);
                }
            }

            // view's element pointer may be set here then attachment invalid in following code, 
            View cView = attach ? __view : null;

            // Cleared when not attached, so a stale view from an earlier pass does not keep the
            // object active.
            view = cView;

            // attach external bundles
            if (externalBundles != null)
            {
                foreach (SolarBundleExternal externalBundle in externalBundles)
                {
                    externalBundle.AttachToView(this, attachForChild);
                }
            }


            // attach childs
            if (childs != null)
                for (int c = 0; c < childs.Count; c++)
                {
                    // Each child gets the standard downward attach with this element's selfTarget
                    // as __from.
                    childs[c].AttachToView(ref __elements, ref __lightSources, __view, selfTarget, _viewPosition, _viewRotation, _position, Quaternion.identity, attachForChild);
                } // like trails also need to attach
        }
        /// <summary>
        /// Removes this element from both the view group's list and the view's list and clears both
        /// references; children are left untouched.
        /// </summary>
        public virtual void DetachFromView()
        {
            if (viewGroup != null)
            {
                viewGroup.elements.Remove(this);
                viewGroup = null;
            }

            if (view != null)
            {
                // The Contains check makes a repeated detach a no-op.
                if (view.elements.Contains(this)) view.elements.Remove(this);
                view = null;
            }
        }
        /// <summary>
        /// Clears the view references and deactivates every GameObject in the subtree, but keeps
        /// the child lists, so the tree can be attached again later.
        /// </summary>
        public virtual void RemoveFromViewHierarchy() // called when childs becomes empty and remove from hierarchy
        {
            view = null;
            viewGroup = null;
            gameObject.SetActive(false);
            foreach (Element child in childs)
                child.RemoveFromViewHierarchy();
        }
        /// <summary>
        /// Destroys children before the element itself; Unity's Destroy takes effect at the end of
        /// the frame, so the objects still exist for the rest of this one.
        /// </summary>
        public virtual void DestroyHierarchy()
        {
            foreach (Element child in childs)
                child.DestroyHierarchy();
            Destroy(gameObject);
        }

#region Compute
        // evaluate view near far, therenormally has 2 possible results, near == position(center) == far, or case 2 near far will decribe a sphere which contains xz plane (our camera using only one axis of projection )
        protected virtual bool UpdateViewNearFar(View view) // most case will be case 2 but exceptions like planes, if plane is far away it will only generate near and far as 2 extremes
        {
            // visibleRadius drives near/far and culling here, while the sphere screen test also
            // requires the stored radius to be positive.
            MDist radius = visibleRadius; // how big a model can be on screen?
            Shape shape = this.shape;
            bool isLightSource = this.isLightSource;

            // case 1 simple elements without size, .  for using GPU drawing, usually decided by his shader
            if (Mathf.Approximately(radius.size, 0))
            {
                // Zero-size case: near and far both take the z of the view position, and only the
                // point at scene position -viewPosition is tested on screen, unless the element is
                // a light source.
                viewFar.CopyFromZOnly(viewPosition);    // approximate but may have errors in space difference 
                viewNear.CopyFromZOnly(viewPosition);   // approximate but may have errors in space difference 

                return isLightSource || view.camera.CheckOnScreen(-viewPosition.vector);
            }

            // Only Sphere and Plane have branches; any other shape value falls through to the
            // light-source result.
            switch (shape)
            {
                // case 2 usually for sphere models
                case Shape.Sphere:
                    // Far is the centre's z plus the radius, then normalized so its size and space
                    // are rebalanced.
                    viewFar.CopyFromZOnly(viewPosition); // approximate but may have errors in space difference 
                    viewFar.AddDist(radius);             // approximate but may have errors in space difference 
                    viewFar.NormalizeSpace();

                    if (viewPosition < radius) // use view position directly if radius is so big that element's body contains the view,  this is a spcical situation , usually for helping the planets rotate normal direction to 0,0,0
                    {
                        // When the view lies inside the sphere, near reuses far's size with a
                        // smaller space value instead of z minus radius.
                        viewNear.CopyFrom(viewFar);
                        viewNear.space -= 4;
                    }
                    else
                    {
                        viewNear.CopyFromZOnly(viewPosition); // approximate but may have errors in space difference 
                        // Otherwise near is the centre's z minus the radius, converted to far's
                        // space so both distances share one space.
                        viewNear.SubDist(radius);             // approximate but may have errors in space difference 

                        viewNear.ConvertSpace(viewFar.space);
                    }

                    // Light sources always pass; other spheres need a positive radius and a screen
                    // test against visibleRadius.
                    return isLightSource || (this.radius.size > 0 && CheckOnScreen(view, viewPosition, visibleRadius));

                // case 3 usually for planes , solar system planes or dso wall like milkyway's view planes, any planes should also has a face culling handly by the shader
                case Shape.Plane:
                    float nearFrontDist, nearBackDist;
                    Vector3 nearCentersFrontPoint, nearCentersBackPoint;

                    // Position and radius are both converted into viewPlaneSpace before being
                    // tested against the plane; the out values give the nearest front and back
                    // points.
                    bool onScreen = view.camera.FindNearFar(viewPlane, -viewPosition.GetVector(viewPlaneSpace), visibleRadius.GetSize(viewPlaneSpace), out nearCentersFrontPoint, out nearCentersBackPoint, out nearFrontDist, out nearBackDist);
                    // After this OR, the branch returns true for light sources or for planes the
                    // camera reports as on screen.
                    isLightSource |= onScreen;

                    viewNear.space = viewPlaneSpace;
                    // Near takes the z of the plane's front point directly, in the plane's space.
                    viewNear.size = nearCentersFrontPoint.z;

                    // Far is computed exactly as in the sphere branch.
                    viewFar.CopyFromZOnly(viewPosition);
                    viewFar.AddDist(radius);             // approximate but may have errors in space difference 
                    viewFar.NormalizeSpace();

                    return isLightSource;
            }

            return isLightSource;
        }

        /// <summary>
        /// Converts the radius into the space of the position before testing the scene point
        /// -viewPosition.vector against the camera.
        /// </summary>
        public static bool CheckOnScreen(View view, MSpace viewPosition, MDist radius)
        {
            return view.camera.CheckOnScreen(-viewPosition.vector, radius.GetSize(viewPosition.space));
        }
#endregion

        /// <summary>
        /// Order matters only in that all three steps read state from the finished attach; both
        /// layer and transform steps require viewGroup to be set.
        /// </summary>
        public virtual void FinalizeView()
        {
            FinalizeView_Layer();
            FinalizeView_Transform();
            FinalizeView_ExternalBundles();
        }
        /// <summary>
        /// The base class does nothing.
        /// </summary>
        public virtual void FinalizeStats() // only called during stats mode when shown
        {
        }
        /// <summary>
        /// Includes inactive children (the true argument), so objects activated later already sit
        /// on the right layer.
        /// </summary>
        protected virtual void FinalizeView_Layer()
        {
            gameObject.layer = viewGroup.layer;
            Transform[] childTransforms = GetComponentsInChildren<Transform>(true);
            foreach (Transform childTransform in childTransforms)
                childTransform.gameObject.layer = viewGroup.layer;
        }
        protected virtual void FinalizeView_Transform()
        {
            // Example: a radius of 2 in the view group's space with originalTransformRadius 0.5
            // gives scale 4.
            _transformScale = radius.GetSize(viewGroup.space) * (1.0f / originalTransformRadius);
            // Negated because view positions are stored with the opposite sign of scene positions.
            _transformPosition = -viewPosition.GetVector(viewGroup.space);


            viewTransform.position = _transformPosition;
            viewTransform.localScale = Vector3.one * _transformScale;
            viewTransform.localRotation = viewRotation;
        }
        protected virtual void FinalizeView_ExternalBundles()
        {
            if (externalBundles != null)
            {
                foreach (SolarBundleExternal externalBundle in externalBundles)
                {
                    externalBundle.FinalizeView();
                }
            }
        }
        // shortly called after attachment
        public virtual void FinalizeActiveStatusIncludingChilds()
        {
            // Only changes activeSelf when it differs from the attach result, so already-correct
            // objects are not toggled.
            if (view == null && gameObject.activeSelf) gameObject.SetActive(false);
            else if (view != null && !gameObject.activeSelf) gameObject.SetActive(true);

            foreach (Element child in childs) child.FinalizeActiveStatusIncludingChilds();
        }

        /// <summary>
        /// The base class only recurses; subclasses that own lights override this.
        /// </summary>
        public virtual void FinalizeLightsIncludingChilds()
        {
            foreach (Element child in childs) child.FinalizeLightsIncludingChilds();
        }



        /// <summary>
        /// Searches the hierarchy around this element for __target, checking itself first, then
        /// children other than the caller, then the parent unless it is the caller. As the
        /// recursion unwinds, each step converts the result into the caller's frame, using the same
        /// sign convention as view positions. Returns false if the target is not reachable.
        /// </summary>
        public virtual bool FindRelativePositionAndRotationOfElement(Target __target, ref MSpace __position, ref Quaternion __rotation, Target __from = null, double __jd = double.NaN)
        {
            // find where am i in the element's hierarchy.   
            Target currentAt = null;
            // Also matches a group-key target whose created key child is this element.
            if (__target.EqualsCountingWithCreatedGroupChild(selfTarget))
            {
                currentAt = selfTarget;
                __position.Clear();
                // The search starts with zero offset and this element's own rotation.
                __rotation = _rotation;
            }
            // if i'm not , find in my childs
            if (currentAt == null)
            {
                foreach (Element child in childs)
                {
                    // Skips the child we arrived from, so the search never goes back along its own
                    // path.
                    if (__from == null || __from != child.selfTarget)
                        if (child.FindRelativePositionAndRotationOfElement(__target, ref __position, ref __rotation, selfTarget, __jd))
                        {
                            currentAt = child.selfTarget;
                            break;
                        }
                }
            }

            // if not yet , find in my parent
            if (currentAt == null)
                if (__from == null || __from != parentTarget)
                {
                    // Group parents receive their key so they search from the right key.
                    switch (parentTarget.GetTypeValue())
                    {
                        case Target.Type.Element:
                            if (parentTarget.GetElement().FindRelativePositionAndRotationOfElement(__target, ref __position, ref __rotation, selfTarget, __jd))
                                currentAt = parentTarget;

                            break;
                        case Target.Type.Group:
                            if (parentTarget.GetElementGroup().FindRelativePositionAndRotationOfElement(__target, ref __position, ref __rotation, parentTarget.GetElementGroupKey(), selfTarget, __jd))
                                currentAt = parentTarget;

                            break;
                    }

                }


            // did not found
            if (currentAt == null) return false;

            // translate and rotate back to current orientation from found target orientation (elementgroup's child may have different orientations)
            if (currentAt == parentTarget)
            {
                // Found through the parent: adding this element's local offset moves the result
                // from the parent's origin to this element, matching how AttachToView moves
                // upward.
                __position.AddVector(_position);
            }
            else if (currentAt != selfTarget)
            {
                // Found through a child: that child returned its result in its own frame; if it
                // takes its parent's rotation, position and rotation are rotated by this element's
                // rotation.
                var currentAtTargetType = currentAt.GetTypeValue();
                if (currentAtTargetType == Target.Type.Element && currentAt.GetElement().includeParentRotation || currentAtTargetType == Target.Type.Group) // e.g. planet(rotation to north)->plain model bundle(includeParentRotation = false)->cloud(includeparentrotation = true)
                {
                    __position.vector = _rotation * __position.vector;
                    __rotation = _rotation * __rotation;
                }
            }

            // Finally the result is expressed for the caller: a parent caller gets the local
            // offset subtracted, and a child caller that takes parent rotation gets this element's
            // rotation removed.
            if (__from != null)
            {
                if (__from == parentTarget)
                {
                    __position.SubVector(_position);
                }
                else
                {


                    var __fromTargetType = __from.GetTypeValue();
                    if (__fromTargetType == Target.Type.Element && __from.GetElement().includeParentRotation || __fromTargetType == Target.Type.Group) // e.g. planet(rotation to north)->plain model bundle(includeParentRotation = false)->cloud(includeparentrotation = true)
                    {
                        Quaternion thisInverse = Quaternion.Inverse(_rotation);
                        __position.vector = thisInverse * __position.vector;
                        __rotation = thisInverse * __rotation;
                    }

                }

            }
            // Any found path reaches here, whether the target was this element, a child or the
            // parent.
            return true;
        }
        // it dont seems these 2 event functions are called by unity for objects not under a camera gameobejct
        public virtual void OnPreRenderCamera(Camera camera)
        {
        }
        public virtual void OnPostRenderCamera(Camera camera)
        {
        }





        // DO NOT CALL THESE FUNCTIONS DIRECTLY UNLESS YOU ARE SURE ITS ORIGIN NATURE, normally use new ElementTarget in Element.Target, and use  _trunktarget.addchild(ABC)  /hi _target.Remove
        // it will take time to call NewTargetFromThis to connect HIerarchyGameObjects
        public void AddChild(Target _child)
        {
            // These forwarders all route through selfTarget, so element and group parents share
            // one implementation of child registration.
            selfTarget.AddChild(_child);
        }
        public void RemoveChild(Target _child)
        {
            selfTarget.RemoveChild(_child);
        }
        public void SetParent(Target _parent)
        {
            selfTarget.SetParent(_parent);
        }
        public void SetParent(Element _element)
        {
            selfTarget.SetParent(_element);
        }
        public void SetParent(ElementGroup _group, int _groupKey)
        {
            selfTarget.SetParent(_group, _groupKey);
        }
        public void ClearParent()
        {
            selfTarget.ClearParent();
        }
        /// <summary>
        /// Picks the near/far branch in UpdateViewNearFar.
        /// </summary>
        public enum Shape { Sphere, Plane }

        // to avoid cross-referencing with other scripts, I seved this class here.
        #region Target
        [Serializable]
        public class Target
        {

            #region Data
            /// <summary>
            /// Tag for the union: Element uses only element, Group uses group and groupKey, and
            /// None uses neither.
            /// </summary>
            [SerializeField]
            protected Type dataType = Type.None;
            [SerializeField]
            protected Element element = null;
            [SerializeField]
            protected ElementGroup group = null;
            [SerializeField]
            protected int groupKey = -1;
            #endregion







            /// <summary>
            /// None marks an unset reference, such as a root's parent.
            /// </summary>
            public enum Type { None, Element, Group }
            public Type GetTypeValue() { return dataType; }
            public Target() { }
            public Target(Element _element) { SetElement(_element); }
            /// <summary>
            /// Goes through SetElement, which clears any previous fields first.
            /// </summary>
            public Target(ElementGroup _group, int _groupKey) { SetElement(_group, _groupKey); }
            /// <summary>
            /// Copies by content, so the new target shares the element or group reference, not the
            /// source Target.
            /// </summary>
            public Target(Target _target) { CopyFrom(_target); }



            #region Equals
            /// <summary>
            /// Content equality: the object casts test null references without calling this
            /// operator again. Two None targets are equal, and group targets also need matching
            /// keys.
            /// </summary>
            public static bool operator ==(Target a, Target b)
            {
                if ((object)a == null || (object)b == null) return (object)a == null && (object)b == null;

                if (a.dataType != b.dataType) return false;
                switch (a.dataType)
                {
                    case Type.Element: return a.element == b.element;
                    case Type.Group: return a.group == b.group && a.groupKey == b.groupKey;
                }
                return true;
            }
            /// <summary>
            /// Exact negation of ==, written out case by case.
            /// </summary>
            public static bool operator !=(Target a, Target b)
            {
                if ((object)a == null || (object)b == null) return (object)a != null || (object)b != null;

                if (a.dataType != b.dataType) return true;
                switch (a.dataType)
                {
                    case Type.Element: return a.element != b.element;
                    case Type.Group: return a.group != b.group || a.groupKey != b.groupKey;
                }
                return false;
            }

            // not valid for hash collection
            public override bool Equals(object obj)
            {
                // A None target Equals(null) returns true, whereas target == null is false for any
                // existing instance.
                if (obj == null) return dataType == Type.None;
                if (!(obj is Target)) return false;
                return Equals((Target)obj);
            }
            /// <summary>
            /// Same rules as ==, except that a null argument counts as equal to a None target.
            /// </summary>
            public bool Equals(Target b)
            {
                if (b == null) return dataType == Type.None;
                if (dataType != b.dataType) return false;
                switch (dataType)
                {
                    case Type.Element: return element == b.element;
                    case Type.Group: return group == b.group && groupKey == b.groupKey;
                    case Type.None: return true;
                }
                return false;
            }
            /// <summary>
            /// Compares against a bare element; a group-key target never equals an element here,
            /// even if its created key child is that element.
            /// </summary>
            public bool Equals(Element _element)
            {
                if (_element == null) return dataType == Type.None;
                if (dataType != Type.Element) return false;
                return element == _element;
            }
            public bool Equals(ElementGroup _group, int _groupKey)
            {
                if (_group == null) return dataType == Type.None;
                if (dataType != Type.Group) return false;
                return group == _group && groupKey == _groupKey;
            }
            /// <summary>
            /// For a group target this compares the group itself and ignores the key.
            /// </summary>
            public bool EqualsElementOrElementGroup(Element _elementOrGroup)
            {
                if (_elementOrGroup == null) return dataType == Type.None;
                switch (dataType)
                {
                    case Type.Element: return element == _elementOrGroup;
                    case Type.Group: return group == _elementOrGroup;
                }
                return false;
            }

            /// <summary>
            /// Also matches when both sides resolve to the same already-created key element.
            /// Example: group G with key 2, whose created child is E, equals an Element target for
            /// E. Nothing is created here.
            /// </summary>
            public bool EqualsCountingWithCreatedGroupChild(Target b)
            {
                if (b == null) return dataType == Type.None;
                if (Equals(b)) return true;

                Element thisElement = dataType == Type.Element ? element : (dataType == Type.Group ? group.GetCreatedKeyChild(groupKey) : null);
                Element bElement = b.dataType == Type.Element ? b.element : (b.dataType == Type.Group ? b.group.GetCreatedKeyChild(b.groupKey) : null);
                return thisElement != null && thisElement == bElement;
            }
            /// <summary>
            /// An Element target matches when it is the created key child of bGroup; a None target
            /// matches only a null group.
            /// </summary>
            public bool EqualsCountingWithCreatedGroupChild(ElementGroup bGroup, int bGroupKey)
            {
                if (dataType == Type.Group)
                {
                    return group == bGroup && groupKey == bGroupKey;
                }
                else if (dataType == Type.Element)
                {
                    return element == bGroup.GetCreatedKeyChild(bGroupKey);
                }
                else
                {
                    return bGroup == null;
                }
            }









            // hash
            public override int GetHashCode()
            {
                // Each case mixes the tag with the referenced object's hash; None returns 0.
                switch (dataType)
                {
                    case Type.Element: return dataType.GetHashCode() ^ element.GetHashCode();
                    case Type.Group: return dataType.GetHashCode() ^ group.GetHashCode() ^ groupKey.GetHashCode();
                }
                return 0;
            }

            static Target _Empty = null;
            /// <summary>
            /// Creates one shared None target on first access and returns that same instance
            /// afterwards.
            /// </summary>
            public static Target Empty { get { if (_Empty == null) _Empty = new Target(); return _Empty; } }
            #endregion









            /// <summary>
            /// The early return uses content equality, so copying from an equal target does
            /// nothing. A null source leaves this target cleared.
            /// </summary>
            public virtual void CopyFrom(Target from)
            {
                if (this == from) return;
                ClearElement();
                if (from == null) return;

                dataType = from.dataType;
                element = from.element;
                group = from.group;
                groupKey = from.groupKey;
            }
            /// <summary>
            /// Logs and returns null when the target does not hold an element, including group
            /// targets whose key child exists.
            /// </summary>
            public Element GetElement()
            {
                if (dataType != Type.Element)
                {
                    UnityEngine.Debug.LogError("trying to retrieve element from element target type " + dataType);
                    return null;
                }
                return element;
            }
            /// <summary>
            /// Returns an existing key child only; use GetElementOrCreateGroupKeyElement to create
            /// one.
            /// </summary>
            public Element GetCreatedGroupKeyElement()
            {
                if (dataType != Type.Group)
                {
                    UnityEngine.Debug.LogError("trying to create group key element from element target type " + dataType);
                    return null;
                }
                return group.GetCreatedKeyChild(groupKey);
            }
            public Element GetElementOrCreatedGroupKeyElement()
            {
                switch (dataType)
                {
                    case Type.Element: return element;
                    case Type.Group: return group.GetCreatedKeyChild(groupKey);
                }
                return null;
            }
            /// <summary>
            /// Unlike GetElementOrCreatedGroupKeyElement, this may create the group's key child,
            /// passing the view and caller through.
            /// </summary>
            public Element GetElementOrCreateGroupKeyElement(View view = null, object caller = null)
            {
                switch (dataType)
                {
                    case Type.Element: return element;
                    case Type.Group: return group.GetOrCreateKeyChild(groupKey, view, caller);
                }
                return null;
            }


            /// <summary>
            /// Normalizes a group-key target to its element's selfTarget when the key child already
            /// exists; otherwise it returns this unchanged.
            /// </summary>
            public Target GetTargetOrCreatedGroupKeyTarget()
            {
                Element element = GetElementOrCreatedGroupKeyElement();
                if (element != null) return element.selfTarget;
                else return this;
            }
            /// <summary>
            /// For group targets this returns the group itself, not the key child.
            /// </summary>
            public Element GetElementOrElementGroup()
            {
                switch (dataType)
                {
                    case Type.Element: return element;
                    case Type.Group: return group;
                }
                return null;
            }
            public ElementGroup GetElementGroup()
            {
                if (dataType == Type.Group) return group;
                return null;
            }
            /// <summary>
            /// Returns -1 for anything but a group target, matching the cleared state.
            /// </summary>
            public int GetElementGroupKey()
            {
                if (dataType == Type.Group) return groupKey;
                return -1;
            }
            public void SetElement(ElementGroup _group, int _groupKey)
            {
                ClearElement();
                dataType = Type.Group; group = _group; groupKey = _groupKey;
            }
            public void SetElement(Element _element)
            {
                ClearElement();
                dataType = Type.Element; element = _element;
            }
            /// <summary>
            /// Virtual so that TargetIncludingConstellation also resets its constellation fields
            /// whenever a base method clears.
            /// </summary>
            public virtual void ClearElement()
            {
                dataType = Type.None;
                element = null;
                group = null;
                groupKey = -1;
            }


            /// <summary>
            /// True for None and for any target that fails IsValid, e.g. a Group target whose key
            /// is -1.
            /// </summary>
            public bool IsEmpty()
            {
                if (dataType == Type.None) return true;
                return !IsValid();
            }
            /// <summary>
            /// None counts as valid. An Element target needs a non-null element; a Group target
            /// needs a non-null group and a key other than -1.
            /// </summary>
            public bool IsValid()
            {
                if (dataType == Type.None) return true;

                if (dataType == Type.Element)
                {
                    if (element != null) return true;
                }

                if (dataType == Type.Group)
                {
                    if (group != null && groupKey != -1) return true;
                }

                return false;
            }
            /// <summary>
            /// Examples: "ElementTarget:Element(moon)", or "ElementTarget:InvalidElement(Empty)"
            /// when the element reference is null.
            /// </summary>
            public override string ToString()
            {
                string str = "ElementTarget:";
                switch (dataType)
                {
                    case Type.Element:
                        {
                            if (!IsValid()) str += "Invalid";
                            return str += "Element(" + (element != null ? element.id : "Empty") + ")";
                        }
                    case Type.Group:
                        {
                            if (!IsValid()) str += "Invalid";
                            return str + "Group(" + (group != null ? group.id : "Empty") + ")" + "Key(" + groupKey + ")";
                        }
                }
                return str + "None";
            }
            /// <summary>
            /// An invalid target logs an error; a None target passes validation and also ends with
            /// an empty string.
            /// </summary>
            public string GetID()
            {
                if (!IsValid())
                {
                    UnityEngine.Debug.LogError("error trying to get id from invalid element target");
                    return "";
                }

                switch (dataType)
                {
                    case Type.Element: return element.id;
                    // Group targets delegate to the group, which derives the key child's id.
                    case Type.Group: return group.GetKeyChildID(groupKey);
                }
                return "";
            }
            /// <summary>
            /// Empty or invalid targets return null; group targets return the group's view group,
            /// not a key child's.
            /// </summary>
            public ViewGroup GetViewGroup()
            {
                if (!IsEmpty())
                {
                    switch (dataType)
                    {
                        case Type.Element: return element.viewGroup;
                        case Type.Group: return group.viewGroup;
                    }
                }

                return null;
            }

            public Element GetRootElement()
            {
                if (!IsEmpty())
                {
                    switch (dataType)
                    {
                        case Type.Element: return element.GetRootElement();
                        case Type.Group: return group.GetRootElement();
                    }
                }
                return null;
            }
            /// <summary>
            /// Only an existing key child is used, so no element is created just to read its body.
            /// </summary>
            public Body GetBody()
            {
                Element element = GetElementOrCreatedGroupKeyElement();
                if (element != null) return element.body;
                return null;
            }
            /// <summary>
            /// With NaN, UpdatePositionRotationAndRadius returns at once, so the element's current
            /// rotation is returned; a real jd first runs the update handler.
            /// </summary>
            public Quaternion GetRotation(double jd = double.NaN) // if jd is NaN, using existing rotation value
            {
                if (!IsEmpty())
                {
                    switch (dataType)
                    {
                        case Type.Element:

                            element.UpdatePositionRotationAndRadius(jd);
                            return element.rotation;
                        case Type.Group: return group.GetKeyChildRotation(groupKey, jd);
                    }
                }
                return Quaternion.identity;
            }


            #region Used To Reduce Repeata Codes

            /// <summary>
            /// Reads the stored local radius without updating it; an empty target gives size 0 in
            /// space 0.
            /// </summary>
            public void GetRadius(out float radius, out int radiusSpace)
            {
                radius = 0;
                radiusSpace = 0;
                if (!IsEmpty())
                {
                    switch (dataType)
                    {
                        case Type.Element:
                            radius = element.radius.size; // does not need to update values
                            radiusSpace = element.radius.space;
                            break;
                        case Type.Group:
                            group.GetKeyChildRadius(groupKey, out radius, out radiusSpace);
                            break;
                    }
                }
            }
            /// <summary>
            /// Converts the stored size from its own space to the requested one through
            /// Metrics.ConvertSize.
            /// </summary>
            public float GetRadius(int space)
            {
                float radiusSize = 0;
                int radiusSpace = 0;
                GetRadius(out radiusSize, out radiusSpace);
                return Metrics.ConvertSize(radiusSize, radiusSpace, space);
            }
            public void GetRadius(ref MDist radius)
            {
                float radiusSize = 0;
                int radiusSpace = 0;
                GetRadius(out radiusSize, out radiusSpace);
                radius.size = radiusSize;
                radius.space = radiusSpace;
            }
            /// <summary>
            /// Returns the local offset from the parent, not a view position; an empty target gives
            /// zero in space 0.
            /// </summary>
            public void GetPosition(out Vector3 position, out int positionSpace)
            {
                position = Vector3.zero;
                positionSpace = 0;
                if (!IsEmpty())
                {
                    switch (dataType)
                    {
                        case Type.Element:
                            position = element.position.vector; // does not need to update values
                            positionSpace = element.position.space;
                            break;
                        case Type.Group:
                            group.GetKeyChildPosition(groupKey, out position, out positionSpace);
                            break;
                    }
                }
            }
            public Vector3 GetPosition(int space)
            {
                Vector3 positionVectorFromOrigin = Vector3.zero;
                int positionSpaceFromOrigin = 0;
                GetPosition(out positionVectorFromOrigin, out positionSpaceFromOrigin);
                return Metrics.ConvertSize(positionVectorFromOrigin, positionSpaceFromOrigin, space);
            }
            public void GetPosition(ref MSpace position)
            {
                Vector3 positionVectorFromOrigin = Vector3.zero;
                int positionSpaceFromOrigin = 0;
                GetPosition(out positionVectorFromOrigin, out positionSpaceFromOrigin);
                position.vector = positionVectorFromOrigin;
                position.space = positionSpaceFromOrigin;
            }

            /// <summary>
            /// Runs the element or group search rooted at this target with no caller; the found
            /// flag is not returned to the caller.
            /// </summary>
            public void FindRelativePositionAndRotation(Target _element, ref MSpace _viewPosition, ref Quaternion _viewRotation, double _jd = double.NaN)
            {
                if (!IsEmpty())
                {
                    switch (dataType)
                    {
                        case Type.Element:
                            element.FindRelativePositionAndRotationOfElement(_element, ref _viewPosition, ref _viewRotation, null, _jd);
                            break;
                        case Type.Group:
                            group.FindRelativePositionAndRotationOfElement(_element, ref _viewPosition, ref _viewRotation, groupKey, null, _jd);
                            break;
                    }
                }
            }
            /// <summary>
            /// Same search with the rotation result thrown away.
            /// </summary>
            public void FindRelativePositionAndRotation(Target _element, ref MSpace _viewPosition, double _jd = double.NaN)
            {
                Quaternion rotation = Quaternion.identity;
                FindRelativePositionAndRotation(_element, ref _viewPosition, ref rotation, _jd);
            }
            /// <summary>
            /// Plain targets go through the element search; constellation targets locate their
            /// stars group first and then shift to the constellation's centre.
            /// </summary>
            public void FindRelativePositionAndRotation(TargetIncludingConstellation _element, ref MSpace _viewPosition, double _jd = double.NaN)
            {
                if (!_element.IsConstellation())
                {
                    FindRelativePositionAndRotation((Target)_element, ref _viewPosition, _jd);
                }
                else
                {
                    FindRelativePositionOfConstellation(_element.GetConstellationStarsGroup(), _element.GetConstellationID(), ref _viewPosition);
                }
            }
            /// <summary>
            /// The stars group's relative position and rotation are found first, then the
            /// constellation converts that position to its apparent centre using the rotation.
            /// </summary>
            public void FindRelativePositionOfConstellation(StarsGroup starsGroup, int constellationID, ref MSpace _viewPosition)
            {
                if (starsGroup == null || constellationID == -1)
                {
                    Debug.LogError("cannot find constellation");
                }

                Quaternion rotation = Quaternion.identity;
                FindRelativePositionAndRotation(starsGroup.selfTarget, ref _viewPosition, ref rotation);

                Constellation constellation = starsGroup.constellations.data.constellations[constellationID];
                constellation.ConvertViewPositionStarsToConstellationApparentCenter(ref _viewPosition, rotation);
            }

            /// <summary>
            /// Looks for a view assigned to this target's element, then asks the parent and then
            /// the children, each time passing this as the caller so the search never goes back to
            /// where it came from.
            /// </summary>
            public View FindViewInHierarchy(Target from = null) // find where am i in the view's element lists, who can find this thing then called that thing attached to that view
            {
                // find in self
                Element element = GetElementOrCreatedGroupKeyElement();
                if (element != null && element.view != null) return element.view;

                // find in parent
                Target parentTarget = GetParent();
                if (parentTarget != null && !parentTarget.IsEmpty())
                {
                    if (from == null || !from.EqualsCountingWithCreatedGroupChild(parentTarget))
                    {
                        View view = parentTarget.FindViewInHierarchy(this);
                        if (view != null) return view;
                    }
                }
                // find in childs
                if (element != null)
                {
                    foreach (Element child in element.childs)
                    {
                        if (from == null || !from.EqualsCountingWithCreatedGroupChild(child.selfTarget))
                        {
                            View view = child.selfTarget.FindViewInHierarchy(this);
                            if (view != null) return view;
                        }
                    }
                }


                // not found
                return null;
            }
            #endregion




            #region Hierarchy
            /// <summary>
            /// Only element children are accepted and the parent must be non-empty. The child's
            /// parent link is written before the child list is updated; element parents skip
            /// duplicates with Contains, and group parents delegate to AddChildToKey.
            /// </summary>
            public void AddChild(Target _child)
            {
                if (_child.dataType != Type.Element)
                {
                    UnityEngine.Debug.LogError("child must be an element");
                    return;
                }
                if (IsEmpty())
                {
                    Debug.LogError("trying to add child to empty");
                    return;
                }

                _child.element.parentTarget.CopyFrom(this);

                switch (dataType)
                {
                    case Type.Element:
                        {
                            if (!element.childs.Contains(_child.element)) element.childs.Add(_child.element);                          
                        }
                        break;
                    case Type.Group:
                        {
                            group.AddChildToKey(groupKey, _child.element);
                        }
                        break;
                }
            }
            /// <summary>
            /// ClearParent removes the child from whichever parent it currently has; the removal
            /// below is then a no-op if that parent was this target.
            /// </summary>
            public void RemoveChild(Target _child)
            {
                if (_child.dataType != Type.Element)
                {
                    UnityEngine.Debug.LogError("child must be an element");
                    return;
                }
                if (IsEmpty())
                {
                    Debug.LogError("trying to remove child from empty");
                    return;
                }
                _child.ClearParent();

                switch (dataType)
                {
                    case Type.Element:
                        {
                            element.childs.Remove(_child.element);
                        }
                        break;
                    case Type.Group:
                        {
                            group.RemoveChildFromKey(groupKey, _child.element);
                        }
                        break;
                }
            }



            // _child hierarchy
            public void SetParent(Target _parent)
            {
                // Detaches the element from its old parent before linking it to the new one. For
                // group parents, the group's AddChildToKey handles registration.
                if (dataType != Type.Element)
                {
                    UnityEngine.Debug.LogError("child must be an element");
                    return;
                }
                if (_parent.IsEmpty())
                {
                    Debug.LogError("trying to add child to empty");
                    return;
                }
                // clear from prevoius parent
                ClearParent();

                // set this parent 
                switch (_parent.dataType)
                {
                    case Type.Element:
                        {
                            element.parentTarget.CopyFrom(_parent);
                            if (!_parent.element.childs.Contains(element)) _parent.element.childs.Add(element);
                        }
                        break;
                    case Type.Group:
                        {
                            _parent.group.AddChildToKey(_parent.groupKey, element);
                        }
                        break;
                }
            }
            /// <summary>
            /// Same as the Target overload, specialised to an element parent.
            /// </summary>
            public void SetParent(Element _parent)
            {
                if (dataType != Type.Element)
                {
                    UnityEngine.Debug.LogError("child must be an element");
                    return;
                }
                if (_parent == null)
                {
                    Debug.LogError("trying to add child to empty");
                    return;
                }
                // clear from prevoius parent
                ClearParent();

                // set this parent 
                element.parentTarget.CopyFrom(_parent.selfTarget);
                if (!_parent.childs.Contains(element)) _parent.childs.Add(element);
            }
            /// <summary>
            /// Same as the Target overload, specialised to a group parent; AddChildToKey takes over
            /// registration.
            /// </summary>
            public void SetParent(ElementGroup _parentGroup, int _parentKey)
            {
                if (dataType != Type.Element)
                {
                    UnityEngine.Debug.LogError("child must be an element");
                    return;
                }
                if (_parentGroup == null)
                {
                    Debug.LogError("trying to add child to empty");
                    return;
                }
                // clear from prevoius parent
                ClearParent();

                // set this parent 
                _parentGroup.AddChildToKey(_parentKey, element);
            }
            /// <summary>
            /// From a group-key target, the parent is the group's own selfTarget, so upward walks
            /// pass from a key to its group.
            /// </summary>
            public Target GetParent()
            {
                switch (dataType)
                {
                    case Type.Element: return element.parentTarget;
                    case Type.Group: return group.selfTarget;
                }
                return null;
            }
            /// <summary>
            /// A target counts as a child of itself; otherwise the parents are walked until one
            /// equals target or an empty parent ends the walk.
            /// </summary>
            public bool IsChildOf(Target target)
            {
                if (target == this) return true;

                Target parent = GetParent();
                return parent != null && !parent.IsEmpty() && parent.IsChildOf(target);
            }
            /// <summary>
            /// Only element targets have a parent link to clear; a None parent leaves nothing to
            /// do.
            /// </summary>
            public void ClearParent()
            {
                if (dataType != Type.Element)
                {
                    UnityEngine.Debug.LogError("child must be an element");
                    return;
                }
                switch (element.parentTarget.dataType)
                {
                    case Type.Element:
                        {
                            element.parentTarget.element.childs.Remove(element);
                            element.parentTarget.ClearElement();
                        }
                        break;
                    case Type.Group:
                        {
                            element.parentTarget.group.RemoveChildFromKey(element.parentTarget.groupKey, element);
                            element.parentTarget.ClearElement();
                        }
                        break;
                }
            }
            #endregion


            /// <summary>
            /// Walks upward through parents and returns the first existing element whose body is a
            /// planet, moon, dwarf or star; bodies of other types are passed over, and null is
            /// returned at the root.
            /// </summary>
            public Body GetNearestSphereBodyUpwards()
            {
                Target target = this;
                while (target != null && target.GetTypeValue() != Type.None)
                {
                    Element targetElement = target.GetElementOrCreatedGroupKeyElement();
                    if (targetElement != null && targetElement.body != null)
                        switch (targetElement.body.type)
                        {
                            case Body.BodyType.Planet:
                            case Body.BodyType.Moon:
                            case Body.BodyType.Dwarf:
                            case Body.BodyType.Star:
                                return targetElement.body;
                        }
                    target = target.GetParent();
                }
                return null;
            }

            // normally before ui options or data saving objects will show grandparent entities' icons
            public void ConvertElementToElementGroupIfPossible()
            {
                // An element that is a key element of a group is replaced by the group target
                // under its key; other targets are left unchanged.
                if (dataType == Type.Element && element.keyElementGroup != null)
                {
                    SetElement(element.keyElementGroup, element.keyElementKey);
                }
            }

            // use a special string form to store element target with a special path in the view element list.
            public string SerializeString()
            {
                // Writes the target first, then each parent, joined by "-->". Example: element
                // "moon" under group "g", key 3, gives "element|moon-->group|g|3"; a key element
                // is written in its group form.
                string str = "";
                Target target = this;
                while (target != null && !target.IsEmpty())
                {
                    switch (target.dataType)
                    {
                        case Type.Element:
                            {
                                if (target.element.keyElementGroup != null)
                                    str += (!string.IsNullOrEmpty(str) ? "-->" : "") + "group|" + target.element.keyElementGroup.id + "|" + target.element.keyElementKey;
                                else
                                    str += (!string.IsNullOrEmpty(str) ? "-->" : "") + "element|" + target.element.id;
                            }
                            break;
                        case Type.Group:
                            {
                                str += (!string.IsNullOrEmpty(str) ? "-->" : "") + "group|" + target.group.id + "|" + target.groupKey;
                            }
                            break;
                    }
                    target = target.GetParent();
                }
                return str;
            }
            /// <summary>
            /// The string lists the target first and its ancestors after it. Entries are tried from
            /// the start; when entry i resolves and i is not 0, the loop walks back to entry 0. On
            /// the way it creates group key children so that each lower level exists, ending each
            /// walk with the target set from entry 0.
            /// </summary>
            public void DeserializeString(string from, View view)
            {
                ClearElement();
                if (string.IsNullOrEmpty(from)) { Debug.LogError("ElementTarget Deserialization Error"); return; }
                // StringSplitOptions.None keeps empty pieces, which then fail
                // DeserializeString_Element with an error.
                string[] strings = from.Split(new string[] { "-->" }, System.StringSplitOptions.None);
                for (int rev = 0; rev < strings.Length; rev++)
                {
                    int i = rev;
                    if (DeserializeString_Element(strings[i], view))
                    {
                        // If the first entry resolves directly, no ancestor needs to be created.
                        if (rev == 0) break;

                        if (dataType == Type.Group) group.GetOrCreateKeyChild(groupKey, view);
                        for (int pi = i - 1; pi >= 0; pi--)
                        {
                            if (DeserializeString_Element(strings[pi], view))
                            {
                                // add parent group child for the group in the upper level
                                if (dataType == Type.Group) group.GetOrCreateKeyChild(groupKey, view);
                            }
                            else
                            {
                                UnityEngine.Debug.LogError("ElementTarget Deserialization Error : Current[" + strings[pi] + "] Prev[" + strings[pi + 1] + "]");
                            }
                        }
                    }
                }
                if (IsEmpty())
                {
                    Debug.LogError("ElementTarget Deserialization Error");
                    return;
                }
            }
            /// <summary>
            /// Parses one "element|id" or "group|id|key" entry and always clears the target first.
            /// Example: "group|g|3" finds the element with id "g", takes its elementGroup and sets
            /// key 3; "group|g" without a key returns false.
            /// </summary>
            private bool DeserializeString_Element(string from, View view)
            {
                ClearElement();
                if (string.IsNullOrEmpty(from)) { Debug.LogError("ElementTarget Deserialization Error"); return false; }
                string[] strings = from.Split('|');
                if (strings.Length < 2) { Debug.LogError("ElementTarget Deserialization Error"); return false; }

                if (strings[0] == "element") dataType = Type.Element;
                else if (strings[0] == "group") dataType = Type.Group;
                else
                {
                    Debug.LogError("ElementTarget Deserialization Error");
                    return false;
                }
                string id = strings[1];
                Element foundElement = null;
                // Linear scan that takes the first match in the view's complete element list.
                foreach (Element element in view.elementsAll.elements)
                {
                    if (element.id == id)
                    {
                        foundElement = element;
                        break;
                    }
                }
                // Unknown ids return false without logging, so the caller can try the next entry.
                if (foundElement == null) return false;

                switch (dataType)
                {
                    case Type.Element: // group id
                        {
                            SetElement(foundElement);
                            return true;
                        }
                    case Type.Group: // group id|keys
                        {
                            // Group entries need the matched element to expose an ElementGroup.
                            if (foundElement.elementGroup == null) { Debug.LogError("ElementTarget Deserialization Error"); return false; }
                            int _groupKey;
                            // A missing or non-numeric key breaks out of the switch and returns
                            // false.
                            if (strings.Length >= 3 && int.TryParse(strings[2], out _groupKey))
                            {
                                SetElement(foundElement.elementGroup, _groupKey);
                                return true;
                            }
                        }
                        break;
                }

                return false;
            }
        }
        #endregion






        // to avoid cross-referencing with other scripts
        #region TargetIncludingConstellation
        // this class has more data to reference to constellations in stars databases (subclass of stars)
        public class TargetIncludingConstellation : Target
        {
            protected StarsGroup constellationStarsGroup = null; // format8 starsgroup, core is for constellations and bayer labels          
            /// <summary>
            /// -1 means the target is a plain element or group reference.
            /// </summary>
            protected int constellationID = -1;



            #region Constructors
            public TargetIncludingConstellation() { }
            public TargetIncludingConstellation(TargetIncludingConstellation _from) { CopyFrom(_from); }
            public TargetIncludingConstellation(Target _from) { CopyFrom(_from); }
            /// <summary>
            /// The stars group is both the referenced element and the owner of the constellation
            /// table.
            /// </summary>
            public TargetIncludingConstellation(StarsGroup _starsGroup, Constellation _constellation)
            {
                dataType = Type.Element;
                element = _starsGroup;
                constellationStarsGroup = _starsGroup;
                constellationID = _constellation.id;
            }
            #endregion



            #region Data Control

            /// <summary>
            /// A constellation target is an Element target with an id other than -1.
            /// </summary>
            public bool IsConstellation()
            {
                return dataType == Type.Element && constellationID != -1;
            }
            public int GetConstellationID()
            {
                if (dataType == Type.Element) return constellationID;
                return -1;
            }
            public StarsGroup GetConstellationStarsGroup()
            {
                return constellationStarsGroup;
            }
            public Constellation GetConstellation()
            {
                if (!IsConstellation()) return null;

                return constellationStarsGroup.constellations.data.constellations[constellationID];
            }




            /// <summary>
            /// Full copy including the constellation fields; unlike the base CopyFrom, it has no
            /// early return for equal targets.
            /// </summary>
            public void CopyFrom(TargetIncludingConstellation from)
            {
                ClearElement();

                dataType = from.dataType;
                element = from.element;
                group = from.group;
                groupKey = from.groupKey;
                constellationID = from.constellationID;
                constellationStarsGroup = from.constellationStarsGroup;
            }
            /// <summary>
            /// A source of the derived type keeps its constellation; any other Target copies only
            /// its base fields and drops the constellation. The ternaries guard GetElement so no
            /// error is logged for group sources.
            /// </summary>
            public override void CopyFrom(Target from)
            {
                if (from is TargetIncludingConstellation) { CopyFrom(from as TargetIncludingConstellation); return; }

                dataType = from.GetTypeValue();
                element = dataType == Type.Element ? from.GetElement() : null;
                group = dataType == Type.Group ? from.GetElementGroup() : null;
                groupKey = dataType == Type.Group ? from.GetElementGroupKey() : -1;
                constellationID = -1;
                constellationStarsGroup = null;
            }
            /// <summary>
            /// Sets the same state as the StarsGroup/Constellation constructor, but takes the
            /// constellation id directly.
            /// </summary>
            public void SetConstellation(StarsGroup _starsGroup, int _constellationKey)
            {
                ClearElement();
                dataType = Type.Element;
                element = _starsGroup;
                constellationStarsGroup = _starsGroup;
                constellationID = _constellationKey;
            }
            /// <summary>
            /// Also resets the constellation fields, and base methods that clear through the
            /// virtual call get this version.
            /// </summary>
            public override void ClearElement()
            {
                dataType = Type.None;
                element = null;
                group = null;
                groupKey = -1;
                constellationID = -1;
                constellationStarsGroup = null;
            }
            #endregion





            #region Equals
            /// <summary>
            /// C# chooses operators by static type, so comparisons between variables declared as
            /// Target use the base operator, which ignores constellations.
            /// </summary>
            public static bool operator ==(TargetIncludingConstellation a, TargetIncludingConstellation b)
            {
                if ((object)a == null || (object)b == null) return (object)a == null && (object)b == null;

                if (a.dataType != b.dataType) return false;

                bool aIsConstellation = a.IsConstellation();
                bool bIsConstellation = b.IsConstellation();
                // If either side is a constellation, both must be and only the constellation ids
                // are compared. Example: a plain target and a constellation target for the same
                // stars group are not equal.
                if (aIsConstellation || bIsConstellation)
                {
                    if (aIsConstellation != bIsConstellation) return false;
                    return a.constellationID == b.constellationID;
                }

                switch (a.dataType)
                {
                    case Type.Element: return a.element == b.element;
                    case Type.Group: return a.group == b.group && a.groupKey == b.groupKey;
                }
                return true;
            }
            public static bool operator !=(TargetIncludingConstellation a, TargetIncludingConstellation b)
            {
                if ((object)a == null || (object)b == null) return (object)a != null || (object)b != null;

                if (a.dataType != b.dataType) return true;

                bool aIsConstellation = a.IsConstellation();
                bool bIsConstellation = b.IsConstellation();
                if (aIsConstellation || bIsConstellation)
                {
                    if (aIsConstellation != bIsConstellation) return true;
                    return a.constellationID != b.constellationID;
                }

                switch (a.dataType)
                {
                    case Type.Element: return a.element != b.element;
                    case Type.Group: return a.group != b.group || a.groupKey != b.groupKey;
                }
                return false;
            }

            // not valid for hash collection
            public override bool Equals(object obj)
            {
                if (obj == null) return dataType == Type.None;
                if (!(obj is Target)) return false;
                return Equals((Target)obj);
            }
            /// <summary>
            /// Follows the same rules as the == operator, except that null equals a None target.
            /// </summary>
            public bool Equals(TargetIncludingConstellation b)
            {
                if (b == null) return dataType == Type.None;
                if (dataType != b.dataType) return false;

                bool aIsConstellation = IsConstellation();
                bool bIsConstellation = b.IsConstellation();
                if (aIsConstellation || bIsConstellation)
                {
                    if (aIsConstellation != bIsConstellation) return false;
                    return constellationID == b.constellationID;
                }

                switch (dataType)
                {
                    case Type.Element: return element == b.element;
                    case Type.Group: return group == b.group && groupKey == b.groupKey;
                    case Type.None: return true;
                }
                return false;
            }

            // hash
            public override int GetHashCode()
            {
                // Element targets also mix in the constellation id, so a constellation target
                // hashes differently from a plain target for the same stars group.
                switch (dataType)
                {
                    case Type.Element: return dataType.GetHashCode() ^ element.GetHashCode() ^ constellationID.GetHashCode();
                    case Type.Group: return dataType.GetHashCode() ^ group.GetHashCode() ^ groupKey.GetHashCode();
                }
                return 0;
            }
            #endregion
        }
        #endregion
    }
}
