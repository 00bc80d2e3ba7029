/*
 * Turns clicks on the close button or on the background into one onButtonClose call, and clicks on
 * the GMT button into OnButtonGMT. Both actions are optional and skipped when null.
 */
using System;
using UnityEngine;

public class ControlUI_ScreenDateTime : MonoBehaviour
{
	public UI_Stats_Element BackgroundClose;

	public UI_Stats_Element ButtonClose;

	public UI_Stats_Element ButtonGMT;

	public Action onButtonClose;

	public Action OnButtonGMT;

	private void Awake()
	{
		ButtonClose.onClick += OnCloseAction;
		BackgroundClose.onClick += OnCloseAction;
		ButtonGMT.onClick += OnGMTAction;
	}

	private void OnCloseAction()
	{
		if (onButtonClose != null)
		{
			onButtonClose();
		}
	}

	private void OnGMTAction()
	{
		if (OnButtonGMT != null)
		{
			OnButtonGMT();
		}
	}
}
