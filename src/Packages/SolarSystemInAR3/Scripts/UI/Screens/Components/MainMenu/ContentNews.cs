/*
 * Exposes two inspector-assigned news buttons; it holds no logic of its own.
 */
using DrariFen.UI;
using UnityEngine;

namespace DrariFen.SSS3.UI.Screens.Components.MainMenu
{
    public class ContentNews : MonoBehaviour
    {
		public DrariFen.UI.UIButton buttonSpaceLab;
		public DrariFen.UI.UIButton buttonNewsletter;
	}
}
