/*
 * Keeps a catalogue of body texture asset bundles, each identified by a base name and a
 * resolution, and chooses, loads and unloads the one that fits the TextureQuality resolution
 * setting. Each BodyBundleSource reads its platform, base name and resolution from its file name.
 * Once its assets load, it sorts the textures into single named textures and six-slot groups keyed
 * by type. BodyBundleAuto tracks callers for one base name: while any remain it keeps the matching
 * bundle loaded, swaps it when the setting changes and drops it after the last caller leaves. The
 * two queue classes feed these bundles into the shared LoaderQueue, either by explicit resolution
 * or through the auto-managed bundles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using com.kleberswf.lib.core;

[com.kleberswf.lib.core.Prefab("BodyBundleLoader", true)]
public class BodyBundleLoader : com.kleberswf.lib.core.Singleton<BodyBundleLoader> {

	/// <summary>
	/// Passed as the version argument to the BundleSource base constructor by every
	/// BodyBundleSource.
	/// </summary>
	public static int version = 2;

    #region BODY BUNDLES

	/// <summary>
	/// One bundle file of body textures, with name parts parsed from its file name and its textures
	/// grouped once loaded.
	/// </summary>
	[System.Serializable]
    public class BodyBundleSource : BundleLoader.BundleSource {

        public string baseName;
        public string platform;
        public int resolution;

        public BodyTextures textures;

        /// <summary>
        /// Everything from ".bundle" onward is cut off, then the name must split into exactly three
        /// underscore parts. For example, "pc_moon_2048.bundle" gives platform "pc", baseName
        /// "moon" and resolution 2048. With any other part count the three fields keep their
        /// defaults, and a non-numeric resolution part becomes -1.
        /// </summary>
        public BodyBundleSource(string _filePath, long _fileSizeBytes = -1, BundleSource.Source _source = Source.Default) : base(_filePath, _fileSizeBytes, _source, BodyBundleLoader.version) {

            string name = fileName;
            if (fileName.IndexOf(".bundle") != -1) {
                name = fileName.Remove(fileName.IndexOf(".bundle"));
            }

            string[] names = name.Split(new char[] { '_' });
            if (names.Length == 3) {
                this.platform = names[0];
                this.baseName = names[1];

                if (!int.TryParse(names[2], out this.resolution)) {
                    this.resolution = -1;
                }
            }
        }

        protected override void ProccessAssets(BundleLoader.Loader _loader) {
            // Base handling runs first, then the loader's asset list is regrouped;
            // CreateFromAssetsList clears earlier groups itself.
            base.ProccessAssets(loader);
            textures.CreateFromAssetsList(loader.assets);
        }

        protected override void ProcessClearComplete(BundleLoader.Loader _loader) {
            base.ProcessClearComplete(loader);
            // Guarded because textures may never have been filled for a bundle cleared before
            // loading.
            if (textures != null) {
                textures.Clear();
            }
        }
    }

    /// <summary>
    /// Texture groups built from one bundle's assets: single textures by stripped name and six-slot
    /// sets by type.
    /// </summary>
    [System.Serializable]
    public class BodyTextures {
        public List<Tex1> tex1 = new List<Tex1>();
        public List<Tex6> tex6 = new List<Tex6>();

        /// <summary>
        /// Every asset is cast to Texture. From each name it strips, in order, one resolution
        /// token, one type token and one queue digit. Example "body_2048_dif_3": "_2048" goes,
        /// leaving "body_dif_3"; "_dif" goes, leaving "body_3"; "_3" goes, leaving "body". The
        /// result is slot 3 of the Diffuse set.
        /// </summary>
        public void CreateFromAssetsList(UnityEngine.Object[] assets) {

            Clear();

            for (int i = 0; i < assets.Length; i++) {
                Texture texture = (Texture)assets[i];

                string name = texture.name;

                Tex6.Type type = Tex6.Type.Other;
                int queue = -1;

                // Tries the six sizes 2048 down to 64 and removes only the first that matches. The
                // value is discarded; it is stripped only so it cannot be read as a queue digit or
                // stay in Tex1 names.
                for (int r = 2048; r >= 64; r /= 2) {
                    if (CheckNameString(r.ToString(), ref name)) {
                        break;
                    }
                }

                // Type tokens are matched with underscore delimiters, so "dif" does not match
                // inside "body_difn_2" and the loop goes on to "difn".
                for (int k = 0; k < Tex6.Types.Length; k++) {
                    if (CheckNameString(Tex6.TypeNames[k], ref name)) {
                        type = Tex6.Types[k];
                        break;
                    }
                }

                for (int q = 0; q < 6; q++) {
                    if (CheckNameString(q.ToString(), ref name)) {
                        queue = q;
                        break;
                    }
                }

                // No queue digit means a single texture stored under the stripped name;
                // "body_2048_clouds" is stored as "body_clouds", the name GetTex1ByName must be
                // given.
                if (queue == -1) {
                    Tex1 tex = new Tex1(texture, name);
                    tex1.Add(tex);
                }
                else {
                    // One set per type is reused; a queue digit without a type token lands in the
                    // Other set, and a repeated type and digit overwrites the earlier texture.
                    Tex6 tex = null;
                    for (int k = 0; k < tex6.Count; k++) {
                        if (tex6[k].type == type) {
                            tex = tex6[k];
                            break;
                        }
                    }
                    if (tex == null) {
                        tex = new Tex6(type.ToString(), type);
                        tex6.Add(tex);
                    }
                    tex.Add(texture, queue);
                }
            }
        }

        /// <summary>
        /// Matches pattern as a whole underscore-separated token and removes it with one adjacent
        /// underscore. The middle, last and first positions are tried in that order. A name without
        /// any underscore matches only when it equals the pattern, and then becomes empty.
        /// </summary>
        private bool CheckNameString(string pattern, ref string namePending) {

            if (namePending.IndexOf("_") != -1) {
                // Middle token: in "body_2048_dif" the leading "_2048" is removed, so the
                // following underscore keeps the remaining tokens joined.
                int pos = namePending.IndexOf("_" + pattern + "_");
                if (pos != -1) {
                    namePending = namePending.Remove(pos, pattern.Length + 1);
                    return true;
                }

                // Last token: the occurrence must end the string; for "body_3" and "3", pos 4
                // equals 6 - 1 - 1.
                pos = namePending.LastIndexOf("_" + pattern);
                if (pos == (namePending.Length - pattern.Length - 1)) {
                    namePending = namePending.Remove(pos, pattern.Length + 1);
                    return true;
                }

                // First token: for "3_body" and "3", "3_" is removed from position 0.
                pos = namePending.IndexOf(pattern + "_");
                if (pos == 0) {
                    namePending = namePending.Remove(pos, pattern.Length + 1);
                    return true;
                }

                return false;
            }

            if (pattern == namePending) {
                namePending = "";
                return true;
            }

            return false;
        }

        /// <summary>
        /// Entries are cleared before the lists are emptied, so a Tex6 array already returned by
        /// GetTex6 has its slots set to null too.
        /// </summary>
        public void Clear() {
            for (int i = 0; i < tex1.Count; i++) { tex1[i].Clear(); }
            for (int i = 0; i < tex6.Count; i++) { tex6[i].Clear(); }

            tex1.Clear();
            tex6.Clear();
        }

        /// <summary>
        /// First set with the type, or null.
        /// </summary>
        public Tex6 GetTex6ByType(Tex6.Type type) {
            for (int i = 0; i < tex6.Count; i++) {
                if (tex6[i].type == type) {
                    return tex6[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Exact match on the stripped name; null when absent.
        /// </summary>
        public Tex1 GetTex1ByName(string name) {
            for (int i = 0; i < tex1.Count; i++) {
                if (tex1[i].name == name) {
                    return tex1[i];
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Six texture slots of one type, indexed by the queue digit 0 to 5 found in the asset names.
    /// </summary>
    [System.Serializable]
    public class Tex6 {
        public enum Type {
            Other = 0,
            Diffuse = 1,
            DiffuseNight = 2,
            DiffuseSurface = 3,
            Normal = 4,
            NormalSurface = 5,
            Specular = 6
        }

        /// <summary>
        /// Parallel to TypeNames: TypeNames[k] is the name token for Types[k]. Other has no token
        /// and is used only as a fallback.
        /// </summary>
        public static Type[] Types = new Type[] { Type.Diffuse, Type.DiffuseNight, Type.DiffuseSurface, Type.Normal, Type.NormalSurface, Type.Specular };

        public static string[] TypeNames = new string[]    { "dif",   "difn",  "difs",  "nrm",   "nrms",  "spc" };

        public string name;
        public Type type;
        public Texture[] textures;

        public Tex6(string _name, Type _type) {
            name = _name;
            type = _type;

            textures = new Texture[6];
        }

        /// <summary>
        /// queue must be 0 to 5; a second texture for the same slot replaces the first.
        /// </summary>
        public void Add(Texture texture, int queue) {
            textures[queue] = texture;
        }

        /// <summary>
        /// Leaves textures null, so Add must not be called on a cleared set.
        /// </summary>
        public void Clear() {
            name = "";
            type = Type.Other;
            for (int i = 0; i < textures.Length; i++) {
                textures[i] = null;
            }
            textures = null;
        }
    }

    /// <summary>
    /// A texture with no queue digit, kept under its stripped name.
    /// </summary>
    [System.Serializable]
    public class Tex1 {
        public string name;
        public Texture texture;

        public Tex1(Texture _texture, string _name) {
            texture = _texture;
            name = _name;
        }

        public void Clear() {
            name = "";
            texture = null;
        }
    }

    #endregion

    #region BODY BUNDLE MANAGE

    /// <summary>
    /// Shared per-base-name manager: callers register with Load, and while at least one remains the
    /// bundle matching the current resolution setting is kept loaded.
    /// </summary>
    [System.Serializable]
    public class BodyBundleAuto {

        public string baseName;
        /// <summary>
        /// Setting value the current bundle was chosen for; a difference from TextureQuality
        /// triggers reselection.
        /// </summary>
        private int resolution;

        [System.NonSerialized]
        public BodyBundleSource bundle;
        /// <summary>
        /// Parallel lists: onLoads[i] is the callback of callers[i], so both are always added to
        /// and removed from together.
        /// </summary>
        List<object> callers = new List<object>();
        List<Action> onLoads = new List<Action>();

        public BodyBundleAuto(string _baseName) {

            this.baseName = _baseName;

            // A quality change re-runs UpdateBundle, which can switch to a bundle of another
            // resolution.
            Singleton<TextureQuality>.Instance.resolution.change += this.UpdateBundle;
        }

        /// <summary>
        /// A null caller is rejected. A known caller only has its callback replaced, so each caller
        /// appears once. The bundle is then reselected and loaded if needed.
        /// </summary>
        public void Load(object caller, Action onLoad) {

            if (caller == null) {
                Debug.LogError("caller needs to be defined id BodyBundleAuto.Load()");
                return;
            }

            int callerPos = -1;

            if (callers == null) {
                callers = new List<object>();
            }
            else if (callers.Contains(caller)) {
                callerPos = callers.IndexOf(caller);
            }

            if (callerPos != -1) {
                onLoads[callerPos] = onLoad;
            }
            else {
                callers.Add(caller);
                onLoads.Add(onLoad);
            }

            UpdateBundle();
        }

        /// <summary>
        /// Unknown callers are ignored; removing the last caller unloads the bundle in
        /// UpdateBundle.
        /// </summary>
        public void Unload(object caller) {

            int pos = callers.IndexOf(caller);
            if (pos == -1) { return; }

            callers.RemoveAt(pos);
            onLoads.RemoveAt(pos);

            UpdateBundle();
        }

        /// <summary>
        /// With no callers the bundle is released. Otherwise a new one is looked up only when none
        /// is held or the setting changed. For example, with 512 and 2048 bundles and setting 1024,
        /// GetBodyBundle picks 512.
        /// </summary>
        private void UpdateBundle() {

            if (callers.Count == 0) {
                if (bundle != null) { bundle.loader.Unload(this); }
                bundle = null;
                return;
            }

            bool updateBundle = false;
            if (bundle == null) { updateBundle = true; }
            if (resolution != Singleton<TextureQuality>.Instance.resolution.v) {
                resolution = Singleton<TextureQuality>.Instance.resolution.v;
                updateBundle = true;
            }

            if (!updateBundle) { return; }

            BodyBundleSource newBundle = Singleton<BodyBundleLoader>.Instance.GetBodyBundle(baseName, resolution, true);
            // A changed setting can map to the same file: with 512 and 1024 bundles, moving from
            // 1024 to 2048 still selects 1024, so nothing is reloaded.
            if (bundle == newBundle) { return; }

            // The previous bundle is not unloaded here; CallOnLoads releases it after the new one
            // loads, so its textures stay usable meanwhile.
            bundle = newBundle;
            bundle.loader.Load(this, CallOnLoads);
        }

        private void CallOnLoads() {
            // Releases this manager's hold on every other resolution of the same base name, then
            // notifies every registered caller, not just the one that triggered the load.
            foreach (BodyBundleSource _bundle in Singleton<BodyBundleLoader>.Instance.bundleSources) {
                if (_bundle.baseName == this.baseName && _bundle != this.bundle && _bundle.loader != null) {
                    _bundle.loader.Unload(this);
                }
            }

            for (int i = 0; i < onLoads.Count; i++) {

                if (onLoads[i] != null) { onLoads[i].Invoke(); }
            }
        }

        /// <summary>
        /// The caller stays registered and keeps the bundle loaded, but is no longer notified.
        /// </summary>
        public void ClearOnLoad(object caller) {
            int pos = callers.IndexOf(caller);
            if (pos != -1) {
                onLoads[pos] = null;
            }
        }

        public bool IsFinished() {
            // Having no bundle counts as finished, so a queue is not held back by an empty
            // manager.
            if (bundle == null) { return true; }
            return bundle.finished;
        }

        /// <summary>
        /// Uses the preload fallback while the chosen bundle is loading; texName is the stripped
        /// name.
        /// </summary>
        public Texture GetTex1(string texName) {
            BodyBundleSource bundle = GetLoadedBundle();
            if (bundle == null) { return null; }

            Tex1 tex = bundle.textures.GetTex1ByName(texName);
            if (tex == null) { return null; }

            return tex.texture;
        }

        public Texture[] GetTex6(Tex6.Type type) {
            BodyBundleSource bundle = GetLoadedBundle();
            if (bundle == null) { return null; }

            Tex6 tex = bundle.textures.GetTex6ByType(type);
            if (tex == null) { return null; }

            return tex.textures;
        }

        /// <summary>
        /// The current bundle if loaded, else the best loaded preload bundle at or below the
        /// setting, else null.
        /// </summary>
        private BodyBundleSource GetLoadedBundle() {

            if (bundle != null && bundle.loaded) { return bundle; }

            return Singleton<BodyBundleLoader>.Instance.GetBodyBundlePreloaded(this.baseName);
        }
    }

    #endregion

    #region BODY BUNDLE LOADERS

    /// <summary>
    /// Queue of bundles at a fixed resolution picked once at Add time; later quality changes are
    /// not followed.
    /// </summary>
    public class BodyBundleQueueManual : BundleLoader.LoaderQueue {

        public BodyBundleQueueManual(object _caller, Action _onLoad) : base(_caller, _onLoad) {
        }

        public void Add(string baseName, int resolution) {

            // Creates the loader so it can be added to the base queue.
            BodyBundleSource bundle = Singleton<BodyBundleLoader>.Instance.GetBodyBundle(baseName, resolution, true);
            base.Add(bundle.loader);
        }
    }

    /// <summary>
    /// Queue that tracks base names through the shared BodyBundleAuto managers, so resolution
    /// follows the quality setting.
    /// </summary>
    public class BodyBundleQueueAuto : BundleLoader.LoaderQueue {

        /// <summary>
        /// When set, Load calls onLoad at once if every base name already has some loaded
        /// resolution.
        /// </summary>
        public bool callOnLoadForOtherResolutions = true;
        private List<BodyBundleAuto> bundles = new List<BodyBundleAuto>();

        public BodyBundleQueueAuto(object _caller, Action _onLoad) : base(_caller, _onLoad) {
        }

        public override void Clear() {
            base.Clear();
            bundles.Clear();
        }

        /// <summary>
        /// Returns false when no source exists for the base name; adding a name twice stores the
        /// same shared manager twice.
        /// </summary>
        public bool Add(string baseName) {

            BodyBundleAuto bundle = Singleton<BodyBundleLoader>.Instance.GetBodyBundleAuto(baseName);
            if (bundle == null) { return false; }

            bundles.Add(bundle);
            return true;
        }

        /// <summary>
        /// Raw loaders are refused; only base names go through Add(string).
        /// </summary>
        public override BundleLoader.Loader Add(string filePath, BundleLoader.BundleSource.Source source, int version = 1, uint crc = 0) {
            Debug.LogError("Not Available for BodyBundleQueueAuto");
            return null;
        }

        public override void Add(BundleLoader.Loader loader) {
            Debug.LogError("Not Available for BodyBundleQueueAuto");
        }

        /// <summary>
        /// The early onLoad does not wait for the preferred resolution. Every manager is then
        /// loaded with this queue's caller, so one registration per manager stands for the whole
        /// queue.
        /// </summary>
        public override void Load() {

            if (callOnLoadForOtherResolutions && onLoad != null) {

                bool loaded = true;
                foreach (BodyBundleAuto bundleAuto in bundles) {
                    if (!Singleton<BodyBundleLoader>.Instance.HasBundleLoaded(bundleAuto.baseName)) { loaded = false; break; }
                }

                if (loaded) { onLoad(); }
            }

            for (int i = 0; i < bundles.Count; i++) {
                bundles[i].Load(caller, CheckLoaded);
            }
        }

        public override bool IsFinished() {

            for (int i = 0; i < bundles.Count; i++) {
                if (!bundles[i].IsFinished()) { return false; }
            }

            return true;
        }

        /// <summary>
        /// Weights by file size only when every assigned bundle has a known size. Example: 30 and
        /// 10 with progress 1 and 0.5 gives 35 / 40 = 0.875. Otherwise it takes the plain mean,
        /// here (1 + 0.5) / 2 = 0.75, with both sizes left at 0. Managers without a bundle are
        /// skipped, and nothing to measure reports 1.
        /// </summary>
        public override float GetProgress(out float totalSize, out float loadedSize) {

            totalSize = 0;
            loadedSize = 0;

            if (bundles.Count == 0) { return 1; }
            
            bool saveSize = true;

			for (int i = 0; i < bundles.Count; i++) {
                if (bundles[i].bundle == null) { continue; }

                if (bundles[i].bundle.fileSize <= 0) {
                    saveSize = false;
                    break;
                }
            }

			if (saveSize) {

                for (int i = 0; i < bundles.Count; i++) {
                    if (bundles[i].bundle == null) { continue; }

                    totalSize += bundles[i].bundle.fileSize;
                    loadedSize += bundles[i].bundle.fileSize * bundles[i].bundle.loader.progress;
                }

                if (totalSize == 0) {
                    return 1;
                }
                else {
                    return loadedSize / totalSize;
                }
            }
            else {

                int counter = 0;
                float progress = 0;

                for (int i = 0; i < bundles.Count; i++) {
                    if (bundles[i].bundle == null) { continue; }

                    counter++;
                    progress += 1f * bundles[i].bundle.loader.progress;
                }

                if (counter == 0) {
                    return 1;
                }
                else {
                    return progress / counter;
                }
            }
        }

        /// <summary>
        /// Removes only this queue's caller; managers still used by other callers keep their
        /// bundles.
        /// </summary>
        public override void Unload() {

            for (int i = 0; i < bundles.Count; i++) {
                bundles[i].Unload(caller);
            }
        }

        public override void ClearOnLoad() {

            onLoad = null;

            for (int i = 0; i < bundles.Count; i++) {
                bundles[i].ClearOnLoad(caller);
            }
        }

        /// <summary>
        /// Counts only managers whose current bundle's loader reports Failed.
        /// </summary>
        public override int GetFailedCount() {

            int counter = 0;
            for (int i = 0; i < bundles.Count; i++) {
                if (bundles[i].bundle != null 
                    && bundles[i].bundle.loader != null 
                    && bundles[i].bundle.loader.status == BundleLoader.Loader.Status.Failed) {
                    counter++;
                }
            }
            return counter;
        }

        public override bool HasLoaders() {
            return (this.bundles != null && this.bundles.Count > 0);
        }

        public override int LoadersCount() {
            if (this.bundles == null) { return 0; }
            else { return this.bundles.Count; }
        }

        /// <summary>
        /// First manager with the base name; null when the queue does not hold it.
        /// </summary>
        public Texture GetTex1(string baseName, string texName) {
            BodyBundleAuto bundleAuto = null;
            for (int i = 0; i < bundles.Count; i++) {
                if (bundles[i].baseName == baseName) {
                    bundleAuto = bundles[i];
                    break;
                }
            }
            if (bundleAuto != null) {
                return bundleAuto.GetTex1(texName);
            }
            return null;
        }

        public Texture[] GetTex6(string baseName, Tex6.Type type) {
            BodyBundleAuto bundleAuto = null;
            for (int i = 0; i < bundles.Count; i++) {
                if (bundles[i].baseName == baseName) {
                    bundleAuto = bundles[i];
                    break;
                }
            }
            if (bundleAuto != null) {
                return bundleAuto.GetTex6(type);
            }
            return null;
        }
    }

    #endregion

    #region PUBLIC

    /// <summary>
    /// All known bundle files; one base name may appear at several resolutions.
    /// </summary>
    public List<BodyBundleSource> bundleSources = new List<BodyBundleSource>();

    /// <summary>
    /// One manager per base name, created on first request and kept for reuse.
    /// </summary>
    public List<BodyBundleAuto> bodyBundles = new List<BodyBundleAuto>();

    // Public Functions

    public BodyBundleSource GetBodyBundle(string baseName, int preferredResolution, bool createLoader) {

        // Picks the largest resolution not above the preferred one. If none exists, it takes the
        // smallest available. For example, from 512, 1024 and 2048 a preference of 1536 gives 1024
        // and a preference of 256 gives 512. An unknown base name logs an error and returns null.
        BodyBundleSource bundle = null;

        foreach (BodyBundleSource _bundle in bundleSources) {

            if (_bundle.baseName == baseName && _bundle.resolution <= preferredResolution) {
                if (bundle == null || bundle.resolution < _bundle.resolution) {
                    bundle = _bundle;
                }
            }
        }
        if (bundle == null) {
            foreach (BodyBundleSource _bundle in bundleSources) {

                if (_bundle.baseName == baseName) {
                    if (bundle == null || bundle.resolution > _bundle.resolution) {
                        bundle = _bundle;
                    }
                }
            }
        }


        if (bundle == null) {
            Debug.LogError("No Body Bundle found for baseName[" + baseName + "]");
        }

        if (createLoader && bundle != null) {
            bundle.CreateLoader();
        }

        return bundle;
    }

    /// <summary>
    /// Returns the cached manager, or null when no source has the base name, so no manager exists
    /// without a bundle behind it.
    /// </summary>
    public BodyBundleAuto GetBodyBundleAuto(string baseName) {

        foreach (BodyBundleAuto bundle in bodyBundles) {
            if (bundle.baseName == baseName) { return bundle; }
        }

        if (!HasBundle(baseName)) { return null; }

        BodyBundleAuto bundleAuto = new BodyBundleAuto(baseName);

        bodyBundles.Add(bundleAuto);

        return bundleAuto;
    }

    public bool HasBundle(string baseName) {
        foreach (BodyBundleSource bundle in bundleSources) {
            if (bundle.baseName == baseName) { return true; }
        }

        return false;
    }

    /// <summary>
    /// True if any resolution of the base name is loaded.
    /// </summary>
    public bool HasBundleLoaded(string baseName) {
        foreach (BodyBundleSource bundle in bundleSources) {
            if (bundle.baseName == baseName && bundle.loaded) { return true; }
        }

        return false;
    }

    /// <summary>
    /// Largest loaded preload bundle at or below the current setting; unlike GetBodyBundle it never
    /// falls back to a larger one and may return null.
    /// </summary>
    public BodyBundleSource GetBodyBundlePreloaded(string baseName) {

        int resolution = Singleton<TextureQuality>.Instance.resolution.v;
        BodyBundleSource bundle = null;

        foreach (BodyBundleSource _bundle in bundleSources) {

            if (_bundle.baseName == baseName && _bundle.loaded 
                && _bundle.loader.isPreload && _bundle.resolution <= resolution) {

                if (bundle == null || bundle.resolution < _bundle.resolution) {
                    bundle = _bundle;
                }
            }
        }

        return bundle;
    }

    /// <summary>
    /// Only logs an error for each cloud or homepage source; no source is changed.
    /// </summary>
    public void UpdateWebSourceIfLocalFileExists() {
        if (!Application.isPlaying) {
            Debug.LogError("Function BodyBundleLoader.UpdateWebSourceIfLocalFileExists() can be executed only in play mode");
            return;
        }

        foreach (BodyBundleSource loader in bundleSources) {

            switch (loader.source) {
                case BundleLoader.BundleSource.Source.DownloadFromCloud:
                case BundleLoader.BundleSource.Source.DownloadFromHomepage:
                    Debug.LogError("Only Mobile and WebGL platform is allowed to download asset bundles from cloud or web. Other platforms should have asset bundles placed inside StreamingAssets");
                    break;
            }
        }
    }

    public void RemoveWebSources() {

        if (!Application.isPlaying) {
            Debug.LogError("Function BodyBundleLoader.RemoveWebSources() can be executed only in play mode");
            return;
        }

        // Walks backward so RemoveAt does not shift entries that are still to be checked.
        for (int i = bundleSources.Count - 1; i >= 0; i--) {

            if (bundleSources[i].source == BundleLoader.BundleSource.Source.DownloadFromCloud || bundleSources[i].source == BundleLoader.BundleSource.Source.DownloadFromHomepage) {

                bundleSources.RemoveAt(i);
            }
        }
    }

    #endregion
}
