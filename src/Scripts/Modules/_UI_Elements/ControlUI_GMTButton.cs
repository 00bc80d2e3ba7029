/*
 * Hover button whose label shows the GMT mode, auto or manual, with the current offset. The label
 * is refreshed on enable and on each date update event.
 */
using TMPro;
using UnityEngine;

public class ControlUI_GMTButton : TechUI_ButtonHover
{
	public TextMeshProUGUI topic;


	protected override void OnEnable()
	{
		base.OnEnable();
		Control.A.date.OnUpdateDate -= OnUpdateDate;	
		Control.A.date.OnUpdateDate += OnUpdateDate;	
		OnUpdateDate();
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();
		Control.A.date.OnUpdateDate -= OnUpdateDate;
	}
	
	void OnUpdateDate()
	{
		float offset = Control.A.date.GetGMTOffset();
		
		if(Control.A.date.gmtType==DateControl.GMTType.Auto)
		{
			// The format "+0;-#" prints an offset of 3 as "+3", -5 as "-5" and 0 as "+0". Any
			// other mode leaves the previous text unchanged.
			topic.text = "GMT: AUTO ("+offset.ToString("+0;-#")+")";
		}
		else if(Control.A.date.gmtType==DateControl.GMTType.Manual)
		{
			topic.text = "GMT: MANUAL ("+offset.ToString("+0;-#")+")";
		}
    }
}
