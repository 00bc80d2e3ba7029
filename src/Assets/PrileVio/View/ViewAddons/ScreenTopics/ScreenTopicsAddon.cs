/*
 * Owns the body, star, constellation and deep-sky label collections of one view and wires them to
 * it. Init gives each collection the addon and view. Register hooks UpdateTopics onto the view
 * event fired after element transforms and stats, so the active collections refresh once per view
 * update. The GetTopicFromTarget overloads map a target to the label that shows it. A per-frame
 * cache of the XR head rotation is shared by all labels for orienting and offsetting.
 */
using System;
using DrariFen;
using DrariFen.Stars;
using UnityEngine;
using UnityEngine.XR;

namespace DrariFen.ViewAddons.ScreenTopics
{
    public class ScreenTopicsAddon : ViewAddon
    {
        public float scale = 1f;
        public BodyTopics bodyTopics;
        public StarTopics starTopics;
        public ConstellationTopics constellationTopics;
        public DSOTopics dsoTopics;

        /// <summary>
        /// The base init must run first, because each collection reads view from this addon.
        /// </summary>
        public override void Init(View view)
        {
            base.Init(view);
            bodyTopics.Init(this);
            starTopics.Init(this);
            constellationTopics.Init(this);
            dsoTopics.Init(this);
        }

        /// <summary>
        /// Turns on every label collection in All mode, including every body type parameter of the
        /// body collection.
        /// </summary>
        public void EnableAllTypes()
        {
            view.addons.screenTopics.bodyTopics.gameObject.SetActive(true);
            view.addons.screenTopics.bodyTopics.enableType = ScreenTopicsAddon.EnableType.All;
            view.addons.screenTopics.bodyTopics.SetEnableTypeToAllBodyTypeParams(ScreenTopicsAddon.EnableType.All);

            view.addons.screenTopics.starTopics.gameObject.SetActive(true);
            view.addons.screenTopics.starTopics.enableType = ScreenTopicsAddon.EnableType.All;

            view.addons.screenTopics.constellationTopics.gameObject.SetActive(true);
            view.addons.screenTopics.constellationTopics.enableType = ScreenTopicsAddon.EnableType.All;

            view.addons.screenTopics.dsoTopics.gameObject.SetActive(true);
            view.addons.screenTopics.dsoTopics.enableType = ScreenTopicsAddon.EnableType.All;
        }

        /// <summary>
        /// Deactivated collections are skipped by UpdateTopics, so their labels stay hidden with
        /// them rather than being cleared.
        /// </summary>
        public void DisableAllTypes()
        {
            view.addons.screenTopics.bodyTopics.gameObject.SetActive(false);
            view.addons.screenTopics.bodyTopics.enableType = ScreenTopicsAddon.EnableType.None;
            view.addons.screenTopics.bodyTopics.SetEnableTypeToAllBodyTypeParams(ScreenTopicsAddon.EnableType.None);

            view.addons.screenTopics.starTopics.gameObject.SetActive(false);
            view.addons.screenTopics.starTopics.enableType = ScreenTopicsAddon.EnableType.None;

            view.addons.screenTopics.constellationTopics.gameObject.SetActive(false);
            view.addons.screenTopics.constellationTopics.enableType = ScreenTopicsAddon.EnableType.None;

            view.addons.screenTopics.dsoTopics.gameObject.SetActive(false);
            view.addons.screenTopics.dsoTopics.enableType = ScreenTopicsAddon.EnableType.None;
        }

        /// <summary>
        /// As DSOTopics reads it, None clears all labels, All labels the chosen set, and StatsOnly
        /// labels only hovered, pressed, selected or pinned items.
        /// </summary>
        public enum EnableType
        {
            None,
            All,
            StatsOnly
        }

        protected override void Register()
        {
            base.Register();
            // Runs after element transforms and stats are current, so labels follow this update's
            // positions.
            view.onUpdateView_AfterElementTransformsAndStats += UpdateTopics;
        }

        protected override void Unregister()
        {
            base.Unregister();
            view.onUpdateView_AfterElementTransformsAndStats -= UpdateTopics;
        }

        /// <summary>
        /// Only collections active in the hierarchy are updated.
        /// </summary>
        void UpdateTopics()
        {
            if (bodyTopics.gameObject.activeInHierarchy)
            {
                bodyTopics.UpdateTopics();
            }

            if (starTopics.gameObject.activeInHierarchy)
            {
                starTopics.UpdateTopics();
            }

            if (constellationTopics.gameObject.activeInHierarchy)
            {
                constellationTopics.UpdateTopics();
            }

            if (dsoTopics.gameObject.activeInHierarchy)
            {
                dsoTopics.UpdateTopics();
            }
        }

        /// <summary>
        /// Groups map to body or star labels; other target types return null.
        /// </summary>
        public ElementTopic GetTopicFromTarget(Element.Target target)
        {
            switch (target.GetTypeValue())
            {
                case Element.Target.Type.Element:
                    return GetTopicFromTarget(target.GetElement());
                case Element.Target.Type.Group:
                    return GetTopicFromTarget(target.GetElementGroup(), target.GetElementGroupKey());
            }

            return null;
        }

        public ElementTopic GetTopicFromTarget(Element.TargetIncludingConstellation target)
        {
            switch (target.GetTypeValue())
            {
                case Element.Target.Type.Element:
                {
                    // A constellation target resolves through the constellation collection by its
                    // id before any element lookup.
                    if (target.IsConstellation())
                    {
                        return constellationTopics.GetTopicID(target.GetConstellationID());
                    }

                    return GetTopicFromTarget(target.GetElement());
                }
                case Element.Target.Type.Group:
                    return GetTopicFromTarget(target.GetElementGroup(), target.GetElementGroupKey());
            }

            return null;
        }

        /// <summary>
        /// Body labels are tried first, then star labels when the group is the star collection's
        /// group; otherwise null.
        /// </summary>
        ElementTopic GetTopicFromTarget(ElementGroup elementGroup, int elementGroupKey)
        {
            var topic = bodyTopics.GetTopicID(elementGroup, elementGroupKey);
            if (topic != null)
            {
                return topic;
            }

            if (elementGroup == starTopics.starsGroup)
            {
                return starTopics.GetTopicID(elementGroupKey);
            }

            return null;
        }

        /// <summary>
        /// Lookup order is body, then deep-sky object, then the element's key group; a body without
        /// a label falls through to the later checks.
        /// </summary>
        private ElementTopic GetTopicFromTarget(Element element)
        {
            ElementTopic topic = null;
            if (element.body != null)
            {
                topic = bodyTopics.GetTopicID(element.body);
                if (topic != null)
                {
                    return topic;
                }
            }

            if (element.dso != null)
            {
                return dsoTopics.GetTopicID(element.dso);
            }

            if (element.keyElementGroup != null)
            {
                return GetTopicFromTarget(element.keyElementGroup, element.keyElementKey);
            }

            return null;
        }

        /// <summary>
        /// The XR head rotation cached for the current frame, with its inverse and both rotated up
        /// vectors.
        /// </summary>
        public static Quaternion vrRotation;
        public static Quaternion vrRotationInv;
        public static Vector3 vrRotationUp;
        public static Vector3 vrRotationUpInv;
        public static int vrRotationUpdateTime = 0;

        public static void UpdateVRCameraVectors()
        {
            // Calls made in the same frame reuse the cached values and skip recomputation.
            if (vrRotationUpdateTime == Time.frameCount)
            {
                return;
            }

            vrRotationUpdateTime = Time.frameCount;

            vrRotation = InputTracking.GetLocalRotation(XRNode.CenterEye);
            // The inverse turns head-space directions such as label offsets into the labels'
            // frame.
            vrRotationInv = Quaternion.Inverse(vrRotation).normalized;
            vrRotationUp = (vrRotation * Vector3.up).normalized;
            vrRotationUpInv = (vrRotationInv * Vector3.up).normalized;
        }
    }
}
