/*
 * Drives an activation-code popup as six mutually exclusive panels switched by SetSubContent. Init
 * wires the buttons and captures the input field's normal colors to build tinted invalid variants,
 * and enabling the component returns to the input panel. A non-empty trimmed code switches to the
 * connecting panel, logs an attempt for the current project and is posted with a project type
 * through a coroutine. A reply of exactly "1" unlocks and shows the desktop success panel, any
 * other reply shows the invalid-code panel, and a request error shows the connection-error panel.
 * LateUpdate clears the invalid tint while the field is focused and submits on Enter.
 */
using System;
using System.Collections;
using com.kleberswf.lib.core;
using DrariFen;
using DrariFen.SSS3;
using DrariFen.UI;
using DrariFen.VR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DrariFen.SSS3.UI.Screens.Components.Popup;

public class ContentActivationCode : PopupContent
{
	public GameObject subcontentInput;

	public GameObject subcontentConnecting;

	public GameObject subcontentResultConnectionError;

	public GameObject subcontentResultInvalidCode;

	public GameObject subcontentSuccessMobile;

	public GameObject subcontentSuccessDesktop;

	/// <summary>
	/// The panel currently shown. SubmitCheck and LateUpdate act only while it is the input panel.
	/// </summary>
	private GameObject subcontent;

	public TMP_InputField subcontentInput_fieldCode;

	private Color inputFieldColorPlaceholder;

	private Color inputFieldColorTransition;

	private Color inputFieldColorInvalidPlaceholder;

	private Color inputFieldColorInvalidTransition;

	public UIButton subcontentInput_buttonSubmit;

	public UIButton subcontentInput_buttonBack;

	public UIButton subcontentInput_buttonScanQRCode;

	public GameObject subcontentInput_contentScanQRCode;

	public UIButton subcontentResultConnectionError_buttonTryAgain;

	public UIButton subcontentResultConnectionError_buttonBack;

	public UIButton subcontentResultInvalidCode_buttonOk;

	public UIButton subcontentSuccessMobile_buttonSetBoth;

	public UIButton subcontentSuccessMobile_buttonSetMaps;

	public UIButton subcontentSuccessDesktop_buttonOk;

	/// <summary>
	/// Focus state from the previous LateUpdate, so Enter is acted on only if the field was focused
	/// the frame before.
	/// </summary>
	private bool focusedInput;

	public override void Init(SSS3UIScreen_Popup _popup, Action _actionClose)
	{
		base.Init(_popup, _actionClose);
		subcontentInput_buttonSubmit.onClick += SubmitCheck;
		inputFieldColorPlaceholder = subcontentInput_fieldCode.placeholder.color;
		inputFieldColorTransition = ((Selectable)subcontentInput_fieldCode).colors.normalColor;
		// The invalid tints are 60% blends toward a dark red for the placeholder and full red for
		// the normal color.
		inputFieldColorInvalidPlaceholder = Color.Lerp(inputFieldColorPlaceholder, new Color(0.5882353f, 0f, 0f, 1f), 0.6f);
		inputFieldColorInvalidTransition = Color.Lerp(inputFieldColorTransition, new Color(1f, 0f, 0f, 1f), 0.6f);
		subcontentInput_buttonBack.onClick += actionClose;
		// Try Again switches back to the input panel first, because SubmitCheck returns unless
		// that panel is current.
		subcontentResultConnectionError_buttonTryAgain.onClick += delegate
		{
			SetSubContent(subcontentInput.gameObject);
			SubmitCheck();
		};
		subcontentResultConnectionError_buttonBack.onClick += delegate
		{
			SetSubContent(subcontentInput.gameObject);
		};
		subcontentResultInvalidCode_buttonOk.onClick += delegate
		{
			SetSubContent(subcontentInput.gameObject);
		};
		subcontentSuccessMobile_buttonSetBoth.onClick += delegate
		{
			ActivationSuccess_ActionButtonSetBoth();
		};
		subcontentSuccessMobile_buttonSetMaps.onClick += delegate
		{
			ActivationSuccess_ActionButtonSetMaps();
		};
		subcontentSuccessDesktop_buttonOk.onClick += delegate
		{
			popup.ui.SetScreen(popup.ui.sceneView);
		};
		subcontentInput_contentScanQRCode.SetActive(value: false);
		SetSubContent(subcontentInput);
	}

	public void OnEnable()
	{
		SetSubContent(subcontentInput);
	}

	/// <summary>
	/// Activates only the panel equal to the argument. Any other object hides all six.
	/// </summary>
	private void SetSubContent(GameObject _subcontent)
	{
		subcontent = _subcontent;
		subcontentInput.gameObject.SetActive(subcontentInput.gameObject == subcontent);
		subcontentConnecting.gameObject.SetActive(subcontentConnecting.gameObject == subcontent);
		subcontentResultConnectionError.gameObject.SetActive(subcontentResultConnectionError.gameObject == subcontent);
		subcontentResultInvalidCode.gameObject.SetActive(subcontentResultInvalidCode.gameObject == subcontent);
		subcontentSuccessMobile.gameObject.SetActive(subcontentSuccessMobile.gameObject == subcontent);
		subcontentSuccessDesktop.gameObject.SetActive(subcontentSuccessDesktop.gameObject == subcontent);
	}

	private void SubmitCheck()
	{
		if (subcontent != subcontentInput.gameObject)
		{
			return;
		}
		string text = subcontentInput_fieldCode.text.Trim();
		bool valid = true;
		// An empty code after trimming tints the field red and stays on the input panel.
		if (string.IsNullOrEmpty(text))
		{
			SetInputFieldValid(subcontentInput_fieldCode, v: false);
			valid = false;
		}
		if (!valid)
		{
			return;
		}
		SetSubContent(subcontentConnecting);
		WWWForm form = new WWWForm();
		form.AddField("code", text);
		// The form's type is 0 for SSS3 and 1 for VR. An unknown project logs an error and returns
		// before any request is sent.
		switch (Singleton<ProjectSwitcher>.Instance.project)
		{
		case ProjectSwitcher.Project.SSS3:
			Singleton<SSS3Firebase>.Instance.LogActivationAttempt();
			form.AddField("type", 0);
			break;
		case ProjectSwitcher.Project.VR:
			Singleton<SolarVRFirebase>.Instance.LogActivationAttempt();
			form.AddField("type", 1);
			break;
		default:
			Debug.LogError("error - trying to unlock unknown project");
			return;
		}
		WWW www = new WWW("https://www.skyviewer.example/api/activationcode.php", form);
		((MonoBehaviour)this).StartCoroutine(SubmitCheckCoroutine(www));
	}

	private IEnumerator SubmitCheckCoroutine(WWW www)
	{
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			// Success requires the body to be exactly "1", so "1\n" or "ok" shows the invalid-code
			// panel.
			if (www.text == "1")
			{
				ActivationSuccess();
			}
			else
			{
				SetSubContent(subcontentResultInvalidCode);
			}
			yield break;
		}
		Debug.Log("Activation Code Error: " + www.error);
		SetSubContent(subcontentResultConnectionError);
	}

	/// <summary>
	/// Unlocks, reapplies the ActivationCode popup preset and shows the desktop success panel.
	/// </summary>
	private void ActivationSuccess()
	{
		Singleton<UnlockDesktop>.Instance.Unlock();
		popup.ui.SetPopup(SSS3UIScreen_Popup.Preset.ActivationCode);
		SetSubContent(subcontentSuccessDesktop.gameObject);
	}

	/// <summary>
	/// Both mobile success buttons turn off automatic texture quality, force Max and return to the
	/// scene view. This one also runs the engine quality check with 2.
	/// </summary>
	private void ActivationSuccess_ActionButtonSetBoth()
	{
		Singleton<TextureQuality>.Instance.auto.v = false;
		Singleton<TextureQuality>.Instance.type.v = TextureQuality.Type.Max;
		popup.ui.SetScreen(popup.ui.sceneView);
		popup.ui.engine.CheckAvailableAndSetQuality(2);
	}

	private void ActivationSuccess_ActionButtonSetMaps()
	{
		Singleton<TextureQuality>.Instance.auto.v = false;
		Singleton<TextureQuality>.Instance.type.v = TextureQuality.Type.Max;
		popup.ui.SetScreen(popup.ui.sceneView);
	}

	/// <summary>
	/// true restores the captured colors and false applies the invalid tints. ColorBlock is a
	/// struct, so it is copied, edited and assigned back.
	/// </summary>
	private void SetInputFieldValid(TMP_InputField i, bool v)
	{
		i.placeholder.color = (v ? inputFieldColorPlaceholder : inputFieldColorInvalidPlaceholder);
		ColorBlock colors = ((Selectable)i).colors;
		colors.normalColor = (v ? inputFieldColorTransition : inputFieldColorInvalidTransition);
		((Selectable)i).colors = colors;
	}

	/// <summary>
	/// While the field is focused, the tint is reset before the Enter check. An empty submit by
	/// Enter therefore turns red again that frame, and the red persists only while the field is
	/// unfocused.
	/// </summary>
	private void LateUpdate()
	{
		if (subcontent == subcontentInput.gameObject)
		{
			if (focusedInput)
			{
				SetInputFieldValid(subcontentInput_fieldCode, v: true);
				if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
				{
					SubmitCheck();
				}
			}
			focusedInput = subcontentInput_fieldCode.isFocused;
		}
	}
}
