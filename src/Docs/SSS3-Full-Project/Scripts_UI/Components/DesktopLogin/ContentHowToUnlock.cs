/*
 * Holds the buttons of the how-to-unlock panel; it has no behaviour of its own.
 */
using UnityEngine;
using DrariFen.UI;

namespace DrariFen.SSS3.UI.Screens.Components.DesktopLogin {
public class ContentHowToUnlock : MonoBehaviour {
    public UIButton buttonStepCreateAccount;
    public UIButton buttonStepPurchase;

    public UIButton buttonBack;
}
}
