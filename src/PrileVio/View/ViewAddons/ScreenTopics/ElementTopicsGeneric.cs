/*
 * Base for a label collection that keeps one label per key and refreshes them together. topicIDs
 * runs in step with items, so the key at index i belongs to items[i]. Creation, lookup and
 * clearing all use one shared index. Subclasses fill positions and call UpdateTopics, which
 * reapplies text when the language changes. It then sets colour, scale, placement and facing for
 * each label. It hides labels off screen, and with hideCloseTopics on it also hides the
 * lower-priority one of two close labels.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using DrariFen;
using DrariFen.Planets;
using DrariFen.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR;
using Random = System.Random;


namespace DrariFen.ViewAddons.ScreenTopics
{
    public class ElementTopicsGeneric<T, U> : ItemsListInstancer<T>
        where T : ElementTopicGeneric<T, U>
    {
        protected View view;
        protected ScreenTopicsAddon topicsAddon;

        public Color topicColor = Color.white;
        public float topicScale = 1f;

        /// <summary>
        /// The key for items[i] is stored at topicIDs[i]; every add or remove must touch both lists
        /// at the same index.
        /// </summary>
        [NonSerialized] public List<U> topicIDs = new List<U>();

        public ScreenTopicsAddon.EnableType enableType = ScreenTopicsAddon.EnableType.All;


        public void Init(ScreenTopicsAddon _topicsAddon)
        {
            topicsAddon = _topicsAddon;
            this.view = _topicsAddon.view;
        }

        /// <summary>
        /// Set when the localization language changes, so UpdateTexts reloads every label name.
        /// </summary>
        protected bool pendingTexts;
        protected string languageCode = "";

        public bool hideCloseTopics = false;

        public virtual void UpdateTopics()
        {
            float scale = CalculateTopicScaleBase();

            if (languageCode != LocalizationManager.CurrentLanguageCode)
            {
                languageCode = LocalizationManager.CurrentLanguageCode;
                pendingTexts = true;
            }

            if (pendingTexts)
            {
                UpdateTexts();
            }

            // for lookrotation
            if (XRSettings.enabled)
            {
                ScreenTopicsAddon.UpdateVRCameraVectors();
            }

            // prepare items
            for (int i = 0; i < items.Count; i++)
            {
                var topic = items[i];

                // The target position is rotated by this collection's rotation before the
                // on-screen test.
                bool isOnScreen = topicsAddon.view.camera.CheckOnScreen(transform.rotation * topic.targetPosition);
                if (isOnScreen)
                {
                    topic.text.color = topicColor;
                    topic.baseScale = scale;
                    topic.UpdatePositionAndScaleFromTarget();
                    // In XR each label faces the camera using the cached up vector; otherwise it
                    // keeps identity rotation.
                    topic.transform.rotation = XRSettings.enabled
                        ? Quaternion.LookRotation(topic.transform.position, ScreenTopicsAddon.vrRotationUpInv)
                        : Quaternion.identity;

                    if (hideCloseTopics)
                    {
                        // should hide topic if such topic is already and closer
                        float minAngle = 6 * (view.camera.fov / 60f);
                        // minAngle scales with field of view, such as 6 degrees at fov 60 or 3 at
                        // fov 30.
                        for (int j = 0; j < i; j++)
                        {
                            var topicJ = items[j];
                            if (!topicJ.gameObject.activeSelf)
                            {
                                continue;
                            }

                            var dot = Vector3.Dot(
                                topic.transform.position.normalized,
                                topicJ.transform.position.normalized);
                            // The dot test is a cheap pre-check: (1 - dot) * 90 < 20 needs dot
                            // above about 0.778, roughly 39 degrees, before the exact
                            // Vector3.Angle test.
                            if (((1f - dot) * 90f) < 20f
                                && Vector3.Angle(topic.transform.position, topicJ.transform.position) < minAngle)
                            {
                                // A result of -1 hides the earlier label j, 1 hides the current
                                // label, and 0 keeps both shown.
                                int priority = CompareTopicPriority(items[i], items[j], topicIDs[i], topicIDs[j]);
                                if (priority == -1)
                                {
                                    topicJ.gameObject.SetActive(false);
                                }
                                else if (priority == 1)
                                {
                                    isOnScreen = false;
                                }
                            }
                        }
                    }
                }

                topic.gameObject.SetActive(isOnScreen);
            }
        }

        public virtual T GetOrCreateTopicID(U id)
        {
            var index = topicIDs.IndexOf(id);
            if (index != -1)
            {
                return items[index];
            }

            return CreateTopicID(id);
        }

        /// <summary>
        /// The key is added alongside the new item, so the index used by GetTopicID matches.
        /// </summary>
        protected virtual T CreateTopicID(U id)
        {
            topicIDs.Add(id);

            var topic = AddItem();
            topic.id = id;
            topic.name = "Topic_" + id;
            topic.view = view;
            topic.transform.rotation = Quaternion.identity;
            return topic;
        }

        protected virtual void ClearTopicID(U id)
        {
            int index = topicIDs.IndexOf(id);
            if (index == -1)
            {
                return;
            }

            ClearItemAt(index);
        }

        public T GetTopicID(U id)
        {
            int index = topicIDs.IndexOf(id);
            if (index != -1)
            {
                return items[index];
            }
            else
            {
                return null;
            }
        }

        public override void ClearItems()
        {
            topicIDs.Clear();
            base.ClearItems();
        }

        /// <summary>
        /// Removes the item and its key at the same index to keep the two lists aligned.
        /// </summary>
        public override void ClearItemAt(int key)
        {
            base.ClearItemAt(key);
            topicIDs.RemoveAt(key);
        }


        /// <summary>
        /// Allocating items without keys would break the pairing of topicIDs with items.
        /// </summary>
        public override void AllocItemsCount(int count)
        {
            // do not use this method!
            Debug.LogError("alloc items for ElementTopics is not allowed");
        }

        public virtual void UpdateTexts()
        {
            foreach (var item in items)
            {
                item.UpdateTargetName();
            }
        }

        /// <summary>
        /// Example: textDPIScreenScale 2, addon scale 1, no XR, own localScale.x 2 and topicScale
        /// 1.5 give 2 / 2 * 1.5 = 1.5; dividing by localScale offsets this object's own scale on
        /// its children.
        /// </summary>
        public float CalculateTopicScaleBase()
        {
            float scale = view.textDPIScreenScale;
            scale *= topicsAddon.scale;

            if (XRSettings.enabled)
            {
                scale *= 0.4f;
            }

            if (transform.localScale.x != 1f)
            {
                scale /= transform.localScale.x;
            }

            scale *= topicScale;

            return scale;
        }

        /// <returns>
        /// -1 - topic1 has more priority
        /// 1 - topic2 has more priority
        /// 0 if they are equal
        /// </returns>
        protected virtual int CompareTopicPriority(T topic1, T topic2, U id1, U id2)
        {
            // Example: z values of -5 and -3 give 5 against 3, so topic1 wins with -1.
            Vector3 tpos1 = transform.rotation * topic1.targetPosition;
            Vector3 tpos2 = transform.rotation * topic2.targetPosition;

            // higher in the screen
            // the minus because the tpos is negative of direction (move view instead of object)
            if (-tpos1.z > -tpos2.z)
            {
                return -1;
            }
            else if (-tpos1.z < -tpos2.z)
            {
                return 1;
            }

            return 0;
        }
    }
}
