/*
 * Holds the three buttons of the trial-start panel; it has no behaviour of its own.
 */
using UnityEngine;
using DrariFen.UI;

namespace DrariFen.SSS3.UI.Screens.Components.DesktopLogin {
public class ContentTryStart : MonoBehaviour
{
    public UIButton buttonTryIt;
    public UIButton buttonOnlineVersion;
    public UIButton buttonBack;
}
}
