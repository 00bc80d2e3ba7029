/*
 * A button that moves its hoverObjects along local z in proportion to the base button's
 * overPercent. It repositions them only on frames where that offset changes.
 */
using UnityEngine;

namespace DrariFen.UI.Style25D
{
	public class Style25D_ButtonHover : DrariFen.UI.UIButton
    {
        public float hoverZ = -10;
        public GameObject[] hoverObjects;

        float hoverZAct;
        
        protected override void LateUpdate()
        {
            base.LateUpdate();

            float hoverZLast = hoverZAct;
            // With hoverZ -10 and overPercent 0.5, the offset is -5. Vector3.back * -5 puts the
            // objects at z 5, and their whole localPosition is replaced, so x and y become 0.
            hoverZAct = overPercent * hoverZ;

            if (hoverZAct != hoverZLast)
            {
                if (hoverZLast != 0)
                {
                    foreach (GameObject go in hoverObjects)
                        go.transform.localPosition = Vector3.back * -hoverZLast;
                }

                foreach (GameObject go in hoverObjects)
                    go.transform.localPosition = Vector3.back * hoverZAct;
            }
        }
    }
}
