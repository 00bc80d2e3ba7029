using DrariFen.SSS3.UI.Screens.Components.SceneView.PlanetMenuAddons.EncyclopediaBodyParams;

namespace DrariFen.SSS3.UI.Screens.Components.SceneView.PlanetMenuAddons
{
	// The encyclopedia page of a planet, moon, dwarf planet or the sun: the table of its figures, then its topics
	// and texts, looked up in the language source as encyclopedia/<id>/topic_<n> and encyclopedia/<id>/text_<n>
	// (text_0 is the opening text; a body without it has no encyclopedia page).
	public class ContentPlanetEncyclopedia : DictionaryTopicsAndTextsInstancer
	{
		public Table paramsTable;

		protected override bool TryAndGetLocalizedTopic(string targetID, int key, out string topic)
		{
			return TryTranslate("encyclopedia/" + targetID + "/topic_" + key, out topic);
		}

		protected override bool TryAndGetLocalizedText(string targetID, int key, out string text)
		{
			return TryTranslate("encyclopedia/" + targetID + "/text_" + key, out text);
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
