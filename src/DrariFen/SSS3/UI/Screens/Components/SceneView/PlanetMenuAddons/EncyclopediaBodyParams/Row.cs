/*
 * Shows one labelled physical value of a celestial body as a table row and turns metric objects
 * into localized display strings. The owning table fills target, valueType and value after Clear,
 * then calls UpdateLanguage. LateUpdate calls it again whenever the language, the temperature unit
 * or the distance unit in the MetricSystem singleton differs from what was last shown. The static
 * formatters pick a branch by the runtime type of the value and by its size, and all of them use
 * ConvertNumber to round and group digits.
 */
using com.kleberswf.lib.core;
using DrariFen;
using TMPro;
using UnityEngine;

namespace DrariFen.SSS3.UI.Screens.Components.SceneView.PlanetMenuAddons.EncyclopediaBodyParams
{
    using Temperature = MetricSystem.MetricTemperature.MetricType;
    using Distance = MetricSystem.MetricDistance.MetricType;

    public class Row : MonoBehaviour
    {
        //##### EDITOR

        public GameObject bg;
        /// <summary>
        /// Set to the translation found under the path chosen for valueType.
        /// </summary>
        public TextMeshProUGUI fieldTitle;
        /// <summary>
        /// Set to the string GetLocalizedValueName builds from value and target.
        /// </summary>
        public TextMeshProUGUI fieldValue;

        /// <summary>
        /// The kind of Metrics stored here selects the formatter; the row does not check it against
        /// valueType.
        /// </summary>
        public Metrics value;
        /// <summary>
        /// Selects only the title key; the value's format comes from the runtime type of value.
        /// </summary>
        public ValueType valueType;

        //##### PRIVATE

        Temperature temperatureType;
        Distance distanceType;
        public enum ValueType
        {
            None = 0,

            EquatorialDiameter = 1,
            Mass = 2,

            MeanDistanceFromPlanet = 3,
            MeanDistanceFromSun = 4,
            GalacticCenterDistance = 5,

            RotationPeriod = 6,
            OrbitalPeriod = 7,
            SolarOrbitPeriod = 8,
            GalacticOrbitPeriod = 9,

            SurfaceGravity = 10,
            SurfaceTemperature = 11,

            SurfaceTemperatureSummer = 12,
            SurfaceTemperatureWinter = 13,
            SurfaceTemperatureDay = 14,
            SurfaceTemperatureNight = 15
        }

        /// <summary>
        /// Filled by the table, and read only to learn whether the body is a star, which adds a
        /// Kelvin reading to temperatures.
        /// </summary>
        public Element.Target target = new Element.Target();
        /// <summary>
        /// Filled once by UpdateLanguage and cleared only by Clear. If valueType changes without a
        /// Clear, the old title stays.
        /// </summary>
        string valueTypePath = "";
        string localizedLang = "";

        //##################################

        public void Clear()
        {
            // Resets every field so that a reused row from the pool keeps nothing of its last use.
            target.ClearElement();
            valueTypePath = "";
            localizedLang = "";

            fieldTitle.text = "";
            fieldValue.text = "";

            value = null;
            valueType = ValueType.None;
        }

        //##################################

        void LateUpdate()
        {
            // Polled each frame because these settings can change at any time; a refresh runs only
            // when one of the three differs from the cached value.
            if (localizedLang != I2.Loc.LocalizationManager.CurrentLanguageCode
                || temperatureType != Singleton<MetricSystem>.Instance.temperature.metricType
                || distanceType != Singleton<MetricSystem>.Instance.distance.metricType)
            {
                UpdateLanguage();
            }
        }
        public void UpdateLanguage()
        {
            // Renames the GameObject after its value type, e.g. "Row_Mass".
            name = "Row_" + valueType.ToString();

            localizedLang = I2.Loc.LocalizationManager.CurrentLanguageCode;
            temperatureType = Singleton<MetricSystem>.Instance.temperature.metricType;
            distanceType = Singleton<MetricSystem>.Instance.distance.metricType;

            if (string.IsNullOrEmpty(valueTypePath))
            {
                valueTypePath = GetLocalizedValueTypeTitlePath(valueType);
            }
            if (string.IsNullOrEmpty(valueTypePath))
            {
                Debug.LogError("could not find localized path for value type in EncyclopediaBodyParams");
            }

            // The title key must already be resolved here; for ValueType.None no path exists and
            // only the error above is logged.
            fieldTitle.text = I2.Loc.LocalizationManager.GetTranslation(valueTypePath);
            fieldValue.text = GetLocalizedValueName(value, target);
        }
        /// <summary>
        /// Maps a value type to its key under "enc_planet_params/"; None and any value not listed
        /// give null.
        /// </summary>
        public static string GetLocalizedValueTypeTitlePath(ValueType type)
        {
            switch (type)
            {
                case ValueType.EquatorialDiameter: { return "enc_planet_params/" + "equatorialDiameter"; }
                case ValueType.Mass: { return "enc_planet_params/" + "mass"; }

                case ValueType.MeanDistanceFromPlanet: { return "enc_planet_params/" + "distanceFromPlanet"; }
                case ValueType.MeanDistanceFromSun: { return "enc_planet_params/" + "distanceFromSun"; }
                case ValueType.GalacticCenterDistance: { return "enc_planet_params/" + "distanceFromGalacticCenter"; }

                case ValueType.RotationPeriod: { return "enc_planet_params/" + "rotationPeriod"; }
                case ValueType.OrbitalPeriod: { return "enc_planet_params/" + "orbitalPeriod"; }
                case ValueType.SolarOrbitPeriod: { return "enc_planet_params/" + "solarOrbitPeriod"; }
                case ValueType.GalacticOrbitPeriod: { return "enc_planet_params/" + "galacticOrbitPeriod"; }

                case ValueType.SurfaceGravity: { return "enc_planet_params/" + "surfaceGravity"; }
                case ValueType.SurfaceTemperature: { return "enc_planet_params/" + "surfaceTemperature"; }

                case ValueType.SurfaceTemperatureSummer: { return "enc_planet_params/" + "surfaceTemperatureSummer"; }
                case ValueType.SurfaceTemperatureWinter: { return "enc_planet_params/" + "surfaceTemperatureWinter"; }
                case ValueType.SurfaceTemperatureDay: { return "enc_planet_params/" + "surfaceTemperatureDay"; }
                case ValueType.SurfaceTemperatureNight: { return "enc_planet_params/" + "surfaceTemperatureNight"; }

                default: break;
            }
            return null;
        }

        //##################################

        public static string GetLocalizedValueName(Metrics metrics, Element.Target target)
        {
            // MDist is tested first and gets the shortest unit name, imperial or metric according
            // to the user's distance setting.
            if (metrics is MDist)
            {
                return (metrics as MDist).ToStringLabel(MDist.NameType.Shortest,
                    Singleton<MetricSystem>.Instance.distance.IsImperial());
            }

            //#################################

            if (metrics is Metrics.Acceleration)
            {
                return GetLocalizedValue_Acceleration(metrics as Metrics.Acceleration);
            }
            if (metrics is Metrics.Temperature)
            {
                string sType = GetLocalizedValue_Temperature(metrics as Metrics.Temperature);

                var element = target.GetElementOrCreatedGroupKeyElement();
                var body = element != null ? element.body : null;
                // Only stars get the absolute Kelvin figure in front of the unit reading; e.g.
                // 5778 K gives "5 778K (" plus the Celsius or Fahrenheit string and ")".
                if (body != null && body.type == Body.BodyType.Star)
                {
                    // The false argument keeps the sign; ConvertNumber would otherwise print the
                    // absolute value.
                    sType = ConvertNumber((metrics as Metrics.Temperature).GetSize(Metrics.Temperature.MType.Kelvin), false) + "K (" + sType + ")";
                }

                return sType;
            }
            if (metrics is Metrics.Time)
            {
                return GetLocalizedValue_Time(metrics as Metrics.Time);
            }
            if (metrics is Metrics.Weight)
            {
                return GetLocalizedValue_Weight(metrics as Metrics.Weight);
            }

            // Any other Metrics type, or null, gives null, and the row shows no value.
            return null;
        }

        //##################################

        static string GetLocalizedValue_Acceleration(Metrics.Acceleration ms2)
        {

            // The absolute value is shown; e.g. 9.81 rounds to one decimal in the 2–20 range and
            // gives "9.8 m/s" with a raised 2.
            return ConvertNumber(ms2.GetSize()) + " m/s" + CreateSupTaggedText("2");
        }
        static string GetLocalizedValue_Temperature(Metrics.Temperature temperature) //output degrees free to user selected units
        {
            if (Singleton<MetricSystem>.Instance.temperature.IsImperial())
            {
                // The sign is kept so that temperatures below zero show; e.g. -63.4 °C gives
                // "-63°C".
                return ConvertNumber(temperature.GetSize(Metrics.Temperature.MType.Fahrenheit), false) + "°F";
            }
            return ConvertNumber(temperature.GetSize(Metrics.Temperature.MType.Celsius), false) + "°C";
        }
        static string GetLocalizedValue_Time(Metrics.Time time) //output on day time values
        {
            // Absolute values let negative periods show as plain durations. Years are checked
            // before days, so anything a year or longer is never given in days.
            float days = Mathf.Abs(time.GetSize(Metrics.Time.MType.Days));
            float years = Mathf.Abs(time.GetSize(Metrics.Time.MType.Years));

            // more than 1mln years
            if (years >= 1000000)
            {
                // e.g. 230,000,000 years gives "230", then the million abbreviation, then the
                // plural word for years.
                return ConvertNumber(years / 1000000) + " " + I2.Loc.LocalizationManager.GetTranslation("basics/num/million_abbr") + " " + I2.Loc.LocalizationManager.GetTranslation("basics/time/year_plural");
            }
            // more than 1000 years
            if (years >= 1000)
            {
                return ConvertNumber(years) + " " + I2.Loc.LocalizationManager.GetTranslation("basics/time/year_plural");
            }
            // more than 20 years
            if (years >= 20)
            {
                // Between 20 and 1000 years the value is rounded to a whole year, between 2 and 20
                // to one decimal, and between 1 and 2 to two decimals with the singular word.
                return Mathf.Round(years) + " " + I2.Loc.LocalizationManager.GetTranslation("basics/time/year_plural");
            }
            // more than 2 years
            if (years >= 2)
            {
                return (Mathf.Round(years * 10) / 10.0f) + " " + I2.Loc.LocalizationManager.GetTranslation("basics/time/year_plural");
            }
            // more than 1 years
            if (years >= 1)
            {
                return (Mathf.Round(years * 100) / 100.0f) + " " + I2.Loc.LocalizationManager.GetTranslation("basics/time/year");
            }

            // more than 20 days
            if (days >= 20)
            {
                // Day values follow the same pattern as years: whole days from 20 up, one decimal
                // from 2, and two decimals with the singular word from 1.
                return Mathf.Round(days) + " " + I2.Loc.LocalizationManager.GetTranslation("basics/time/day_plural");
            }
            // more than 2 days
            if (days >= 2)
            {
                return (Mathf.Round(days * 10) / 10.0f) + " " + I2.Loc.LocalizationManager.GetTranslation("basics/time/day_plural");
            }
            // more than 1 days
            if (days >= 1)
            {
                return (Mathf.Round(days * 100) / 100.0f) + " " + I2.Loc.LocalizationManager.GetTranslation("basics/time/day");
            }

            // unter 1 day
            float hours = days * 24.0f;
            int intHours = Mathf.FloorToInt(hours);
            int intMinutes = Mathf.FloorToInt((hours - intHours) * 60);
            int intSeconds = Mathf.FloorToInt((hours - intHours - intMinutes / 60.0f) * 60 * 60);
            string outStr = "";
            // Zero parts are left out and later parts are zero-padded to two digits, e.g. 5
            // minutes gives "05". A duration of zero gives an empty string.
            if (intHours > 0)
            {
                outStr = intHours + I2.Loc.LocalizationManager.GetTranslation("basics/time/hour_abbr2");
            }
            if (intMinutes > 0)
            {
                outStr = outStr + (outStr != "" ? " " : "") + intMinutes.ToString("D2") + I2.Loc.LocalizationManager.GetTranslation("basics/time/minute_abbr2");
            }
            if (intSeconds > 0)
            {
                outStr = outStr + (outStr != "" ? " " : "") + intSeconds.ToString("D2") + I2.Loc.LocalizationManager.GetTranslation("basics/time/second_abbr2");
            }

            return outStr;
        }
        static string GetLocalizedValue_Weight(Metrics.Weight weight)
        {
            weight.NormalizeSpace();
            // Printed as mantissa times ten to the power in superscript, then the kilogram
            // abbreviation, using the size and space the value holds after NormalizeSpace.
            return ConvertNumber(weight.size) + " x 10" + CreateSupTaggedText(weight.space.ToString()) + " " + I2.Loc.LocalizationManager.GetTranslation("basics/weight/kg_abbr");
        }

        //##################################

        static string CreateSupTaggedText(string text)
        {
            // TextMeshPro rich text that shrinks the text to 70% and raises it by 0.6 em, which
            // makes it look like an exponent.
            return "<size=70%><voffset=0.6em><b>" + text + "</b></voffset></size>";
        }

        //##################################

        static string ConvertNumber(float v, bool abs = true, bool forcesig = false)
        {
            float absV = Mathf.Abs(v);
            if (abs)
            {
                v = absV;
            }
            string strSignature = v < 0 ? "-" : (forcesig ? "+" : "");

            if (absV == 0)
            {
                return "0";
            }
            // The bands below 0.1 write zeros by hand, then round the value scaled to one
            // significant digit; e.g. 0.05 goes to the 0.1 band and gives "0.0" + Round(5) =
            // "0.05".
            if (absV < 0.000000000001)
            {
                return strSignature + "0.000000000000" + Mathf.Round(absV * 10000000000000);
            }
            if (absV < 0.00000000001)
            {
                return strSignature + "0.00000000000" + Mathf.Round(absV * 1000000000000);
            }
            if (absV < 0.0000000001)
            {
                return strSignature + "0.0000000000" + Mathf.Round(absV * 100000000000);
            }
            if (absV < 0.000000001)
            {
                return strSignature + "0.000000000" + Mathf.Round(absV * 10000000000);
            }
            if (absV < 0.00000001)
            {
                return strSignature + "0.00000000" + Mathf.Round(absV * 1000000000);
            }
            if (absV < 0.0000001)
            {
                return strSignature + "0.0000000" + Mathf.Round(absV * 100000000);
            }
            if (absV < 0.000001)
            {
                return strSignature + "0.000000" + Mathf.Round(absV * 10000000);
            }
            if (absV < 0.00001)
            {
                return strSignature + "0.00000" + Mathf.Round(absV * 1000000);
            }
            if (absV < 0.0001)
            {
                return strSignature + "0.0000" + Mathf.Round(absV * 100000);
            }
            if (absV < 0.001)
            {
                return strSignature + "0.000" + Mathf.Round(absV * 10000);
            }
            if (absV < 0.01)
            {
                return strSignature + "0.00" + Mathf.Round(absV * 1000);
            }
            if (absV < 0.1)
            {
                return strSignature + "0.0" + Mathf.Round(absV * 100);
            }
            // From 0.1 to 2 the value is rounded to two decimals (1.234 gives 1.23), from 2 to 20
            // to one decimal, and from 20 to 1000 to a whole number.
            if (absV < 2)
            {
                return strSignature + (Mathf.Round(absV * 100) / 100);
            }
            if (absV < 20)
            {
                return strSignature + (Mathf.Round(absV * 10) / 10);
            }
            if (absV < 1000)
            {
                return strSignature + Mathf.Round(absV);
            }

            // Large values lose precision on purpose: from 200,000 they round to thousands and
            // from 200,000,000 to millions; e.g. 1,234,567 gives 1,235,000.
            if (absV >= 200000000)
            {
                absV = Mathf.Round(v / 1000000) * 1000000;
            }
            else if (absV >= 200000)
            {
                absV = Mathf.Round(v / 1000) * 1000;
            }
            else
            {
                absV = Mathf.Round(v);
            }
            // The custom format puts a space between groups of three digits, and Trim removes the
            // spaces left before the first digit; e.g. 5778 gives "5 778".
            return strSignature + absV.ToString("### ### ### ### ### ###").Trim();
        }
    }
}
