/*
 * Builds mesh lines for every constellation once, on top of the SphereGrid base, and shows, hides
 * and tints them per constellation. CreateLines makes three copies of the base material, tinted
 * for default, selected and hover. It then splits each constellation's line stars into separate
 * meshes wherever a star has ID_Hyg 0, and stores them in a ConstLine at the constellation's id.
 * Selection events update the hovered and selected ids and reassign materials. UpdateActive shows
 * every constellation when active, otherwise only the hovered and selected ones, and none while
 * the component is disabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConstellationLinesSimple : SphereGrid
{
    public Color colorDef;
    public Color colorSel;
    public Color colorOver;

    Material mDef = null;
    Material mSel = null;
    Material mOver = null;

    int constSel = -1;
    int constOver = -1;

    public ConstLine[] constLines;
    public bool active;
    protected bool activeReal;

    bool created;

    protected override void OnEnable() {
        if (constLines == null || constLines.Length == 0)
            linesCreatePending = true;
        base.OnEnable();
        Control.A.stars.selection.constOver.change -= OnConstOver;
        Control.A.stars.selection.constOver.change += OnConstOver;
        Control.A.stars.selection.constSel.change -= OnConstSel;
        Control.A.stars.selection.constSel.change += OnConstSel;
        // Both handlers run once so the current hover and selection apply straight after enabling.
        OnConstOver(); OnConstSel();
        UpdateActive();
    }

    void OnDisable() {
        Control.A.stars.selection.constOver.change -= OnConstOver;
        Control.A.stars.selection.constSel.change -= OnConstSel;
        UpdateActive();
    }

    void OnConstOver() {
        // This stores the constellation's id, not its array position. UpdateMaterials compares it
        // with the loop index and UpdateActive with ConstLine.id, which agree because each
        // ConstLine is stored at constLines[con.id].
        int v = Control.A.stars.selection.constOver.v != null ? Control.A.stars.selection.constOver.v.id : -1;
        if (constOver == v)
            return;
        constOver = v;

        // When active, visibility does not depend on hover. When inactive, the new hover target
        // must be shown and the old one hidden.
        if (!active)
            UpdateActive();

        UpdateMaterials();
    }

    void OnConstSel() {
        int v = Control.A.stars.selection.constSel.v != null ? Control.A.stars.selection.constSel.v.id : -1;
        if (constSel == v)
            return;
        constSel = v;

        if (!active)
            UpdateActive();

        UpdateMaterials();
    }

    void UpdateMaterials() {
        for (int i = 0; i < constLines.Length; i++) {
            // Hover takes precedence over selection when one constellation is both.
            constLines[i].SetMaterial(i == constOver ? mOver : (i == constSel ? mSel : mDef));
        }
    }

    public void SetActive(bool _active) {
        if (active == _active)
            return;
        active = _active;

        UpdateActive();
    }

    public void UpdateActive() {
        foreach (var a in constLines)
            a.SetActive(enabled && (active || a.id == constOver || a.id == constSel));
    }

    public override void CreateLines() {
        // Lines are built only once; later calls return while any exist.
        if (constLines != null && constLines.Length > 0)
            return;

        mDef = new Material(material);
        mSel = new Material(material);
        mOver = new Material(material);
        mDef.SetColor("_TintColor", colorDef);
        mSel.SetColor("_TintColor", colorSel);
        mOver.SetColor("_TintColor", colorOver);

        constLines = new ConstLine[StarsList.Constellations.Length];
        for (int c = 0; c < StarsList.Constellations.Length; c++) {
            ConstellationInfo con = StarsList.Constellations[c];

            ConstLine cl = new ConstLine(con.id);
            int ld = 0;
            int lp = 0;
            string lname = "Con_Line_" + con.nameLatin;
            LineMesh l = new LineMesh(lname + "[" + ld + "]");
            // A star with ID_Hyg 0 ends the current strip, and a strip is finalized only once it
            // holds at least two points. Stars A, B, 0, C, D give meshes [0] A-B and [1] C-D.
            for (int i = 0; i < con.LineStars.Length; i++) {
                StarInfo so = con.LineStars[i];
                if (so.ID_Hyg == 0) {
                    if (lp > 1) {
                        l.Finalize(false);
                        cl.lines.Add(l);
                        lines.Add(l);
                        ld++;
                        l = new LineMesh(lname + "[" + ld + "]");
                        lp = 0;
                    }
                    continue;
                }
                lp++;
                l.AddPoint(so.Pos3DN);
            }
            // The last strip after the loop follows the same two-point rule.
            if (lp > 1) {
                l.Finalize(false);
                cl.lines.Add(l);
                lines.Add(l);
            }

            foreach (var li in cl.lines)
                cl.lineObjects.Add(CreateLineObject(li));

            cl.SetMaterial(mDef);
            // Stored by id, so later lookups and id comparisons use the constellation id.
            constLines[con.id] = cl;
        }

        UpdateActive();
        linesCreatePending = false;
        linesScalePending = true;
    }

    [System.Serializable]
    public class ConstLine
    {
        public int id;
        public List<LineMesh> lines;
        public List<LineObject> lineObjects;
        public bool active = true;

        public ConstLine(int _id) {
            id = _id;
            lines = new List<LineMesh>();
            lineObjects = new List<LineObject>();
        }

        public void SetActive(bool _active) {
            if (active == _active)
                return;
            active = _active;

            foreach (var o in lineObjects)
                o.gameObject.SetActive(active);
        }

        public void SetMaterial(Material material) {
            foreach (var o in lineObjects)
                o.GetComponent<MeshRenderer>().sharedMaterial = material;
        }
    }
}
