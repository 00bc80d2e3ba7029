/*
 * Toggles whole categories of bodies and their path lines; comets are hidden each time the addon
 * registers.
 */
namespace DrariFen.ViewAddons {

using UnityEngine;

public class FastOptions: ViewAddon
{
	/// <summary>
	/// Not serialized, so each run starts from these defaults.
	/// </summary>
	[System.NonSerialized]
	public bool showBodies = true;
	[System.NonSerialized]
	public bool showBodyTopics = true;
	[System.NonSerialized]
	public bool showBodyPathLines = true;

	protected override void Register()
	{
		base.Register();
		ShowBodyType (Body.BodyType.Comet, false);
	}
	
	public void ShowBodyPathLines(bool show)
	{
		// A repeated call with the same value leaves the per-body flags untouched.
		if (showBodyPathLines == show) return;
		showBodyPathLines = show;
		foreach (Body b in view.elementsAll.bodies)
		{
			b.enablePathLine = showBodyPathLines;
		}
	}
	
	public void ShowBodyType(Body.BodyType type, bool show)
	{
		foreach (Body b in view.elementsAll.bodies)
		{
			if (b.type == type)
			{
				b.enableElement = show;
			}
		}
		foreach (Element e in view.elementsAll.starsGroup.childs)
		{
			if (e.body != null && e.body.type == type)
			{
				e.body.enableElement = show;
			}
		}
	}
}
}
