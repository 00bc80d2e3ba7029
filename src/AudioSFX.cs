/*
 * Plays short UI sound effects taken from the first SFX bundle source of the shared
 * AudioBundleLoader. InitAndLoad starts the bundle load. When it completes, LoadFinished looks up
 * clips by name, creates a child GameObject with a SoundControl for each sound type that has a
 * clip, and applies saved volume and mute. Play only queues a request with a priority; LateUpdate
 * then plays the single highest-priority queued sound each frame and clears the rest. Nothing is
 * queued or played until SetEnabled is called.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using com.kleberswf.lib.core;

public class AudioSFX : MonoBehaviour
{
	public enum SoundType
	{
		ButtonOver,
		ButtonOut,
		ButtonClick,
		ButtonClickDisabled,
		WindowOpen,
		WindowClose,
		Notification,
		SwipeIn
	}
	static string PrefKey_Volume = "sfx_volume";
    static string PrefKey_Mute = "sfx_mute";
    float _volume = 1f;

    /// <summary>
    /// A higher number wins in LateUpdate; for example, a click (21) beats a hover (11) requested
    /// in the same frame.
    /// </summary>
    public static int SoundPriorityButtonOut = 10;
    public static int SoundPriorityButtonOver = 11;
    public static int SoundPriorityButtonClickDisabled = 20;
    public static int SoundPriorityButtonClick = 21;
    public static int SoundPriorityWindowClose = 30;
    public static int SoundPriorityWindowOpen = 31;
    public static int SoundPriorityNotification = 40;

    [Header("References")]
    public AudioClip clip_buttonOver;
    public AudioClip clip_buttonClick;
	public AudioClip clip_buttonClickDisabled;
	public AudioClip clip_windowOpen;
	public AudioClip clip_windowClose;
    public AudioClip clip_notification;

    /// <summary>
    /// Holds only the types that got a clip in LoadFinished. SwipeIn is never created there, so
    /// Play ignores it.
    /// </summary>
    public Dictionary<SoundType, SoundControl> sounds;

	/// <summary>
	/// A child component that owns its own AudioSource. Its play flag and priority form the pending
	/// request read by LateUpdate.
	/// </summary>
	public class SoundControl : MonoBehaviour
	{
		public SoundType type;
		public AudioSource source;
		public bool play;
		public int priority = 1;
		float pitchMin = 1f;
		float pitchMax = 1f;
		float volMin = 1f;
		float volMax = 1f;
		/// <summary>
		/// Time.time of the last play; starting at -1 means the first request is never throttled.
		/// </summary>
		public float timeLast = -1f;

		public void Init(AudioClip clip)
		{
            source = this.gameObject.AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.loop = false;
            source.clip = clip;
        }

        public void SetRanges (float pitchMin, float pitchMax, float volMin, float volMax)
        {
			this.pitchMin = pitchMin;
			this.pitchMax = pitchMax;
			this.volMin = volMin;
			this.volMax = volMax;
		}

        /// <summary>
        /// Picks a random pitch for each play and a random volume scale, which PlayOneShot
        /// multiplies with the source volume set by the outer component.
        /// </summary>
        public void Play()
        {
            timeLast = Time.time;
			source.pitch = UnityEngine.Random.Range (pitchMin, pitchMax);
			source.PlayOneShot (source.clip, UnityEngine.Random.Range (volMin, volMax));
		}
	}

	bool initDone;

	public void InitAndLoad()
	{
		if (initDone)
			return;
		initDone = true;

        if (Singleton<AudioBundleLoader>.Instance.sourcesSFX == null || Singleton<AudioBundleLoader>.Instance.sourcesSFX.Count == 0)
        {
            Debug.Log("Loading SFX Failed - No Bundle Source Found");
            return;
		}

        // Only the first SFX source is used.
        bundleSource = Singleton<AudioBundleLoader>.Instance.sourcesSFX[0];
        bundleSource.CreateLoader();
        bundleSource.loader.Load(this, LoadFinished);
    }

    public AudioBundleLoader.AudioBundleSource bundleSource;
    bool _enabled;
    bool _mute;
    public void SetEnabled()
	{
		_enabled = true;
	}

	void LoadFinished()
	{
        clip_buttonOver = bundleSource.SearchInClips("button_over");
        clip_buttonClick = bundleSource.SearchInClips("button_click");
        clip_buttonClickDisabled = bundleSource.SearchInClips("button_click_disabled");
        clip_windowOpen = bundleSource.SearchInClips("window_open");
        clip_windowClose = bundleSource.SearchInClips("window_close");
        clip_notification = bundleSource.SearchInClips("notification");

        sounds = new Dictionary<SoundType, SoundControl>();
        // ButtonOut reuses the hover clip at pitch 0.5–0.6 and volume 0.2–0.3, which sets it apart
        // from ButtonOver.
        CreateSoundControl(SoundType.ButtonOver, clip_buttonOver, 0.9f, 1.0f, 0.4f, 0.6f);
        CreateSoundControl(SoundType.ButtonOut, clip_buttonOver, 0.5f, 0.6f, 0.2f, 0.3f);
        CreateSoundControl(SoundType.ButtonClick, clip_buttonClick, 1.0f, 1.0f, 0.9f, 1.0f);
        CreateSoundControl(SoundType.ButtonClickDisabled, clip_buttonClickDisabled, 1f, 1f, 0.9f, 1f);
        CreateSoundControl(SoundType.WindowOpen, clip_windowOpen, 1f, 1f, 0.3f, 0.4f);
        CreateSoundControl(SoundType.WindowClose, clip_windowClose, 1f, 1f, 0.3f, 0.4f);
        CreateSoundControl(SoundType.Notification, clip_notification, 1f, 1f, 0.9f, 1f);

        LoadPrefs();
    }

    public bool hasContent { get { return bundleSource != null; } }

    /// <summary>
    /// Missing keys fall back to volume 1 and unmuted.
    /// </summary>
    void LoadPrefs()
    {
        if (PlayerPrefs.HasKey(PrefKey_Volume))
            _volume = PlayerPrefs.GetFloat(PrefKey_Volume);
        else
            _volume = 1f;

        if (PlayerPrefs.HasKey(PrefKey_Mute))
            _mute = PlayerPrefs.GetInt(PrefKey_Mute) == 1 ? true : false;
        else
            _mute = false;

        UpdateSourceVolume();
    }
    public void SavePrefVolume()
    {
        PlayerPrefs.SetFloat(PrefKey_Volume, _volume);
    }
    public void SavePrefMute()
    {
        PlayerPrefs.SetInt(PrefKey_Mute, _mute ? 1 : 0);
    }
    public void SavePrefsAll()
    {
        SavePrefVolume();
        SavePrefMute();
    }
    public void ClearPrefsAll()
    {
        PlayerPrefs.DeleteKey(PrefKey_Volume);
        PlayerPrefs.DeleteKey(PrefKey_Mute);
    }

    public bool loadFinished
    {
        get
        {
            if (bundleSource == null || bundleSource.loader == null) return true;
            return bundleSource.loader.finished;
        }
    }

    public float GetLoadProgress()
    {
        if(bundleSource == null || bundleSource.loader == null)
        {
            return 1f;
        }
        return bundleSource.loader.progress;
    }
    public float GetLoadProgress(out float totalSize)
    {
        totalSize = 0f;

        if (bundleSource == null || bundleSource.loader == null)
        {
            return 1f;
        }
        
        totalSize = bundleSource.loader.fileSize;

        return bundleSource.loader.progress;
    }


    /// <summary>
    /// A null clip means no control and no dictionary entry for that type. Adding the same type
    /// twice would throw from Dictionary.Add.
    /// </summary>
    void CreateSoundControl(SoundType type,
        AudioClip clip,
        float pitchMin = 1f,
        float pitchMax = 1f,
        float volMin = 1f,
        float volMax = 1f)
    {
        if (clip == null)
            return;

        SoundControl sc = null;
        GameObject go = new GameObject(type.ToString());
        go.transform.SetParent(transform, false);
        sc = go.AddComponent<SoundControl>();
        sc.type = type;
        sc.Init(clip);
        sc.SetRanges(pitchMin, pitchMax, volMin, volMax);
        sounds.Add(type, sc);
    }

    public float volume
    {
        get
        {
            return _volume;
        }
        set
        {
            if (_volume == value)
                return;
            _volume = value;
            UpdateSourceVolume();
            SavePrefVolume();
        }
    }
    public bool mute
    {
        get { return _mute; }
        set
        {
            if (_mute == value)
                return;
            _mute = value;
            UpdateSourceVolume();
            SavePrefMute();
        }
    }

    /// <summary>
    /// Does nothing before LoadFinished builds sounds; LoadPrefs applies the values once they
    /// exist.
    /// </summary>
    void UpdateSourceVolume()
    {
        if(sounds != null)
        {
            foreach (SoundControl sc in sounds.Values)
            {
                sc.source.volume = _mute ? 0f : _volume;
            }
        }
    }

    public void Play(SoundType type, int priority, UnityEngine.Object callerCheck)
	{
		if (sounds == null || !sounds.ContainsKey (type) || sounds [type].source == null || !_enabled)
			return;
		SoundControl sc = sounds [type];
        // Drops repeats of the same type within 0.075 s; for example, if the last play was at
        // 10.00, a request at 10.05 is ignored.
        if (sc.timeLast > (Time.time - 0.075f))
            return;

        // Several requests for one type before LateUpdate merge into one, keeping the highest
        // priority.
        if (!sc.play)
        {
            sc.play = true;
            sc.priority = priority;
        }
        else
        {
            if (sc.priority < priority)
                sc.priority = priority;
        }
	}

    public void ClearPlay()
    {
        if(sounds != null)
        {
            foreach (SoundControl sc in sounds.Values)
            {
                sc.play = false;
            }
        }
    }

	List<SoundControl> playList = new List<SoundControl> ();
	/// <summary>
	/// Sorts the queued sounds by descending priority, plays only the first, then clears every
	/// flag, so lower-priority requests from the same frame are dropped rather than delayed.
	/// </summary>
	void LateUpdate()
	{
		if (sounds == null || !_enabled)
			return;

		playList.Clear ();
		foreach (SoundControl sc in sounds.Values)
		{
			if (sc.play) 
			{
				playList.Add (sc);
			}
		}
		if (playList.Count > 0)
        {
            playList.Sort((SoundControl s1, SoundControl s2) =>
            {
                return s2.priority.CompareTo(s1.priority);
            });
			playList [0].Play ();
			ClearPlay ();
		}
	}
}
