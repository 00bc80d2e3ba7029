/*
 * Represents one shell of a planet structure model. SetData stores the layer data, scales the
 * object to the layer radius and builds a full sphere, one half sphere or two half spheres as
 * child PlanetStructureLayerModel objects. A DOTween animation drives openPercent from 0 to 1,
 * rotating the second half sphere from a half turn to openRotationFinal, and SetOpenPercent also
 * offsets the layer by its translation queue. SetLayer and SetLOD forward to whichever child
 * models exist.
 */
using System;
using DG.Tweening;
using UnityEngine;
using static DrariFen.PlanetStructure;

namespace DrariFen.ViewAddons.PlanetStructure
{
    public class PlanetStructureLayer : MonoBehaviour
    {
        public enum MeshType { None, SingleFullSphere, SingleHalfSphere, TwoHalfSpheres }

        [NonSerialized] public PlanetStructureModel structureModel;
        [NonSerialized] public Layer layerData;
        [NonSerialized] public MeshType meshType = MeshType.None;
        [NonSerialized] public bool groundLayer;

        /// <summary>
        /// Target angle in degrees about local Y for halfSphereB; its sign also picks the side the
        /// half turn starts from.
        /// </summary>
        public float openRotationFinal; // only one-directional
        /// <summary>
        /// Place in the opening order: each step adds 0.5 s of delay before this layer's tween.
        /// </summary>
        public int openRotationQueue;
        /// <summary>
        /// Scaled by 0.01 into the diagonal offset applied in SetOpenPercent.
        /// </summary>
        public int openTranslationQueue;

        /// <summary>
        /// 0 is closed and 1 is open, with openRotationFinal reached at 1.
        /// </summary>
        private float openPercent;
        const float openQueueStart = 0.2f;
        const float openDelayQueue = 0.5f;
        const float openDuration = 1f;

        private PlanetStructureLayerModel sphere;
        private PlanetStructureLayerModel halfSphereA;
        private PlanetStructureLayerModel halfSphereB;

        DG.Tweening.Tweener openTween;

        public void SetData(PlanetStructureModel _structureModel, Layer _layerData, float _radius, MeshType _meshType, bool _groundLayer)
        {
            structureModel = _structureModel;
            layerData = _layerData;
            meshType = _meshType;
            groundLayer = _groundLayer;

            // The radius becomes a uniform scale of this object, which the child models inherit
            // because they are parented without keeping world transforms.
            transform.localScale = Vector3.one * _radius;
            transform.localPosition = Vector3.zero;
            openRotationQueue = 0;
            openTranslationQueue = 0;
            // openPercent starts at 1 (fully open), and both queues reset to 0 until the owner
            // assigns them.
            openPercent = 1;
            openRotationFinal = 0;

            CreateLayerModels();
        }

        public void SetLayer(int layer)
        {
            gameObject.layer = layer;
            if (sphere != null)
            {
                sphere.SetLayer(layer);
            }
            if (halfSphereA != null)
            {
                halfSphereA.SetLayer(layer);
            }
            if (halfSphereB != null)
            {
                halfSphereB.SetLayer(layer);
            }
        }

        public void SetLOD(int lod)
        {
            if (sphere != null)
            {
                sphere.SetLOD(lod);
            }
            if (halfSphereA != null)
            {
                halfSphereA.SetLOD(lod);
            }
            if (halfSphereB != null)
            {
                halfSphereB.SetLOD(lod);
            }
        }

        public void TweenRestart()
        {
            // Any running tween is killed without completing, then the layer snaps to closed.
            TweenStop(false);
            SetOpenPercent(0);
            // E.g. a queue of 2 waits 0.2 + 0.5 × 2 = 1.2 s, then eases from 0 to 1 over 1 s.
            this.openTween = DOTween.To(
                () => openPercent,
                SetOpenPercent,
                openDuration,
                openDuration).SetDelay(openQueueStart + openDelayQueue * this.openRotationQueue).SetEase(Ease.InOutQuad);
        }

        public void TweenStop(bool complete)
        {
            if (this.openTween != null)
                this.openTween.Kill();
            this.openTween = null;

            if (complete)
            {
                // Completing jumps straight to the open pose.
                SetOpenPercent(1);
            }
        }

        private void SetOpenPercent(float _openPercent)
        {
            this.openPercent = _openPercent;

            if (meshType == MeshType.TwoHalfSpheres)
            {
                // E.g. an openRotationFinal of -60 starts at -180, passes -120 at 0.5 and ends at
                // -60. Mathf.Sign(0) is 1, so a final of 0 goes from 180 to 0.
                var angle = Mathf.Lerp(Mathf.Sign(openRotationFinal) * 180, openRotationFinal, this.openPercent);
                this.halfSphereB.transform.localRotation = Quaternion.AngleAxis(angle, Vector3.up);
            }

            // Offset along the XZ diagonal, e.g. a queue of 3 gives about (0.021, 0, 0.021).
            this.transform.localPosition = new Vector3(1, 0, 1).normalized * openTranslationQueue * 0.01f;
        }

        private void CreateLayerModels()
        {
            // Old children are removed first so rebuilding never stacks meshes, and MeshType.None
            // leaves none.
            ClearLayerModels();

            switch (meshType)
            {
                case MeshType.SingleFullSphere:
                    sphere = new GameObject("SphereModelFull").AddComponent<PlanetStructureLayerModel>();
                    sphere.transform.SetParent(transform, false);
                    sphere.CreateMesh(this, PlanetStructureLayerModel.MeshType.SingleSphere);
                    break;
                case MeshType.SingleHalfSphere:
                    halfSphereA = new GameObject("SphereModelHalfA").AddComponent<PlanetStructureLayerModel>();
                    halfSphereA.transform.SetParent(transform, false);
                    halfSphereA.CreateMesh(this, PlanetStructureLayerModel.MeshType.HalfSphereA);
                    break;
                case MeshType.TwoHalfSpheres:
                    halfSphereA = new GameObject("SphereModelHalfA").AddComponent<PlanetStructureLayerModel>();
                    halfSphereA.transform.SetParent(transform, false);
                    halfSphereA.CreateMesh(this, PlanetStructureLayerModel.MeshType.HalfSphereA);
                    halfSphereB = new GameObject("SphereModelHalfB").AddComponent<PlanetStructureLayerModel>();
                    halfSphereB.transform.SetParent(transform, false);
                    halfSphereB.CreateMesh(this, PlanetStructureLayerModel.MeshType.HalfSphereB);
                    break;
            }
        }

        private void ClearLayerModels()
        {
            // DestroyImmediate removes the children at once rather than at frame end, so the
            // replacements built right after never coexist with them.
            if (sphere != null)
                DestroyImmediate(sphere.gameObject);
            sphere = null;
            if (halfSphereA != null)
                DestroyImmediate(halfSphereA.gameObject);
            halfSphereA = null;
            if (halfSphereB != null)
                DestroyImmediate(halfSphereB.gameObject);
            halfSphereB = null;
        }
    }
}
