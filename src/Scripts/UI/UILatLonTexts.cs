/*
 * Renders the latitude and longitude held by a Geo component into lists of TextMeshPro fields, as
 * direction words, decimal degrees, or separate degree, minute and second parts. Each LateUpdate
 * first refreshes the shared translated direction names, then compares the cached language, lat
 * and lon with the current ones and rewrites text only when one of them changed. Both coordinates
 * are split by ConvertFromDecimal, and when a finer part has no field its value is rounded into
 * the next coarser part. ApplyText writes one string to every field in a list.
 */
using System.Collections.Generic;
using DrariFen.Helpers;
using UnityEngine;
using com.kleberswf.lib.core;
using I2.Loc;
using TMPro;
using UnityEngine.Events;

namespace DrariFen.UI {
    public class UILatLonTexts : MonoBehaviour {
        public Geo geo;
        public List<TextMeshProUGUI> T_LatDir = new List<TextMeshProUGUI>();
        public List<TextMeshProUGUI> T_LatNum = new List<TextMeshProUGUI>();
        public List<TextMeshProUGUI> T_LatDeg = new List<TextMeshProUGUI>();
        public List<TextMeshProUGUI> T_LatMin = new List<TextMeshProUGUI>();
        public List<TextMeshProUGUI> T_LatSec = new List<TextMeshProUGUI>();
        public List<TextMeshProUGUI> T_LonDir = new List<TextMeshProUGUI>();
        public List<TextMeshProUGUI> T_LonNum = new List<TextMeshProUGUI>();
        public List<TextMeshProUGUI> T_LonDeg = new List<TextMeshProUGUI>();
        public List<TextMeshProUGUI> T_LonMin = new List<TextMeshProUGUI>();
        public List<TextMeshProUGUI> T_LonSec = new List<TextMeshProUGUI>();
        /// <summary>
        /// Keeps only the first character of the translated direction name, e.g. "north" becomes
        /// "n".
        /// </summary>
        public bool dirSingleLetter;
        /// <summary>
        /// Pads degrees, minutes and seconds to two digits with "D2", and pads decimal degrees to
        /// at least two integer digits.
        /// </summary>
        public bool lz = true;
        /// <summary>
        /// Decimal places kept in the decimal-degree fields; 0 leaves the value unrounded.
        /// </summary>
        public int numRoundSpaces;
        public const string localizedPathNorth = "basics/dirs/north";
        public const string localizedPathSouth = "basics/dirs/south";
        public const string localizedPathWest = "basics/dirs/west";
        public const string localizedPathEast = "basics/dirs/east";
        public const string DegSign = "<sup>o</sup>";
        const string MinSign = "'";
        const string SecSign = "''";
        /// <summary>
        /// Static, so every instance shares one set of names, replaced by UpdateLanguage whenever
        /// the localization language changes.
        /// </summary>
        static public string localizedNameNorth = "north";//English by default
        static public string localizedNameSouth = "south";//English by default
        static public string localizedNameWest = "west";//English by default
        static public string localizedNameEast = "east";//English by default
        /// <summary>
        /// Static language whose names are loaded; each instance compares it with its own
        /// _languageCode, so all instances redraw after a language switch even though only the
        /// first caller reloads the names.
        /// </summary>
        public static string languageCode = "en";

        /// <summary>
        /// NaN never equals any value, so the first LateUpdate always sees a change and draws the
        /// texts.
        /// </summary>
        float lat = float.NaN;
        float lon = float.NaN;

        string _languageCode = "en";

        void LateUpdate() {
            UpdateLanguage();
            var change = false;
            if (_languageCode != languageCode) {
                change = true;
                _languageCode = languageCode;
            }
            if (lat != geo.lat) {
                lat = geo.lat;
                change = true;
            }
            if (lon != geo.lon) {
                lon = geo.lon;
                change = true;
            }
            if (!change) {
                return;
            }
            lat = geo.lat;
            lon = geo.lon;

            //Lat
            int l_latDir;
            int l_latDeg;
            int l_latMin;
            int l_latSec;
            UILatLonTexts.ConvertFromDecimal(lat, out l_latDir, out l_latDeg, out l_latMin, out l_latSec);
            int l_lonDir;
            int l_lonDeg;
            int l_lonMin;
            int l_lonSec;
            UILatLonTexts.ConvertFromDecimal(lon, out l_lonDir, out l_lonDeg, out l_lonMin, out l_lonSec);

            // Parts are folded finest first, so seconds can carry into minutes and then into
            // degrees: with no second or minute fields, 12° 59' 40'' gives minutes round(59.67) =
            // 60, then degrees round(12 + 1) = 13.
            if (T_LatSec.Count == 0) {
                l_latMin = Mathf.RoundToInt(l_latMin + l_latSec / 60f);
            }
            if (T_LonSec.Count == 0) {
                l_lonMin = Mathf.RoundToInt(l_lonMin + l_lonSec / 60f);
            }
            if (T_LatMin.Count == 0) {
                l_latDeg = Mathf.RoundToInt(l_latDeg + l_latMin / 60f);
            }
            if (T_LonMin.Count == 0) {
                l_lonDeg = Mathf.RoundToInt(l_lonDeg + l_lonMin / 60f);
            }

            // A positive sign means north; Mathf.Sign returns 1 for zero, so the equator shows
            // north and the prime meridian shows east.
            if (T_LatDir.Count > 0) {
                var value = l_latDir > 0 ? UILatLonTexts.localizedNameNorth : UILatLonTexts.localizedNameSouth;
                if (dirSingleLetter) {
                    value = value[0].ToString();
                }
                ApplyText(value, T_LatDir);
            }
            if (T_LonDir.Count > 0) {
                var value = l_lonDir > 0 ? UILatLonTexts.localizedNameEast : UILatLonTexts.localizedNameWest;
                if (dirSingleLetter) {
                    value = value[0].ToString();
                }
                ApplyText(value, T_LonDir);
            }

            if (T_LatDeg.Count > 0) {
                ApplyText((lz ? l_latDeg.ToString("D2") : l_latDeg.ToString()) + UILatLonTexts.DegSign, T_LatDeg);
            }
            if (T_LonDeg.Count > 0) {
                ApplyText((lz ? l_lonDeg.ToString("D2") : l_lonDeg.ToString()) + UILatLonTexts.DegSign, T_LonDeg);
            }

            if (T_LatMin.Count > 0) {
                ApplyText((lz ? l_latMin.ToString("D2") : l_latMin.ToString()) + UILatLonTexts.MinSign, T_LatMin);
            }
            if (T_LonMin.Count > 0) {
                ApplyText((lz ? l_lonMin.ToString("D2") : l_lonMin.ToString()) + UILatLonTexts.MinSign, T_LonMin);
            }

            if (T_LatSec.Count > 0) {
                ApplyText((lz ? l_latSec.ToString("D2") : l_latSec.ToString()) + UILatLonTexts.SecSign, T_LatSec);
            }
            if (T_LonSec.Count > 0) {
                ApplyText((lz ? l_lonSec.ToString("D2") : l_lonSec.ToString()) + UILatLonTexts.SecSign, T_LonSec);
            }

            // Uses the absolute value, so the hemisphere appears only through the direction
            // fields; with lz, 5.25 is shown as "05.25".
            if (T_LatNum.Count > 0) {
                var val = NumRoundSpaces(Mathf.Abs(lat), numRoundSpaces);
                ApplyText((lz ? val.ToString("00.########") : val.ToString()) + UILatLonTexts.DegSign, T_LatNum);
            }
            if (T_LonNum.Count > 0) {
                var val = NumRoundSpaces(Mathf.Abs(lon), numRoundSpaces);
                ApplyText((lz ? val.ToString("00.########") : val.ToString()) + UILatLonTexts.DegSign, T_LonNum);
            }
        }

        /// <summary>
        /// Reloads the four direction names only when the localization manager's language differs
        /// from the cached static code, so this costs one comparison per frame otherwise.
        /// </summary>
        static void UpdateLanguage() {
            if (languageCode == LocalizationManager.CurrentLanguageCode) {
                return;
            }

            languageCode = LocalizationManager.CurrentLanguageCode;
            localizedNameNorth = LocalizationManager.GetTranslation(UILatLonTexts.localizedPathNorth);
            localizedNameSouth = LocalizationManager.GetTranslation(UILatLonTexts.localizedPathSouth);
            localizedNameWest = LocalizationManager.GetTranslation(UILatLonTexts.localizedPathWest);
            localizedNameEast = LocalizationManager.GetTranslation(UILatLonTexts.localizedPathEast);
        }

        /// <summary>
        /// Splits a signed decimal angle: -33.8675 gives dir -1 and deg 33, then 0.8675 × 60 =
        /// 52.05 gives min 52, and 0.05 × 60 gives sec 3. Seconds are rounded rather than
        /// truncated, so a remainder just under a minute yields 60.
        /// </summary>
        static void ConvertFromDecimal(float dec, out int dir, out int deg, out int min, out int sec) {
            dir = (int)Mathf.Sign(dec);
            var abs = Mathf.Abs(dec);
            deg = (int)abs;
            abs -= deg;
            abs *= 60;
            min = (int)abs;
            abs -= min;
            abs *= 60;
            sec = Mathf.RoundToInt(abs);
        }

        /// <summary>
        /// Writes the same string to every field, so several widgets can mirror one value.
        /// </summary>
        static void ApplyText(string text, List<TextMeshProUGUI> fields) {
            foreach (var field in fields) {
                field.text = text;
            }
        }

        /// <summary>
        /// Rounds to a number of decimal places: 12.3456 with 2 becomes round(1234.56) / 100 =
        /// 12.35.
        /// </summary>
        static float NumRoundSpaces(float num, int spaces) {
            if (spaces == 0) {
                return num;
            }
            var mul = Mathf.Pow(10, spaces);
            return Mathf.Round(num * mul) / mul;
        }
    }
}
