/*
 * Adds nothing to BannerAdCustom; it only serves as a distinct component type.
 */
using UnityEngine;
using DrariFen.UI;

namespace DrariFen.SSS3.UI.Screens.Components.Ads {
public class BannerAdIxtario : BannerAdCustom
{

}
}
