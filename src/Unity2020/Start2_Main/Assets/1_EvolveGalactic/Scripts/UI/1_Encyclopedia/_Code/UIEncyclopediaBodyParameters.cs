/*
 * Builds encyclopedia data for the Sun, the planets, the dwarf planets and the moons, and turns
 * each stored number into localized display text. CreateParamsList pairs each body from
 * Control.A.solarSystem with hand-entered values. The BodyParameters constructor tags every value
 * with its body, fills in diameter, rotation period and orbital period from the body's calculated
 * data when they are absent, and reorders the values by TypeQueue. Each BodyParameter then gives
 * its localization term path, its translated label and its formatted value. The value formatters
 * share GetLocalizedValue_Number for rounding and digit grouping and read the two static unit
 * settings, so changing those settings changes all text formatted afterwards.
 */
using System.Collections.Generic;
using UnityEngine;

using I2.Loc;


/// <summary>
/// Has no instance state: it holds only the static data factory, the mass multipliers and the two
/// nested types that carry and format the data.
/// </summary>
public class UIEncyclopediaBodyParameters {

    //Multipliers converting a mass given in 10^n kg into 10^24 kg
    private static float DEC_23_TO_24 = 0.1f;
    /// <summary>
    /// Each DEC_n_TO_24 equals 10^(n-24), so a mass written as m × 10^n kg is stored as m ×
    /// DEC_n_TO_24. For example, Io's 8.9319 × 10^22 kg becomes 8.9319 × 0.01 = 0.089319 in units
    /// of 10^24 kg. Within this class these fields are only read, by the moon entries below.
    /// </summary>
    private static float DEC_22_TO_24 = 0.01f;
    private static float DEC_21_TO_24 = 0.001f;
    private static float DEC_20_TO_24 = 0.0001f;
    private static float DEC_19_TO_24 = 1e-05f;
    private static float DEC_18_TO_24 = 1e-06f;
    private static float DEC_17_TO_24 = 1e-07f;
    private static float DEC_16_TO_24 = 1e-08f;
    private static float DEC_15_TO_24 = 1e-09f;

    //List of available planets with their data
    public static List<BodyParameters> CreateParamsList() {
         // Each call builds a new list with new objects, in the order of the Add calls below.
         // Every referenced body must be non-null, because the BodyParameters constructor reads
         // body.Calc. An explicitly listed value takes precedence over a computed one: the Sun's
         // OrbitalPeriod_Years of 2.25e8 stops the constructor from adding
         // body.Calc.orbitalPeriod. A type left out, such as Makemake's gravity, is simply not
         // shown.
         List<BodyParameters> list = new List<BodyParameters>();

        //Sun
        list.Add(new BodyParameters(Control.A.solarSystem.Sun, new List<BodyParameter> {
            new BodyParameter(BodyParameter.Type.Mass_10_24_Kg,                         1.9885e+06f),
            new BodyParameter(BodyParameter.Type.SurfaceGravity_MS2,                    274.0f),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Mean_Cel,           5504.85f),
            new BodyParameter(BodyParameter.Type.OrbitalPeriod_Years,                   2.25e8f),   //Star orbits center galaxy
            new BodyParameter(BodyParameter.Type.DistanceFromGalaxyCenter_Mean_Km,      3.09e13f),  //Real 2.5-2.6 * 10^20 km = 8300pc = 2.5 * 10^14 pc
         }));
        //Mercury
        list.Add(new BodyParameters(Control.A.solarSystem.Mercury, new List<BodyParameter> {
            new BodyParameter(BodyParameter.Type.Mass_10_24_Kg,                         0.33022f),
            new BodyParameter(BodyParameter.Type.SurfaceGravity_MS2,                    3.7f),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Mean_Cel,           167),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Day_Cel,            473),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Night_Cel,          -183),
            new BodyParameter(BodyParameter.Type.DistanceFromSun_Mean_Km,               5.79e7f),    //min 5.43 max 6.18
         }));
        //Venus
        list.Add(new BodyParameters(Control.A.solarSystem.Venus, new List<BodyParameter> {
            new BodyParameter(BodyParameter.Type.Mass_10_24_Kg,                         4.8685f),
            new BodyParameter(BodyParameter.Type.SurfaceGravity_MS2,                    8.87f),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Mean_Cel,           462),
            new BodyParameter(BodyParameter.Type.DistanceFromSun_Mean_Km,               1.08e8f),
        }));
        //Earth
        list.Add(new BodyParameters(Control.A.solarSystem.Earth, new List<BodyParameter> {
            new BodyParameter(BodyParameter.Type.Mass_10_24_Kg,                         5.9736f),
            new BodyParameter(BodyParameter.Type.SurfaceGravity_MS2,                    9.80665f),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Mean_Cel,           15),
            new BodyParameter(BodyParameter.Type.DistanceFromSun_Mean_Km,               1.4959787f*1e8f),
        }));
        //Mars
        list.Add(new BodyParameters(Control.A.solarSystem.Mars, new List<BodyParameter> {
            new BodyParameter(BodyParameter.Type.Mass_10_24_Kg,                         0.64185f),
            new BodyParameter(BodyParameter.Type.SurfaceGravity_MS2,                    3.711f),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Mean_Cel,           -63),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Summer_Cel,         17),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Winter_Cel,         -140),
            new BodyParameter(BodyParameter.Type.DistanceFromSun_Mean_Km,               2.279f*1e8f),
        }));
        //Jupiter
        list.Add(new BodyParameters(Control.A.solarSystem.Jupiter, new List<BodyParameter> {
            new BodyParameter(BodyParameter.Type.Mass_10_24_Kg,                         1898.6f),
            new BodyParameter(BodyParameter.Type.SurfaceGravity_MS2,                    24.79f),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Mean_Cel,           -120),
            new BodyParameter(BodyParameter.Type.DistanceFromSun_Mean_Km,               7.78e8f),
        }));
        //Saturn
        list.Add(new BodyParameters(Control.A.solarSystem.Saturn, new List<BodyParameter> {
            new BodyParameter(BodyParameter.Type.Mass_10_24_Kg,                         568.45996f),
            new BodyParameter(BodyParameter.Type.SurfaceGravity_MS2,                    10.44f),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Mean_Cel,           -125),
            new BodyParameter(BodyParameter.Type.DistanceFromSun_Mean_Km,               1.427e9f),  //1352551440
        }));
        //Uranus
        list.Add(new BodyParameters(Control.A.solarSystem.Uranus, new List<BodyParameter> {
            new BodyParameter(BodyParameter.Type.Mass_10_24_Kg,                         86.81f),
            new BodyParameter(BodyParameter.Type.SurfaceGravity_MS2,                    8.69f),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Mean_Cel,           -210),
            new BodyParameter(BodyParameter.Type.DistanceFromSun_Mean_Km,               2.87e9f), //2870990000
        }));
        //Neptune
        list.Add(new BodyParameters(Control.A.solarSystem.Neptune, new List<BodyParameter> {
            new BodyParameter(BodyParameter.Type.Mass_10_24_Kg,                         102.43f),
            new BodyParameter(BodyParameter.Type.SurfaceGravity_MS2,                    11.15f),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Mean_Cel,           -200),
            new BodyParameter(BodyParameter.Type.DistanceFromSun_Mean_Km,               4.5f*1e9f), //4503443661
        }));

        //*** DWARF PLANETS ***

        //Ceres
        list.Add(new BodyParameters(Control.A.solarSystem.Ceres, new List<BodyParameter> {
            new BodyParameter(BodyParameter.Type.Mass_10_24_Kg,                         0.000943f),
            new BodyParameter(BodyParameter.Type.SurfaceGravity_MS2,                    0.27f),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Mean_Cel,           -106),
            new BodyParameter(BodyParameter.Type.DistanceFromSun_Mean_Km,               4.139373f*1e8f), //413937288
        }));
        //Pluto
        list.Add(new BodyParameters(Control.A.solarSystem.Pluto, new List<BodyParameter> {
            new BodyParameter(BodyParameter.Type.Mass_10_24_Kg,                         0.0130900005f),
            new BodyParameter(BodyParameter.Type.SurfaceGravity_MS2,                    0.658f),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Mean_Cel,           -228),
            new BodyParameter(BodyParameter.Type.DistanceFromSun_Mean_Km,               5.906376f*1e9f),
        }));
        //Haumea
        list.Add(new BodyParameters(Control.A.solarSystem.Haumea, new List<BodyParameter> {
            new BodyParameter(BodyParameter.Type.Mass_10_24_Kg,                         0.0034338f),
            new BodyParameter(BodyParameter.Type.SurfaceGravity_MS2,                    0.44f),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Mean_Cel,           -223),
            new BodyParameter(BodyParameter.Type.DistanceFromSun_Mean_Km,               6.4524554f*1e9f),
        }));
        //Makemake
        list.Add(new BodyParameters(Control.A.solarSystem.Makemake, new List<BodyParameter> {
            new BodyParameter(BodyParameter.Type.Mass_10_24_Kg,                         0.003f),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Mean_Cel,           -240),
            new BodyParameter(BodyParameter.Type.DistanceFromSun_Mean_Km,               6.850236f*1e9f),
        }));
        //Eris
        list.Add(new BodyParameters(Control.A.solarSystem.Eris, new List<BodyParameter> {
            new BodyParameter(BodyParameter.Type.Mass_10_24_Kg,                         0.0166f),
            new BodyParameter(BodyParameter.Type.SurfaceGravity_MS2,                    0.827f),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Mean_Cel,           -230),
            new BodyParameter(BodyParameter.Type.DistanceFromSun_Mean_Km,               1.0123288f*1e10f),
        }));

        //*** MOONS ***
        
        //Earth Moon
        list.Add(new BodyParameters(Control.A.solarSystem.Moon, new List<BodyParameter> {
            new BodyParameter(BodyParameter.Type.Mass_10_24_Kg,                         0.07349f),
            new BodyParameter(BodyParameter.Type.SurfaceGravity_MS2,                    1.622f),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Mean_Cel,           -23),
            new BodyParameter(BodyParameter.Type.DistanceFromPlanet_Mean_Km,            384400),
        }));
        //Mars Phobos
        list.Add(new BodyParameters(Control.A.solarSystem.Phobos, new List<BodyParameter> {
            new BodyParameter(BodyParameter.Type.Mass_10_24_Kg,                         1.0659f * DEC_16_TO_24),
            new BodyParameter(BodyParameter.Type.SurfaceGravity_MS2,                    0.0057f),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Mean_Cel,           -40),
            new BodyParameter(BodyParameter.Type.DistanceFromPlanet_Mean_Km,            9380),
        }));
        //Mars Deimos
        list.Add(new BodyParameters(Control.A.solarSystem.Deimos, new List<BodyParameter> {
            new BodyParameter(BodyParameter.Type.Mass_10_24_Kg,                         1.4762f * DEC_15_TO_24),
            new BodyParameter(BodyParameter.Type.SurfaceGravity_MS2,                    0.003f),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Mean_Cel,           -40),
            new BodyParameter(BodyParameter.Type.DistanceFromPlanet_Mean_Km,            23460),
        }));
        //Jupiter Io
        list.Add(new BodyParameters(Control.A.solarSystem.Io, new List<BodyParameter> {
            new BodyParameter(BodyParameter.Type.Mass_10_24_Kg,                         8.9319f * DEC_22_TO_24),
            new BodyParameter(BodyParameter.Type.SurfaceGravity_MS2,                    1.796f),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Mean_Cel,           -152),
            new BodyParameter(BodyParameter.Type.DistanceFromPlanet_Mean_Km,            421800),
        }));
        //Jupiter Europa
        list.Add(new BodyParameters(Control.A.solarSystem.Europa, new List<BodyParameter> {
            new BodyParameter(BodyParameter.Type.Mass_10_24_Kg,                         4.7998f * DEC_22_TO_24),
            new BodyParameter(BodyParameter.Type.SurfaceGravity_MS2,                    1.314f),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Mean_Cel,           -171),
            new BodyParameter(BodyParameter.Type.DistanceFromPlanet_Mean_Km,            671100),
        }));
        //Jupiter Ganymede
        list.Add(new BodyParameters(Control.A.solarSystem.Ganymede, new List<BodyParameter> {
            new BodyParameter(BodyParameter.Type.Mass_10_24_Kg,                         1.4819f * DEC_23_TO_24),
            new BodyParameter(BodyParameter.Type.SurfaceGravity_MS2,                    1.428f),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Mean_Cel,           -163),
            new BodyParameter(BodyParameter.Type.DistanceFromPlanet_Mean_Km,            1070400),
        }));
        //Jupiter Callisto
        list.Add(new BodyParameters(Control.A.solarSystem.Callisto, new List<BodyParameter> {
            new BodyParameter(BodyParameter.Type.Mass_10_24_Kg,                         1.075938f * DEC_23_TO_24),
            new BodyParameter(BodyParameter.Type.SurfaceGravity_MS2,                    1.235f),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Mean_Cel,           -172),
            new BodyParameter(BodyParameter.Type.DistanceFromPlanet_Mean_Km,            1882700),
        }));
        //Saturn Mimas
        list.Add(new BodyParameters(Control.A.solarSystem.Mimas, new List<BodyParameter> {
            new BodyParameter(BodyParameter.Type.Mass_10_24_Kg,                         3.7493f * DEC_19_TO_24),
            new BodyParameter(BodyParameter.Type.SurfaceGravity_MS2,                    0.064f),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Mean_Cel,           -209),
            new BodyParameter(BodyParameter.Type.DistanceFromPlanet_Mean_Km,            185520),
        }));
        //Saturn Enceladus
        list.Add(new BodyParameters(Control.A.solarSystem.Enceladus, new List<BodyParameter> {
            new BodyParameter(BodyParameter.Type.Mass_10_24_Kg,                         1.08022f * DEC_20_TO_24),
            new BodyParameter(BodyParameter.Type.SurfaceGravity_MS2,                    0.114f),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Mean_Cel,           -200),//-20 - -240
            new BodyParameter(BodyParameter.Type.DistanceFromPlanet_Mean_Km,            238020),
        }));
        //Saturn Tethys
        list.Add(new BodyParameters(Control.A.solarSystem.Tethys, new List<BodyParameter> {
            new BodyParameter(BodyParameter.Type.Mass_10_24_Kg,                         6.17449f * DEC_20_TO_24),
            new BodyParameter(BodyParameter.Type.SurfaceGravity_MS2,                    0.147f),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Mean_Cel,           -187),
            new BodyParameter(BodyParameter.Type.DistanceFromPlanet_Mean_Km,            294660),
        }));
        //Saturn Dione
        list.Add(new BodyParameters(Control.A.solarSystem.Dione, new List<BodyParameter> {
            new BodyParameter(BodyParameter.Type.Mass_10_24_Kg,                         1.095452f * DEC_21_TO_24),
            new BodyParameter(BodyParameter.Type.SurfaceGravity_MS2,                    0.233f),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Mean_Cel,           -186),
            new BodyParameter(BodyParameter.Type.DistanceFromPlanet_Mean_Km,            377400),
        }));
        //Saturn Rhea
        list.Add(new BodyParameters(Control.A.solarSystem.Rhea, new List<BodyParameter> {
            new BodyParameter(BodyParameter.Type.Mass_10_24_Kg,                         2.306518f * DEC_21_TO_24),
            new BodyParameter(BodyParameter.Type.SurfaceGravity_MS2,                    0.265f),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Mean_Cel,           -200),
            new BodyParameter(BodyParameter.Type.DistanceFromPlanet_Mean_Km,            527040),
        }));
        //Saturn Titan
        list.Add(new BodyParameters(Control.A.solarSystem.Titan, new List<BodyParameter> {
            new BodyParameter(BodyParameter.Type.Mass_10_24_Kg,                         1.3452f * DEC_23_TO_24),
            new BodyParameter(BodyParameter.Type.SurfaceGravity_MS2,                    1.352f),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Mean_Cel,           -179),
            new BodyParameter(BodyParameter.Type.DistanceFromPlanet_Mean_Km,            1221850),
        }));
        //Saturn Hyperion
        list.Add(new BodyParameters(Control.A.solarSystem.Hyperion, new List<BodyParameter> {
            new BodyParameter(BodyParameter.Type.Mass_10_24_Kg,                         5.6199f * DEC_18_TO_24),
            new BodyParameter(BodyParameter.Type.SurfaceGravity_MS2,                    0.019f),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Mean_Cel,           -180),//temp estimate
            new BodyParameter(BodyParameter.Type.DistanceFromPlanet_Mean_Km,            1481000),
        }));
        //Saturn Iapetus
        list.Add(new BodyParameters(Control.A.solarSystem.Iapetus, new List<BodyParameter> {
            new BodyParameter(BodyParameter.Type.Mass_10_24_Kg,                         1.805635f * DEC_21_TO_24),
            new BodyParameter(BodyParameter.Type.SurfaceGravity_MS2,                    0.224f),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Mean_Cel,           -163),
            new BodyParameter(BodyParameter.Type.DistanceFromPlanet_Mean_Km,            3561300),
        }));
        //Uranus Puck
        list.Add(new BodyParameters(Control.A.solarSystem.Puck, new List<BodyParameter> {
            new BodyParameter(BodyParameter.Type.Mass_10_24_Kg,                         2.9f * DEC_18_TO_24),
            new BodyParameter(BodyParameter.Type.SurfaceGravity_MS2,                    0.028f),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Mean_Cel,           -209),
            new BodyParameter(BodyParameter.Type.DistanceFromPlanet_Mean_Km,            86010),
        }));
        //Uranus Miranda
        list.Add(new BodyParameters(Control.A.solarSystem.Miranda, new List<BodyParameter> {
            new BodyParameter(BodyParameter.Type.Mass_10_24_Kg,                         6.59f * DEC_19_TO_24),
            new BodyParameter(BodyParameter.Type.SurfaceGravity_MS2,                    0.079f),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Mean_Cel,           -187),
            new BodyParameter(BodyParameter.Type.DistanceFromPlanet_Mean_Km,            129780),
        }));
        //Uranus Ariel
        list.Add(new BodyParameters(Control.A.solarSystem.Ariel, new List<BodyParameter> {
            new BodyParameter(BodyParameter.Type.Mass_10_24_Kg,                         1.353f * DEC_21_TO_24),
            new BodyParameter(BodyParameter.Type.SurfaceGravity_MS2,                    0.27f),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Mean_Cel,           -213),
            new BodyParameter(BodyParameter.Type.DistanceFromPlanet_Mean_Km,            191240),
        }));
        //Uranus Umbriel
        list.Add(new BodyParameters(Control.A.solarSystem.Umbriel, new List<BodyParameter> {
            new BodyParameter(BodyParameter.Type.Mass_10_24_Kg,                         1.172f * DEC_21_TO_24),
            new BodyParameter(BodyParameter.Type.SurfaceGravity_MS2,                    0.2f),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Mean_Cel,           -200),
            new BodyParameter(BodyParameter.Type.DistanceFromPlanet_Mean_Km,            265970),
        }));
        //Uranus Titania
        list.Add(new BodyParameters(Control.A.solarSystem.Titania, new List<BodyParameter> {
            new BodyParameter(BodyParameter.Type.Mass_10_24_Kg,                         3.527f * DEC_21_TO_24),
            new BodyParameter(BodyParameter.Type.SurfaceGravity_MS2,                    0.38f),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Mean_Cel,           -200),
            new BodyParameter(BodyParameter.Type.DistanceFromPlanet_Mean_Km,            435840),
        }));
        //Uranus Oberon
        list.Add(new BodyParameters(Control.A.solarSystem.Oberon, new List<BodyParameter> {
            new BodyParameter(BodyParameter.Type.Mass_10_24_Kg,                         3.014f * DEC_21_TO_24),
            new BodyParameter(BodyParameter.Type.SurfaceGravity_MS2,                    0.348f),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Mean_Cel,           -200),
            new BodyParameter(BodyParameter.Type.DistanceFromPlanet_Mean_Km,            582600),
        }));
        //Neptune Proteus
        list.Add(new BodyParameters(Control.A.solarSystem.Proteus, new List<BodyParameter> {
            new BodyParameter(BodyParameter.Type.Mass_10_24_Kg,                         4.4f * DEC_19_TO_24),
            new BodyParameter(BodyParameter.Type.SurfaceGravity_MS2,                    0.07f),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Mean_Cel,           -222),
            new BodyParameter(BodyParameter.Type.DistanceFromPlanet_Mean_Km,            117600),
        }));
        //Neptune Triton
        list.Add(new BodyParameters(Control.A.solarSystem.Triton, new List<BodyParameter> {
            new BodyParameter(BodyParameter.Type.Mass_10_24_Kg,                         2.14f * DEC_22_TO_24),
            new BodyParameter(BodyParameter.Type.SurfaceGravity_MS2,                    0.779f),
            new BodyParameter(BodyParameter.Type.SurfaceTemperature_Mean_Cel,           -235),
            new BodyParameter(BodyParameter.Type.DistanceFromPlanet_Mean_Km,            354800),
        }));

        // The caller receives the bodies in insertion order: the Sun, then planets, dwarf planets
        // and moons.
        return list;
	}

    //Holds complete data about planet and its parameters
    [System.Serializable]
    public class BodyParameters {
        /// <summary>
        /// The same body reference is copied into every entry of parameters, where
        /// GetLocalizedTypePath reads it to choose the orbit label.
        /// </summary>
        public SolarBody body;
        /// <summary>
        /// Entries whose types appear in TypeQueue come first, in queue order; any remaining
        /// entries follow in their original order.
        /// </summary>
        public List<BodyParameter> parameters;

        /// <summary>
        /// Changes the caller's list: computed entries are appended to it, and sorted entries are
        /// removed from it, so afterwards it holds only the entries that the queue did not place.
        /// The diameter is computed as radius × radiusScaleX × 2, scaled by Kepler.AU and narrowed
        /// to float, and is added only when no EquatorialDiameter_Km entry was given.
        /// </summary>
        public BodyParameters(SolarBody _body, List<BodyParameter> _parameters) {
            body = _body;
            // Tags every explicit entry with its body before sorting, so that the orbital-period
            // label can depend on the body type.
            foreach (BodyParameter o in _parameters) { o.body = body; }
            //Add more parameters automatically using values already present in engine
            AddParameterIfNotExisting(_parameters, BodyParameter.Type.EquatorialDiameter_Km, (float)(body.Calc.radius * body.Calc.radiusScaleX*2f*Kepler.AU));
            // The body's calculated rotation period is taken as days and is used only when no
            // RotationPeriod_Days entry was supplied.
            AddParameterIfNotExisting(_parameters, BodyParameter.Type.RotationPeriod_Days,    (float)body.Calc.rotationPeriod);
            // The body's calculated orbital period is taken as years. GetLocalizedValue later
            // multiplies it by 365.25 so that it can be formatted by the day formatter.
            AddParameterIfNotExisting(_parameters, BodyParameter.Type.OrbitalPeriod_Years,    (float)body.Calc.orbitalPeriod);
            //Sort parameters accordingly
            this.parameters = new List<BodyParameter>();
            // For each queued type, only the first matching entry is moved. A second entry of the
            // same type, or an entry whose type is absent from the queue (such as None), stays
            // behind and is appended by the final loop.
            foreach (BodyParameter.Type type in BodyParameter.TypeQueue) {
                foreach (BodyParameter p in _parameters) {
                    if (p.type == type) {
                        this.parameters.Add(p);
                        // Removing an item from the list being enumerated works only because the
                        // break leaves the inner foreach at once. Continuing the enumeration after
                        // the Remove would make it throw InvalidOperationException.
                        _parameters.Remove(p);
                        break;
                    }
                }
            }
            // Appends the leftovers in their original order, so no supplied entry is lost.
            foreach (BodyParameter p in _parameters) {
                this.parameters.Add(p);
            }
        }

        /// <summary>
        /// Does a linear scan and returns at the first entry of the same type, leaving the list
        /// untouched. Otherwise it appends a new entry that carries the body.
        /// </summary>
        void AddParameterIfNotExisting(List<BodyParameter> list, BodyParameter.Type type, float value) {
            BodyParameter tmp;
            foreach (BodyParameter o in list) {
                if (o.type == type) { return; }
            }
            tmp = new BodyParameter(type, value);
            // The body must be set here because this entry is created after the constructor's
            // tagging loop has already run.
            tmp.body = body;
            list.Add(tmp);
        }
    }

    //Holds all data about a single planet parameter/detail
    [System.Serializable]
    public class BodyParameter {
        /// <summary>
        /// Selects both the label and the formatter, and fixes the unit of value as named in the
        /// type: km, m/s², Celsius, days, years or 10^24 kg.
        /// </summary>
        public Type type;
        public float value;
        /// <summary>
        /// Stays null until a BodyParameters constructor assigns it. While it is null, the
        /// orbital-period label path is null.
        /// </summary>
        public SolarBody body;

        /// <summary>
        /// Leaves body null; the owning BodyParameters sets it.
        /// </summary>
        public BodyParameter(Type _type, float _value) {
            type = _type; value = _value;
        }

        /// <summary>
        /// Returns an I2 Localization term path for the parameter's label. OrbitalPeriod_Years is
        /// the only type whose path also depends on the owning body.
        /// </summary>
        public string GetLocalizedTypePath() {
            switch (type) {
                case Type.EquatorialDiameter_Km:                    return "enc_planet_params/equatorialDiameter";
                case Type.SurfaceGravity_MS2:                       return "enc_planet_params/surfaceGravity";
                case Type.SurfaceTemperature_Mean_Cel:              return "enc_planet_params/surfaceTemperature";
                case Type.SurfaceTemperature_Day_Cel:               return "enc_planet_params/surfaceTemperatureDay";
                case Type.SurfaceTemperature_Night_Cel:             return "enc_planet_params/surfaceTemperatureNight";
                case Type.SurfaceTemperature_Summer_Cel:            return "enc_planet_params/surfaceTemperatureSummer";
                case Type.SurfaceTemperature_Winter_Cel:            return "enc_planet_params/surfaceTemperatureWinter";
                case Type.RotationPeriod_Days:                      return "enc_planet_params/rotationPeriod";
                case Type.OrbitalPeriod_Years:
                    // Without a body the orbit kind is unknown, so null is returned and
                    // GetLocalizedType returns null as well.
                    if (body == null) { return null; }
                    // Planets, dwarf planets and comets get the solar-orbit label, moons the plain
                    // orbital label, and stars the galactic label. Any other body type falls back
                    // to the plain orbital label.
                    switch (body.type) {
                        case SolarBody.Type.Planet:
                        case SolarBody.Type.Dwarf:
                        case SolarBody.Type.Comet:                  return "enc_planet_params/solarOrbitPeriod";
                        case SolarBody.Type.Moon:                   return "enc_planet_params/orbitalPeriod";
                        case SolarBody.Type.Star:                   return "enc_planet_params/galacticOrbitPeriod";
                        default:                                    return "enc_planet_params/orbitalPeriod";
                    }
                case Type.DistanceFromGalaxyCenter_Mean_Km:         return "enc_planet_params/distanceFromGalacticCenter";
                case Type.DistanceFromSun_Mean_Km:                  return "enc_planet_params/distanceFromSun";
                case Type.DistanceFromPlanet_Mean_Km:               return "enc_planet_params/distanceFromPlanet";
                case Type.Mass_10_24_Kg:                            return "enc_planet_params/mass";
            }
            // Reached for None or any type not listed above, which gives no label.
            return null;
        }

        /// <summary>
        /// Translates the term and upper-cases only its first character, leaving the rest of the
        /// translation unchanged. A null path returns null before any lookup is made.
        /// </summary>
        public string GetLocalizedType() {
            string path = GetLocalizedTypePath();
            if (path == null) { return null; }
            string text = LocalizationManager.GetTranslation(path);
            text = char.ToUpper(text[0]) + text.Substring(1);
            return text;
        }

        /// <summary>
        /// Chooses a formatter by type. The unit conversions happen inside each formatter and
        /// depend on the static unit settings.
        /// </summary>
        public string GetLocalizedValue() {
            switch (type) {
                case Type.EquatorialDiameter_Km:
                case Type.DistanceFromGalaxyCenter_Mean_Km:
                case Type.DistanceFromSun_Mean_Km:
                // All four distance types are stored in km and share one formatter, so the mile
                // setting affects each of them.
                case Type.DistanceFromPlanet_Mean_Km:       return GetLocalizedValue_Distance(value);

                case Type.SurfaceGravity_MS2:               return GetLocalizedValue_Acceleration(value);

                case Type.SurfaceTemperature_Mean_Cel:
                case Type.SurfaceTemperature_Day_Cel:
                case Type.SurfaceTemperature_Night_Cel:
                case Type.SurfaceTemperature_Summer_Cel:
                case Type.SurfaceTemperature_Winter_Cel:    return GetLocalizedValue_Temperature(value);

                case Type.RotationPeriod_Days:              return GetLocalizedValue_Days(value);
                // The stored years are turned into days, and GetLocalizedValue_Days divides by
                // 365.25 again to choose its band. For the Sun, 2.25e8 years gives 225 million
                // years, shown as "225", the million abbreviation and the plural year word.
                case Type.OrbitalPeriod_Years:              return GetLocalizedValue_Days(value * 365.25f);

                case Type.Mass_10_24_Kg:                    return GetLocalizedValue_Mass(value);
            }
            // None, or any type missing from the cases above, gives null.
            return null;
        }

        //Convert kilometers to miles
        public static float km_to_miles(float v) { return v * 0.6213712f; }
        //Convert kilometers to astronomical units
        public static float km_to_au(float v) { return v / 149597870.7f; }
        //Convert astronomical units to kilometers
        public static float au_to_km(float v) { return v * 149597870.7f; }
        //Convert degrees to Fahrenheits
        public static float degc_to_degf(float v) { return v * 1.8f + 32; }

        /// <summary>
        /// Converts to miles when that unit is selected. Values of at least one million in the
        /// chosen unit are divided by 1,000,000 and given the million abbreviation. For example,
        /// Earth's 1.4959787e8 km becomes 149.6, which rounds to "150", followed by the million
        /// abbreviation and the km abbreviation; in miles the same distance gives "93". The Moon's
        /// 384400 km stays below the threshold and prints "384 000".
        /// </summary>
        private static string GetLocalizedValue_Distance(float km) {
            float metrics = km;
            if (unitTypeDistance == UnitTypeDistance.Mil) { metrics = km_to_miles(km); }
            string str;
            // The threshold is checked after conversion, so the same distance can cross it in km
            // but not in miles.
            if (metrics >= 1000000) { str = GetLocalizedValue_Number(metrics/1000000, true) + " " + LocalizationManager.GetTranslation("basics/num/million_abbr"); }
            else { str = GetLocalizedValue_Number(metrics, true); }
            if (unitTypeDistance == UnitTypeDistance.Mil) { str += " " + LocalizationManager.GetTranslation("basics/dist/mile_abbr"); }
            else { str += " " + LocalizationManager.GetTranslation("basics/dist/km_abbr"); }
            return str;
        }

        /// <summary>
        /// The unit text is fixed and not translated, and no unit switch applies. Earth's 9.80665
        /// rounds to one decimal and prints "9.8 m/s²".
        /// </summary>
        private static string GetLocalizedValue_Acceleration(float ms2) {
            return GetLocalizedValue_Number(ms2, true) + " m/s²";
        }

        /// <summary>
        /// Passes abs as false, so below-zero values keep their minus sign. Mars at -63 gives
        /// "-63°C"; in Fahrenheit, -63 × 1.8 + 32 = -81.4, which rounds to "-81°F".
        /// </summary>
        private static string GetLocalizedValue_Temperature(float C) {
            float metrics = C;
            if (unitTypeTemperature == UnitTypeTemperature.F) { metrics = degc_to_degf(C); }
            string str = GetLocalizedValue_Number(metrics, false);
            if (unitTypeTemperature == UnitTypeTemperature.F) { str += "°F"; }
            else { str += "°C"; }
            return str;
        }

        /// <summary>
        /// Drops any sign and chooses a band. From a million years up, the value is given in
        /// millions of years; from 1000 years, as grouped whole years; from 20 years, whole years;
        /// from 2 years, one decimal; from 1 year, two decimals with the singular word. Below one
        /// year the same bands apply to days: 20 or more, 2 or more, and 1 or more. Below one day
        /// the value is shown as hours, minutes and seconds.
        /// </summary>
        private static string GetLocalizedValue_Days(float days) {
            float d = Mathf.Abs(days);
            float years = d / 365.25f;
            // The million-year band prints the count through the shared number formatter, for
            // example 225 for the Sun's galactic orbit.
            if (years >= 1000000) { return GetLocalizedValue_Number(years / 1000000) + " " + LocalizationManager.GetTranslation("basics/num/million_abbr") + " " + LocalizationManager.GetTranslation("basics/time/year_plural"); }
            else if (years >= 1000) { return GetLocalizedValue_Number(years) + " " + LocalizationManager.GetTranslation("basics/time/year_plural"); }
            else if (years >= 20) { return Mathf.Round(years) + " " + LocalizationManager.GetTranslation("basics/time/year_plural"); }
            else if (years >= 2) { return (Mathf.Round(years * 10) / 10) + " " + LocalizationManager.GetTranslation("basics/time/year_plural"); }
            else if (years >= 1) { return (Mathf.Round(years * 100) / 100) + " " + LocalizationManager.GetTranslation("basics/time/year"); }
            else if (d >= 20) { return Mathf.Round(d) + " " + LocalizationManager.GetTranslation("basics/time/day_plural"); }
            else if (d >= 2) { return (Mathf.Round(d * 10) / 10) + " " + LocalizationManager.GetTranslation("basics/time/day_plural"); }
            else if (d >= 1) { return (Mathf.Round(d * 100) / 100) + " " + LocalizationManager.GetTranslation("basics/time/day"); }
            else {
                // Worked case: d = 0.5625 gives 13.5 hours, so h = 13, m = 30 and s = 0. The
                // result is "13" with the hour abbreviation, then "30" with the minute
                // abbreviation.
                float hours = d * 24;
                int h = Mathf.FloorToInt(hours);
                int m = Mathf.FloorToInt((hours - h) * 60);
                // Seconds come from what remains after the whole hours and whole minutes, so each
                // part is floored and never rounded up into the next unit.
                int s = Mathf.FloorToInt((hours - h - m / 60f) * 60 * 60);
                // Parts equal to zero are skipped, so a value of zero days returns an empty
                // string.
                string str = "";
                if (h > 0) { str = h + LocalizationManager.GetTranslation("basics/time/hour_abbr2"); }
                // Minutes and seconds are zero-padded to two digits, and a space is inserted only
                // when text already precedes them.
                if (m > 0) { str += (str != "" ? " " : "") + m.ToString("D2") + LocalizationManager.GetTranslation("basics/time/minute_abbr2"); }
                if (s > 0) { str += (str != "" ? " " : "") + s.ToString("D2") + LocalizationManager.GetTranslation("basics/time/second_abbr2"); }
                return str;
            }
        }

        /// <summary>
        /// Writes the mass as a mantissa times a power of ten, using rich-text superscript tags and
        /// the translated kg abbreviation.
        /// </summary>
        private static string GetLocalizedValue_Mass(float kg_10_24) {
            // Handles values below 1. The loop looks for the largest i, from 12 down, where the
            // value is below 10^(1-i); since i+1 failed, the value is at least 10^-i, so value ×
            // 10^i lands between 1 and 10. Phobos at 1.0659e-8 first matches at i = 8, giving
            // 1.0659, printed as "1.07", with exponent 16.
            for (int i = 12; i > 0; i--) { if (kg_10_24 * 0.1f < 1f / Mathf.Pow(10, i)) { return GetLocalizedValue_Number(kg_10_24 * Mathf.Pow(10, i)) + " x 10<sup><b>" + (24-i) + "</b></sup> " + LocalizationManager.GetTranslation("basics/weight/kg_abbr"); } }
            // Handles values above 10 in the same way, dividing by the largest power of ten below
            // the value. Jupiter's 1898.6 matches at i = 3, giving 1.8986, printed as "1.9", with
            // exponent 27.
            for (int i = 12; i > 0; i--) { if (kg_10_24 > Mathf.Pow(10, i)) { return GetLocalizedValue_Number(kg_10_24 / Mathf.Pow(10, i)) + " x 10<sup><b>" + (24+i) + "</b></sup> " + LocalizationManager.GetTranslation("basics/weight/kg_abbr"); } }
            // Reached only for values from 1 up to and including 10. Earth's 5.9736 rounds to "6"
            // and keeps exponent 24.
            return GetLocalizedValue_Number(kg_10_24) + " x 10<sup><b>"+24+"</b></sup> " + LocalizationManager.GetTranslation("basics/weight/kg_abbr");
        }

        /// <summary>
        /// Magnitudes below 0.1 are written as a run of leading zeros followed by a one-digit
        /// rounded tail: 0.0057 gives "0.00" and 6, so "0.006". Below 2 the value keeps two
        /// decimals, below 20 one decimal, and below 1000 none. Larger values are rounded to whole
        /// numbers, to thousands from 200000, and to millions from 200000000, and are then grouped.
        /// </summary>
        private static string GetLocalizedValue_Number(float v, bool abs = true, bool forcesig = false) {
            float av = Mathf.Abs(v);
            // abs defaults to true, so every caller except the temperature formatter drops the
            // sign.
            if (abs) { v = av; }
            // forcesig adds "+" only to values that are not negative after the abs step.
            string sig = (v < 0 ? "-" : (forcesig ? "+" : ""));
            // Zero returns "0" directly and so never gets a sign.
            if      (av == 0)       { return "0"; }
            else if (av < 0.000000000001f)      { return (sig + "0.000000000000" + Mathf.Round(av * 10000000000000)); }
            else if (av < 0.00000000001f)       { return (sig + "0.00000000000" + Mathf.Round(av * 1000000000000)); }
            else if (av < 0.0000000001f)        { return (sig + "0.0000000000" + Mathf.Round(av * 100000000000)); }
            else if (av < 0.000000001f)         { return (sig + "0.000000000" + Mathf.Round(av * 10000000000)); }
            else if (av < 0.00000001f)          { return (sig + "0.00000000" + Mathf.Round(av * 1000000000)); }
            else if (av < 0.0000001f)           { return (sig + "0.0000000" + Mathf.Round(av * 100000000)); }
            else if (av < 0.000001f)            { return (sig + "0.000000" + Mathf.Round(av * 10000000)); }
            else if (av < 0.00001f)             { return (sig + "0.00000" + Mathf.Round(av * 1000000)); }
            else if (av < 0.0001f)              { return (sig + "0.0000" + Mathf.Round(av * 100000)); }
            else if (av < 0.001f)               { return (sig + "0.000" + Mathf.Round(av * 10000)); }
            else if (av < 0.01f)                { return (sig + "0.00" + Mathf.Round(av * 1000)); }
            else if (av < 0.1f)                 { return (sig + "0.0" + Mathf.Round(av * 100)); }
            else if (av < 2f)                   { return (sig + (Mathf.Round(av * 100)/100)); }
            else if (av < 20f)                  { return (sig + (Mathf.Round(av * 10)/10)); }
            else if (av < 1000f)                { return (sig + Mathf.Round(av)); }
            else if (av >= 200000000)           { av = Mathf.Round(v / 1000000) * 1000000; }
            else if (av >= 200000)              { av = Mathf.Round(v /    1000) *    1000; }
            else { av = Mathf.Round(v); }
            // The custom format fills digits from the right into space-separated groups of three,
            // and Trim removes the unused leading spaces. For example, 384400 is rounded to 384000
            // and prints "384 000".
            return sig + av.ToString("### ### ### ### ### ###").Trim();
        }

        //Order in which parameters are listed
        public static Type[] TypeQueue = new Type[] {
            Type.EquatorialDiameter_Km,
            Type.Mass_10_24_Kg,
            Type.DistanceFromGalaxyCenter_Mean_Km,
            Type.DistanceFromSun_Mean_Km,
            Type.DistanceFromPlanet_Mean_Km,
            Type.RotationPeriod_Days,
            Type.OrbitalPeriod_Years,
            Type.SurfaceGravity_MS2,
            Type.SurfaceTemperature_Mean_Cel,
            Type.SurfaceTemperature_Day_Cel,
            Type.SurfaceTemperature_Night_Cel,
            Type.SurfaceTemperature_Summer_Cel,
            Type.SurfaceTemperature_Winter_Cel,
        };
        /// <summary>
        /// None is the default value and appears neither in TypeQueue nor in any label or value
        /// case. The display order comes from TypeQueue and not from the order of this enum.
        /// </summary>
        public enum Type {
            None,
            EquatorialDiameter_Km,
            SurfaceGravity_MS2,
            SurfaceTemperature_Mean_Cel,
            SurfaceTemperature_Day_Cel,
            SurfaceTemperature_Night_Cel,
            SurfaceTemperature_Summer_Cel,
            SurfaceTemperature_Winter_Cel,
            RotationPeriod_Days,
            OrbitalPeriod_Years,
            DistanceFromGalaxyCenter_Mean_Km,
            DistanceFromSun_Mean_Km,
            DistanceFromPlanet_Mean_Km,
            Mass_10_24_Kg,
        }

        //GLOBAL PARAMETER OPTIONS
        public static UnitTypeDistance unitTypeDistance = UnitTypeDistance.Km;
        /// <summary>
        /// Both unit settings are static and are read at every formatting call, so a change applies
        /// to all entries from their next formatting onward.
        /// </summary>
        public static UnitTypeTemperature unitTypeTemperature = UnitTypeTemperature.C;

        /// <summary>
        /// Mil makes GetLocalizedValue_Distance convert through km_to_miles and append the mile
        /// abbreviation; Km keeps the stored value.
        /// </summary>
        public enum UnitTypeDistance : int {
            Km = 0,
            Mil = 1,
        }

        /// <summary>
        /// F makes GetLocalizedValue_Temperature convert through degc_to_degf and append "°F"; C
        /// keeps the stored Celsius value.
        /// </summary>
        public enum UnitTypeTemperature : int {
            C = 0,
            F = 1,
        }
    }
}
