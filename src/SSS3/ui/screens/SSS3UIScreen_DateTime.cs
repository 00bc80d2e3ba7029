/*
 * Date and time panel: Init wires three buttons, where the actual-time button toggles the shared
 * date between Actual and Pause and the GMT button opens the gmtSelect screen.
 */
using DrariFen.UI;
using DrariFen.Localization.Base;
using DrariFen.UI.TimeSchedule;

namespace DrariFen.SSS3.UI.Screens
{
	public class SSS3UIScreen_DateTime : SSS3UIScreen
	{
		public Date date;
		public UIButton buttonClose;
		public UIButton buttonActualTime;
		public UIButton buttonGMT;

		public override string GetScreenID()
		{
			return "DateTime";
		}

		public override void
		Init(
			SSS3UIControl	ui)
		{
			base.Init(ui);

			buttonClose.onClick += ActionClose;
			buttonActualTime.onClick += ClickActualTime;
			buttonGMT.onClick += ClickGMT;
		}

		private void
		ClickActualTime()
		{
			if (date.playType != Date.PlayType.Actual)
			{
				date.SetPlayType(Date.PlayType.Actual);
			}
			else
			{
				date.SetPlayType(Date.PlayType.Pause);
			}
		}

		private void
		ClickGMT()
		{
			ui.SetScreen(ui.gmtSelect);
		}

		protected override void
		LateUpdate()
		{
			base.LateUpdate();

			// Polled every frame, so the highlight follows play-type changes made elsewhere as
			// well as clicks here.
			buttonActualTime.sel.v = (date.playType == Date.PlayType.Actual);
		}
	}
}
