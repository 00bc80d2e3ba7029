/*
 * Builds the asterism stick-figure lines of every constellation on a unit sphere and highlights
 * those of the hovered, pressed or selected constellation. CreateLines runs once per instance. It
 * turns each constellation's star-key list, where -1 breaks a polyline, into line objects grouped
 * by constellation index in linesID. FinalizeStats calls the constellations control's own
 * FinalizeStats first and then builds the lines if needed. It then shows, hides or re-materials
 * each group according to enableType and the control's hover, down and selection IDs. The
 * element's enable flag follows the control, and AttachToView detaches it beyond a configurable
 * distance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DrariFen.Stars
{
    public class ConstellationAsterismLinesSphere : SphereLinesElement
    {
        /// <summary>
        /// Supplies constellation data, star positions, the enable mode and the current hover, down
        /// and selection IDs; CreateLines and FinalizeStats both dereference it.
        /// </summary>
        public ConstellationsControl constellations;
        /// <summary>
        /// Tint for lines of a highlighted constellation; its alpha is scaled by opacity just like
        /// the default color.
        /// </summary>
        public Color colorSel;

        /// <summary>
        /// Per-instance copies of the inherited material, so setting _TintColor on them leaves the
        /// shared material unchanged.
        /// </summary>
        private Material materialDef;
        private Material materialSel;

        /// <summary>
        /// Holds the line objects built for one constellation; id is its index in
        /// constellations.data.constellations and is compared directly against the control's hover,
        /// down and selection IDs.
        /// </summary>
        private class LinesID
        {
            public int id;
            public List<SphereLines.LineMeshObject> lines = new List<SphereLines.LineMeshObject>();

            public LinesID(int _id)
            {
                id = _id;
            }
        }

        /// <summary>
        /// One entry per constellation, in the same order and with the same length as
        /// constellations.data.constellations; null until CreateLines has run.
        /// </summary>
        private LinesID[] linesID;

        /// <summary>
        /// Makes CreateLines build only once; nothing shown here resets it.
        /// </summary>
        private bool created = false;

        public override void CreateLines()
        {
            if (created)
                return;

            // Set before building, so the call FinalizeStats makes on every run returns at once
            // after the first.
            created = true;

            ClearLines();

            if (constellations == null)
                Debug.LogError("ConstellationsControl class missing!");

            base.CreateLines();

            var starsControlData = constellations.starsGroup.stars;

            materialDef = new Material(material);
            materialSel = new Material(material);
            materialDef.SetColor("_TintColor", new Color(color.r, color.g, color.b, color.a * opacity));
            materialSel.SetColor("_TintColor", new Color(colorSel.r, colorSel.g, colorSel.b, colorSel.a * opacity));

            // Every constellation gets a LinesID, even one that ends up with no lines, so
            // FinalizeStats can iterate without null checks.
            linesID = new LinesID[constellations.data.constellations.Length];

            for (int i = 0; i < constellations.data.constellations.Length; i++)
            {
                var constellation = constellations.data.constellations[i];
                linesID[i] = new LinesID(i);
                // Each line is named with this prefix plus a running index, e.g.
                // "Con_Line_<nameLatin>[0]", "[1]" and so on.
                var name1 = "Con_Line_" + constellation.nameLatin;

                var id = 0;
                var ps = new List<Vector3>();
                // Keys index starPositions, and -1 closes the current polyline. For keys
                // 3,5,7,-1,7,9 the constellation gets two lines: [0] through stars 3-5-7 and [1]
                // through 7-9.
                for (int k = 0; k < constellation.lineStarPositionKeys.Count; k++)
                {
                    int key = constellation.lineStarPositionKeys[k];
                    if (key == -1)
                    {
                        // A polyline needs at least two points. A lone key before -1, or two -1
                        // keys in a row, adds nothing and does not advance id.
                        if (ps.Count > 1)
                        {
                            var line = AddLine(name1 + "[" + id + "]", materialDef, ps, false);
                            linesID[i].lines.Add(line);

                            id++;
                        }
                        ps.Clear();
                        continue;
                    }
                    var pos = starsControlData.data.starPositions[key];
                    // Positions are normalized, so every line lies on the unit sphere whatever the
                    // star's distance.
                    ps.Add(pos.normalized);
                }

                // Flushes the last polyline when the key list does not end with -1.
                if (ps.Count > 1)
                {
                    var line = AddLine(name1 + "[" + id + "]", materialDef, ps, false);
                    linesID[i].lines.Add(line);

                    id++;
                }
            }
        }

        public override void BeforeAttachToViewIncludingChilds(View view)
        {
            base.BeforeAttachToViewIncludingChilds(view);
            // The element is enabled or disabled purely from the control's asterism-lines switch
            // on each attach.
            enableElement = constellations.enableAsterismLines;
        }

        public override void AttachToView(ref List<Element> __elements, ref List<Element> __lightSources, View __view, Element.Target __from, MSpace __fromViewPosition, Quaternion __fromViewRotation, MSpace __fromPosition, Quaternion __addRotation, bool __attachAllowed, System.Action<View> __callOnViewPositionAndRotationReady = null)
        {
            base.AttachToView(ref __elements, ref __lightSources, __view, __from, __fromViewPosition, __fromViewRotation, __fromPosition, __addRotation, __attachAllowed, __callOnViewPositionAndRotationReady);

            // After the base attach, the lines are detached again when the 2D-to-3D switch is on
            // and the view position has reached the configured switch distance.
            if (view != null && constellations.enableLinesAsterisSwitch2DTo3D)
                if (viewPosition >= (Metrics)constellations.linesAsterisSwitch2DTo3DDistance)
                    DetachFromView();
        }

        public override void FinalizeStats()
        {
            // Mode None hides every line already built and skips both the control's finalize and
            // line creation.
            if (constellations.enableType == ConstellationsControl.EnableType.None)
            {
                if (lines != null)
                    for (int i = 0; i < lines.Count; i++)
                        lines[i].gameObject.SetActive(false);
                return;
            }

            constellations.FinalizeStats();

            var starsCol = constellations.starsGroup.viewGroup;

            // Builds lines lazily on the first finalize that is not in None mode.
            CreateLines();

            var idDown = constellations.constellationIDDown;
            var idOver = constellations.constellationIDOver;
            var idSel = constellations.constellationIDSel;

            foreach (var linesPart in linesID)
            {
                var statOver = linesPart.id == idOver;
                var statDown = linesPart.id == idDown;
                var statSel = linesPart.id == idSel;
                // A constellation counts as highlighted when it matches any of the hover, down or
                // selection IDs.
                var setLine = statOver || statDown || statSel;

                // All shows every group, using materialSel for highlighted ones; StatsOnly shows
                // only highlighted groups, which therefore always get materialSel; every other
                // case hides the group.
                if (constellations.enableType == ConstellationsControl.EnableType.All || (constellations.enableType == ConstellationsControl.EnableType.StatsOnly && setLine))
                    foreach (var line in linesPart.lines)
                    {
                        line.gameObject.SetActive(true);
                        line.SetMaterial(setLine ? materialSel : materialDef);
                    }
                else
                    foreach (var line in linesPart.lines)
                        line.gameObject.SetActive(false);
            }
        }
    }
}
