/*
 * Shows one song row. Clicking plays that song by base name, and the checkbox toggles whether the
 * player has the song enabled.
 */
using UnityEngine;

public class ControlUI_SongsListItem : MonoBehaviour {
	public string							baseName;
	public TMPro.TextMeshProUGUI			titleSong;
	public TMPro.TextMeshProUGUI			titleComposer;
	public UI_Stats_Element					button;
	public UI_Stats_Element					checkEnabled;

	private AudioMusic.SongControl			song;

	private void Awake () {
		button.onClick += PlaySong;
		checkEnabled.onClick += SwitchSongEnabled;
	}

	public void SetSong (AudioMusic.SongControl song) {
		// A row already showing this baseName keeps its texts and checkbox as they are.
		if (baseName == song.baseName) {
			return;
		}
		baseName = song.baseName;
		titleSong.text = song.titleSong;
		titleComposer.text = song.titleComposer;
		checkEnabled.stats.sel.v = song.songEnabled;
		UpdateSongEnabled();
	}

	private void PlaySong () {
		AudioManager.Instance.music.PlaySongByBaseName(baseName);
	}

	private void SwitchSongEnabled () {
		// Sends the opposite of the shown checkbox state, then UpdateSongEnabled reads the stored
		// value back so the checkbox follows the player.
		AudioManager.Instance.music.SetSongEnabled(baseName, !checkEnabled.stats.sel.v);
		UpdateSongEnabled();
	}

	private void UpdateSongEnabled () {
		checkEnabled.stats.sel.v = AudioManager.Instance.music.GetSongEnabled(baseName);
	}
}
