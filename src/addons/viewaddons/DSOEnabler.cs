/*
 * Decides which deep-sky objects are enabled before elements attach each view frame. Messier
 * objects are off when disableMessierObjects is set, ids added through ReenableIDs are forced back
 * on, and the selected DSO is forced on. With showLastSelDSO, the last selected DSO stays enabled
 * while the selection is empty, and is forgotten once something that is not a DSO is selected.
 */
using System.Collections.Generic;

namespace DrariFen.ViewAddons {

using DeepSpace;
using UnityEngine;

public class DSOEnabler: ViewAddon
{
	public bool disableMessierObjects;
	public bool showLastSelDSO = true;
	List<string> reemnableIDs = new List<string>();
	DSO lastSelDSO;
	
	protected override void Register()
	{
		base.Register();
		view.onUpdateView_BeforeElementsAttach -= BeforeElementsAttach;
		view.onUpdateView_BeforeElementsAttach += BeforeElementsAttach;
	}

	protected override void Unregister()
	{
		base.Unregister();
		view.onUpdateView_BeforeElementsAttach -= BeforeElementsAttach;
	}

	public void ClearOverrides()
	{
		reemnableIDs.Clear();
	}

	public void ReenableIDs(string dsoID, bool reenable)
	{
		if (reenable)
		{
			if (!reemnableIDs.Contains(dsoID)) reemnableIDs.Add(dsoID);
		}
		else 
		{
			if (reemnableIDs.Contains(dsoID)) reemnableIDs.Remove(dsoID);
		}
	}

	void BeforeElementsAttach()
	{
		foreach (var dso in view.elementsAll.dso)
		{			
			dso.enableElement = dso.messier == null || !disableMessierObjects;
		}
		if (reemnableIDs.Count > 0)
		{
			foreach (var dso in view.elementsAll.dso)
			{
				if (reemnableIDs.Contains(dso.id)) dso.enableElement = true;
			}
		}
		if (!showLastSelDSO) lastSelDSO = null;
		Element.Target elementSel = view.pointerEvents.GetElementSel();
		if (elementSel != null && !elementSel.IsEmpty())
		{
			var e = elementSel.GetElementOrCreatedGroupKeyElement();
			// A non-empty selection always replaces the remembered DSO, even when it is not one.
			lastSelDSO = null;
			if (e != null && e.dso != null)
			{
				e.enableElement = true;
				if (showLastSelDSO) lastSelDSO = e.dso;
			}
		}
		if (showLastSelDSO && lastSelDSO != null)
		{
			lastSelDSO.enableElement = true;
		}
		else lastSelDSO = null;
	}
}
}
