/*
 * Fills the topic and text pairs of the structure page from PlanetStructure's layers. Each text
 * key indexes the body's texts, and its layerID picks the layer whose name becomes the topic.
 */
namespace DrariFen.SSS3.UI.Screens.Components.SceneView.PlanetMenuAddons
{
	// The structure page of a planet, moon or the sun: the texts of its structure (PlanetStructure.BodyLayers.texts),
	// each under the name of the layer that it tells of.
	public class ContentPlanetStructure : DictionaryTopicsAndTextsInstancer
	{
		protected override bool TryAndGetLocalizedTopic(string targetID, int key, out string topic)
		{
			topic = "";
			PlanetStructure.BodyLayers.Text text = GetText(targetID, key);
			PlanetStructure.BodyLayers bodyLayers = GetBodyLayers(targetID);
			// A text whose layerID falls outside the layers gives no topic.
			if (text == null || text.layerID < 0 || text.layerID >= bodyLayers.layers.Count)
				return false;
			PlanetStructure.Layer layer = bodyLayers.layers[text.layerID];
			// Without a translated layer name, the layer's type name is shown instead.
			if (string.IsNullOrEmpty(layer.localizedPathTopic) || !I2.Loc.LocalizationManager.TryGetTranslation(layer.localizedPathTopic, out topic))
				topic = layer.type.ToString();
			return true;
		}

		protected override bool TryAndGetLocalizedText(string targetID, int key, out string text)
		{
			text = "";
			PlanetStructure.BodyLayers.Text structureText = GetText(targetID, key);
			return structureText != null && I2.Loc.LocalizationManager.TryGetTranslation(structureText.localizedPath, out text) && !string.IsNullOrEmpty(text);
		}

		static PlanetStructure.BodyLayers GetBodyLayers(string targetID)
		{
			// Without PlanetStructure.A or a target ID there are no layers, and every lookup
			// fails.
			return PlanetStructure.A != null && !string.IsNullOrEmpty(targetID) ? PlanetStructure.GetBodyLayers(targetID) : null;
		}

		static PlanetStructure.BodyLayers.Text GetText(string targetID, int key)
		{
			PlanetStructure.BodyLayers bodyLayers = GetBodyLayers(targetID);
			// Keys outside the texts list yield null.
			if (bodyLayers == null || bodyLayers.texts == null || key < 0 || key >= bodyLayers.texts.Count)
				return null;
			return bodyLayers.texts[key];
		}
	}
}
