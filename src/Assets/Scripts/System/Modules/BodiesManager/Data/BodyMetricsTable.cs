/*
 * Holds serialized metric sets for each body and looks them up by body ID through a dictionary
 * built on first read. The first constructed instance becomes the static A, which the static
 * lookups read. Each BodyParams keeps a list of Metrics of mixed subclasses. To keep the concrete
 * types through Unity serialization, it writes each entry as JSON plus its runtime type name and
 * rebuilds the list from those pairs. The Params classes give each stored value its meaning, and
 * GetMetricsType finds a value by its class.
 */
using MK.EasyCache;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DrariFen
{
public class BodyMetricsTable : MonoBehaviour
{

    public static BodyMetricsTable A;

    [SerializeField]
    List<BodyParams> bodyParams = new List<BodyParams>();


    /// <summary>
    /// Built once from bodyParams; later edits to the list are not reflected.
    /// </summary>
    Dictionary<string, BodyParams> _bodyIDDict;
    public Dictionary<string, BodyParams> bodyIDDict {
        get {
            Init();
            return _bodyIDDict;
        }
    }

    bool initDone = false;
    void Init()
    {
        if (initDone)
            return;
        // The flag is set before filling, so a duplicate id that makes Add throw leaves the
        // dictionary partly built for good.
        initDone = true;

        _bodyIDDict = new Dictionary<string, BodyParams>();
        foreach (var it in bodyParams) {
            _bodyIDDict.Add(it.id, it);
        }
    }

    public BodyMetricsTable()
    {
        if (A == null) {
            A = this;
        }
    }


    /// <summary>
    /// Returns null for an unknown ID; A must already exist.
    /// </summary>
    public static BodyParams GetBodyParams(string bodyID)
    {
        if (A.bodyIDDict.ContainsKey(bodyID)) {
            return A.bodyIDDict[bodyID];
        }
        return null;
    }


    /// <summary>
    /// Returns null both when the body is unknown and when it has no metric of type T.
    /// </summary>
    public static T GetBodyParam<T>(string bodyID) where T : Metrics
    {
        var bodyParams = GetBodyParams(bodyID);
        if (bodyParams == null)
            return null;

        return bodyParams.GetMetricsType<T>();
    }
    public static T GetBodyParam<T>(Body body) where T : Metrics
    {
        return GetBodyParam<T>(body.id);
    }



    [Serializable]
    public class BodyParams : ISerializationCallbackReceiver
    {
        public BodyParams(string _id, List<Metrics> _data)
        {
            id = _id;
            data = _data;
        }

        public string id;
        public List<Metrics> data;


        [SerializeField]
        [HideInInspector]
        private string[] serializedData, serializedTypes;


        /// <summary>
        /// Returns the first entry in list order that is a T. Because `is` also matches subclasses,
        /// asking for Metrics.Temperature returns whichever temperature subclass comes first.
        /// </summary>
        public T GetMetricsType<T>() where T : Metrics
        {
            foreach (var it in data) {
                if (it is T)
                    return it as T;
            }
            return null;
        }


        public void OnBeforeSerialize()
        {
            // The two arrays are parallel: index i of serializedTypes names the type of the JSON
            // at index i of serializedData.
            var length = data.Count;

            this.serializedData = new string[length];
            this.serializedTypes = new string[length];

            for (int i = 0; i < length; i++)
            {
                this.serializedData[i] = JsonUtility.ToJson(data[i]);
                // The full runtime type name is stored so that Type.GetType can resolve it on
                // load. A name it cannot resolve gives a null type there.
                this.serializedTypes[i] = data[i].GetType().ToString();
            }
        }

        public void OnAfterDeserialize()
        {
            int length = this.serializedData.Length;
            // The list is cleared first so that entries from an earlier state are not kept
            // alongside the rebuilt ones.
            data.Clear();
            for (int i = 0; i < length; i++)
            {
                // The `as` cast gives null for an object that is not a Metrics, and that null is
                // still added to the list.
                data.Add(JsonUtility.FromJson(serializedData[i], System.Type.GetType(serializedTypes[i])) as Metrics);
            }
        }
    }





    /// <summary>
    /// Adapters for BodyParams data
    /// </summary>
    public static class Params
    {
        /// <summary>
        /// Surface gravity
        /// </summary>
        public class SurfaceGravity : Metrics.Acceleration
        {
            public SurfaceGravity(float __ms2) : base(__ms2) { }
        }



        /// <summary>
        /// Average surface temperature
        /// </summary>
        public class SurfaceTemperature : Metrics.Temperature
        {
            public SurfaceTemperature(float __temperature, Temperature.MType __type) : base(__temperature, __type) { }
        }

        /// <summary>
        /// Daily/Summer high temperature
        /// </summary>
        public class SurfaceTemperatureDay : Metrics.Temperature
        {
            public SurfaceTemperatureDay(float __temperature, Temperature.MType __type) : base(__temperature, __type) { }
        }

        /// <summary>
        /// Night/Winder low temperature
        /// </summary>
        public class SurfaceTemperatureNight : Metrics.Temperature
        {
            public SurfaceTemperatureNight(float __temperature, Temperature.MType __type) : base(__temperature, __type) { }
        }

        /// <summary>
        /// Temperature for summer day
        /// </summary>
        public class SurfaceTemperatureSummer : Metrics.Temperature
        {
            public SurfaceTemperatureSummer(float __temperature, Temperature.MType __type) : base(__temperature, __type) { }
        }

        /// <summary>
        /// Temperature for winter night
        /// </summary>
        public class SurfaceTemperatureWinter : Metrics.Temperature
        {
            public SurfaceTemperatureWinter(float __temperature, Temperature.MType __type) : base(__temperature, __type) { }
        }

        /// <summary>
        /// Orbital period
        /// </summary>
        public class OrbitalPeriod : Metrics.Time
        {
            public OrbitalPeriod(float __duration, Time.MType __type, int __space = 0) : base(__duration, __type, __space) { }
        }

        /// <summary>
        /// Body Mass
        /// </summary>
        public class Mass : Metrics.Weight
        {
            public Mass(float __weight, int __space) : base(__weight, __space) { }
        }
    }
}
}
