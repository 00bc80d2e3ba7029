/*
 * Shows a pending desktop update reported by the DesktopVersionCheck singleton. LateUpdate keeps
 * calling UpdateTexts until that check reaches FinishedVersionPending, then fills the version
 * label and the description list once. Download opens the data url. Later, and the automatic close
 * when there is nothing to show, go through ActionClose, which sets wasManuallyClosed.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

using com.kleberswf.lib.core;

using DrariFen.SSS3.UI.Screens.Components.DesktopVersionUpdate;
using System;

namespace DrariFen.SSS3.UI.Screens
{
	public class SSS3UIScreen_DesktopVersionUpdate : SSS3UIScreen
	{
		public TextsList textsList;
		public TextMeshProUGUI fieldVersion;
		public DrariFen.UI.UIButton buttonDownload;
		public DrariFen.UI.UIButton buttonLater;

		/// <summary>
		/// Set on every close through this class, including the automatic close in UpdateTexts.
		/// </summary>
		[NonSerialized] public bool wasManuallyClosed;
		private bool textsUpdated;

		public override string
		GetScreenID()
		{
			return "DesktopVersionUpdate";
		}

		public override void
		Init(
			SSS3UIControl	_ui)
		{
			base.Init(_ui);

			buttonDownload.onClick += ActionButtonDownload;
			buttonLater.onClick += ActionClose;
		}

		private void
		ActionButtonDownload()
		{
			ui.engine.OpenURL(Singleton<DesktopVersionCheck>.Instance.data.url);
		}

		protected override void
		ActionClose()
		{
			wasManuallyClosed = true;
			base.ActionClose();
		}

		protected override void
		LateUpdate()
		{
			// Polls each frame until the check has finished; after the first filling pass,
			// textsUpdated stops any further refill.
			if (!textsUpdated)
			{
				UpdateTexts();
			}

			base.LateUpdate();
		}

		private void
		UpdateTexts()
		{
			if (Singleton<DesktopVersionCheck>.Instance.status == DesktopVersionCheck.Status.FinishedVersionPending)
			{
				fieldVersion.text = "v" + Singleton<DesktopVersionCheck>.Instance.data.version2;
				textsUpdated = true;

				bool hasSomething = false;

				// Entries with empty text are skipped and do not count as content.
				textsList.ClearItems();

				if (Singleton<DesktopVersionCheck>.Instance.data.descs != null)
				{
					foreach (DesktopVersionCheck.DescItem descItem in Singleton<DesktopVersionCheck>.Instance.data.descs)
					{
						if (!string.IsNullOrEmpty(descItem.text))
						{
							hasSomething = true;
							textsList.AddText(descItem);
						}
					}
				}

				// Without a url both buttons are hidden. If there is also no description text, the
				// screen closes itself.
				bool hasUrl = !string.IsNullOrEmpty(Singleton<DesktopVersionCheck>.Instance.data.url);
				if (hasUrl)
				{
					hasSomething = true;
				}
				buttonDownload.gameObject.SetActive(hasUrl);
				buttonLater.gameObject.SetActive(hasUrl);

				if (!hasSomething)
				{
					ActionClose();
					return;
				}
			}
		}
	}
}
