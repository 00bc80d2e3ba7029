/*
 * A zoombar label that switches between its authored colour and colorSel when sel toggles. It
 * shows either plain text or a translation that is fetched again on each language change. The
 * handler is removed before it is added so it is never attached twice. It is removed on disable
 * and attached again on enable only when a localized path is set.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ControlUI_Zoombar_Topic : MonoBehaviour {
	public TextMeshProUGUI  topic;
	public Color            colorSel;
	public string           localizedPath = "";
	
	Color                   colorDef;
	bool                    firstUpdateColor = true;

	bool                    _sel;

	public bool sel {
		set {
			// Setting the same value again returns early and skips recolouring.
			if (_sel == value) { return; }
			_sel = value;
			UpdateColor();
		} get {
			return _sel;
		}
	}

	void Awake () {
		UpdateColor();
	}

	void UpdateColor () {
		// The first call, from Awake, stores the label's authored colour as the default before any
		// selection can change it.
		if (firstUpdateColor) {
			colorDef = topic.color;
			firstUpdateColor = false;
		}
		topic.color = _sel ? colorSel : colorDef;
	}

	public void SetText (string text) {
		// Clearing the path makes UpdateLanguage and OnEnable ignore this label, so language
		// changes cannot overwrite the plain text.
		localizedPath = "";
		topic.text = text;
		LocalizationManager.OnLocalizeEvent -= UpdateLanguage;
	}

	public void SetTextLocalized (string path) {
		localizedPath = path;
		LocalizationManager.OnLocalizeEvent -= UpdateLanguage;
		LocalizationManager.OnLocalizeEvent += UpdateLanguage;
		UpdateLanguage();
	}
	void OnEnable () {
		if (localizedPath == "") { return; }
		LocalizationManager.OnLocalizeEvent -= UpdateLanguage;
		LocalizationManager.OnLocalizeEvent += UpdateLanguage;
		UpdateLanguage();
	}
	void OnDisable () {
		LocalizationManager.OnLocalizeEvent -= UpdateLanguage;
	}
	public void UpdateLanguage () {
		if (localizedPath == "") { return; }
		topic.text = LocalizationManager.GetTranslation(localizedPath);
	}
}
