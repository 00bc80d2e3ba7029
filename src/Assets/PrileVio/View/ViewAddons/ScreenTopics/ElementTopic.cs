/*
 * Places and scales one text label relative to a target point. A collection fills targetPosition,
 * targetDistance, targetRadius, baseScale and align, then calls UpdatePositionAndScaleFromTarget.
 * That call puts the label on the target or just above or below it, then sizes it from its depth.
 * ElementTopicGeneric adds the key its collection uses to find the label.
 */
using System;
using I2.Loc;
using DrariFen;
using DrariFen.Stars;
using TMPro;
using UnityEngine;
using UnityEngine.XR;
using Vectrosity;

namespace DrariFen.ViewAddons.ScreenTopics
{
    public class ElementTopic : MonoBehaviour
    {
        TextMeshPro _text;
        public TextMeshPro text
        {
            get
            {
                // The TextMeshPro component is looked up on first use and cached.
                if (_text == null)
                {
                    _text = this.GetComponent<TextMeshPro>();
                }

                return _text;
            }
        }

        [NonSerialized] public View view;
        [NonSerialized] public Vector3 targetPosition;
        [NonSerialized] public float targetDistance;
        [NonSerialized] public float targetRadius;
        [NonSerialized] public float baseScale = 1f;
        public enum Align
        {
            Center,
            Top,
            Bottom
        }

        [NonSerialized] public Align align = Align.Center;


        public virtual void UpdateTargetPosition()
        {

        }

        public virtual void UpdateTargetName()
        {
        }

        public virtual void UpdatePositionAndScaleFromTarget()
        {
            switch (align)
            {
                case Align.Center:
                {
                    transform.localPosition = targetPosition;
                    text.alignment = TextAlignmentOptions.Midline; // for RTL
                    break;
                }
                case Align.Top:
                case Align.Bottom:
                {
                    var radius = targetRadius;
                    var offset = GetMinOffset(view, targetDistance);
                    // The label moves out to the target radius only when
                    // PointerEvents.IsDistanceValidForStats accepts the distance; otherwise the
                    // minimum offset stays.
                    if (offset < radius)
                    {
                        if (PointerEvents.IsDistanceValidForStats(targetDistance, radius))
                        {
                            offset = radius;
                        }
                    }

                    var direction = (align == Align.Bottom ? Vector3.down : Vector3.up);
                    if (XRSettings.enabled)
                    {
                        ScreenTopicsAddon.UpdateVRCameraVectors();
                        direction = ScreenTopicsAddon.vrRotationInv * direction;
                    }

                    var offsetV = direction * offset;

                    transform.localPosition = targetPosition + offsetV;
                    text.alignment = (align == Align.Bottom ? TextAlignmentOptions.Top : TextAlignmentOptions.Bottom); // for RTL
                    break;
                }
            }

            UpdateScaleFromPosition();
        }

        protected static float GetMinOffset(View view, float distance)
        {
            // The offset grows with distance; for example hitScreenPercent 0.02, tan 0.5 and
            // distance 100 give 1, or 0.1 in XR.
            float offset = view.hitScreenPercent * view.camera.tan * distance;
            if (XRSettings.enabled)
            {
                offset *= 0.1f;
            }

            return offset;
        }

        public virtual void UpdateScaleFromPosition()
        {
            // Scale grows linearly with depth (z, or full distance in XR), which cancels the
            // perspective shrink, so the label's screen size follows baseScale alone.
            transform.localScale = Vector3.one * (baseScale * GetTopicScaleSizeOne(transform.position));
        }

        public float GetTopicScaleSizeOne(Vector3 position)
        {
            return view.camera.tan * 2 * (XRSettings.enabled ? position.magnitude : position.z);
        }
    }

    [RequireComponent(typeof(TextMeshPro))]
    public class ElementTopicGeneric<T, U> : ElementTopic
    {
        [NonSerialized] public U id;
    }
}
