/*
 * Drives an audio panel with two pages shown one at a time in a single ScrollRect: a main page and
 * a song list page. The main page has volume rows, the current song and playback buttons. Awake
 * wires the close and playlist buttons to page switching, and wires the playback buttons straight
 * to AudioManager.Instance.music, so that instance must exist when the panel wakes. On each
 * LateUpdate while the main page is visible, rows are shown or hidden from what the music and sfx
 * players report. Song texts and play/pause icons are rewritten only when their cached values
 * change.
 */
using UnityEngine;
using I2.Loc;

public class ControlUI_ScreenAudio : MonoBehaviour {
	public UI_Stats_Element 				backgroundClose;
	public UI_Stats_Element 				buttonClose;
	public System.Action 					onButtonClose;

	public UnityEngine.UI.ScrollRect		scrollRect;
	public RectTransform					contentMain;
	public RectTransform					contentSongs;

	public TMPro.TextMeshProUGUI			titleSong;
	public TMPro.TextMeshProUGUI			titleComposer;

	public UI_Stats_Element					buttonPlaylist;
	public UI_Stats_Element					buttonPlayPrev;
	public UI_Stats_Element					buttonPlayNext;
	public UI_Stats_Element					buttonPlayPauseSwitch;
	public GameObject						buttonPlayPauseSwitch_iconPlay;
	public GameObject						buttonPlayPauseSwitch_iconPause;

	public GameObject						rowVolumeMusic;
	public GameObject						rowVolumeSFX;

	public GameObject						rowVolume;
	public GameObject						rowSong;
	public GameObject						rowPlaylist;
	public GameObject						rowButtons;


	private void Awake () {
		buttonClose.onClick += OnCloseAction;
		backgroundClose.onClick += OnCloseAction;
		buttonPlaylist.onClick += SetContentSongs;

		AudioManager audioManager = AudioManager.Instance;
		buttonPlayPrev.onClick += audioManager.music.PlayPrev;
		buttonPlayNext.onClick += audioManager.music.PlayNext;
		buttonPlayPauseSwitch.onClick += audioManager.music.PlayPauseSwitch;
	}

	/// <summary>
	/// Every enable starts on the main page, whichever page was open before.
	/// </summary>
	private void OnEnable() {
		SetContent(contentMain);
	}

	/// <summary>
	/// From the song list, close goes back to the main page, and only from the main page does it
	/// call onButtonClose.
	/// </summary>
	private void OnCloseAction () {
		if (contentSongs.gameObject.activeSelf) {
			SetContentMain();
		} else if (onButtonClose != null) {
			onButtonClose();
		}
	}

	/// <summary>
	/// Activates only the given page and points the ScrollRect at it; normalizedPosition (1,1)
	/// scrolls it to the top.
	/// </summary>
	private void SetContent (RectTransform content) {
		contentMain.gameObject.SetActive(content == contentMain);
		contentSongs.gameObject.SetActive(content == contentSongs);
		scrollRect.content = content;
		scrollRect.normalizedPosition = Vector2.one;
	}

	private void SetContentMain () {
		SetContent(contentMain);
	}

	private void SetContentSongs () {
		SetContent(contentSongs);
	}

	private void LateUpdate () {
		if (contentMain.gameObject.activeInHierarchy) {
			UpdateContentMain();
		}
	}

	/// <summary>
	/// These fields remember the last shown values so texts and icons are not rewritten every
	/// frame; UpdateContentMain reaches them through this because its locals share their names.
	/// </summary>
	private string songName = "";
	private bool songLoading = false;
	private bool songPlayingEnabled = false;

	private void UpdateContentMain () {
		AudioManager audioManager = AudioManager.Instance;
		bool hasMusic = audioManager.music.hasContent;
		bool hasSfx = audioManager.sfx.hasContent;
		// The playlist row and the prev/next buttons need music with a non-empty song list.
		bool hasPlaylist = hasMusic && audioManager.music.songs != null && audioManager.music.songs.Count > 0;

		rowVolume.gameObject.SetActive(hasMusic || hasSfx);
		rowVolumeMusic.gameObject.SetActive(hasMusic);
		rowVolumeSFX.gameObject.SetActive(hasSfx);
		rowSong.gameObject.SetActive(hasMusic);
		rowPlaylist.gameObject.SetActive(hasPlaylist);
		rowButtons.gameObject.SetActive(hasMusic);
		buttonPlayPrev.gameObject.SetActive(hasPlaylist);
		buttonPlayNext.gameObject.SetActive(hasPlaylist);

		if (hasMusic && audioManager.music.song != null) {
			string songName = audioManager.music.song.title;
			bool songLoading = !audioManager.music.loadFinished;
			// Change is judged on title and loading state. While loading, the composer line shows
			// the localized "ui/common/loading" text in place of the composer.
			if (this.songName != songName || this.songLoading != songLoading) {
				this.songName = songName;
				this.songLoading = songLoading;
				titleSong.text = audioManager.music.song.titleSong;
				titleComposer.text = songLoading ? I2.Loc.LocalizationManager.GetTranslation("ui/common/loading") : audioManager.music.song.titleComposer;
			}

			bool enabled = audioManager.music.isPlayingEnabled;
			// The icons show Play when playing is disabled and Pause when it is enabled.
			if (songPlayingEnabled != enabled) {
				songPlayingEnabled = enabled;
				buttonPlayPauseSwitch_iconPlay.SetActive(!songPlayingEnabled);
				buttonPlayPauseSwitch_iconPause.SetActive(songPlayingEnabled);
			}
		} else {
			// With no music or no current song, both texts are cleared on every frame.
			titleSong.text = "";
			titleComposer.text = "";
		}
	}
}
