/*
 * Shows a category-driven browse list of sky objects in an EnhancedScroller. SetType picks a list
 * kind and optional body key, and UpdateType fills data with cell entries. Update then reloads the
 * scroller, and reloads it again whenever the parent's height or the scrollbar's visibility
 * changes. The scroller calls back through the IEnhancedScrollerDelegate methods for the row
 * count, row sizes and pooled cell views, and each view renders its entry's localized label.
 * Selection is a single value, dataSel, which SetDataSel pushes onto the visible views, while
 * clicks travel from a cell view through OnButton to the onButton callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using TMPro;

using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using I2.Loc;

public class ControlUI_SearchList : MonoBehaviour, IEnhancedScrollerDelegate {

	/// <summary>
	/// List kinds UpdateType knows how to build; None has no case there, so it leaves the list
	/// empty.
	/// </summary>
	public enum Type {
		None,
		BaseHeliocentric,
		BaseNightsky,
		BasePlanetSystem,
		BaseStarsNear,
		Planets,
		Moons,
		DwarfPlanets,
		Comets,
		Constellations,
		Stars
	};

	public Type type;
	/// <summary>
	/// Body id used by the planet-system and moons lists to find the current planet; -1 means no
	/// body.
	/// </summary>
	public int key = -1;

	public EnhancedScroller scroller;
	public ControlUI_SearchListCellView cellPrefab;
	public Action<ControlUI_SearchListCellData> onButton;

	public List<ControlUI_SearchListCellData> data = new List<ControlUI_SearchListCellData>();
	public ControlUI_SearchListCellData dataSel;

	private RectTransform rt;
	/// <summary>
	/// Parent height seen on the previous frame, compared each Update to detect resizes.
	/// </summary>
	private float lastHeight;

	/// <summary>
	/// Frames of forced reloads still to run: setting it to 4 gives five reloads (at 4, 3, 2, 1 and
	/// 0) before it settles at -1, which means idle.
	/// </summary>
	private int updateSizeCount = -1;
	/// <summary>
	/// Set by UpdateType so the next Update reloads the scroller once with the new data.
	/// </summary>
	private bool updateContent;

	/// <summary>
	/// Minimum row height in pixels, also used as the per-row height when deciding whether the
	/// scrollbar is needed.
	/// </summary>
	private float cellHeight = 50;

	private Scrollbar scrollbar;
	private bool scrollbarVisibile;

	void Update() {
		// Sizes are taken from the parent rect, which is the area the list has to fill.
		if(rt==null) rt = transform.parent.GetComponent<RectTransform>();
		if(lastHeight != rt.rect.height) {
			lastHeight = rt.rect.height;
			updateSizeCount = 4;
		}

		if(scrollbar==null) scrollbar = scroller.ScrollRect.verticalScrollbar;
		// The scrollbar counts as visible when the rows at minimum height overflow the parent,
		// e.g. 12 rows × 50 = 600 > 500 px.
		bool newScrollbarVisibile = data.Count*cellHeight > rt.rect.height;
		if(scrollbarVisibile!=newScrollbarVisibile) {
			scrollbarVisibile = newScrollbarVisibile;
			// Right padding equal to the scrollbar width keeps cells from lying under the bar, and
			// the layout change starts the same run of reloads as a resize.
			scroller.padding.right = scrollbarVisibile ? (int)scrollbar.GetComponent<RectTransform>().rect.width : 0;
			updateSizeCount = 4;
		}

		if(updateSizeCount >= 0 || updateContent) {
			updateContent = false;
			// The delegate is set just before ReloadData, which calls back into GetNumberOfCells,
			// GetCellViewSize and GetCellView.
			scroller.Delegate = this;
			scroller.ReloadData();
		}
		if(updateSizeCount>-1)
			updateSizeCount--;	
	}

	public void SetType(Type _type, int _key=-1) {
		// The same type and key leave the list untouched, so repeated calls neither rebuild nor
		// reload it.
		if(type == _type && key == _key)
			return;
		type = _type;
		key = _key;
		UpdateType();
	}

	public int GetNumberOfCells(EnhancedScroller scroller) {
		return data.Count;
	}

	public float GetCellViewSize(EnhancedScroller scroller, int dataIndex) {
		if(rt==null) rt = transform.parent.GetComponent<RectTransform>();
		// Rows stretch to share the parent height when there are few, but never drop below
		// cellHeight: 300 px with 4 rows gives 75 each, while with 10 rows 30 is raised to 50.
		return Mathf.Max(cellHeight, rt.rect.height/data.Count);
	}

	public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex) {
		// The scroller may hand back a recycled view, so each field the view shows is set again
		// here, including the selection highlight.
		ControlUI_SearchListCellView cellView = (ControlUI_SearchListCellView)scroller.GetCellView(cellPrefab);
		cellView.SetData(data[dataIndex]);
		cellView.onButton = OnButton;
		cellView.button.stats.sel.v = cellView.data==dataSel;
		return cellView;
	}

	private void OnButton(ControlUI_SearchListCellData data) {
		if(onButton!=null)
			onButton(data);
	}

	public bool SetDataSel(ControlUI_SearchListCellData _dataSel) {
		// Reselecting the current value skips the search and reports success unless that value is
		// Empty.
		if(dataSel == _dataSel)
			return _dataSel!=ControlUI_SearchListCellData.Empty;

		bool found = false;
		// Only values present in the current data can be selected; anything else, including Empty,
		// collapses to Empty and returns false.
		if(_dataSel != ControlUI_SearchListCellData.Empty) {
			foreach(ControlUI_SearchListCellData d in data) {
				if(d==_dataSel) {
					found = true;
					break;
				}
			}
		}
		if(!found)
			_dataSel = ControlUI_SearchListCellData.Empty;

		dataSel = _dataSel;
		// Only views the scroller currently shows are updated here; views created later get their
		// highlight in GetCellView.
		for(int i=0; i<scroller.activeCellViews.Count; i++) {
			ControlUI_SearchListCellView cellView = (ControlUI_SearchListCellView)scroller.activeCellViews[i];
			cellView.button.stats.sel.v = cellView.data==dataSel;
		}
		return found;
	}

	public bool SetDataSel(ControlUI_SearchListCellData.Type _type, int _key=-1) {
		// Builds a value from type and key, which is then compared by value against the list
		// entries.
		return SetDataSel(new ControlUI_SearchListCellData(_type, _key));
	}

	public void Deselect() {
		SetDataSel(ControlUI_SearchListCellData.Empty);
	}

	/// <summary>
	/// Selects the entry for an object, or its category cell when the object has no entry of its
	/// own, e.g. a comet without a row selects the Comets category.
	/// </summary>
	public void SelectSearchButtonAuto(ControlUI_SearchListCellData.Type _type, int _key=-1) {
		if(SetDataSel(_type, _key))
			return;

		// Try to find the best matching type if not found directly
		switch(_type) {
			// The failed call above has already set the selection to Empty, so an object whose
			// type has no case here ends with nothing selected; the fallbacks use key -1.
			case ControlUI_SearchListCellData.Type.SolarBody:
				SolarBody b = Control.A.solarSystem.Bodies[_key];
				if(b!=null) {
					switch(b.type) {
						case SolarBody.Type.Planet:
							SetDataSel(ControlUI_SearchListCellData.Type.Planets);
							break;
						case SolarBody.Type.Moon:
							SetDataSel(ControlUI_SearchListCellData.Type.Moons);
							break;
						case SolarBody.Type.Dwarf:
							SetDataSel(ControlUI_SearchListCellData.Type.DwarfPlanets);
							break;
					}
				}
				break;
			case ControlUI_SearchListCellData.Type.Comet:
				SetDataSel(ControlUI_SearchListCellData.Type.Comets);
				break;
			case ControlUI_SearchListCellData.Type.Constellation:
				SetDataSel(ControlUI_SearchListCellData.Type.Constellations);
				break;
			case ControlUI_SearchListCellData.Type.Star:
				SetDataSel(ControlUI_SearchListCellData.Type.Stars);
				break;
		}

	}

	public void UpdateType() {
		// Rebuilds the entries from scratch for the current type and key; the selection is not
		// changed here.
		data.Clear();

		SolarBody body = null;
		SolarBody planet = null;
		// Only the lists tied to a planet resolve the body and its planet from key; for other
		// lists body and planet stay null.
		if(type==Type.BasePlanetSystem || type==Type.Planets || type==Type.Moons) {
			if(key!=-1) {
				body = Control.A.solarSystem.Bodies[key];
				if(body!=null) {
					planet = SCSolarSystem.GetPlanetFromBody(body);
				}
			}
		}
	
		switch(type) {
			case Type.BaseHeliocentric:
				AddData(Control.A.solarSystem.Sun);
				AddData(ControlUI_SearchListCellData.Type.Planets);
				AddData(ControlUI_SearchListCellData.Type.DwarfPlanets);
				AddData(ControlUI_SearchListCellData.Type.Comets);
				AddData(ControlUI_SearchListCellData.Type.Constellations);
				AddData(ControlUI_SearchListCellData.Type.Stars);
				break;
			case Type.BaseNightsky:
				AddData(Control.A.solarSystem.Sun);
				AddData(Control.A.solarSystem.Moon);
				AddData(ControlUI_SearchListCellData.Type.Planets);
				AddData(ControlUI_SearchListCellData.Type.DwarfPlanets);
				AddData(ControlUI_SearchListCellData.Type.Comets);
				AddData(ControlUI_SearchListCellData.Type.Constellations);
				AddData(ControlUI_SearchListCellData.Type.Stars);
				break;
			case Type.BasePlanetSystem:
				AddData(Control.A.solarSystem.Sun);
				if(planet!=null) {
					AddData(planet);
					// With several PlanetSystem members they are reached through a Moons category
					// carrying the list key, with exactly one that body is listed directly, and
					// with none nothing is added.
					if(planet.PlanetSystem.Length>1) {
						AddData(ControlUI_SearchListCellData.Type.Moons, key);
					} else if(planet.PlanetSystem.Length==1) {
						AddData(planet.PlanetSystem[0]);
					}
				}
				AddData(ControlUI_SearchListCellData.Type.Planets);
				AddData(ControlUI_SearchListCellData.Type.Constellations);
				AddData(ControlUI_SearchListCellData.Type.Stars);
				break;
			case Type.Planets:
				foreach(SolarBody b in Control.A.solarSystem.Planets) {
					AddData(b);
				}
				break;
			case Type.Moons:
				if(planet!=null) {
					foreach(SolarBody b in planet.PlanetSystem) {
						AddData(b);
					}
				}
				break;
			case Type.DwarfPlanets:
				foreach(SolarBody b in Control.A.solarSystem.Dwarfs) {
					AddData(b);
				}
				break;
			case Type.Comets:
				foreach(SolarBody b in Control.A.solarSystem.Comets) {
					AddData(b);
				}
				break;
			case Type.Constellations:
				foreach(ConstellationInfo c in StarsList.Constellations) {
					AddData(c);
				}
				break;
			case Type.BaseStarsNear:
				AddData(ControlUI_SearchListCellData.Type.Stars);
				break;
			case Type.Stars:
				// Counts stars added before the current one, so the check after AddData stops the
				// loop at 100 stars: the 100th star is added while mainStars is 99, and then the
				// loop breaks.
				int mainStars = 0;
				for(int si=0; si<StarsList.StarKeysMain.Length; si++) {
					StarInfo star = StarsList.Stars[StarsList.StarKeysMain[si]];
					// Sol is skipped and does not count toward the limit.
					if(star.Name == "Sol")
						continue;
					AddData(star);
					if(mainStars>=99)
						break;
					mainStars++;
				}
				break;
		}

		// The scroller is reloaded on the next Update rather than here.
		updateContent = true;
	}

	private void AddData(ControlUI_SearchListCellData.Type _type, int _key=-1) {
		data.Add(new ControlUI_SearchListCellData(_type, _key));
	}

	private void AddData(SolarBody body) {
		// Hidden bodies get no entry, including the sun and the moon added by the base lists.
		if(body.hideBody.v)
			return;
		AddData(ControlUI_SearchListCellData.Type.SolarBody, body.id);
	}

	private void AddData(ConstellationInfo constellation) {
		// A constellation's key is its index in StarsList.Constellations, which UpdateText later
		// uses to read its name.
		AddData(ControlUI_SearchListCellData.Type.Constellation, Array.IndexOf(StarsList.Constellations, constellation));
	}

	private void AddData(StarInfo star) {
		AddData(ControlUI_SearchListCellData.Type.Star, star.key);
	}
}

/// <summary>
/// Value identifying one list row: either a category (key -1, or the list key for Moons) or a
/// single object whose key meaning depends on type as noted below; equality compares only type and
/// key.
/// </summary>
[System.Serializable]
public struct ControlUI_SearchListCellData {

	public enum Type {
		None,
		Planets,
		Moons,
		DwarfPlanets,
		Comets,
		Constellations,
		Stars,
		SolarBody,			// key bodyId
		Comet,
		Constellation,		// key indexInConstellations
		Star				// key starId
	}

	public Type type;
	public int key;

	/// <summary>
	/// Sentinel meaning no selection.
	/// </summary>
	public static ControlUI_SearchListCellData Empty = new ControlUI_SearchListCellData(Type.None, -1);

	public ControlUI_SearchListCellData(Type _type=Type.None, int _key=-1) {
		this.type = _type;
		this.key = _key;
	}

	public ControlUI_SearchListCellData(SolarBody body) {
		this.type = Type.SolarBody;
		this.key = body.id;
	}

	public ControlUI_SearchListCellData(ConstellationInfo constellation) {
		this.type = Type.Constellation;
		this.key = Array.IndexOf(StarsList.Constellations, constellation);
	}

	public ControlUI_SearchListCellData(StarInfo star) {
		this.type = Type.Star;
		this.key = star.key;
	}

	public static bool operator == (ControlUI_SearchListCellData a, ControlUI_SearchListCellData b) {
		// If both are null, or both are same instance, return true.
		if(ReferenceEquals(a, null) && ReferenceEquals(b, null))
			return true;

		// If one is null, but not both, return false.
		if(((object)a == null) || ((object)b == null))
			return false;

		// For example, (SolarBody, 3) equals (SolarBody, 3) but not (Star, 3).
		return a.type==b.type && a.key==b.key;
	}

	public static bool operator != (ControlUI_SearchListCellData a, ControlUI_SearchListCellData b) {
		// If both are null, return false.
		if(ReferenceEquals(a, null) && ReferenceEquals(b, null))
			return false;

		// If one is null, but not both, return true.
		if(((object)a == null) || ((object)b == null))
			return true;

		return a.type!=b.type || !a.key.Equals(b.key);
	}

	public override bool Equals(System.Object obj) {
		// If parameter is null return false.
		if(obj == null)
			return false;

		// If parameter cannot be cast to ControlUI_SearchListCellData return false.
		if(!(obj is ControlUI_SearchListCellData)) 
			return false;

		ControlUI_SearchListCellData p = (ControlUI_SearchListCellData)obj;
		return (this.type==p.type) && (this.key==p.key);
	}

	public bool Equals(ControlUI_SearchListCellData b) {
		if(ReferenceEquals(b, null))
			return false;

		return this.type==b.type && this.key==b.key;
	}

	/// <summary>
	/// Combines both fields, so values that are equal under Equals share a hash.
	/// </summary>
	public override int GetHashCode() {
		return type.GetHashCode() ^ key.GetHashCode();
	}
}


/// <summary>
/// Row view used by the scroller: renders one entry's label and forwards clicks with that entry.
/// </summary>
public class ControlUI_SearchListCellView : EnhancedScrollerCellView {

	public TextMeshProUGUI text;
	public UI_Stats_Element button;

	public ControlUI_SearchListCellData data;
	public Action<ControlUI_SearchListCellData> onButton;



	public void SetData(ControlUI_SearchListCellData _data) {
		// An unchanged entry keeps its current text, while a new entry is rendered immediately.
		if(data==_data)
			return;
		data = _data;
		UpdateText();
	}

	void Awake() {
		button.onClick += OnClick;
	}

	void OnClick() {
		if(onButton!=null)
			onButton(data);
	}

	/// <summary>
	/// Text is rebuilt on enable, since the language or the names may have changed while the view
	/// was disabled and unsubscribed.
	/// </summary>
	void OnEnable() {
		SetLocalizationEvents();
		UpdateText();
	}

	void OnDisable() {
		UnsetLocalizationEvents();
	}

	void UnsetLocalizationEvents() {
		LocalizationManager.OnLocalizeEvent -= UpdateText;
		StarsList.OnUpdateConstellationNames -= UpdateText;
	}

	void SetLocalizationEvents() {
		// Removing the handlers first keeps a view from being subscribed twice when it is enabled
		// again.
		UnsetLocalizationEvents();
		// Constellation rows follow the constellation-name event, and every other row follows the
		// language-change event.
		if(data.type == ControlUI_SearchListCellData.Type.Constellation) {
			StarsList.OnUpdateConstellationNames += UpdateText;
		} else {
			LocalizationManager.OnLocalizeEvent += UpdateText;
		}
	}

	void UpdateText() {
		// Types without a case, None and Comet, leave the label empty, and the object is then
		// named EmptyCell.
		string textStr = "";
		switch(data.type) {
			case ControlUI_SearchListCellData.Type.Planets:
				textStr = LocalizationManager.GetTranslation("objects/types/planet_plural");
				break;
			case ControlUI_SearchListCellData.Type.Moons:
				textStr = LocalizationManager.GetTranslation("objects/types/moon_plural");
				break;
			case ControlUI_SearchListCellData.Type.DwarfPlanets:
				textStr = LocalizationManager.GetTranslation("objects/types/dwarfPlanet_plural");
				break;
			case ControlUI_SearchListCellData.Type.Comets:
				textStr = LocalizationManager.GetTranslation("objects/types/comet_plural");
				break;
			case ControlUI_SearchListCellData.Type.Constellations:
				textStr = LocalizationManager.GetTranslation("objects/types/constellation_plural");
				break;
			case ControlUI_SearchListCellData.Type.Stars:
				textStr = LocalizationManager.GetTranslation("objects/types/star_plural");
				break;
			case ControlUI_SearchListCellData.Type.SolarBody:
				textStr = Control.A.solarSystem.GetBodyTopic(Control.A.solarSystem.Bodies[data.key]);
				break;
			case ControlUI_SearchListCellData.Type.Constellation:
				textStr = StarsList.Constellations[data.key].nameActual;
				break;
			case ControlUI_SearchListCellData.Type.Star:
				textStr = StarsList.Stars[data.key].NameComb;
				break;
		}
		text.text = textStr;
		// The GameObject takes the label as its name, which makes rows identifiable in the scene
		// hierarchy.
		gameObject.name = String.IsNullOrEmpty(textStr) ? "EmptyCell" : textStr;
	}

}
