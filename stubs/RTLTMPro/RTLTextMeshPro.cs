// Stand-in for RTLTMPro: TextMeshPro texts for right-to-left languages; the text set is kept as the original and shown fixed
// (its characters in reverse order for the right-to-left drawing, numbers kept in their order); letters are not reshaped, tags not fixed.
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
			char[] shown = text.ToCharArray();
			System.Array.Reverse(shown);
			if (preserveNumbers)
				for (int i = 0; i < shown.Length; i++)
				{
					int end = i;
					while (end < shown.Length && char.IsDigit(shown[end])) end++;
					if (end - i > 1) System.Array.Reverse(shown, i, end - i);
					i = end;
				}
			return new string(shown);
		}
	}
}
