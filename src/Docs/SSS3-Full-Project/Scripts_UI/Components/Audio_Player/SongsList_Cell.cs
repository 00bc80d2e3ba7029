/*
 * Recycled scroller row that shows one song. Set binds the SongData and fills the labels.
 * LateUpdate copies the song's sel and enabled flags onto the two buttons every frame. Clicks go
 * out through the song's trigger delegates, so the list control does the actual work.
 */
using UnityEngine;
using EnhancedUI.EnhancedScroller;
using DrariFen.UI;

namespace DrariFen.SSS3.UI.Screens.Components.AudioPlayer.SongsList {
public class Cell : EnhancedScrollerCellView {
	public UIButton buttonSelect;
    public UIButton buttonEnabled;

    public TMPro.TextMeshProUGUI fieldTitle;
    public TMPro.TextMeshProUGUI fieldComposer;

    private Control.SongData song;

    private bool initDone;
    private void Init() {
        if (!initDone) {
            initDone = true;
            buttonSelect.onClick += OnClickSelect;
            buttonEnabled.onClick += OnClickEnabled;
        }
    }

    public void Set(Control.SongData _song) {
        song = _song;
        fieldTitle.text = song.title;
        fieldComposer.text = song.composer;

        // The object name follows the bound song while active and is reset to EmptyCell by
        // OnDisable.
        gameObject.name = "Cell_" + song.title;
    }

    void OnDisable() {
        gameObject.name = "EmptyCell";
    }

    void LateUpdate() {
        Init();
        // Because the flags are copied every frame, changes made by the list control reach the
        // buttons without rebinding the cell.
        buttonSelect.sel.v = song.sel;
        buttonEnabled.sel.v = song.enabled;
    }

    void OnClickSelect() {
        if (song != null && song.triggerSongSelect != null) {
            song.triggerSongSelect(song);
        }
    }

    void OnClickEnabled() {
        if (song != null && song.triggerSongEnabled != null) {
            song.triggerSongEnabled(song);
        }
    }
	}
}
