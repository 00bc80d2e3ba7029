// Stand-in for I2 Localization: terms are looked up in language sources read from the CSV resource "I2Languages"
// (first column the term, then one column a language, its name in the header).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		private static List<LanguageSourceData> _sources;
		private static string _currentLanguage = "English";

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
			set
			{
				if (_currentLanguage == value) return;
				_currentLanguage = value;
				if (OnLocalizeEvent != null) OnLocalizeEvent();
			}
		}

		// the language's code (ISO 639-1, as I2's language list names them); setting a code sets the language
		public static string CurrentLanguageCode
		{
			get { return GetLanguageCode(CurrentLanguage); }
			set
			{
				string language = GetLanguageFromCode(value);
				if (language != null) CurrentLanguage = language;
			}
		}

		private static readonly string[,] LanguageCodes =
		{
			{ "English", "en" }, { "German", "de" }, { "French", "fr" }, { "Spanish", "es" }, { "Italian", "it" },
			{ "Portuguese", "pt" }, { "Russian", "ru" }, { "Polish", "pl" }, { "Czech", "cs" }, { "Slovak", "sk" },
			{ "Hungarian", "hu" }, { "Dutch", "nl" }, { "Swedish", "sv" }, { "Norwegian", "no" }, { "Danish", "da" },
			{ "Finnish", "fi" }, { "Greek", "el" }, { "Turkish", "tr" }, { "Ukrainian", "uk" }, { "Romanian", "ro" },
			{ "Bulgarian", "bg" }, { "Croatian", "hr" }, { "Serbian", "sr" }, { "Slovenian", "sl" }, { "Lithuanian", "lt" },
			{ "Latvian", "lv" }, { "Estonian", "et" }, { "Arabic", "ar" }, { "Hebrew", "he" }, { "Persian", "fa" },
			{ "Hindi", "hi" }, { "Chinese", "zh" }, { "Chinese (Simplified)", "zh-CN" }, { "Chinese (Traditional)", "zh-TW" },
			{ "Japanese", "ja" }, { "Korean", "ko" }, { "Thai", "th" }, { "Vietnamese", "vi" }, { "Indonesian", "id" },
			{ "Malay", "ms" }, { "Catalan", "ca" }, { "Portuguese (Brazil)", "pt-BR" },
		};

		public static string GetLanguageCode(string language)
		{
			foreach (LanguageSourceData source in Sources)
				foreach (LanguageData data in source.mLanguages)
					if (data.Name == language && !string.IsNullOrEmpty(data.Code)) return data.Code;
			for (int i = 0; i < LanguageCodes.GetLength(0); i++)
				if (LanguageCodes[i, 0] == language) return LanguageCodes[i, 1];
			return "";
		}

		// the language of the sources with that code (a code of a region, such as "pt-BR", falls back to its language)
		public static string GetLanguageFromCode(string code)
		{
			if (string.IsNullOrEmpty(code)) return null;
			List<string> languages = GetAllLanguages();
			foreach (string language in languages)
				if (string.Equals(GetLanguageCode(language), code, StringComparison.OrdinalIgnoreCase)) return language;
			string main = code.Split('-')[0];
			foreach (string language in languages)
				if (string.Equals(GetLanguageCode(language), main, StringComparison.OrdinalIgnoreCase)) return language;
			return null;
		}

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
		public List<LanguageData> mLanguages = new List<LanguageData>();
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
				data.languages.Add(header[i]);
				data.mLanguages.Add(new LanguageData { Name = header[i], Code = "" });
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

	// a language of a source: its name and code (empty: the code of the name from LocalizationManager's list)
	public class LanguageData
	{
		public string Name;
		public string Code;
	}
}
