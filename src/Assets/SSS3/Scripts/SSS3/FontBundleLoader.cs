/*
 * Loads an extra font bundle for a language, matching the bundle's language code to I2's language
 * codes. FontBundleAuto holds at most one current bundle and one pending bundle, and acts as the
 * caller of each loader's Load and Unload. PreloadAndChange sets the language only after the
 * pending bundle loads, or at once when no bundle or the current one serves it. onFinish fires
 * after each change, failure or cancel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using com.kleberswf.lib.core;

// The fonts that some languages need beyond the shipped ones, a bundle a language code (<code>_mac.bundle),
// loaded through BundleLoader: the current language's bundle is kept loaded, and a language changes only once its fonts are in.
// The list is the prefab's (the player's Host fills it from StreamingAssets).
[Prefab("FontBundleLoader", true)]
public class FontBundleLoader : Singleton<FontBundleLoader> {
    [Serializable]
    public class FontBundleSource : BundleLoader.BundleSource {
        public string languageCode;

        public FontBundleSource(string _filePath, long _fileSizeBytes = 0, Source _source = Source.Default) : base(_filePath, _fileSizeBytes, _source) {
            // The code is the file name without "_mac.bundle", so "ja_mac.bundle" becomes "ja".
            languageCode = global::BundleSource.NameWithoutPostFix(fileName);
        }

        public bool IsFor(string code) {
            if (string.IsNullOrEmpty(code)) return false;
            // "ja" matches "ja" and "ja-JP" but not "jav". An empty or null code matches nothing.
            return code == languageCode || code.StartsWith(languageCode + "-");
        }
    }

    [Serializable]
    public class FontBundleAuto {
        public Action onFinish;

        [NonSerialized]
        public FontBundleSource current;
        [NonSerialized]
        public FontBundleSource pending;
        string pendingLanguage;

        /// <summary>
        /// Finished means nothing is pending and the current bundle, if any, has loaded.
        /// </summary>
        public bool loadFinished { get { return pending == null && (current == null || current.finished); } }

        // loads the fonts of the current language
        public void LoadCurrent() {
            FontBundleSource source = Singleton<FontBundleLoader>.Instance.GetSource(I2.Loc.LocalizationManager.CurrentLanguageCode);
            // The same bundle is not loaded twice. A switch releases the old bundle before loading
            // the new one.
            if (source == current) return;
            if (current != null) current.loader.Unload(this);
            current = source;
            if (current == null) return;
            current.CreateLoader();
            current.loader.Load(this);
        }

        // loads the fonts of the language, then changes to it; onFinish when done
        public void PreloadAndChange(string language) {
            // An earlier pending request is released first, so only the latest call can change the
            // language.
            ClearPending();
            FontBundleSource source = Singleton<FontBundleLoader>.Instance.GetSource(GetLanguageCode(language));
            // A language with no bundle changes at once. Change then releases the current bundle
            // and leaves none.
            if (source == null || source == current) {
                Change(source, language);
                return;
            }
            pending = source;
            pendingLanguage = language;
            pending.CreateLoader();
            pending.loader.Load(this, OnPendingLoad);
        }

        // gives up the pending change: the language stays
        public void CancelPreload() {
            if (pending == null) return;
            ClearPending();
            if (onFinish != null) onFinish();
        }

        void OnPendingLoad() {
            // A load callback arriving after a cancel or a newer request finds nothing pending and
            // does nothing.
            if (pending == null) return;
            FontBundleSource source = pending;
            string language = pendingLanguage;
            pending = null;
            pendingLanguage = null;
            if (source.loaded) {
                Change(source, language);
                return;
            }
            // On failure the language is kept, the bundle released and onFinish still called.
            Debug.LogError("fonts for language [" + language + "] failed to load");
            source.loader.Unload(this);
            if (onFinish != null) onFinish();
        }

        void Change(FontBundleSource source, string language) {
            if (current != source) {
                if (current != null) current.loader.Unload(this);
                current = source;
            }
            // The current bundle is updated before the language is set.
            I2.Loc.LocalizationManager.CurrentLanguage = language;
            if (onFinish != null) onFinish();
        }

        void ClearPending() {
            // The current bundle is never released here, even if it is also the pending one.
            if (pending != null && pending != current) pending.loader.Unload(this);
            pending = null;
            pendingLanguage = null;
        }

        static string GetLanguageCode(string language) {
            foreach (I2.Loc.LanguageSourceData source in I2.Loc.LocalizationManager.Sources) {
                int index = source.languages.IndexOf(language);
                // The first source that lists the language name gives the code at the same index.
                // An unknown name gives "", which GetSource matches to no bundle.
                if (index >= 0) return source.codes[index];
            }
            return "";
        }
    }

    public List<FontBundleSource> sources = new List<FontBundleSource>();
    public FontBundleAuto auto = new FontBundleAuto();

    public FontBundleSource GetSource(string languageCode) {
        foreach (FontBundleSource source in sources) {
            // The first match in list order wins, so a "ja" bundle listed before a "ja-JP" one
            // serves "ja-JP" too.
            if (source.IsFor(languageCode)) return source;
        }
        return null;
    }
}
