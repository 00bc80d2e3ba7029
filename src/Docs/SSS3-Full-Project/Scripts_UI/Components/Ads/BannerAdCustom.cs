/*
 * Clickable banner that opens targetURL. Init wires the button to BannerAction, which reports the
 * click to the SSS3Firebase singleton using the object name and then asks ui.engine to open the
 * link.
 */
using UnityEngine;
using DrariFen.UI;

namespace DrariFen.SSS3.UI.Screens.Components.Ads {
public class BannerAdCustom : BannerAdBase
{
    public UIButton button;
	public string targetURL = "";

    public override void Init(SSS3UIControl _ui) {
        base.Init(_ui);
        button.onClick += BannerAction;
    }

    /// <summary>
    /// A banner whose link is null or empty counts as invalid.
    /// </summary>
    public override bool IsBannerValid() {
        return !string.IsNullOrEmpty(targetURL);
    }

    protected virtual void BannerAction() {
        if (!string.IsNullOrEmpty(targetURL)) {
            com.kleberswf.lib.core.Singleton<SSS3Firebase>.Instance.AdClick(name);
            ui.engine.OpenURL(targetURL);
        }
    }
}
}
