/*
 * Info screen whose only button, OK, closes it through the base ActionClose.
 */
using UnityEngine;

using TMPro;

using DrariFen.UI;

namespace DrariFen.SSS3.UI.Screens
{
	public class SSS3UIScreen_Geo : SSS3UIScreen
	{
		public UIButton buttonOK;

		public override string
		GetScreenID()
		{
			return "Geo";
		}

		public override void
		Init(
			SSS3UIControl	_ui)
		{
			base.Init(_ui);

			buttonOK.onClick += ActionClose;
		}
	}
}
