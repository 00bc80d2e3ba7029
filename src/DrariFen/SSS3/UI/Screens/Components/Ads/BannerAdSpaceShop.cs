/*
 * Shows one of several main images, rotating to the next one each time the banner is enabled,
 * together with a carousel whose cell clicks open that cell's link. Init wires the carousel to
 * ActionCarouselCell, which reports the click to analytics with the object's name before it opens
 * the URL.
 */
namespace DrariFen.SSS3.UI.Screens.Components.Ads
{
    using DrariFen.SSS3.UI.Screens.Components.Ads.SpaceShop;
    using System.Collections.Generic;
    using UnityEngine;

    public class BannerAdSpaceShop : BannerAdCustom
    {
        public Carousel carousel;
        public List<GameObject> mainImages = new List<GameObject>();
        private int mainImageKey = -1;

        public override void Init(SSS3UIControl _ui)
        {
            base.Init(_ui);

            carousel.Init(ActionCarouselCell);
        }

        public void ActionCarouselCell(Carousel.CellData data)
        {
            // Cells with a null or empty link do nothing when clicked.
            if (data != null && !string.IsNullOrEmpty(data.link))
            {
                com.kleberswf.lib.core.Singleton<SSS3Firebase>.Instance.AdClick(name);
                ui.engine.OpenURL(data.link);
            }
        }

        public override bool IsBannerValid()
        {
            // The banner is valid only if at least one main image is set.
            return mainImages.Count > 0;
        }

        private void OnEnable()
        {
            if (mainImages.Count > 0)
            {
                // The first enable picks a random image, and each later enable moves to the next
                // one and wraps; with three images, key 2 becomes 0.
                if (mainImageKey == -1)
                {
                    mainImageKey = Random.Range(0, mainImages.Count);
                }
                else
                {
                    mainImageKey++;
                    if (mainImageKey >= mainImages.Count) mainImageKey = 0;
                }
                for (int ci = 0; ci < mainImages.Count; ci++) mainImages[ci].SetActive(ci == mainImageKey);
            }
        }
    }
}
