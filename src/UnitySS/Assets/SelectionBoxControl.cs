/*
 * Keeps two SelectionBox instances in line with the selection state: CircSel follows the selected
 * body or star and CircOver the hovered one. UpdateTarget runs on enable and on every
 * sel.lateChange event, and removing the handler before adding it keeps repeated enables from
 * registering it twice.
 */
using UnityEngine;

public class SelectionBoxControl : MonoBehaviour
{
	public SelectionBox CircOver, CircSel;
	public Color colorOver, colorSel;

	void OnEnable()
	{
		Control.A.sel.lateChange -= UpdateTarget;
		Control.A.sel.lateChange += UpdateTarget;
		UpdateTarget();
	}

	void OnDisable()
	{
		Control.A.sel.lateChange -= UpdateTarget;
	}

	void UpdateTarget()
	{
		var selBody = Control.A.sel.selBody.v;
		var overBody = Control.A.sel.overBody.v;
		var selStar = Control.A.sel.selStar.v;
		var overStar = Control.A.sel.overStar.v;
		bool showSelection = selBody != null || selStar != null;
		CircSel.gameObject.SetActive(showSelection);
		if(showSelection)
		{
			if(selBody != null)
			{
				bool newBody = selBody != overBody;
				bool circBody = selBody == CircSel.body;
				// A selected item that is also hovered takes the hover color.
				Color color = selBody == overBody ? colorOver : colorSel;
				CircSel.hexTween.Set(newBody, circBody);
				CircSel.SetTarget(selBody, color);
			}
			else if(selStar != null)
			{
				Color color = selStar == overStar ? colorOver : colorSel;
				CircSel.SetTarget(selStar, color);
			}
		}

		// The hover box shows only when the hovered item is not also selected, so the two boxes
		// never sit on the same target.
		bool showOver = overBody != null && overBody != selBody || overStar != null && overStar != selStar;
		CircOver.gameObject.SetActive(showOver);
		if(showOver)
		{
			if(overBody != null)
				CircOver.SetTarget(overBody, colorOver);
			else if(overStar != null)
				CircOver.SetTarget(overStar, colorOver);
		}
	}
}
