/*
 * Top-right buttons: logo and unlock both raise onButtonMain, and audio raises onButtonAudio. Each
 * frame the audio manager singleton is polled, so the audio button appears only when there is
 * audio content, and its icons follow the mute flag.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class ControlUI_TRButtons : MonoBehaviour {
	public UI_Stats_Element buttonLogo, buttonUnlock, buttonAudio;
	public Action onButtonMain;
	public Action onButtonAudio;
	public GameObject iconAudioOn;
	public GameObject iconAudioOff;

	void Awake ()
	{
		buttonLogo.onClick += OnButtonMain;
		buttonUnlock.onClick += OnButtonMain;
		buttonAudio.onClick += OnButtonAudio;
	}
	void OnButtonMain ()
	{
		if(onButtonMain != null)
			onButtonMain();
	}
	void OnButtonAudio ()
	{
		if(onButtonAudio != null)
			onButtonAudio();
	}

	void OnEnable ()
	{
		UpdateButtonMain();
	}	
	void OnDisable ()
	{
	}
	
	void UpdateButtonMain ()
	{
		// The logo is always shown and the unlock button always hidden.
		buttonLogo.gameObject.SetActive(true);
		buttonUnlock.gameObject.SetActive(false);
	}

	void Update()
	{
		
		var AM = com.kleberswf.lib.core.Singleton<AudioManager>.Instance;
		bool hasAudio = AM.hasContent;
		buttonAudio.gameObject.SetActive(hasAudio);
		if(hasAudio)
		{
			var mute = AM.mute;
			iconAudioOn.gameObject.SetActive(!mute);
			iconAudioOff.gameObject.SetActive(mute);
		}
	}
}
