/*
 * Shows one language row in the scrolling list. The list binds a LanguageData through Set, and
 * each LateUpdate copies that entry's name and selection onto the label, the button and the object
 * name. A click passes the entry to its triggerAction.
 */
using UnityEngine;
using TMPro;
using EnhancedUI.EnhancedScroller;
using DrariFen.UI;

namespace DrariFen.SSS3.UI.Screens.Components.OptionsVList.SelectLanguage {
	[RequireComponent(typeof(UIButton))]
	public class LanguageCell : EnhancedScrollerCellView {
		public TextMeshProUGUI field;
		public LanguagesList.LanguageData language;
		UIButton button;
		void Awake() {
			if(button == null) button=GetComponent<UIButton>();
			button.onClick += OnClick;
		}
		void OnDisable() {
			// Renamed on disable so a recycled cell no longer carries the name of its last
			// language.
			name="EmptyCell";
		}
		void OnClick() {
			if(language != null && language.triggerAction != null) {
				language.triggerAction(language);
			}
		}
		public void Set(LanguagesList.LanguageData _language) {
			language=_language;
		}
		void LateUpdate() {
			if(language == null) {
				return;
			}
			if(button == null) button=GetComponent<UIButton>();
			button.sel.v=language.sel;
			field.text=language.name;
			this.name="Cell_"+language.name;
		}

	}
}
