/*
 * Loads Unity asset bundles from local storage through a shared registry of per-path Loader
 * objects, each reference-counted by the callers that asked for it. Callers can request bundles
 * directly, through a LoaderQueue that tracks a group for one caller, or through a BundleSource
 * set up in the inspector. All three end at GetOrCreateLoader, so one path maps to one Loader.
 * Load only marks a Loader as pending; the singleton's Update then promotes pending loaders
 * according to loadQueueManage, advances every Loader one step with OnFrame, and lets at most one
 * released bundle unload per frame. A Loader moves from None through DownloadPending, Downloading
 * and Loading to Loaded or Failed, then back through ClearPending and ClearPendingSafe to None
 * once its last caller unloads it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using System;
using DrariFen;
using com.kleberswf.lib.core;

[Prefab("BundleLoader", true)]
public class BundleLoader : Singleton<BundleLoader>
{
    #region Loader Class
    /// <summary>
    /// Holds the state of one bundle path: the async requests in flight, the loaded bundle and
    /// assets, and the parallel callers and onLoad lists, where the callback at index i belongs to
    /// the caller at index i.
    /// </summary>
    [Serializable]
    public class Loader
    {
        #region  properties 
        public string filePath;
        public int version;
        public uint crc;

        /// <summary>
        /// Caller value that marks a preload reference; the parameterless Unload keeps it while
        /// dropping every other caller.
        /// </summary>
        public const string PreloadID = "preload";

        public string url;
        /// <summary>
        /// Invoked once the bundle's assets are loaded, before the onLoad callbacks run;
        /// BundleSource.CreateLoader sets it.
        /// </summary>
        public Action<Loader> processAssets;
        /// <summary>
        /// Invoked at the end of Clear, after the bundle has been unloaded.
        /// </summary>
        public Action<Loader> processClearComplete;
        /// <summary>
        /// Weights download at 90% and asset loading at 10%, so a finished download with loading
        /// half done gives 1 * 0.9 + 0.5 * 0.1 = 0.95.
        /// </summary>
        public float progress { get { return progressDownload * 0.9f + progressLoad * 0.1f; } }
        public float progressDownload;
        public float progressLoad;
        public Status status;
        public UnityWebRequest uwr;
        public AssetBundleCreateRequest abr;

        public AssetBundle assetBundle;

        public AssetBundleRequest assetBundleRequest;
        public UnityEngine.Object[] assets;
        public List<Action> onLoad = new List<Action>();
        public List<object> callers = new List<object>(); // string for preload
        public bool isPreload { get { return callers.IndexOf(PreloadID) != -1; } }
        public bool isPreloadOnly { get { return callers.Count == 1 && callers[0] as string == PreloadID; } }
        /// <summary>
        /// ClearPending and ClearPendingSafe count as neither loading nor finished, so a loader
        /// waiting to be cleared keeps any LoaderQueue holding it unfinished.
        /// </summary>
        public bool loading { get { return status == Status.DownloadPending || status == Status.Downloading || status == Status.Loading; } }
        public bool loaded { get { return status == Status.Loaded; } }
        /// <summary>
        /// None counts as finished, so a Loader that was created but never asked to load reads as
        /// done; LoaderQueue.Load relies on moving such loaders to DownloadPending first.
        /// </summary>
        public bool finished { get { return status == Status.None || status == Status.Loaded || status == Status.Failed; } }
        /// <summary>
        /// Size in megabytes, copied from BundleSource; -1 means unknown, and
        /// LoaderQueue.GetProgress then weights every file equally.
        /// </summary>
        public float fileSize = -1;

        public BundleSource.Source source;

        /// <summary>
        /// ClearPending means no caller holds the bundle but async requests may still run;
        /// ClearPendingSafe means they have all finished and Clear may run.
        /// </summary>
        public enum Status
        {
            None,
            DownloadPending,
            Downloading,
            Loading,
            Loaded,
            Failed,
            ClearPending,
            ClearPendingSafe
        }

        /// <summary>
        /// Time.time when the last caller left; ClearCheck waits more than one second past it
        /// before clearing.
        /// </summary>
        float unloadRequestStartTime;
        #endregion
        #region Loader Methods & Functions

        /// <summary>
        /// The URL is built once here from the path and source; BundleSource.UpdateURL is the way
        /// to change it later.
        /// </summary>
        public Loader(string _filePath, BundleSource.Source _source, int _version, uint _crc)
        {
            filePath = _filePath;
            source = _source;
            version = _version;
            crc = _crc;
            url = GenerateURL(filePath, source);
        }

        /// <summary>
        /// Default is treated as StreamingAssets; any other source logs an error and yields an
        /// empty string, because only StreamingAssets has a path built here.
        /// </summary>
        public static string GenerateURL(string filePath, BundleSource.Source source)
        {
            string url = "";

            if (source == BundleSource.Source.Default)
            {
                source = BundleSource.Source.StreamingAssets;
            }

            if (source == BundleSource.Source.StreamingAssets)
            {
                url = SolarBundles.GetPath(filePath, SolarBundles.Source.StreamingAssets);
            }
            else
            {
                Debug.LogError("error creating asset download url : Source[" + source + "] is not allowed for Standalone Platform");
            }
            return url;
        }

        /// <summary>
        /// Registers the caller, or replaces its callback if it is already registered, so calling
        /// twice with the same caller keeps one reference.
        /// </summary>
        public void Load(object caller, Action onLoad = null)
        {
            int oldIdx = callers.IndexOf(caller);
            if (oldIdx != -1)
            {
                this.onLoad[oldIdx] = onLoad;
            }
            else
            {
                callers.Add(caller);
                this.onLoad.Add(onLoad);
            }

            // A bundle that has already loaded or failed does not restart; the callback runs at
            // once instead of waiting for OnFrame.
            if (status == Status.Loaded || status == Status.Failed)
            {
                if (onLoad != null)
                    onLoad();
                return;
            }

            // Reviving a loader that is waiting to be cleared puts it back in the queue before
            // Clear runs. If its requests are still held, OnFrame finds them done and reaches
            // Loaded again without reading the file.
            if (status == Status.None || status == Status.ClearPending || status == Status.ClearPendingSafe)
            {
                status = Status.DownloadPending;
            }
        }

        /// <summary>
        /// Runs every stored callback in caller order, skipping ones nulled by ClearOnLoad; it is
        /// called when a load ends as Loaded or Failed.
        /// </summary>
        void CallOnLoads()
        {
            for (int i = 0; i < onLoad.Count; i++)
            {
                if (onLoad[i] != null)
                    onLoad[i]();
            }
        }

        /// <summary>
        /// Caller attempts to unloads bundle reference, will actually unload 
        /// </summary>
        public void Unload(object caller)
        {
            // An unknown caller is ignored, so an extra Unload cannot release another caller's
            // reference.
            int oldIdx = callers.IndexOf(caller);
            if (oldIdx == -1)
            {
                return;
            }
            callers.RemoveAt(oldIdx);
            onLoad.RemoveAt(oldIdx);

            // The last reference going away only marks the loader; OnFrame and ClearCheck decide
            // when the bundle is actually unloaded.
            if (callers.Count == 0)
            {
                status = Status.ClearPending; // will mark bundle as OK to clear from bundle loader
                unloadRequestStartTime = Time.time;
                progressDownload = 0;
                progressLoad = 0;
            }
        }


        /// <summary>
        /// Unload everything except preload caller
        /// </summary>
        public void Unload()
        {
            // Walks backwards so that RemoveAt does not shift unvisited entries; a caller that is
            // not a string also fails the comparison and is removed.
            for (int i = callers.Count - 1; i >= 0; i--)
            {
                if (callers[i] as string != Loader.PreloadID)
                {
                    callers.RemoveAt(i);
                    onLoad.RemoveAt(i);
                }

            }

            if (callers.Count == 0)
            {
                status = Status.ClearPending; // will mark bundle as OK to clear from bundle loader
                unloadRequestStartTime = Time.time;
                progressDownload = 0;
                progressLoad = 0;
            }
        }

        /// <summary>
        /// Advances the loader one step per frame. The Downloading, Loading and ClearPending blocks
        /// run in that order within one call, so a load whose file read completes also checks its
        /// asset request in the same frame.
        /// </summary>
        public void OnFrame()
        {
            if (status == Status.Downloading)
            {
                // if download pending - begin download
                if (uwr == null && abr == null && Caching.ready)
                {
                    if (source == BundleSource.Source.Default)
                        source = BundleSource.Source.StreamingAssets;
                    // Only local sources pass this check. The file must exist before an async read
                    // starts; a missing file fails the load and notifies callers right away.
                    if (source == BundleSource.Source.PersistentData
                        || source == BundleSource.Source.StreamingAssets
                        )
                    {
                        string path = url;
                        if (!SolarBundles.CheckIfLocalFileExistsFromURL(path))
                        {
                            Debug.LogError("trying to load local bundle file that does not exist : path[" + path + "]");
                            status = Status.Failed;
                            CallOnLoads();
                            return;
                        }   

                        switch (source)
                        {
                            case BundleSource.Source.StreamingAssets:
                            case BundleSource.Source.PersistentData:
                                // Both local sources read the file asynchronously; the block below
                                // polls abr on this and later frames.
                                abr = AssetBundle.LoadFromFileAsync(path);
                                break;
                            case BundleSource.Source.DownloadFromHomepage:
                                {
                                    uwr = UnityWebRequestAssetBundle.GetAssetBundle(path, (uint)version, crc);
                                    uwr.SendWebRequest();
                                }
                                break;
                            case BundleSource.Source.DownloadFromCloud:
                            case BundleSource.Source.Default:
                                {
                                    Debug.LogError("trying to load bundle file from wrong source [" + source + "] url[" + path + "]");
                                }
                                break;
                        }
                    }
                    else
                    {
                        Debug.Log("warning bundle loader will not load data from source[" + source+"]");
                        // An unsupported source fails without starting any request, so the polling
                        // block below does nothing for this loader.
                        status = Status.Failed;
                        CallOnLoads();
                    }


                }

                // while downloading
                if (uwr != null || abr != null)
                {
                    // Progress comes from whichever request exists; each of these expressions
                    // checks uwr first.
                    progressDownload = uwr != null ? uwr.downloadProgress : abr.progress;

                    // if download complete
                    if (uwr != null ? uwr.isDone : abr.isDone)
                    {
                        progressDownload = 1;

                        // A web request succeeds when it has no network or HTTP error; a file read
                        // succeeds when it produced a bundle.
                        if (uwr != null? (!uwr.isNetworkError && !uwr.isHttpError) : abr.assetBundle != null)
                        {
                            if (uwr != null)
                                assetBundle = DownloadHandlerAssetBundle.GetContent(uwr);
                            else
                                assetBundle = abr.assetBundle;

                            // An asset request kept from an earlier pass is reused rather than
                            // started again, which lets a revived loader finish without reloading.
                            if (assetBundleRequest == null)
                            {
                                assetBundleRequest = assetBundle.LoadAllAssetsAsync();
                            }

                            status = Status.Loading;
                        }
                        else
                        {
                            status = Status.Failed;
                            CallOnLoads();
                        }
                    }
                }

            }

            if(status == Status.Loading)
            {

                // Loading is only entered after assetBundleRequest has been set, so it is not null
                // here.
                progressLoad = assetBundleRequest.progress;

                if (assetBundleRequest.isDone)
                {
                    progressLoad = 1;
                    status = Status.Loaded;
                    // assets is filled before processAssets and the onLoad callbacks run, so both
                    // can read it.
                    assets = assetBundleRequest.allAssets;

                    if (processAssets != null)
                        processAssets(this);

                    CallOnLoads();
                }
            }

            if (status == Status.ClearPending)
            {
                // Unloading waits until every started request has finished. A loader released
                // mid-download stays ClearPending, and its requests are only checked for isDone,
                // not read.
                bool clearSafe = true;
                if (uwr != null && !uwr.isDone) clearSafe = false;
                if (abr != null && !abr.isDone) clearSafe = false;
                if (assetBundleRequest != null && !assetBundleRequest.isDone) clearSafe = false;

                if (clearSafe)
                {
                    status = Status.ClearPendingSafe;
                }
            }

        }

        /// <summary>
        /// Clears only after the loader has reached ClearPendingSafe and more than one second has
        /// passed since the last Unload, so a Load within that second revives the bundle instead.
        /// </summary>
        public bool ClearCheck()
        {
            // returns true if bundle is cleared, and thus to be removed from loader
            if (status == Status.ClearPendingSafe && Time.time > unloadRequestStartTime + 1)
            {
                // clear until there are no callers left to know about bundle
                Clear();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Resets the loader to None and unloads the bundle with Unload(true), which also destroys
        /// assets loaded from it; the Loader object stays in the registry and can be loaded again.
        /// </summary>
        void Clear()
        {
            status = Status.None;

            assetBundleRequest = null;
            assets = null;

            if (uwr != null)
            {
                uwr.Dispose();
                uwr = null;
            }

            if (abr != null)
            {
                if (abr.assetBundle != null)
                {
                    abr.assetBundle.Unload(true);
                }
                abr = null;
            }

            if (assetBundle != null)
            {
                assetBundle.Unload(true);
                assetBundle = null;
            }

            if (processClearComplete != null)
                processClearComplete(this);
        }

        /// <summary>
        /// Drops the caller's callback but keeps its reference, so the bundle stays loaded without
        /// notifying that caller.
        /// </summary>
        public void ClearOnLoad(object caller)
        {
            int oldIdx = callers.IndexOf(caller);
            if (oldIdx != -1)
            {
                onLoad[oldIdx] = null;
            }
        }
        #endregion
    }
    #endregion
    #region Loader Queue Class

    /// <summary>
    /// Groups loaders for one caller and one completion callback; the loaders come from the
    /// singleton registry, so the same bundle may be shared with other queues and callers.
    /// </summary>
    public class LoaderQueue
    {
        protected object caller;
        protected Action onLoad;
        protected List<Loader> loaders = new List<Loader>();

        public LoaderQueue(object _caller, Action _onLoad) { caller = _caller; onLoad = _onLoad; }

        /// <summary>
        /// Returns the shared loader for the path, adding it to this queue if the queue holds none
        /// with that path yet; it does not start loading.
        /// </summary>
        public virtual Loader Add(string filePath, BundleSource.Source source, int version = 1, uint crc = 0)
        {
            Loader loader = GetOrCreateLoader(filePath, source, version, crc);
            return loader;
        }

        /// <summary>
        /// Adds an existing loader once; a loader already in the queue is not added twice.
        /// </summary>
        public virtual void Add(Loader loader)
        {
            if (loaders.IndexOf(loader) == -1)
            {
                loaders.Add(loader);
            }
        }

        Loader GetLoader(string filePath)
        {
            for (int i = 0; i < loaders.Count; i++)
            {
                if (loaders[i].filePath == filePath)
                    return loaders[i];
            }
            return null;
        }

        Loader GetOrCreateLoader(string filePath, BundleSource.Source source, int version = 1, uint crc = 0)
        {
            Loader loader = GetLoader(filePath);
            if (loader == null)
            {
                // Looks up the singleton by path, so a loader already in the registry is reused
                // and the source, version and crc given here are ignored for it.
                loader = Singleton<BundleLoader>.Instance.GetOrCreateLoader(filePath, source, version, crc);
                loaders.Add(loader);
            }
            return loader;
        }

        /// <summary>
        /// The first pass moves every idle loader out of None before any CheckLoaded is attached.
        /// In a single pass, an already loaded bundle would call CheckLoaded at once while later
        /// loaders still read as finished in None, firing onLoad early.
        /// </summary>
        public virtual void Load()
        {
            for (int i = 0; i < loaders.Count; i++)
            {
                loaders[i].Load(caller, null);
            }
            // The second pass replaces the null callback with CheckLoaded on loaders still
            // pending, so the last one to finish fires onLoad.
            for (int i = 0; i < loaders.Count; i++)
            {
                if (!loaders[i].finished)
                    loaders[i].Load(caller, CheckLoaded);
            }
            // Covers a queue whose loaders have all loaded or failed already: no callback would
            // fire later, so onLoad runs now. An empty queue never calls onLoad here.
            if (loaders.Count > 0)
                CheckLoaded();
        }

        /// <summary>
        /// onLoad fires once every loader has ended, failed ones included; GetFailedCount tells the
        /// caller whether all of them succeeded.
        /// </summary>
        protected void CheckLoaded()
        {
            if (IsFinished())
                if (onLoad != null)
                    onLoad();
            return;
        }
        public virtual bool IsFinished()
        {
            for (int i = 0; i < loaders.Count; i++)
            {
                if (!loaders[i].finished) return false;
            }
            return true;
        }

        public float GetProgress()
        {
            float totalSize = -1;
            float loadedSize = -1;

            return GetProgress(out totalSize, out loadedSize);
        }
        /// <summary>
        /// With known sizes the result is weighted by megabytes; otherwise each file counts
        /// equally. For sizes 2 and 8 with progress 1 and 0.5, the weighted result is (2 + 4) / 10
        /// = 0.6 and the equal one is (1 + 0.5) / 2 = 0.75. An empty queue reports 1.
        /// </summary>
        public virtual float GetProgress(out float totalSize, out float loadedSize)
        {
            totalSize = 0;
            loadedSize = 0;

            if (loaders.Count == 0)
                return 1;

            float filesCompletedPercent = 0;
            bool fileSizesAvailable = true;

            for (int i = 0; i < loaders.Count; i++)
            {
                // One unknown size (zero or -1) switches the whole queue to equal weighting.
                if (loaders[i].fileSize <= 0)
                {
                    fileSizesAvailable = false;
                    break;
                }
            }

            if (fileSizesAvailable)
            {
                for (int i = 0; i < loaders.Count; i++)
                {
                    totalSize += loaders[i].fileSize;
                    loadedSize += loaders[i].fileSize * loaders[i].progress;
                }

                return loadedSize / totalSize;
            }
            else
            {
                filesCompletedPercent = 0;
                for (int i = 0; i < loaders.Count; i++)
                {
                    filesCompletedPercent += 1 * loaders[i].progress;
                }

                return filesCompletedPercent / (float)loaders.Count;
            }

        }

        /// <summary>
        /// Releases only this queue's caller from each loader; other callers keep their bundles
        /// alive.
        /// </summary>
        public virtual void Unload()
        {
            for (int i = 0; i < loaders.Count; i++)
            {
                loaders[i].Unload(caller);
            }
        }

        /// <summary>
        /// Silences the queue's own callback and its callbacks on each loader while keeping the
        /// bundles referenced.
        /// </summary>
        public virtual void ClearOnLoad()
        {
            onLoad = null;
            for (int i = 0; i < loaders.Count; i++)
            {
                loaders[i].ClearOnLoad(caller);
            }
        }
        public virtual void ChangeOnLoad(Action _onLoad)
        {
            onLoad = _onLoad;
        }
        /// <summary>
        /// Releases the bundles first, while caller is still set, because Unload needs it to find
        /// this queue's references.
        /// </summary>
        public virtual void Clear()
        {
            Unload();
            caller = null;
            onLoad = null;
            loaders.Clear();
        }

        public virtual int GetFailedCount()
        {
            int failedCount = 0;

            for (int i = 0; i < loaders.Count; i++)
            {
                if (loaders[i].status == Loader.Status.Failed)
                    ++failedCount;
            }

            return failedCount;
        }

        public virtual bool HasLoaders()
        {
            return loaders != null && loaders.Count > 0;
        }

        public virtual int LoadersCount()
        {
            if (loaders == null) return 0;
            return loaders.Count;
        }
    }
    #endregion
    #region Bundle Source Utility Class

    /// <summary>
    /// Describes one bundle, set in the inspector, that creates its shared Loader on demand and
    /// receives its asset and clear events; subclasses override ProccessAssets and
    /// ProcessClearComplete.
    /// </summary>
    [System.Serializable]
    public class BundleSource
    {
        public enum Source
        {
            Default, // resolved to StreamingAssets
            StreamingAssets, // try StreamingAssets on all platforms
            PersistentData, // try PersistentData on all platforms
            DownloadFromHomepage, // download from website
            DownloadFromCloud // download from cloud
        }

        // set these variables in inspector
        public string fileName;
        public string filePath;
        public uint crc;
        public int version;

        /// <summary>
        /// Not serialized, so a source deserialized from the inspector has no loader until
        /// CreateLoader runs.
        /// </summary>
        [NonSerialized]
        public Loader loader;

        public bool loaded { get { return loader != null && loader.loaded; } }

        /// <summary>
        /// Reads as finished while no loader exists.
        /// </summary>
        public bool finished { get { return loader == null || loader.finished; } }

        public float fileSize = 0;

        public Source source;


        /// <summary>
        /// fileName is the part after the last slash, or the whole path if there is none; the size
        /// is converted from bytes to megabytes, so 2,500,000 bytes gives 2.5.
        /// </summary>
        public BundleSource(string _filePath, long _fileSizeBytes = 0, Source _source = Source.Default, int _version = 1)
        {
            filePath = _filePath;
            fileName = filePath.Substring(filePath.LastIndexOf("/") + 1);
            fileSize = _fileSizeBytes * 0.000001f;
            version = _version;
            source = _source;
        }


        /// <summary>
        /// Does nothing once a loader is held. The Loader is shared per path, so a later
        /// BundleSource with the same path overwrites its size and callbacks. This only creates and
        /// wires the loader; loading starts with a Load call.
        /// </summary>
        public void CreateLoader()
        {
            if (loader != null) return;
            loader = Singleton<BundleLoader>.Instance.GetOrCreateLoader(filePath, source, version, crc);
            loader.fileSize = this.fileSize;
            loader.processAssets = ProccessAssets;
            loader.processClearComplete = ProcessClearComplete;
        }

        public string GenerateURL()
        {
            return Loader.GenerateURL(filePath, source);
        }

        /// <summary>
        /// Changes only the source and URL stored on the loader; they are read when a download
        /// starts, so a bundle already loaded is not affected.
        /// </summary>
        public void UpdateURL()
        {
            if (loader != null)
            {
                loader.source = source;
                loader.url = Loader.GenerateURL(filePath, source);
            }
        }

        /// <summary>
        /// Logs when the loaded bundle holds no assets; it reads the source's own loader, which is
        /// the object that passes itself in.
        /// </summary>
        protected virtual void ProccessAssets(Loader _loader)
        {
            if (loader.assets == null || loader.assets.Length == 0)
            {
                Debug.LogError("processing error : no assets found for [" + filePath + "]");
                return;
            }
       }

        protected virtual void ProcessClearComplete(Loader _loader)
        {

        }

    }
    #endregion

    /// <summary>
    /// Loading while any loader is pending, downloading or loading; Update computes it before the
    /// loaders advance.
    /// </summary>
    public enum Status
    {
        Loading,
        Finished
    }
    public Status status = Status.Finished;

    /// <summary>
    /// LoadNewOnFinishPrevious starts one request only when none is downloading or loading, taking
    /// them in list order, so bundles load one after another in the order their loaders were first
    /// created.
    /// </summary>
    public enum LoadQueueManage
    {
        LoadImmediate, // don't track queue at all
        LoadNewOnFrame, // load one at a time - new load each frame if all previous are finished
        LoadNewOnFinishPrevious // load one at a time - initiate next load once all higher loaders are done
    }
    public LoadQueueManage loadQueueManage = LoadQueueManage.LoadNewOnFinishPrevious;

    /// <summary>
    /// Registry of every loader in creation order; cleared loaders are not removed but return to
    /// None.
    /// </summary>
    public List<Loader> loaders = new List<Loader>();

    /// <summary>
    /// Uses version 1 and crc 0 for a newly created loader; the load itself starts on a later
    /// Update.
    /// </summary>
    public void Load(string filePath, BundleSource.Source source, object caller, Action onLoad)
    {
        Loader loader = GetOrCreateLoader(filePath, source);
        loader.Load(caller, onLoad);
    }

    public void Unload(string filePath, object caller)
    {
        Loader loader = GetLoader(filePath);
        if (loader != null)
        {
            loader.Unload(caller);
        }
    }

    public Loader GetLoader(string filePath)
    {
        for (int i = 0; i < loaders.Count; i++)
        {
            if (loaders[i].filePath == filePath)
                return loaders[i];
        }
        return null;
    }

    /// <summary>
    /// One loader per path: for an existing path, the source, version and crc are ignored.
    /// </summary>
    public Loader GetOrCreateLoader(string filePath, BundleSource.Source source, int version = 1, uint crc = 0)
    {
        Loader loader = GetLoader(filePath);
        if (loader == null)
        {
            loader = new Loader(filePath, source, version, crc);
            loaders.Add(loader);
        }
        return loader;
    }

    /// <summary>
    /// Runs in a fixed order each frame: promote pending loaders, update status, advance every
    /// loader, then clear at most one released bundle.
    /// </summary>
    void Update()
    {
        switch (loadQueueManage)
        {
            case LoadQueueManage.LoadImmediate:
                for (int i = 0; i < loaders.Count; i++)
                {
                    if (loaders[i].status == Loader.Status.DownloadPending)
                    {
                        loaders[i].status = Loader.Status.Downloading;
                    }
                }
                break;

            case LoadQueueManage.LoadNewOnFrame:
                // Promotes at most one pending loader per frame, whether or not others are still
                // running.
                for (int i = 0; i < loaders.Count; i++)
                {
                    if (loaders[i].status == Loader.Status.DownloadPending)
                    {
                        loaders[i].status = Loader.Status.Downloading;
                        break;
                    }
                }
                break;

            case LoadQueueManage.LoadNewOnFinishPrevious:

                bool isDone = true;

                for (int i = 0; i < loaders.Count; i++)
                {
                    // A loader that was just promoted but is waiting for Caching.ready is already
                    // Downloading, so it blocks the next one.
                    if (loaders[i].status == Loader.Status.Downloading || loaders[i].status == Loader.Status.Loading)
                    {
                        isDone = false;
                        break;
                    }
                }

                if (isDone)
                {
                    for (int i = 0; i < loaders.Count; i++)
                    {
                        if (loaders[i].status == Loader.Status.DownloadPending)
                        {
                            loaders[i].status = Loader.Status.Downloading;
                            break;
                        }
                    }
                }

                break;
        }


        // if there is some loading - set us to loading then
        status = Status.Finished;
        for (int i = 0; i < loaders.Count; i++)
        {
            if (loaders[i].loading)
            {
                status = Status.Loading;
                break;
            }
        }

        // process loaders
        for (int i = 0; i < loaders.Count; i++)
        {
            loaders[i].OnFrame();
        }

        // check if any can be cleared from loader
        for (int i = 0; i < loaders.Count; i++)
        {
            if (loaders[i].ClearCheck())
                break; // only check one clear check per frame
        }

    }
}
