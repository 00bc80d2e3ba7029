// Stand-in for I2 Localization: terms are looked up in language sources read from the CSV resource "I2Languages"
// (first column the term, then one column a language, its name and code in the header as I2's CSV carries them: "English [en]").
using System;
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		private static List<LanguageSourceData> _sources;
		/// <summary>
		/// Each run starts in English here; I2 starts in the language saved for the player, or in
		/// the device's language when its sources hold it.
		/// </summary>
		private static string _currentLanguage = "English";

		// a new run starts in the start language, with no listener of the last run
		static LocalizationManager()
		{
			PlayerLoop.AfterReset += () => { _currentLanguage = "English"; OnLocalizeEvent = null; };
		}

		public static List<LanguageSourceData> Sources
		{
			get
			{
				if (_sources == null)
				{
					_sources = new List<LanguageSourceData>();
					TextAsset csv = Resources.Load<TextAsset>("I2Languages");
					if (csv != null) _sources.Add(LanguageSourceData.FromCSV(csv.text));
				}
				return _sources;
			}
		}

		public static event Action OnLocalizeEvent;

		public static string CurrentLanguage
		{
			get { return _currentLanguage; }
			// Any name is taken here, including one that no source holds; I2 switches only to a
			// language that its sources support.
			set
			{
				if (_currentLanguage == value) return;
				_currentLanguage = value;
				if (OnLocalizeEvent != null) OnLocalizeEvent();
			}
		}

		// the code of the current language; setting a code of a language that a source holds switches to it
		public static string CurrentLanguageCode
		{
			get
			{
				foreach (LanguageSourceData source in Sources)
				{
					int index = source.languages.IndexOf(CurrentLanguage);
					if (index >= 0) return source.codes[index];
				}
				return "";
			}
			set
			{
				if (string.IsNullOrEmpty(value)) return;
				foreach (LanguageSourceData source in Sources)
				{
					int index = source.codes.IndexOf(value);
					if (index < 0) index = source.codes.FindIndex(c => c.Length > 0 && (value.StartsWith(c + "-") || c.StartsWith(value + "-")));
					if (index >= 0) { CurrentLanguage = source.languages[index]; return; }
				}
			}
		}

		// the languages of all sources, each once
		public static List<string> GetAllLanguages(bool SkipDisabled = true)
		{
			List<string> languages = new List<string>();
			foreach (LanguageSourceData source in Sources)
				foreach (string language in source.languages)
					if (!languages.Contains(language)) languages.Add(language);
			return languages;
		}

		public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true,
			bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null, bool allowLocalizedParameters = true)
		{
			string translation;
			return TryGetTranslation(Term, out translation, FixForRTL, maxLineLengthForRTL, ignoreRTLnumbers, applyParameters,
				localParametersRoot, overrideLanguage, allowLocalizedParameters) ? translation : null;
		}

		/// <summary>
		/// The right-to-left and parameter arguments are ignored here; I2 fixes the translation for
		/// a right-to-left language when FixForRTL is set, and fills in parameters when
		/// applyParameters is.
		/// </summary>
		public static bool TryGetTranslation(string Term, out string Translation, bool FixForRTL = true, int maxLineLengthForRTL = 0,
			bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null,
			string overrideLanguage = null, bool allowLocalizedParameters = true)
		{
			string language = overrideLanguage ?? CurrentLanguage;
			foreach (LanguageSourceData source in Sources)
			{
				if (source.TryGetTranslation(Term, out Translation, language)) return true;
			}
			Translation = null;
			return false;
		}
	}

	public class LanguageSourceData
	{
		public enum MissingTranslationAction { Empty, Fallback }

		public MissingTranslationAction OnMissingTranslation = MissingTranslationAction.Fallback;

		public List<string> languages = new List<string>();
		public List<string> codes = new List<string>();
		public Dictionary<string, string[]> terms = new Dictionary<string, string[]>();

		public bool TryGetTranslation(string term, out string translation, string language)
		{
			translation = null;
			string[] row;
			if (string.IsNullOrEmpty(term) || !terms.TryGetValue(term, out row)) return false;
			int index = languages.IndexOf(language);
			if (index >= 0) translation = row[index];
			if (string.IsNullOrEmpty(translation))
			{
				if (OnMissingTranslation == MissingTranslationAction.Empty)
				{
					translation = "";
					return true;
				}
				foreach (string other in row)
				{
					if (!string.IsNullOrEmpty(other))
					{
						translation = other;
						break;
					}
				}
			}
			return translation != null;
		}

		public static LanguageSourceData FromCSV(string csv)
		{
			LanguageSourceData data = new LanguageSourceData();
			string[] lines = csv.Replace("\r", "").Split('\n');
			string[] header = SplitCSVLine(lines[0]);
			for (int i = 1; i < header.Length; i++)
			{
				string name = header[i], code = null;
				int open = name.LastIndexOf(" ["), close = name.LastIndexOf(']');
				if (open > 0 && close > open) { code = name.Substring(open + 2, close - open - 2); name = name.Substring(0, open); }
				data.languages.Add(name);
				data.codes.Add(code ?? "");
			}
			for (int l = 1; l < lines.Length; l++)
			{
				if (lines[l].Length == 0) continue;
				string[] cells = SplitCSVLine(lines[l]);
				string[] row = new string[data.languages.Count];
				for (int i = 0; i < row.Length && i + 1 < cells.Length; i++) row[i] = cells[i + 1];
				data.terms[cells[0]] = row;
			}
			return data;
		}

		// cells split by commas; a cell in double quotes may hold commas, and "" stands for a quote
		private static string[] SplitCSVLine(string line)
		{
			List<string> cells = new List<string>();
			System.Text.StringBuilder cell = new System.Text.StringBuilder();
			bool quoted = false;
			for (int i = 0; i < line.Length; i++)
			{
				char c = line[i];
				if (quoted)
				{
					if (c == '"' && i + 1 < line.Length && line[i + 1] == '"') { cell.Append('"'); i++; }
					else if (c == '"') quoted = false;
					else cell.Append(c);
				}
				else if (c == '"') quoted = true;
				else if (c == ',') { cells.Add(cell.ToString()); cell.Clear(); }
				else cell.Append(c);
			}
			cells.Add(cell.ToString());
			return cells.ToArray();
		}
	}
}
