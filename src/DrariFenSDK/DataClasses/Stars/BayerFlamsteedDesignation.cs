/*
 * Builds a star's display name from an optional Flamsteed number, an optional Greek-letter Bayer
 * key with superscript, and a required constellation index. The instance overload passes its
 * serialized fields to the static builder. The builder logs an error and returns an empty string
 * when the constellation index is outside 0 to 87, or when both the number and the Greek key are
 * absent.
 */
using System;
using UnityEngine;

namespace DrariFen.Stars {
    [Serializable]
    public class BayerFlamsteedDesignation {
        public static class BayerGreekLetters {
            /// <summary>
            /// Names and Abrs are parallel arrays indexed by bayerGreekKey, where 0 is alpha and 23
            /// is omega.
            /// </summary>
            public static string[] Names = { "alpha", "beta", "gamma", "delta", "epsilon", "zeta", "eta", "theta",
                "iota", "kappa", "lambda", "mu", "nu", "xi", "omicron", "pi", "rho", "sigma", "tau", "upsilon",
                "phi", "chi", "psi", "omega" };
            public static string[] Abrs = { "alp", "bet", "gam", "del", "eps", "zet", "eta", "the", "iot", "kap", "lam", "mu", "nu", "xi", "omi", "pi", "rho", "sig", "tau",
            "ups", "phi", "chi", "psi", "ome" };
        }

        /// <summary>
        /// For every field here, -1 marks that part of the designation as absent.
        /// </summary>
        public int flamsteedNumber = -1;
        public int bayerGreekKey = -1;
        public int bayerSuperscriptNumber = -1;
        public int constellationID = -1;

        public string GetCombinedName(bool abbrBayerGreek = true, bool abbrConstellation = true) {
            return GetCombinedName(flamsteedNumber, bayerGreekKey, bayerSuperscriptNumber, constellationID, abbrBayerGreek, abbrConstellation);
        }

        public static string GetCombinedName(int flamsteedNumber, int bayerGreekKey, int bayerSuperscriptNumber, int constellationID, bool abbrBayerGreek, bool abbrConstellation) {
            if(constellationID < 0 || constellationID > 87) {
                Debug.LogError("error constellation key not valid : constellationKey[" + constellationID + "]");
                return "";
            }
            // A constellation alone is not a name, so at least one of the number or the Greek
            // letter is required.
            if(flamsteedNumber == -1 && bayerGreekKey == -1) {
                Debug.LogError("error not enough variables to construct bayer flamsteed name : flamsteedNumber[" + flamsteedNumber + "] bayerGreekKey[" + bayerGreekKey + "]");
                return "";
            }
            string name = "";
            if(flamsteedNumber != -1) {
                name += flamsteedNumber.ToString();
            }
            if(bayerGreekKey != -1) {
                if(!string.IsNullOrEmpty(name)) {
                    name += " ";
                }
                string greek = abbrBayerGreek ? BayerGreekLetters.Abrs[bayerGreekKey] : BayerGreekLetters.Names[bayerGreekKey];
                // Only the first letter is capitalized, so key 7 abbreviated gives "The".
                name += char.ToUpper(greek[0]) + greek.Substring(1);
                if (bayerSuperscriptNumber != -1) {
                    // The superscript is appended with no space, giving for example "Alp2".
                    name += bayerSuperscriptNumber.ToString();
                }
            }
            // For example, flamsteedNumber 58 with bayerGreekKey 0, no superscript and
            // abbreviations on gives "58 Alp " followed by the constellation abbreviation.
            if (!string.IsNullOrEmpty(name)) {
                name += " ";
            }
            name += abbrConstellation ? Constellation.Abrs[constellationID] : Constellation.NamesLatinGenitive[constellationID];

            return name;
        }
    }

}
