/*
 * Exposes three inspector-assigned credit buttons; it holds no logic of its own.
 */
using UnityEngine;

namespace DrariFen.SSS3.UI.Screens.Components.MainMenu
{
    public class ContentCredits : MonoBehaviour
    {
		public DrariFen.UI.UIButton buttonTravis;
		public DrariFen.UI.UIButton buttonImphenzia;
		public DrariFen.UI.UIButton buttonCelestrak;
	}
}
