/*
 * Draws one Vectrosity 3D line per constellation, made of segments between consecutive line stars,
 * and tints it by hover and selection state. LateUpdate works out whether the set is really shown
 * (active and opacity above zero). When that changes, or the selection changes, it calls
 * CreateLines, which builds missing lines, destroys unneeded ones and sets updatePending whenever
 * a line is kept. Selection events refresh the hovered and selected indices, and those two
 * constellations keep their lines even while the set is hidden. UpdateOnChange draws only lines
 * facing the camera.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

public class ConstellationLines3D : LinesManager
{
    public Material material;
    float    weight = 2.5f;
    public Color    colorDef;
    public Color    colorSel;
    public Color    colorOver;

    public bool  active;
    public float opacity = 1;
    protected bool activeReal;

    int keyOver = -1;
    int keySel = -1;

    bool statsChange;

    public override void CreateLines() {
        // The list is rebuilt with one null slot per constellation only when the counts differ;
        // otherwise existing lines survive.
        if (lines.Count != StarsList.Constellations.Length) {
            lines.Clear();
            for (int key = 0; key < StarsList.Constellations.Length; ++key)
                lines.Add(null);
        }

        updatePending = false;
        for (int key = 0; key < StarsList.Constellations.Length; ++key) {
            // When the set is hidden, every line except the hovered and selected ones is destroyed
            // and its slot nulled. updatePending stays false only if no constellation qualified.
            if (!activeReal && key != keySel && key != keyOver) {
                if (lines[key] != null) {
                    VectorLine line = lines[key];
                    VectorLine.Destroy(ref line);
                    lines[key] = null;
                }

                continue;
            }

            updatePending = true;
            VectorLine _line = lines[key];
            // An existing line is kept unchanged, so points are gathered and a line is built only
            // for empty slots.
            if (_line != null) continue;

            ConstellationInfo con = StarsList.Constellations[key];
            List<Vector3>     points = _line == null ? new List<Vector3>() : _line.points3;
            if (_line != null)
                points.Clear();
            // Each consecutive pair of line stars becomes one Discrete segment of two points. A
            // pair is skipped when either star has ID_Hyg 0, so such a star breaks the chain:
            // stars A, B, 0, C, D give segments A-B and C-D.
            for (int i = 1; i < con.LineStars.Length; i++) {
                StarInfo p0 = con.LineStars[i - 1];
                StarInfo p1 = con.LineStars[i];
                if (p0.ID_Hyg != 0 && p1.ID_Hyg != 0) {
                    points.Add(p0.Pos3D);
                    points.Add(p1.Pos3D);
                }
            }

            if (_line == null) {
                _line = new VectorLine("Con_Line_" + con.nameLatin, points, 1, LineType.Discrete);
                _line.material = material;
                _line.texture = material.mainTexture;
                _line.lineWidth = weight;
                _line.continuousTexture = true;
                _line.drawTransform = transform;

                lines[key] = _line;
            }
        }
    }

    protected override void UpdateOnChange() {
        // Nothing can be drawn when the set is hidden and nothing is hovered or selected.
        if (!activeReal && keyOver == -1 && keySel == -1) return;

        VectorLine.SetCamera3D(camera);
        Matrix4x4 localToWorldMatrix = transform.localToWorldMatrix;

        for (int key = 0; key < lines.Count; ++key) {
            VectorLine line = lines[key];
            if (line == null) continue;
            // A line is drawn only when the direction from the camera to the constellation's
            // transformed centre is within about 66 degrees of the camera's forward (dot of unit
            // vectors above 0.4). Other lines are deactivated, along with their rect transform
            // objects.
            if (Vector3.Dot((localToWorldMatrix.MultiplyPoint(StarsList.Constellations[key].LineStarsCenter) - camera.transform.position).normalized
                , camera.transform.forward) > 0.4f) {
                Color color = colorDef;
                // Opacity scales only the default colour's alpha. The hover and selected colours
                // replace it unscaled, and hover wins when a constellation is both.
                color.a *= opacity;
                if (key == keyOver) color = colorOver;
                else if (key == keySel) color = colorSel;
                line.color = color;

                if (line.layer != gameObject.layer)
                    line.layer = gameObject.layer;

                if (!line.active)
                    line.active = true;
                if (line.rectTransform != null && !line.rectTransform.gameObject.activeSelf)
                    line.rectTransform.gameObject.SetActive(true);

                line.Draw3D();
            }
            else {
                if (line.active)
                    line.active = false;
                if (line.rectTransform != null && line.rectTransform.gameObject.activeSelf)
                    line.rectTransform.gameObject.SetActive(false);
            }
        }
    }

    public override void DestroyLines() {
        for (int key = 0; key < lines.Count; ++key) {
            VectorLine line = lines[key];
            VectorLine.Destroy(ref line);
            lines[key] = null;
        }
    }

    protected override void OnEnable() {
        // Removing each handler before adding it stops repeated enables from subscribing twice.
        Control.A.stars.selection.constOver.change -= UpdateOverAndSel;
        Control.A.stars.selection.constOver.change += UpdateOverAndSel;
        Control.A.stars.selection.constSel.change -= UpdateOverAndSel;
        Control.A.stars.selection.constSel.change += UpdateOverAndSel;
        UpdateOverAndSelKey();
        base.OnEnable();
    }

    protected override void OnDisable() {
        Control.A.stars.selection.constOver.change -= UpdateOverAndSel;
        Control.A.stars.selection.constSel.change -= UpdateOverAndSel;
        base.OnDisable();
    }

    /// <summary>
    /// Indices are positions in StarsList.Constellations, so they match line slots; a value not
    /// found there gives -1.
    /// </summary>
    void UpdateOverAndSelKey() {
        keyOver = -1;
        keySel  = -1;
        if (Control.A.stars.selection.constOver.v != null)
            keyOver = Array.IndexOf(StarsList.Constellations, Control.A.stars.selection.constOver.v);
        if (Control.A.stars.selection.constSel.v != null)
            keySel = Array.IndexOf(StarsList.Constellations, Control.A.stars.selection.constSel.v);
    }

    void UpdateOverAndSel() {
        UpdateOverAndSelKey();
        // statsChange defers CreateLines to the next LateUpdate, where a newly hovered or selected
        // line is built, or a no-longer-needed one is removed, while the set is hidden.
        statsChange   = true;
        updatePending = true;
    }

    protected override void LateUpdate() {
        bool create  = false;
        // Zero opacity counts as hidden, so no lines are kept for an invisible set.
        bool actReal = active && opacity > 0;
        if (activeReal != actReal) {
            activeReal = actReal;
            create     = true;
        }

        if (statsChange) {
            statsChange = false;
            create      = true;
        }

        // Lines are created or destroyed before the base LateUpdate runs.
        if (create)
            CreateLines();

        base.LateUpdate();
    }
}
