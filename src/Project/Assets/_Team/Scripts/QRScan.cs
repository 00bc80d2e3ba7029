/*
 * Runs the QR activation screen as a status machine. LateUpdate moves time- and frame-based
 * statuses forward, and SetStatus records when each status began, starts or stops the decoder and
 * redraws the UI. A decoded code is stored and passed to SendQRCode, and the popup buttons return
 * to scanning or carry on activation. Cancelling enters Closing, which after ten frames loads the
 * "EnginePreloader" scene.
 */
using System;
using com.kleberswf.lib.core;
using com.kleberswf.lib.events;
using DrariFen.SSS3;
using DrariFen.UI;
using RateUs;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace DrariFen
{
    public class QRScan : MonoBehaviour
    {
        public QRCodeDecodeController qrController;
        public GameObject qrHolder;

        /// <summary>
        /// Starts at Pending so the first LateUpdate moves to Loading through SetStatus, which is
        /// what first draws the UI.
        /// </summary>
        [NonSerialized] public Status status = Status.Pending;
        private string qrResult = "";
        private ActivationResult activationResult = ActivationResult.None;

        /// <summary>
        /// Frame and time of the last status change, read by the Closing frame wait and the Loading
        /// time wait.
        /// </summary>
        private int statusFrame = -1;
        private float statusTime = -1;

        private bool isTorchOn = false;

        public CanvasUtils canvasUtils;
        public Camera uiCamera;
        public GameObject uiControls;
        public GameObject uiPopup;

        public UIButton uiControls_buttonCancel;
        public UIButton uiControls_buttonTorch;

        public GameObject popupContent_Loading;
        public GameObject popupContent_Connecting;
        public GameObject popupContent_ConnectionError;
        public GameObject popupContent_InvalidCode;
        public GameObject popupContent_ActivationSuccessfulSSS3;
        public GameObject popupContent_ActivationSuccessfulVR;
        public GameObject popupContent_RequestPermissionCamera;
        public GameObject popupContent_RequestPermissionCameraFailed;
        /// <summary>
        /// Built in Awake; UpdateUI shows the one entry matching the status and hides all the
        /// others.
        /// </summary>
        GameObject[] popupContents;

        public UIButton popupContent_ConnectionError_buttonTryAgain;
        public UIButton popupContent_ConnectionError_buttonBack;
        public UIButton popupContent_InvalidCode_buttonOk;
        public UIButton popupContent_ActivationSuccessfulSSS3_buttonSetBoth;
        public UIButton popupContent_ActivationSuccessfulSSS3_buttonSetMaps;
        public UIButton popupContent_ActivationSuccessfulVR_buttonOk;
        public UIButton popupContent_RequestPermissionCamera_buttonOk;
        public UIButton popupContent_RequestPermissionCameraFailed_buttonBack;

        public enum Status
        {
            Pending,
            Loading,
            Scanning,
            Connecting,
            ConnectionError,
            InvalidCode,
            ActivationSuccessful,
            Closing,
            Closed,
            CameraPermissionInfo,
            CameraPermissionInfoDenied
        }

        enum ActivationResult
        {
            None,
            MapsOnly,
            MapsAndQuality
        }

        public void Awake()
        {
            qrController.onQRScanFinished += ActionScanResult;

            uiControls_buttonCancel.onClick += CloseScene;
            uiControls_buttonTorch.onClick += ActionSwitchTorch;

            popupContent_ConnectionError_buttonTryAgain.onClick += SendQRCode;
            // Both the connection-error back button and the invalid-code button return to live
            // scanning, which restarts the decoder.
            popupContent_ConnectionError_buttonBack.onClick += () => { SetStatus(Status.Scanning); };
            popupContent_InvalidCode_buttonOk.onClick += () => { SetStatus(Status.Scanning); };
            popupContent_ActivationSuccessfulSSS3_buttonSetBoth.onClick += ActivationSuccessSSS3_ActionButtonSetBoth;
            popupContent_ActivationSuccessfulSSS3_buttonSetMaps.onClick += ActivationSuccessSSS3_ActionButtonSetMaps;
            popupContent_ActivationSuccessfulVR_buttonOk.onClick += ActivationSuccessVR_ActionButtonOk;

            popupContents = new GameObject[]{
                popupContent_Loading,
                popupContent_Connecting,
                popupContent_ConnectionError,
                popupContent_InvalidCode,
                popupContent_ActivationSuccessfulSSS3,
                popupContent_ActivationSuccessfulVR,
                popupContent_RequestPermissionCamera,
                popupContent_RequestPermissionCameraFailed
            };
        }

        private void LateUpdate()
        {
            // Each status either advances on its own or waits for a button or callback to call
            // SetStatus.
            switch (status)
            {
                case Status.Pending:
                    SetStatus(Status.Loading);
                    break;

                case Status.Loading:
                case Status.CameraPermissionInfo:
                case Status.CameraPermissionInfoDenied:
                    // The holder is turned on during Loading, and scanning begins two seconds
                    // after Loading started. The camera permission statuses wait here without
                    // advancing.
                    if (status == Status.Loading)
                    {
                        if (!qrHolder.gameObject.activeSelf)
                        {
                            qrHolder.gameObject.SetActive(true);
                        }

                        if (Time.time >= statusTime + 2.0f)
                        {
                            SetStatus(Status.Scanning);
                        }
                    }
                    break;

                case Status.Closing:
                    // The loading content stays up for at least ten frames after Closing begins
                    // before the scene switch.
                    if (Time.frameCount >= statusFrame + 10)
                    {
                        SetStatus(Status.Closed);

                        // Quality level 5 is set only for SSS3 when the activation result is
                        // MapsAndQuality.
                        if (ProjectSwitcher.Instance.project == ProjectSwitcher.Project.SSS3 && activationResult == ActivationResult.MapsAndQuality)
                        {
                            QualitySettings.SetQualityLevel(5, true);
                        }

                        SceneManager.LoadScene("EnginePreloader");
                        return;
                    }
                    break;

                // Closed returns before the canvas scale update, as does the Closing branch once
                // it loads the next scene.
                case Status.Closed:
                    return;
            }
            canvasUtils.canvasScaler.UpdateCanvasScale();
        }

        public void SetStatus(Status _status)
        {
            // Setting the same status again does nothing, so the decoder is not restarted and the
            // wait timers are not reset.
            if (status == _status)
                return;

            status = _status;
            statusFrame = Time.frameCount;
            statusTime = Time.time;

            // StopWork is called only once the holder is active, so the move from Pending to
            // Loading, while the holder is still off, skips it.
            if (status == Status.Scanning)
            {
                qrController.StartWork();
            }
            else if (qrHolder.gameObject.activeSelf)
            {
                qrController.StopWork();
            }

            UpdateUI();
        }

        private void UpdateUI()
        {
            if (status == Status.Scanning)
            {
                // Scanning clears depth only, so whatever earlier cameras rendered (the scanner
                // view) stays visible behind the controls. Every other status covers the screen
                // with solid black and a popup.
                uiCamera.clearFlags = CameraClearFlags.Depth;
                uiControls.SetActive(true);
                uiPopup.SetActive(false);
            }
            else
            {
                uiCamera.backgroundColor = Color.black;
                uiCamera.clearFlags = CameraClearFlags.SolidColor;
                uiControls.SetActive(false);

                GameObject activeContent = null;
                switch (status)
                {
                    case Status.Pending:
                    case Status.Loading:
                    case Status.Closing:
                    case Status.Closed:
                        activeContent = popupContent_Loading;
                        break;

                    case Status.Connecting:
                        activeContent = popupContent_Connecting;
                        break;

                    case Status.ConnectionError:
                        activeContent = popupContent_ConnectionError;
                        break;

                    case Status.InvalidCode:
                        activeContent = popupContent_InvalidCode;
                        break;

                    case Status.ActivationSuccessful:
                        // For a project that is neither SSS3 nor VR no content is chosen, and the
                        // popup stays hidden.
                        switch (ProjectSwitcher.Instance.project)
                        {
                            case ProjectSwitcher.Project.SSS3:
                                activeContent = popupContent_ActivationSuccessfulSSS3;
                                break;

                            case ProjectSwitcher.Project.VR:
                                activeContent = popupContent_ActivationSuccessfulVR;
                                break;
                        }
                        break;

                    case Status.CameraPermissionInfo:
                        activeContent = popupContent_RequestPermissionCamera;
                        break;

                    case Status.CameraPermissionInfoDenied:
                        activeContent = popupContent_RequestPermissionCameraFailed;
                        break;
                }

                // Hides the whole popup when nothing matches, and otherwise keeps exactly one
                // content object active.
                uiPopup.SetActive(activeContent != null);
                foreach (var content in popupContents)
                {
                    content.SetActive(content == activeContent);
                }
            }
        }

        /// <summary>
        /// The decoded text is kept so SendQRCode, which also serves the try-again button, can
        /// resend the same code.
        /// </summary>
        private void ActionScanResult(string result)
        {
            qrResult = result;
            SendQRCode();
        }

        private void SendQRCode()
        {
        }

        private void ActivationSuccess()
        {
        }

        private void ActivationSuccessSSS3_ActionButtonSetMaps()
        {
        }

        private void ActivationSuccessSSS3_ActionButtonSetBoth()
        {
        }

        private void ActivationSuccessVR_ActionButtonOk()
        {
        }

        /// <summary>
        /// Enters Closing before stopping the decoder. LateUpdate then finishes the switch to the
        /// preloader scene.
        /// </summary>
        private void CloseScene()
        {
            SetStatus(Status.Closing);
            isTorchOn = false;
            qrController.StopWork();
        }

        private void ActionSwitchTorch()
        {
        }
    }
}
