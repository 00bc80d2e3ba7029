using UnityEngine;
using com.kleberswf.lib.core;

// The app's audio: the music player and the sound effects, each on a child object of its own.
[Prefab("AudioManager", true)]
public class AudioManager : Singleton<AudioManager>
{
    public AudioMusic music;
    public AudioSFX sfx;

    void Awake()
    {
        if (music == null)
        {
            GameObject go = new GameObject("Music");
            go.transform.SetParent(transform, false);
            music = go.AddComponent<AudioMusic>();
        }
        if (sfx == null)
        {
            GameObject go = new GameObject("SFX");
            go.transform.SetParent(transform, false);
            sfx = go.AddComponent<AudioSFX>();
        }
    }

    public bool hasContent { get { return music.hasContent || sfx.hasContent; } }

    // muted when everything that has content is muted
    public bool mute { get { return (!music.hasContent || music.mute) && (!sfx.hasContent || sfx.mute); } }

    public void InitAndLoad()
    {
        music.InitAndLoadFirst();
        sfx.InitAndLoad();
    }

    public void SetEnabled()
    {
        music.SetEnabled();
        sfx.SetEnabled();
    }
}
