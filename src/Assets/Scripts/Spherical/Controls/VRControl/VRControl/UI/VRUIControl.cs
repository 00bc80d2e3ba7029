/*
 * Coordinates the VR menu screens, overlay labels, shared background, black screen and gaze
 * pointer. Init wires everything and must run before Frame, which each call uses to advance the
 * black-screen tween, scale the canvas for XR, update the background and keep the pointer attached
 * to the camera. SetScreen opens one screen and closes the rest, and screens and labels exclude
 * each other: SetLabel clears the screen, and SetScreen clears the labels. The screenPrev field
 * remembers the last navigable screen, which back navigation and background fading both use.
 */
using UnityEngine;
using UnityEngine.XR;
using DrariFen.UI;
using DrariFen.VR.UI.Screens;

namespace DrariFen.VR.UI {
    public class VRUIControl : MonoBehaviour {
        public VREngine engine;
        public CanvasUtils canvasUtils;
        public VRUIBlackScreen uiBlackScreen;
        public VRPointerGraphics pointerGraphics;

        public Canvas worldSpaceCanvas;
        public RectTransform pointerGraphicsHolder_MoveWithCamera;
        public RectTransform pointerGraphicsHolder_Static;

        public RectTransform canvasOffset;

        public VRUIBackground uiBackground;

        public VRUIScreen_SelectMode screenSelectMode;
        public VRUIScreen_ChooseVRInteractMode screenChooseVRInteractMode;
        public VRUIScreen_About screenAbout;
        public VRUIScreen_HelpVRClick screenHelpVRClick;
        public VRUIScreen_HelpVRGaze screenHelpVRGaze;
        public VRUIScreen_HelpNonVR screenHelpNonVR;
        public VRUIScreen_ControlsNonVR screenControlsNonVR;
        public VRUIScreen_ViewSelect screenViewSelect;
        public VRUIScreen_ViewSelect screenViewSelectVR;
        public VRUIScreen_Popup screenPopup;
        public VRUIScreen_VRPointerMenu screenVRPointerMenu;

        [System.NonSerialized]
        public VRUIScreen screen;

        VRUIScreen screenPrev;

        VRUIScreen[] screensList;

        public VRUIScreen_LoadingLabel loadingLabel;
        public VRUIScreen_IntroLabel introLabel;

        VRUIScreen[] labelsList;

        float originalUIScale;

        public VRUITempVRStatus tempVRStatus;

        public void Init() {

            // The inspector scale is kept so that Frame can halve it in XR without compounding the
            // change each frame.
            originalUIScale = canvasUtils.canvasScaler.manualScale;

            uiBackground.Init();
            // A click on the background acts as the back action.
            uiBackground.onClick += SetScreenBack;

            screensList = new VRUIScreen[]{
                screenSelectMode,
                screenChooseVRInteractMode,
                screenAbout,
                screenHelpVRClick,
                screenHelpVRGaze,
                screenHelpNonVR,
                screenControlsNonVR,
                screenViewSelect,
                screenViewSelectVR,
                screenPopup,
                screenVRPointerMenu,
            };
            labelsList = new VRUIScreen[]{
                loadingLabel,
                introLabel,
            };

            foreach(var screen in screensList) { screen.Init(this); }
            foreach (var label in labelsList) { label.Init(this); }

            loadingLabel.Init(this);
            introLabel.Init(this);

            tempVRStatus.Init(engine);
        }

        public void SetScreen(VRUIScreen _screen) {
            if (screen == _screen) { return; }

            // Popup, interaction-mode chooser and help screens are not stored as screenPrev, so
            // back navigation from a popup or About decides from the last screen that is none of
            // these.
            if (screen != screenPopup && screen != screenChooseVRInteractMode && screen != screenHelpNonVR && screen != screenHelpVRClick && screen != screenHelpVRGaze)
            {
                screenPrev = screen;
            }
            
            screen = _screen;

            foreach (var _screenE in screensList) {
                if (_screenE == _screen) {
                    _screenE.TweenOpen();
                }
                else {
                    _screenE.TweenClose();
                }
            }

            // The non-VR help screen also opens the controls screen; this must come after the
            // loop, which has just started closing it.
            if (screen == screenHelpNonVR)
            {
                screenControlsNonVR.TweenOpen();
            }

            ClearLabel();

            if (screen == screenVRPointerMenu || screen == screenViewSelectVR) {

                pointerGraphics.Show();
                // TweenFinish is called on the pointer menu when it was the previous screen, after
                // the loop above has started its close.
                if(screenPrev == screenVRPointerMenu) {
                    screenVRPointerMenu.TweenFinish();
                }
            }
            else {
                pointerGraphics.Hide();
            }

        }

        public void SetCanvas3DRotation(Vector3 canvas3DRotation) {
            SetCanvas3DRotation(Quaternion.Euler(canvas3DRotation));
        }



        /// <summary>
        /// Keeps the canvas at its current distance from the camera and moves it along the rotated
        /// forward: with a distance of 2 and Euler (0, 90, 0), forward becomes (1, 0, 0), so the
        /// canvas sits 2 units along world x from the camera, turned to match.
        /// </summary>
        public void SetCanvas3DRotation(Quaternion canvas3DRotation) {
            var camPos = worldSpaceCanvas.worldCamera.transform.position;
            var camToCanvasDistance = Vector3.Distance(camPos, worldSpaceCanvas.transform.position);
            worldSpaceCanvas.transform.position = camPos + canvas3DRotation * Vector3.forward * camToCanvasDistance;

            worldSpaceCanvas.transform.rotation = canvas3DRotation;
        }

        public void SetLabel(VRUIScreen _label) {

            foreach (var _screenE in labelsList) {

                if (_screenE == _label) {
                    _screenE.TweenOpen();
                }
                else {
                    _screenE.TweenClose();
                }
            }

            // Showing a label closes any open screen.
            ClearScreen();
        }

        public void ClearScreen() {
            if (screen == null) { return; }
            // Keeping the closed screen in screenPrev makes UpdateUIBackground fade the background
            // by the screens' open percentages instead of taking the both-null branch, which jumps
            // to fully opaque.
            screenPrev = screen;
            screen = null;

            foreach (var _screenE in screensList) {
                _screenE.TweenClose();
            }
            pointerGraphics.Hide();
        }

        public void ClearLabel() {
            foreach (var _screenE in labelsList) {
                _screenE.TweenClose();
            }
        }

        public void ClearScreenAndLabel() {
            ClearScreen();
            ClearLabel();
        }

        public void ClearScreenAndLabelImmediate() {
            ClearScreen();
            ClearLabel();

            // TweenFinish is called on every screen and label after their closes have been
            // started.
            foreach (var _screenE in screensList) {
                _screenE.TweenFinish();
            }
            foreach (var _screenE in labelsList) {
                _screenE.TweenFinish();
            }
            pointerGraphics.HideImmediate();
        }

        public void SetScreenBack() {
            // Back from mode selection offers the exit popup unless
            // ProjectSwitcher.Instance.disableExit is set, in which case nothing happens.
            if (screen == screenSelectMode) {
                if (!ProjectSwitcher.Instance.disableExit)
                {
                    SetPopup(VRUIScreen_Popup.PopupType.ExitApp);
                }
            }
            else if (screen == screenChooseVRInteractMode) {
                engine.SetScreenSelectMode();
            }
            else if (screen == screenHelpVRClick || screen == screenHelpVRGaze) {
                SetScreen(screenChooseVRInteractMode);
            }
            else if (screen == screenViewSelect || screen == screenViewSelectVR) {
                engine.StartSceneView();
            }
            else if (screen == screenPopup || screen == screenAbout) {
                // Popup and About return to mode selection when that was the previous screen, and
                // to the scene view otherwise.
                if (screenPrev == screenSelectMode) {
                    engine.SetScreenSelectMode();
                }
                else {
                    engine.StartSceneView();
                }
            }
            else {
                engine.SetScreenSelectMode();
            }
        }
		
        public void SetPopup(VRUIScreen_Popup.PopupType type) {

            screenPopup.SetType(type);
            SetScreen(screenPopup);
            
        }
        public void SetPopupVRModeNotAvailable(System.Action onConfirm) {
            screenPopup.contentVRModeNotAvailable.SetButtonAction(onConfirm);
            SetPopup(VRUIScreen_Popup.PopupType.VRModeNotAvailable);
        }
        public void SetPopupDisableDeviceOrientation(System.Action onConfirm) {
            screenPopup.contentDisableDeviceOrientation.SetButtonAction(onConfirm);
            SetPopup(VRUIScreen_Popup.PopupType.DisableDeviceOrientation);
        }
        public void SetDeviceOrientationNotAvailable(System.Action onConfirm) {
            screenPopup.contentDeviceOrientationNotAvailable.SetButtonAction(onConfirm);
            SetPopup(VRUIScreen_Popup.PopupType.DeviceOrientationNotAvailable);
        }
        public void SetPopupMessage(string message, bool closeable) {
            screenPopup.contentMessage.SetMessage(message, closeable);
            SetPopup(VRUIScreen_Popup.PopupType.Message);
        }
        public void SetPopupMessageWithActionOnClose(string message, System.Action action) {
            screenPopup.contentMessage.SetMessageWithActionOnClose(message, action);
            SetPopup(VRUIScreen_Popup.PopupType.Message);
        }

        public bool IsTransparent() {
            if (!uiBackground.gameObject.activeInHierarchy) { return true; }
            return uiBackground.GetOpacity() < 1;
        }

        public void Frame() {
            uiBlackScreen.Frame();

            // Set from the cached value each frame, so a scale of 1 becomes 0.5 while XR is
            // enabled and returns to 1 when it is not.
            canvasUtils.canvasScaler.manualScale = originalUIScale * (XRSettings.enabled ? 0.5f : 1);
            canvasUtils.canvasScaler.UpdateCanvasScale();

            UpdateUIBackground();

            if (!VREngine.IsVRModeOculus()) {
                // Outside Oculus mode the pointer is parented to the holder that moves with the
                // camera and is centred on it; the parent check avoids reparenting every frame.
                if (pointerGraphics.transform.parent != pointerGraphicsHolder_MoveWithCamera) {
                    pointerGraphics.transform.SetParent(pointerGraphicsHolder_MoveWithCamera, false);
                }
                pointerGraphics.transform.localPosition = Vector3.zero;
            }
        }

        void UpdateUIBackground() {
            // In XR the background is hidden and none of the opacity logic runs.
            if (XRSettings.enabled) {
                uiBackground.gameObject.SetActive(false);
                return;
            }

            bool uiBackgroundButtonEnable = screen != null && screen.enableBackOnBackgroundClick;

            float uiBackgroundOpacity = 0;
            // Between two screens, the opacity follows the new screen's opening: going from 1 to 0
            // at 30% opened gives 0.7.
            if ((screenPrev != null && screen != null)) {
                uiBackgroundOpacity = Mathf.Lerp(screenPrev.backgroundOpacity, screen.backgroundOpacity, screen.GetTweenOpenedPercentLinear());
            }
            else if (screenPrev == null && screen == null)
            {
                // With no screen now and none before, the background is fully opaque.
                uiBackgroundOpacity = 1;
            }
            else {
                // Otherwise each screen, then each label, adds its backgroundOpacity weighted by
                // how far it is open, stopping at 1; two screens of 0.8, each half open, sum to
                // 0.8.
                foreach (var _screen in screensList) {
                    if (_screen.backgroundOpacity > 0) {
                        uiBackgroundOpacity += _screen.backgroundOpacity * _screen.GetTweenOpenedPercentLinear();
                        if (uiBackgroundOpacity >= 1) {
                            uiBackgroundOpacity = 1;
                            break;
                        }
                    }
                }
                if (uiBackgroundOpacity < 1) {
                    foreach (var _label in labelsList) {
                        if (_label.backgroundOpacity > 0) {
                            uiBackgroundOpacity += _label.backgroundOpacity * _label.GetTweenOpenedPercentLinear();
                            if (uiBackgroundOpacity >= 1) {
                                uiBackgroundOpacity = 1;
                                break;
                            }
                        }
                    }
                }
            }

            // The background stays active while its button is enabled, even at opacity 0, so a
            // click on empty space can still go back.
            uiBackground.gameObject.SetActive(uiBackgroundOpacity > 0 || uiBackgroundButtonEnable);
            uiBackground.SetOpacity(uiBackgroundOpacity);

            uiBackground.EnableButton(uiBackgroundButtonEnable);
        }

    }
}
