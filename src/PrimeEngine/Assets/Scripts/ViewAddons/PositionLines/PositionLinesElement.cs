/*
 * Draws an animated two-segment guide for one sky target, plus a particle at its tip. The ground
 * leg runs from the element's origin across the local y = 0 plane, and the second leg rises to
 * points[2], the negated unit direction of the target position. Init copies the target and picks
 * materials, and AttachToView derives the view-space target and ground positions that
 * UpdateViewNearFar turns into depth bounds. Each frame, FinalizeView fades showPercent, grows the
 * segments, registers screen labels past half visibility, places the particle and tests the
 * pointer, and FinalizeStats then draws. Once hidden and fully faded, the element asks its control
 * to release it, and ClearLineElement undoes its registrations so it can be pooled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

using DrariFen.DeepSpace;
using DrariFen.ViewAddons.ScreenTopics;
using DrariFen.Stars;

namespace DrariFen.ViewAddons.PositionLines
{
    public class PositionLinesElement : Element
    {
        private PositionLinesAddon control;
        /// <summary>
        /// Filled through CopyFrom in Init rather than by keeping the caller's instance.
        /// </summary>
        [NonSerialized] public PositionLinesAddon.LineTarget lineTarget = new PositionLinesAddon.LineTarget();
        private Vector3 lineTargetPositionM16;
        /// <summary>
        /// World-space position of the tip, set in FinalizeView_Transform and used by the pointer
        /// hit test in FinalizeView.
        /// </summary>
        private Vector3 lineTargetPositionTransform;
        /// <summary>
        /// View-space position of the target point and of its ground point (y zeroed), both rebuilt
        /// in every AttachToView.
        /// </summary>
        MSpace lineTargetViewPosition = new MSpace();
        MSpace lineGroundViewPosition = new MSpace();
        /// <summary>
        /// Set from outside: while true, showPercent rises toward 1, and while false it falls
        /// toward 0.
        /// </summary>
        [NonSerialized] public bool lineTargetVisible;
        /// <summary>
        /// Last non-null view, so ClearLineElement can still unregister labels after the element
        /// has left its view.
        /// </summary>
        View viewLast;
        List<MSpace> linePointsViewPosition = new List<MSpace>();
        Vector3[] points = new Vector3[3];  // 0: ground; 1: plane of target; 2: target
        VectorLine[] lines;
        /// <summary>
        /// Reveal progress from 0 to 1. It scales the line length, the line alpha and the particle
        /// size, and a value of 0 together with lineTargetVisible false gets the element released.
        /// </summary>
        [NonSerialized] public float showPercent = 0f;
        ModelParticle particle;
        Material materialDef;
        Material materialSel;
        /// <summary>
        /// Dirty flag for UpdateLinePoints, which clears it only once the lines exist, so a request
        /// made before the lines are created is kept.
        /// </summary>
        bool updateLinePoints;

        public void Init(PositionLinesAddon _control, PositionLinesAddon.LineTarget _lineTarget, View _view)
        {
            control = _control;
            lineTarget.CopyFrom(_lineTarget);
            viewLast = _view;

            // The id and the GameObject name derive from the target id, and the VectorLine names
            // are built from this id.
            id = "PositionLine_" + lineTarget.target.GetID();
            gameObject.name = id;
            // The element's radius is the target's offset.
            radius.CopyFrom(lineTarget.position);
            includeParentRotation = _view.target.includeFocusRotation;

            UpdatePoints();

            // Types other than Star, StarGeneric and Messier leave materialDef unset.
            switch (lineTarget.type)
            {
                case PositionLinesAddon.LineTarget.Type.Star:
                case PositionLinesAddon.LineTarget.Type.StarGeneric:
                    materialDef = control.materialTypeStar;
                    break;
                case PositionLinesAddon.LineTarget.Type.Messier:
                    materialDef = control.materialTypeMessier;
                    break;
            }
            materialSel = control.materialSel;
        }

        /// <summary>
        /// Rebuilds the three local line points from the target direction and marks the line
        /// geometry dirty.
        /// </summary>
        private void UpdatePoints()
        {
            // With parent rotation included, the direction is rotated by the inverse of the parent
            // element's rotation, cancelling that rotation in this element's local frame.
            if (includeParentRotation)
            {
                var element = parentTarget.GetElementOrCreatedGroupKeyElement();
                points[2] = (Quaternion.Inverse(element.rotation) * -(lineTarget.position.vector.normalized));
            }
            else
            {
                points[2] = -(lineTarget.position.vector.normalized);
            }
            // Ground point is the tip dropped to y = 0, e.g. a tip of (0.6, 0.8, 0) gives (0.6, 0,
            // 0).
            points[1] = new Vector3(points[2].x, 0, points[2].z);
            points[0] = Vector3.zero;

            updateLinePoints = true;
        }

        public override void AttachToView(ref List<Element> __elements, ref List<Element> __lightSources, View __view, Target __from, MSpace __fromViewPosition, Quaternion __fromViewRotation, MSpace __fromPosition, Quaternion __addRotation, bool __attachAllowed, Action<View> __callOnViewPositionAndRotationReady = null)
        {
            // Points depend on includeParentRotation, so a change on the view target recomputes
            // them before attaching.
            if (includeParentRotation != __view.target.includeFocusRotation)
            {
                includeParentRotation = __view.target.includeFocusRotation;
                UpdatePoints();
            }
            // Attachment is always allowed here, whatever __attachAllowed says.
            base.AttachToView(ref __elements, ref __lightSources, __view, __from, __fromViewPosition, __fromViewRotation, __fromPosition, __addRotation, true, __callOnViewPositionAndRotationReady);

            // Both positions start from this element's view position, then add the target offset
            // rotated into view space (and un-rotated by the parent when parent rotation is
            // included). The ground variant zeroes y but keeps the target's space.
            lineTargetViewPosition.CopyFrom(viewPosition);
            lineGroundViewPosition.CopyFrom(viewPosition);
            if (includeParentRotation)
            {
                var element = parentTarget.GetElementOrCreatedGroupKeyElement();
                lineTargetViewPosition.AddVectorRotated(lineTarget.position, viewRotation * Quaternion.Inverse(element.rotation));
                lineGroundViewPosition.AddVectorRotated(new Vector3(lineTarget.position.vector.x, 0, lineTarget.position.vector.z), lineTarget.position.space, viewRotation * Quaternion.Inverse(element.rotation));
            }
            else
            {
                lineTargetViewPosition.AddVectorRotated(lineTarget.position, viewRotation);
                lineGroundViewPosition.AddVectorRotated(new Vector3(lineTarget.position.vector.x, 0, lineTarget.position.vector.z), lineTarget.position.space, viewRotation);
            }

            // Only non-null views are remembered, so viewLast keeps the last real view.
            if (view != null)
                viewLast = view;
        }

        /// <summary>
        /// Computes viewNear and viewFar from the depths of the origin, ground and target points,
        /// and returns false when the element should be skipped.
        /// </summary>
        protected override bool UpdateViewNearFar(View view)
        {
            // Reuses the three list slots after the first call instead of allocating a new list.
            if (linePointsViewPosition.Count != 3)
            {
                linePointsViewPosition = new List<MSpace> { viewPosition, lineGroundViewPosition, lineTargetViewPosition };
            }
            else
            {
                linePointsViewPosition[0] = viewPosition;
                linePointsViewPosition[1] = lineGroundViewPosition;
                linePointsViewPosition[2] = lineTargetViewPosition;
            }
            // Each point is tested negated; if none passes CheckOnScreen, there is nothing to draw
            // for this view.
            if (!view.camera.CheckOnScreen(-linePointsViewPosition[0].vector) &&
                !view.camera.CheckOnScreen(-linePointsViewPosition[1].vector) &&
                !view.camera.CheckOnScreen(-linePointsViewPosition[2].vector))
            {
                return false;
            }

            // Ascending depth puts the nearest point at [0] and the farthest at [2]; e.g. depths
            // 5, 8 and 12 give near 4.5 and far 13.2.
            linePointsViewPosition.Sort(ViewDistComparer);

            viewNear.size = -linePointsViewPosition[0].vector.z * 0.9f;
            viewFar.size = -linePointsViewPosition[2].vector.z * 1.1f;
            viewNear.space = linePointsViewPosition[0].space;
            viewFar.space = linePointsViewPosition[2].space;

            // The farthest point has no positive depth, so every point lies behind the viewer.
            if (viewFar.size <= 0)
                return false;
            // The nearest point is behind the viewer, so near takes far's size with its space
            // lowered by 4.
            if (viewNear.size <= 0)
            {
                viewNear.CopyFrom(viewFar);
                viewNear.space -= 4;
            }

            return true;
        }

        /// <summary>
        /// Orders positions by depth (-z), converting both to the space halfway between them when
        /// their spaces differ.
        /// </summary>
        public static int ViewDistComparer(MSpace position0, MSpace position1)
        {
            float mag0;
            float mag1;
            if (position0.space == position1.space)
            {
                mag0 = -position0.vector.z;
                mag1 = -position1.vector.z;
            }
            else
            {
                var space = (position0.space + position1.space) / 2;
                mag0 = -position0.GetVector(space).z;
                mag1 = -position1.GetVector(space).z;
            }

            if (mag0 < mag1)
                return -1;
            else if (mag0 > mag1)
                return 1;
            else
                return 0;
        }

        public override void BeforeAttachToViewIncludingChilds(View view)
        {
            // Neither visible nor still fading out, so the element hands itself back to its
            // control.
            if (!lineTargetVisible && showPercent == 0)
            {
                control.ClearLineElement(this);
            }

            base.BeforeAttachToViewIncludingChilds(view);
        }

        public override void FinalizeView()
        {
            // handle model lines
            if (points[0] != points[2])
            {
                // Width follows the control's width times the view's DPI scale and is refreshed
                // every frame.
                float lineWidth = control.lineWidth * control.view.lineDPIScreenScale;
                if (lines == null)
                {
                    // Line [0] is the ground leg and line [1] is the vertical leg. Fresh lines
                    // hold only zero points, hence the dirty flag.
                    lines = new VectorLine[2];
                    for (int i = 0; i < 2; i++)
                    {
                        lines[i] = new VectorLine(id + "_" + i, new List<Vector3> { Vector3.zero, Vector3.zero }, lineWidth, LineType.Discrete, Joins.None);
                        lines[i].drawTransform = transform;
                    }
                    updateLinePoints = true;
                }
                else
                {
                    for (int i = 0; i < 2; i++)
                    {
                        lines[i].lineWidth = lineWidth;
                    }
                }
            }
            else
            {
                // Reached only when points[2] is zero, i.e. when the target position normalizes to
                // a zero vector.
                if (lines != null)
                {
                    for (int i = 0; i < lines.Length; i++)
                        VectorLine.Destroy(ref lines[i]);
                }
                lines = null;
            }

            // Progress changes by 1/lineShowDuration per second; e.g. a 0.5 s duration at 60 fps
            // moves about 0.033 per frame and takes 30 frames.
            if (lineTargetVisible)
            {
                if (showPercent < 1f)
                {
                    showPercent = Mathf.Clamp01(showPercent + Time.deltaTime / control.lineShowDuration);
                    updateLinePoints = true;
                }
            }
            else
            {
                if (showPercent > 0)
                {
                    showPercent = Mathf.Clamp01(showPercent - Time.deltaTime / control.lineShowDuration);
                    updateLinePoints = true;
                }
            }
            if (updateLinePoints)
                UpdateLinePoints();

            // Labels are registered above half visibility and cleared below, keyed by this element
            // so ClearLineElement can remove exactly its own.
            switch (lineTarget.type)
            {
                case PositionLinesAddon.LineTarget.Type.Star:
                    if (showPercent > 0.5f)
                        view.addons.screenTopics.starTopics.AddStarIDManual(this, lineTarget.target.GetElementGroupKey());
                    else
                        view.addons.screenTopics.starTopics.ClearStarIDsManual(this);
                    break;
                case PositionLinesAddon.LineTarget.Type.StarGeneric:
                    // StarGeneric prefers the element's body label. Failing that, a Group target
                    // falls back to a star label, and any other target clears both kinds.
                    var element0 = lineTarget.target.GetElementOrCreatedGroupKeyElement();
                    if (element0 != null)
                    {
                        if (showPercent > 0.5f)
                            view.addons.screenTopics.bodyTopics.AddBodyIDManual(this, element0.id);
                        else
                            view.addons.screenTopics.bodyTopics.ClearBodyIDsManual(this);
                    }
                    else if (lineTarget.target.GetTypeValue() == Target.Type.Group)
                    {
                        if (showPercent > 0.5f)
                            view.addons.screenTopics.starTopics.AddStarIDManual(this, lineTarget.target.GetElementGroupKey());
                        else
                            view.addons.screenTopics.starTopics.ClearStarIDsManual(this);
                    }
                    else
                    {
                        view.addons.screenTopics.bodyTopics.ClearBodyIDsManual(this);
                        view.addons.screenTopics.starTopics.ClearStarIDsManual(this);
                    }
                    break;
                case PositionLinesAddon.LineTarget.Type.Messier:
                    var dso = lineTarget.target.GetElement().dso;
                    // ReenableIDs gets true above half visibility and false below, matching the
                    // label switch.
                    view.addons.dsoEnabler.ReenableIDs(dso.id, showPercent > 0.5f);
                    if (showPercent > 0.5f)
                        view.addons.screenTopics.dsoTopics.AddDSOManual(this, dso);
                    else
                        view.addons.screenTopics.dsoTopics.ClearDSOManual(this);
                    break;
            }

            // handle target particle
            if (particle == null)
            {
                // Created once, and it must exist before FinalizeView_Transform, which
                // dereferences it.
                particle = Instantiate(Prefabs.A.particle, transform);
                particle.name = "Particle";
                particle.magnitude.minBrightness = 1f;
            }

            FinalizeView_Transform();
            FinalizeView_Layer();

            // check pointer
            if (control.findPointerStar)
            {
                if (view.pointerEvents.listeningElements)
                {
                    var posCursor = view.pointerEvents.position;
                    var hitPercent = 0f;

                    // Pixel distance divided by Screen.height is a fraction of screen height; e.g.
                    // 25 px on a 1000 px screen is 0.025, which with hitScreenPercent 0.05 gives
                    // hitPercent 0.5.
                    var distCursor = Vector3.Distance((Vector2)viewGroup.camera.WorldToScreenPoint(lineTargetPositionTransform), posCursor) / Screen.height;
                    if (distCursor <= view.hitScreenPercent)
                    {
                        hitPercent = 1f - (distCursor / view.hitScreenPercent);
                        view.pointerEvents.ProcessElementHit(lineTarget.target, hitPercent);
                    }
                }
            }
        }

        protected override void FinalizeView_Transform()
        {
            base.FinalizeView_Transform();
            // A zero scale from the base is replaced by 1, keeping the particle scale division
            // below finite.
            if (_transformScale == 0f)
            {
                _transformScale = 1f;
                viewTransform.localScale = Vector3.one * _transformScale;
            }

            var stars = view.elementsAll.starsGroup;

            // The tip is converted to world space here for the pointer test in FinalizeView.
            lineTargetPositionTransform = transform.localToWorldMatrix.MultiplyPoint(points[2]);
            lineTargetPositionM16 = lineTargetViewPosition.GetVector(16);

            // Absolute magnitude comes from the star catalogue for Star, from the body for
            // StarGeneric elements (or the catalogue for groups), and from the DSO data for
            // Messier.
            switch (lineTarget.type)
            {
                case PositionLinesAddon.LineTarget.Type.Star:
                    var absmagStar = lineTarget.target.GetElementGroupKey();
                    particle.magnitude.absMag = stars.stars.data.starAbsMags[absmagStar];
                    break;
                case PositionLinesAddon.LineTarget.Type.StarGeneric:
                    var element = lineTarget.target.GetElementOrCreatedGroupKeyElement();
                    if (element != null)
                        particle.magnitude.absMag = element.body.absMag;
                    else if (lineTarget.target.GetTypeValue() == Target.Type.Group)
                        particle.magnitude.absMag = stars.stars.data.starAbsMags[lineTarget.target.GetElementGroupKey()];
                    break;
                case PositionLinesAddon.LineTarget.Type.Messier:
                    var dsoData = lineTarget.target.GetElement().dso;
                    particle.magnitude.absMag = dsoData.absMag;
                    break;
            }
            particle.transform.localPosition = points[2];
            particle.magnitude.FinalizeTransform(view, lineTargetViewPosition, viewGroup.space);

            // Dividing by transformScale cancels the element's own scale, and showPercent 0
            // shrinks the particle to nothing, so it grows with the line.
            particle.transform.localScale = control.particleScale * showPercent / transformScale * particle.transform.localScale;
        }

        protected override void FinalizeView_Layer()
        {
            gameObject.layer = viewGroup.layer;
            particle.gameObject.layer = viewGroup.layer;
        }

        public override void FinalizeStats()
        {
            if (lines != null)
            {
                // 3D lines are drawn with the view group's camera.
                VectorLine.SetCamera3D(viewGroup.camera);
                foreach (var line in lines)
                {
                    DrawLines();
                }
            }
        }

        /// <summary>
        /// Grows the two segments along a path whose total length is split by the leg lengths. E.g.
        /// for a tip of (0.6, 0.8, 0), the legs are 0.6 and 0.8, so perc0 ≈ 0.43. A showPercent of
        /// 0.2 ends the line at (0.28, 0, 0), and 0.7 ends it at about (0.6, 0.38, 0).
        /// </summary>
        private void UpdateLinePoints()
        {
            if (lines == null)
                return;

            updateLinePoints = false;

            var dist0 = Vector3.Distance(points[0], points[1]);
            var dist1 = Vector3.Distance(points[1], points[2]);
            var distTotal = dist0 + dist1;
            var perc0 = dist0 / distTotal;
            var perc1 = dist1 / distTotal;
            // Before the corner, the vertical leg is collapsed onto the moving end point so it
            // draws nothing.
            if (showPercent < perc0)
            {
                var pLine = Vector3.Lerp(points[0], points[1], showPercent / perc0);
                lines[0].points3[0] = points[0];
                lines[0].points3[1] = pLine;
                lines[1].points3[0] = pLine;
                lines[1].points3[1] = pLine;
            }
            else if (showPercent < 1)
            {
                var pLine = Vector3.Lerp(points[1], points[2], (showPercent - perc0) / perc1);
                lines[0].points3[0] = points[0];
                lines[0].points3[1] = points[1];
                lines[1].points3[0] = points[1];
                lines[1].points3[1] = pLine;
            }
            else
            {
                lines[0].points3[0] = points[0];
                lines[0].points3[1] = points[1];
                lines[1].points3[0] = points[1];
                lines[1].points3[1] = points[2];
            }
        }

        /// <summary>
        /// Returns the element to the pool: renames and deactivates it, removes its labels and DSO
        /// re-enable from the last view, destroys its lines and detaches it.
        /// </summary>
        public void ClearLineElement()
        {
            gameObject.name = "PositionLine_PoolItem";

            gameObject.SetActive(false);

            if (viewLast != null)
            {
                switch (lineTarget.type)
                {
                    case PositionLinesAddon.LineTarget.Type.Star:
                        viewLast.addons.screenTopics.starTopics.ClearStarIDsManual(this);
                        break;
                    case PositionLinesAddon.LineTarget.Type.StarGeneric:
                        viewLast.addons.screenTopics.bodyTopics.ClearBodyIDsManual(this);
                        viewLast.addons.screenTopics.starTopics.ClearStarIDsManual(this);
                        break;
                    case PositionLinesAddon.LineTarget.Type.Messier:
                        var dso = lineTarget.target.GetElement().dso;
                        viewLast.addons.dsoEnabler.ReenableIDs(dso.id, false);
                        viewLast.addons.screenTopics.dsoTopics.ClearDSOManual(this);
                        break;
                }
            }

            if (lines != null)
            {
                for (int i = 0; i < lines.Length; i++)
                    VectorLine.Destroy(ref lines[i]);
            }
            lines = null;
            // Reset so a reused element fades in from zero.
            showPercent = 0f;

            ClearParent();
        }

        public void DrawLines()
        {
            // Hover or selection switches to the selection material and raises the alpha below.
            bool isOver = lineTarget.target.EqualsCountingWithCreatedGroupChild(view.pointerEvents.GetElementOver());
            bool isSelected = lineTarget.target.EqualsCountingWithCreatedGroupChild(view.pointerEvents.GetElementSel());
            Material material = isSelected || isOver ? materialSel : materialDef;

            Vector3[] points =
                {
                    transform.localToWorldMatrix.MultiplyPoint(this.points[0]),
                    transform.localToWorldMatrix.MultiplyPoint(this.points[1]),
                    transform.localToWorldMatrix.MultiplyPoint(this.points[2])
                };
            // Plane through the origin point, with the vertical leg's world direction as its
            // normal.
            var plane = new Plane(points[2] - points[1], points[0]);
            var pointPlane = plane.ClosestPointOnPlane(Vector3.zero);
            // 0 when that leg is parallel to world up and 1 when it lies horizontal in world
            // space.
            var planePercFlat = 1 - Mathf.Abs(Vector3.Dot(plane.normal, Vector3.up));
            // pointPlane is the world origin projected onto the plane. The dot product compares
            // the direction from it to points[0] with the direction from the ground point to
            // points[0], mapped from -1..1 to 0..1.
            var planePercTarget = (Vector3.Dot((points[0] - pointPlane).normalized, (points[0] - points[1]).normalized) + 1f) / 2f;

            // The eased reveal 1-(1-s)^2 (e.g. s 0.5 gives 0.75) multiplies an alpha that is
            // blended from back to front by planePercTarget and toward alphaOnTop by
            // planePercFlat.
            var alpha = (float)(1 - Math.Pow((1 - showPercent), 2)) * Mathf.Lerp(Mathf.Lerp(control.alphaOnPlaneBack, control.alphaOnPlaneFront, planePercTarget), control.alphaOnTop, planePercFlat);
            var alphaLine = Mathf.Lerp(control.alphaLineHorizontal, control.alphaLineVertical, planePercFlat);
            // The two legs use opposite blends between the horizontal and vertical line alpha.
            var alphaLineInverse = Mathf.Lerp(control.alphaLineHorizontal, control.alphaLineVertical, 1 - planePercFlat);

            // Highlighted lines become fully opaque overall, with each leg's alpha moved halfway
            // to 1.
            if (isSelected || isOver)
            {
                alpha = 1f;
                alphaLine = Mathf.Lerp(alphaLine, 1f, 0.5f);
                alphaLineInverse = Mathf.Lerp(alphaLineInverse, 1f, 0.5f);
            }

            for (int i = 0; i < lines.Length; i++)
            {
                if (lines[i].layer != viewGroup.layer)
                    lines[i].layer = viewGroup.layer;
                lines[i].material = material;
                lines[i].texture = control.material.mainTexture;
                lines[i].color = (Color32)new Color(1f, 1f, 1f, (i == 0 ? alphaLine : alphaLineInverse) * alpha);
                lines[i].Draw3D();
            }
        }
    }
}
