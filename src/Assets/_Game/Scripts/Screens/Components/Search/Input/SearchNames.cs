/*
 * Builds a static list of name entries for a view (each body, Messier object, named star and
 * constellation, with its distinct non-empty names) and ranks them against a query. Search first
 * calls Init, which rebuilds the list only when the view or the language code changes. It then
 * scores the lowercased, trimmed query against every name of every entry and keeps each entry's
 * best name. The result is one SearchTarget per entry, sorted by distance and then by match.
 * initView, initLang and entries are shared by every caller.
 */
using System.Collections.Generic;
using DrariFen.DeepSpace;
using DrariFen.Stars;
using UnityEngine;

namespace DrariFen.UI
{
	// The name search of the SSS3 edition: the bodies, Messier objects, named stars and constellations of a view, found by their names
	// in the current language and their other names, ranked by the distance and match of the older edition's
	// SearchNames (its Levenshtein), nearest first.
	public static class SearchNames
	{
		/// <summary>
		/// A result: the entry's target plus its best score, the name that scored it, one other
		/// name for display, and the type label.
		/// </summary>
		public class SearchTarget : Element.TargetIncludingConstellation
		{
			public int dist = int.MaxValue;
			public int match;
			public string nameMain = "";
			public string nameAlt = "";
			public string nameType = "";

			public void CopyFrom(SearchTarget from)
			{
				base.CopyFrom(from);
				dist = from.dist;
				match = from.match;
				nameMain = from.nameMain;
				nameAlt = from.nameAlt;
				nameType = from.nameType;
			}

			public string GetNameMain() { return nameMain; }
			public string GetNameAlt() { return nameAlt; }
			public string GetNameType() { return nameType; }
		}

		/// <summary>
		/// names[0] is the first non-empty name handed to Add, so for each kind it is the localized
		/// main name.
		/// </summary>
		class Entry
		{
			public Element.TargetIncludingConstellation target;
			public string[] names;
			public string nameType;
		}

		static View initView;
		static string initLang;
		static List<Entry> entries = new List<Entry>();

		// (re)builds the names when the view or the language changes
		public static void Init(View view)
		{
			string lang = I2.Loc.LocalizationManager.CurrentLanguageCode;
			// The entries.Count > 0 test makes a view that yielded no entries rebuild on every
			// call.
			if (view == null || (view == initView && lang == initLang && entries.Count > 0))
				return;
			initView = view;
			initLang = lang;
			entries.Clear();

			foreach (Body body in view.elementsAll.bodies)
				Add(body.selfTarget, body.GetLocalizedTypeName(), body.GetLocalizedName(), body.id);

			string messierType = I2.Loc.LocalizationManager.GetTranslation("objects/types/messierObject");
			foreach (MessierObject messier in view.elementsAll.messier)
				Add(messier.dso.selfTarget, messierType, messier.GetLocalizedNameCombined(), messier.GetLocalizedMessierIDName(), messier.GetLocalizedCommonName());

			StarsGroup starsGroup = view.elementsAll.starsGroup;
			if (starsGroup != null && starsGroup.stars != null && starsGroup.stars.data != null)
			{
				StarsData data = starsGroup.stars.data;
				for (int i = 0; i < data.starNames.ids.Count; i++)
				{
					// starNames.ids and starNames.values are read as parallel lists through the
					// same index i.
					int starID = data.starNames.ids[i];
					Add(new Element.Target(starsGroup, starID), data.GetStarTypeName(starID), data.starNames.values[i], data.GetStarNameCombined(starID));
				}
			}

			if (starsGroup != null && starsGroup.constellations != null && starsGroup.constellations.data != null)
			{
				string constellationType = I2.Loc.LocalizationManager.GetTranslation("objects/types/constellation");
				foreach (Constellation constellation in starsGroup.constellations.data.constellations)
					if (constellation != null && constellation.id >= 0)
						Add(new Element.TargetIncludingConstellation(starsGroup, constellation), constellationType, constellation.GetCurrentName(), constellation.nameLatin);
			}
		}

		public static List<SearchTarget> Search(View view, string name)
		{
			Init(view);
			List<SearchTarget> results = new List<SearchTarget>();
			name = name.ToLower().Trim();
			if (string.IsNullOrEmpty(name))
				return results;

			foreach (Entry entry in entries)
			{
				int bestKey = -1, bestDist = int.MaxValue, bestMatch = -1;
				for (int i = 0; i < entry.names.Length; i++)
				{
					int dist = global::SearchNames.Levenshtein.DistAdv(name, entry.names[i].ToLower());
					int match = global::SearchNames.Levenshtein.Match(name, entry.names[i].ToLower());
					// Lower distance wins, and a higher match breaks ties: dist 2 with match 3
					// loses to dist 2 with match 5. On a full tie, the strict comparison keeps the
					// earlier name.
					if (dist < bestDist || (dist == bestDist && match > bestMatch))
					{
						bestKey = i;
						bestDist = dist;
						bestMatch = match;
					}
				}
				if (bestKey == -1)
					continue;
				SearchTarget target = new SearchTarget();
				// entry.target is not a SearchTarget, so this resolves to the base CopyFrom, and
				// the score fields are set below.
				target.CopyFrom(entry.target);
				target.dist = bestDist;
				target.match = bestMatch;
				target.nameMain = entry.names[bestKey];
				// If names[1] won, nameAlt is names[0]. If names[0] won, nameAlt is names[1], or
				// "" when the entry has only one name.
				target.nameAlt = bestKey != 0 ? entry.names[0] : (entry.names.Length > 1 ? entry.names[1] : "");
				target.nameType = entry.nameType;
				results.Add(target);
			}
			// Ascending distance, then descending match. List.Sort is not stable, so results with
			// equal scores may come in any order.
			results.Sort((a, b) => a.dist != b.dist ? a.dist.CompareTo(b.dist) : b.match.CompareTo(a.match));
			return results;
		}

		static void Add(Element.Target target, string nameType, params string[] names)
		{
			// Duplicates are dropped by exact, case-sensitive comparison. An entry with no usable
			// names is not added at all.
			List<string> valid = new List<string>();
			foreach (string name in names)
				if (!string.IsNullOrEmpty(name) && !valid.Contains(name))
					valid.Add(name);
			if (valid.Count == 0)
				return;
			entries.Add(new Entry { target = new Element.TargetIncludingConstellation(target), names = valid.ToArray(), nameType = nameType ?? "" });
		}
	}
}
