/*
 * Drives the main menu screen, a column of buttons over a shared scroll view. Four buttons switch
 * which content panel fills the view, and the rest open external pages or another screen through
 * ControlSSS3.A. Awake wires all handlers once. OnEnable resets the view to the news panel and
 * refreshes which buttons are visible each time the menu opens. Both close controls only raise
 * onButtonClose.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class ControlUI_ScreenMainMenu : MonoBehaviour {
	public UI_Stats_Element BackgroundClose;
	public UI_Stats_Element ButtonClose;
	public Action onButtonClose;
	public ScrollRect scrollRect;

	public UI_Stats_Element BtnUnlockMenu;
	public UI_Stats_Element BtnHomepage;
	public UI_Stats_Element BtnNews;
	public UI_Stats_Element BtnUpdate;
	public UI_Stats_Element BtnMotivation;
	public UI_Stats_Element BtnCredits;
	public UI_Stats_Element BtnRateUs;
	public UI_Stats_Element BtnEmail;
	public UI_Stats_Element BtnWeb;
	public UI_Stats_Element BtnFB;

	public GameObject CntUnlock;
	public GameObject CntNews;
	public GameObject CntMotivation;
	public GameObject CntCredits;

	public UI_Stats_Element CntBtnSpaceLab;
	public UI_Stats_Element CntBtnNewsletter;

	public UI_Stats_Element CntBtnUnlock;
	public UI_Stats_Element CntBtnRestorePurchase;
	public TMPro.TextMeshProUGUI CntBtnUnlockPriceText;

	public UI_Stats_Element CntBtnBrarevan;
	public UI_Stats_Element CntBtnTalteto;

	/// <summary>
	/// cnts and btns are index-aligned: entry i of btns is the tab that shows entry i of cnts, and
	/// SetCnt relies on this pairing.
	/// </summary>
	GameObject[] cnts;
	UI_Stats_Element[] btns;

	//-----------------------------------------
	void Awake () {
		ButtonClose.onClick += OnCloseAction;
		BackgroundClose.onClick += OnCloseAction;
		CntBtnRestorePurchase.gameObject.SetActive(false);

		cnts = new GameObject[] {
			CntUnlock,
			CntNews,
			CntMotivation,
			CntCredits
		};

		btns = new UI_Stats_Element[] {
			BtnUnlockMenu,
			BtnNews,
			BtnMotivation,
			BtnCredits
		};

		// Handlers use += so they add to, rather than replace, whatever the elements already had.
		BtnUnlockMenu.onClick += () => { SetCnt (CntUnlock); };
		BtnHomepage.onClick += () => { ControlSSS3.A.OpenHomepage(); };
		BtnNews.onClick += () => { SetCnt (CntNews); };
		BtnUpdate.onClick += () => { ControlSSS3.A.ui.SetScreenAndView(ControlUI.UIScreen.DesktopVersionUpdate); };
		BtnMotivation.onClick += () => { SetCnt (CntMotivation); };
		BtnCredits.onClick += () => { SetCnt (CntCredits); };
		BtnEmail.onClick += () => { ControlSSS3.A.OpenContactEmail(); };
		BtnWeb.onClick += () => { ControlSSS3.A.OpenHomepage(); };
		BtnFB.onClick += () => { ControlSSS3.A.OpenOnFacebook(); };

		CntBtnSpaceLab.onClick += () => { ControlSSS3.A.OpenHomepageLab(); };
		CntBtnNewsletter.onClick += () => { ControlSSS3.A.OpenHomepageNewsletter(); };
		CntBtnBrarevan.onClick += () => { OpenURLBrarevan(); };
		CntBtnTalteto.onClick += () => { OpenURLTalteto(); };
	}

	void OnCloseAction(){
		if (onButtonClose != null) {
			onButtonClose ();
		}
	}

	void OnEnable(){
		// Every opening starts on the news panel, whichever tab was open before.
		SetCnt (CntNews);
		UpdateType ();
	}

	void OnDisable(){
	}

	void UpdateType(){
		// Unlock, rate and homepage buttons are always hidden and the web button always shown;
		// only the update button depends on state.
		BtnUnlockMenu.gameObject.SetActive(false);
		BtnRateUs.gameObject.SetActive(false);
		BtnHomepage.gameObject.SetActive(false);
		BtnWeb.gameObject.SetActive(true);

		BtnUpdate.gameObject.SetActive(false);
		// The update button shows only when the desktop version check reports
		// FinishedVersionPending.
		BtnUpdate.gameObject.SetActive( com.kleberswf.lib.core.Singleton<DesktopVersionCheck>.Instance.status == DesktopVersionCheck.Status.FinishedVersionPending);
	}

	void SetCnt(GameObject cnt){
		for(int i = 0; i < cnts.Length; i++){
			// Passing an object not in cnts deactivates every panel, selects no tab and leaves the
			// scroll content on its previous target.
			bool sel = cnt == cnts[i];
			cnts[i].gameObject.SetActive(sel);
			btns [i].stats.sel.v = sel;

			if (sel == true) {
				scrollRect.content = cnts [i].GetComponent<RectTransform> ();
				// Vector2.one puts the vertical normalized position at 1, which scrolls a newly
				// shown panel back to its top.
				scrollRect.normalizedPosition = Vector2.one;
			}
		}
	}

	void OpenURLBrarevan(){
		ControlSSS3.A.OpenURL ("https://soundcloud.com/composer-one");
	}

	void OpenURLTalteto(){
		ControlSSS3.A.OpenURL ("https://soundcloud.com/composer-two");
	}
}
