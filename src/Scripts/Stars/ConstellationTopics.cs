/*
 * Places one screen label per constellation at its normalized line-star centre for the stars
 * camera, keeps label text in step with name updates, and highlights the hovered and selected
 * constellations. On each hover or selection change, UpdateSelAndOver first returns the previously
 * highlighted labels to the prefab colour, the list's active state and zero offset. It then
 * colours, forces active and offsets the new ones.
 */
using System;
using TMPro;
using UnityEngine;

public class ConstellationTopics : ScreenTopicList
{
    public Color colorOver;
    public Color colorSel;

    int keyOver = -1;
    int keySel = -1;

    public override void CreateTopics() {
        ClearTopics();
        for (int t = 0; t < StarsList.Constellations.Length; t++)
            Add(StarsList.Constellations[t].nameActual, StarsList.Constellations[t].LineStarsCenterN, -1, null);
        // The camera is assigned before the base creation step runs.
        camera = Control.A.camera.Camera_Stars;
        base.CreateTopics();
    }

    void UpdateNames() {
        // Renaming waits until there is exactly one topic per constellation, since topic indices
        // must line up with the constellation array.
        if (topics.Count != StarsList.Constellations.Length)
            return;
        for (int t = 0; t < StarsList.Constellations.Length; t++)
            topics[t].SetText(StarsList.Constellations[t].nameActual);
    }

    protected override void OnEnable() {
        base.OnEnable();
        Control.A.stars.selection.constOver.change -= UpdateSelAndOver;
        Control.A.stars.selection.constOver.change += UpdateSelAndOver;
        Control.A.stars.selection.constSel.change -= UpdateSelAndOver;
        Control.A.stars.selection.constSel.change += UpdateSelAndOver;
        StarsList.OnUpdateConstellationNames -= UpdateNames;
        StarsList.OnUpdateConstellationNames += UpdateNames;
        // Names and highlights are refreshed on enable, in case they changed while the component
        // was disabled.
        UpdateNames();
        UpdateSelAndOver();
    }

    protected override void OnDisable() {
        base.OnDisable();
        Control.A.stars.selection.constOver.change -= UpdateSelAndOver;
        Control.A.stars.selection.constSel.change -= UpdateSelAndOver;
        StarsList.OnUpdateConstellationNames -= UpdateNames;
    }

    void UpdateSelAndOver() {
        // Restoring uses isActive rather than true, so a label forced visible by highlighting goes
        // back to the list's shared visibility.
        if (keyOver != -1) {
            topics[keyOver].T.color = topicPrefab.color;
            topics[keyOver].active = isActive;
            topics[keyOver].minOffset = 0;
            keyOver = -1;
        }

        if (keySel != -1) {
            topics[keySel].T.color = topicPrefab.color;
            topics[keySel].active = isActive;
            topics[keySel].minOffset = 0;
            keySel = -1;
        }

        // Hover gets its own highlight only when it differs from the selection. When both are the
        // same constellation, the selected label takes the hover colour, so one label is never
        // styled twice.
        if (Control.A.stars.selection.constOver.v != null && Control.A.stars.selection.constOver.v != Control.A.stars.selection.constSel.v) {
            keyOver = Array.IndexOf(StarsList.Constellations, Control.A.stars.selection.constOver.v);
            topics[keyOver].T.color = colorOver;
            topics[keyOver].active = true;
            // A nonzero minOffset is given only to highlighted labels; restored labels go back to
            // zero.
            topics[keyOver].minOffset = 0.03f;
        }

        if (Control.A.stars.selection.constSel.v != null) {
            keySel = Array.IndexOf(StarsList.Constellations, Control.A.stars.selection.constSel.v);
            topics[keySel].T.color = Control.A.stars.selection.constOver.v == Control.A.stars.selection.constSel.v ? colorOver : colorSel;
            topics[keySel].active = true;
            topics[keySel].minOffset = 0.03f;
        }
    }
}
