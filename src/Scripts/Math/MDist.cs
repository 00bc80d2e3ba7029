/*
 * Represents a distance in metres as a float mantissa (size) and a power-of-ten exponent (space),
 * both held in the Metrics base, so lengths from inches to parsecs fit in a float. Unit setters
 * and Create factories scale a count of a unit into that form with per-unit constants, and the
 * GetSize* getters read the value back at a fixed power and scale it into the unit. Lerp and
 * CalcPercent bring two distances to a common power before doing arithmetic. ToStringLabel picks a
 * display unit and a scale word, then builds text with NumToString and localized unit and scale
 * names from I2 Localization. SerializeString and the two deserializers round-trip the raw size
 * and space as "size|space".
 */
using UnityEngine;
using System;
using I2.Loc;

namespace DrariFen
{
    [System.Serializable]
    public class MDist : Metrics
    {
        public enum MType { m, Km, In, Ft, Mi, AU, PC, LY};
        public static class Key { public const int Rs = 9; } // spaces by name: Rs that of the Sun's radius (7e8 m, about 1e9)
        public enum NameType { Shortest/*5km*/, Longest/*five kilometers*/}

        /// <summary>
        /// Each XToMn constant is the unit's length in metres written as constant × 10^n, and n is
        /// the space the matching setter stores; for example 1 AU = 1.4959787 × 10^11 m and 1 pc =
        /// 3.0856776 × 10^16 m.
        /// </summary>
        public const float PcToM16 = 3.0856776f;
        public const float AuToM11 = 1.4959787f;
        public const float LyToM15 = 9.454255f;
        /// <summary>
        /// Reverse constants give how many units fit in 10^n metres: 10^17 / 3.0856776e16 ≈
        /// 3.2407792 pc, which GetSizePC multiplies by the value read at power 17.
        /// </summary>
        public const float M17ToPc = 3.2407792f;
        public const float M12ToAu = 6.684587f;
        public const float M16ToLy = 1.0577248f;

        /// <summary>
        /// Small units use negative powers: 1 in = 2.54 × 10^-2 m and 1 ft = 3.048 × 10^-1 m, while
        /// 10^-2 m = 0.39370078 in and 10^-1 m = 0.328084 ft.
        /// </summary>
        public const float InToMMinus2 = 2.54f;
        public const float MMinus2ToIn = 0.39370078f;
        public const float FtToMMinus1 = 3.048f;
        public const float MMinus1ToFt = 0.328084f;

        /// <summary>
        /// 1 mi = 1.609344 × 10^3 m, and 10^3 m = 0.6213712 mi.
        /// </summary>
        public const float MiToM3 = 1.609344f;
        public const float M3ToMi = 0.6213712f;

        /// <summary>
        /// Shared one-unit values; OneMi and OneFt serve as thresholds when ToStringLabel picks an
        /// imperial unit. They are public static fields and not read-only, so reassigning or
        /// mutating one shifts those thresholds.
        /// </summary>
        public static MDist OneKm = CreateKm(1f);
        public static MDist OneAU = CreateAU(1f);
        public static MDist OnePC = CreatePC(1f);
        public static MDist OneLY = CreateLY(1f);
        public static MDist OneIn = CreateIn(1f);
        public static MDist OneFt = CreateFt(1f);
        public static MDist OneMi = CreateMi(1f);

        public MDist()
        {
        }
        public MDist(Metrics from) : base(from)
        {
        }
        /// <summary>
        /// Stores the mantissa and power as given, meaning size × 10^space metres.
        /// </summary>
        public MDist(float __size, int __space) : base(__size, __space)
        {
        }

        /// <summary>
        /// Returns the power that the matching setter stores, e.g. Mi gives 3 because miles are
        /// stored as 1.609344 × 10^3 m per mile. An unknown value logs an error and falls back to
        /// 0.
        /// </summary>
        public static int GetDefaultTypeSpace(MType type)
        {
            switch (type)
            {
                case MType.m:
                    return 0;
                case MType.Km:
                    return 3;
                case MType.AU:
                    return 11;
                case MType.PC:
                    return 16;
                case MType.LY:
                    return 15;
                case MType.In:
                    return -2;
                case MType.Ft:
                    return -1;
                case MType.Mi:
                    return 3;
                default:
                    Debug.LogError("error unknown MType");
                    return 0;
            }
        }
        /// <summary>
        /// Every setter overwrites both fields, scaling the count by the unit's constant so that
        /// size × 10^space equals the distance in metres.
        /// </summary>
        public virtual void SetM(float m)
        {
            this.size = m;
            this.space = 0;
        }
        public virtual void SetKm(float km)
        {
            this.size = km;
            this.space = 3;
        }
        public virtual void SetAU(float au)
        {
            // Example: 2 AU stores size 2.9919574 and space 11, about 2.99 × 10^11 m.
            this.size = AuToM11 * au;
            this.space = 11;
        }
        public virtual void SetPC(float pc)
        {
            this.size = PcToM16 * pc;
            this.space = 16;
        }
        public virtual void SetLY(float ly)
        {
            this.size = LyToM15 * ly;
            this.space = 15;
        }

        public virtual void SetIn(float In)
        {
            this.size = InToMMinus2 * In;
            this.space = -2;
        }
        public virtual void SetFt(float ft)
        {
            this.size = FtToMMinus1 * ft;
            this.space = -1;
        }
        public virtual void SetMi(float mi)
        {
            this.size = MiToM3 * mi;
            this.space = +3;
        }
        /// <summary>
        /// Applies the same conversion as the Set* method for the given MType. An MType outside the
        /// listed cases leaves size and space unchanged.
        /// </summary>
        public void SetSizeMetrics(MType _metrics, float _size)
        {
            switch (_metrics)
            {
                case MType.m:
                    this.size = _size;
                    this.space = 0;
                    break;
                case MType.Km:
                    this.size = _size;
                    this.space = 3;
                    break;
                case MType.AU:
                    this.size = _size * AuToM11;
                    this.space = 11;
                    break;
                case MType.PC:
                    this.size = _size * PcToM16;
                    this.space = 16;
                    break;
                case MType.LY:
                    this.size = _size * LyToM15;
                    this.space = 15;
                    break;
                case MType.In:
                    this.size = _size * InToMMinus2;
                    this.space = -2;
                    break;
                case MType.Ft:
                    this.size = _size * FtToMMinus1;
                    this.space = -1;
                    break;
                case MType.Mi:
                    this.size = _size * MiToM3;
                    this.space = 3;
                    break;
            }
        }
        /// <summary>
        /// Each factory builds a fresh MDist through the corresponding virtual setter.
        /// </summary>
        public static MDist CreateKm(float km)
        {
            MDist ret = new MDist();
            ret.SetKm(km);
            return ret;
        }
        public static MDist CreateAU(float au)
        {
            MDist ret = new MDist();
            ret.SetAU(au);
            return ret;
        }
        public static MDist CreatePC(float pc)
        {
            MDist ret = new MDist();
            ret.SetPC(pc);
            return ret;
        }
        public static MDist CreateLY(float ly)
        {
            MDist ret = new MDist();
            ret.SetLY(ly);
            return ret;
        }
        public static MDist CreateIn(float In)
        {
            MDist ret = new MDist();
            ret.SetIn(In);
            return ret;
        }
        public static MDist CreateFt(float ft)
        {
            MDist ret = new MDist();
            ret.SetFt(ft);
            return ret;
        }
        public static MDist CreateMi(float mi)
        {
            MDist ret = new MDist();
            ret.SetMi(mi);
            return ret;
        }

        /// <summary>
        /// Reads the value expressed at power 12 and scales it by AU per 10^12 m. The other
        /// GetSize* getters follow the same pattern with the power that matches their reverse
        /// constant.
        /// </summary>
        public float GetSizeAU()
        {
            return this.GetSize(12) * M12ToAu;
        }
        public float GetSizePC()
        {
            return this.GetSize(17) * M17ToPc;
        }
        public float GetSizeLY()
        {
            return this.GetSize(16) * M16ToLy;
        }

        public float GetSizeIn()
        {
            return this.GetSize(-2) * MMinus2ToIn;
        }
        public float GetSizeFt()
        {
            return this.GetSize(-1) * MMinus1ToFt;
        }
        public float GetSizeMi()
        {
            return this.GetSize(3) * M3ToMi;
        }

        /// <summary>
        /// Exact 0 and 1 copy an end point, so no rounding enters. Otherwise the power is
        /// interpolated and rounded, both ends are re-expressed at that power, and their sizes are
        /// interpolated there. Example: from 1 km (1, 3) to 1 AU (1.4959787, 11) at 0.5 gives power
        /// 7 and sizes 0.0001 and 14959.787, so the result is about 7479.9 × 10^7 m.
        /// </summary>
        public void Lerp(MDist from,  MDist to, float percent)
        {
            if(percent == 1)
            {
                this.CopyFrom(to);
                return;
            }

            if (percent == 0)
            {
                this.CopyFrom(from);
                return;
            }

            int lerpSpace = Mathf.RoundToInt(Mathf.Lerp(from.space, to.space, percent));
            this.size = Mathf.Lerp(from.GetSize(lerpSpace), to.GetSize(lerpSpace), percent);
            this._space = lerpSpace;
        }
        /// <summary>
        /// Turns a count of the given unit into a mantissa at power spaceTo. The count is first
        /// scaled by the unit's constant at that unit's stored power, then passed to the base
        /// ConvertSize. A size approximately zero is returned unchanged, and an unknown MType logs
        /// an error and yields 0.
        /// </summary>
        public static float ConvertSize(float size, MType type, int spaceTo)
        {
            if (Mathf.Approximately(size, 0))
                return size;

            switch (type)
            {
                case MType.m:
                    return Metrics.ConvertSize(size, 0, spaceTo);
                case MType.Km:
                    return Metrics.ConvertSize(size, 3, spaceTo);
                case MType.AU:
                    return Metrics.ConvertSize(size * AuToM11, 11, spaceTo);
                case MType.PC:
                    return Metrics.ConvertSize(size * PcToM16, 16, spaceTo);
                case MType.LY:
                    return Metrics.ConvertSize(size * LyToM15, 15, spaceTo);
                case MType.In:
                    return Metrics.ConvertSize(size * InToMMinus2, -2, spaceTo);
                case MType.Ft:
                    return Metrics.ConvertSize(size * FtToMMinus1, -1, spaceTo);
                case MType.Mi:
                    return Metrics.ConvertSize(size * MiToM3, 3, spaceTo);
                default:
                    Debug.LogError("error unknown MType");
                    return 0;
            }
        }
        //Min-Max (0.0 - 1.0)
        public static float CalcPercent(MDist distAct, MDist distMin, MDist distMax)
        {
            // Bounds must be strictly ordered. Equal or reversed bounds log an error and return
            // NaN, which callers have to handle.
            if (distMin >= distMax)
            {
                Debug.LogError("cannot calc percent between MDistMin >= MDistMax");
                return float.NaN;
            }

            // Values outside the range clamp to 0 or 1 before any arithmetic.
            if(distAct < distMin)
                return 0.0f;

            if (distAct > distMax)
                return 1.0f;

            // All three values are read at distMax's power, so the subtraction works on comparable
            // mantissas. Example: min 1 km, max 10 km (10, 3) and act 2500 m read as 2.5, giving
            // (2.5 − 1) / (10 − 1) ≈ 0.167.
            float distActSize = (float)distAct.GetSize(distMax.space);
            float distMinSize = (float)distMin.GetSize(distMax.space);
            float distMaxSize = (float)distMax.size;
            // A zero minimum gives the same result as the general formula; with min 0 and the same
            // max and act, the result is 2.5 / 10 = 0.25.
            if (distMinSize == 0)
                return distActSize / distMaxSize;
            else
                return (distActSize - distMinSize) / (distMaxSize - distMinSize);
        }

        public override string ToString()
        {
            // Debug text that joins the raw mantissa, the power and the short auto-unit label in
            // metric units with AU allowed.
            return "MDist(" + this._size + "|" + this._space + "|" + this.ToStringLabel(NameType.Shortest, false, true) + ")";
        }

        /// <summary>
        /// Produces "size|space" with default float and int formatting. The deserializers split on
        /// the single '|'. Formatting and parsing both use the current culture's number format.
        /// </summary>
        public virtual string SerializeString()
        {
            return this.size.ToString() + "|" + this.space.ToString();
        }
        public virtual void DeserializeString(string from)
        {
            // Clears first, so every failure below leaves a cleared value rather than the previous
            // one. Each failure path logs an error.
            this.Clear();

            if (string.IsNullOrEmpty(from))
            {
                Debug.LogError("MDist Deserialization Error");
                return;
            }

            string[] parts = from.Split('|');
            if (parts.Length != 2)
            {
                Debug.LogError("MDist Deserialization Error");
                return;
            }

            float parsedSize;
            int parsedSpace;
            if (float.TryParse(parts[0], out parsedSize) && int.TryParse(parts[1], out parsedSpace))
            {
                this.size = parsedSize;
                this.space = parsedSpace;
                return;
            }

            Debug.LogError("MDist DeserializeValue Error");
        }
        public static MDist DeserializeStringMDist(string from)
        {
            // Unlike DeserializeString, null or empty input returns null without logging.
            // Malformed input logs an error and also returns null.
            if (string.IsNullOrEmpty(from))
                return null;

            string[] parts = from.Split('|');
            if (parts.Length != 2)
            {
                Debug.LogError("MDist Deserialization Error");
                return null;
            }

            float parsedSize;
            int parsedSpace;
            if (float.TryParse(parts[0], out parsedSize) && int.TryParse(parts[1], out parsedSpace))
                return new MDist(parsedSize, parsedSpace);

            Debug.LogError("MDist DeserializeValue Error");
            return null;
        }

        /// <summary>
        /// Picks the display unit automatically, with metres as the starting type, then formats the
        /// result.
        /// </summary>
        public static string ToStringLabel(float size, int space, NameType nameType = NameType.Shortest, bool imperial = false, bool enableAU = true)
        {
            float typeSize;
            MType type = MType.m;
            NumScale numScale;
            ToStringLabel(size, space, out typeSize, out numScale, ref type, true, imperial, enableAU);
            return ToStringLabel(typeSize, numScale, type, nameType);
        }
        /// <summary>
        /// Keeps the caller's unit. enableAU has no effect here, because it only matters when the
        /// unit is picked automatically.
        /// </summary>
        public static string ToStringLabel(float size, int space, MType type, NameType nameType = NameType.Shortest, bool imperial = false, bool enableAU = true)
        {
            float typeSize;
            NumScale numScale;
            ToStringLabel(size, space, out typeSize, out numScale, ref type, false, imperial, enableAU);
            return ToStringLabel(typeSize, numScale, type, nameType);
        }
        /// <summary>
        /// Plural forms are used for values above 1 or for any scale with a positive power, so 1 km
        /// is singular and 1 million km is plural. Shortest joins the number, the scale
        /// abbreviation and the unit abbreviation, and Longest uses full names. A scale with no
        /// text is skipped along with its trailing space, so 2.5 with NumScale.None and Km gives
        /// 2.5 followed by the km abbreviation.
        /// </summary>
        public static string ToStringLabel(float sizeType, NumScale numScale, MType type, NameType nameType = NameType.Shortest)
        {
            bool plural = sizeType > 1f || numScale.space > 0;
            switch (nameType)
            {
                case NameType.Shortest:
                    return NumToString(sizeType) + " " + (string.IsNullOrEmpty(numScale.GetLocalizedAbbr()) ? "" : numScale.GetLocalizedAbbr() + " ") + GetTypeName(type, true, plural);
                case NameType.Longest:
                    return NumToString(sizeType) + " " + (string.IsNullOrEmpty(numScale.GetLocalizedName()) ? "" : numScale.GetLocalizedName() + " ") + GetTypeName(type, false, plural);
                default:
                    return "";
            }
        }
        /// <summary>
        /// Looks up the unit name in I2 Localization, using the key chosen by
        /// GetTypeNameLocalizedPath.
        /// </summary>
        public static string GetTypeName(MType type, bool abbr, bool plural)
        {
            return LocalizationManager.GetTranslation(GetTypeNameLocalizedPath(type, abbr, plural));
        }
        /// <summary>
        /// Maps a unit to its localization key. The abbreviation key ignores plural, and an unknown
        /// unit gives an empty key.
        /// </summary>
        public static string GetTypeNameLocalizedPath(MType type, bool abbr, bool plural)
        {
            switch (type)
            {
                case MType.m:
                    if (abbr)
                        return "basics/dist/m_abbr";
                    return plural ? "basics/dist/m_plural" : "basics/dist/m";
                case MType.Km:
                    if (abbr)
                        return "basics/dist/km_abbr";
                    return plural ? "basics/dist/km_plural" : "basics/dist/km";
                case MType.AU:
                    if (abbr)
                        return "basics/dist/au_abbr";
                    return plural ? "basics/dist/au_plural" : "basics/dist/au";
                case MType.LY:
                    if (abbr)
                        return "basics/dist/ly_abbr";
                    return plural ? "basics/dist/ly_plural" : "basics/dist/ly";
                case MType.PC:
                    if (abbr)
                        return "basics/dist/pc_abbr";
                    return plural ? "basics/dist/pc_plural" : "basics/dist/pc";
                case MType.In:
                    if (abbr)
                        return "basics/dist/inch_abbr";
                    return plural ? "basics/dist/inch_plural" : "basics/dist/inch";
                case MType.Ft:
                    if (abbr)
                        return "basics/dist/foot_abbr";
                    return plural ? "basics/dist/foot_plural" : "basics/dist/foot";
                case MType.Mi:
                    if (abbr)
                        return "basics/dist/mile_abbr";
                    return plural ? "basics/dist/mile_plural" : "basics/dist/mile";
                default:
                    return "";
            }
        }
        /// <summary>
        /// Core conversion behind every label: it turns a metre mantissa and power into a count of
        /// the display unit plus a scale word. Infinite, NaN and zero inputs return at once with
        /// the raw size, NumScale.None and type unchanged.
        /// </summary>
        public static void ToStringLabel(float sizeFrom, int space, out float typeSize, out NumScale numScale, ref MType type, bool allowAutoType, bool imperial, bool enableAU)
        {
            typeSize = sizeFrom;
            numScale = NumScale.None;

            if (float.IsInfinity(typeSize) || float.IsNaN(typeSize) || typeSize == 0)
                return;

            // Normalizes before picking a unit, so the comparisons below judge magnitude by power
            // first and look at the mantissa only when the powers are equal.
            Metrics.NormalizeSpace(ref typeSize, ref space);

            if (allowAutoType)
            {
                // Light-years win above 1 ly, then AU above 1 AU when enableAU is set; parsecs are
                // never picked here. Below those, metric mode always gives m, while imperial mode
                // falls through mile, foot and inch by comparing against OneMi and OneFt.
                if (space > 15 || (space == 15 && typeSize > LyToM15))
                    type = MType.LY;
                else if ((space > 11 || (space == 11 && typeSize > AuToM11)) && enableAU)
                    type = MType.AU;
                else if (!imperial)
                    type = MType.m;
                else if (Metrics.IsGreaterThanOrEqual(typeSize, space, OneMi.size, OneMi.space))
                    type = MType.Mi;
                else if (Metrics.IsGreaterThanOrEqual(typeSize, space, OneFt.size, OneFt.space))
                    type = MType.Ft;
                else
                    type = MType.In;
            }

            // Converts metres to the chosen unit with the reverse constants and shifts space by
            // their power. For example, 3 × 10^11 m as AU becomes 3 × 6.684587 ≈ 20.05 at power
            // −1, about 2.005 AU. Metres and kilometres stay in metres at this step.
            switch (type)
            {
                case MType.In:
                    typeSize = typeSize * MMinus2ToIn;
                    space += 2;
                    break;
                case MType.Ft:
                    typeSize = typeSize * MMinus1ToFt;
                    space += 1;
                    break;
                case MType.Mi:
                    typeSize = typeSize * M3ToMi;
                    space -= 3;
                    break;
                case MType.AU:
                    typeSize = typeSize * M12ToAu;
                    space -= 12;
                    break;
                case MType.LY:
                    typeSize = typeSize * M16ToLy;
                    space -= 16;
                    break;
                case MType.PC:
                    typeSize = typeSize * M17ToPc;
                    space -= 17;
                    break;
                case MType.m:
                case MType.Km:
                    break;
            }

            // Normalizes again, because the multiplication and the shift can change the mantissa's
            // magnitude.
            Metrics.NormalizeSpace(ref typeSize, ref space);

            switch (type)
            {
                case MType.In:
                case MType.Ft:
                case MType.Mi:
                case MType.AU:
                case MType.PC:
                case MType.LY:
                    // Non-metric units get a million, billion or trillion scale word according to
                    // the power and are converted to that power. Below 10^6 the count is shown
                    // plainly at power 0.
                    if (space >= 12)
                    {
                        Metrics.ConvertSpace(ref typeSize, ref space, 12);
                        numScale = NumScale.Trillion;
                    }
                    else if (space >= 9)
                    {
                        Metrics.ConvertSpace(ref typeSize, ref space, 9);
                        numScale = NumScale.Billion;
                    }
                    else if (space >= 6)
                    {
                        Metrics.ConvertSpace(ref typeSize, ref space, 6);
                        numScale = NumScale.Million;
                    }
                    else
                    {
                        Metrics.ConvertSpace(ref typeSize, ref space, 0);
                        numScale = NumScale.None;
                    }
                    break;
                case MType.m:
                case MType.Km:
                    // Metric values fold the 10^3 of kilometres into the unit, so each large-scale
                    // threshold is 3 higher than for other units and NumScale.Kilo is never
                    // chosen; 10^15 m reads as 1 trillion km. Values from 10^0 up to below 10^3
                    // stay in metres, and smaller values use milli, micro, nano or pico metres.
                    if (space >= 15)
                    {
                        Metrics.ConvertSpace(ref typeSize, ref space, 15);
                        numScale = NumScale.Trillion;
                        type = MType.Km;
                    }
                    else if (space >= 12)
                    {
                        Metrics.ConvertSpace(ref typeSize, ref space, 12);
                        numScale = NumScale.Billion;
                        type = MType.Km;
                    }
                    else if (space >= 9)
                    {
                        Metrics.ConvertSpace(ref typeSize, ref space, 9);
                        numScale = NumScale.Million;
                        type = MType.Km;
                    }
                    else if (space >= 3)
                    {
                        Metrics.ConvertSpace(ref typeSize, ref space, 3);
                        numScale = NumScale.None;
                        type = MType.Km;
                    }
                    else if (space >= 0)
                    {
                        Metrics.ConvertSpace(ref typeSize, ref space, 0);
                        numScale = NumScale.None;
                        type = MType.m;
                    }
                    else if (space >= -3)
                    {
                        Metrics.ConvertSpace(ref typeSize, ref space, -3);
                        numScale = NumScale.Milli;
                        type = MType.m;
                    }
                    else if (space >= -6)
                    {
                        Metrics.ConvertSpace(ref typeSize, ref space, -6);
                        numScale = NumScale.Micro;
                        type = MType.m;
                    }
                    else if (space >= -9)
                    {
                        Metrics.ConvertSpace(ref typeSize, ref space, -9);
                        numScale = NumScale.Nano;
                        type = MType.m;
                    }
                    else if (space >= -12)
                    {
                        Metrics.ConvertSpace(ref typeSize, ref space, -12);
                        numScale = NumScale.Pico;
                        type = MType.m;
                    }
                    else
                    {
                        // Anything below 10^-12 is still shown at the pico scale, giving a
                        // mantissa below 1.
                        Metrics.ConvertSpace(ref typeSize, ref space, -12);
                        numScale = NumScale.Pico;
                    }
                    break;
                default:
                    // Reached only for an MType value outside the enum's members, which yields NaN
                    // as the count.
                    typeSize = float.NaN;
                    break;
            }
        }
        /// <summary>
        /// Uses fewer decimals as the number grows, from 7 below 0.0001 down to none from 100
        /// upward, so values keep a similar number of significant digits.
        /// </summary>
        public static string NumToString(float num)
        {
            int decimals;
            if (num < 0.0001)
                decimals = 7;
            else if (num < 0.001)
                decimals = 6;
            else if (num < 0.01)
                decimals = 5;
            else if (num < 0.1)
                decimals = 4;
            else if (num < 1f)
                decimals = 3;
            else if (num < 10f)
                decimals = 2;
            else if (num < 100f)
                decimals = 1;
            else
                decimals = 0;

            // Spaces in the custom format are literal group separators, so 1234567 prints as "1
            // 234 567". Optional # places drop trailing zeros, so 0.05 with four decimals prints
            // "0.05". Trim strips blanks the literal spaces leave around short numbers. The
            // decimal point follows the current culture.
            string format = "### ### ### ### ### ### ##0";
            if (decimals > 0)
            {
                format += ".";
                for (int i = 0; i < decimals; i++)
                    format += "#";
            }
            return num.ToString(format).Trim();
        }
        /// <summary>
        /// Instance shortcuts that pass this distance's size and space to the static label
        /// builders.
        /// </summary>
        public string ToStringLabel(NameType nameType = NameType.Shortest, bool imperial = false, bool enableAU = true)
        {
            return ToStringLabel(this.size, this.space, nameType, imperial, enableAU);
        }
        public string ToStringLabel(MType type, NameType nameType = NameType.Shortest, bool imperial = false)
        {
            return ToStringLabel(this.size, this.space, type, nameType, imperial, true);
        }
        /// <summary>
        /// type starts as metres, so with allowAutoType false the result is metric.
        /// </summary>
        public void ToStringLabel(out float typeSize, out NumScale numScale, out MType type, bool allowAutoType = true, bool imperial = false, bool enableAU = true)
        {
            type = MType.m;
            ToStringLabel(this.size, this.space, out typeSize, out numScale, ref type, allowAutoType, imperial, enableAU);
        }

        /// <summary>
        /// A power-of-ten scale word: space is its exponent, name and abbr are fallback text, and
        /// the constructor attaches localization keys for the known exponents.
        /// </summary>
        public struct NumScale
        {
            public string localizedAbbrPath;
            public string localizedNamePath;

            public string name;
            public string abbr;//(terms of units like millimeters, megawatts, etc.)


            public int space;

            public NumScale(string _name, string _abbr, int _space)
            {
                this.name = _name;
                this.abbr = _abbr;
                this.space = _space;

                this.localizedNamePath = "";
                this.localizedAbbrPath = "";

                // Only the eight listed powers get keys. Other powers, including 0 for None, keep
                // empty keys and fall back to name and abbr.
                switch (this.space)
                {
                    case -12:
                        this.localizedNamePath = "basics/num/pico";
                        this.localizedAbbrPath = "basics/num/pico_abbr";
                        break;
                    case -9:
                        this.localizedNamePath = "basics/num/nano";
                        this.localizedAbbrPath = "basics/num/nano_abbr";
                        break;
                    case -6:
                        this.localizedNamePath = "basics/num/micro";
                        this.localizedAbbrPath = "basics/num/micro_abbr";
                        break;
                    case -3:
                        this.localizedNamePath = "basics/num/milli";
                        this.localizedAbbrPath = "basics/num/milli_abbr";
                        break;
                    case 3:
                        this.localizedNamePath = "basics/num/kilo";
                        this.localizedAbbrPath = "basics/num/kilo_abbr";
                        break;
                    case 6:
                        this.localizedNamePath = "basics/num/million";
                        this.localizedAbbrPath = "basics/num/million_abbr";
                        break;
                    case 9:
                        this.localizedNamePath = "basics/num/billion";
                        this.localizedAbbrPath = "basics/num/billion_abbr";
                        break;
                    case 12:
                        this.localizedNamePath = "basics/num/trillion";
                        this.localizedAbbrPath = "basics/num/trillion_abbr";
                        break;
                }
            }
            /// <summary>
            /// Returns the translated name when a key exists, otherwise the fallback name. For None
            /// this is an empty string, which ToStringLabel treats as no scale.
            /// </summary>
            public string GetLocalizedName()
            {
                if(!string.IsNullOrEmpty(this.localizedNamePath))
                    return LocalizationManager.GetTranslation(this.localizedNamePath);
                else
                    return this.name;
            }
            public string GetLocalizedAbbr()
            {
                if (!string.IsNullOrEmpty(this.localizedAbbrPath))
                    return LocalizationManager.GetTranslation(this.localizedAbbrPath);
                else
                    return this.abbr;
            }

            /// <summary>
            /// Shared scale instances; they are public static fields, not read-only.
            /// </summary>
            public static NumScale None = new NumScale("", "", 0);
            public static NumScale Pico = new NumScale("pico", "p", -12);
            public static NumScale Nano = new NumScale("nano", "n", -9);
            public static NumScale Micro = new NumScale("micro", "μm", -6);
            public static NumScale Milli = new NumScale("milli", "m", -3);
            public static NumScale Kilo = new NumScale("kilo", "k", 3);
            public static NumScale Million = new NumScale("million", "M", 6);
            public static NumScale Billion = new NumScale("billion", "B", 9);
            public static NumScale Trillion = new NumScale("trillion", "T", 12);

            /// <summary>
            /// Equality and ordering compare only space, so two scales with the same power but
            /// different text count as equal.
            /// </summary>
            public static bool operator ==(NumScale a, NumScale b)
            {
                if ((object)a == null || (object)b == null)
                    return (object)a == null && (object)b == null;

                return (a.space == b.space);
            }
            public static bool operator !=(NumScale a, NumScale b)
            {
                if ((object)a == null || (object)b == null)
                    return !((object)a == null && (object)b == null);

                return !(a.space == b.space);
            }

            public static bool operator >=(NumScale a, NumScale b)
            {
                if ((object)a == null || (object)b == null)
                {
                    Debug.LogError("Error comparing NumScale >= Null");
                    return false;
                }

                return a.space >= b.space;
            }
            public static bool operator <=(NumScale a, NumScale b)
            {
                if ((object)a == null || (object)b == null)
                {
                    Debug.LogError("Error comparing NumScale <= Null");
                    return false;
                }

                return a.space <= b.space;
            }
            public static bool operator >(NumScale a, NumScale b)
            {
                if ((object)a == null || (object)b == null)
                {
                    Debug.LogError("Error comparing NumScale > Null");
                    return false;
                }

                return a.space > b.space;
            }
            public static bool operator <(NumScale a, NumScale b)
            {
                if ((object)a == null || (object)b == null)
                {
                    Debug.LogError("Error comparing NumScale < Null");
                    return false;
                }

                return a.space < b.space;
            }

            // Override object.GetHashCode
            public override int GetHashCode()
            {
                // Hashes the exponent only, matching the space-based equality.
                return this.space.GetHashCode();
            }
            // Override object.Equals
            public override bool Equals(object obj)
            {
                // Any object that is not a NumScale, including null, is unequal.
                if (obj != null && obj is NumScale)
                    return this == (NumScale)obj;

                return false;
            }
        }
    }
}
