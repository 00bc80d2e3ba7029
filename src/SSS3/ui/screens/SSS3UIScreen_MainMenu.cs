/*
 * Main menu screen that pairs four content panels with four tab buttons, plus buttons that open
 * pages through ui.engine or switch to other screens. Init builds the parallel contents and
 * contentMenuButtons arrays and wires the buttons. Each LateUpdate works out which menu buttons
 * are visible from the ProjectSwitcher and DesktopVersionCheck singletons, and after each enable
 * it picks the default tab once. SetContent shows one panel, highlights its tab and points the
 * scroll view at it.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using TMPro;

using com.kleberswf.lib.core;

using DrariFen.UI;

using DrariFen.SSS3.UI.Screens.Components.MainMenu;
using DrariFen.SSS3.UI;
using DrariFen.SSS3.UI.Screens.Components.Ads;

namespace DrariFen.SSS3.UI.Screens
{
	public class SSS3UIScreen_MainMenu : SSS3UIScreen
	{
		public enum ContentType
		{
			None,

			Upgrade,
			News,
			Motivation,
			Credits,
		}

		public ScrollRect scrollRect;
		public UIButton buttonClose;

		public GameObject menuPartContacts;
		public UIButton menuButtonEmain;
		public UIButton menuButtonWeb;
		public UIButton menuButtonFB;
		public UIButton menuButtonUpgrade;
		public UIButton menuButtonHomepage;
		public UIButton menuButtonNews;
		public UIButton menuButtonUpdate;
		public UIButton menuButtonMotivation;
		public UIButton menuButtonCredits;
		public UIButton menuButtonMerchandise;
		public UIButton menuButtonRateUs;

		public BannerAdSpaceShop adSpaceShop;

		public TextMeshProUGUI fieldVersion;

		/// <summary>
		/// None until the first SetContent call; GetSubScreenID reports this value's name.
		/// </summary>
		[NonSerialized] public ContentType contentType = ContentType.None;
		public ContentUpgrade contentUpgrade;
		public ContentNews contentNews;
		public ContentMotivation contentMotivation;
		public ContentCredits contentCredits;

		private GameObject[] contents;
		/// <summary>
		/// Kept in the same order as contents, because SetContent indexes both arrays with the same
		/// i.
		/// </summary>
		private UIButton[] contentMenuButtons;

		/// <summary>
		/// Set by OnEnable and used up in the next LateUpdate, so the default tab is chosen once
		/// each time the menu becomes active.
		/// </summary>
		private bool enablePending;

		public override string
		GetScreenID()
		{
			return "MainMenu";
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

			buttonClose.onClick += ActionClose;

			contents = new GameObject[]
			{
				contentUpgrade.gameObject,
				contentNews.gameObject,
				contentMotivation.gameObject,
				contentCredits.gameObject,
			};

			contentMenuButtons = new UIButton[]
			{
				menuButtonUpgrade,
				menuButtonNews,
				menuButtonMotivation,
				menuButtonCredits,
			};

			menuButtonUpgrade.onClick += () =>
			{
				SetContent(ContentType.Upgrade);
			};

			menuButtonHomepage.onClick += () =>
			{
				ui.engine.OpenHomepage();
			};

			menuButtonNews.onClick += () =>
			{
				SetContent(ContentType.News);
			};

			menuButtonUpdate.onClick += () =>
			{
				ui.SetScreen(ui.desktopVersionUpdate);
			};

			menuButtonMotivation.onClick += () =>
			{
				SetContent(ContentType.Motivation);
			};

			menuButtonCredits.onClick += () =>
			{
				SetContent(ContentType.Credits);
			};

			menuButtonMerchandise.onClick += () =>
			{
				// The shop ad space is handed to the ads screen before that screen becomes
				// current.
				ui.ads.ShowAd(adSpaceShop, false);
				ui.SetScreen(ui.ads);
			};

			menuButtonEmain.onClick += () =>
			{
				ui.engine.OpenContactEmail();
			};

			menuButtonWeb.onClick += () =>
			{
				ui.engine.OpenHomepage();
			};

			menuButtonFB.onClick += () =>
			{
				ui.engine.OpenOnFacebook();
			};


			contentNews.buttonSpaceLab.onClick += () =>
			{
				ui.engine.OpenHomepageLab();
			};

			contentNews.buttonNewsletter.onClick += () =>
			{
				ui.engine.OpenHomepageNewsletter();
			};

			contentCredits.buttonTravis.onClick += () =>
			{
				ui.engine.OpenURL("https://soundcloud.com/composer-one-music");
			};

			contentCredits.buttonImphenzia.onClick += () =>
			{
				ui.engine.OpenURL("https://soundcloud.com/composer-two-music");
			};

			contentCredits.buttonCelestrak.onClick += () =>
			{
				ui.engine.OpenURL("https://celestrak.com/NORAD/elements/");
			};


			// The upgrade panel receives the UI control for its own setup.
			contentUpgrade.Init(_ui);

			fieldVersion.text = "v " + Application.version;
		}

		private void
		OnEnable()
		{
			enablePending = true;
		}

		protected override void
		LateUpdate()
		{
			base.LateUpdate();

			// Upgrade, rate and homepage buttons are always off here. News is hidden when
			// ProjectSwitcher disables it, and Update shows only while a newer version is pending.
			bool enableButtonUpgrade = false;
			bool enableButtonRateUs = false;
			bool enableButtonHomepage = false;
			bool enableButtonNews = true;
			bool enableButtonEmail = true;
			bool enableButtonWeb = true;
			bool enableButtonFB = true;
			bool enableButtonUpdate = false;
			bool enableButtonMerchandise = true;

			if (Singleton<ProjectSwitcher>.Instance.disableNewsScreen)
			{
				enableButtonNews = false;
			}

			enableButtonUpdate = (Singleton<DesktopVersionCheck>.Instance.status == DesktopVersionCheck.Status.FinishedVersionPending);

			menuButtonUpgrade.gameObject.SetActive(enableButtonUpgrade);
			menuButtonRateUs.gameObject.SetActive(enableButtonRateUs);
			menuButtonHomepage.gameObject.SetActive(enableButtonHomepage);
			menuButtonNews.gameObject.SetActive(enableButtonNews);
			menuButtonEmain.gameObject.SetActive(enableButtonEmail);
			menuButtonWeb.gameObject.SetActive(enableButtonWeb);
			menuButtonFB.gameObject.SetActive(enableButtonFB);
			menuButtonUpdate.gameObject.SetActive(enableButtonUpdate);
			menuButtonMerchandise.gameObject.SetActive(enableButtonMerchandise);

			// The contacts block is hidden only when all three contact buttons are inactive.
			menuPartContacts.SetActive(menuButtonEmain.gameObject.activeSelf
				|| menuButtonWeb.gameObject.activeSelf
				|| menuButtonFB.gameObject.activeSelf);

			if (enablePending)
			{
				enablePending = false;

				/*
				Main menu pops up lastly. If we want to show it not app rate,
				but for example news, we need to set news content as active
				(since by default upgrade/upsell content becomes active) only
				when the main menu is gonna be shown, otherwise, lastly appearing
				main menu flickers, because content have been switched from
				upgrade to another content.
				*/

				// Switch to news by default
				ContentType contentTypeTemp = ContentType.News;
				// If disableNewsScreen is true, the default tab becomes Motivation instead of
				// News.
				if (contentTypeTemp == ContentType.News && Singleton<ProjectSwitcher>.Instance.disableNewsScreen)
				{
					contentTypeTemp = ContentType.Motivation;
				}

				SetContent(contentTypeTemp);
			}
		}

		private void
		SetContent(ContentType	_contentType)
		{
			// Asking for the current tab returns early, so the scroll position is not reset to the
			// top.
			if (contentType == _contentType)
				return;

			contentType = _contentType;

			GameObject contentToShow = null;

			switch (contentType)
			{
				case ContentType.Upgrade:
					contentToShow = contentUpgrade.gameObject;
					break;

				case ContentType.News:
					contentToShow = contentNews.gameObject;
					break;

				case ContentType.Motivation:
					contentToShow = contentMotivation.gameObject;
					break;

				case ContentType.Credits:
					contentToShow = contentCredits.gameObject;
					break;
			}

			int i;
			for (i = 0; i < contents.Length; i++)
			{
				bool enable = (contents[i] == contentToShow); 
				contents[i].SetActive(enable);
				// The tab highlight follows the panel by index, including Upgrade while its button
				// is hidden.
				contentMenuButtons[i].sel.v = enable;

				if (enable)
				{
					// Rebinds the scroll view to the shown panel and jumps to its top, where y = 1
					// is the upper end.
					scrollRect.content = contents[i].GetComponent<RectTransform>();
					scrollRect.normalizedPosition = Vector2.one;
				}
			}
		}

		/// <summary>
		/// Public way to open the Upgrade tab. If an enable is still pending, the next LateUpdate
		/// switches to the default tab instead.
		/// </summary>
		public void
		SetContentUpgrade()
		{
			SetContent(ContentType.Upgrade);
		}
	}
}
