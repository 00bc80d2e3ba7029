/*
 * Replaces the encyclopedia content with the selected body's structure texts. Each indexed text
 * can refer to a layer. When its layer id parses as a number and that layer has a non-empty topic,
 * the topic is added as a capitalized heading just before the text. The first index with no text
 * ends the list, and at most 51 entries are read.
 */
using System;
using UnityEngine;
using I2.Loc;

public class UIStructureTexts : UIEncyclopediaTexts
{
	protected override void UpdateTextsAndLocalization() {
		Clear ();
		
		SolarBody body = ControlSSS3.A.view_planetSystem.body.v;
		if (body == null) return;

		string planetName = body.name.ToLower();
		
		int i = 0;
		do {
			string key = "enc_planet_structure/"+ planetName+ "/texts/array" + i;
			
			string text = string.Empty;
			if (!LocalizationManager.TryGetTranslation (key + "/text", out text)) break;

			int layerID = 0;
			string layerIDStr = I2.Loc.LocalizationManager.GetTranslation(key+"/layerID");
			// A missing or non-numeric layer id adds no heading, but the text is still shown.
			if (Int32.TryParse(layerIDStr, out layerID)) {
				string layerTopic = I2.Loc.LocalizationManager.GetTranslation("enc_planet_structure/"+ planetName +"/layers/array"+ layerID +"/topic");
				if (layerTopic != string.Empty) {
					if (layerTopic.Length > 1) layerTopic = char.ToUpper (layerTopic [0]) + layerTopic.Substring (1);
					AddTopic (layerTopic);
				}
			}
			AddText (text);
			
			i++;
			
		} while( i <= 50 );
		
		scrollRect.verticalNormalizedPosition = 1;
	}
	

	
}
