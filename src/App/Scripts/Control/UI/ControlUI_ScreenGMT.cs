/*
 * Closes on a background click by calling onButtonClose, if one is assigned.
 */
using System;
using UnityEngine;

public class ControlUI_ScreenGMT : MonoBehaviour
{
	public UI_Stats_Element BackgroundClose;

	public Action onButtonClose;

	private void Awake()
	{
		BackgroundClose.onClick += OnCloseAction;
	}

	private void OnCloseAction()
	{
		if (onButtonClose != null)
		{
			onButtonClose();
		}
	}
}
