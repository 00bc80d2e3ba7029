/*
 * Keeps on-screen name labels for stars: a default set plus the hovered and the selected star,
 * drawn highlighted. Selection change events only set a pending flag. LateUpdate then restores the
 * previous hover and selection labels, either to their default look or by removing them, before it
 * highlights the new ones. SetDefKeys diffs the default list against the current one.
 * SetTopicColor keeps a highlight colour from being overwritten.
 */
using System.Collections.Generic;
using UnityEngine;

public class StarsTopics : ScreenTopicListPool
{
    public Color selColor;
    public Color overColor;
    public List<int> defKey = new List<int>();
    public int selKey = -1;
    public int overKey = -1;
    private bool updateSelectionPending;

    public List<int> defKeyBase = null;
    public List<int> defKeyFrom = null;

    private bool updateDefKeys;

    protected override void OnEnable()
    {
        base.OnEnable();
        // The handlers are removed before they are added, so enabling again never registers them
        // twice. The call right after brings the labels up to date on the next LateUpdate.
        Control.A.stars.selection.starSel.change -= UpdateSelection;
        Control.A.stars.selection.starOver.change -= UpdateSelection;
        Control.A.stars.selection.starSel.change += UpdateSelection;
        Control.A.stars.selection.starOver.change += UpdateSelection;
        UpdateSelection();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Control.A.stars.selection.starSel.change -= UpdateSelection;
        Control.A.stars.selection.starOver.change -= UpdateSelection;
    }

    private void UpdateSelection()
    {
        updateSelectionPending = true;
    }

    public void SetDegKeysBase()
    {
        // The base list is built once from StarKeysMain. Later calls pass the same list object,
        // which the reference check in SetDefKeys then ignores.
        if (defKeyBase == null || defKeyBase.Count == 0)
        {
            defKeyBase = new List<int>();
            for (int i = 0; i < StarsList.StarKeysMain.Length; i++)
            {
                StarInfo star = StarsList.Stars[StarsList.StarKeysMain[i]];
                defKeyBase.Add(star.key);
            }
        }
        SetDefKeys(defKeyBase);
    }

    public void SetDefKeys(List<int> _defKey)
    {
        // The comparison is by reference. A different list with equal contents is still processed,
        // while the same list object edited in place and passed again is skipped.
        if (defKeyFrom == _defKey) return;
        defKeyFrom = _defKey;

        // remove all keys before other steps
        for (int i = defKey.Count, j = 0; j < i; j++) if (_defKey.IndexOf(defKey[j]) == -1) { int key = defKey[j]; ClearKey(key); defKey.RemoveAt(j); i--; j--; }

        // The loop above removes labels whose keys left the list, stepping j and i back after each
        // RemoveAt so the shifted element is checked. For example, [3,5,7] against [5] leaves [5].
        // This loop then adds labels for keys that are new.
        foreach (var starKey in _defKey)
        {
            if (defKey.IndexOf(starKey) == -1)
            {
                defKey.Add(starKey);
                StarInfo star = StarsList.Stars[starKey];
                var topic = Add(star.NameComb, star.Pos3D, star.key);
                topic.active = this.isActive;
                topic.update = true;
            }
        }
        updateDefKeys = true;
    }

    protected override void LateUpdate()
    {
        if (updateSelectionPending || updateDefKeys)
        {
            updateSelectionPending = false;
            updateDefKeys = false;
            // clear old
            if (overKey != -1)
            {
                // A hovered or selected star outside the default set has only a temporary label,
                // so it is removed. A default label gets back its normal offset and stored colour.
                if (defKey.IndexOf(overKey) == -1)
                {
                    ClearKey(overKey);
                }
                else
                {
                    ScreenTopic topicDef = GetTopic(overKey);
                    if (topicDef != null)
                    {
                        topicDef.active = this.isActive;
                        topicDef.minOffset = 0;
                        topicDef.T.color = topicDef.color;
                    }
                }
            }
            if (selKey != -1)
            {
                if (defKey.IndexOf(selKey) == -1)
                {
                    ClearKey(selKey);
                }
                else
                {
                    ScreenTopic topicDef = GetTopic(selKey);
                    if (topicDef != null)
                    {
                        topicDef.active = this.isActive;
                        topicDef.minOffset = 0;
                        topicDef.T.color = topicDef.color;
                    }
                }
            }

            // set new
            overKey = Control.A.stars.selection.starOver.v != null ? Control.A.stars.selection.starOver.v.key : -1;
            // Selection is applied before hover. This order lets a star that is both selected and
            // hovered take overColor and skip the hover block.
            selKey = Control.A.stars.selection.starSel.v != null ? Control.A.stars.selection.starSel.v.key : -1;

            if (selKey != -1)
            {
                StarInfo star = StarsList.Stars[selKey];
                ScreenTopic topicDef = GetTopic(selKey);
                if (topicDef == null) topicDef = Add(star.NameComb, star.Pos3D, selKey);
                topicDef.active = true;
                // 0.03 is the minOffset given to both highlighted labels. Restoring resets it to
                // 0.
                topicDef.minOffset = 0.03f;
                topicDef.T.color = overKey == selKey ? overColor : selColor;
            }
            if (overKey != -1 && overKey != selKey)
            {
                StarInfo star = StarsList.Stars[overKey];
                ScreenTopic topicDef = GetTopic(overKey);
                if (topicDef == null) topicDef = Add(star.NameComb, star.Pos3D, overKey);
                topicDef.active = true;
                topicDef.minOffset = 0.03f;
                topicDef.T.color = overColor;
            }
        }
        base.LateUpdate();
    }

    public override void SetTopicColor(ScreenTopic topic, Color color)
    {
        // For highlighted labels, only the stored colour changes. The text keeps its highlight,
        // and the stored colour is applied when LateUpdate restores the label.
        if (topic.key == overKey || topic.key == selKey)
        {
            topic.color = color;
            return;
        }
        topic.color = color;
        topic.T.color = color;
    }
}
