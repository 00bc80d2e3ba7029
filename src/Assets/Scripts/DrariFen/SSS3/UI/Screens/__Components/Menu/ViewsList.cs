/*
 * Fills the captions of the view-selection buttons with translated names, splitting each name over
 * lines and enlarging one chosen line. LateUpdate compares the current language code with the last
 * one used, so UpdateTopics runs on the first frame and after each language switch. buttonIntro
 * gets no caption here.
 */
using System.Collections.Generic;
using UnityEngine;
using DrariFen.UI;
using TMPro;
using System;
using I2.Loc;

namespace DrariFen.SSS3.UI.Screens.Components.ViewSelectList
{
	public class ViewsList : MonoBehaviour
	{
		public UIButton buttonSolarSystem;
		public UIButton buttonNightsky;
		public UIButton buttonPlanetExplore;
		public UIButton buttonPlanetSystem;
		public UIButton buttonStarExplore;
		public UIButton buttonNearStars;
		public UIButton buttonMessier;
		public UIButton buttonIntro;

		private string localizedLang = "";

		private void LateUpdate()
		{
			if (localizedLang != LocalizationManager.CurrentLanguageCode)
			{
				UpdateTopics();
			}
		}

		private void UpdateTopics()
		{
			localizedLang = LocalizationManager.CurrentLanguageCode;
			GenerateTopicText(buttonSolarSystem.gameObject, "objects/list/solarSystem", 0);
			GenerateTopicText(buttonNightsky.gameObject, "ui/view/nightsky", 1);
			GenerateTopicText(buttonPlanetExplore.gameObject, "ui/view/planetExplore", 1);
			GenerateTopicText(buttonPlanetSystem.gameObject, "ui/view/planetSystem", 1);
			GenerateTopicText(buttonStarExplore.gameObject, "ui/view/starExplore", 1);
			GenerateTopicText(buttonNearStars.gameObject, "ui/view/nearStars", 1);
			GenerateTopicText(buttonMessier.gameObject, "objects/types/messierObject_plural", 0);
		}

		/// <summary>
		/// mainWord is the index of the line to enlarge after splitting; if there are fewer lines,
		/// none is enlarged. Text with no space, hyphen or newline is used unchanged.
		/// </summary>
		private void GenerateTopicText(GameObject parent, string localizedPath, int mainWord)
		{
			if (parent == null)
			{
				Debug.LogError("could not find gameobject of view button");
				return;
			}
			var textObject = parent.GetComponentInChildren<TextMeshProUGUI>(true);
			if (textObject == null)
			{
				Debug.LogError("could not find TMPro text field in view button");
				return;
			}

			string translation = LocalizationManager.GetTranslation(localizedPath);
			if (string.IsNullOrEmpty(translation))
			{
				Debug.LogError("could not find any translation for view button : localizedPath[" + localizedPath + "]");
				return;
			}

			char separatorChar = ' ';
			bool foundSeparator = false;
			// Only one separator is used, checked in the order space, hyphen, newline, so a name
			// containing both a space and a hyphen is split only on spaces.
			if (translation.Contains(" "))
			{
				separatorChar = ' ';
				foundSeparator = true;
			}
			else if (translation.Contains("-"))
			{
				separatorChar = '-';
				foundSeparator = true;
			}
			else if (translation.Contains("\n"))
			{
				separatorChar = '\n';
				foundSeparator = true;
			}

			if (foundSeparator)
			{
				List<string> splited = new List<string>(translation.Split(separatorChar));

				for (int i = splited.Count - 1; i >= 0; i--)
				{
					splited[i] = splited[i].Trim();
					if (string.IsNullOrEmpty(splited[i]))
					{
						splited.RemoveAt(i);
					}
				}
				//join unisgnificant words
				for (int i = splited.Count - 2; i >= 0; i--)
				{
					// A word of at most two characters is prefixed onto the following word, and
					// walking downward lets such merges chain. Example: ["x", "of", "Stars"] gives
					// "of Stars" at i = 1, then "x of Stars" at i = 0, leaving one line.
					if (splited[i].Length <= 2)
					{
						splited[i + 1] = splited[i] + " " + splited[i + 1];
						splited.RemoveAt(i);
					}
				}
				// The downward loop never merges the last word, because it has no following word,
				// so a short trailing word is attached to the end of the previous one here.
				if (splited.Count >= 2)
				{
					//join last two if last one is un signigicant word
					if (splited[splited.Count - 1].Length <= 2)
					{
						splited[splited.Count - 2] = splited[splited.Count - 2] + " " + splited[splited.Count - 1];
						splited.RemoveAt(splited.Count - 1);
					}
				}
				translation = "";
				// Lines are joined with newlines, and line mainWord is wrapped in a TextMeshPro
				// size tag at 140%. For example, ["Near", "Stars"] with mainWord 1 gives "Near",
				// then "Stars" enlarged on the next line.
				for (var i = 0; i < splited.Count; i++)
				{
					translation += ((i > 0) ? "\n" : "") + ((i == mainWord) ? "<size=140%>" + splited[i] + "</size>" : splited[i]);
				}
			}

			textObject.text = translation;
		}
	}
}
