using System.Collections.Generic;
using System.IO;
using UnityEngine;
using com.kleberswf.lib.core;

// The audio bundles: songs (a bundle a song, its clip first) and the sound effects (one bundle of named clips),
// loaded through BundleLoader like the body bundles.
[Prefab("AudioBundleLoader", true)]
public class AudioBundleLoader : Singleton<AudioBundleLoader>
{
    public const string PathMusic = "Audio/Music";
    public const string PathSFX = "Audio/SFX";
    const string PostFix = "_mac.bundle";

    [System.Serializable]
    public class AudioBundleSource : BundleLoader.BundleSource
    {
        public string baseName;

        [System.NonSerialized]
        public AudioClip[] clips = new AudioClip[0];

        public AudioBundleSource(string _filePath, long _fileSizeBytes = 0, Source _source = Source.Default) : base(_filePath, _fileSizeBytes, _source)
        {
            baseName = fileName;
            if (baseName.EndsWith(PostFix)) baseName = baseName.Remove(baseName.Length - PostFix.Length);
            else if (baseName.EndsWith(".bundle")) baseName = baseName.Remove(baseName.Length - ".bundle".Length);
        }

        public AudioClip SearchInClips(string clipName)
        {
            foreach (AudioClip clip in clips)
            {
                if (clip != null && clip.name == clipName) return clip;
            }
            return null;
        }

        protected override void ProccessAssets(BundleLoader.Loader _loader)
        {
            base.ProccessAssets(_loader);
            List<AudioClip> list = new List<AudioClip>();
            if (loader.assets != null)
            {
                foreach (Object asset in loader.assets)
                {
                    if (asset is AudioClip) list.Add((AudioClip)asset);
                }
            }
            clips = list.ToArray();
        }

        protected override void ProcessClearComplete(BundleLoader.Loader _loader)
        {
            base.ProcessClearComplete(_loader);
            clips = new AudioClip[0];
        }
    }

    // set in the inspector; left empty, the bundles found in StreamingAssets under Audio/Music and Audio/SFX
    public List<AudioBundleSource> sourcesMusic = new List<AudioBundleSource>();
    public List<AudioBundleSource> sourcesSFX = new List<AudioBundleSource>();

    void Awake()
    {
        if (sourcesMusic.Count == 0) sourcesMusic = FindSources(PathMusic);
        if (sourcesSFX.Count == 0) sourcesSFX = FindSources(PathSFX);
    }

    static List<AudioBundleSource> FindSources(string folder)
    {
        List<AudioBundleSource> sources = new List<AudioBundleSource>();
        string path = Path.Combine(Application.streamingAssetsPath, folder);
        if (!Directory.Exists(path)) return sources;
        string[] files = Directory.GetFiles(path, "*.bundle");
        System.Array.Sort(files, System.StringComparer.Ordinal);
        foreach (string file in files)
        {
            sources.Add(new AudioBundleSource(folder + "/" + Path.GetFileName(file), new FileInfo(file).Length, BundleLoader.BundleSource.Source.StreamingAssets));
        }
        return sources;
    }
}
