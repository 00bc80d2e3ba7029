using System.Collections.Generic;
using I2.Loc;

namespace DrariFen {
	/// <summary>
	/// Gives the languages of the localization sources the codes that the app uses (the codes of older sources
	/// may be missing or outdated), so that LocalizationManager.CurrentLanguageCode names them all alike.
	/// </summary>
	public static class I2LanguageCodesUpdater {
		static readonly Dictionary<string, string> codes = new Dictionary<string, string> {
			{ "English", "en" }, { "German", "de" }, { "French", "fr" }, { "Spanish", "es" }, { "Italian", "it" },
			{ "Portuguese", "pt" }, { "Portuguese (Brazil)", "pt-BR" }, { "Russian", "ru" }, { "Polish", "pl" },
			{ "Czech", "cs" }, { "Slovak", "sk" }, { "Hungarian", "hu" }, { "Dutch", "nl" }, { "Swedish", "sv" },
			{ "Norwegian", "no" }, { "Danish", "da" }, { "Finnish", "fi" }, { "Greek", "el" }, { "Turkish", "tr" },
			{ "Ukrainian", "uk" }, { "Romanian", "ro" }, { "Arabic", "ar" }, { "Hebrew", "he" }, { "Persian", "fa" },
			{ "Hindi", "hi" }, { "Japanese", "ja" }, { "Korean", "ko" }, { "Thai", "th" }, { "Vietnamese", "vi" },
			{ "Indonesian", "id" }, { "Chinese", "zh" }, { "Chinese (Simplified)", "zh-CN" }, { "Chinese (Traditional)", "zh-TW" },
		};

		static bool updated;

		public static void UpdateLanguageCodes() {
			if (updated) return;
			updated = true;
			foreach (LanguageSourceData source in LocalizationManager.Sources) {
				for (int i = 0; i < source.languages.Count; i++) {
					string code;
					if (codes.TryGetValue(source.languages[i], out code)) source.codes[i] = code;
				}
			}
		}
	}
}
