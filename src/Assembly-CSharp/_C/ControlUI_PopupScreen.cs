/*
 * Hosts a single popup that shows one preset content panel at a time and styles its backdrop.
 * ShowPreset and ShowCustomPreset first reset everything through ClearPreset. They then enable one
 * content object, set the panel and background style, and raise parentShowTrigger. Awake gives
 * every preset panel except the custom one Close as its ClosePopupAction, so their buttons end in
 * Close, which raises onButtonClose. Disabling this object returns it to no preset.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class ControlUI_PopupScreen : MonoBehaviour {
	public ControlUI_Popup_CntCustom cntCustom;
	public ControlUI_Popup_CntDisableDeviceOrientation cntDisableDeviceOrientation;
	public ControlUI_Popup_CntAfterQualityPurchase cntAfterQualityPurchase;
	public ControlUI_Popup_CntExitApp cntExitApp;
	public ControlUI_Popup_CntLoadingWithCancel cntLoadingWithCancel;

	public UI_Stats_Element backgroundClose;
	public Image background;
	public GameObject bgTrans;
	public GameObject bgSolid;

	public bool backgroundCloseEnabled = true;

	public Action onButtonClose;
	public Action parentShowTrigger;

	/// <summary>
	/// Preset currently shown; it is None after ClearPreset or Close, and ShowPreset compares
	/// against it to skip repeat requests.
	/// </summary>
	public ControlUI_PopupScreen.Preset preset;

	public enum BGType{
		Black,
		Transparent
	}

	public enum PanelType{
		Solid,
		SemiTrans
	}

	public enum Preset{
		None,
		Custom,
		DisableDeviceOrientation,
		AfterQualityPurchase,
		LoadingWithCancel,
		ExitApp,
	}

	//-------------------------------------------
	void Awake(){
		backgroundClose.onClick += OnBackgroundClick;
		cntDisableDeviceOrientation.ClosePopupAction = Close;
		cntAfterQualityPurchase.ClosePopupAction = Close;
		cntLoadingWithCancel.ClosePopupAction = Close;
		cntExitApp.ClosePopupAction = Close;
	}

	void OnBackgroundClick(){
		if (backgroundCloseEnabled == true) {
			Close ();
		}
	}

	/// <summary>
	/// Resetting on disable means the next show starts with a transparent background, a
	/// semi-transparent panel, background close enabled and every content hidden.
	/// </summary>
	void OnDisable(){
		ClearPreset ();
	}

	void ClearPreset(){
		preset = Preset.None;

		SetBgType(BGType.Transparent);
		SetPanelType(PanelType.SemiTrans);
		backgroundCloseEnabled = true;

		cntCustom.gameObject.SetActive(false);
		cntDisableDeviceOrientation.gameObject.SetActive(false);
		cntAfterQualityPurchase.gameObject.SetActive(false);
		cntLoadingWithCancel.gameObject.SetActive(false);
		cntExitApp.gameObject.SetActive(false);
	}

	public void ShowPreset(ControlUI_PopupScreen.Preset _preset){
		// Asking again for the preset already shown does nothing, not even parentShowTrigger;
		// Close or a disable resets preset so the same one can be shown again.
		if (preset == _preset) {
			return;
		}

		ClearPreset ();
		preset = _preset;

		if (preset == Preset.Custom) {
			cntCustom.gameObject.SetActive (true);
		}

		if (preset == Preset.DisableDeviceOrientation) {
			cntDisableDeviceOrientation.gameObject.SetActive (true);
			SetPanelType (PanelType.SemiTrans);
			SetBgType (BGType.Transparent);
		}

		if (preset == Preset.AfterQualityPurchase) {
			cntAfterQualityPurchase.gameObject.SetActive (true);
			SetPanelType (PanelType.Solid);
			SetBgType (BGType.Black);
		}

		if (preset == Preset.LoadingWithCancel) {
			cntLoadingWithCancel.gameObject.SetActive (true);
			SetPanelType (PanelType.SemiTrans);
			SetBgType (BGType.Black);
		}

		if (preset == Preset.ExitApp) {
			cntExitApp.gameObject.SetActive (true);
			SetPanelType (PanelType.Solid);
			SetBgType (BGType.Transparent);
		}

		if (parentShowTrigger != null) {
			parentShowTrigger ();
		}
	}

	/// <summary>
	/// Unlike ShowPreset this never returns early, so each call resets the popup and returns an
	/// emptied custom panel for the caller to fill with text and buttons.
	/// </summary>
	public ControlUI_Popup_CntCustom ShowCustomPreset(PanelType _panelType = PanelType.SemiTrans, BGType _bgType = BGType.Transparent, bool _backgroundCloseEnabled = true){
		ClearPreset ();
		preset = Preset.Custom;

		SetPanelType (_panelType);
		SetBgType (_bgType);
		backgroundCloseEnabled = _backgroundCloseEnabled;

		if (parentShowTrigger != null) {
			parentShowTrigger ();
		}
		// ClearPreset only deactivates the custom panel, whose own OnDisable clears it when it was
		// active; clearing the buttons here also covers a panel that was already hidden.
		cntCustom.ClearButtons ();
		cntCustom.gameObject.SetActive (true);
		return cntCustom;
	}

	/// <summary>
	/// Resets the preset but hides nothing itself; the contents stay as they are until this object
	/// is disabled.
	/// </summary>
	public void Close(){
		preset = Preset.None;
		if (onButtonClose != null) {
			onButtonClose ();
		}
	}

	public void SetBgType(BGType bgType){
		// Black gives an opaque black backdrop; Transparent keeps the colour black but with alpha
		// 0.
		background.GetComponent<Image> ().color = (bgType == BGType.Black) ? Color.black : new Color(0f, 0f, 0f, 0f);
	}

	public void SetPanelType(PanelType panelType){
		// For either enum value exactly one of the two panel backgrounds is active.
		bgTrans.gameObject.SetActive (panelType == PanelType.SemiTrans);
		bgSolid.gameObject.SetActive (panelType == PanelType.Solid);
	}
}
