/*
 * Tracks which screen the user is viewing and passes screen names and events to the private
 * reporting helpers. A caller selects the mode: UpdateAsPreloader reports a fixed preloader
 * screen, and UpdateAsEngine hands over the engine. After that, LateUpdate builds a screen name at
 * most every half second from the view preset, the focused element and the open UI screen. The
 * current* fields hold the last reported parts, so a name goes out only when something changes.
 * The ad methods remember which ad is showing, so a later upgrade attempt and success can be tied
 * to it.
 */
namespace DrariFen.SSS3
{
    using com.kleberswf.lib.core;

    using UnityEngine;

    using DrariFen.SSS3.UI.Screens;
    using DrariFen.SSS3.UI.Screens.Components;

    //--------------------------------------------------------------------------------------

    [Prefab("SSS3Firebase", true)]
    public class SSS3Firebase : Singleton<SSS3Firebase>
    {
        /// <summary>
        /// When set, each reporting helper writes its call to the Unity log.
        /// </summary>
        bool traceLogs = false;

        bool currentIsPreloader;
        SSS3Engine engine;
        string currentPresetID = "";
        string currentElementID = "";
        string currentUIScreenID = "";
        string currentUIScreenSubID = "";
        float updateTime = -1;
        string adIDShow;
        /// <summary>
        /// NaN means no upgrade attempt has been recorded yet; LogUpgradeSuccess tests for it.
        /// </summary>
        float upgradeAttemptTime = float.NaN;
        string iapFromAdID;
        string screenName;
        string screenClass;

        /// <summary>
        /// Clears the tracked parts, so once the engine takes over, the first LateUpdate sees a
        /// change and reports the scene again.
        /// </summary>
        public void UpdateAsPreloader()
        {
            currentIsPreloader = true;
            engine = null;
            currentPresetID = "";
            currentElementID = "";
            currentUIScreenID = "";
            currentUIScreenSubID = "";
            FirebaseSetCurrentScreen("Preloader", "");
        }

        public void UpdateAsEngine(SSS3Engine _engine)
        {
            currentIsPreloader = false;
            engine = _engine;
        }

        bool firebaseReady;

        bool initDone = false;

        void LateUpdate()
        {
            // Throttles to one pass per half second. The initial -1 lets the first frame run;
            // after a run at 3.2 s, the next runs at 3.7 s or later.
            if (Time.time < updateTime + 0.50f)
                return;
            updateTime = Time.time;

            if (currentIsPreloader)
            {
                FirebaseSetCurrentScreen("Preloader", "");
                return;
            }

            if (engine == null)
                return;

            var viewPresets = engine.viewPresets.current;
            var focusElement = engine.view.target.focus.GetElementOrCreatedGroupKeyElement();

            if (viewPresets == ViewPresets.Type.Nightsky)
                focusElement = focusElement.selfTarget.GetNearestSphereBodyUpwards();

            var screen = engine.ui.screen;

            var cPresetID = viewPresets.ToString();
            var cElementID = focusElement != null ? focusElement.id : "";
            var cUIScreenID = "";
            var cUIScreenSubID = "";

            if (screen != null)
            {
                cUIScreenID = screen.GetScreenID();
                cUIScreenSubID = screen.GetSubScreenID();
            }

            // Three cases: a fully open planet menu reports "UI-PlanetMenu-<sub>-<element>"; the
            // scene view or no screen reports "<preset>-<element>", for example "Nightsky-mars"
            // with class "Nightsky"; any other screen reports "UI-<screen>-<sub>". The element
            // part is dropped when its id is empty.
            if (screen == null || screen == engine.ui.sceneView)
            {
                if (screen == engine.ui.sceneView && engine.ui.sceneView.planetMenu.finalStatus == DrariFen.UI.UITweenScreen.FinalStatus.Opened && engine.ui.sceneView.planetMenu.positionType == UI.Screens.Components.SceneView.PlanetMenu.PositionType.Opened)
                {
                    if (currentElementID != cElementID || currentUIScreenID != cUIScreenID || currentUIScreenSubID != cUIScreenSubID)
                    {
                        currentElementID = cElementID;
                        currentUIScreenID = cUIScreenID;
                        currentUIScreenSubID = cUIScreenSubID;
                        FirebaseSetCurrentScreen("UI-PlanetMenu-" + currentUIScreenSubID + (!string.IsNullOrEmpty(currentElementID) ? ("-" + currentElementID) : ""), "UI-PlanetMenu");
                    }
                }
                else
                {
                    if (currentPresetID != cPresetID || currentElementID != cElementID)
                    {
                        currentPresetID = cPresetID;
                        currentElementID = cElementID;
                        FirebaseSetCurrentScreen(currentPresetID + (!string.IsNullOrEmpty(currentElementID) ? ("-" + currentElementID) : ""), currentPresetID);
                    }
                }
            }
            else
            {
                // On other UI screens, changes of preset or focus are not reported; only the
                // screen and sub-screen ids count.
                if (currentUIScreenID != cUIScreenID || currentUIScreenSubID != cUIScreenSubID)
                {
                    currentUIScreenID = cUIScreenID;
                    currentUIScreenSubID = cUIScreenSubID;
                    FirebaseSetCurrentScreen("UI-" + currentUIScreenID + (!string.IsNullOrEmpty(currentUIScreenSubID) ? ("-" + currentUIScreenSubID) : ""), "UI-" + currentUIScreenID);
                }
            }
        }

        //------------------------------------------------------------------------
        // Messages

        public void AdShow(string _adID)
        {
            // Repeated calls for the ad already showing log once, until AdHide clears it or a
            // different ad is shown.
            if (adIDShow == _adID)
                return;

            adIDShow = _adID;
            FirebaseLogEvent("AdShow", "AdID", adIDShow);
        }

        public void AdClick(string _adID)
        {
            FirebaseLogEvent("AdClick", "AdID", _adID);
        }

        public void AdHide()
        {
            adIDShow = null;
        }

        public void LogUpgradeAttempt()
        {
            upgradeAttemptTime = Time.time;
            // Captures the ad showing at attempt time, so the later success is credited to that ad
            // even if the ad has since been hidden.
            iapFromAdID = adIDShow;
            if (string.IsNullOrEmpty(iapFromAdID))
                FirebaseLogEvent("PurchaseUpgradeAttempt");
            else
                FirebaseLogEvent("PurchaseUpgradeAttempt", "AdID", iapFromAdID);
        }

        public void LogUpgradeSuccess()
        {
            // Counts as a purchase only within 120 s of the last attempt. Attempt at 10 s and
            // success at 100 s gives 90, so a purchase is logged; success at 140 s gives 130, so
            // it is logged as without purchase. The attempt time is not reset, so a second success
            // inside the window also counts as a purchase.
            if (float.IsNaN(upgradeAttemptTime) || (Time.time - upgradeAttemptTime) > 120)  // No minigame or upgradeAttemptTime too long ago
                FirebaseLogEvent("UpgradeSuccessWithoutPurchase");
            else if (string.IsNullOrEmpty(iapFromAdID))
                FirebaseLogEvent("PurchaseUpgradeSuccess");
            else
                FirebaseLogEvent("PurchaseUpgradeSuccess", "AdID", iapFromAdID);
        }

        public void LogNBORegistration()
        {
            FirebaseLogEvent("NBORegistration");
        }

        public void LogNBORegistrationCancelled()
        {
            FirebaseLogEvent("NBORegistrationCancelled");
        }

        public void LogNBOUsage()
        {
            FirebaseLogEvent("NBOUsage");
        }

        public void LogActivationAttempt()
        {
            FirebaseLogEvent("ActivationAttempt");
        }

        public void LogActivationSuccess()
        {
            FirebaseLogEvent("ActivationSuccess");
        }

        //------------------------------------------------------------------------

        void FirebaseSetCurrentScreen(string _screenName, string _screenClass)
        {
            // Drops a repeat of the name and class last passed, so the preloader name set every
            // half second is handled only once.
            if (screenName == _screenName && screenClass == _screenClass)
                return;

            screenName = _screenName;
            screenClass = _screenClass;

            if (traceLogs) Debug.Log("____" + "FirebaseAnalytics.SetCurrentScreen(screenName[" + screenName + "], screenClass[" + screenClass + "])");
        }

        void FirebaseLogEvent(string name)
        {
            if (traceLogs) Debug.Log("____" + "FirebaseAnalytics.LogEvent(name[" + name + "])");
        }

        void FirebaseLogEvent(string name, string parameterName, string parameterValue)
        {
            if (traceLogs) Debug.Log("____" + "FirebaseAnalytics.LogEvent(name[" + name + "], parameterName[" + parameterName + "], parameterValue[" + parameterValue + "])");
        }

        void Init()
        {
            if (!initDone)
            {
                initDone = true;
            }
        }
    }
}
