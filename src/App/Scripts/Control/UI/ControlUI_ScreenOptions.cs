/*
 * Runs the options screen. Tab and sub-menu buttons ask the UI controller to switch screens, and
 * UpdateContentType then shows the one content panel that matches the requested UIScreen, marks
 * its tab as selected, and hides the tabs on the language, resolution and GMT sub-screens. For the
 * view tab, the panel depends on which scene view is active. Panels under the table holder are
 * attached to the shared ScrollRect. A side heading appears only on the language and resolution
 * screens and is translated again whenever the localization changes.
 */
using static ControlUI;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ControlUI_ScreenOptions : MonoBehaviour
{
	public UI_Stats_Element BackgroundClose;

	public UI_Stats_Element ButtonView;

	public UI_Stats_Element ButtonLocation;

	public UI_Stats_Element ButtonSystem;

	public UI_Stats_Element ButtonClose;

	public UI_Stats_Element ButtonQuit;

	public GameObject ButtonQuitHolder;

	public Action onButtonClose;

	public GameObject ContentTableHolder;

	[Space]
	public GameObject ContentHeliocentric;

	public GameObject ContentNightsky;

	public GameObject ContentPlanetSystem;

	public GameObject ContentStarsNear;

	public GameObject ContentLocation;

	public Options_System ContentSystem;

	public GameObject ContentLanguage;

	public GameObject ContentResolution;

	public GameObject ContentGMT;

	private GameObject[] contents;

	private UI_Stats_Element[] contentButtons;

	[Space]
	public TextMeshProUGUI T_sideTopic;

	private UIScreen uiScreen;

	private void Awake()
	{
		// contents lists every panel that UpdateContentType switches, and contentButtons lists
		// every tab whose selection it updates.
		contents = new GameObject[9] { ContentHeliocentric, ContentNightsky, ContentPlanetSystem, ContentStarsNear, ContentLocation, ContentSystem.gameObject, ContentLanguage, ContentResolution, ContentGMT };
		contentButtons = new UI_Stats_Element[3] { ButtonView, ButtonLocation, ButtonSystem };
		ButtonClose.onClick += OnCloseAction;
		BackgroundClose.onClick += OnCloseAction;
		ButtonView.onClick += delegate
		{
			ControlSSS3.A.ui.SetScreenAndView(UIScreen.OptionsView);
		};
		ButtonLocation.onClick += delegate
		{
			ControlSSS3.A.ui.SetScreenAndView(UIScreen.OptionsLocation);
		};
		ButtonSystem.onClick += delegate
		{
			ControlSSS3.A.ui.SetScreenAndView(UIScreen.OptionsSystem);
		};
		ContentSystem.ButtonLanguage.onClick += delegate
		{
			ControlSSS3.A.ui.SetScreenAndView(UIScreen.OptionsLanguage);
		};
		ContentSystem.ButtonResolution.onClick += delegate
		{
			ControlSSS3.A.ui.SetScreenAndView(UIScreen.OptionsResolution);
		};
		ButtonQuitHolder.gameObject.SetActive(false);
		ButtonQuitHolder.gameObject.SetActive(true);
		ButtonQuit.onClick += delegate
		{
			ControlSSS3.A.ui.ScreenPopup.ShowPreset(ControlUI_PopupScreen.Preset.ExitApp);
		};
	}

	public void UpdateContentType(UIScreen _uiScreen)
	{
		// Repeated calls for the same screen are skipped, except for OptionsView, whose panel
		// depends on the active scene view and may have changed.
		if (uiScreen == _uiScreen && uiScreen != UIScreen.OptionsView)
		{
			return;
		}
		uiScreen = _uiScreen;
		GameObject content = null;
		UI_Stats_Element selectedButton = null;
		T_sideTopic.text = "";
		switch (uiScreen)
		{
		case UIScreen.OptionsView:
			selectedButton = ButtonView;
			// Checks the views in this order and leaves content null when none is active, which
			// then hides every panel and the table holder.
			if (ControlSSS3.A.view_heliocentric.isActiveAndEnabled)
			{
				content = ContentHeliocentric;
			}
			else if (ControlSSS3.A.view_nightsky.isActiveAndEnabled)
			{
				content = ContentNightsky;
			}
			else if (ControlSSS3.A.view_planetSystem.isActiveAndEnabled)
			{
				content = ContentPlanetSystem;
			}
			else if (ControlSSS3.A.view_starsNear.isActiveAndEnabled)
			{
				content = ContentStarsNear;
			}
			break;
		case UIScreen.OptionsLocation:
			selectedButton = ButtonLocation;
			content = ContentLocation;
			break;
		case UIScreen.OptionsSystem:
			selectedButton = ButtonSystem;
			content = ContentSystem.gameObject;
			break;
		// The sub-screens leave selectedButton null, so every tab is deselected.
		case UIScreen.OptionsLanguage:
			content = ContentLanguage;
			break;
		case UIScreen.OptionsResolution:
			content = ContentResolution;
			break;
		case UIScreen.OptionsGMT:
			content = ContentGMT;
			break;
		}
		// Only panels inside the table holder become the ScrollRect content. Zeroing offsetMin
		// puts the panel's lower-left corner on its anchors.
		bool isInTable = content != null && content.transform.IsChildOf(ContentTableHolder.transform);
		if (isInTable)
		{
			ScrollRect scrollRect = GetComponentInChildren<ScrollRect>(true);
			RectTransform contentRect = content.GetComponent<RectTransform>();
			scrollRect.content = contentRect;
			contentRect.offsetMin = Vector2.zero;
		}
		GameObject[] array = contents;
		foreach (GameObject item in array)
		{
			// Calls SetActive only when the state must change, so panels already in the right
			// state are not toggled again.
			if (item.gameObject.activeSelf != (item == content))
			{
				item.gameObject.SetActive(item == content);
			}
		}
		UI_Stats_Element[] buttons = contentButtons;
		foreach (UI_Stats_Element contentButton in buttons)
		{
			contentButton.stats.sel.v = contentButton == selectedButton;
		}
		ContentTableHolder.SetActive(isInTable);
		bool showTabs = uiScreen == UIScreen.OptionsView || uiScreen == UIScreen.OptionsLocation || uiScreen == UIScreen.OptionsSystem;
		ButtonView.gameObject.SetActive(showTabs);
		ButtonLocation.gameObject.SetActive(showTabs);
		ButtonSystem.gameObject.SetActive(showTabs);
		ButtonQuit.gameObject.SetActive(showTabs);
		// Refreshes the side heading, because it depends on the uiScreen value that was just set.
		UpdateLanguage();
	}

	private void OnEnable()
	{
		I2.Loc.LocalizationManager.OnLocalizeEvent -= UpdateLanguage;
		I2.Loc.LocalizationManager.OnLocalizeEvent += UpdateLanguage;
		UpdateLanguage();
	}

	private void OnDisable()
	{
		I2.Loc.LocalizationManager.OnLocalizeEvent -= UpdateLanguage;
	}

	/// <summary>
	/// Sets the heading from the current uiScreen and hides it when the text is empty. For example,
	/// OptionsGMT falls to the default branch, so the heading is hidden.
	/// </summary>
	private void UpdateLanguage()
	{
		switch (uiScreen)
		{
		case UIScreen.OptionsLanguage:
			T_sideTopic.text = I2.Loc.LocalizationManager.GetTranslation("ui/options/system/language/chooseLanguage");
			break;
		case UIScreen.OptionsResolution:
			T_sideTopic.text = I2.Loc.LocalizationManager.GetTranslation("ui/options/system/resolution/chooseResolution");
			break;
		default:
			T_sideTopic.text = "";
			break;
		}
		T_sideTopic.gameObject.SetActive(T_sideTopic.text != "");
	}

	private void OnCloseAction()
	{
		if (onButtonClose != null)
		{
			onButtonClose();
		}
	}
}
