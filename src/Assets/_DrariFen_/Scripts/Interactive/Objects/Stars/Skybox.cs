/*
 * Skybox element whose near and far range, and whose usability, depend on the view staying within
 * ViewDistStarsMove and within the element's radius. Usability also requires at least one
 * available external bundle, and every available bundle must be loaded and attached.
 */
using UnityEngine;

namespace DrariFen.Stars
{
    public class Skybox : Element
    {
        private MDist ViewDistStarsMove = new MDist(1, 15);

        protected override bool UpdateViewNearFar(View view)
        {
            // Returns false and leaves near and far untouched once the view position exceeds
            // ViewDistStarsMove or the radius.
            if (viewPosition > ViewDistStarsMove || viewPosition > _radius)
                return false;

            // Far is the view position plus radius × 1.7320508, and near is radius × 0.57735026
            // minus the view position. For radius 10 and view position 2 in the same space, far is
            // 19.32 and near is 3.77.
            float sphere2DDistance = _radius.size * 0.57735026f;
            float sphere3DDiameterDistance = _radius.size * 1.7320508f;

            viewFar.CopyFrom(viewPosition);
            viewFar.AddDist(sphere3DDiameterDistance, _radius.space);

            viewNear.size = sphere2DDistance;
            viewNear.space = _radius.space;
            viewNear.SubDist(viewPosition);

            return true;
        }

        /// <summary>
        /// True as soon as any external bundle reports available; false with no bundle list.
        /// </summary>
        public bool IsAvailable()
        {
            if (externalBundles == null)
                return false;

            foreach (var extBundle in externalBundles)
                if (extBundle.IsAvailable())
                    return true;
            return false;
        }

        public bool IsLoadedAndAttached()
        {
            if (externalBundles == null)
                return false;

            if (!IsAvailable())
                return false;

            // Only available bundles are checked, and each of them must be loaded and attached.
            if (externalBundles != null)
                foreach (var extBundle in externalBundles)
                    if (extBundle.IsAvailable())
                        if (!extBundle.IsLoadedAndAttached())
                            return false;
            return true;
        }

        public bool IsSkyboxEnabledAndValid()
        {
            // Requires a strict less-than against ViewDistStarsMove, so a view exactly at that
            // distance disables the skybox.
            return IsAvailable() && IsLoadedAndAttached() && enableElement && (viewPosition < ViewDistStarsMove);
        }
    }
}
