/*
 * Holds one comet's list of typed dates and gives each type a localized label. Unity does not
 * serialize DateTime, so Date copies its UTC time into a tick count before serialization and
 * rebuilds it afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CometDatesList : MonoBehaviour {

	public List<Date> dates = new List<Date>();

	/// <summary>
	/// Scans the list in order and returns the first entry of the type, or null if there is none.
	/// Callers treat null as "not set yet".
	/// </summary>
	public Date GetDateOfType(Date.Type type) {
        foreach (var date in dates) {
            if (date.type == type) {
                return date;
            }
        }

        return null;
	}

    [Serializable]
	public class Date : ISerializationCallbackReceiver {

		public enum Type {
			None,

			Discovery,
            Perihelion,
            PerihelionLast,
            PerihelionNext,
            ClosestToEarth,
            EncounterWithMars,
            MeteorShower
		}

        public Type type;
		public string name;
		public DateTime utc;

        /// <summary>
        /// Serialized but hidden copy of utc. It only holds a valid value between OnBeforeSerialize
        /// and OnAfterDeserialize.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        private long utcTicks;

		/// <summary>
		/// Returns an empty string for types that have no localization key, such as None.
		/// </summary>
		public string GetTypeNameLocalized() {
			var str = GetTypeNameLocalizedPath();
			if (str != null) {
				return I2.Loc.LocalizationManager.GetTranslation(str);
			} else {
				return "";
			}
		}

		private string GetTypeNameLocalizedPath() {
			switch (type) {
				case Type.Discovery:         return "ui/bodyMenu/discoveryDate";
				case Type.Perihelion:        return "ui/bodyMenu/perihelion";
				case Type.PerihelionLast:    return "ui/bodyMenu/perihelion_last";
				case Type.PerihelionNext:    return "ui/bodyMenu/perihelion_next";
				case Type.ClosestToEarth:    return "ui/bodyMenu/closestToEarth";
				case Type.EncounterWithMars: return "ui/bodyMenu/marsEncounter";
				case Type.MeteorShower:      return "ui/bodyMenu/meteorShower";
				default:                     return null;
			}
		}

		public Date(Type _type, DateTime _utc) {
			type = _type;
			// name is the enum member's name, for example "PerihelionLast".
			name = _type.ToString();
			utc = _utc;
		}

        /// <summary>
        /// Copies utc into utcTicks, which is the field Unity actually stores.
        /// </summary>
        public void OnBeforeSerialize() {
            // saving DateTime because unity can't serialize it normally

            utcTicks = utc.Ticks;
        }

        public void OnAfterDeserialize() {
            // Rebuilt with Kind Utc, because the tick count alone carries no kind.
            utc = new DateTime(utcTicks, DateTimeKind.Utc);
        }
    }
}
