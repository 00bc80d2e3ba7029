// Stand-in for RTLTMPro: TextMeshPro texts for right-to-left languages; the text set is kept as the original and shown fixed
// (its characters in reverse order for the right-to-left drawing; runs of numbers with their sign, decimal point, unit and %,
// Latin words and the rich-text tags, as they come out of the reversal, kept in their order; a Latin run goes on over tags followed
// by more of it, which stand as they read once reversed); letters are not reshaped, tags not fixed.
using System.Collections.Generic;
using System.Text;
using TMPro;

namespace RTLTMPro
{
	public class RTLTextMeshPro : TextMeshProUGUI
	{
		readonly RTLText rtl = new RTLText();
		public string archivedText;
		public bool PreserveNumbers { get => rtl.preserveNumbers; set => rtl.preserveNumbers = value; }
		public bool FixTags { get; set; } = true;
		public override string text { get => base.text; set { if (rtl.SetOriginal(value)) UpdateText(); } }
		public void SetForceFix(bool forceFix) => rtl.forceFix = forceFix;
		public void UpdateSupport() => rtl.UpdateSupport();
		public void UpdateText() { base.text = rtl.Shown(); isRightToLeftText = rtl.fix; }
	}

	public class RTLTextMeshPro3D : TextMeshPro
	{
		readonly RTLText rtl = new RTLText();
		public string archivedText;
		public bool PreserveNumbers { get => rtl.preserveNumbers; set => rtl.preserveNumbers = value; }
		public bool FixTags { get; set; } = true;
		public override string text { get => base.text; set { if (rtl.SetOriginal(value)) UpdateText(); } }
		public void SetForceFix(bool forceFix) => rtl.forceFix = forceFix;
		public void UpdateSupport() => rtl.UpdateSupport();
		public void UpdateText() { base.text = rtl.Shown(); isRightToLeftText = rtl.fix; }
	}

	// what the two texts share: the original text and how it is shown
	class RTLText
	{
		string original = "";
		public bool preserveNumbers, forceFix, fix;

		// false when the text is the same
		public bool SetOriginal(string value) { if (original == value) return false; original = value; return true; }

		// a text is fixed when forced or when it holds right-to-left letters (Hebrew, Arabic, Persian)
		public void UpdateSupport()
		{
			fix = forceFix;
			foreach (char c in original ?? "") if (c >= '\u0590' && c <= '\u08FF' || c >= '\uFB1D' && c <= '\uFEFC') fix = true;
		}

		public string Shown()
		{
			UpdateSupport();
			string text = original ?? "";
			if (!fix) return text;
			int n = text.Length;
			char[] shown = text.ToCharArray();
			System.Array.Reverse(shown);
			// the tags as they read once reversed ("<size=70%>"), left as they are
			bool[] tag = new bool[n];
			for (int i = 0; i < n; i++)
			{
				if (shown[i] != '<') continue;
				int end = i + 1;
				while (end < n && shown[end] != '>' && shown[end] != '<' && shown[end] != '\n') end++;
				if (end < n && shown[end] == '>') { for (int k = i; k <= end; k++) tag[n - 1 - k] = true; i = end; }
			}
			// the left-to-right runs of the original, put back in their order
			for (int i = 0; i < n; i++)
			{
				int end = LeftToRightRun(text, tag, i);
				if (end <= i) continue;
				// its text in its order, the tags that it goes over as they read once reversed (their order and characters turned)
				List<string> turned = new List<string>();
				for (int k = end - 1; k >= i; k--) if (tag[k]) { if (k == end - 1 || !tag[k + 1]) turned.Add(""); turned[turned.Count - 1] += text[k]; }
				StringBuilder run = new StringBuilder();
				for (int k = i, g = 0; k < end; k++) if (!tag[k]) run.Append(text[k]); else if (!tag[k - 1]) run.Append(turned[g++]);
				run.CopyTo(0, shown, n - end, end - i);
				i = end - 1;
			}
			return new string(shown);
		}

		static bool IsRTL(char c) => c >= '\u0590' && c <= '\u08FF' || c >= '\uFB1D' && c <= '\uFEFC';
		static bool IsLatin(char c) => char.IsLetter(c) && !IsRTL(c);
		static bool IsSign(char c) => c == '-' || c == '+' || c == '\u2212' || c == '\u00B1';

		// the end of the left-to-right run that starts at i (i when none starts there): a number (its sign, digits with their
		// separators, a space between groups of thousands too, then %, ° and a unit's Latin letters), or Latin words with what follows them up to their last letter or digit
		static int LeftToRightRun(string text, bool[] tag, int i)
		{
			int n = text.Length;
			bool At(int k, System.Func<char, bool> test) => k < n && !tag[k] && test(text[k]);
			int end = i;
			bool latin = false;
			if (At(i, char.IsDigit) || At(i, IsSign) && At(i + 1, char.IsDigit) && (i == 0 || !char.IsLetterOrDigit(text[i - 1])))
			{
				end = i + 1;
				while (At(end, char.IsDigit) || At(end, c => c == '.' || c == ',' || c == ':' || c == '/') && At(end + 1, char.IsDigit)
					   || At(end, c => c == ' ') && At(end + 1, char.IsDigit) && At(end + 2, char.IsDigit) && At(end + 3, char.IsDigit) && !At(end + 4, char.IsDigit)) end++;
				while (At(end, c => c == '%' || c == '\u00B0')) end++;
				while (At(end, IsLatin)) { end++; latin = true; }
			}
			else if (At(i, IsLatin)) { end = i + 1; latin = true; }
			if (!latin) return end;
			// Latin: the words and numbers that follow, over spaces and punctuation, up to the last letter, digit, % or °
			for (int k = end; k < n && (tag[k] || !IsRTL(text[k]) && text[k] != '\n'); k++)
				if (!tag[k] && (char.IsLetterOrDigit(text[k]) || text[k] == '%' || text[k] == '\u00B0')) end = k + 1;
			// over a tag followed by more of it, then the tags that close it
			for (int k = i; k < end; k++) if (tag[k]) { while (end < n && tag[end]) end++; break; }
			return end;
		}
	}
}
