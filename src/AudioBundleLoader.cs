using System.Collections.Generic;
using UnityEngine;
using com.kleberswf.lib.core;

// The audio bundles: songs (a bundle a song, its clip first) and the sound effects (one bundle of named clips),
// loaded through BundleLoader like the body bundles. The lists are the prefab's (the player's Host fills them from StreamingAssets).
[Prefab("AudioBundleLoader", true)]
public class AudioBundleLoader : Singleton<AudioBundleLoader>
{
    [System.Serializable]
    public class AudioBundleSource : BundleLoader.BundleSource
    {
        public string baseName;

        [System.NonSerialized]
        public AudioClip[] clips = new AudioClip[0];

        public AudioBundleSource(string _filePath, long _fileSizeBytes = 0, Source _source = Source.Default) : base(_filePath, _fileSizeBytes, _source)
        {
            baseName = global::BundleSource.NameWithoutPostFix(fileName);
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

    public List<AudioBundleSource> sourcesMusic = new List<AudioBundleSource>();
    public List<AudioBundleSource> sourcesSFX = new List<AudioBundleSource>();
}
