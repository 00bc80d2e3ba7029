using System;
using System.Collections.Generic;
using UnityEngine;

namespace DrariFen.Stars {
    // The 88 constellations in the order of sss3_constellation_names: abbreviation and Latin genitive.
    // An instance is one constellation of ConstellationsData: its asterism lines as keys of the stars' positions
    // (-1 breaks a line) and the centre and radius of the line stars, seen from the Sun (on the unit sphere)
    // and in space 16.
    [Serializable]
    public class Constellation {
        public static readonly string[] Abrs;
        public static readonly string[] NamesLatinGenitive;

        public int id = -1;
        public string nameLatin = "";
        public List<int> lineStarPositionKeys = new List<int>();

        public Vector3 lineStarsApparentCenter;
        public float lineStarsApparentRadius;
        public Vector3 lineStarsCenterM16;
        public float lineStarsRadiusM16;

        public ConstellationsData data; // the data that holds it (set with the data), for its name source

        static Constellation() {
            string[] lines = sss3_constellation_names.src.Split('\n');
            Abrs = new string[lines.Length];
            NamesLatinGenitive = new string[lines.Length];
            for (int i = 0; i < lines.Length; i++) {
                string[] parts = lines[i].Split('|');
                Abrs[i] = char.ToUpper(parts[0][0]) + parts[0].Substring(1);
                NamesLatinGenitive[i] = parts[2];
            }
        }

        public string GetCurrentName() {
            if (data != null && data.nameSource == ConstellationsData.ConstellationNameSource.Localized)
                return I2.Loc.LocalizationManager.GetTranslation("objects/list/constellations/array" + id);
            return nameLatin;
        }

        // viewPosition (and rotation) of the stars group -> viewPosition of this constellation's centre:
        // near the stars' centre (under 1 in space 16) the apparent centre at the centre's depth, else the centre.
        public void ConvertViewPositionStarsToConstellationApparentCenter(ref MSpace viewPosition, Quaternion rotation) {
            Vector3 center = viewPosition.GetSize(16) < 1f ? lineStarsApparentCenter * lineStarsCenterM16.magnitude : lineStarsCenterM16;
            viewPosition.SubVectorRotated(center, 16, rotation);
        }
    }
}
