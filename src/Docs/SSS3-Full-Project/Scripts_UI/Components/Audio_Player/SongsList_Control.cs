/*
 * Scroller delegate that lists AudioManager's songs. Each LateUpdate rebuilds the SongData list
 * when the song count changes and refreshes every row's selected and enabled flags from the music
 * player. After each enable, it jumps once to the selected song. Rows call SongActionSelect or
 * SongActionEnabled through delegates stored in SongData, and these forward the song's baseName to
 * the music player.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;

namespace DrariFen.SSS3.UI.Screens.Components.AudioPlayer.SongsList {
public class Control : MonoBehaviour, IEnhancedScrollerDelegate {
	public EnhancedScroller enhancedScroller;
	public Cell cellPrefab;

    private List<Control.SongData> data = new List<Control.SongData>();
    /// <summary>
    /// Starts true and is set again by OnEnable, so the list centres on the current song in the
    /// first frame after each show.
    /// </summary>
    private bool pendingScrollPosition = true;

    /// <summary>
    /// Per-row view model. baseName is the key used both to match the playing song and to address
    /// the music player.
    /// </summary>
    public class SongData {
        public string baseName;
        public string title;
        public string composer;
        public bool sel;
        public bool enabled;
        public System.Action<Control.SongData> triggerSongSelect;
        public System.Action<Control.SongData> triggerSongEnabled;
    }

	public void UpdateSongsList() {
        AudioMusic music = com.kleberswf.lib.core.Singleton<AudioManager>.Instance.music;
        // A rebuild happens only when the count changes; a list with the same number of songs
        // keeps its existing rows.
        if (data.Count == music.songs.Count) {
            return;
        }

        data.Clear();
        
        for (int i = 0; i < music.songs.Count; i++) {
            Control.SongData songData = new Control.SongData();
            songData.baseName = music.songs[i].baseName;
            songData.title = music.songs[i].titleSong;
            songData.composer = music.songs[i].titleComposer;
            songData.triggerSongSelect = SongActionSelect;
            songData.triggerSongEnabled = SongActionEnabled;
            data.Add(songData);
        }

        // The delegate is assigned before ReloadData so the scroller asks this control for row
        // counts and cells.
        enhancedScroller.Delegate = this;

        enhancedScroller.ReloadData();

        // A fully transparent Image with raycastTarget on is added to the scroll content once, so
        // pointer events over gaps between rows still hit the content.
        if (enhancedScroller.ScrollRect != null && enhancedScroller.ScrollRect.content != null) {
            if (enhancedScroller.ScrollRect.content.GetComponent<Image>() == null) {
                Image image = enhancedScroller.ScrollRect.content.gameObject.AddComponent<Image>();
                image.color = new Color(0, 0, 0, 0);
                image.raycastTarget = true;
            }
        }
	}

    private void UpdateSongsStats() {
        AudioMusic music = com.kleberswf.lib.core.Singleton<AudioManager>.Instance.music;
        string baseNameSel = (music.song != null ? music.song.baseName : "");
        foreach (Control.SongData songData in data) {
            songData.sel = baseNameSel == songData.baseName;
            songData.enabled = music.GetSongEnabled(songData.baseName);
        }
    }

    void OnEnable() {
        pendingScrollPosition = true;
        enhancedScroller.ReloadData();
    }

    void LateUpdate() {
        UpdateSongsList();
        UpdateSongsStats();

        // Finds the first selected row and centres it at once, using 0.5 offsets for both scroller
        // and cell. If no row is selected, the flag is still cleared and no jump happens.
        if (pendingScrollPosition) {
            pendingScrollPosition = false;
            for (int i = 0; i < data.Count; i++) {
                if (data[i].sel) {
                    enhancedScroller.JumpToDataIndex(i, 0.5f, 0.5f, true, EnhancedScroller.TweenType.immediate, 0f, null, EnhancedScroller.LoopJumpDirectionEnum.Closest);
                    break;
                }
            }
        }
    }

    void SongActionSelect(Control.SongData song) {
        com.kleberswf.lib.core.Singleton<AudioManager>.Instance.music.PlaySongByBaseName(song.baseName);
    }

    void SongActionEnabled(Control.SongData song) {
        com.kleberswf.lib.core.Singleton<AudioManager>.Instance.music.SwitchSongEnabled(song.baseName);
    }

    public int GetNumberOfCells(EnhancedScroller scroller) {
        return data.Count;
    }

    /// <summary>
    /// Every row uses the prefab's height, so all cells are the same size.
    /// </summary>
    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex) {
        return cellPrefab.GetComponent<RectTransform>().rect.height;
    }

    /// <summary>
    /// The scroller hands back pooled cells, so Set rebinds whichever Cell is returned to the row
    /// at dataIndex.
    /// </summary>
    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex) {
        Control.SongData songData = data[dataIndex];

        Cell cell = scroller.GetCellView(cellPrefab) as Cell;

        cell.Set(songData);

        return cell;
    }

    public int GetDataCount() {
        return data.Count;
    }

    /// <summary>
    /// Returns the first row flagged sel as of the last LateUpdate, or null if none is.
    /// </summary>
    public Control.SongData GetDataSel() {
        foreach (Control.SongData songData in data) {
            if (songData.sel) {
                return songData;
            }
        }
        return null;
    }
}
}
