// Stand-in for Unity's UnityEngine.ColorUtility: HTML colour strings.
using System.Globalization;

namespace UnityEngine
{
    public static class ColorUtility
    {
        // #RGB, #RGBA, #RRGGBB, #RRGGBBAA, or a colour name that Color holds (red, white, ...)
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = Color.black;
            if (string.IsNullOrEmpty(htmlString)) return false;
            if (htmlString[0] != '#')
            {
                // Names resolve only through Color's static properties. Unity uses its own fixed
                // list, which also takes names such as orange or darkblue.
                var p = typeof(Color).GetProperty(htmlString.ToLowerInvariant());
                if (p == null || p.PropertyType != typeof(Color)) return false;
                color = (Color)p.GetValue(null);
                return true;
            }
            string hex = htmlString.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                var expanded = new System.Text.StringBuilder();
                foreach (char c in hex) expanded.Append(c).Append(c);
                hex = expanded.ToString();
            }
            if (hex.Length != 6 && hex.Length != 8) return false;
            if (!uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint v)) return false;
            if (hex.Length == 6) v = (v << 8) | 0xFF;
            color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            return true;
        }
    }
}
