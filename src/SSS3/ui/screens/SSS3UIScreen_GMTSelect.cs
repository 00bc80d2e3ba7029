/*
 * Time zone picker screen: when the GMT table confirms, the screen closes through ActionClose.
 */
using UnityEngine;

using TMPro;

using DrariFen.UI.GMTTable;

namespace DrariFen.SSS3.UI.Screens
{
	public class SSS3UIScreen_GMTSelect : SSS3UIScreen
	{
		public UIGMTTable gmtTable;

		public override string
		GetScreenID()
		{
			return "GMTSelect";
		}

		public override void
		Init(
			SSS3UIControl	ui)
		{
			base.Init(ui);

			gmtTable.onConfirm += ActionClose;
		}
	}
}
