/*
 * Runs the VR viewer's start-up and screen flow on top of Engine. InitEngine checks the six
 * component references, sets a fixed texture quality, prepares the UI, options and intro, and
 * starts the engine. It then opens VR mode or, after a short delay, the mode-selection screen.
 * Switching between VR and non-VR goes through VRModeSwitcher, which is handed the method to call
 * again once XR has been toggled. Each entry point fades the black screen and reaches the scene
 * through StartSceneView or StartView_VRPoint. Update does nothing until engineStarted is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Stores = com.kleberswf.unity.stores.integration;

using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.XR;

using System.Reflection;
using Vectrosity;

using com.kleberswf.lib.core;

using HeavyDutyInspector;
using TMPro;
using DrariFen.UI;
using DrariFen.VR.UI;
using UnityI18N = com.kleberswf.unity.i18n;
using EasyWebCamLib;

namespace DrariFen.VR {
  public class VREngine : Engine {
    public VRPoints points;
    public VRUIControl ui;
    public VROptions options;
    public VRInteract interact;
    public VRIntro intro;
    public VRRotation vrRotation;
    public MDist eyesScale = new MDist(1f, 0);

    public Light oculusControllerLight;

    [NonSerialized]
    public bool engineStarted;

    [NonSerialized]
    public bool engineFirstUpdateDone;

    /// <summary>
    /// Set the first time a non-VR scene is shown, so the help screen appears once and the controls
    /// screen appears afterwards.
    /// </summary>
    [NonSerialized]
    public bool helpNonVRFirstShowDone;

    /// <summary>
    /// Set when StartSceneView first starts the intro, so later scene views skip it.
    /// </summary>
    [NonSerialized]
    public bool introFirstStartDone;

    public VRModeSwitcher vrSwitcher;

    [NonSerialized]
    public bool enableUpdateVREngineSpecials = true;

    [NonSerialized]
    public bool useDeviceOrientationInNonVRMode = false;

    /// <summary>
    /// When true, SetDeviceOrientationOnNonVRMode treats device orientation as unavailable even if
    /// the sensors exist.
    /// </summary>
    [NonSerialized]
    public bool forceDeviceOrientationUnavailable;

    #region links
    public const string Link_SSS_Homepage = "https://www.astro-viewer.example/";
    
    public const string Link_SolarVR_GooglePlay = "https://play.google.com/store/apps/details?id=com.example.astroviewer.vr";
    public const string Link_SolarVR_IOS = "https://apps.apple.com/us/app/astro-viewer-vr/id0000000000";
    public const string Link_SSS_GooglePlay = "https://play.google.com/store/apps/details?id=com.example.astroviewer";
    public const string Link_SSS_IOS = "https://itunes.apple.com/us/app/astro-viewer/id0000000001";
    
    public const string Link_PlanetOrbiterVR_GooglePlay = "";
    public const string Link_PlanetOrbiterVR_IOS = "";
    public const string Link_SolarVR_Store = "";
    public const string Link_SSS_Store = "";
    public const string Link_PlanetOrbiterVR_Store = "";
    #endregion links

    public Material oculusControllerLineMaterial;
    public Texture oculusControllerLineTexture;
    private VectorLine oculusControllerLine;
    private const int oculusControllerLineSegments = 20;
    
    protected override void InitEngine(bool start) {
      // Joins the supported XR device names with a bar for the log, adding the separator only once
      // the string is non-empty; devices A and B give A|B.
      string xrSupportedDevices = "";
      foreach(string xrSupportedDevice in XRSettings.supportedDevices) {
        xrSupportedDevices += (!String.IsNullOrEmpty(xrSupportedDevices) ? "|" : "") + xrSupportedDevice;
      }
      Debug.Log("___VREngine Init() : XRSupportedDevices[" + xrSupportedDevices + "]");
      if(XRSettings.enabled) {
        UnityEngine.XR.InputTracking.disablePositionalTracking = true;
      }
      // Each missing reference logs an error and returns before anything is set up, so StartEngine
      // is never called, engineStarted stays false and Update does nothing.
      if(points == null) {
        Debug.LogError("VRPoints Missing!");
        return;
      }
      if(ui == null) {
        Debug.LogError("VRUIControl Missing!");
        return;
      }
      if(options == null) {
        Debug.LogError("VROptions Missing!");
        return;
      }
      if(interact == null) {
        Debug.LogError("VRInteract Missing!");
        return;
      }
      if(intro == null) {
        Debug.LogError("VRIntro Missing!");
        return;
      }
      if(vrRotation == null) {
        Debug.LogError("VRRotation Missing!");
        return;
      }

      Cursor.visible = false;

      {
        // Automatic quality is turned off and a fixed type is chosen: Mid when the unlock status
        // is unlocked or alphaVersion, otherwise Min.
        Singleton<TextureQuality>.Instance.Init();
        Singleton<TextureQuality>.Instance.auto.v = false;
        Singleton<TextureQuality>.Instance.type.v =
            Singleton<UnlockMobileVR>.Instance.status.unlocked || Singleton<UnlockMobileVR>.Instance.status.alphaVersion
            ? TextureQuality.Type.Mid
            : TextureQuality.Type.Min;
      }
      

      if(IsVRModeOculus()) {
        VRUIButton.interactType = VRUIButton.InteractType.Click; //Gaze doesn't work with VRModeOculus
      }

      // The UI starts on a black screen showing the loading label before the base engine is
      // initialised.
      ui.Init();
      ui.uiBlackScreen.SetBlack();
      ui.SetLabel(ui.loadingLabel);
      ui.loadingLabel.TweenFinish();
      
			vrSwitcher = new VRModeSwitcher();

      // The base is initialised without starting. StartEngine is called below once options, intro
      // and handlers are wired, so engineStarted is only set after that.
      base.InitEngine(start: false);
      
      options.Init();
      
      interact.enabled = false;
      intro.Init(this);
      // MouseScreenClick.A must already exist here; from now on any screen click runs
      // StartView_AfterIntro.
      MouseScreenClick.A.onClick = StartView_AfterIntro;
      intro.gameObject.SetActive(false);

      view.pointerEvents.enablePointerElements = false;
      view.addons.interactLook.enablePointerEventsZoom = false;

      // Eye separation is recomputed each time the view reports its groups ready.
      view.onUpdateView_GroupsReady += UpdateEyesSeparation;

      // Device orientation in non-VR mode defaults to on when the device has a gyroscope or an
      // accelerometer.
      useDeviceOrientationInNonVRMode = (SystemInfo.supportsGyroscope || SystemInfo.supportsAccelerometer);

			StartEngine();
      
			if(IsVRModeOculus()) {
				StartModeVR();
      } else {
				StartCoroutine(StartUICoroutine());
			}
		}
    protected override void StartEngine() {
      base.StartEngine();

      engineStarted = true;
    }
    /// <summary>
    /// Waits at least 0.25 s, then waits until at least 10 frames have passed since the coroutine
    /// began; if 15 frames ran during the wait, the loop is skipped.
    /// </summary>
    private IEnumerator StartUICoroutine() {
      _ = Time.time;
      int frame = Time.frameCount;
      yield return new WaitForSeconds(0.25f);
      while(Time.frameCount - frame < 10) {
        yield return new WaitForEndOfFrame();
      }
      SetScreenSelectMode();
    }

    #region eyes separation
    private void UpdateEyesSeparation() {
      if(!XRSettings.enabled) {
        return;
      }
      
      // Each group gets eyesScale converted into its own space, and results below 0.0001 become 0.
      for(int n = 0; n < view.groups.Count; n++) {
        ViewGroup group = view.groups[n];
        float sep = Metrics.ConvertSize((Metrics)eyesScale, group.space);
        if(sep < 0.0001f) {
          sep = 0;
        }
        group.SetVRScale(sep);
        view.addons.lensFlares.eyesScale.CopyFrom(eyesScale);
      }
    }
    #endregion eyes separation


    #region UI methods
    public void SetScreenSelectMode() {
      view.addons.interactFirstPerson.MoveStop(immediate: true);
      ui.ClearScreenAndLabel();
      
      // With XR on, VR is switched off first and this method is passed as the callback, so the
      // second call runs with XR off.
      if(XRSettings.enabled) {
        ui.uiBlackScreen.SetBlack();
        vrSwitcher.SetVRDisabled(SetScreenSelectMode);
        return;
      }

      // A running intro is stopped at once under a hard black screen and its solar system point is
      // cleared; otherwise the screen fades to black.
      if(intro.isActiveAndEnabled) {
        ui.uiBlackScreen.SetBlack();
        intro.UnsetActiveAndStop();
        intro.gameObject.SetActive(false);
        points.ClearPoint(VRPoints.VRPointType.SolarSystem);
      } else {
        ui.uiBlackScreen.TweenToBlack();
      }

      ui.SetScreen(ui.screenSelectMode);
    }

    public void StartModeNonVR() {
      ui.ClearScreenAndLabel();
      ui.SetLabel(ui.loadingLabel);

      // Same pattern as mode selection: XR is disabled first, then this method is re-entered to
      // start the scene.
      if(XRSettings.enabled) {
        vrSwitcher.SetVRDisabled(StartModeNonVR);
        return;
      }
      StartSceneView();
    }
    public void StartModeVR() {
      ui.ClearScreenAndLabel();
      ui.SetLabel(ui.loadingLabel);

      if(!XRSettings.enabled) {
        // On success the switcher calls StartModeVR again with XR enabled; on failure
        // StartModeVR_VRNotAvailable shows a popup that leads back to mode selection.
        vrSwitcher.SetVREnabled(StartModeVR, StartModeVR_VRNotAvailable);
        return;
      }
		  ui.ClearScreenAndLabelImmediate();
      ui.uiBlackScreen.SetBlack();
      StartSceneView();
    }
    private void StartModeVR_VRNotAvailable() {
      ui.SetPopupVRModeNotAvailable(SetScreenSelectMode);
    }
    public void SetDeviceOrientationOnNonVRMode(bool _useDeviceOrientationInNonVRMode) {
      // Setting the current value again does nothing, so the popup below only shows on a real
      // change.
      if(useDeviceOrientationInNonVRMode == _useDeviceOrientationInNonVRMode) {
        return;
      }
      useDeviceOrientationInNonVRMode = _useDeviceOrientationInNonVRMode;

      // Example: a request to enable on a device with neither gyroscope nor accelerometer stores
      // false and marks notAvailable; outside XR a popup is shown that continues to
      // StartSceneView.
      bool available = (SystemInfo.supportsGyroscope || SystemInfo.supportsAccelerometer) && !forceDeviceOrientationUnavailable;
      bool notAvailable = useDeviceOrientationInNonVRMode && !available;
      if(useDeviceOrientationInNonVRMode && !available) {
        useDeviceOrientationInNonVRMode = false;
      }

      if(notAvailable && !XRSettings.enabled) {
        ui.SetDeviceOrientationNotAvailable(StartSceneView);
      }
    }
    public void DisableDeviceOrientationOnNonVRModeFromUI() {
      SetDeviceOrientationOnNonVRMode(false);
      StartSceneView();
    }

    public void DisableDeviceOrientationOnNonVRModePopup() {
      ui.SetPopupDisableDeviceOrientation(DisableDeviceOrientationOnNonVRModeFromUI);
    }

    public void StartSceneView() {
      // The intro plays only once, before the first scene view, and never for the VROrbiter
      // project or in Oculus mode.
      bool viewAboutFirst = true;
      if(Singleton<ProjectSwitcher>.Instance.project == ProjectSwitcher.Project.VROrbiter) {
        viewAboutFirst = false;
      } else if(IsVRModeOculus()) {
        viewAboutFirst = false;
      }

      if(viewAboutFirst && !introFirstStartDone) {
        introFirstStartDone = true;
        StartView_Intro();
        
        return;
      }

      if(XRSettings.enabled) {
        ui.ClearScreenAndLabel();
      } else if(!helpNonVRFirstShowDone) {
        helpNonVRFirstShowDone = true;
        ui.SetScreen(ui.screenHelpNonVR);
      } else {
        ui.SetScreen(ui.screenControlsNonVR);
      }

      // After the screen is chosen the black overlay fades out; a default solar system point is
      // started only if no point is set yet.
      ui.uiBlackScreen.TweenToTrans();

      if(points.pointType == VRPoints.VRPointType.None) {
        StartView_VRPoint(VRPoints.VRPointType.SolarSystem);
      }
    }

    public void StartView_Intro() {
      ui.ClearScreen();
      // If the intro is still running, it is told to stop with a tween and to call this method
      // again when done.
      if(intro.isActiveAndEnabled) {
        intro.SetStopTween(StartView_Intro);
        return;
      }

      ui.ClearScreenAndLabel();
      // Once the screen is black, the point is reset and SolarSystem is queued as pending so
      // StartView_AfterIntro continues there. In XR with gaze interaction, the intro label is
      // removed again.
      ui.uiBlackScreen.TweenToBlack(delegate () {
        points.pointType = VRPoints.VRPointType.None;
        points.pointTypePending = VRPoints.VRPointType.SolarSystem;
        intro.SetActiveAndBegin();
        ui.SetLabel(ui.introLabel);
        if(XRSettings.enabled
        && VRUIButton.interactType == VRUIButton.InteractType.Gaze)
        {
          ui.ClearLabel();
        }
      });
    }
    public void StartView_AfterIntro() {
      VRPoints.VRPointType newPointType = points.pointTypePending != VRPoints.VRPointType.None ? points.pointTypePending : VRPoints.VRPointType.SolarSystem;
      StartView_VRPoint(newPointType);
    }

    public void StartView_VRPoint(VRPoints.VRPointType point) {
      ui.ClearScreen();
      
      // While the intro runs, the requested point is stored as pending and the intro is stopped;
      // StartView_AfterIntro then comes back here with that point.
      if(intro.isActiveAndEnabled) {
        points.pointTypePending = point;
        intro.SetStopTween(StartView_AfterIntro);
        return;
      }

      ui.ClearScreenAndLabel();

      points.pointTypePending = point;
      ui.SetLabel(ui.loadingLabel);

      // The point is switched only once the screen is black. The overlay then fades out again,
      // with view.CheckElementBundlesReady passed alongside the completion callback that picks the
      // screen.
      ui.uiBlackScreen.TweenToBlack(delegate() {
        points.SetPoint(points.pointTypePending);

        view.addons.interactLook.Stop();

        ui.uiBlackScreen.TweenToBlackAndBackToTrans(delegate () {
          if(XRSettings.enabled) {
            ui.ClearScreenAndLabel();
          } else if(!helpNonVRFirstShowDone) {
            helpNonVRFirstShowDone = true;
            ui.SetScreen(ui.screenHelpNonVR);
          } else {
          ui.SetScreen(ui.screenControlsNonVR);
          }
        }, view.CheckElementBundlesReady);
      });
    }
    public void SetScreenViewSelect() {
      view.addons.interactFirstPerson.MoveStop(immediate: false);
      ui.SetScreen(XRSettings.enabled ? ui.screenViewSelectVR : ui.screenViewSelect);
    }
    public void SetScreenVRPointerMenu() {
      if(XRSettings.enabled) {
        ui.SetScreen(ui.screenVRPointerMenu);
      }
    }
    public void SetScreenAbout() {
      view.addons.interactFirstPerson.MoveStop(immediate: true);
      ui.SetScreen(ui.screenAbout);
    }
    #endregion UI methods


    #region VRInteract
    #region MenuPosition
    #region MenuPosition [Click]
    #endregion MenuPosition [Click]

    #region MenuPosition [Gaze]
    #endregion MenuPosition [Gaze]
    #endregion MenuPosition
    #endregion VRInteract

    protected override void Update() {
      if(!engineStarted) { return; }
      // vrRotation writes view.target.rotation by reference before base.Update, so the base sees
      // this frame's rotation.
      vrSwitcher.Frame();
      if(Input.GetKeyDown(KeyCode.Escape)) { ui.SetScreenBack(); }
      ui.Frame();
      if(interact.enabled) { interact.Frame(); }
      if(intro.isActiveAndEnabled) { intro.Frame(); }
      vrRotation.Frame(ref view.target.rotation);
      base.Update();
    }

    #region utilities
    public void RestartScene() {
      ui.SetLabel(ui.loadingLabel);

      StartCoroutine(RestartSceneCoroutine());
    }
    /// <summary>
    /// Waits 1 s after the loading label is shown, then loads the preloader scene.
    /// </summary>
    private IEnumerator RestartSceneCoroutine() {
      yield return new WaitForSeconds(1f);
			SceneManager.LoadScene("EnginePreloader");
    }
    public void LoadQRScanScene() {
      ui.SetLabel(ui.loadingLabel);

      StartCoroutine(LoadQRScanSceneCoroutine());
    }
    private IEnumerator LoadQRScanSceneCoroutine() {
      yield return new WaitForSeconds(1f);
      SceneManager.LoadScene("QRScanScene");
    }
    public void OpenURL(string url) {
      Application.OpenURL(url);
    }
    public void OpenStoreSolarVR() {
      OpenURL("");
    }
    public void OpenStorePrileVio() {
      OpenURL("");
    }
    public void OpenSolarHomepage() {
      OpenURL(Link_SSS_Homepage);
    }

		#region VRMode
    public static bool IsVRModeOculus() {
      return false; //because Oculus isn't supported in Cardboard mode
    }
		#endregion VRMode
    #endregion utilities
  }
}
