/*
 * Forwards clicks on the play and time buttons to the OnButtonPlay and OnButtonTime actions, and
 * does nothing while a handler is unassigned.
 */
using System;
using UnityEngine;

public class ControlUI_CoreBottomPanel : MonoBehaviour
{
	public UI_Stats_Element ButtonPlay;

	public UI_Stats_Element ButtonTime;

	public Action OnButtonPlay;

	public Action OnButtonTime;

	private void Awake()
	{
		ButtonPlay.onClick += delegate
		{
			if (OnButtonPlay != null)
			{
				OnButtonPlay();
			}
		};
		ButtonTime.onClick += delegate
		{
			if (OnButtonTime != null)
			{
				OnButtonTime();
			}
		};
	}
}
