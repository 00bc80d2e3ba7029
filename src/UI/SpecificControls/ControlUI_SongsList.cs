/*
 * Keeps one pooled list item per song in AudioManager's music list and highlights the current
 * song. Update rebuilds the whole list when the item count differs from the song count. It redoes
 * the highlight when the current song's baseName changes.
 */
using System.Collections.Generic;
using UnityEngine;

public class ControlUI_SongsList : MonoBehaviour {
	public ControlUI_SongsListItem		itemPrefab;

	private List<ControlUI_SongsListItem>	items = new List<ControlUI_SongsListItem>();
	private List<ControlUI_SongsListItem>	itemsPool = new List<ControlUI_SongsListItem>();


	public ControlUI_SongsListItem AddItem (AudioMusic.SongControl song) {
		ControlUI_SongsListItem item = null;
		if (itemsPool.Count > 0) {
			item = itemsPool[0];
			itemsPool.RemoveAt(0);
		} else {
			item = Instantiate(itemPrefab);
			item.transform.SetParent(transform, false);
		}

		item.SetSong(song);
		item.transform.SetAsLastSibling();
		item.gameObject.SetActive(true);
		items.Add(item);
		return item;
	}

	public void ClearItems () {
		// Hidden items go to the pool for AddItem to reuse, and nothing is destroyed.
		for (int i = items.Count - 1; i >= 0; i--) {
			ControlUI_SongsListItem item = items[i];
			item.gameObject.SetActive(false);
			itemsPool.Add(item);
		}
		items.Clear();
	}

	/// <summary>
	/// Destroys both active and pooled items right away, leaving both lists empty.
	/// </summary>
	public void ClearItemsAndPools () {
		for (int i = items.Count - 1; i >= 0; i--) {
			DestroyImmediate(items[i].gameObject);
		}
		for (int i = itemsPool.Count - 1; i >= 0; i--) {
			DestroyImmediate(itemsPool[i].gameObject);
		}
		items.Clear();
		itemsPool.Clear();
	}

	private string songBaseName;

	private void Update () {
		AudioMusic music = AudioManager.Instance.music;
		// A rebuild happens only when the counts differ, and each item gets its song through
		// SetSong.
		if (items.Count != music.songs.Count) {
			ClearItems();
			for (int i = 0; i < music.songs.Count; i++) {
				AddItem(music.songs[i]);
			}
		}

		// With no current song the name is the empty string.
		string songBaseName = music.song != null ? music.song.baseName : "";
		if (this.songBaseName != songBaseName) {
			this.songBaseName = songBaseName;
			for (int i = 0 ; i < items.Count; i++) {
				// Only items whose baseName equals the current song's are marked selected; all
				// others are cleared.
				items[i].button.stats.sel.v = items[i].baseName == this.songBaseName;
			}
		}
	}
}
