namespace DrariFen {
	/// <summary>
	/// The engine asks for the languages' codes to be brought up to date before it starts. Here the codes come with the
	/// localization source itself (its header names each language with its code, as I2's CSV carries them: "English [en]"),
	/// so LocalizationManager.CurrentLanguageCode already names each language by its source's code: nothing is left to update.
	/// </summary>
	public static class I2LanguageCodesUpdater {
		public static void UpdateLanguageCodes() {
		}
	}
}
