namespace DrariFen.Stars
{
	// The 88 constellations in the order of sss3_constellation_names: abbreviation and Latin genitive.
	public class Constellation
	{
		public static readonly string[] Abrs;
		public static readonly string[] NamesLatinGenitive;

		static Constellation()
		{
			string[] lines = sss3_constellation_names.src.Split('\n');
			Abrs = new string[lines.Length];
			NamesLatinGenitive = new string[lines.Length];
			for (int i = 0; i < lines.Length; i++)
			{
				string[] parts = lines[i].Split('|');
				Abrs[i] = char.ToUpper(parts[0][0]) + parts[0].Substring(1);
				NamesLatinGenitive[i] = parts[2];
			}
		}
	}
}
