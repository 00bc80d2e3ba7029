/*
 * Draws constellation boundary lines on a sphere and highlights the borders of the hovered,
 * pressed or selected constellation. CreateLines runs once and adds one line per entry of
 * constellations.data.boundaryLines, in list order. FinalizeStats depends on that order, pairing
 * lines[i] with boundaryLines[i] to read the two constellation IDs each border separates.
 * Enabling, hiding and material switching follow the same enableType rules as the asterism lines.
 */
using UnityEngine;

namespace DrariFen.Stars
{
    public class ConstellationBoundaryLines : SphereLinesElement
    {
        public ConstellationsControl constellations;
        public Color colorSel;

        /// <summary>
        /// Per-instance material copies, tinted with color or colorSel times opacity in
        /// CreateLines.
        /// </summary>
        private Material materialDef;
        private Material materialSel;

        /// <summary>
        /// Makes CreateLines build only once, although FinalizeStats calls it on every run.
        /// </summary>
        private bool created = false;

        public override void CreateLines()
        {
            if (created)
                return;

            created = true;

            ClearLines();

            if (constellations == null)
                Debug.LogError("ConstellationsControl class missing!");

            base.CreateLines();

            materialDef = new Material(material);
            materialSel = new Material(material);
            materialDef.SetColor("_TintColor", new Color(color.r, color.g, color.b, color.a * opacity));
            materialSel.SetColor("_TintColor", new Color(colorSel.r, colorSel.g, colorSel.b, colorSel.a * opacity));

            for (int i=0; i< constellations.data.boundaryLines.Count; i++)
            {
                var boundaryLine = constellations.data.boundaryLines[i];
                // Points are passed as stored, with no normalizing, and every line starts with the
                // default material.
                AddLine(boundaryLine.name, materialDef, boundaryLine.points, false);
            }
        }

        public override void BeforeAttachToViewIncludingChilds(View view)
        {
            base.BeforeAttachToViewIncludingChilds(view);
            // The enable flag mirrors the control's boundary-lines switch on each attach.
            enableElement = constellations.enableBoundaryLines;
        }

        public override void FinalizeStats()
        {
            // Mode None hides every built line and returns before any line creation.
            if (constellations.enableType == ConstellationsControl.EnableType.None)
            {
                if (lines != null)
                    for (int i = 0; i < lines.Count; i++)
                        lines[i].gameObject.SetActive(false);
                return;
            }

            constellations.FinalizeStats();

            var starsCol = constellations.starsGroup.viewGroup;

            CreateLines();

            var idDown = constellations.constellationIDDown;
            var idOver = constellations.constellationIDOver;
            var idSel = constellations.constellationIDSel;
            for (int i = 0; i < lines.Count; i++)
            {
                var line = lines[i];
                
                var boundaryLine = constellations.data.boundaryLines[i];
                // A border is highlighted when either of its two constellations (major or minor
                // ID) matches the hover, down or selection ID.
                var statOver = boundaryLine.majorConstellationID == idOver || boundaryLine.minorConstellationID == idOver;
                var statDown = boundaryLine.majorConstellationID == idDown || boundaryLine.minorConstellationID == idDown;
                var statSel = boundaryLine.majorConstellationID == idSel || boundaryLine.minorConstellationID == idSel;
                var setLine = statOver || statDown || statSel;

                // All shows every border, highlighted ones with materialSel; StatsOnly shows only
                // highlighted borders; every other case hides the line.
                if (constellations.enableType == ConstellationsControl.EnableType.All || (constellations.enableType == ConstellationsControl.EnableType.StatsOnly && setLine))
                {
                    line.gameObject.SetActive(true);
                    line.SetMaterial(setLine ? materialSel : materialDef); //change, highlight stats
                }
                else line.gameObject.SetActive(false);
            }
        }
    }
}
