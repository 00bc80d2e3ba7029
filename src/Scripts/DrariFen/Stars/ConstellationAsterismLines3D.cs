/*
 * Draws constellation stick figures as 3D Vectrosity lines, one discrete VectorLine per
 * constellation, built from pairs of star positions that the shared ConstellationsControl looks
 * up. The view near and far bounds come from the nearest and furthest line-star distances to the
 * origin. FinalizeStats creates the lines lazily, then on each call culls each constellation with
 * an on-screen sphere test, picks a highlight or default material, and draws or hides the line.
 * Lines are destroyed on disable or when enableType is None, and are rebuilt on the next
 * FinalizeStats. Attachment depends on the 2D-to-3D switch flags and distance.
 */
using DrariFen;
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;


namespace DrariFen.Stars
{
    public class ConstellationAsterismLines3D : Element
    {
        /// <summary>
        /// Supplies constellation data, star positions, enable flags and the hovered, pressed and
        /// selected constellation IDs.
        /// </summary>
        public ConstellationsControl constellations;
        public Material material;
        public Color colorDesktop = Color.white;
        public Color colorMobile = Color.white;
        public Color colorSel = Color.white;
        /// <summary>
        /// Multiplies the alpha of both tint colors, but only when CreateLines builds the
        /// materials.
        /// </summary>
        public float opacity = 1.0f;
        /// <summary>
        /// Scaled by view.lineDPIScreenScale before use, in CreateLines and again on every
        /// FinalizeStats.
        /// </summary>
        public float lineWidth = 2.5f;

        /// <summary>
        /// Always returns colorDesktop. It is the tint of the default material.
        /// </summary>
        public Color color
		{
            get
            {
                return colorDesktop;
            }
        }

        /// <summary>
        /// Private copies of material, tinted separately for the default and highlighted states.
        /// </summary>
        private Material materialDef;
        private Material materialSel;
        /// <summary>
        /// Indexed in the same order as constellations.data.constellations. Null until CreateLines
        /// runs and again after DestroyLines.
        /// </summary>
        private VectorLine[] lines;
        private bool realNearFarInitDone = false;
        private bool linesCreated = false;

        /// <summary>
        /// Sizes in space 16 of the nearest and furthest star used by any constellation line,
        /// measured from the origin.
        /// </summary>
        private MDist nearestStarDistance = new MDist();
        private MDist furthestStarDistance = new MDist();

        /// <summary>
        /// Scans every line star key, skipping -1 separators, and keeps the minimum and maximum
        /// squared magnitude, taking the square root only at the end. For example, stars at squared
        /// distances 9 and 25 give sizes 3 and 5. With no valid keys, nearest stays at
        /// sqrt(float.MaxValue) and furthest stays at 0.
        /// </summary>
        private void InitRealNearFar()
        {
            if (realNearFarInitDone)
                return;
            realNearFarInitDone = false;
            float nearestSqrDist = float.MaxValue;
            float furthestSqrDist = 0f;
            foreach (Constellation cons in constellations.data.constellations)
            {
                foreach (int starKey in cons.lineStarPositionKeys)
                {
                    if (starKey == -1)
                        continue;
                    Vector3 starPos = constellations.starsGroup.stars.data.starPositions[starKey];
                    float curSqrDist = starPos.sqrMagnitude;
                    if (nearestSqrDist > curSqrDist)
                        nearestSqrDist = curSqrDist;
                    if (furthestSqrDist < curSqrDist)
                        furthestSqrDist = curSqrDist;
                }
            }
            nearestStarDistance.size = Mathf.Sqrt(nearestSqrDist);
            nearestStarDistance.space = 16;
            furthestStarDistance.size = Mathf.Sqrt(furthestSqrDist);
            furthestStarDistance.space = 16;
        }

        /// <summary>
        /// Far is the viewer distance plus the furthest star distance, an upper bound for any line
        /// star. For example, with nearest 3 and furthest 5, a viewer at 2 gets near 3-2=1 and far
        /// 7. A viewer at 10 gets near 10-5=5 and far 15. Between the two spheres, near is a copy
        /// of far with space lowered by 3. Near is then converted into far's space.
        /// </summary>
        protected override bool UpdateViewNearFar(View view)
        {
            InitRealNearFar();
            viewFar.CopyFrom(viewPosition);
            viewFar.AddDist(furthestStarDistance);
            viewFar.NormalizeSpace();
            if (viewPosition < furthestStarDistance)
            {
                if (viewPosition < nearestStarDistance)
                {
                    viewNear.CopyFrom(nearestStarDistance);
                    viewNear.SubDist(viewPosition);
                }
                else
                {
                    viewNear.CopyFrom(viewFar);
                    viewNear.space -= 3;
                }
            }
            else
            {
                viewNear.CopyFrom(viewPosition);
                viewNear.SubDist(furthestStarDistance);
            }
            viewNear.ConvertSpace(viewFar.space);
            return CheckOnScreen(view, viewPosition, furthestStarDistance);
        }

        /// <summary>
        /// Resets linesCreated through DestroyLines, so FinalizeStats rebuilds the lines later.
        /// </summary>
        private void OnDisable()
        {
            DestroyLines();
        }

        /// <summary>
        /// Each adjacent key pair in which neither key is -1 adds two points, which
        /// LineType.Discrete draws as one segment, so a -1 breaks the figure. For example, keys
        /// [4,7,-1,2,9] yield the segments (4,7) and (2,9).
        /// </summary>
        private void CreateLines()
        {
            if (linesCreated)
                return;
            // Set before building, so repeated calls return at once until DestroyLines clears the
            // flag.
            linesCreated = true;
            lines = new VectorLine[constellations.data.constellations.Length];
            materialDef = new Material(material);
            materialSel = new Material(material);
            materialDef.SetColor("_TintColor", new Color(color.r, color.g, color.b, color.a * opacity));
            materialSel.SetColor("_TintColor", new Color(colorSel.r, colorSel.g, colorSel.b, colorSel.a * opacity));
            float width = lineWidth * view.lineDPIScreenScale;
            for (int c = 0; c < constellations.data.constellations.Length; c++)
            {
                List<Vector3> points = new List<Vector3>();
                List<int> linePositionKeys = constellations.data.constellations[c].lineStarPositionKeys;
                for (int p = 1; p < linePositionKeys.Count; p++)
                {
                    if (linePositionKeys[p - 1] != -1 && linePositionKeys[p] != -1)
                    {
                        points.Add(constellations.starsGroup.stars.data.starPositions[linePositionKeys[p - 1]]);
                        points.Add(constellations.starsGroup.stars.data.starPositions[linePositionKeys[p]]);
                    }
                }
                VectorLine line = new VectorLine("Con_Line_" + constellations.data.constellations[c].nameLatin, points, width, LineType.Discrete, Joins.None);
                // The points are in star space, so drawing goes through this object's transform.
                line.drawTransform = transform;
                lines[c] = line;
            }
        }

        /// <summary>
        /// Destroys each line by ref and drops the array. It does nothing when the lines were never
        /// built.
        /// </summary>
        private void DestroyLines()
        {
            if (!linesCreated)
                return;
            linesCreated = false;
            for (int l = 0; l < lines.Length; l++)
            {
                VectorLine.Destroy(ref lines[l]);
            }
            lines = null;
        }


        public override void BeforeAttachToViewIncludingChilds(View view)
        {
            base.BeforeAttachToViewIncludingChilds(view);
            // The element is active only when asterism lines and the 2D-to-3D switch are both
            // enabled.
            enableElement = constellations.enableAsterismLines && constellations.enableLinesAsterisSwitch2DTo3D;
        }

        public override void AttachToView(ref List<Element> __elements, ref List<Element> __lightSources, View __view, Target __from, MSpace __fromViewPosition, Quaternion __fromViewRotation, MSpace __fromPosition, Quaternion __addRotation, bool __attachAllowed, System.Action<View> __callOnViewPositionAndRotationReady = null)
        {
            base.AttachToView(ref __elements, ref __lightSources, __view, __from, __fromViewPosition, __fromViewRotation, __fromPosition, __addRotation, __attachAllowed, __callOnViewPositionAndRotationReady);
            // The 3D lines are detached while viewPosition is below
            // linesAsterisSwitch2DTo3DDistance, even though base attached them.
            if (view != null && constellations.enableLinesAsterisSwitch2DTo3D && viewPosition < constellations.linesAsterisSwitch2DTo3DDistance)
				DetachFromView();
        }

        public override void FinalizeStats()
        {
            // With EnableType.None the lines are freed and nothing is drawn.
            if (constellations.enableType == ConstellationsControl.EnableType.None)
            {
                DestroyLines();
                return;
            }
            // Runs before the hovered, pressed and selected IDs below are read, and before
            // CreateLines.
            constellations.FinalizeStats();
            CreateLines();
            gameObject.layer = viewGroup.layer;
            int overConstellationID = constellations.constellationIDOver;
            int downConstellationID = constellations.constellationIDDown;
            int selConstellationID = constellations.constellationIDSel;

            // Must be set before any Draw3D call in the loop.
            VectorLine.SetCamera3D(viewGroup.camera);
            // When the viewer's size in space 16 is below 1, culling uses the precomputed apparent
            // center and radius, rotated only. Otherwise the space-16 center is offset by the
            // negated view position.
            bool meter16PositionCalc = viewPosition.GetSize(16) < 1f;
            Vector3 viewPositionMeter16 = -viewPosition.GetVector(16);
            float width = lineWidth * view.lineDPIScreenScale;
            for (int c = 0; c < lines.Length; c++)
            {
                VectorLine linePtr = lines[c];
                Constellation consData = constellations.data.constellations[c];
                bool check;
                if (meter16PositionCalc)
                {
                    Vector3 center = viewRotation * consData.lineStarsApparentCenter;
                    check = view.camera.CheckOnScreen(center, consData.lineStarsApparentRadius);
                }
                else
                {
                    Vector3 center = viewPositionMeter16 + viewRotation * consData.lineStarsCenterM16;
                    check = view.camera.CheckOnScreen(center, consData.lineStarsRadiusM16);
                }
                if (check)
                {
                    bool isOver = consData.id == overConstellationID;
                    bool isDown = consData.id == downConstellationID;
                    bool isSel = consData.id == selConstellationID;
                    bool isOverDownOrSel = isOver || isDown || isSel;
                    // EnableType.All draws every visible constellation. StatsOnly draws only the
                    // hovered, pressed or selected one. Everything else falls to the hide branch
                    // through check = false.
                    if (constellations.enableType == ConstellationsControl.EnableType.All || (constellations.enableType == ConstellationsControl.EnableType.StatsOnly && isOverDownOrSel))
                    {
                        // Each property is written only when it differs, so unchanged lines are
                        // not touched.
                        if (!linePtr.active)
                            linePtr.active = true;
                        if (linePtr.rectTransform != null && !linePtr.rectTransform.gameObject.activeSelf)
                            linePtr.rectTransform.gameObject.SetActive(true);
                        if (linePtr.layer != gameObject.layer)
                            linePtr.layer = gameObject.layer;
                        // Hovered or selected constellations get the highlight material; a
                        // pressed-only constellation keeps the default.
                        linePtr.material = (consData.id == overConstellationID || consData.id == selConstellationID) ? materialSel : materialDef;
                        linePtr.texture = material.mainTexture;
                        linePtr.lineWidth = width;
                        linePtr.Draw3D();
                    }
                    else
                        check = false;
                }
                // Covers both off-screen lines and lines filtered out by enableType.
                if (!check)
                {
                    if (linePtr.active)
                        linePtr.active = false;
                    if (linePtr.rectTransform != null && linePtr.rectTransform.gameObject.activeSelf)
                        linePtr.rectTransform.gameObject.SetActive(false);
                }
            }
        }
    }
}
