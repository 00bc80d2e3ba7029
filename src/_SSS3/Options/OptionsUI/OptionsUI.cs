/*
 * Connects UI_Stats_Element buttons to one Options.Value. Elements in statsElements show the value
 * and those in statsElementsInv show its inverse. Clicking any of them sets the value according to
 * actionType. The Value is supplied through UpdateFromOptions, which Options.Value calls with
 * itself, and click handlers are attached only while the component is enabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class OptionsUI : MonoBehaviour
{
	public enum ActionType
	{
		Actual,
		Switch,
	}

	public ActionType actionType;

	/// <summary>
	/// Last Value passed to UpdateFromOptions; clicks are ignored until one has been set.
	/// </summary>
	Options.Value optionsValue;

	public UI_Stats_Element[] statsElements;
	public UI_Stats_Element[] statsElementsInv;

	/// <summary>
	/// Parallel lists: registeredClicks[i] was added to registeredElements[i], so the anonymous
	/// handlers can be removed later.
	/// </summary>
	List<UI_Stats_Element> registeredElements	= new List<UI_Stats_Element>();
	List<Action> 		registeredClicks	= new List<Action>();

	#region OnClick
	protected virtual void OnClickElement(UI_Stats_Element element)
	{
		if(optionsValue == null) {
			return;
		}
		switch(actionType) {
			case ActionType.Actual:
			if(Array.IndexOf(statsElements, element) != -1) {
				optionsValue.v = true;
			}
			else if(Array.IndexOf(statsElementsInv, element) != -1) {
				optionsValue.v = false;
			} break;

			// Switch toggles: a selected normal element sets the value false, and an inverse
			// element passes its selection straight through.
			case ActionType.Switch:
			if(Array.IndexOf(statsElements, element) != -1) {
				optionsValue.v	= !element.stats.sel.v;
			}
			else if(Array.IndexOf(statsElementsInv, element) != -1) {
				optionsValue.v	= element.stats.sel.v;
			} break;
		}
	}
	#endregion
	#region UpdateFromOptions
	public void UpdateFromOptions(Options.Value _optionsValue = null)
	{
		// A null argument keeps the stored Value, so OnEnable can refresh the display.
		if(_optionsValue != null) {
			optionsValue	= _optionsValue;
		}
		if(optionsValue == null) {
			return;
		}
		bool v = optionsValue.v;
		if(statsElements != null) {
			foreach(UI_Stats_Element sm in statsElements) {
				sm.stats.sel.v	= v;
			}
		}
		if(statsElementsInv != null) {
			foreach(UI_Stats_Element sm in statsElementsInv) {
				sm.stats.sel.v	= !v;
			}
		}
	}
	#endregion
	#region Register, Unregister
	protected virtual void Register()
	{
		// Unregistering first stops repeated calls from adding the handlers twice.
		Unregister();
		foreach(UI_Stats_Element se in statsElements) {
			UI_Stats_Element _se = se;
			Action e	= delegate{OnClickElement(_se);};

			_se.onClick	+= e;

			registeredElements.Add(_se);
			registeredClicks.Add(e);
		}
		foreach(UI_Stats_Element se in statsElementsInv) {
			UI_Stats_Element _se = se;
			Action e	= delegate{OnClickElement(_se);};

			_se.onClick	+= e;

			registeredElements.Add(_se);
			registeredClicks.Add(e);
		}
	}
	protected virtual void Unregister()
	{
		for(int i = 0; i < registeredElements.Count; i++) {
			registeredElements[i].onClick	-= registeredClicks[i];
		}
		registeredElements.Clear();
		registeredClicks.Clear();
	}
	#endregion

	void OnEnable()
	{
		Register();
		UpdateFromOptions();
	}
	void OnDisable()
	{
		Unregister();
	}
}
