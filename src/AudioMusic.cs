/*
 * Manages background music on one AudioSource. It builds a playlist from the music bundle sources
 * of the shared AudioBundleLoader, loads each song's clip on demand, and drives play, pause, skip,
 * seek, looping and fades every frame. InitAndLoadFirst must run first: it fills songs with the
 * preferred entries and then the remaining sources, applies per-song loop and fade settings, and
 * reads PlayerPrefs to pick the current song and playing state. UpdatePlay, PlayNext, PlayPrev,
 * Replay and Update all return early until SetEnabled sets _enabled. Volume, mute, play state,
 * current song name and the disabled-song list are stored in PlayerPrefs under music_ keys.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using com.kleberswf.lib.core;
using TMPro;

[RequireComponent(typeof(AudioSource))]
public class AudioMusic : MonoBehaviour
{
    /// <summary>
    /// One playlist entry tied to one bundle source. clip and length stay empty until the loader
    /// calls LoadFinished, and onLoad reports back to the owner whether or not a clip was found.
    /// </summary>
    [Serializable]
    public class SongControl
    {
        public string title;
        public string titleSong;
        public string titleComposer;
        public string baseName;
        AudioBundleLoader.AudioBundleSource bundleSource;
        public AudioClip clip;
        /// <summary>
        /// Clip length in seconds for a single pass, or 0 until a clip is loaded.
        /// </summary>
        public float length;

        System.Action<SongControl> onLoad;

        public bool songEnabled = true;
        /// <summary>
        /// Number of passes through the clip before the song counts as finished; songProgress and
        /// Update measure total duration as length * loopCount.
        /// </summary>
        public int loopCount = 1;
        public bool enableVolumeFade = false;

        public SongControl(string _baseName, AudioBundleLoader.AudioBundleSource _bundleSource, System.Action<SongControl> _onLoad)
        {
            this.baseName = _baseName;
            this.bundleSource = _bundleSource;
            this.onLoad = _onLoad;
            // For a baseName such as "artist_-_song_name", the title becomes "Artist - Song Name",
            // which is then split at the first hyphen into titleComposer "Artist" and titleSong
            // "Song Name". Without a hyphen the whole title is the song and the composer is empty.
            this.title = GetTitleName(baseName);
            int iSplit = this.title.IndexOf("-");
            if(iSplit != -1)
            {
                this.titleSong = this.title.Substring(iSplit+1).Trim();
                this.titleComposer = this.title.Substring(0, iSplit).Trim();
            }
            else
            {
                this.titleSong = this.title;
                this.titleComposer = "";
            }
        }

        public static string GetTitleName(string name)
        {
            name = name.Replace("_", " ");
            name = UppercaseFirstCharInWord(name);
            return name;
        }

        /// <summary>
        /// Lowercases the whole string, then capitalizes index 0 and every character that follows a
        /// space, so "HELLO wORLD" becomes "Hello World". Letters after a hyphen or other
        /// punctuation stay lowercase.
        /// </summary>
        public static string UppercaseFirstCharInWord(string s)
        {
            char[] a = s.ToLower().ToCharArray();
            for (int i = 0; i < a.Length; i++)
            {
                a[i] = (i == 0 || a[i - 1] == ' ') ? char.ToUpper(a[i]) : a[i];
            }
            return new string(a);
        }

        /// <summary>
        /// Returns the first music source, in sourcesMusic order, whose fileName contains baseName
        /// as a substring. Returns null when the list is null or empty or when nothing matches.
        /// </summary>
        public static AudioBundleLoader.AudioBundleSource GetBundleSourceFromBaseName(string baseName)
        {
            if(Singleton<AudioBundleLoader>.Instance.sourcesMusic != null && Singleton<AudioBundleLoader>.Instance.sourcesMusic.Count > 0)
            {
                foreach(AudioBundleLoader.AudioBundleSource source in Singleton<AudioBundleLoader>.Instance.sourcesMusic)
                {
                    if(source.fileName.IndexOf(baseName) != -1)
                    {
                        return source;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The bundle source's loader is created before Load is called on it; the loader later
        /// calls LoadFinished.
        /// </summary>
        public void Load()
        {
            this.bundleSource.CreateLoader();
            this.bundleSource.loader.Load(this, LoadFinished);
        }

        /// <summary>
        /// Takes the first clip of the bundle. When there is none, clip stays null and onLoad still
        /// fires so the owner can drop the entry.
        /// </summary>
        public void LoadFinished()
        {
            if(this.bundleSource.loader.assets != null && this.bundleSource.clips.Length > 0)
            {
                this.clip = this.bundleSource.clips[0];
                this.length = clip.length;
            }
            onLoad(this);
        }

        /// <summary>
        /// Clearing clip makes the next UpdatePlay, PlayNext or PlaySongByBaseName call Load again.
        /// </summary>
        public void Unload()
        {
            this.clip = null;
            this.bundleSource.CreateLoader();
            this.bundleSource.loader.Unload(this);
        }

        /// <summary>
        /// Reports true whenever no loader is actively loading; only while loading does it defer to
        /// the loader's finished flag.
        /// </summary>
        public bool loadFinished
        {
            get
            {
                if (bundleSource.loader != null && bundleSource.loader.loading)
                {
                    return bundleSource.loader.finished;
                }
                return true;
            }
        }

        public float GetLoadProgress()
        {
            if (bundleSource.loader != null && bundleSource.loader.loading)
            {
                return bundleSource.loader.progress;
            }
            return 1f;
        }

        /// <summary>
        /// totalSize is set to the loader's fileSize only while it is loading and stays 0
        /// otherwise; the result is 1 when loading has finished or is not running.
        /// </summary>
        public float GetLoadProgress(out float totalSize)
        {
            totalSize = 0f;
            if (bundleSource.loader != null && bundleSource.loader.loading)
            {
                totalSize = bundleSource.loader.fileSize;

                if (bundleSource.loader.finished)
                {
                    return 1f;
                }
                else
                {
                    return bundleSource.loader.progress;
                }
            }

            return 1f;
        }
    }

    /// <summary>
    /// The currently selected song. GetNextSong and GetPrevSong locate it with IndexOf, so it is
    /// expected to be an element of songs.
    /// </summary>
    [NonSerialized]
    public SongControl song;
    /// <summary>
    /// Preferred-queue entries come first, then the remaining sources in loader order; a source
    /// whose baseName is already present is not added again.
    /// </summary>
    public List<SongControl> songs;
    bool initDone;
    /// <summary>
    /// Playback gate switched on only by SetEnabled.
    /// </summary>
    bool _enabled;
    AudioSource _source;
    bool _mute;

    public bool hasContent { get { return songs != null && songs.Count > 0; } }

    public void InitAndLoadFirst()
    {
        if (initDone) return;
        initDone = true;

        _source = GetComponent<AudioSource>();

        // With no music sources, this returns before LoadPrefs, so song stays null and every
        // playback call does nothing.
        if (Singleton<AudioBundleLoader>.Instance.sourcesMusic == null || Singleton<AudioBundleLoader>.Instance.sourcesMusic.Count == 0)
        {
            return;
        }

        if (songs == null)
        {
            songs = new List<SongControl>();
        }

        // A preferred name is added only if some source's fileName contains it, which places those
        // songs at the head of the playlist.
        foreach (string baseName in PrefferedSongQueue)
        {
            AudioBundleLoader.AudioBundleSource source = SongControl.GetBundleSourceFromBaseName(baseName);
            if (source != null)
            {
                songs.Add(new SongControl(baseName, source, OnSongLoad));
            }
        }

        foreach (AudioBundleLoader.AudioBundleSource source in Singleton<AudioBundleLoader>.Instance.sourcesMusic)
        {
            bool skip = false;
            foreach (SongControl s in songs)
            {
                if (s.baseName == source.baseName)
                {
                    skip = true;
                    break;
                }
            }
            if (skip) continue;

            songs.Add(new SongControl(source.baseName, source, OnSongLoad));
        }

        // A loop count of 3 also turns volume fading on for that entry, because SetSongLoopCount
        // enables fading whenever loopCount > 1.
        SetSongLoopCount("imphenzia_soundtrack_-_aura_of_the_alien_piano", 3);
        SetSongEnableVolumeFade("imphenzia_soundtrack_-_aura_of_the_alien", true);

        // Runs after the playlist is complete so that saved disabled flags can find their entries.
        LoadPrefs();
    }
    public static string[] PrefferedSongQueue = new string[] {
        "travis_fitzsimmons_-_painting_the_solar_system",
        "imphenzia_soundtrack_-_discovery_of_planet_x",
        "imphenzia_soundtrack_-_aura_of_the_alien_piano",
        "imphenzia_soundtrack_-_aura_of_the_alien",
        "imphenzia_soundtrack_-_leaving_the_outpost"
    };
    static string PrefKey_Volume = "music_volume";
    static string PrefKey_Mute = "music_mute";
    static string PrefKey_SongName = "music_songName";
    static string PrefKey_IsPlaying = "music_playing";
    static string PrefKey_DisabledSongs = "music_disabledSongs";
    /// <summary>
    /// Applies saved settings in order: disabled songs, volume, mute, then the source volume. It
    /// then picks the first enabled song as current, decides whether playback is wanted, and
    /// finally calls UpdatePlay.
    /// </summary>
    void LoadPrefs()
    {
        if (PlayerPrefs.HasKey(PrefKey_DisabledSongs))
        {
            // The stored list is "|"-separated baseNames; names that match no playlist entry are
            // ignored.
            string[] songs = PlayerPrefs.GetString(PrefKey_DisabledSongs).Split(new char[] { '|' });
            foreach (string song in songs)
            {
                SongControl s = GetSongByBaseName(song);
                if(s != null)
                {
                    s.songEnabled = false;
                }
            }
        }

        if (PlayerPrefs.HasKey(PrefKey_Volume))
            _volume = PlayerPrefs.GetFloat(PrefKey_Volume);

        if (PlayerPrefs.HasKey(PrefKey_Mute))
            _mute = PlayerPrefs.GetInt(PrefKey_Mute) == 1 ? true : false;

        UpdateSourceVolume();

        for (int i=0; i<this.songs.Count; i++)
        {
            if(this.songs[i].songEnabled)
            {
                this.song = this.songs[i];
                break;
            }
        }

        // When every song is disabled, the first entry becomes current but playing is switched
        // off, so nothing starts on its own.
        if (this.song == null)
        {
            if (songs.Count > 0)
                this.song = this.songs[0];
            this._isPlayingEnabled = false;
        }
        else if (PlayerPrefs.HasKey(PrefKey_IsPlaying))
        {
            this._isPlayingEnabled = PlayerPrefs.GetInt(PrefKey_IsPlaying) == 1 ? true : false;
        }
        else
        {
            this._isPlayingEnabled = true;
        }

        UpdatePlay();
    }

    /// <summary>
    /// Produces "a|b|c" with separators only between names, in playlist order.
    /// </summary>
    public void SavePrefDisabledList()
    {
        string disable = "";
        for(int i=0;i<songs.Count;i++)
        {
            if(!songs[i].songEnabled)
            {
                disable += ((!string.IsNullOrEmpty(disable)) ? "|" : "") + songs[i].baseName;
            }
        }
        PlayerPrefs.SetString(PrefKey_DisabledSongs, disable);
    }
    public void SavePrefVolume()
    {
        PlayerPrefs.SetFloat(PrefKey_Volume, _volume);
    }
    public void SavePrefMute()
    {
        PlayerPrefs.SetInt(PrefKey_Mute, _mute ? 1 : 0);
    }
    public void SavePrefSongName()
    {
        if (song != null)
            PlayerPrefs.SetString(PrefKey_SongName, song.baseName);
    }
    public void SavePrefIsPlaying()
    {
        PlayerPrefs.SetInt(PrefKey_IsPlaying, _isPlayingEnabled ? 1 : 0);
    }
    public void SavePrefsAll()
    {
        SavePrefDisabledList();
        SavePrefVolume();
        SavePrefMute();
        SavePrefSongName();
        SavePrefIsPlaying();
    }

    public void ClearPrefsAll()
    {
        PlayerPrefs.DeleteKey(PrefKey_Volume);
        PlayerPrefs.DeleteKey(PrefKey_Mute);
        PlayerPrefs.DeleteKey(PrefKey_SongName);
        PlayerPrefs.DeleteKey(PrefKey_IsPlaying);
        PlayerPrefs.DeleteKey(PrefKey_DisabledSongs);
    }

    public void SetEnabled()
    {
        this._enabled = true;
        UpdatePlay();
    }

    /// <summary>
    /// When songs is non-empty, LoadPrefs has already set song, so it can be read directly here.
    /// </summary>
    public bool loadFinished
    {
        get
        {
            if (this.songs == null || this.songs.Count == 0) return true;
            return this.song.loadFinished;
        }
    }

    public float GetLoadProgress()
    {
        if (this.song == null || this.loadFinished)
        {
            return 1f;
        }
        return song.GetLoadProgress();
    }

    public float GetLoadProgress(out float totalSize)
    {
        totalSize = 0f;
        if (this.songs == null || this.songs.Count == 0)
        {
            return 1f;
        }
        return song.GetLoadProgress(out totalSize);
    }

    /// <summary>
    /// Fade multiplier in the range 0..1, recomputed each frame by Update and multiplied into the
    /// source volume.
    /// </summary>
    float _volume = 1f;
    float _volumeFade = 1f;
    public AudioSource source
    {
        get
        {
            if (this._source == null)
            {
                _source = GetComponent<AudioSource>();
            }
            return this._source;
        }
    }
    public float volume
    {
        get
        {
            return _volume;
        }
        set
        {
            if (_volume == value) return;
            _volume = value;
            UpdateSourceVolume();
            SavePrefVolume();
        }
    }
    /// <summary>
    /// Besides storing the value, the setter calls UpdatePlay, so muting pauses the source and
    /// unmuting resumes it if playback is wanted.
    /// </summary>
    public bool mute {
        get { return _mute; }
        set
        {
            if (_mute == value) return;
            _mute = value;
            UpdateSourceVolume();
            SavePrefMute();
            UpdatePlay();
        }
    }
    /// <summary>
    /// Effective volume is 0 while muted, otherwise volume times fade; for example, volume 0.8 with
    /// fade 0.5 gives 0.4.
    /// </summary>
    void UpdateSourceVolume()
    {
        source.volume = _mute ? 0f : (_volume * this._volumeFade);
    }

    public bool isPlaying
    {
        get { return source.isPlaying; }
    }

    public bool isPlayingEnabled
    {
        get { return this._isPlayingEnabled; }
    }

    /// <summary>
    /// Position within the current pass of the clip only, not the total across loops.
    /// </summary>
    public float songTime
    {
        get { return source.time; }
        set
        {
            source.time = value;
        }
    }
    /// <summary>
    /// Elapsed seconds across all passes of the current song. Update advances it only while the
    /// source is playing, and Stop, Replay and clip changes reset it to 0.
    /// </summary>
    public float songTimeConter;
    /// <summary>
    /// Fraction of the full looped duration. For length 100, loopCount 3 and counter 150, progress
    /// is 150 / 300 = 0.5.
    /// </summary>
    public float songProgress
    {
        get
        {
            if (song != null && song.length != 0)
            {
                return songTimeConter / (song.length * song.loopCount);
            }
            else
                return 0f;
        }
        set
        {
            if (song == null) return;

            // Seeking to the end, or close enough to count as 1, skips to the next song instead.
            if (value >= 1f || Mathf.Approximately(value, 1f))
            {
                PlayNext();
                return;
            }

            // For a single pass, the seek is clamped to half a second before the end. For length
            // 100 and value 0.999, 99.9 is clamped to 99.5.
            if (this.song.loopCount <= 1)
            {
                float _time = value * song.length;
                if (_time > (song.length - 0.5f)) _time = (song.length - 0.5f);
                source.time = _time;
                this.songTimeConter = _time;
                return;
            }

            // Trace for length 100, loopCount 3 and value 0.5: songTimeNew = 150, songPlayTime =
            // 50 and currentLoop = 1. The clip is positioned at 50 s and the counter at 150.
            float songTimeNew = song.length * song.loopCount * value;
            float songPlayTime = songTimeNew % song.length;
            int currentLoop = Mathf.FloorToInt(songTimeNew / song.length);
            if(songPlayTime > (song.length - 0.5f))
            {
                songPlayTime = (song.length - 0.5f);
                songTimeNew = (currentLoop * song.length) + songPlayTime;
            }
            // Since value < 1 here, currentLoop is at most loopCount - 1 and looping stays on;
            // Update recomputes source.loop every frame anyway.
            source.loop = currentLoop < song.loopCount;
            source.time = songPlayTime;
            this.songTimeConter = songTimeNew;
        }
    }
    public float songLength
    {
        get
        {
            if (song != null)
                return song.length;
            else
                return 0f;
        }
    }

    /// <summary>
    /// What the user wants, as opposed to isPlaying, which is the actual state of the source.
    /// </summary>
    bool _isPlayingEnabled;
    /// <summary>
    /// Switching to play also unmutes, because UpdatePlay never starts playback while muted.
    /// </summary>
    public void PlayPauseSwitch()
    {
        _isPlayingEnabled = !_isPlayingEnabled;
        SavePrefIsPlaying();
        if (this._isPlayingEnabled && _mute)
        {
            this._mute = false;
            SavePrefMute();
            UpdateSourceVolume();
        }
        UpdatePlay();
    }
    /// <summary>
    /// Detaching the clip means a later UpdatePlay or Replay sees a different clip and assigns the
    /// song's clip again from the start.
    /// </summary>
    public void Stop()
    {
        _isPlayingEnabled = false;
        SavePrefIsPlaying();
        songTimeConter = 0f;

        if(this.source.clip == null)
        {
            return;
        }

        this.source.Stop();
        this.source.time = 0f;
        this.source.clip = null;
    }
    public void Play()
    {
        _isPlayingEnabled = true;
        SavePrefIsPlaying();

        if (_mute)
        {
            _mute = false;
            SavePrefMute();
            UpdateSourceVolume();
        }

        UpdatePlay();
    }
    /// <summary>
    /// Brings the source in line with the song, the playing flag and mute. If the clip is not
    /// loaded yet, it starts a load and leaves the source without a clip; OnSongLoad calls back
    /// here once the current song has loaded.
    /// </summary>
    void UpdatePlay()
    {
        if (song == null) return;
        if (!_enabled) return;

        if (_isPlayingEnabled && !_mute)
        {
            if (song.clip == null)
            {
                song.Load();
            }
            
            // Time and counter are reset only when a different clip was attached before; a first
            // assignment keeps the counter.
            if (source.clip != song.clip)
            {
                if (source.clip != null)
                {
                    this.source.Stop();
                    this.source.time = 0f;
                    songTimeConter = 0f;
                }
                source.clip = song.clip;
            }

            if (source.clip != null)
            {
                if (!this.source.isPlaying)
                {
                    // Time 0 means a fresh start, so Play is used; otherwise the paused clip
                    // resumes. The counter position is then restored only when it lies within one
                    // pass of the clip.
                    if(this.source.time == 0f)
                        this.source.Play();
                    else
                        this.source.UnPause();
                    if (songTimeConter > 0f && songTimeConter < song.length)
                        this.source.time = songTimeConter;
                }
            }
        }
        else
        {
            if (this.source.clip != null)
            {
                if (this.source.isPlaying)
                    this.source.Pause();
            }
        }
    }

    /// <summary>
    /// Walks forward cyclically from the current index for up to Count steps. It can return the
    /// current song itself when it is the only enabled one, and returns null when none is enabled.
    /// If there is no current song, it returns the first enabled entry.
    /// </summary>
    public SongControl GetNextSong()
    {
        int songIndex = song != null ? songs.IndexOf(song) : -1;

        if (songIndex == -1)
        {
            for (int i = 0; i < this.songs.Count; i++)
            {
                if (this.songs[i].songEnabled)
                {
                    return this.songs[i];
                }
            }
            return null;
        }

        for (int i = 0; i < this.songs.Count; i++)
        {
            songIndex++;
            if (songIndex >= songs.Count)
            {
                songIndex = 0;
            }
            if (this.songs[songIndex].songEnabled)
            {
                return this.songs[songIndex];
            }
        }
        return null;
    }

    /// <summary>
    /// Mirror of GetNextSong, walking backwards and wrapping from index 0 to the last entry.
    /// </summary>
    public SongControl GetPrevSong()
    {
        int songIndex = song != null ? songs.IndexOf(song) : -1;

        if (songIndex == -1)
        {
            for (int i = 0; i < this.songs.Count; i++)
            {
                if (this.songs[i].songEnabled)
                {
                    return this.songs[i];
                }
            }
            return null;
        }

        for (int i = 0; i < this.songs.Count; i++)
        {
            songIndex--;
            if (songIndex < 0)
            {
                songIndex = songs.Count - 1;
            }
            if (this.songs[songIndex].songEnabled)
            {
                return this.songs[songIndex];
            }
        }
        return null;
    }

    /// <summary>
    /// Moves to the next enabled song and keeps the play/pause state. With only one enabled song,
    /// that same song restarts from the beginning through Replay.
    /// </summary>
    public void PlayNext()
    {
        if (song == null || songs.Count == 0)
        {
            return;
        }
        if (!_enabled) return;
        
        SongControl newSong = GetNextSong();

        if (newSong == null)
        {
            Stop();
            return;
        }

        if (newSong.clip == null)
        {
            newSong.Load();
        }

        // Captured before Stop, because Stop clears _isPlayingEnabled.
        bool isPlaying = _isPlayingEnabled;

        Stop();
        
        if (song != newSong)
        {
            // Releases the previous song's clip before the switch.
            if(song != null)
                song.Unload();
            song = newSong;

            source.clip = song.clip;

            SavePrefSongName();
            
            if (isPlaying)
                Play();
        }
        else
        {
            if (isPlaying)
                Replay();
        }
    }

    /// <summary>
    /// Same flow as PlayNext, choosing the song with GetPrevSong.
    /// </summary>
    public void PlayPrev()
    {
        if (song == null || songs.Count == 0)
        {
            return;
        }
        if (!_enabled) return;

        SongControl newSong = GetPrevSong();

        if (newSong == null)
        {
            Stop();
            return;
        }

        if (newSong.clip == null)
        {
            newSong.Load();
        }

        bool isPlaying = _isPlayingEnabled;

        Stop();

        if (song != newSong)
        {
            if (song != null)
                song.Unload();
            song = newSong;

            source.clip = song.clip;

            SavePrefSongName();

            if (isPlaying)
                Play();
        }
        else
        {
            if (isPlaying)
                Replay();
        }
    }

    /// <summary>
    /// Plays a song by name even when that song is disabled. If it is already current, this only
    /// resumes playback when it was paused or stopped.
    /// </summary>
    public void PlaySongByBaseName(string baseName)
    {
        if (song == null || songs.Count == 0 || !_enabled)
        {
            return;
        }

        if (song.baseName == baseName)
        {
            if(!this.isPlayingEnabled)
                Play();
            return;
        }
        
        SongControl newSong = GetSongByBaseName(baseName);
        
        if (newSong == null)
        {
            return;
        }
        
        if (song != newSong)
        {
            Stop();
            if (song != null)
                song.Unload();
            song = newSong;

            source.clip = song.clip;
            SavePrefSongName();
        }

        if (song.clip == null)
        {
            song.Load();
        }
        
        source.clip = song.clip;
        Play();
    }

    /// <summary>
    /// Flips the flag and saves the list; the song that is playing now is not affected.
    /// </summary>
    public void SwitchSongEnabled(string baseName)
    {
        SongControl s = GetSongByBaseName(baseName);
        if (s == null)
            return;

        s.songEnabled = !s.songEnabled;
        SavePrefDisabledList();
    }
    public void SetSongEnabled(string baseName, bool enableSong)
    {
        SongControl s = GetSongByBaseName(baseName);
        if (s == null)
            return;

        if (s.songEnabled == enableSong)
            return;

        s.songEnabled = enableSong;
        SavePrefDisabledList();
    }
    public bool GetSongEnabled(string baseName)
    {
        SongControl s = GetSongByBaseName(baseName);
        if (s == null)
            return false;
        return s.songEnabled;
    }

    /// <summary>
    /// Exact-match linear search that returns the first entry with that baseName, or null.
    /// </summary>
    SongControl GetSongByBaseName(string baseName)
    {
        for (int i = 0; i < this.songs.Count; i++)
        {
            if (this.songs[i].baseName == baseName)
            {
                return this.songs[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Fading is set on for loopCount &gt; 1 and off otherwise; both steps do nothing if the name
    /// is not in the playlist.
    /// </summary>
    void SetSongLoopCount(string baseName, int loopCount)
    {
        SongControl s = GetSongByBaseName(baseName);
        if (s != null)
            s.loopCount = loopCount;

        SetSongEnableVolumeFade(baseName, loopCount > 1);
    }

    void SetSongEnableVolumeFade(string baseName, bool enableVolumeFade)
    {
        SongControl s = GetSongByBaseName(baseName);
        if (s != null)
            s.enableVolumeFade = enableVolumeFade;
    }

    /// <summary>
    /// Restarts the current song from 0 and unmutes. It needs a loaded clip and _enabled.
    /// </summary>
    public void Replay()
    {
        if (song == null || song.clip == null)
        {
            return;
        }
        if (!_enabled) return;

        _isPlayingEnabled = true;
        SavePrefIsPlaying();
        source.time = 0f;
        this.songTimeConter = 0f;
        if (this._mute)
        {
            this._mute = false;
            UpdateSourceVolume();
            SavePrefMute();
        }
        if (source.clip != song.clip)
        {
            source.clip = song.clip;
        }
        if (!source.isPlaying)
        {
            source.Play();
        }
    }

    /// <summary>
    /// Per frame: advance the counter, preload the next song past the halfway point, move on when
    /// the total duration is exceeded, compute the fade, and restart a stopped source when playback
    /// is wanted.
    /// </summary>
    public void Update()
    {
        if (!_enabled) return;
        if (this.song == null || this.song.clip == null)
            return;

        if (source.isPlaying)
        {
            this.songTimeConter += Time.deltaTime;
        }

        float songLen = song.loopCount <= 1 ? song.length : song.length * song.loopCount;
        // Once past half of the total duration (for example 60 s into a 120 s single-pass song),
        // the next song's clip is loaded ahead of time.
        if ((this.songTimeConter / songLen) > 0.5f)
        {
            SongControl nextSong = GetNextSong();
            if (nextSong != null && nextSong.clip == null)
            {
                nextSong.Load();
            }
        }
        
        if (this.songTimeConter > songLen)
        {
            PlayNext();
        }

        // Fade ramps last one second at each end.
        float newFade = 1f;
        float secTransition = 1f;

        if (song.loopCount <= 1)
        {
            this.source.loop = false;

            // Single pass, length 100: at songTime 0.25 the fade is 0.25, and at songTime 99.6 it
            // is (100 - 99.6) / 1 = 0.4.
            if (song.enableVolumeFade)
            {
                if (this.songTime < secTransition)
                {
                    newFade = (this.songTime / secTransition);
                }
                else if (this.songTime > (this.song.length - secTransition))
                {
                    newFade = ((this.song.length - this.songTime) / secTransition);
                }
            }
        }
        else
        {
            // Looping stays on until the counter passes the middle of the final pass. For length
            // 100 and loopCount 3, it loops while the counter is ≤ 250, then turns off so the clip
            // ends after its third pass.
            this.source.loop = this.songTimeConter <= (this.song.length * (this.song.loopCount - 0.5f));

            if (song.enableVolumeFade)
            {
                // Fades in only during the first second of the first pass and fades out only
                // during the last second of the final pass, so the joins between passes stay at
                // full volume. For length 100, loopCount 3 and counter 299.5, currentLoop is 2 and
                // the fade is 0.5.
                int currentLoop = Mathf.FloorToInt(this.songTimeConter / this.song.length);

                if(currentLoop == 0)
                {
                    if(this.songTimeConter < secTransition)
                    {
                        newFade = (this.songTimeConter / secTransition);
                    }
                }
                else if(currentLoop == (song.loopCount-1))
                {
                    float songDur = this.song.length * song.loopCount;
                    if((songDur - this.songTimeConter) < secTransition)
                        newFade = ((songDur - this.songTimeConter) / secTransition);
                }
            }
        }

        // The source volume is written only when the fade has actually changed.
        if (this._volumeFade != newFade)
        {
            this._volumeFade = newFade;
            UpdateSourceVolume();
        }

        // Whenever playback is wanted and the song's clip is attached but the source has stopped,
        // playback is started again.
        if (this._isPlayingEnabled 
            && !_mute 
            && source.clip == song.clip 
            && song.clip != null 
            && !source.isPlaying)
        {
            Play();
        }
    }
    /// <summary>
    /// Songs whose load produced no clip are removed from the playlist; the current song starts
    /// playing as soon as its load completes.
    /// </summary>
    public void OnSongLoad(SongControl _song)
    {
        if(_song.clip == null)
        {
            songs.Remove(_song);
            return;
        }

        if (song == _song)
            UpdatePlay();
    }
}
