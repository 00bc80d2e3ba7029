/*
 * Button that toggles the date between the actual play type and pause. Its selected state mirrors
 * whether the play type is actual and is updated through OnUpdatePlayType while enabled.
 */
using UnityEngine;
using I2.Loc;
using TMPro;

public class UIActualTimeButton : TechUI_ButtonHover {
	protected override void Start ()
	{
		base.Start();
		onClick += SetActualTime;
	}
	void SetActualTime()
	{
		// Pressing while already in actual mode pauses instead.
		if(Control.A.date.playType != DateControl.PlayType.Actual)
			Control.A.date.SetPlayType(DateControl.PlayType.Actual);
		else
			Control.A.date.SetPlayType(DateControl.PlayType.Pause);
	}

	protected override void OnEnable ()
	{
		base.OnEnable();
		
		Control.A.date.OnUpdatePlayType -= UpdateUpdatePlayType;
		Control.A.date.OnUpdatePlayType += UpdateUpdatePlayType;
		UpdateUpdatePlayType();
	}
	protected override void OnDisable ()
	{
		Control.A.date.OnUpdatePlayType -= UpdateUpdatePlayType;
	}
	void UpdateUpdatePlayType()
	{
		stats.sel.v = Control.A.date.playType == DateControl.PlayType.Actual;
	}
}
