/*
 * A generic singleton base that keeps a StatusClass status and loads it from a binary file on
 * Awake. Subclasses supply the file path and version. Loading restricts deserialized types to
 * StatusClass's assembly, then copies the result through JSON into a new StatusClass. A missing
 * file or a rejected type gives a fresh status stamped with GetVersion. Listeners attach through
 * onStatus and the popup delegates, which ClearActions resets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class UnlockMobileGeneric<SelfClass, StatusClass> : com.kleberswf.lib.core.Singleton<SelfClass> where SelfClass : MonoBehaviour where StatusClass : UnlockMobileGeneric<SelfClass, StatusClass>.GenericStatus, new()
{
    /// <summary>
    /// NonSerialized keeps the status out of this component's own serialization; it lives only in
    /// the status file.
    /// </summary>
    [NonSerialized]
    public StatusClass status;

    public Action onStatus;

    public Action<string, bool> popupMessage;
    /// <summary>
    /// Both popup helpers do nothing when no handler is attached.
    /// </summary>
    protected void PopupMessage(string message, bool closeable) { if (popupMessage != null) popupMessage(message, closeable); }

    public Action<string, Action> popupMessageWithActionOnClose;
    protected void PopupMessageWithActionOnClose(string message, Action action) { if (popupMessageWithActionOnClose != null) popupMessageWithActionOnClose(message, action); }

    private bool initDone;

    [Serializable]
    public class GenericStatus
    {
        public int version;
    }

    private sealed class StatusBinder : SerializationBinder
    {
        /// <summary>
        /// Compares the simple assembly name (text before the first comma) with StatusClass's
        /// assembly. It returns the named type from there or throws SerializationException, which
        /// LoadStatusFileAsClass catches.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            Assembly _assembly = typeof(StatusClass).Assembly;
            string _assemblySimpleName = assemblyName == null ? "" : assemblyName.Split(',')[0].Trim();

            if (_assemblySimpleName == _assembly.GetName().Name)
            {
                Type _type = _assembly.GetType(typeName);
                if (_type != null)
                    return _type;
            }

            throw new SerializationException("Type not allowed in status file: " + typeName);
        }
    }

    /// <summary>
    /// Subclasses override this; the base logs an error and returns 0.
    /// </summary>
    public virtual int GetVersion()
    {
        Debug.LogError("GetVersion() needs to be overrided");
        return 0;
    }

    public virtual string GetFilePath()
    {
        Debug.LogError("GetFilePath() needs to be overrided");
        return "";
    }

    public void Init()
    {
        if (initDone)
            return;
        initDone = true;

        LoadStatusFile();

        // InitOnce runs only in play mode, but the status file is loaded in either mode.
        if (Application.isPlaying)
            InitOnce();
    }

    protected virtual void InitOnce()
    {

    }

    private void Awake()
    {
        Init();
    }

    public void SaveStatusFile()
    {
        // With no status held, saving first loads from disk, so the file gets its stored or fresh
        // contents rather than nothing.
        if (status == null)
            status = LoadStatusFileAsClass();

        SaveStatusFile(status);
    }

    public void SaveStatusFile(StatusClass status)
    {
        if (status == null)
            return;

        BinaryFormatter _bf = new BinaryFormatter();
        FileStream _file = File.Open(GetFilePath(), FileMode.OpenOrCreate);

        _bf.Serialize(_file, status);
        _file.Close();
    }

    public void LoadStatusFile()
    {
        status = LoadStatusFileAsClass();
        // Listeners are notified after every load.
        if (onStatus != null) onStatus();
    }

    public void DeleteStatusfile()
    {
        string _filePath = GetFilePath();

        // After deletion the status is null, so the next SaveStatusFile or Unlock rebuilds it from
        // a fresh default.
        status = null;
        if (File.Exists(_filePath))
            File.Delete(_filePath);
    }

    public virtual StatusClass LoadStatusFileAsClass()
    {
        string _filePath = GetFilePath();

        if (File.Exists(_filePath))
        {
            StatusClass _status;
            FileStream _file = File.Open(_filePath, FileMode.Open);
            try
            {
                _status = new StatusClass();

                BinaryFormatter _bf = new BinaryFormatter();
                _bf.Binder = new StatusBinder();
                var loadedStatusClass = _bf.Deserialize(_file);

                _status = new StatusClass();

                // The JSON round trip copies public fields by name from the deserialized object
                // into a new StatusClass, so the returned value is always of that type.
                var _json = JsonUtility.ToJson(loadedStatusClass);
                JsonUtility.FromJsonOverwrite(_json, _status);
            }
            catch (SerializationException)
            {
                // Only SerializationException is caught here; a rejected type yields a default
                // status with the current version.
                _status = new StatusClass();
                _status.version = GetVersion();
            }
            _file.Close();

            return _status;
        }
        else
        {
            StatusClass _status = new StatusClass();
            _status.version = GetVersion();
            return _status;
        }
    }

    /// <summary>
    /// Walks from the type through each base type and collects the properties matching flags at
    /// every level.
    /// </summary>
    static List<PropertyInfo> GetDeepProps(Type type, BindingFlags flags)
    {
        List<PropertyInfo> _list = new List<PropertyInfo>();

        for (Type _currType = type; _currType != null; _currType = _currType.BaseType)
        {
            foreach (PropertyInfo _p in _currType.GetProperties(flags))
            {
                _list.Add(_p);
            }
        }

        return _list;
    }

    static List<FieldInfo> GetDeepFields(Type type, BindingFlags flags)
    {
        List<FieldInfo> _list = new List<FieldInfo>();

        for (Type _currType = type; _currType != null; _currType = _currType.BaseType)
        {
            foreach (FieldInfo _p in _currType.GetFields(flags))
            {
                _list.Add(_p);
            }
        }

        return _list;
    }

    public virtual void ClearActions()
    {
        // Drops all listeners; subclasses extend this to clear their own callbacks.
        onStatus = null;
        popupMessage = null;
        popupMessageWithActionOnClose = null;
    }
}
