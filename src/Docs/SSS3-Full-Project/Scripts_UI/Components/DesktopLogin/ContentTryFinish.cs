/*
 * Holds the four buttons of the trial-finished panel; it has no behaviour of its own.
 */
using UnityEngine;
using DrariFen.UI;

namespace DrariFen.SSS3.UI.Screens.Components.DesktopLogin {
public class ContentTryFinish : MonoBehaviour
{
    public UIButton buttonTryItMore;
    public UIButton buttonPurchase;
    public UIButton buttonOnlineVersion;
    public UIButton buttonBack;
}
}
