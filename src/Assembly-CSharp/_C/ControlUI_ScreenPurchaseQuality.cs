/*
 * Screen offering a quality upgrade. A background click raises onButtonClose and the WebGL
 * download button opens the desktop download page through ControlSSS3.A. Both content variants
 * start hidden.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class ControlUI_ScreenPurchaseQuality : MonoBehaviour {
	public UI_Stats_Element backgroundClose;

	public GameObject cntMobile;
	public GameObject cntWebGL;

	public Action onButtonClose;

	public UI_Stats_Element cntMobile_btnUnlock;
	public UI_Stats_Element cntWebGL_btnDownload;
	public TMPro.TextMeshProUGUI cntMobile_btnUnlockPriceText;

	void Awake () {
		backgroundClose.onClick += OnCloseAction;
		cntWebGL_btnDownload.onClick += () => { ControlSSS3.A.OpenHomepageDesktopDownload(); };

		cntMobile.SetActive (false);
		cntWebGL.SetActive (false);
	}

	void OnCloseAction(){
		if (onButtonClose != null) {
			onButtonClose ();
		}
	}
}
