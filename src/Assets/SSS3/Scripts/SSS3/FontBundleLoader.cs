using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using com.kleberswf.lib.core;

// The fonts that some languages need beyond the shipped ones, a bundle a language code (Fonts/<code>_mac.bundle),
// loaded through BundleLoader: the current language's bundle is kept loaded, and a language changes only once its fonts are in.
[Prefab("FontBundleLoader", true)]
public class FontBundleLoader : Singleton<FontBundleLoader>
{
    public const string PathFonts = "Fonts";
    const string PostFix = "_mac.bundle";

    [Serializable]
    public class FontBundleSource : BundleLoader.BundleSource
    {
        public string languageCode;

        [NonSerialized]
        public Font[] fonts = new Font[0];

        public FontBundleSource(string _filePath, long _fileSizeBytes = 0, Source _source = Source.Default) : base(_filePath, _fileSizeBytes, _source)
        {
            languageCode = fileName;
            if (languageCode.EndsWith(PostFix)) languageCode = languageCode.Remove(languageCode.Length - PostFix.Length);
            else if (languageCode.EndsWith(".bundle")) languageCode = languageCode.Remove(languageCode.Length - ".bundle".Length);
        }

        public bool IsFor(string code)
        {
            if (string.IsNullOrEmpty(code)) return false;
            return code == languageCode || code.StartsWith(languageCode + "-");
        }

        protected override void ProccessAssets(BundleLoader.Loader _loader)
        {
            base.ProccessAssets(_loader);
            List<Font> list = new List<Font>();
            if (loader.assets != null)
            {
                foreach (UnityEngine.Object asset in loader.assets)
                {
                    if (asset is Font) list.Add((Font)asset);
                }
            }
            fonts = list.ToArray();
        }

        protected override void ProcessClearComplete(BundleLoader.Loader _loader)
        {
            base.ProcessClearComplete(_loader);
            fonts = new Font[0];
        }
    }

    [Serializable]
    public class FontBundleAuto
    {
        public Action onFinish;

        [NonSerialized]
        public FontBundleSource current;
        [NonSerialized]
        public FontBundleSource pending;
        string pendingLanguage;

        public bool loadFinished { get { return pending == null && (current == null || current.finished); } }

        // loads the fonts of the current language
        public void LoadCurrent()
        {
            FontBundleSource source = Singleton<FontBundleLoader>.Instance.GetSource(I2.Loc.LocalizationManager.CurrentLanguageCode);
            if (source == current) return;
            if (current != null) current.loader.Unload(this);
            current = source;
            if (current == null) return;
            current.CreateLoader();
            current.loader.Load(this);
        }

        // loads the fonts of the language, then changes to it; onFinish when done
        public void PreloadAndChange(string language)
        {
            ClearPending();
            FontBundleSource source = Singleton<FontBundleLoader>.Instance.GetSource(GetLanguageCode(language));
            if (source == null || source == current)
            {
                Change(source, language);
                return;
            }
            pending = source;
            pendingLanguage = language;
            pending.CreateLoader();
            pending.loader.Load(this, OnPendingLoad);
        }

        // gives up the pending change: the language stays
        public void CancelPreload()
        {
            if (pending == null) return;
            ClearPending();
            if (onFinish != null) onFinish();
        }

        void OnPendingLoad()
        {
            if (pending == null) return;
            FontBundleSource source = pending;
            string language = pendingLanguage;
            pending = null;
            pendingLanguage = null;
            if (source.loaded)
            {
                Change(source, language);
                return;
            }
            Debug.LogError("fonts for language [" + language + "] failed to load");
            source.loader.Unload(this);
            if (onFinish != null) onFinish();
        }

        void Change(FontBundleSource source, string language)
        {
            if (current != source)
            {
                if (current != null) current.loader.Unload(this);
                current = source;
            }
            I2.Loc.LocalizationManager.CurrentLanguage = language;
            if (onFinish != null) onFinish();
        }

        void ClearPending()
        {
            if (pending != null && pending != current) pending.loader.Unload(this);
            pending = null;
            pendingLanguage = null;
        }

        static string GetLanguageCode(string language)
        {
            foreach (I2.Loc.LanguageSourceData source in I2.Loc.LocalizationManager.Sources)
            {
                int index = source.languages.IndexOf(language);
                if (index >= 0) return source.codes[index];
            }
            return "";
        }
    }

    // set in the inspector; left empty, the bundles found in StreamingAssets under Fonts
    public List<FontBundleSource> sources = new List<FontBundleSource>();
    public FontBundleAuto auto = new FontBundleAuto();

    void Awake()
    {
        if (sources.Count > 0) return;
        string path = Path.Combine(Application.streamingAssetsPath, PathFonts);
        if (!Directory.Exists(path)) return;
        string[] files = Directory.GetFiles(path, "*.bundle");
        Array.Sort(files, StringComparer.Ordinal);
        foreach (string file in files)
        {
            sources.Add(new FontBundleSource(PathFonts + "/" + Path.GetFileName(file), new FileInfo(file).Length, BundleLoader.BundleSource.Source.StreamingAssets));
        }
    }

    public FontBundleSource GetSource(string languageCode)
    {
        foreach (FontBundleSource source in sources)
        {
            if (source.IsFor(languageCode)) return source;
        }
        return null;
    }
}
