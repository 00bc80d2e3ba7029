/*
 * Renders the globally selected body through the inherited SetBody and shows the button only while
 * a body is selected. It writes the body's topic text and refreshes it on selection changes and on
 * language changes.
 */
using UnityEngine;
using SolarBodyRendering;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

public class ControlUI_SelBodyPanel : RenderBodyImage {
	public TextMeshProUGUI T_Topic;
	public TextMeshProUGUI T_Sub_Explore;
	public TextMeshProUGUI T_Sub_SetTime;
	public UI_Stats_Element button;

// Init -----------------------------------------------
	void OnEnable ()
	{
		Control.A.solarSystem.Selection.bodySel.change -= UpdateBody;
		Control.A.solarSystem.Selection.bodySel.change += UpdateBody;
		LocalizationManager.OnLocalizeEvent -= UpdateBodyName;
		LocalizationManager.OnLocalizeEvent += UpdateBodyName;
		UpdateBody();
		UpdateBodyName();
	}	
	protected override void OnDisable ()
	{
		Control.A.solarSystem.Selection.bodySel.change -= UpdateBody;
		LocalizationManager.OnLocalizeEvent -= UpdateBodyName;
		// After unsubscribing, UpdateBody runs once more against the current selection.
		UpdateBody();
	}
	void UpdateBody()
	{
		var body = Control.A.solarSystem.Selection.bodySel.v;
		
		button.gameObject.SetActive(body != null);
		
		SetBody(body);
		UpdateBodyName();
	}
	void UpdateBodyName()
	{
		var body = Control.A.solarSystem.Selection.bodySel.v;
		
		// With no body selected, the topic text keeps its last value.
		if(body != null)
		{
			T_Topic.text = Control.A.solarSystem.GetBodyTopic(body);
		}
	}
}
