/*
 * Runs the SSS3 scene on top of the base Engine. InitEngine wires the singletons, UI, options and
 * intro, and StartEngine then either restores saved options or starts the intro. Each Update first
 * decides whether anything changed: auto update is on, the view, date or options changed, or a
 * view or options change happened within the last 1.5 seconds. Only then does it run the base
 * update, preset tracking, the double-click action and the lock and version checks. Target actions
 * turn a clicked or searched element into info, visit, look-at or set-time behavior. Higher
 * quality levels need an unlock, and a quality change reloads the "EnginePreloader" scene after a
 * one-second delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using com.kleberswf.lib.data.value;
using com.kleberswf.lib.core;
using DrariFen.SSS3.UI;
using DrariFen.SSS3.UI.Screens;


namespace DrariFen.SSS3 {

    /// <summary>
    /// Engine subclass that adds the UI, intro, options and unlock rules to the base frame loop.
    /// </summary>
    public class SSS3Engine : Engine {

        public ViewPresets viewPresets;
        public SSS3UIControl ui;
        public SSS3Intro intro;
        public SSS3Options options;

        public bool autoUpdateOnlyOnChange = true;
        /// <summary>
        /// Time.time of the last view or options change. The starting value of -1 means the
        /// 1.5-second window ends at Time.time 0.5 if no change has been recorded yet.
        /// </summary>
        float changedFlagTime = -1;

        //--------------------------------------------------- INIT

        protected override void InitEngine(bool start) {
            // Passes false so the base does not start the engine; this override starts it at the
            // end, once the UI, options and intro exist.
            base.InitEngine(false);

            Singleton<SSS3Firebase>.Instance.UpdateAsEngine(this);

            // Without a UI the method returns here, so nothing below runs and StartEngine is never
            // called.
            if (ui == null) {
                Debug.LogError("SSS3UIControl Missing!");
                return;
            }

            Singleton<UnlockDesktop>.Instance.Init();
            Singleton<UnlockDesktop>.Instance.ClearActions();

            Singleton<FontBundleLoader>.Instance.auto.LoadCurrent();
            Singleton<AudioManager>.Instance.InitAndLoad();
            Singleton<AudioManager>.Instance.SetEnabled();
            Singleton<TextureQuality>.Instance.Init();

            // Texture quality changes now go through CheckAvailableTextureQuality, which allows
            // only Mid unless qualities are unlocked.
            Singleton<TextureQuality>.Instance.type.checkAvailable = CheckAvailableTextureQuality;

            // The UI is initialized before options and intro, and both it and the intro get this
            // engine.
            ui.Init(this);
            options.Init();

            intro.Init(this);

            if (start) {
                StartEngine();
            }
        }

        protected override void StartEngine() {
            // Star counts are updated before the scene view is shown so the first frame uses the
            // current limits.
            options.UpdateStarsCountFromAutoAndLimits();
            ui.SetScreen(ui.sceneView);

            // If saved options exist they are applied, the options screen is set to system
            // settings and the intro is stopped. Otherwise the intro plays. base.StartEngine runs
            // last in both cases.
            bool optionsLoadAvailable = options.IsLoadAvalilable();
            if (optionsLoadAvailable) {
                options.LoadAndApply();
                ui.options.SetContent(SSS3UIScreen_Options.ContentType.SystemSettings);
                intro.UnsetActiveAndStop();
            }
            else {
                intro.SetActiveAndBegin();
            }

            base.StartEngine();
        }

        //--------------------------------------------------- UPDATE

        protected override void Update() {
            // Sets the orbit maximum distance once, on the first frame it is still zero. It copies
            // the Milky Way radius and triples it, so a radius of size 10 gives 30. If the radius
            // size is zero, this repeats every frame.
            if (view.addons.interactOrbit.distMax.size == 0) {
                view.addons.interactOrbit.distMax.CopyFrom(view.elementsAll.milkyWay.radius);
                view.addons.interactOrbit.distMax.size *= 3;
            }

            // With autoUpdate on, every frame counts as changed and the change detection below is
            // skipped.
            bool anyChanged = autoUpdate;
            
            // INTRO

            if (autoUpdate && intro.isActiveAndEnabled) {
                intro.Frame();
                anyChanged = true;
            }

            // OPTIONS
            
            if (autoUpdate) {
                options.Frame();
            }

            // GetAndResetChanged clears each flag, so a change is seen on one frame only. A view
            // or options change opens a 1.5-second window: a change at 10.0 keeps frames updating
            // until 11.5. A date change alone does not open the window.
            if (!anyChanged) {
                bool viewChanged = view.GetAndResetChanged();
                bool engineChanged = date.GetAndResetChanged();
                bool optionsChanged = options.changed;

                if (viewChanged || optionsChanged) {
                    changedFlagTime = Time.time;
                }
                bool delayFlag = Time.time < changedFlagTime + 1.5f;
                
                anyChanged = (viewChanged || engineChanged || optionsChanged || delayFlag);
            }

            // Only the engine that is the current Instance, and only on changed frames, does any
            // of the work below.
            if (
                isActiveAndEnabled
                && anyChanged
                && Instance == this
            ) {
                
                ui.canvasUtils.canvasScaler.UpdateCanvasScale();
                options.UpdateStarsCountFromAutoAndLimits();

                // The UI decides whether the view may update. On the engine's init frame the
                // update runs anyway.
                var anyUIScreenHovered = ui.CheckViewUpdateAllowedByUI();

                if (anyUIScreenHovered || Time.frameCount == initFrame) {

                    // DOUBLE CLICK ACTION

                    if (view.pointerEvents.doubleClick) {
                        // The double-click action runs before base.Update, so the view update in
                        // the same frame already includes its selection or tween.
                        var downElement = view.pointerEvents.GetElementDown();
                        ActionElementTarget(downElement, GetTargetDoubleClickActionType(downElement));
                    }

                    base.Update();

                    viewPresets.UpdateCurrentPreset();

                    // Screens are hidden and raycasts blocked only during a real move: moving, a
                    // log distance above 10, and easing not finished. Short moves leave the UI
                    // visible.
                    bool moving = view.addons.interactMove.moving && view.addons.interactMove.moveLogDistanceFull > 10 && !view.addons.interactMove.easeReached;
                    ui.HideScreens(moving);
                    view.pointerEvents.BlockRaycast(moving, true);
                }

                // KEYS
                
                if (Input.GetKeyDown(KeyCode.Escape)) {
                    ui.CheckScreenBack();
                }

                // While the desktop is locked and no trial is running, the login screen is forced,
                // unless the login or a popup is already showing. During a trial, the login
                // switches to its trial-finished state once the trial ends.
                if (!intro.isActiveAndEnabled) {
                    if (!Singleton<UnlockDesktop>.Instance.status.unlocked) {
                        if (!Singleton<UnlockDesktop>.Instance.trial.running) {
                            if (ui.screen != ui.desktopLogin && ui.screen != ui.popup) {
                                ui.desktopLogin.SetFirst();
                                ui.SetScreen(ui.desktopLogin);
                            }
                        }
                        else {
                            if (Singleton<UnlockDesktop>.Instance.trial.CheckTrialFinished()) {
                                ui.desktopLogin.SetTrialFinished();
                                ui.SetScreen(ui.desktopLogin);
                            }
                        }
                    }

                    // The update prompt opens only from the scene view, only once the version
                    // check has found a pending version, and not after the user has closed it.
                    if (
                        ui.screen == ui.sceneView
                        && Singleton<DesktopVersionCheck>.Instance.status == DesktopVersionCheck.Status.FinishedVersionPending
                        && !ui.desktopVersionUpdate.wasManuallyClosed
                    ) {
                        ui.SetScreen(ui.desktopVersionUpdate);
                    }
                }
            }
        }

        //--------------------------------------------------- ACTIONS

        public enum TargetActionType {
            /// <summary>
            /// None does nothing when passed to ActionElementTarget, because it falls into the
            /// default case.
            /// </summary>
            None = 0,
            Info = 1,
            InfoAndVisit = 2,
            Center = 3,
            LookAt = 4,
            SetTime = 5,
            Visit = 6
        }

        public void ActionElementTarget(Element.Target _target, TargetActionType _actionType) {

            // The method works on a new Target built from the argument, and an empty target stops
            // it before any state changes.
            var target = new Element.Target(_target);
            if (target.IsEmpty()) return;

            // Any body drag in progress is cleared before the view is moved or selected.
            view.addons.bodyDrag.ClearDrag();

            Element element = target.GetElementOrCreatedGroupKeyElement();
            Body body = (element != null ? element.body : null);

            switch (_actionType) {
                case TargetActionType.Info:
                case TargetActionType.InfoAndVisit:
                case TargetActionType.Visit: {
                    // InfoAndVisit sets both flags, Info sets only showInfo and Visit only visit.
                    bool showInfo = (_actionType == TargetActionType.Info || _actionType == TargetActionType.InfoAndVisit);
                    bool visit = (_actionType == TargetActionType.Visit || _actionType == TargetActionType.InfoAndVisit);

                    if (body != null) {
                        // Planets, moons, dwarfs and stars can show info and tween to orbit.
                        // Spacecraft only tween, need TLE data and leave the screen unchanged.
                        // Other body types, comets for example, do nothing here.
                        if (body.type == Body.BodyType.Planet || body.type == Body.BodyType.Moon || body.type == Body.BodyType.Dwarf || body.type == Body.BodyType.Star) {
                            if (showInfo) {
                                view.Select(target);
                                ui.sceneView.OpenExploreMenu(target);
                            }
                            if (visit) {
                                viewPresets.ScreenTweenToPlanetOrbit(target);
                            }
                            ui.SetScreen(ui.sceneView);
                        }
                        else if (body.type == Body.BodyType.Spacecraft && body.calc != null && body.calc.tle != null && visit) {
                            viewPresets.ScreenTweenToObjectOnOrbit(target);
                        }
                    }
                    else if (element != null && element.dso != null && element.dso.messier != null) {
                        if (showInfo) {
                            view.Select(target);
                            ui.sceneView.OpenExploreMenu(target);
                        }
                        ui.SetScreen(ui.sceneView);
                    }
                    else if (target.GetTypeValue() == Element.Target.Type.Group && target.GetElementGroup() == view.elementsAll.starsGroup) {
                        if (showInfo) {
                            view.Select(target);
                            ui.sceneView.OpenExploreMenu(target);
                        }
                        if (visit) {
                            viewPresets.ScreenTweenToPlanetOrbit(target);
                        }
                        ui.SetScreen(ui.sceneView);
                    }
                    break;
                }
                case TargetActionType.LookAt: {
                    view.SelectAndLookAt(target);
                    break;
                }
                case TargetActionType.SetTime: {
                    // The set-time screen opens only if the body has dates; otherwise the action
                    // does nothing.
                    if (ui.bodyDates.BodyHasDates(body, false)) {
                        ui.bodyDates.SetBody(body, false);
                        ui.SetScreen(ui.bodyDates);
                    }
                    break;
                }
                default: {
                    break;
                }
            }
        }

        /// <summary>
        /// Picks the action for the selection panel: Info for planets, moons, dwarfs, stars,
        /// Messier objects and the star group. Spacecraft and comets get SetTime when they have
        /// dates. Everything else gets None.
        /// </summary>
        public TargetActionType GetTargetSelPanelActionType(Element.Target target) {
            if (target != null && !target.IsEmpty()) {
                Element element = target.GetElementOrCreatedGroupKeyElement();
                if (element != null) {
                    if (element.body != null) {
                        switch (element.body.type) {
                            case Body.BodyType.Planet:
                            case Body.BodyType.Moon:
                            case Body.BodyType.Dwarf:
                            case Body.BodyType.Star: {
                                return TargetActionType.Info;
                            }
                            case Body.BodyType.Spacecraft: {
                                // A spacecraft with TLE data gets Visit unless the view is already
                                // in ObjectOnOrbit focused on it. In that case it falls through to
                                // SetTime, if dates exist.
                                if    (
                                        element.body.calc.tle != null
                                        && (viewPresets.current != ViewPresets.Type.ObjectOnOrbit || view.pointerEvents.elementFocus != target)
                                ) {
                                    return TargetActionType.Visit;
                                }
                                if (ui.bodyDates.BodyHasDates(element.body, false)) {
                                    return TargetActionType.SetTime;
                                }
                                break;
                            }
                            case Body.BodyType.Comet: {
                                if (ui.bodyDates.BodyHasDates(element.body, false)) {
                                    return TargetActionType.SetTime;
                                }
                                break;
                            }
                            default: {
                                break;
                            }
                        }
                    }
                    else if (element.dso != null && element.dso.messier != null) {
                        return TargetActionType.Info;
                    }
                }
                else if (target.GetTypeValue() == Element.Target.Type.Group && target.GetElementGroup() == view.elementsAll.starsGroup) {
                    return TargetActionType.Info;
                }
            }
            return TargetActionType.None;
        }

        /// <summary>
        /// Same as GetTargetSelPanelActionType, except that planets, moons, dwarfs, stars and the
        /// star group get Visit here instead of Info. Messier objects still get Info.
        /// </summary>
        public TargetActionType GetTargetDoubleClickActionType(Element.Target target) {
            if (target != null && !target.IsEmpty()) {
                Element element = target.GetElementOrCreatedGroupKeyElement();
                if (element != null) {
                    if (element.body != null) {
                        switch (element.body.type) {
                            case Body.BodyType.Planet:
                            case Body.BodyType.Moon:
                            case Body.BodyType.Dwarf:
                            case Body.BodyType.Star: {
                                return TargetActionType.Visit;
                            }
                            case Body.BodyType.Spacecraft: {
                                if (element.body.calc.tle != null) {
                                    if (viewPresets.current != ViewPresets.Type.ObjectOnOrbit || view.pointerEvents.elementFocus != target) {
                                        return TargetActionType.Visit;
                                    }
                                }
                                if (ui.bodyDates.BodyHasDates(element.body, false)) {
                                    return TargetActionType.SetTime;
                                }
                                break;
                            }
                            case Body.BodyType.Comet: {
                                if (ui.bodyDates.BodyHasDates(element.body, false)) {
                                    return TargetActionType.SetTime;
                                }
                                break;
                            }
                            default: {
                                break;
                            }
                        }
                    }
                    else if (element.dso != null && element.dso.messier != null) {
                        return TargetActionType.Info;
                    }
                }
                else if (target.GetTypeValue() == Element.Target.Type.Group && target.GetElementGroup() == view.elementsAll.starsGroup) {
                    return TargetActionType.Visit;
                }
            }
            return TargetActionType.None;
        }

        public void SearchActionFromUI(Element.TargetIncludingConstellation target) {

            // The scene view is shown even when the target is empty.
            ui.SetScreen(ui.sceneView);

            if (target == null || target.IsEmpty()) {
                return;
            }

            // If any target in the hierarchy is unavailable at the current Julian date, the body
            // dates screen opens instead of the look-at.
            var jdInvalidatedTarget = FindUnavailableJDateTargetInHierarchy(date.jd, target);
            if (jdInvalidatedTarget != null) {
                ShowBodyDatesOnJDUnavailable(jdInvalidatedTarget);
                return;
            }

            view.SelectAndLookAt(target);
        }

        public void SearchActionFromUI(Element.Target target) {
            SearchActionFromUI(new Element.TargetIncludingConstellation(target));
        }

        /// <summary>
        /// Converts the date to a Julian date and rejects it if some target is unavailable then,
        /// opening that target's dates screen.
        /// </summary>
        protected override bool ValidateDate(DateTime dt) {
            var jd = Date.CalcJDDateFromDate(dt);
            var jdInvalidatedTarget = FindUnavailableJDateTarget(jd);
            if (jdInvalidatedTarget != null) {
                ShowBodyDatesOnJDUnavailable(jdInvalidatedTarget);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opens the dates screen only if the element has a body with dates under the true flag;
        /// otherwise the date is rejected without any screen change.
        /// </summary>
        void ShowBodyDatesOnJDUnavailable(Element.Target target) {
            if (target == null || target.GetTypeValue() == Element.Target.Type.None) return;

            Element element = target.GetElementOrCreatedGroupKeyElement();
            if (element != null && element.body != null && ui.bodyDates.BodyHasDates(element.body, true)) {
                ui.bodyDates.SetBody(element.body, true);
                ui.SetScreen(ui.bodyDates);
                return;
            }
        }

        //--------------------------------------------------- QUALITIES

        public int GetCurrentQuality() {
            // Maps pairs of Unity quality levels to three tiers: 0–1 gives 0, 2–3 gives 1, 4–5
            // gives 2, and any other level gives -1.
            int qualityLevel = QualitySettings.GetQualityLevel();
            if (qualityLevel >= 0 && qualityLevel <= 1) {
                return 0;
            }
            if (qualityLevel >= 2 && qualityLevel <= 3) {
                return 1;
            }
            if (qualityLevel >= 4 && qualityLevel <= 5) {
                return 2;
            }
            return -1;
        }

        public void CheckAvailableAndSetQuality(int quality, bool restartScene = false) {
            // Tiers 0 and 1 are always allowed and tier 2 needs the unlock. Tiers map to Unity
            // levels 0, 2 and 5, and any other value gives 0. For example, tier 1 while Unity is
            // at level 3 differs from 2, so options are saved and the scene reloads. That path
            // returns early, so restartScene is not used.
            if (CheckUnlockedQuality() || quality < 2) {
                int unityQuality = 0;
                if (quality == 0) {
                    unityQuality = 0;
                }
                else if (quality == 1) {
                    unityQuality = 2;
                }
                else if (quality == 2) {
                    unityQuality = 5;
                }
                if (QualitySettings.GetQualityLevel() != unityQuality) {
                    options.SerializeAndSave();
                    ui.SetPopup(SSS3UIScreen_Popup.Preset.Loading);
                    StartCoroutine(SetUnityQualityLevelAndRestartSceneCoroutine(unityQuality));
                    return;
                }
            }
            else {
                ui.SetPopupPurchaseQualityPrompt();
            }
            // Reached when the level already matches or the purchase prompt was shown, so
            // restartScene still reloads the scene.
            if (restartScene) {
                RestartScene();
            }
        }

        IEnumerator SetUnityQualityLevelAndRestartSceneCoroutine(int unityQuality) {
            // The loading popup shows for one second before the quality level is applied and the
            // preloader scene is loaded.
            yield return new WaitForSeconds(1f);
            QualitySettings.SetQualityLevel(unityQuality, true);
            SceneManager.LoadScene("EnginePreloader"); 
        }

        public void RestartScene() {
            // Options are saved first so StartEngine can find and apply them after the reload.
            options.SerializeAndSave();
            ui.SetPopup(SSS3UIScreen_Popup.Preset.Loading);
            StartCoroutine(RestartSceneCoroutine());
        }

        IEnumerator RestartSceneCoroutine() {
            yield return new WaitForSeconds(1f);
            SceneManager.LoadScene("EnginePreloader"); 
        }

        /// <summary>
        /// Used as the checkAvailable callback set in InitEngine. A false result also shows the
        /// purchase prompt.
        /// </summary>
        public bool CheckAvailableTextureQuality(TextureQuality.Type type) {
            if (CheckUnlockedQuality() || type == TextureQuality.Type.Mid) {
                return true;
            }
            ui.SetPopupPurchaseQualityPrompt();
            return false;
        }

        /// <summary>
        /// Turns off automatic texture quality so the explicit choice is kept.
        /// </summary>
        public void CheckAvailableAndSetTextureQuality(TextureQuality.Type type) {
            if (CheckUnlockedQuality() || type == TextureQuality.Type.Mid) {
                Singleton<TextureQuality>.Instance.auto.v = false;
                Singleton<TextureQuality>.Instance.type.v = type;
            }
            else {
                ui.SetPopupPurchaseQualityPrompt();
            }
        }

        /// <summary>
        /// Static, so it can be checked without an engine instance; it reads the unlock status of
        /// the qualities singleton.
        /// </summary>
        public static bool CheckUnlockedQuality() {
            return Singleton<UnlockQualities>.Instance.status.unlocked;
        }

        //--------------------------------------------------- URL

        public void OpenURL(string url) {
            // Every link helper below opens its address through this one method.
            Application.OpenURL(url);
        }

        public void OpenHomepage() {
            OpenURL("https://www.skyviewer.example/");
        }

        public void OpenHomepageRegister() {
            OpenURL("https://www.skyviewer.example/account/register");
        }

        public void OpenHomepageDesktopDownload() {
            OpenURL("https://www.skyviewer.example/download");
        }

        public void OpenHomepageLab() {
            OpenURL("https://www.skyviewer.example/lab");
        }

        public void OpenHomepageNewsletter() {
            OpenURL("http://newsletter.skyviewer.example/subscribe?u=YOUR_LIST_USER_ID&id=YOUR_LIST_ID");
        }

        public void OpenContactEmail() {
            OpenURL("mailto:contact@skyviewer.example");
        }

        public void OpenOnGooglePlay() {
            OpenURL("https://play.google.com/store/apps/details?id=YOUR_ANDROID_APP_ID");
        }

        public void OpenOnITunes() {
            OpenURL("https://itunes.apple.com/us/app/YOUR_APP_NAME/idYOUR_APP_ID");
        }

        public void OpenOnFacebook() {
            OpenURL("https://www.facebook.com/SkyViewerPage");
        }

    }
}
