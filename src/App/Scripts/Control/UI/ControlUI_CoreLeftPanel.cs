/*
 * Relays clicks on the view, options and find buttons to the matching public actions. Each is
 * wired once in Awake and skipped while its action is null.
 */
using System;
using UnityEngine;

public class ControlUI_CoreLeftPanel : MonoBehaviour
{
	public UI_Stats_Element ButtonView;

	public UI_Stats_Element ButtonOptions;

	public UI_Stats_Element ButtonFind;

	public Action OnButtonView;

	public Action OnButtonOptions;

	public Action OnButtonFind;

	private void Awake()
	{
		ButtonView.onClick += delegate
		{
			if (OnButtonView != null)
			{
				OnButtonView();
			}
		};
		ButtonOptions.onClick += delegate
		{
			if (OnButtonOptions != null)
			{
				OnButtonOptions();
			}
		};
		ButtonFind.onClick += delegate
		{
			if (OnButtonFind != null)
			{
				OnButtonFind();
			}
		};
	}
}
