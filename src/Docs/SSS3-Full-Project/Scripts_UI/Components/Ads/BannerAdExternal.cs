/*
 * Custom banner filled at runtime from SSS3ExternalBanners.Banner data. The id, link, sprite and
 * randomize group are copied over, and the aspect fitter takes the ratio of the sprite texture's
 * width to its height.
 */
using UnityEngine;
using UnityEngine.UI;
using DrariFen.UI;

namespace DrariFen.SSS3.UI.Screens.Components.Ads {
public class BannerAdExternal : BannerAdCustom
{
    public Image image;
    public AspectRatioFitter aspectRatioFitter;

    public void Init(SSS3UIControl ui, SSS3ExternalBanners.Banner bannerData) {
        base.Init(ui);

        id = bannerData.id;
        targetURL = bannerData.link;
        this.image.sprite = bannerData.image;
        // Casting to float before dividing keeps the fraction, so a 728x90 texture gives about
        // 8.09 rather than 8.
        aspectRatioFitter.aspectRatio = (float)(bannerData.image.texture.width) / bannerData.image.texture.height;
        randomizeGroup = bannerData.randomizeGroup;
    }

    /// <summary>
    /// Label order is the id first, then any type other than Other, and finally the image's texture
    /// name.
    /// </summary>
    public override string ToString() {
        if (!string.IsNullOrEmpty(id)) {
            return id;
        }
        if (type != Type.Other) {
            return type.ToString();
        }
        return this.image.mainTexture.name;
    }
}
}
