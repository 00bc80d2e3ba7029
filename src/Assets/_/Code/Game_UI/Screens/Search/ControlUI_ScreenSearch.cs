/*
 * Drives a search screen made of stacked list panels. lists holds one panel per list type, built
 * lazily by GetSearchList or all at once by CreateSearchLists. listsOpened is the stack of open
 * panels, and a panel's index in it is its nesting level. SetView puts the base list for the
 * current view at level 0. A selected body is revealed by OpenAndSelectButton: it selects a cell
 * in the top list and, when that cell is a category, pushes the matching list one level higher and
 * repeats. Category clicks drill down the same way, while item clicks and manual search results go
 * to the global selection and raise onButtonClose.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ControlUI_ScreenSearch : MonoBehaviour {
	// SETUP INSPECTOR  -----------------------------------------------------
	// Setup
		public ControlUI_SearchManual searchManual;
		public GameObject searchManualHolder;
		public ControlUI_SearchList searchListPrefab;
		public Transform panelsHolder;
		public UI_Stats_Element buttonClose;


		public Action onButtonClose;
		public GameObject cols;
// ----- lists -----
	[SerializeField] List<ControlUI_SearchList> lists = new List<ControlUI_SearchList>();
	/// <summary>
	/// Stack of visible panels, where position i is level i and the view's base list sits at 0.
	/// </summary>
	List<ControlUI_SearchList> listsOpened = new List<ControlUI_SearchList>();


// VARIABLES ==================================================================
	string viewID;
	SolarBody viewPlanet;
	/// <summary>
	/// Body whose cell chain is currently opened; SetSel compares against it to skip repeated work.
	/// </summary>
	SolarBody bodySel;


// INIT ============================================
	void Awake () 
	{
		buttonClose.onClick += () =>
		{
			if(onButtonClose != null)
				onButtonClose();
		};
		
		// Serialized panels need the click handler wired here, because CreateSearchList wires it
		// only for the panels it creates.
		foreach(var l in lists)
			l.onButton = OnSearchButton;
		searchManual.onSearch = OnSearchManual;
	}
	public void CreateSearchLists()
	{
		ClearSearchLists();
		
		// One panel per enum value, except None, which CreateSearchList skips.
		var enumValues = Enum.GetValues(typeof(ControlUI_SearchList.Type));
		foreach(ControlUI_SearchList.Type type in enumValues)
			CreateSearchList(type);
	}
	ControlUI_SearchList CreateSearchList(ControlUI_SearchList.Type type)
	{
		if(type == ControlUI_SearchList.Type.None)
			return null;
		
		var l = Instantiate(searchListPrefab);
		// Passing false keeps the prefab's local layout under the holder instead of its world
		// position.
		l.transform.SetParent(panelsHolder, false);
		// Created hidden; OpenList activates it when it is needed.
		l.gameObject.SetActive(false);
		l.name = type.ToString();
		
		l.SetType(type);
		lists.Add(l);
		l.onButton = OnSearchButton;
		
		return l;
	}
	public void ClearSearchLists()
	{
		foreach(var l in lists)
			DestroyImmediate(l.gameObject);
		lists.Clear();
	}
	
	
// SET VIEW ============================================
	public void SetView(string _viewID, SolarBody _viewPlanet)
	{
		// Same view and same planet: nothing to reopen.
		if(viewID == _viewID && viewPlanet == _viewPlanet)
			return;
		
		viewID = _viewID;
		viewPlanet = _viewPlanet;
		
		// Closing from level 0 empties the whole stack before the new base list is pushed.
		CloseLists();
		
		switch(viewID)
		{
			case "heliocentric":
				OpenList(ControlUI_SearchList.Type.BaseHeliocentric);
				break;
			case "nightsky":
				OpenList(ControlUI_SearchList.Type.BaseNightsky);
				break;
			case "starsNear":
				OpenList(ControlUI_SearchList.Type.BaseStarsNear);
				break;
			case "planetSystem":
				// The planet-system list is keyed by the planet's id, so switching planets re-runs
				// SetType on the same panel.
				OpenList(ControlUI_SearchList.Type.BasePlanetSystem, viewPlanet);
				break;
		}

		// Manual name search is offered only in the heliocentric and nightsky views.
		switch(viewID)
		{
			case "heliocentric":
			case "nightsky":
				searchManualHolder.gameObject.SetActive(true);
				break;
			default:
				searchManualHolder.gameObject.SetActive(false);
				break;
		}

		
		// Clearing bodySel stops SetSel from returning early, so the selection chain is rebuilt
		// inside the new base list. When the screen is inactive, OnEnable does this later through
		// UpdateSel.
		bodySel = null;
		if(isActiveAndEnabled)
			UpdateSel();
	}
// SEL ============================================
	void UpdateSel()
	{
		var bodySel = Control.A.sel.selBody.v;
		// With no global selection and the planet-system view active, the view's focused body is
		// used instead, unless it is the system's planet itself.
		if(bodySel == null && ControlSSS3.A.ui.viewAct == ControlSSS3.A.view_planetSystem)
		{
			if(ControlSSS3.A.view_planetSystem.body.v != null && ControlSSS3.A.view_planetSystem.body.v != ControlSSS3.A.view_planetSystem.planet.v)
				bodySel = ControlSSS3.A.view_planetSystem.body.v;
		}
		
		SetSel(bodySel);
	}
	void OnEnable()
	{
		UpdateSel();
	}
	void OnDisable()
	{
		// Hiding the screen drops the selection and closes everything above the base list.
		DeselectAndClose();
	}
	public void SetSel(SolarBody _bodySel)
	{
		// An unchanged selection keeps the currently opened chain.
		if(bodySel == _bodySel)
			return;
		
		DeselectButtons();
		bodySel = _bodySel;
		if(bodySel == null)
			return;
		OpenAndSelectButton(bodySel);
	}
	public void DeselectAndClose()
	{
		bodySel = null;
		DeselectButtons();
		CloseLists(1);
	}
	void DeselectButtons()
	{
		foreach(var l in lists)
			l.Deselect();
	}
// LISTS ============================================	
	void OpenList(ControlUI_SearchList.Type type, int key = -1, int level = 0)
	{
		// Everything at this level and above is closed first, so the new list replaces whatever
		// occupied this level.
		CloseLists(level);
		
		var SearchList = GetSearchList(type);
		// Already open with the same key: nothing to rebuild.
		if(listsOpened.IndexOf(SearchList) != -1 && SearchList.key == key)
			return;
		
		// SetType runs again only when the key changed, for example from -1 to a planet id.
		if(SearchList.key != key)
			SearchList.SetType(type, key);
		SearchList.gameObject.SetActive(true);
		// Making it the last sibling draws the panel above the lower levels.
		SearchList.transform.SetAsLastSibling();
		listsOpened.Add(SearchList);
	}
	void OpenList(ControlUI_SearchList SearchList, int level = 0)
	{
		OpenList(SearchList.type, SearchList.key, level);
	}
	public void CloseLists(int fromLevel = 0)
	{
		// Example: with three lists open, CloseLists(1) hides indices 2 and 1 and removes two
		// entries, leaving only the base list.
		for(int i = listsOpened.Count - 1; i >= fromLevel; i--)
			listsOpened[i].gameObject.SetActive(false);
		if(listsOpened.Count > fromLevel)
			listsOpened.RemoveRange(fromLevel, listsOpened.Count - fromLevel);
	} 
	void OpenList(ControlUI_SearchList.Type type, SolarBody _viewPlanet, int level = 0)
	{
		OpenList(type, _viewPlanet.id, level);
	}
// BUTTONS ============================================	
	void OpenAndSelectButton(ControlUI_SearchListCellData.Type type, int key = -1, bool first = true)
	{
		// element
		if(listsOpened.Count == 0)
			return;
		// The first call trims the stack down to the base list, then restarts the walk from there.
		if(first)
		{
			CloseLists(1);
			OpenAndSelectButton(type, key, false);
			return;
		}
		var list = listsOpened[listsOpened.Count - 1];
		// Selects the cell of the given type and key in the top list; when this leaves dataSel
		// Empty, the walk stops.
		list.SelectSearchButtonAuto(type, key);
		if(list.dataSel == ControlUI_SearchListCellData.Empty)
			return;
		// The count equals the index the child list will get, so it is pushed directly above the
		// current top.
		var level = listsOpened.Count;
		// recursive open lists
		switch(list.dataSel.type)
		{
			case ControlUI_SearchListCellData.Type.Planets:
				OpenList(ControlUI_SearchList.Type.Planets, key, level);
				break;
			case ControlUI_SearchListCellData.Type.Moons:
				OpenList(ControlUI_SearchList.Type.Moons, key, level);
				break;
			case ControlUI_SearchListCellData.Type.DwarfPlanets:
				OpenList(ControlUI_SearchList.Type.DwarfPlanets, key, level);
				break;
			case ControlUI_SearchListCellData.Type.Comets:
				OpenList(ControlUI_SearchList.Type.Comets, key, level);
				break;
			case ControlUI_SearchListCellData.Type.Constellations:
				OpenList(ControlUI_SearchList.Type.Constellations, key, level);
				break;
			case ControlUI_SearchListCellData.Type.Stars:
				OpenList(ControlUI_SearchList.Type.Stars, key, level);
				break;
			// Any non-category cell ends the chain.
			default:
				return;
		}
		// Recurse only when a new list was pushed. If OpenList returned early, the top is
		// unchanged, and the same call would repeat without end.
		if(!ReferenceEquals(list, listsOpened[listsOpened.Count - 1]))
			OpenAndSelectButton(type, key, false);
	}
	void OpenAndSelectButton(SolarBody Body)
	{
		if(Body == null)
			return;
		// Looks for the SolarBody cell keyed by the body's id.
		OpenAndSelectButton(ControlUI_SearchListCellData.Type.SolarBody, Body.id, (bool) Body);
	}
// UTILS ============================================
	ControlUI_SearchList GetSearchList(ControlUI_SearchList.Type type)
	{
		foreach(var l in lists)
			if(l.type == type)
				return l;
		// Types with no panel yet are created on demand; for None this returns null.
		return CreateSearchList(type);
	}
	void OnSearchButton(ControlUI_SearchListCellData data)
	{
		// Category cells drill down and keep the screen open; item cells select their object and
		// then close the screen.
		switch(data.type)
		{
			case ControlUI_SearchListCellData.Type.Planets:
			case ControlUI_SearchListCellData.Type.Moons:
			case ControlUI_SearchListCellData.Type.DwarfPlanets:
			case ControlUI_SearchListCellData.Type.Comets:
			case ControlUI_SearchListCellData.Type.Constellations:
			case ControlUI_SearchListCellData.Type.Stars:
				OpenAndSelectButton(data.type, data.key);
				return;
			case ControlUI_SearchListCellData.Type.SolarBody:
				var body = Control.A.solarSystem.Bodies[data.key];
				Control.A.sel.FindObject(body);
				break;
			case ControlUI_SearchListCellData.Type.Constellation:
				var constellation = StarsList.Constellations[data.key];
				Control.A.sel.FindObject(constellation);
				break;
			case ControlUI_SearchListCellData.Type.Star:
				var star = StarsList.Stars[data.key];
				Control.A.sel.FindObject(star);
				break;
		}
		if(onButtonClose != null)
			onButtonClose();
	}
	void OnSearchManual(SearchNames.Result result)
	{
		// The screen is closed before the result is applied.
		if(onButtonClose != null)
			onButtonClose();
		switch(result.type)
		{
			case SearchNames.Result.Type.Body:
				var body = Control.A.solarSystem.Bodies[result.id];
				// A body whose component is inactive is not selected directly. Planets, dwarfs,
				// moons and comets instead switch the UI to their planet menu view, and other
				// types are ignored.
				if(body.isActiveAndEnabled)
				{
					Control.A.sel.FindObject(body);
				}
				else
				{
					switch(body.type)
					{
						case SolarBody.Type.Planet:
						case SolarBody.Type.Dwarf:
						case SolarBody.Type.Moon:
						case SolarBody.Type.Comet:
							ControlSSS3.A.ui.SetViewPlanetMenu(body);
							break;
					}
				}
					
				break;
			case SearchNames.Result.Type.Constellation:
				var constellation = StarsList.Constellations[result.id];
				Control.A.sel.FindObject(constellation);
				break;
			case SearchNames.Result.Type.Star:
				var star = StarsList.Stars[result.id];
				Control.A.sel.FindObject(star);
				break;
		}
	}
}
