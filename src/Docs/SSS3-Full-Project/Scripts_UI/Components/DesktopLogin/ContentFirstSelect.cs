/*
 * Holds the three buttons of the first choice panel; it has no behaviour of its own.
 */
using UnityEngine;
using DrariFen.UI;

namespace DrariFen.SSS3.UI.Screens.Components.DesktopLogin {
public class ContentFirstSelect : MonoBehaviour
{
    public UIButton buttonTryIt;
    public UIButton buttonUnlock;
    public UIButton buttonExit;
}
}
