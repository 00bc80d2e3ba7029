/*
 * Parses stellar spectral classification strings such as "G2V" or "K0-1III" into a SpectralClass,
 * and turns a class or a color index into a localized star type name and a color gradient. Parsing
 * is done in two passes. ParseBlocks splits the whitespace-free text into typed blocks. The
 * private Parse then picks the first MK class, subclass number and luminosity class out of those
 * blocks. The name methods map the class to a base type and a color type, then look up both
 * through the localization manager. The gradient methods turn the same color ranking, or a
 * measured color index, into a 0..1 percent that samples three shared base gradients.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace DrariFen.Stars
{
	[Serializable]
	public class SpectralClass
	{
		/// <summary>
		/// Key prefixes for the translation tables; each lookup below appends a lower camel-case
		/// key such as "brightGiant".
		/// </summary>
		private const string StarBaseTypeLocalizedPath = "objects/types/starTypes/base/";
		private const string StarColorTypeLocalizedPath = "objects/types/starTypes/color/";
		private const string BaseLanguage = "English";

		/// <summary>
		/// Scratch buffer shared by every call of TryGetTranslationWithoutFallback. It holds each
		/// source's missing-translation action while the fallback is switched off, and it is
		/// reallocated whenever the number of sources changes.
		/// </summary>
		private static I2.Loc.LanguageSourceData.MissingTranslationAction[] archived_OnMissingTranslation = null;

		/// <summary>
		/// ColorIndexMin is larger than ColorIndexMax, so the division in GetColorIndexPercent has
		/// a negative denominator (-2.35). A redder, larger index therefore gives a lower percent.
		/// </summary>
		private const float ColorIndexMin = 2f; // Red (Is Debatable)
		private const float ColorIndexMax = -0.35f; // Blue
		/// <summary>
		/// Maps a color index onto 0..1, where 0 is the red end and 1 is the blue end. NaN passes
		/// through unchanged so that callers can tell "no data" apart from a real value.
		/// </summary>
		private static float GetColorIndexPercent(float colorIndex)
		{
			// Since this is used for translations, we need to guard this.
			// We will just have to use the NaN escape hatch.
			if (float.IsNaN(colorIndex)) return float.NaN;

			// Example: an index of 0.65 gives (0.65 - 2) / (-0.35 - 2) = 1.35 / 2.35 ≈ 0.574.
			// Indexes of 2 or more clamp to 0, and indexes of -0.35 or less clamp to 1.
			float percent = Mathf.Clamp01((colorIndex - ColorIndexMin) / (ColorIndexMax - ColorIndexMin));
			return percent;
		}
		/// <summary>
		/// Prefers the measured color index; only when it is NaN does it fall back to the MK class
		/// ranking. Returns NaN when there is neither, which makes the gradient methods return
		/// null.
		/// </summary>
		public static float GetColorIndexPercent(float colorIndex, SpectralClass specClass)
		{
			if (!float.IsNaN(colorIndex))
			{
				return GetColorIndexPercent(colorIndex);
			}

			if (specClass != null)
			{
				return GetColorIndexPercent(GetStarColorTypeKey(specClass.mkClass));
			}

			return float.NaN;
		}
		/// <summary>
		/// Converts a 0..6 color rank to a percent in sixths, so rank 3 gives 0.5. A rank of -1
		/// means "unknown" and becomes NaN.
		/// </summary>
		private static float GetColorIndexPercent(int starColorTypeKey)
		{
			// oh no, no star color type.
			if (starColorTypeKey == -1) return float.NaN;

			float percent = Mathf.Clamp01(starColorTypeKey / 6f);
			return percent;
		}

		/// <summary>
		/// Ranks MK classes on the same 0 (red) to 6 (blue) scale as StarColorType. Wolf-Rayet
		/// classes share the hottest rank, carbon and brown dwarf classes share the coolest, and
		/// white dwarfs rank as White.
		/// </summary>
		private static int GetStarColorTypeKey(MKClass mkClass)
		{
			switch (mkClass)
			{
				case MKClass.O:
					return 6;
				case MKClass.B:
					return 5;
				case MKClass.A:
					return 4;
				case MKClass.F:
					return 3;
				case MKClass.G:
					return 2;
				case MKClass.K:
					return 1;
				case MKClass.M: // Red is debateable, but we follow major astronomical classification standards here.
				case MKClass.N:
					return 0;
				case MKClass.W: // Wolf-Rayet  (We use blue temperature for color index)
				case MKClass.WC: // Wolf-Rayet Carbon (We use blue temperature for color index)
				case MKClass.WN: // Wolf-Rayet Nitrogen (We use blue temperature for color index)
					return 6;
				case MKClass.R:
				case MKClass.C: // Actually carbon stars are cooler than M stars, but glow to red
				case MKClass.S: // We don't use S class type naming.
					return 0;
				case MKClass.L: // Brown dwarfs
				case MKClass.T:
				case MKClass.Y:
					return 0;
				case MKClass.D: // White Dwarf
					return 4;

			}
			// Reached for MKClass.None, so a class without an MK letter counts as having no color.
			return -1;
		}

		/// <summary>
		/// Inverse of the switch in GetStarColorType: StarColorType.None falls through to -1, which
		/// means no color.
		/// </summary>
		private static int GetStarColorTypeKey(StarColorType colorType)
		{
			switch (colorType)
			{
				case StarColorType.Red:
					return 0;
				case StarColorType.Orange:
					return 1;
				case StarColorType.Yellow:
					return 2;
				case StarColorType.YellowWhite:
					return 3;
				case StarColorType.White:
					return 4;
				case StarColorType.BlueWhite:
					return 5;
				case StarColorType.Blue:
					return 6;
			}
			return -1;
		}

		/// <summary>
		/// Rounds the percent to the nearest sixth. Continuing the 0.65 example, 0.574 × 6 = 3.45,
		/// which rounds to 3 (YellowWhite).
		/// </summary>
		private static int GetStarColorTypeKey(float colorIndexPercent)
		{
			if (float.IsNaN(colorIndexPercent)) return -1;

			return Mathf.RoundToInt(colorIndexPercent * 6f);
		}
		public enum StarBaseType
		{
			None,
			Hypergiant,
			Supergiant,
			BrightGiant,
			Giant,
			Subgiant,
			Dwarf,
			WhiteDwarf,
			WolfRayetStar,
			CarbonStar,
			BrownDwarf
		}

		public enum StarColorType
		{
			None,
			Red,
			Orange,
			Yellow,
			YellowWhite,
			White,
			BlueWhite,
			Blue
		}

		public enum OtherDesignations
		{
			LuminousBlueVariable,
			MainSequenceStar,
		}
		/// <summary>
		/// Returns false with an empty name when the type has no key (StarBaseType.None) or when
		/// the requested language lacks the entry. Passing overrideLanguage forces the lookup into
		/// that language instead of the current one.
		/// </summary>
		public static bool TryGetStarBaseTypeName(StarBaseType baseType, out string localizedName, string overrideLanguage = null)
		{
			string localizedPath = "";

			switch (baseType)
			{
				case StarBaseType.Hypergiant:
					localizedPath = StarBaseTypeLocalizedPath + "hypergiant";
					break;
				case StarBaseType.Supergiant:
					localizedPath = StarBaseTypeLocalizedPath + "supergiant";
					break;
				case StarBaseType.BrightGiant:
					localizedPath = StarBaseTypeLocalizedPath + "brightGiant";
					break;
				case StarBaseType.Giant:
					localizedPath = StarBaseTypeLocalizedPath + "giant";
					break;
				case StarBaseType.Subgiant:
					localizedPath = StarBaseTypeLocalizedPath + "subgiant";
					break;

				case StarBaseType.Dwarf: // Dwarf
					localizedPath = StarBaseTypeLocalizedPath + "dwarf";
					break;
				case StarBaseType.WhiteDwarf: // White Dwarf
					localizedPath = StarBaseTypeLocalizedPath + "whiteDwarf";
					break;
				case StarBaseType.WolfRayetStar: // Wolf-Rayet Star
					localizedPath = StarBaseTypeLocalizedPath + "wolfRayetStar";
					break;
				case StarBaseType.CarbonStar: // Carbon Star
					localizedPath = StarBaseTypeLocalizedPath + "carbonStar";
					break;
				case StarBaseType.BrownDwarf: // Brown Dwarf
					localizedPath = StarBaseTypeLocalizedPath + "brownDwarf";
					break;
			}

			// For None the path stays empty, and TryGetTranslationWithoutFallback rejects it
			// before touching the localization manager.
			return TryGetTranslationWithoutFallback(localizedPath, out localizedName, overrideLanguage);
		}

		public static bool TryGetStarColorTypeName(StarColorType colorType, out string localizedName, string overrideLanguage = null)
		{
			string localizedPath = "";

			switch (colorType)
			{
				case StarColorType.Red: // Red
					localizedPath = StarColorTypeLocalizedPath + "red";
					break;
				case StarColorType.Orange: // Orange
					localizedPath = StarColorTypeLocalizedPath + "orange";
					break;
				case StarColorType.Yellow: // Yellow
					localizedPath = StarColorTypeLocalizedPath + "yellow";
					break;
				case StarColorType.YellowWhite: // Yellow White
					localizedPath = StarColorTypeLocalizedPath + "yellowWhite";
					break;
				case StarColorType.White: // White
					localizedPath = StarColorTypeLocalizedPath + "white";
					break;
				case StarColorType.BlueWhite: // Blue White
					localizedPath = StarColorTypeLocalizedPath + "blueWhite";
					break;
				case StarColorType.Blue: // Blue
					localizedPath = StarColorTypeLocalizedPath + "blue";
					break;
			}

			return TryGetTranslationWithoutFallback(localizedPath, out localizedName, overrideLanguage);
		}

		/// <summary>
		/// Looks up a key in one language without substituting text from another language. For the
		/// base language it calls the manager directly. For any other language it swaps every
		/// source's missing-translation action to Empty around the lookup, so a missing entry
		/// returns an empty string rather than fallback text. That empty string is what lets
		/// GetStarTypeName detect the gap and switch both parts to English.
		/// </summary>
		private static bool TryGetTranslationWithoutFallback(string localizedPath, out string localizedName, string overrideLanguage = null)
		{
			localizedName = "";
			if (string.IsNullOrEmpty(localizedPath)) return false;

			if (overrideLanguage == null) overrideLanguage = I2.Loc.LocalizationManager.CurrentLanguage;

			// The base language keeps the usual missing translation behaviour.
			if (overrideLanguage == BaseLanguage)
			{
				return I2.Loc.LocalizationManager.TryGetTranslation(localizedPath, out localizedName, true, 0, true, false, null, overrideLanguage, true);
			}

			// The buffer is sized to the current source count, so indexes in the save and restore
			// loops below line up one-to-one with Sources.
			int sourceCount = I2.Loc.LocalizationManager.Sources.Count;
			if (archived_OnMissingTranslation == null || archived_OnMissingTranslation.Length != sourceCount)
			{
				archived_OnMissingTranslation = new I2.Loc.LanguageSourceData.MissingTranslationAction[sourceCount];
			}

			// Temporarily disable the fallback so missing translations come back empty.
			for (int i = 0; i < I2.Loc.LocalizationManager.Sources.Count; i++)
			{
				// The old action is saved first because the restore loop writes it back. Without
				// this, fallback would stay disabled for every later translation in the program.
				archived_OnMissingTranslation[i] = I2.Loc.LocalizationManager.Sources[i].OnMissingTranslation;
				I2.Loc.LocalizationManager.Sources[i].OnMissingTranslation = I2.Loc.LanguageSourceData.MissingTranslationAction.Empty;
			}

			bool found = I2.Loc.LocalizationManager.TryGetTranslation(localizedPath, out localizedName, true, 0, true, false, null, overrideLanguage, true);

			// Restores each source's original missing-translation action right after the lookup,
			// in the same index order as the save loop.
			for (int i = 0; i < I2.Loc.LocalizationManager.Sources.Count; i++)
			{
				I2.Loc.LocalizationManager.Sources[i].OnMissingTranslation = archived_OnMissingTranslation[i];
			}

			// A hit that resolved to an empty string also counts as missing.
			return found && !string.IsNullOrEmpty(localizedName);
		}


		private const string StarSystemCountNameLocalizedPath = "objects/types/starSystemTypes/count/";
		/// <summary>
		/// Names a star system by how many stars it has: counts 1 to 7 each have their own key, and
		/// any count above 7 shares the "multiple" key. Zero or negative counts, and translations
		/// that come back empty, yield an empty string.
		/// </summary>
		public static string GetStarSystemCountName(int count)
		{
			string localizedPath = "";

			if (count == 1)
			{
				localizedPath = StarSystemCountNameLocalizedPath + "singleStar";
			}
			else if (count == 2) // Double Star System
			{
				localizedPath = StarSystemCountNameLocalizedPath + "binaryStarSystem";
			}
			else if (count == 3)
			{
				localizedPath = StarSystemCountNameLocalizedPath + "tripleStarSystem";
			}
			else if (count == 4)
			{
				localizedPath = StarSystemCountNameLocalizedPath + "quadrupleStarSystem";
			}
			else if (count == 5)
			{
				localizedPath = StarSystemCountNameLocalizedPath + "quintupleStarSystem";
			}
			else if (count == 6)
			{
				localizedPath = StarSystemCountNameLocalizedPath + "sextupleStarSystem";
			}
			else if (count == 7)
			{
				localizedPath = StarSystemCountNameLocalizedPath + "septupleStarSystem";
			}
			else if (count > 7)
			{
				localizedPath = StarSystemCountNameLocalizedPath + "multipleStarSystem";
			}

			if (!string.IsNullOrEmpty(localizedPath))
			{
				// Only return a translation that exists
				string translation = I2.Loc.LocalizationManager.GetTranslation(localizedPath);
				if (!string.IsNullOrEmpty(translation))
				{
					return translation;
				}
			}

			// Reached for counts below 1 or when the current language has no text.
			return ""; // Starless?
		}

		private const string StarOtherTypeLocalizedPath = "objects/types/starTypes/other/";
		/// <summary>
		/// Designations other than LuminousBlueVariable go through the localization table in the
		/// current language and return an empty string when no text exists.
		/// </summary>
		public static string GetOtherDesignationName(OtherDesignations designation)
		{
			string localizedPath = "";

			switch (designation)
			{
				case OtherDesignations.LuminousBlueVariable:
					// This designation is returned as fixed English text and never goes through
					// localization.
					return "luminous blue variable";

				case OtherDesignations.MainSequenceStar:
					localizedPath = StarOtherTypeLocalizedPath + "mainSequenceStar";
					break;
			}

			if (!string.IsNullOrEmpty(localizedPath))
			{
				// Only return a translation that exists
				string translation = I2.Loc.LocalizationManager.GetTranslation(localizedPath);
				if (!string.IsNullOrEmpty(translation))
				{
					return translation;
				}
			}

			return "";
		}

		/// <summary>
		/// Builds the display name from a base-type word and a color word. If either word is
		/// missing in the current non-English language, both are fetched in English and English
		/// word order is used, so a name never mixes languages. Some base types use only the base
		/// word. Giants and cool dwarfs join the color and base words, with the base word first in
		/// the listed languages. Hotter dwarfs are called main sequence stars. StarBaseType.None
		/// yields an empty string.
		/// </summary>
		public static string GetStarTypeName(StarBaseType baseType, StarColorType colorType)
		{
			string starBaseName;
			string starColorName;

			bool hasSpecificBaseTranslation = TryGetStarBaseTypeName(baseType, out starBaseName);
			bool hasSpecificColorTranslation = TryGetStarColorTypeName(colorType, out starColorName);
			bool isCurrentLanguageSpanishOrPortuguese = false;

			string currentLanguage = I2.Loc.LocalizationManager.CurrentLanguage;

			// These are the languages that we know need the noun before the adjective
			isCurrentLanguageSpanishOrPortuguese =
				currentLanguage == "Spanish" ||
				currentLanguage == "Portuguese" ||
				currentLanguage == "French" ||
				currentLanguage == "Italian" ||
				currentLanguage == "Indonesian" ||
				currentLanguage == "Vietnamese"
				;

			// If any part is missing in the current language, both parts are taken in English
			if (currentLanguage != BaseLanguage && (!hasSpecificBaseTranslation || !hasSpecificColorTranslation))
			{
				// We are in another language and should force an English grab on missing translations
				TryGetStarBaseTypeName(baseType, out starBaseName, BaseLanguage);
				TryGetStarColorTypeName(colorType, out starColorName, BaseLanguage);
				// We've switched languages, so we behave as default english.
				isCurrentLanguageSpanishOrPortuguese = false;
			}

			// Stays empty for StarBaseType.None, and for a Dwarf whose color is None.
			string starType = "";

			switch (baseType)
			{
				// These types already name their own color or nature, so the color word is
				// dropped.
				case StarBaseType.BrightGiant:
				case StarBaseType.WhiteDwarf:
				case StarBaseType.WolfRayetStar:
				case StarBaseType.CarbonStar:
				case StarBaseType.BrownDwarf:
					starType = starBaseName;
					break;

				case StarBaseType.Hypergiant:
				case StarBaseType.Supergiant:
				case StarBaseType.Giant:
				case StarBaseType.Subgiant:
					// In some languages, adjectives can only come after the noun. We should respect those localizations.
					starType = (isCurrentLanguageSpanishOrPortuguese) ? // Language pairs that require adjectives to come after the parent noun
						starBaseName + " " + starColorName :
						starColorName + " " + starBaseName;
					break;
				// Only red, orange and yellow dwarfs get a composed "color + dwarf" name.
				case StarBaseType.Dwarf:
					switch (colorType)
					{
						case StarColorType.Red:
						case StarColorType.Orange:
						case StarColorType.Yellow:
							starType = (isCurrentLanguageSpanishOrPortuguese) ? // Language pairs that require adjectives to come after the parent noun
								starBaseName + " " + starColorName :
								starColorName + " " + starBaseName;
							break;
						case StarColorType.YellowWhite:
						case StarColorType.White:
						case StarColorType.BlueWhite:
						case StarColorType.Blue:
							// Hotter dwarfs are named as main sequence stars
							starType = GetOtherDesignationName(OtherDesignations.MainSequenceStar);
							break;
					}
					break;
			}

			return starType;
		}

		/// <summary>
		/// Gets Star Type Name from Spectral Class, also accepts star color data depending on the star's color index.
		/// If both Spectral Class and star's color index are handed, the displayed type name will be the one get from Spectral Class.
		/// </summary>
		public static string GetStarTypeName(SpectralClass specClass, float colorIndex)
		{
			// A null specClass gives StarBaseType.None, so the result is empty even when a color
			// index is supplied.
			StarBaseType baseType = GetStarBaseType(specClass);
			StarColorType colorType = GetStarColorType(specClass, colorIndex);

			return GetStarTypeName(baseType, colorType);
		}

		/// <summary>
		/// MK letters that define a star kind of their own (Wolf-Rayet, carbon, brown dwarf, white
		/// dwarf) decide the base type whatever the luminosity class. Every other MK class is
		/// sorted by its Yerkes luminosity class. For example "G2V" becomes Dwarf and "K0III"
		/// becomes Giant.
		/// </summary>
		public static StarBaseType GetStarBaseType(SpectralClass specClass)
		{
			if (specClass == null) return StarBaseType.None;

			switch (specClass.mkClass)
			{
				case MKClass.W:
				case MKClass.WC:
				case MKClass.WN:
					return StarBaseType.WolfRayetStar;
				case MKClass.R:
				case MKClass.C:
				case MKClass.S:
					return StarBaseType.CarbonStar;
				case MKClass.L:
				case MKClass.T:
				case MKClass.Y:
					return StarBaseType.BrownDwarf;
				case MKClass.D:
					return StarBaseType.WhiteDwarf;
				default:
					// Reached both for ordinary MK letters and for MKClass.None, so a class with
					// only a luminosity class, such as "III", still gets a base type.
					switch (specClass.yerkesClass)
					{
						// Hypergiant
						case YerkesClass.Zero:
						case YerkesClass.IaPlus:
							return StarBaseType.Hypergiant;

						// Supergiant
						case YerkesClass.Ia:
						case YerkesClass.Iab:
						case YerkesClass.Ib:
						case YerkesClass.I:
							return StarBaseType.Supergiant;

						// Bright Giant
						case YerkesClass.II:
							return StarBaseType.BrightGiant;

						// Giant
						case YerkesClass.III:
							return StarBaseType.Giant;

						// Subgiant
						case YerkesClass.IV:
							return StarBaseType.Subgiant;

						// Dwarf!
						case YerkesClass.V:
							return StarBaseType.Dwarf;

						case YerkesClass.VI: // Subdwarf, treated as a dwarf
							return StarBaseType.Dwarf;

						case YerkesClass.VII: // White Dwarf
							return StarBaseType.WhiteDwarf;
					}

					// Unknown state, and it's better to pick the null state instead of lying something.
					return StarBaseType.None;
			}
		}

		public static StarColorType GetStarColorType(SpectralClass specClass, float colorIndex)
		{
			// Unlike GetColorIndexPercent(float, SpectralClass), this method trusts the MK class
			// first and uses the color index only when the class gives no rank, either because
			// specClass is null or because its MK class is None.
			int starColorTypeKey = -1;

			// Get Color Type from Spectral Class first.
			if (specClass != null) starColorTypeKey = GetStarColorTypeKey(specClass.mkClass);
			// If Spectral Class does not exist, Try to get the proper type from the star's color index instead.
			if (starColorTypeKey == -1 && !float.IsNaN(colorIndex)) starColorTypeKey = GetStarColorTypeKey(GetColorIndexPercent(colorIndex));

			switch (starColorTypeKey)
			{
				case 0:
					return StarColorType.Red;
				case 1:
					return StarColorType.Orange;
				case 2:
					return StarColorType.Yellow;
				case 3:
					return StarColorType.YellowWhite;
				case 4:
					return StarColorType.White;
				case 5:
					return StarColorType.BlueWhite;
				case 6:
					return StarColorType.Blue;
			}
			return StarColorType.None;
		}

		// Gradient API
		private static Gradient StarGradientBaseDark;
		/// <summary>
		/// The three base gradients are built lazily by InitStarGradients and shared by every call;
		/// each runs over the 0 (red) to 1 (blue) scale in sixths.
		/// </summary>
		private static Gradient StarGradientBaseMid;
		private static Gradient StarGradientBaseLight;
		/// <summary>
		/// All three gradients are assigned together here, so GetStarGradientFromPercent only needs
		/// to check one of them for null.
		/// </summary>
		private static void InitStarGradients()
		{
			// Get Star Colors
			StarGradientBaseDark = new Gradient();
			StarGradientBaseDark.SetKeys(
				new GradientColorKey[] {
					new GradientColorKey(new Color(255f / 255f, 30f / 255f, 0f / 255f), 0.0f /6f),
					new GradientColorKey(new Color(255f / 255f, 75f / 255f, 0f / 255f), 1f/6f),
					new GradientColorKey(new Color(255f / 255f, 165f / 255f, 0f / 255f), 2f/6f),
					new GradientColorKey(new Color(255f / 255f, 235f / 255f, 115f / 255f), 3f/6f), // Yellow-White
					new GradientColorKey(new Color(205f / 255f, 220f / 255f, 230f / 255f), 4f/6f), // White
					new GradientColorKey(new Color(155f / 255f, 195f / 255f, 255f / 255f), 5f/6f), // Blue-White
					new GradientColorKey(new Color(125f / 255f, 135 / 255f, 255f / 255f), 1.0f)},
					new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f) }
			);

			// Star Gradient for Mid Background.
			StarGradientBaseMid = new Gradient();
			// This gradient has no key at 4/6, so White samples are blended between the 3/6 and
			// 5/6 keys.
			StarGradientBaseMid.SetKeys(
				new GradientColorKey[] {
					new GradientColorKey(new Color(255f / 255f, 150f / 255f, 90f / 255f), 0.0f /6f),
					new GradientColorKey(new Color(255f / 255f, 200f / 255f, 0f / 255f), 1f/6f),
					new GradientColorKey(new Color(255f / 255f, 255f / 255f, 110f / 255f), 2f/6f),
					new GradientColorKey(new Color(255f / 255f, 255f / 255f, 255f / 255f), 3f/6f), // Yellow-White
					new GradientColorKey(new Color(240f / 255f, 255f / 255f, 255f / 255f), 5f/6f),
					new GradientColorKey(new Color(230f / 255f, 235f / 255f, 255f / 255f), 1.0f)},
					new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f) }
			);

			// Star Gradient for Light Mode Background.
			StarGradientBaseLight = new Gradient();
			// The last key sits at 2/6; Unity's Gradient holds the last key's color beyond it, so
			// every rank from Yellow up samples the same light color.
			StarGradientBaseLight.SetKeys(
				new GradientColorKey[] {
					// YELLOWish
					new GradientColorKey(new Color(255f / 255f, 180f / 255f, 120f / 255f), 0.0f),
					new GradientColorKey(new Color(255f / 255f, 220f / 255f, 130f / 255f), 1f/6f),
					new GradientColorKey(new Color(255f / 255f, 255f / 255f, 255f / 255f), 2f/6f) },
					new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f) }
			);
		}

		/// <summary>
		/// StarColorType.None maps to rank -1, then NaN, so the result is null.
		/// </summary>
		public static Gradient GetStarGradient(StarColorType colorType)
		{
			return GetStarGradientFromPercent(GetColorIndexPercent(GetStarColorTypeKey(colorType)));
		}

		/// <summary>
		/// When colorIndex is NaN and specClass is null or lacks an MK class, this returns null.
		/// </summary>
		public static Gradient GetStarGradient(float colorIndex, SpectralClass specClass = null)
		{
			return GetStarGradientFromPercent(GetColorIndexPercent(colorIndex, specClass));
		}

		// In case you only need the spectral class string and not the parsed objec
		public static Gradient GetStarGradient(float colorIndex, string specType)
		{
			// If the string does not parse, Parse yields null and only the color index is used.
			return GetStarGradient(colorIndex, Parse(specType));
		}

		// New 3 Color Method
		private static Gradient GetStarGradientFromPercent(float gradientPercent)
		{
			// No color data, no gradient
			if (float.IsNaN(gradientPercent)) return null;

			// First use creates the shared base gradients.
			if (StarGradientBaseDark == null) InitStarGradients();

			// 0 = no color: 1 = full color
			gradientPercent = Mathf.Clamp01(gradientPercent);

			// A new three-stop gradient is built on every call. Each stop samples one base
			// gradient at the same percent: dark at 0, mid at 2/3 and light at 1.
			Gradient result = new Gradient();
			result.SetKeys(
				new GradientColorKey[] {
					new GradientColorKey(StarGradientBaseDark.Evaluate(gradientPercent), 0.0f),
					new GradientColorKey(StarGradientBaseMid.Evaluate(gradientPercent), 2f/3f),
					new GradientColorKey(StarGradientBaseLight.Evaluate(gradientPercent), 1.0f)},
					new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f) }
			);

			return result;
		}

		/// <summary>
		/// None marks "not present" in both enums and is what the parsers return for text they do
		/// not recognise.
		/// </summary>
		public enum YerkesClass { None, Zero, IaPlus, Ia, Iab, Ib, I, II, III, IV, V, VI, VII }
		public enum MKClass { None, O, B, A, F, G, K, M, N, W, WC, WN, R, C, S, L, T, Y, D }

		/// <summary>
		/// Maps one MK token to its enum value, with every white dwarf subtype folded into D.
		/// Unknown text logs an error and returns MKClass.None.
		/// </summary>
		private static MKClass ParseMKClass(string mkClass)
		{
			switch (mkClass)
			{
				case "O": return MKClass.O;
				case "B": return MKClass.B;
				case "A": return MKClass.A;
				case "F": return MKClass.F;
				case "G": return MKClass.G;
				case "K": return MKClass.K;
				case "M": return MKClass.M;
				case "N": return MKClass.N;

				case "W": return MKClass.W;
				case "WC": return MKClass.WC;
				case "WN": return MKClass.WN;

				case "R": return MKClass.R;
				case "C": return MKClass.C;
				case "S": return MKClass.S;

				case "L": return MKClass.L;
				case "T": return MKClass.T;
				case "Y": return MKClass.Y;

				// White dwarf subtypes
				case "DA": return MKClass.D;
				case "DB": return MKClass.D;
				case "DC": return MKClass.D;
				case "DO": return MKClass.D;
				case "DQ": return MKClass.D;
				case "DZ": return MKClass.D;
				case "D": return MKClass.D;
			}

			Debug.LogError("some error in parsing MKClass from[" + mkClass + "]");
			return MKClass.None;
		}

		/// <summary>
		/// Folds luminosity-class spellings, including suffixed variants such as "IIIb" or "Iaab",
		/// onto one enum value each. Unknown text, for example a combination built by ParseBlocks
		/// that is not listed here, logs an error and returns None.
		/// </summary>
		private static YerkesClass ParseYerkesClass(string yerkesClass)
		{
			switch (yerkesClass)
			{
				case "0": return YerkesClass.Zero;
				case "Ia0":
				case "Ia0a":
				case "Ia+": return YerkesClass.IaPlus;
				case "Ia": return YerkesClass.Ia;
				case "Iaab":
				case "Iabb":
				case "Iab": return YerkesClass.Iab;
				case "Ib": return YerkesClass.Ib;
				case "I": return YerkesClass.I;
				case "IIb":
				case "II": return YerkesClass.II;
				case "IIIa":
				case "IIIa+":
				case "IIIb":
				case "III": return YerkesClass.III;
				case "IVa":
				case "IV": return YerkesClass.IV;
				case "Vb":
				case "Va":
				case "V": return YerkesClass.V;
				case "sd": // 'sd' (subdwarf) is treated as VI
				case "VI": return YerkesClass.VI;
				case "VII": return YerkesClass.VII;
			}

			Debug.LogError("some error in parsing YerkesClass from[" + yerkesClass + "]");
			return YerkesClass.None;
		}

		// Can be W/O MKClass as long as it has MK extension, commonly like Brown Dwarf of G7.5 in WISE survey.
		public bool HasMKClassClass()
		{
			return mkClass != MKClass.None;
		}

		// Not all SpectralClass has Yerkes Class.
		public bool HasYerkesClass()
		{
			return yerkesClass != YerkesClass.None;
		}

		// This is the common case of SpectralClass. It has MKClass as well as its extension number, plus possibly Yerkes class.
		// ex) G3 V, K5 Va, F0.5 Ia0, O8.2 III, etc.
		public bool HasMKClassAndExt()
		{
			return mkClass != MKClass.None && !float.IsNaN(mkClassExt);
		}

		// SpectralClass all has all. Mostly the trinamial classification is already known like this.
		// ex) G3 V, K5 Va, F0.5 Ia0, O8.2 III, etc.
		public bool HasAllClasses()
		{
			return mkClass != MKClass.None && !float.IsNaN(mkClassExt) && yerkesClass != YerkesClass.None;
		}

		/// <summary>
		/// ParseBlocks takes the first entry that matches at the current position, so "WN" and "WC"
		/// must stay ahead of "W"; otherwise "WN5" would be read as W followed by other text.
		/// </summary>
		public static string[] MKClassString = { "O", "B", "A", "F", "G", "K", "M", "N", "WN", "WC", "W", "R", "C", "S", "L", "T", "Y", "D" };
		/// <summary>
		/// Order matters for the same first-match reason: "VII" comes before "VI" and "V", "IV"
		/// before "V", "III" before "II", and "Iab" and "Ia+" before "Ia" and "I".
		/// </summary>
		public static string[] YerkesClassString = { "VII", "VI", "IV", "V", "III", "II", "Iab", "Ia+", "Ia", "Ib", "I", "0"  };
		// "[e]", "(f)" is b[e] supergiant star notation. "Lam" is λ Eridani star notation
		// "SB" is Barium Star notation, "Tc" is Technetium Star notation
		// "Mn" is Manganese Star notation, "..." or ".." is Lambda Boötis Star notation.
		public static string[] Peculiarity = { "((f*))", "((f))", "delta", "(f+)", "CNIV", "comp", "4200", "(Si)", "Del", "del", "var", "neb", "...", "[e]", "(f)", "Lam", "SB", "Tc", "Mn", "..", "SB", "CN", "Ca", "MN", "Sr", "Cr", "Eu", "Si", "er", "eq", "f+", "f*", "ha", "He", "Hg", "nn", "pq", "ss", "sh", "wl", "Ba", "EA", "Ap", "e", "E", "P", "q", "p", "s", "f", "h", "k", "m", "n", ":", "!", "w", "R", "v", "d" };
		/// <summary>
		/// Whitespace-free text of the class. Parse sets it; MergeIfCommon rebuilds it from the
		/// block texts.
		/// </summary>
		public string source = "";
		public MKClass mkClass = MKClass.None;
		/// <summary>
		/// NaN means no subclass number was found; 0 is a real subclass, as in "B0".
		/// </summary>
		public float mkClassExt = float.NaN;
		public YerkesClass yerkesClass = YerkesClass.None;
		public bool isLBV = false;
		/// <summary>
		/// Every block of the parsed text in order, including unrecognised Other runs and
		/// peculiarities that the private Parse ignores when it picks the class fields.
		/// SplitToSpecClassMainAndBinary and MergeIfCommon work on this list.
		/// </summary>
		public List<ParsedBlock> blocks;

		/// <summary>
		/// One token of a spectral string. Only the field that matches its type is meaningful; the
		/// others keep None or NaN.
		/// </summary>
		public struct ParsedBlock
		{
			public enum Type { MKClass, MKClassExt, YerkesClass, Peculiarity, SignAlt, SignTo, SignMulti, LBV, Other }
			public Type type;
			public string text;
			public MKClass mkClass;
			public float mkClassExt;
			public YerkesClass yerkesClass;

			public ParsedBlock(Type _type, string _text, MKClass _mkClass = MKClass.None, float _mkClassExt = float.NaN, YerkesClass _yerkesClass = YerkesClass.None)
			{
				type = _type;
				text = _text;
				mkClass = _mkClass;
				mkClassExt = _mkClassExt;
				yerkesClass = _yerkesClass;
			}

			/// <summary>
			/// Overwrites this value in place. Because List indexers return copies of a struct,
			/// callers must write the result back into the list.
			/// </summary>
			public void CopyFrom(ParsedBlock from)
			{
				type = from.type;
				text = from.text;
				mkClass = from.mkClass;
				mkClassExt = from.mkClassExt;
				yerkesClass = from.yerkesClass;
			}

			public ParsedBlock Clone()
			{
				return new ParsedBlock(type, text, mkClass, mkClassExt, yerkesClass);
			}
		}

		// This one will struggle with cases where there are more than 1 spectra (assuming such case exists)
		// because this function automatically splits the first part as base and recursively proceed to second part as start of new classification.
		public static SpectralClass Parse(string source)
		{
			// Entry point for raw text; source must not be null. After trimming and stripping all
			// whitespace (so "G2 V" becomes "G2V"), the text is tokenised and then interpreted.
			// Returns null for empty input or when no MK class or LBV token is found.
			source = source.Trim();
			if (string.IsNullOrEmpty(source))
			{
				return null;
			}

			// First we remove all white spaces.
			source = string.Join("", source.Split((string[])null, StringSplitOptions.RemoveEmptyEntries));

			List<ParsedBlock> blocks = new List<ParsedBlock>();

			// Fills blocks in order, one recursive step per token.
			ParseBlocks(source, blocks);

			return Parse(source, blocks);
		}

		// Check if it is Binary Spectral Class
		public bool HasValidBinary()
		{
			// True only when a '+' block is followed somewhere later by an MK class block, as in
			// "K0III+A2V". A trailing '+' with nothing parsable after it does not count.
			bool isValid = false;
			for (int i = 0; i < blocks.Count; i++)
			{
				if (isValid == false)
				{
					if (blocks[i].type == ParsedBlock.Type.SignMulti) isValid = true;
				}
				else
				{
					if (blocks[i].type == ParsedBlock.Type.MKClass) return true;
				}
			}
			return false;
		}

		// To treat Binary System properly. This function should be called after HasValidBinary() check.
		public void SplitToSpecClassMainAndBinary(out SpectralClass main, out SpectralClass binary)
		{
			// Blocks before the first '+' form the main class and blocks after it form the
			// companion; the '+' itself goes to neither side. Either output can still be null when
			// its half parses to nothing, for example when no MK class or LBV precedes the '+'.
			main = null;
			binary = null;

			if (!HasValidBinary()) return;

			bool isValid = false;
			string sourceMain = "";
			string sourceBinary = "";
			List<ParsedBlock> blocksMain = new List<ParsedBlock>();
			List<ParsedBlock> blocksBinary = new List<ParsedBlock>();

			for (int i = 0; i < blocks.Count; i++)
			{
				if (isValid == false)
				{
					if (blocks[i].type != ParsedBlock.Type.SignMulti)
					{
						blocksMain.Add(blocks[i]);

						sourceMain += blocks[i].text;
					}
					else
					{
						isValid = true;
					}
				}
				else
				{
					blocksBinary.Add(blocks[i]);

					sourceBinary += blocks[i].text;
				}
			}

			// Each side is parsed from its own sub-list, so the new instances keep their own block
			// lists and source text.
			main = Parse(sourceMain, blocksMain);
			binary = Parse(sourceBinary, blocksBinary);
		}

		// Merges the alternative Spec Class into the main one when they share at least one known class.
		// Otherwise the main Spec Class is returned as is.
		public static SpectralClass MergeIfCommon(SpectralClass specClassMain, SpectralClass specClassAlt)
		{
			// When only one side is non-null, that side is returned as it is.
			if (specClassMain == null || specClassAlt == null)
			{
				if (specClassMain != null) return specClassMain;
				if (specClassAlt != null) return specClassAlt;
				return null;
			}

			// Requires a shared, known value: the same MK letter, the same subclass number, or the
			// same luminosity class. A NaN subclass is excluded explicitly because it would never
			// compare equal anyway.
			if (!((specClassMain.mkClass != MKClass.None && specClassMain.mkClass == specClassAlt.mkClass) ||
				(!float.IsNaN(specClassMain.mkClassExt) && specClassMain.mkClassExt == specClassAlt.mkClassExt) ||
				(specClassMain.yerkesClass != YerkesClass.None && specClassMain.yerkesClass == specClassAlt.yerkesClass)))
			{
				return specClassMain;
			}


			// Works on a copy so that specClassMain is left unchanged.
			SpectralClass mergedSpecClass = specClassMain.Clone();

			if (mergedSpecClass.mkClass == MKClass.None && specClassAlt.mkClass != MKClass.None)
			{
				mergedSpecClass.AddOrUpdateBlockFrom(specClassAlt.FindFirstBlockOfType(ParsedBlock.Type.MKClass));
				mergedSpecClass.mkClass = specClassAlt.mkClass;
			}

			// The subclass number is borrowed only when both MK letters match. Example: "G2"
			// merged with "G5III" keeps 2 and gains III; the block list becomes G, 2, III and the
			// source becomes "G2III".
			if (mergedSpecClass.mkClass != MKClass.None && mergedSpecClass.mkClass == specClassAlt.mkClass && float.IsNaN(mergedSpecClass.mkClassExt) && !float.IsNaN(specClassAlt.mkClassExt))
			{
				mergedSpecClass.AddOrUpdateBlockFrom(specClassAlt.FindFirstBlockOfType(ParsedBlock.Type.MKClassExt));
				mergedSpecClass.mkClassExt = specClassAlt.mkClassExt;
			}

			if (mergedSpecClass.yerkesClass == YerkesClass.None && specClassAlt.yerkesClass != YerkesClass.None)
			{
				mergedSpecClass.AddOrUpdateBlockFrom(specClassAlt.FindFirstBlockOfType(ParsedBlock.Type.YerkesClass));
				mergedSpecClass.yerkesClass = specClassAlt.yerkesClass;
			}

			// Keeps source in step with the inserted or updated blocks, so ToString shows the
			// merged text.
			mergedSpecClass.RecreateSourceFromBlocks();

			return mergedSpecClass;
		}

		/// <summary>
		/// Concatenates the block texts without separators, matching the whitespace-free form Parse
		/// produces.
		/// </summary>
		protected void RecreateSourceFromBlocks()
		{
			source = "";

			for (int i = 0; i < blocks.Count; i++)
			{
				source += blocks[i].text;
			}
		}

		/// <summary>
		/// If a block of the same type exists, the first one is overwritten. Otherwise a new block
		/// is inserted where it reads naturally: an MK class before the subclass number or
		/// luminosity class (else at the front); a subclass number right after the MK class (and
		/// dropped if there is none); a luminosity class after the subclass number, else after the
		/// MK class, else at the end. Other types are only ever updated, never inserted.
		/// </summary>
		public void AddOrUpdateBlockFrom(ParsedBlock from)
		{
			int firstBlockKey = FindFirstBlockKeyOfType(from.type);

			if (firstBlockKey != -1)
			{
				// Copy, modify and write back, because ParsedBlock is a struct and blocks[i]
				// returns a copy.
				ParsedBlock updated = blocks[firstBlockKey];
				updated.CopyFrom(from);
				blocks[firstBlockKey] = updated;
				return;
			}

			switch (from.type)
			{
				case ParsedBlock.Type.MKClass:
					firstBlockKey = FindFirstBlockKeyOfType(ParsedBlock.Type.MKClassExt);
					if (firstBlockKey != -1)
					{
						blocks.Insert(firstBlockKey, from.Clone());
						return;
					}

					firstBlockKey = FindFirstBlockKeyOfType(ParsedBlock.Type.YerkesClass);
					if (firstBlockKey != -1)
					{
						blocks.Insert(firstBlockKey, from.Clone());
						return;
					}

					blocks.Insert(0, from.Clone());
					return;

				case ParsedBlock.Type.MKClassExt:
					firstBlockKey = FindFirstBlockKeyOfType(ParsedBlock.Type.MKClass);
					if (firstBlockKey != -1)
					{
						blocks.Insert(firstBlockKey + 1, from.Clone());
						return;
					}
					break;

				case ParsedBlock.Type.YerkesClass:
					firstBlockKey = FindFirstBlockKeyOfType(ParsedBlock.Type.MKClassExt);
					if (firstBlockKey != -1)
					{
						blocks.Insert(firstBlockKey + 1, from.Clone());
						return;
					}

					firstBlockKey = FindFirstBlockKeyOfType(ParsedBlock.Type.MKClass);
					if (firstBlockKey != -1)
					{
						blocks.Insert(firstBlockKey + 1, from.Clone());
						return;
					}

					blocks.Add(from.Clone());
					break;
			}
		}

		/// <summary>
		/// Returns a placeholder Other block with empty text when no block of that type exists, so
		/// callers never get an exception here.
		/// </summary>
		public ParsedBlock FindFirstBlockOfType(ParsedBlock.Type type)
		{
			int firstBlockKey = FindFirstBlockKeyOfType(type);
			if (firstBlockKey != -1) return blocks[firstBlockKey];

			return new ParsedBlock(ParsedBlock.Type.Other, "", MKClass.None, float.NaN, YerkesClass.None);
		}

		public int FindFirstBlockKeyOfType(ParsedBlock.Type type)
		{
			for (int i = 0; i < blocks.Count; i++)
			{
				if (blocks[i].type == type)
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Copies every field and rebuilds the block list, so changes to the clone's list or source
		/// do not reach the original.
		/// </summary>
		public SpectralClass Clone()
		{
			SpectralClass created = new SpectralClass();

			created.source = source;
			created.mkClass = mkClass;
			created.mkClassExt = mkClassExt;
			created.yerkesClass = yerkesClass;
			created.isLBV = isLBV;

			// Clone Blocks
			created.blocks = new List<ParsedBlock>();
			for (int i = 0; i < blocks.Count; i++)
			{
				created.blocks.Add(blocks[i].Clone());
			}

			return created;
		}

		/// <summary>
		/// Interprets a token list. Other and Peculiarity blocks are ignored, and signs at either
		/// end are trimmed. The result is null when nothing is left, when there is neither an MK
		/// class nor LBV, or when more than one '+' appears. The first MK class, subclass number
		/// and luminosity class win, so in "K0-1III" the subclass is 0.
		/// </summary>
		private static SpectralClass Parse(string source, List<ParsedBlock> blocks)
		{
			// extract only Parsed Blocks
			List<ParsedBlock> parsedBlocks = new List<ParsedBlock>();
			for (int i = 0; i < blocks.Count; i++)
			{
				if (blocks[i].type != ParsedBlock.Type.Other && blocks[i].type != ParsedBlock.Type.Peculiarity)
				{
					parsedBlocks.Add(blocks[i]);
				}
			}

			// First we remove all signs from front and back
			while (parsedBlocks.Count > 0 && (parsedBlocks[0].type == ParsedBlock.Type.SignAlt || parsedBlocks[0].type == ParsedBlock.Type.SignTo || parsedBlocks[0].type == ParsedBlock.Type.SignMulti)) parsedBlocks.RemoveAt(0);
			while (parsedBlocks.Count > 0 && (parsedBlocks[parsedBlocks.Count - 1].type == ParsedBlock.Type.SignAlt || parsedBlocks[parsedBlocks.Count - 1].type == ParsedBlock.Type.SignTo || parsedBlocks[parsedBlocks.Count - 1].type == ParsedBlock.Type.SignMulti)) parsedBlocks.RemoveAt(parsedBlocks.Count - 1);

			// empty word
			if (parsedBlocks.Count == 0) return null;

			bool hasMainSequence = false;
			for (int i = 0; i < parsedBlocks.Count; i++)
			{
				if (parsedBlocks[i].type == ParsedBlock.Type.MKClass)
				{
					hasMainSequence = true;
					break;
				}
			}

			bool isLBV = false;
			for (int i = 0; i < parsedBlocks.Count; i++)
			{
				if (parsedBlocks[i].type == ParsedBlock.Type.LBV)
				{
					isLBV = true;
					break;
				}
			}


			// A lone luminosity class such as "III" is not accepted as a spectral class.
			if (!hasMainSequence && !isLBV) return null;

			// more than one binary sign is not supported
			int numBinary = 0;
			for (int i = 0; i < parsedBlocks.Count; i++)
			{
				if (parsedBlocks[i].type == ParsedBlock.Type.SignMulti) numBinary++;
			}
			// SplitToSpecClassMainAndBinary relies on this, since it only splits at a single '+'.
			if (numBinary > 1)
			{
				Debug.LogError("Invalid SpecClass [" + source + "] - more than one binary system found");
				return null;
			}

			SpectralClass specClass = new SpectralClass();
			// The full block list is kept, not the filtered one, so peculiarities and Other text
			// stay available for splitting and merging.
			specClass.blocks = blocks;
			specClass.source = source;

			specClass.isLBV = isLBV;

			// Only the first block of each kind is used; later ones, such as the upper end of
			// "K0-1", stay in the block list only.
			for (int i = 0; i < parsedBlocks.Count; i++)
			{
				if (parsedBlocks[i].type == ParsedBlock.Type.MKClass)
				{
					if (specClass.mkClass == MKClass.None) specClass.mkClass = parsedBlocks[i].mkClass;
				}
				else if (parsedBlocks[i].type == ParsedBlock.Type.MKClassExt)
				{
					if (float.IsNaN(specClass.mkClassExt)) specClass.mkClassExt = parsedBlocks[i].mkClassExt;
				}
				else if (parsedBlocks[i].type == ParsedBlock.Type.YerkesClass)
				{
					if (specClass.yerkesClass == YerkesClass.None) specClass.yerkesClass = parsedBlocks[i].yerkesClass;
				}
			}

			// An LBV token without an MK letter is treated as class B, so such stars still get a
			// color and base type.
			if (specClass.mkClass == MKClass.None & isLBV)
			{
				specClass.mkClass = MKClass.B; //LBV specclass = B-type star by default
			}

			return specClass;
		}

		/// <summary>
		/// Recursive tokenizer: each call consumes one token from the front of source and recurses
		/// on the rest. Characters that match nothing gather in prevNonParsed. AddBlock writes them
		/// out as one Other block just before the next recognised token, and the next recursion
		/// starts with an empty prevNonParsed. Checks run in priority order (brackets, LBV, "sd",
		/// long peculiarities, white dwarf subtypes, MK letters, subclass digits, luminosity
		/// classes, single-character peculiarities, signs), and the first match wins.
		/// </summary>
		private static void ParseBlocks(string source, List<ParsedBlock> blocks, string prevNonParsed = "")
		{
			if (source.Length == 0)
			{
				return;
			}

			// A balanced parenthesised group is swallowed whole as one peculiarity, nested
			// brackets included, so "((f*))" never reaches the peculiarity table.
			if (source[0] == '(')
			{
				// Find the matching ")" for this "("
				int bracketCount = 1;
				int bracketPairIndex = 1;
				for (; bracketPairIndex < source.Length; bracketPairIndex++)
				{
					if (source[bracketPairIndex] == '(') bracketCount++;
					else if (source[bracketPairIndex] == ')') bracketCount--;

					//match!
					if (bracketCount == 0) break;
				}



				// An unbalanced '(' does not return here; it falls through to the later checks and
				// ends up as Other text.
				if (bracketCount == 0)
				{
					// Found alone
					string found = source.Substring(0, bracketPairIndex + 1);

					AddBlock(blocks, ParsedBlock.Type.Peculiarity, found, prevNonParsed);
					source = source.Substring(found.Length);

					ParseBlocks(source, blocks);
					return;
				}
			}

			// Checked before the MK letters, so the "L" of "LBV" is not read as a brown dwarf
			// class.
			if (source.Length >= 3 && source.Substring(0, 3) == "LBV")
			{
				// Chech if LBV
				AddBlock(blocks, ParsedBlock.Type.LBV, "LBV", prevNonParsed);
				source = source.Substring(3);

				ParseBlocks(source, blocks);
				return;
			}

			if (source.Length >= 2 && source.Substring(0, 2) == "sd")
			{
				AddBlock(blocks, ParseYerkesClass("sd"), "sd", prevNonParsed);
				source = source.Substring(2);

				ParseBlocks(source, blocks);
				return;
			}

			// Multi-character peculiarities are tried before MK letters. For example "CN" becomes
			// a peculiarity rather than class C followed by class N.
			foreach (string s in Peculiarity)
			{
				if (s.Length > 1)
				{
					if (source.Length >= s.Length && source.Substring(0, s.Length) == s)
					{
						// Check if found peculiarity
						AddBlock(blocks, ParsedBlock.Type.Peculiarity, s, prevNonParsed);
						source = source.Substring(s.Length);

						ParseBlocks(source, blocks);
						return;
					}
				}
			}

			// Two-letter white dwarf subtypes are matched before the plain letters, so "DA" is not
			// split into D and the single-letter peculiarity "A".
			if (source.Length >= 2 && source[0] == 'D')
			{
				string wd = source.Substring(0, 2);
				if (wd == "DA" || wd == "DB" || wd == "DC" || wd == "DO" || wd == "DQ" || wd == "DZ")
				{
					// Check if white dwarf
					AddBlock(blocks, ParseMKClass(wd), wd, prevNonParsed);
					source = source.Substring(2);
					ParseBlocks(source, blocks);
					return;
				}
			}

			// Matching follows MKClassString order, so the first listed prefix that fits wins.
			foreach (string s in MKClassString)
			{
				if (source.Length >= s.Length && source.Substring(0, s.Length) == s)
				{
					// Check if MK class
					AddBlock(blocks, ParseMKClass(s), s, prevNonParsed);
					source = source.Substring(s.Length);

					ParseBlocks(source, blocks);
					return;
				}
			}

			// if it is right after MKClass, or a sign.
			if (blocks.Count >= 1 && blocks[blocks.Count - 1].type == ParsedBlock.Type.MKClass
			|| (blocks.Count >= 2 && (blocks[blocks.Count - 1].type == ParsedBlock.Type.SignAlt || blocks[blocks.Count - 1].type == ParsedBlock.Type.SignTo) && blocks[blocks.Count - 2].type == ParsedBlock.Type.MKClassExt))
			{
				// Assume it is right after MK Class
				// Check if number
				int numberLength = 0;

				// Reached only right after an MK letter, or after a '-' or '/' that follows a
				// subclass number, as for the "1" in "K0-1III". The scan accepts digits and a '.'
				// followed by a digit. For "2.5V": '2' counts, ".5" adds two, 'V' stops the scan,
				// and the token is "2.5".
				while (numberLength < source.Length)
				{
					// The dot is accepted only when a digit precedes it and another character
					// follows it, so a trailing or leading '.' ends the number.
					if (numberLength > 0 && numberLength < source.Length - 1 && source[numberLength] == '.')
					{
						// Allow double digit
						int multiDigit;
						if (int.TryParse(source[numberLength + 1].ToString(), out multiDigit))
						{
							numberLength += 2;
							continue;
						}
					}

					int singleDigit;
					if (!int.TryParse(source[numberLength].ToString(), out singleDigit))
					{
						break;
					}
					else
					{
						numberLength++;
					}
				}

				if (numberLength > 0)
				{
					// Found something
					// Two digits without a dot are read as a decimal, e.g. "95" becomes "9.5".
					string found = source.Substring(0, numberLength);
					// Only length-2 tokens are rewritten: "95" becomes 9.5, while "105" stays 105.
					// The float is parsed with the invariant culture so that '.' is read as the
					// decimal point in every locale.
					if (found.Length == 2) found = found[0].ToString() + '.' + found[1].ToString();

					AddBlock(blocks, float.Parse(found, System.Globalization.CultureInfo.InvariantCulture), found, prevNonParsed);
					source = source.Substring(numberLength);

					ParseBlocks(source, blocks);
					return;
				}
			}

			// Checked before the YerkesClassString loop, which would otherwise match "Ia" and
			// leave "0".
			if (source.Length >= 3 && source.Substring(0, 3) == "Ia0")
			{
				source = source.Substring(3);

				AddBlock(blocks, ParseYerkesClass("Ia0"), "Ia0", prevNonParsed);

				ParseBlocks(source, blocks);
				return;
			}

			// After a numeral match, one optional suffix is consumed. Two-letter suffixes ("ab",
			// "a0", "a+") are tried before single 'a' or 'b', so "Iab" is never cut to "Ia" + "b".
			// The joined text, such as "IIIb", is then passed to ParseYerkesClass.
			foreach (string s in YerkesClassString)
			{
				if (source.Length >= s.Length && source.Substring(0, s.Length) == s)
				{
					source = source.Substring(s.Length);
					string temporary = "";

					// Allow "ab" extension
					if (source.Length >= 2)
					{
						if (source.Substring(0, 2) == "ab") temporary = "ab";
						else if (source.Substring(0, 2) == "a0") temporary = "a0";
						else if (source.Substring(0, 2) == "a+") temporary = "a+";
					}

					if (string.IsNullOrEmpty(temporary))
					{
						if (source.Length >= 1)
						{
							if (source[0] == 'a') temporary = "a";
							else if (source[0] == 'b') temporary = "b";
						}
					}

					// The suffix is removed from source only after it has been chosen, so the next
					// recursion starts after it.
					if (!string.IsNullOrEmpty(temporary)) source = source.Substring(temporary.Length);

					AddBlock(blocks, ParseYerkesClass(s + temporary), s + temporary, prevNonParsed);

					ParseBlocks(source, blocks);
					return;
				}
			}

			// Handles a bare suffix after a range sign, as in "Ia-ab". The suffix is appended to
			// the text of the luminosity block before the sign ("Ia" + "ab" = "Iaab", which maps
			// to Iab), but the new block's text is only the suffix, so source text is not
			// duplicated.
			if (blocks.Count >= 2)
			{
				// Handle special case IV-V or "V-IV"
				if (
					(blocks[blocks.Count - 1].type == ParsedBlock.Type.SignAlt || blocks[blocks.Count - 1].type == ParsedBlock.Type.SignTo)
					&&
					(blocks[blocks.Count - 2].type == ParsedBlock.Type.YerkesClass)
					)
				{
					string temporary = "";

					// Allow "ab" extension
					if (source.Length >= 2)
					{
						if (source.Substring(0, 2) == "ab") temporary = "ab";
						else if (source.Substring(0, 2) == "a0") temporary = "a0";
						else if (source.Substring(0, 2) == "a+") temporary = "a+";
					}

					if (string.IsNullOrEmpty(temporary))
					{
						if (source.Length >= 1)
						{
							if (source[0] == 'a') temporary = "a";
							else if (source[0] == 'b') temporary = "b";
						}
					}

					if (!string.IsNullOrEmpty(temporary))
					{
						source = source.Substring(temporary.Length);

						// The combined spelling must be listed in ParseYerkesClass; otherwise that
						// call logs an error and this block gets YerkesClass.None.
						AddBlock(blocks, ParseYerkesClass(blocks[blocks.Count - 2].text + temporary), temporary, prevNonParsed);

						ParseBlocks(source, blocks);
						return;
					}
				}
			}

			// Single-character peculiarities run late so that letters that start a luminosity
			// class or MK class get the first chance to match.
			foreach (string s in Peculiarity)
			{
				if (s.Length > 1) continue;

				if (source.Length >= s.Length && source.Substring(0, s.Length) == s)
				{
					// Found 1-length peculiarity only
					AddBlock(blocks, ParsedBlock.Type.Peculiarity, s, prevNonParsed);
					source = source.Substring(s.Length);

					ParseBlocks(source, blocks);
					return;
				}
			}

			// '-' marks a range ("K0-1"), '/' an alternative, and '+' a multiple-star system; the
			// private Parse and SplitToSpecClassMainAndBinary rely on these three sign types.
			if (source[0] == '-')
			{
				// Found
				AddBlock(blocks, ParsedBlock.Type.SignTo, "" + source[0], prevNonParsed);
				source = source.Substring(1);

				ParseBlocks(source, blocks);
				return;
			}

			if (source[0] == '/')
			{
				// Found
				AddBlock(blocks, ParsedBlock.Type.SignAlt, "" + source[0], prevNonParsed);
				source = source.Substring(1);

				ParseBlocks(source, blocks);
				return;
			}

			if (source[0] == '+')
			{
				// Found
				AddBlock(blocks, ParsedBlock.Type.SignMulti, "" + source[0], prevNonParsed);
				source = source.Substring(1);

				ParseBlocks(source, blocks);
				return;
			}

			// Ignore
			if (source.Length > 0)
			{
				// The unmatched character is carried in prevNonParsed, which is only written out
				// when a later token matches; characters left at the very end produce no block.
				prevNonParsed += source[0].ToString();
				source = source.Substring(1);

				ParseBlocks(source, blocks, prevNonParsed);
				return;
			}

			return;
		}

		/// <summary>
		/// Each AddBlock overload first writes out any pending unmatched text as an Other block, so
		/// block order follows the source text. The overloads differ only in which field of the new
		/// block they fill.
		/// </summary>
		private static void AddBlock(List<ParsedBlock> blocks, ParsedBlock.Type type, string text, string prevNonParsed)
		{
			if (!string.IsNullOrEmpty(prevNonParsed))
			{
				blocks.Add(new ParsedBlock(ParsedBlock.Type.Other, prevNonParsed, MKClass.None, float.NaN, YerkesClass.None));
			}

			blocks.Add(new ParsedBlock(type, text, MKClass.None, float.NaN, YerkesClass.None));
		}

		private static void AddBlock(List<ParsedBlock> blocks, MKClass mkClass, string text, string prevNonParsed)
		{
			if (!string.IsNullOrEmpty(prevNonParsed))
			{
				blocks.Add(new ParsedBlock(ParsedBlock.Type.Other, prevNonParsed, MKClass.None, float.NaN, YerkesClass.None));
			}

			blocks.Add(new ParsedBlock(ParsedBlock.Type.MKClass, text, mkClass, float.NaN, YerkesClass.None));
		}

		private static void AddBlock(List<ParsedBlock> blocks, float mkClassExt, string text, string prevNonParsed)
		{
			if (!string.IsNullOrEmpty(prevNonParsed))
			{
				blocks.Add(new ParsedBlock(ParsedBlock.Type.Other, prevNonParsed, MKClass.None, float.NaN, YerkesClass.None));
			}

			blocks.Add(new ParsedBlock(ParsedBlock.Type.MKClassExt, text, MKClass.None, mkClassExt, YerkesClass.None));
		}

		private static void AddBlock(List<ParsedBlock> blocks, YerkesClass yerkesClass, string text, string prevNonParsed)
		{
			if (!string.IsNullOrEmpty(prevNonParsed))
			{
				blocks.Add(new ParsedBlock(ParsedBlock.Type.Other, prevNonParsed, MKClass.None, float.NaN, YerkesClass.None));
			}

			blocks.Add(new ParsedBlock(ParsedBlock.Type.YerkesClass, text, MKClass.None, float.NaN, yerkesClass));
		}

		public override string ToString()
		{
			// Returns the stored source text, which has no whitespace, or the rebuilt text after a
			// merge.
			return source;
		}
	}
}
