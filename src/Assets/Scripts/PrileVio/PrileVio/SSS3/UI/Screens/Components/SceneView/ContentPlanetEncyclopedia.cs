using DrariFen.SSS3.UI.Screens.Components.SceneView.PlanetMenuAddons.EncyclopediaBodyParams;

namespace DrariFen.SSS3.UI.Screens.Components.SceneView.PlanetMenuAddons
{
	// The encyclopedia page of a planet, moon, dwarf planet or the sun: the table of its figures, then its topics
	// and texts, under the terms that the older edition reads them from (UIEncyclopediaTexts):
	// enc_planet_basics/<id>/array<n>/topic and .../text (array0's text is the opening text; a body without it has no
	// encyclopedia page).
	public class ContentPlanetEncyclopedia : DictionaryTopicsAndTextsInstancer
	{
		public Table paramsTable;

		protected override bool TryAndGetLocalizedTopic(string targetID, int key, out string topic)
		{
			return TryTranslate("enc_planet_basics/" + targetID + "/array" + key + "/topic", out topic);
		}

		protected override bool TryAndGetLocalizedText(string targetID, int key, out string text)
		{
			return TryTranslate("enc_planet_basics/" + targetID + "/array" + key + "/text", out text);
		}

		static bool TryTranslate(string term, out string text)
		{
			if (I2.Loc.LocalizationManager.TryGetTranslation(term, out text) && !string.IsNullOrEmpty(text))
				return true;
			text = "";
			return false;
		}
	}
}
