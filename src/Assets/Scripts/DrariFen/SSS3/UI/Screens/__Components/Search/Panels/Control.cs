/*
 * Drives the search panels. It picks a starting category from the view preset nearest the current
 * view, hands it to Data.Root and rebuilds the Panel items whenever the data calls back. Enabling
 * only sets a flag, and the rebuild runs on the next LateUpdate. Clicking an element-target cell
 * asks the engine to act on it and then updates the navigation.
 */
using static EnhancedUI.EnhancedScroller.EnhancedScroller;
using EnhancedUI.EnhancedScroller;
using System.Collections.Generic;
using UnityEngine;

namespace DrariFen.SSS3.UI.Screens.Components.Search.Panels
{
	public class Control : DrariFen.UI.ItemsListInstancer<Panel>
	{
		public SSS3Engine engine;
		public View view { get { return engine.view; } }
		public Data.Root data = new Data.Root();
		[System.NonSerialized]
		public Element.Target parentTarget = new Element.Target();
		MSpace focusViewPosition = new MSpace();
		Quaternion focusViewRotation = Quaternion.identity;
		MDist focusDistance = new MDist();
		MDist focusRadius = new MDist();
		MDist focusDistance_maxNightSky = new MDist();
		MDist focusDistance_maxSolarSystem = MDist.CreateAU(20000);
		private bool enablePending = false;

		/// <summary>
		/// Sizes the pooled panel list to the panel count, then lets each panel fill its cells,
		/// with cellCount passed by reference as a running total across panels.
		/// </summary>
		private void DataUpdate(List<Data.Panel> panelData)
		{
			AllocItemsCount(panelData.Count);
			int cellCount = 0;
			for (int i = 0; i < panelData.Count; i++)
			{
				items[i].SetData(panelData[i], ref cellCount);
			}
		}

		/// <summary>
		/// Drops all panels on disable so the next enable rebuilds from the current view.
		/// </summary>
		private void OnDisable()
		{
			ClearItems();
		}

		/// <summary>
		/// Cells of any other type are ignored here.
		/// </summary>
		private void DataAction(Data.Cell cell)
		{
			if (cell.type != Data.Cell.Type.ElementTarget)
				return;
			engine.SearchActionFromUI(cell.elementTarget);
			data.UpdateNavigation(cell);
		}

		public void UpdateFromView()
		{
			data.Init(view, DataUpdate, DataAction);
			ViewPresets.Type presetType = engine.viewPresets.GetNearestPresetFromView();
			Data.Root.Type rootType = Data.Root.Type.None;
			switch (presetType)
			{
				case ViewPresets.Type.Nightsky:
					rootType = Data.Root.Type.Nightsky;
					break;
				case ViewPresets.Type.NearStars:
					rootType = Data.Root.Type.NearStars;
					break;
				case ViewPresets.Type.StarSystem:
					rootType = Data.Root.Type.StarSystem;
					break;
				case ViewPresets.Type.Galaxy:
					rootType = Data.Root.Type.Galaxy;
					break;
				// Orbit and system presets are told apart by the star that owns the focus: star ID
				// 0 gives the solar system, and any other star gives a planet system.
				case ViewPresets.Type.PlanetOrbit:
				case ViewPresets.Type.PlanetSystem:
					int starID = DrariFen.Stars.StarsGroup.FindStarIDFromTargetHierarchy(view.target.focus, true);
					rootType = starID == 0 ? Data.Root.Type.SolarSystem : Data.Root.Type.PlanetSystem;
					break;
				default:
					rootType = Data.Root.Type.SolarSystem;
					break;
			}
			data.SetStartingPoint(rootType, view.pointerEvents.GetElementSel());
		}

		private void OnEnable()
		{
			enablePending = true;
		}

		private void LateUpdate()
		{
			if (enablePending) //we need to delay until bodies get transform initalized
			{
				enablePending = false;
				UpdateFromView();
			}
		}
	}
}
