/*
 * Runs a gate screen that shows one of eight content panels at a time (trial start and finish,
 * login form, unlock help, loading, error and success), chosen by ContentType. Init wires each
 * panel's buttons to SetContent transitions, to pages opened through ui.engine, or to the trial
 * and login actions, then shows FirstSelect. A login submit shows Loading and passes the
 * credentials to the UnlockDesktop singleton, whose callback ResultFromWeb picks an error
 * sub-panel or the unlocked panel. Trial state lives on that same singleton: starting a trial
 * jumps to the scene view, and the public SetTrialFinished marks it stopped and shows TryFinish.
 */
using UnityEngine;
using UnityEngine.UI;

using com.kleberswf.lib.core;

using DrariFen.SSS3.UI.Screens.Components.DesktopLogin;
using System;

namespace DrariFen.SSS3.UI.Screens
{
	public class SSS3UIScreen_DesktopLogin : SSS3UIScreen
	{
		public enum ContentType
		{
			None,
			FirstSelect,
			TryStart,
			TryFinish,
			LoginTable,
			HowToUnlock,
			Loading,
			ResultError,
			ResultUserUnlocked,
		}

		/// <summary>
		/// None until the first SetContent, so the SetContent(FirstSelect) call that Init makes
		/// passes the equality check and takes effect.
		/// </summary>
		[NonSerialized] public ContentType contentType = ContentType.None;
		public ContentFirstSelect contentFirstSelect;
		public ContentTryStart contentTryStart;
		public ContentTryFinish contentTryFinish;
		public ContentLoginTable contentLoginTable;
		public ContentHowToUnlock contentHowToUnlock;
		public GameObject contentLoading;
		public ContentResultError contentResultError;
		public ContentResultUserUnlocked contentResultUserUnlocked;

		/// <summary>
		/// Built in Init. SetContent turns on only the entry that matches contentType, so a panel
		/// left out of this array would never be hidden.
		/// </summary>
		private GameObject[] contents;

		public override string
		GetScreenID()
		{
			return "Ads";
		}

		public override string
		GetSubScreenID()
		{
			return contentType.ToString();
		}

		public override void
		Init(
			SSS3UIControl	_ui)
		{
			base.Init(_ui);

			contents = new GameObject[]
			{
				contentFirstSelect.gameObject,
				contentTryStart.gameObject,
				contentTryFinish.gameObject,
				contentLoginTable.gameObject,
				contentHowToUnlock.gameObject,
				contentLoading.gameObject,
				contentResultError.gameObject,
				contentResultUserUnlocked.gameObject,
			};

			contentLoginTable.Init();

			contentFirstSelect.buttonTryIt.onClick += () =>
			{
				// A trial.count of 0 opens TryStart; any other count, for example 1, goes straight
				// to TryFinish.
				SetContent(Singleton<UnlockDesktop>.Instance.trial.count == 0
					? ContentType.TryStart
					: ContentType.TryFinish);
			};

			contentFirstSelect.buttonUnlock.onClick += () =>
			{
				SetContent(ContentType.LoginTable);
			};

			contentFirstSelect.buttonExit.onClick += () =>
			{
				Application.Quit();
			};

			contentTryStart.buttonTryIt.onClick += ActionTrialStart;

			contentTryStart.buttonOnlineVersion.onClick += () =>
			{
				ui.engine.OpenHomepage();
			};

			contentTryStart.buttonBack.onClick += () =>
			{
				SetContent(ContentType.FirstSelect);
			};

			contentTryFinish.buttonTryItMore.onClick += ActionTrialStart;

			contentTryFinish.buttonPurchase.onClick += () =>
			{
				ui.engine.OpenHomepageDesktopDownload();
			};

			contentTryFinish.buttonOnlineVersion.onClick += () =>
			{
				ui.engine.OpenHomepage();
			};

			contentTryFinish.buttonBack.onClick += () =>
			{
				SetContent(ContentType.FirstSelect);
			};

			contentLoginTable.buttonHowToUnlock.onClick += () =>
			{
				SetContent(ContentType.HowToUnlock);
			};

			contentLoginTable.buttonActivationCode.onClick += () =>
			{
				ui.SetPopup(SSS3UIScreen_Popup.Preset.ActivationCode);
			};

			contentLoginTable.buttonBack.onClick += () =>
			{
				SetContent(ContentType.FirstSelect);
			};

			contentLoginTable.onSubmit += ActionLoginSubmit;

			contentLoginTable.Init();


			contentHowToUnlock.buttonStepCreateAccount.onClick += () =>
			{
				ui.engine.OpenHomepageRegister();
			};

			contentHowToUnlock.buttonStepPurchase.onClick += () =>
			{
				ui.engine.OpenHomepageDesktopDownload();
			};

			contentHowToUnlock.buttonBack.onClick += () =>
			{
				SetContent(ContentType.LoginTable);
			};

			contentResultError.buttonBack.onClick += () =>
			{
				SetContent(ContentType.LoginTable);
			};

			contentResultError.buttonRetry.onClick += () =>
			{
				// The form is shown before SubmitCheck runs, and its fields still hold the last
				// entered values because nothing here clears them.
				SetContent(ContentType.LoginTable);
				contentLoginTable.SubmitCheck();
			};

			contentResultError.Init();


			contentResultUserUnlocked.buttonOk.onClick += () =>
			{
				ui.SetScreen(ui.sceneView);
			};

			// Called after all the wiring, so the first visible panel already has working buttons.
			SetFirst();
		}

		public void
		SetFirst()
		{
			SetContent(ContentType.FirstSelect);
		}

		public void
		SetTrialFinished()
		{
			// Clears the running flag on the shared trial before the panel is chosen.
			Singleton<UnlockDesktop>.Instance.trial.running = false;

			// From a count of 2 upward the try-more button is hidden, and nothing in this class
			// turns it back on.
			if (Singleton<UnlockDesktop>.Instance.trial.count >= 2)
			{
				contentTryFinish.buttonTryItMore.gameObject.SetActive(false);
			}
			
			SetContent(ContentType.TryFinish);
		}

		public void
		SetContent(ContentType	_contentType)
		{
			// Asking for the current type does nothing, so no objects are toggled again.
			if (contentType == _contentType)
				return;

			contentType = _contentType;

			// Stays null for None, which makes the loop below hide every panel.
			GameObject contentToShow = null;

			switch (contentType)
			{
				case ContentType.FirstSelect:
					contentToShow = contentFirstSelect.gameObject;
					break;

				case ContentType.TryStart:
					contentToShow = contentTryStart.gameObject;
					break;

				case ContentType.TryFinish:
					contentToShow = contentTryFinish.gameObject;
					break;

				case ContentType.LoginTable:
					contentToShow = contentLoginTable.gameObject;
					break;

				case ContentType.HowToUnlock:
					contentToShow = contentHowToUnlock.gameObject;
					break;

				case ContentType.Loading:
					contentToShow = contentLoading.gameObject;
					break;

				case ContentType.ResultError:
					contentToShow = contentResultError.gameObject;
					break;

				case ContentType.ResultUserUnlocked:
					contentToShow = contentResultUserUnlocked.gameObject;
					break;
			}

			foreach (GameObject content in contents)
			{
				content.SetActive(content == contentToShow);
			}
		}


		private void
		ActionTrialStart()
		{
			Singleton<UnlockDesktop>.Instance.trial.Start();
			ui.SetScreen(ui.sceneView);
		}

		private void
		ActionLoginSubmit(string userName, string userPassword)
		{
			// Loading stays up until ResultFromWeb switches away from it.
			SetContent(ContentType.Loading);

			// ResultFromWeb is passed as the completion callback for the request.
			Singleton<UnlockDesktop>.Instance.LogInAndVerifyPurchase(userName, userPassword, ResultFromWeb);
		}

		private void
		ResultFromWeb(UnlockDesktop.LoadUserFromWebResult	result)
		{
			switch (result)
			{
				// Any result not listed below leaves the current panel, so Loading stays visible.
				default:
					return;

				case UnlockDesktop.LoadUserFromWebResult.CustomError:
					SetContent(ContentType.ResultError);
					// Each error case first shows the error container, then selects which message
					// inside it is active.
					contentResultError.SetContent(contentResultError.contentResultCustomError.gameObject);
					break;

				case UnlockDesktop.LoadUserFromWebResult.ConnectionError:
					SetContent(ContentType.ResultError);
					contentResultError.SetContent(contentResultError.contentResultConnectionError.gameObject);
					break;

				case UnlockDesktop.LoadUserFromWebResult.UserNotFound:
					SetContent(ContentType.ResultError);
					contentResultError.SetContent(contentResultError.contentResultUserNotFound.gameObject);
					break;

				case UnlockDesktop.LoadUserFromWebResult.UserNotUnlocked:
					SetContent(ContentType.ResultError);
					contentResultError.SetContent(contentResultError.contentResultUserNotUnlocked.gameObject);
					break;

				case UnlockDesktop.LoadUserFromWebResult.UserUnlocked:
					SetContent(ContentType.ResultUserUnlocked);
					// The shown name is taken from the login form, with outer whitespace trimmed,
					// because the result value carries no name.
					contentResultUserUnlocked.fieldUserName.text = contentLoginTable.fieldUserName.text.Trim();
					break;
			}
		}
	}
}
