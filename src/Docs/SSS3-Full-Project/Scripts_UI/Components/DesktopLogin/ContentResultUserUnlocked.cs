/*
 * Holds the OK button and the user name field of the unlocked result panel.
 */
using UnityEngine;
using DrariFen.UI;

namespace DrariFen.SSS3.UI.Screens.Components.DesktopLogin {
public class ContentResultUserUnlocked : MonoBehaviour
{
    public UIButton buttonOk;

    public TMPro.TextMeshProUGUI fieldUserName;
}
}
