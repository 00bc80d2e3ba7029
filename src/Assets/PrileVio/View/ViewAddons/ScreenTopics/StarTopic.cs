/*
 * Labels one star of a StarsGroup, keyed by its index. Its name comes from the group's star data
 * by id. Its position comes from the group's key child transform, with the distance set to that
 * position's length.
 */
using System;

using DrariFen;
using DrariFen.Stars;
using TMPro;
using UnityEngine;
using Vectrosity;


namespace DrariFen.ViewAddons.ScreenTopics
{
    public class StarTopic : ElementTopicGeneric<StarTopic, int>
    {
        [NonSerialized] public StarsGroup starsGroup;
        public override void UpdateTargetName()
        {
            text.text = starsGroup.stars.data.GetStarNameCombinedBasedOnDistance(this.id);
        }

        public override void UpdateTargetPosition()
        {
            targetPosition = starsGroup.GetKeyChildTransformPosition(id);
            targetDistance = targetPosition.magnitude;
        }
    }
}
