/*
 * Places the cardinal direction labels on a unit circle in the horizontal plane around the origin
 * and fills their text from the localization manager. It shows four labels, or eight when
 * secondary directions are enabled. UpdateTopics rebuilds the items only when that count changes:
 * it names and positions them in directions-array order, then clears localizedLang. UpdateLanguage
 * translates each item using the same array order.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

namespace DrariFen.ViewAddons.ScreenTopics {
	/**
    DrariFen - Screen Topics Addon - Cardinal Direction Topics
    Update the FixedPositionTopics to display the Cardinal Direction texts around the camera.
    */

	public class CardinalDirectionTopics : FixedPositionTopics {

		public bool enableSecondaryDirections = true;

		public enum Direction {
			N, E, S, W, NE, SE, SW, NW
		}
		/// <summary>
		/// The primary directions come first, so when only four items are allocated they map to N,
		/// E, S and W.
		/// </summary>
		private static Direction[] directions = new Direction[] {
			Direction.N, Direction.E, Direction.S, Direction.W,
			Direction.NE, Direction.SE, Direction.SW, Direction.NW
		};

		protected override void UpdateTopics() {
			// Initialize groups only once or when number of topics is different
			int count = (enableSecondaryDirections ? 8 : 4);
			// Toggling enableSecondaryDirections changes the count, which triggers a reallocation
			// on the next update.
			if(items.Count != count) {
				AllocItemsCount(count);
				for(int itemsKey = 0; itemsKey < items.Count; itemsKey++) {
					items[itemsKey].name = "Topic_" + directions[itemsKey].ToString();
					items[itemsKey].transform.localPosition = GetTopicLocalPosition(directions[itemsKey]);
				}
				localizedLang = "";
			}
		}

		private const string LocalizedPathBase = "basics/dirs/";
		protected override void UpdateLanguage() {
			for (int itemsKey = 0; itemsKey < items.Count; itemsKey++) {
				// Each translation key is "basics/dirs/" followed by the lower-case direction
				// name, for example "basics/dirs/northeast".
				items[itemsKey].text = LocalizationManager.GetTranslation(GetLocalizedPath(directions[itemsKey]), true, 0, true);
			}
		}

		private static Vector3 GetTopicLocalPosition(Direction direction) {
			float degress = 0f;
			switch(direction) {
				case Direction.N:  degress = 0f;   break;
				case Direction.NE: degress = 45f;  break;
				case Direction.E:  degress = 90f;  break;
				case Direction.SE: degress = 135f; break;
				case Direction.S:  degress = 180f; break;
				case Direction.SW: degress = 225f; break;
				case Direction.W:  degress = 270f; break;
				case Direction.NW: degress = 315f; break;
			}
			// Rotaion main/primary directions by 90 degrees and secondary directions by 45 degrees
			return Quaternion.AngleAxis(degress, Vector3.up) * Vector3.forward;
		}
		
		private static string GetLocalizedPath(Direction direction) {
			switch(direction) {
				case Direction.N:  return  LocalizedPathBase + "north";
				case Direction.NE: return  LocalizedPathBase + "northeast";
				case Direction.E:  return  LocalizedPathBase + "east";
				case Direction.SE: return  LocalizedPathBase + "southeast";
				case Direction.S:  return  LocalizedPathBase + "south";
				case Direction.SW: return  LocalizedPathBase + "southwest";
				case Direction.W:  return  LocalizedPathBase + "west";
				case Direction.NW: return  LocalizedPathBase + "northwest";
			}
			// Reached only for a value outside the eight named directions.
			return "";
		}

	}
}
