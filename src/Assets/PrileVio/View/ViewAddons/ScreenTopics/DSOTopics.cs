/*
 * Maintains the screen labels for deep-sky objects, as one of the collections driven by
 * ScreenTopicsAddon. Each UpdateTopics call first builds a stat list from the objects hovered,
 * pressed or selected. It then builds a next list of objects to label and drops labels that sit
 * too close to the focused element. Labels no longer wanted are freed, and the rest are created or
 * repositioned before the shared base pass shows them. Callers pin extra objects through
 * AddDSOManual and ClearDSOManual, which track pins per caller. CompareTopicPriority ranks stat,
 * pinned, major and lower appMag objects first when labels overlap.
 */
using System.Collections.Generic;
using DrariFen;
using DrariFen.DeepSpace;
using UnityEngine;

namespace DrariFen.ViewAddons.ScreenTopics
{
    public class DSOTopics : ElementTopicsGeneric<DSOTopic, DSO>
    {
        /// <summary>
        /// When true, All mode labels every element carrying a deep-sky object, not only those with
        /// isMajor set.
        /// </summary>
        public bool showAllDSOIncludingMinor = false;
        /// <summary>
        /// Objects to label this frame, rebuilt from empty on every UpdateTopics call.
        /// </summary>
        private List<DSO> dsoNext = new List<DSO>();
        /// <summary>
        /// Distinct hovered, pressed or selected objects this frame, at most three; read by
        /// CompareTopicPriority and for the white text colour.
        /// </summary>
        private List<DSO> dsoStat = new List<DSO>();
        private List<DSO> dsoManual = new List<DSO>();
        /// <summary>
        /// Pins per caller; dsoManual is the union of these lists, so an object stays pinned until
        /// every caller that added it has cleared it.
        /// </summary>
        private Dictionary<object, List<DSO>> dictDSOManual = new Dictionary<object, List<DSO>>();
        /// <summary>
        /// Buffer filled by FindElementViewPositonAndRotation for the selected object, held as a
        /// field so each frame reuses one instance.
        /// </summary>
        MSpace dsoSelViewPosition = new MSpace();

        public override void UpdateTopics()
        {
            // None clears every label and skips all further work.
            if (enableType == ScreenTopicsAddon.EnableType.None)
            {
                ClearItems();
                return;
            }

            DSO dsoOver = GetDSOFromTarget(view.pointerEvents.GetElementOver());
            DSO dsoDown = GetDSOFromTarget(view.pointerEvents.GetElementDown());
            DSO dsoSel = GetDSOFromTarget(view.pointerEvents.GetElementSel());
            bool hasOverDownSel = (dsoOver != null) || (dsoDown != null) || (dsoSel != null);

            // check empty
            if ((enableType == ScreenTopicsAddon.EnableType.StatsOnly) && !hasOverDownSel && dsoManual.Count == 0)
            {
                // StatsOnly with nothing hovered, pressed, selected or pinned has nothing to show,
                // so the labels are cleared early.
                ClearItems();
                return;
            }

            // prepare state topics
            dsoStat.Clear();
            // The Contains checks matter because one object is often both hovered and selected; it
            // is listed once.
            if (dsoOver != null && !dsoStat.Contains(dsoOver))
            {
                dsoStat.Add(dsoOver);
            }
            if (dsoDown != null && !dsoStat.Contains(dsoDown))
            {
                dsoStat.Add(dsoDown);
            }
            if (dsoSel != null && !dsoStat.Contains(dsoSel))
            {
                dsoStat.Add(dsoSel);
            }

            // prepare next topics
            dsoNext.Clear();
            foreach (var element in view.elements)
            {
                if (element.dso == null)
                {
                    continue;
                }

                DSO dso = element.dso;
                bool isOverDownSel = (dso == dsoOver) || (dso == dsoDown) || (dso == dsoSel);
                bool isManual = dsoManual.Contains(dso);
                // In All mode, major objects are labelled, or every object when
                // showAllDSOIncludingMinor is set; in StatsOnly only hovered, pressed, selected
                // and pinned objects pass, and these pass in All mode too.
                if (((enableType == ScreenTopicsAddon.EnableType.All)
                     && (showAllDSOIncludingMinor || dso.isMajor))
                    || (isOverDownSel || isManual))
                {
                    dsoNext.Add(dso);
                }
            }


            // add some dso if they are not targetable, but are visible
            if ((dsoSel != null) && !dsoNext.Contains(dsoSel) && (dsoSel.view == null))
            {
                // A selected object with no view that is not yet listed gets its position from its
                // self target, and it is labelled only if the negated vector is on screen.
                view.target.FindElementViewPositonAndRotation(dsoSel.selfTarget, ref dsoSelViewPosition);
                if (view.camera.CheckOnScreen(-dsoSelViewPosition.vector))
                {
                    dsoNext.Add(dsoSel);
                }
            }

            // removing redundant topics
            if (view.target.focus.GetTypeValue() == Element.Target.Type.Element)
            {
                // Labels near the focused element on screen are removed, except hovered, pressed
                // or selected ones; for example an offset of 0.1 times a QuadScreenSizePer factor
                // of 1 gives 0.1, under 0.15, so that label goes.
                var focusVP = view.target.focus.GetElement().viewPosition;
                var focusScreenMag = view.camera.QuadScreenSizePer(focusVP.size);
                // Iterating backwards keeps the remaining indices valid while RemoveAt shifts
                // later entries.
                for (int i = dsoNext.Count - 1; i >= 0; i--)
                {
                    if (dsoNext[i] == dsoOver || dsoNext[i] == dsoDown || dsoNext[i] == dsoSel)
                    {
                        continue;
                    }

                    var offset = dsoNext[i].viewPosition.GetVector(focusVP.space) - focusVP.vector;
                    if ((offset.magnitude * focusScreenMag) < 0.15f)
                    {
                        dsoNext.RemoveAt(i);
                    }
                }
            }

            if (dsoNext.Count == 0)
            {
                ClearItems();
                return;
            }

            // removing old topics
            for (int i = topicIDs.Count - 1; i >= 0; i--)
            {
                // Backwards because ClearItemAt removes index i from both topicIDs and items,
                // shifting later entries.
                if (!dsoNext.Contains(topicIDs[i]))
                {
                    ClearItemAt(i);
                }
            }

            CalculateTopicScaleBase();

            // add next topics and update them
            foreach (var dso in dsoNext)
            {
                bool isOverDownSel = (dso == dsoOver) || (dso == dsoDown) || (dso == dsoSel);
                // Reuses the object's label or creates one; the target position is refreshed
                // before base.UpdateTopics places the label.
                DSOTopic topic = GetOrCreateTopicID(dso);
                topic.UpdateTargetPosition();
                // Hovered, pressed and selected objects get their label above the target and the
                // others below it.
                topic.align = isOverDownSel ? ElementTopic.Align.Top : ElementTopic.Align.Bottom;
                topic.gameObject.layer = dso.gameObject.layer;
            }

            // The base pass sets colour, scale, position and visibility, and may hide overlapping
            // labels through CompareTopicPriority.
            base.UpdateTopics();

            // last set color of selected
            foreach (var dso in dsoStat)
            {
                // Runs after the base pass because that pass resets each on-screen label to
                // topicColor.
                GetOrCreateTopicID(dso).text.color = Color.white;
            }
        }

        /// <summary>
        /// Null for group and other target types, and for elements without a deep-sky object.
        /// </summary>
        private static DSO GetDSOFromTarget(Element.Target target)
        {
            if (target.GetTypeValue() == Element.Target.Type.Element)
            {
                return target.GetElement().dso;
            }

            return null;
        }

        protected override DSOTopic CreateTopicID(DSO dso)
        {
            // The base call registers the id and the new item; the label text and the GameObject
            // name are then set from the object.
            var topicDSO = base.CreateTopicID(dso);

            topicDSO.UpdateTargetName();
            topicDSO.name = "Topic_" + dso.name;
            return topicDSO;
        }

        /// <summary>
        /// Pins dso for caller; the same pair added twice returns early, and dsoManual holds each
        /// object once even when several callers pin it.
        /// </summary>
        public void AddDSOManual(object caller, DSO dso)
        {
            // add to dict
            if (!dictDSOManual.ContainsKey(caller))
            {
                dictDSOManual[caller] = new List<DSO>();
            }
            else if (dictDSOManual[caller].Contains(dso))
            {
                return;
            }

            dictDSOManual[caller].Add(dso);

            // add to list
            if (!dsoManual.Contains(dso))
            {
                dsoManual.Add(dso);
            }
        }

        /// <summary>
        /// If the caller's list lacks dso, nothing changes; if the caller has no entry at all, dso
        /// is still dropped from dsoManual when no caller's list holds it.
        /// </summary>
        public void ClearDSOManual(object caller, DSO dso)
        {
            // remove from dict
            if (dictDSOManual.ContainsKey(caller))
            {
                if (dictDSOManual[caller].Contains(dso))
                {
                    dictDSOManual[caller].Remove(dso);
                }
                else
                {
                    return;
                }
            }

            bool isRemove = true;
            // check dict has other caller with dso
            foreach (var list in dictDSOManual.Values)
            {
                if (list.Contains(dso))
                {
                    isRemove = false;
                    break;
                }
            }

            if (isRemove)
            {
                dsoManual.Remove(dso);
            }
        }

        /// <summary>
        /// Objects another caller still holds stay pinned; the caller's entry is kept with an empty
        /// list, which later AddDSOManual calls reuse.
        /// </summary>
        public void ClearDSOManual(object caller)
        {
            if (dictDSOManual.ContainsKey(caller))
            {
                var list = dictDSOManual[caller];
                foreach (var dso in list)
                {
                    bool isRemove = true;
                    // check dict has other caller with dso
                    foreach (var dictList in dictDSOManual.Values)
                    {
                        // Skips the caller's own list, which still contains dso until it is
                        // cleared below.
                        if (dictList == list)
                        {
                            continue;
                        }

                        if (dictList.Contains(dso))
                        {
                            isRemove = false;
                            break;
                        }
                    }

                    if (isRemove)
                    {
                        dsoManual.Remove(dso);
                    }
                }

                list.Clear();
            }
        }

        /// <summary>
        /// Stat beats non-stat, then pinned beats unpinned, then major beats minor, then the lower
        /// appMag wins, with the base depth rule last; two stat or two pinned objects return 0 at
        /// once. Example: appMag 2.0 against 5.0 returns -1.
        /// </summary>
        protected override int CompareTopicPriority(DSOTopic topic1, DSOTopic topic2, DSO dso1, DSO dso2)
        {
            // stat
            bool stat1 = dsoStat.Contains(dso1);
            bool stat2 = dsoStat.Contains(dso2);
            if (stat1 || stat2)
            {
                if (stat1 == stat2)
                {
                    return 0;
                }
                else if (!stat1)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }

            // manual
            bool manual1 = dsoManual.Contains(dso1);
            bool manual2 = dsoManual.Contains(dso2);
            if (manual1 || manual2)
            {
                if (manual1 == manual2)
                {
                    return 0;
                }
                else if (!manual1)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }

            if (dso1.isMajor || dso2.isMajor)
            {
                if (dso1.isMajor != dso2.isMajor)
                {
                    if (!dso1.isMajor)
                    {
                        return 1;
                    }
                    else
                    {
                        return -1;
                    }
                }
            }

            if (dso1.appMag < dso2.appMag)
            {
                return -1;
            }
            else if (dso1.appMag > dso2.appMag)
            {
                return 1;
            }

            return base.CompareTopicPriority(topic1, topic2, dso1, dso2);
        }
    }
}
