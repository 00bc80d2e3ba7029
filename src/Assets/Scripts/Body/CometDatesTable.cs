/*
 * Stores a serialized list of comet date records and looks them up by comet ID through a
 * dictionary that is built the first time it is read. The constructor makes the first instance the
 * static A, and GetCometDates reads through A, so an instance must exist before that call. Each
 * date keeps its value as a Julian date. It converts to and from DateTime through DrariFen.Date,
 * and its type maps to a localization key path.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DrariFen
{
public class CometDatesTable : MonoBehaviour
{

    public static CometDatesTable A;

    [SerializeField]
    List<CometDates> cometDates = new List<CometDates>();


    /// <summary>
    /// Filled from cometDates on the first read of cometIDDict and not rebuilt afterwards, so later
    /// edits to the list are not seen.
    /// </summary>
    Dictionary<string, CometDates> _cometIDDict;
    public Dictionary<string, CometDates> cometIDDict {
        get {
            Init();
            return _cometIDDict;
        }
    }

    bool initDone = false;
    void Init()
    {
        if (initDone)
            return;
        // The flag is set before filling, so if Add throws on a duplicate cometID the dictionary
        // stays partly filled and is never built again.
        initDone = true;

        _cometIDDict = new Dictionary<string, CometDates>();
        foreach (var it in cometDates) {
            _cometIDDict.Add(it.cometID, it);
        }
    }

    public CometDatesTable()
    {
        // Only the first instance becomes A; later instances leave it unchanged.
        if (A == null) {
            A = this;
        }
    }


    /// <summary>
    /// Returns null for an unknown ID. Otherwise it returns the record's own list, so changes to
    /// that list change the table.
    /// </summary>
    public static List<CometDatesTable.Date> GetCometDates(string cometID)
    {
        if (A.cometIDDict.ContainsKey(cometID)) {
            return A.cometIDDict[cometID].dates;
        }
        return null;
    }



    [Serializable]
    public class CometDates
    {
        public string cometID;
        public List<CometDatesTable.Date> dates;
        public CometDates(string _cometID, List<Date> _dates)
        {
            cometID = _cometID;
            dates = _dates;
        }
    }


    [Serializable]
    public class Date
    {
        // type of the date
        public enum Type
        {
            None,
            Discovery,
            Perihelion,
            PerihelionLast,     // perihelion_last
            PerihelionNext,     // perihelion_next
            ClosestToEarth,     // closest_to_earth = 5
            EncounterWithMars,  // encounter_with_mars = 6
            MeteorShower,       // meteor_shower = 7
        }

        public Type type;
        public double jd;
        public DateTime GetDate()
        {
            return DrariFen.Date.CalcDateFromJDDate(jd);
        }


        public Date(Type _type, DateTime _utc)
        {
            type = _type;
            jd = DrariFen.Date.CalcJDDateFromDate(_utc);
        }

        public Date(Type _type, double _jd)
        {
            type = _type;
            jd = _jd;
        }

        /// <summary>
        /// None, or any value not listed, gives null.
        /// </summary>
        public string GetLocalizedTypePath()
        {
            switch (type) {
                case Type.Discovery: return "ui/bodyMenu/discoveryDate";
                case Type.Perihelion: return "ui/bodyMenu/perihelion";
                case Type.PerihelionLast: return "ui/bodyMenu/perihelion_last";
                case Type.PerihelionNext: return "ui/bodyMenu/perihelion_next";
                case Type.ClosestToEarth: return "ui/bodyMenu/closestToEarth";
                case Type.EncounterWithMars: return "ui/bodyMenu/marsEncounter";
                case Type.MeteorShower: return "ui/bodyMenu/meteorShower";
                default: return null;
            }
        }

    }



}
}
