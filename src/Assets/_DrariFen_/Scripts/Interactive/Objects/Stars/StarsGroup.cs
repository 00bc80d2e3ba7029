/*
 * Element group whose keyed children are individual stars, created on demand from StarsControl
 * data. During attachment, OnViewPositionAndRotationReady builds a space-16 view matrix and lets
 * StarsControl attach. It then removes children no longer near, focused or requested, creates
 * children for near stars, and shows each body only when its star is not deeper than 1.
 * UpdateViewNearFar derives the group's depth range from StarsControl's visible-star distances and
 * manualStarIDNearFar. FinalizeView and FinalizeStats forward to the stars and constellations
 * controls. Static helpers walk a Target hierarchy to the first StarsGroup element or group and
 * return its star ID.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DrariFen.Stars
{
    public class StarsGroup : ElementGroup
    {
        public StarsControl stars;
        public ConstellationsControl constellations;
        public Skybox skybox;

        public GenericStarSystem genericStarSystem;

        public enum EnableFindingPointerObject { None, Star, Constellation }
        [Header("Optimalizations")]
        public EnableFindingPointerObject enableFindingPointerObject = EnableFindingPointerObject.None;
        public bool disableParticlesIfSkyboxAvailable = true;

        private MDist ViewDistStarsMove = new MDist(1, 15);
        private MDist constellationsSphereDist;

        /// <summary>
        /// Space index of stars.data.starPositions. GetKeyChildPosition reports it, and the
        /// space-16 matrix and near/far values use it.
        /// </summary>
        public const int StarPositionSpace = 16;

        /// <summary>
        /// View transform in the view group's space, scaled by transformScale and set in
        /// FinalizeView_Transform; GetKeyChildTransformPosition uses it.
        /// </summary>
        public Matrix4x4 transformMatrix;
        /// <summary>
        /// Unit-scale view transform in space 16, rebuilt in OnViewPositionAndRotationReady; used
        /// for every star depth test here.
        /// </summary>
        public Matrix4x4 transformMatrixSpace16;

        public override void BeforeAttachToViewIncludingChilds(View view)
        {
            // Initializes the stars control before the base call attaches the children.
            stars.Init();
            base.BeforeAttachToViewIncludingChilds(view);
        }

        public override Element GetOrCreateKeyChild(int key, View view = null, object caller = null)
        {
            if (!Application.isPlaying)
            {
                Debug.LogError("cannot create key child if not in play mode");
                return null;
            }

            // An existing child only gets the caller registered, so a later removal can check
            // HasKeyChildCaller.
            if (keyChilds.ContainsKey(key))
            {
                AddKeyChildCaller(key, caller);
                return keyChilds[key];
            }

            // When GetStarSystem finds a system, every star in it is created together and the
            // child for key is returned. Otherwise the base creates just this key.
            var starSystem = stars.data.GetStarSystem(key);
            if (starSystem == null)
                return base.GetOrCreateKeyChild(key, view, caller);

            // starIDsInSystem is a static buffer shared by all instances and cleared before each
            // fill.
            starIDsInSystem.Clear();
            starSystem.GetAllStarIDs(ref starIDsInSystem, stars.data);

            Element theOne = null;
            foreach (var starID in starIDsInSystem)
            {
                var scopeElement = base.GetOrCreateKeyChild(starID, view, caller);
                if (starID == key)
                    theOne = scopeElement;
            }
            // Null when the system's ID list does not contain key.
            return theOne;
        }

        protected override Element CreateKeyChildElement(int starID, View view = null)
        {
            stars.Init();

            // Each star element comes from genericStarSystem.AddStar, after stars.Init.
            return genericStarSystem.AddStar(starID, view);
        }

        public override void RemoveKeyChild(int key, View view)
        {
            //generic star system remove

            genericStarSystem.RemoveStar(key, view);

            //base remove

            base.RemoveKeyChild(key, view);
        }

        public override string GetKeyChildID(int key)
        {
            // Key 0 gets the fixed ID "sun"; any other key becomes "starID" plus the key, e.g. 42
            // gives "starID42".
            if (key == 0) return "sun";
            return "starID" + key;
        }

        public override string GetKeyChildName(int key)
        {
            return stars.data.GetStarNameCombined(key, true);
        }

        public override void GetKeyChildPosition(int starID, out Vector3 position, out int space)
        {
            // An out-of-range ID logs an error and yields the zero vector in space 0 instead of
            // throwing.
            if (starID < 0 || starID >= stars.data.starPositions.Count)
            {
                position = new Vector3();
                space = 0;
                Debug.LogError("error starID out of range : id[" + starID + "]");
                return;
            }

            position = stars.data.starPositions[starID];
            space = StarPositionSpace;
        }

        public override Vector3 GetKeyChildTransformPosition(int starID)
        {
            if (starID < 0 || starID >= stars.data.starPositions.Count)
            {
                Debug.LogError("error starID out of range : id[" + starID + "]");
                return Vector3.zero;
            }

            // The result depends on transformMatrix as last set by FinalizeView_Transform.
            return transformMatrix.MultiplyPoint3x4(stars.data.starPositions[starID]);
        }

        public override void GetKeyChildRadius(int key, out float radius, out int space)
        {
            // Uses the existing child's radius; otherwise asks the star data. If that fails, it
            // logs and falls back to the radius of the key-0 child.
            if (keyChilds.ContainsKey(key))
            {
                radius = keyChilds[key].radius.size;
                space = keyChilds[key].radius.space;
            }
            else
            {
                if (!stars.data.GetStarRadius(key, out radius, out space))
                {
                    Debug.LogError("unable to compute star radius : key[" + key + "] hip[" + stars.data.starHIPIDs[key] + "]");
                    radius = keyChilds[0].radius.size;
                    space = keyChilds[0].radius.space;
                }
            }
        }

        public override void GetKeyChildViewDistanceMax(int key, ref MDist viewDistanceMax)
        {
            stars.CalculateViewDistanceMax(key, ref viewDistanceMax);
        }

        public override void AttachToView(ref List<Element> __elements, ref List<Element> __lightSources, View __view, Element.Target __from, MSpace __fromViewPosition, Quaternion __fromViewRotation, MSpace __fromPosition, Quaternion __addRotation, bool __attachAllowed, System.Action<View> __callOnViewPositionAndRotationReady = null)
        {
            // The skybox is enabled only while one of its bundles is available, and this is set
            // before the base attach runs.
            skybox.enableElement = skybox.IsAvailable();

            // The base gets OnViewPositionAndRotationReady as its ready callback.
            base.AttachToView(ref __elements, ref __lightSources, __view, __from, __fromViewPosition, __fromViewRotation, __fromPosition, __addRotation, __attachAllowed, OnViewPositionAndRotationReady);

            // When the base leaves view null, created children are removed unless their key is in
            // the focus target's hierarchy or has a registered caller. Walking backwards keeps the
            // loop valid if removal shrinks the list.
            if (view == null)
            {
                for (int i = keysWithCreatedKeyChilds.Count - 1; i >= 0; i--)
                {
                    var key = keysWithCreatedKeyChilds[i];

                    if (!IsGroupKeyInTargetHierarchy(key, __view.target.focus) && !HasKeyChildCaller(key))
                        RemoveKeyChild(key, __view);
                }
            }
        }

        private void OnViewPositionAndRotationReady(View __view)
        {
            // Translation is the negated view position in space 16, so transformed star positions
            // are relative to the viewer.
            transformMatrixSpace16.SetTRS(-viewPosition.GetVector(StarPositionSpace), viewRotation, Vector3.one);

            // Must run before the loops below, which read stars.starIDsClippedNear.
            stars.AttachToView(__view);

            //create key childs from stars near

            for (int i = keysWithCreatedKeyChilds.Count - 1; i >= 0; i--)
            {
                var key = keysWithCreatedKeyChilds[i];
                // A child stays while it is near, in the focus hierarchy, or has a caller. A star
                // in a system also stays while the system's first star passes any of those tests.
                // parentKey -1, or equal to key, leaves only the star's own test.
                if (!stars.starIDsClippedNear.Contains(key) && !IsGroupKeyInTargetHierarchy(key, __view.target.focus) && !HasKeyChildCaller(key))
                {
                    var parentKey = stars.data.GetFirstStarIDInStarSystem(key);
                    if (parentKey == -1 || parentKey == key || (!stars.starIDsClippedNear.Contains(parentKey) && !IsGroupKeyInTargetHierarchy(parentKey, __view.target.focus) && !HasKeyChildCaller(parentKey)))
                        RemoveKeyChild(key, __view);
                }
            }

            // Near stars without a child get one, which through GetOrCreateKeyChild also creates
            // the rest of their system.
            foreach (var starID in stars.starIDsClippedNear)
                if (GetCreatedKeyChild(starID) == null)
                    GetOrCreateKeyChild(starID, __view);

            //show keychilds only in distance

            foreach (var pair in keyChilds)
                if (pair.Value.body != null)
                {
                    var pos = transformMatrixSpace16.MultiplyPoint3x4(stars.data.starPositions[pair.Key]);
                    // A body is displayed only when its star's space-16 depth is at most 1.
                    pair.Value.body.enableDisplay = pos.z <= 1;
                }
        }

        public override void FinalizeView()
        {
            gameObject.layer = viewGroup.layer;

            FinalizeView_Transform();

            stars.manuallyEnableFindingOfStarIDs.Clear();
            // The current selection, or the last one when nothing is selected, always has star
            // finding enabled.
            var selID = selKey != -1 ? selKey : selKeyLast;
            if (selID != -1)
                stars.manuallyEnableFindingOfStarIDs.Add(selID);

            // Passes 0 while a valid skybox is showing and 1 otherwise.
            stars.FinalizeView(skybox.IsSkyboxEnabledAndValid() ? 0f : 1f);

            constellations.FinalizeView();

            FinalizeView_ExternalBundles();
        }

        protected override void FinalizeView_Transform()
        {
            base.FinalizeView_Transform();

            // Uses the view group's space and transformScale, unlike the unit-scale space-16
            // matrix.
            transformMatrix.SetTRS(-viewPosition.GetVector(viewGroup.space), viewRotation, transformScale * Vector3.one);
        }

        protected override bool UpdateViewNearFar(View view)
        {
            // Without visible stars from StarsControl, the range comes only from manual stars that
            // are in front (z ≥ 0) and on screen; the method returns false if none qualify.
            if (stars.nearestVisibleStarDistanceZID == -1 || stars.furthestVisibleStarDistanceZID == -1)
            {
                if (manualStarIDNearFar.Count > 0)
                {
                    var visible = false;

                    var pos2 = transformMatrixSpace16.MultiplyPoint3x4(stars.data.starPositions[manualStarIDNearFar[0]]);
                    if (pos2.z >= 0 && view.camera.CheckOnScreenIgnoreZ(pos2))
                    {
                        visible = true;
                        viewNear.size = pos2.z;
                        viewNear.space = StarPositionSpace;
                        viewFar.size = pos2.z;
                        viewFar.space = StarPositionSpace;
                    }

                    // The first entry was handled above; for qualifying depths 5, 2 and 9 the
                    // result is near 2 and far 9.
                    for (int i = 1; i < manualStarIDNearFar.Count; i++)
                    {
                        pos2 = transformMatrixSpace16.MultiplyPoint3x4(stars.data.starPositions[manualStarIDNearFar[i]]);

                        if (pos2.z >= 0 && view.camera.CheckOnScreenIgnoreZ(pos2))
                        {
                            if (!visible)
                            {
                                visible = true;
                                viewNear.size = pos2.z;
                                viewNear.space = StarPositionSpace;
                                viewFar.size = pos2.z;
                                viewFar.space = StarPositionSpace;
                            }

                            if (viewNear.size > pos2.z)
                                viewNear.size = pos2.z;

                            if (viewFar.size < pos2.z)
                                viewFar.size = pos2.z;
                        }
                    }

                    return visible;
                }

                return false;
            }

            var near = stars.nearestVisibleStarDistanceZSpace16;
            var far = stars.furthestVisibleStarDistanceZSpace16;

            // Near is clamped to at least 1 in space 16.
            if (near < 1)
                near = 1;

            if (manualStarIDNearFar.Count > 0)
            {
                for (int i = 0; i < manualStarIDNearFar.Count; i++)
                {
                    var key = manualStarIDNearFar[i];
                    // Manual stars that already have a created child are skipped.
                    if (keysWithCreatedKeyChilds.Contains(key))
                        continue;

                    var pos2 = transformMatrixSpace16.MultiplyPoint3x4(stars.data.starPositions[key]);

                    if (pos2.z >= 0 && view.camera.CheckOnScreenIgnoreZ(pos2))
                    {
                        if (near > pos2.z)
                            near = pos2.z;
                        if (far < pos2.z)
                            far = pos2.z;
                    }
                }
            }

            viewNear.size = near;
            viewNear.space = StarPositionSpace;

            viewFar.size = far;
            viewFar.space = StarPositionSpace;

            // When LogDist between near and far exceeds 4 in magnitude, far is reset to near ×
            // 10000; near 2 gives far 20000.
            if (Mathf.Abs(Metrics.LogDist(viewNear, viewFar)) > 4)
            {
                viewFar.CopyFrom(viewNear);
                viewFar.size *= 10000;
            }

            return true;
        }

        public override void FinalizeStats()
        {
            stars.FinalizeStats();
            constellations.FinalizeStats();
        }

        /// <summary>
        /// Returns -1 when no StarsGroup is found.
        /// </summary>
        public static int FindStarIDFromTargetHierarchy(Target target, bool allowFindInParent = true)
        {
            if (FindStarIDFromTargetHierarchy(target, out var starsGroup, out var starID, allowFindInParent))
                return starID;
            return -1;
        }

        public static bool FindStarIDFromTargetHierarchy(Target target, out StarsGroup starsGroup, out int starID, bool allowFindInParent = true)
        {
            starsGroup = null;
            starID = -1;

            if (target != null)
            {
                // An Element target whose keyElementGroup is a StarsGroup yields its
                // keyElementKey, and a Group target that is a StarsGroup yields its group key.
                // Anything else recurses to the parent when allowed, and the recursive calls use
                // the default allowFindInParent of true.
                switch (target.GetTypeValue())
                {
                    case Element.Target.Type.Element:

                        var element = target.GetElement();
                        if (element.keyElementGroup is StarsGroup)
                        {
                            starsGroup = element.keyElementGroup as StarsGroup;
                            starID = element.keyElementKey;
                            return true;
                        }
                        else if (allowFindInParent)
                            return FindStarIDFromTargetHierarchy(target.GetParent(), out starsGroup, out starID);

                        break;
                    case Target.Type.Group:

                        if (target.GetElementGroup() is StarsGroup)
                        {
                            starsGroup = target.GetElementGroup() as StarsGroup;
                            starID = target.GetElementGroupKey();
                            return true;
                        }
                        else if (allowFindInParent)
                            return FindStarIDFromTargetHierarchy(target.GetParent(), out starsGroup, out starID);

                        break;
                }
            }

            return false;
        }

        /// <summary>
        /// Star IDs whose on-screen depths widen the near/far range in UpdateViewNearFar; excluded
        /// from serialization.
        /// </summary>
        [System.NonSerialized]
        public List<int> manualStarIDNearFar = new List<int>();
        private static List<int> starIDsInSystem = new List<int>();
    }
}
