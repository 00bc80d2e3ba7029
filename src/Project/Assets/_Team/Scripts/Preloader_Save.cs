/*
 * Runs the startup loading screen as a phase machine that each frame moves through initialization,
 * a version check, texture downloading, asset preloading, a logo-to-planet transition and an async
 * scene load, then hands over to the loaded scene. Awake and LateUpdate both call UpdateLoading,
 * and IncreaseLoadingPhase calls UpdateLoading again at once, so several phases can finish in a
 * single frame until one of them waits. The asset loader's prompt and error events open a popup
 * whose buttons resume the pending loads or quit. loadedPercentAssets and loadedPercentScene each
 * weigh half of the bar's value.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DrariFen.UI;
using TurboEngine;
using I2.Loc;
using TMPro;
using DG.Tweening;
using DrariFen.PreloaderAddons;

namespace DrariFen
{

    public class Preloader_Save : MonoBehaviour
    {
        /// <summary>
        /// Scene loaded in the LoadingScene phase and activated in Finishing when enableSceneSwitch
        /// is set.
        /// </summary>
        public string sceneName;
        public bool enableSceneSwitch = true;
        /// <summary>
        /// Multiplies the planet holder's scale during the ShowingPlanet transition.
        /// </summary>
        public float preloaderPlanetScale = 1;
        public CanvasUtils canvasUtils;
        public Camera cameraScene;
        public Camera cameraUI;

        [Header("Content UI")]
        public UITweenOpener contentPreloaderGraphics;
        public UITweenOpener contentDownloadProgress;
        public GameObject contentDownloadProgress_CntTypeSize;
        public GameObject contentDownloadProgress_CntTypePercent;
        public TextMeshProUGUI contentDownloadProgress_CntTypeSize_FieldSizeDownloaded;
        public TextMeshProUGUI contentDownloadProgress_CntTypeSize_FieldSizeTotal;
        public TextMeshProUGUI contentDownloadProgress_CntTypePercent_FieldPercent;
        public UITweenOpener contentPopup;
        public GameObject contentPopup_CntPromptNoConnection;
        public GameObject contentPopup_CntPromptNoWifi;
        public GameObject contentPopup_CntPromptError;
        [Space(15)]
        public UIButton contentPopup_CntPromptNoConnection_ButtonDownload;
        public TextMeshProUGUI contentPopup_CntPromptNoConnection_ButtonDownload_FieldSize;
        public UIButton contentPopup_CntPromptNoConnection_ButtonExit;
        public UIButton contentPopup_CntPromptNoWifi_ButtonDownload;
        public TextMeshProUGUI contentPopup_CntPromptNoWifi_ButtonDownload_FieldSize;
        public UIButton contentPopup_CntPromptNoWifi_ButtonExit;
        public UIButton contentPopup_CntPromptError_ButtonRetry;
        public UIButton contentPopup_CntPromptError_ButtonExit;
        public TextMeshProUGUI contentPopup_CntPromptError_FieldErrorMessage;

        [Header("Content Preloader Content")]
        public Transform preloaderImageLogoHolder;
        public CanvasGroup preloaderImageLogo;
        public Transform preloaderImagePlanetHolder;
        public RawImage preloaderImagePlanet;
        public UIPreloaderBar_Old preloaderBar;
        public UIPreloaderPlanet preloaderPlanet;

        [System.NonSerialized]
        public float phaseTime = -1;

        [System.NonSerialized]
        public LoadingPhase loadingPhase;
        [System.NonSerialized]
        public float loadedPercent;
        [System.NonSerialized]
        public float loadedPercentAssets;
        [System.NonSerialized]
        public float loadedPercentScene;

        /// <summary>
        /// Network type the user has accepted for downloads; OnLoadPrompt lets loads through on
        /// Wifi or on this value, and ButtonActionDownloadAnyway replaces it with the current
        /// reachability.
        /// </summary>
        private Engine.NetworkReachability allowedNetwork = Engine.NetworkReachability.Wifi;

        [System.NonSerialized]
        public AssetBundlesQueue turboBundlesQueue;
        [System.NonSerialized]
        public TexturesQueue turboTexturesQueue;


        /// <summary>
        /// Starts with the UI camera only, because the scene camera is switched on in
        /// ShowingPlanet. The download progress and popup start hidden. Loader events are
        /// subscribed here and removed again in Finishing. The closing call UpdateLoading runs
        /// Pending and, by the chained phase advances, every phase that needs no waiting.
        /// </summary>
        private void Awake()
        {
            Debug.Log("___Preloader : Awake : Time[" + Time.time + "] Delta[" + (Time.time - phaseTime) + "]");
            loadingPhase = LoadingPhase.Pending;
            phaseTime = Time.time;


            cameraUI.gameObject.SetActive(true);
            cameraScene.gameObject.SetActive(false);

            preloaderImagePlanetHolder.gameObject.SetActive(false);
            preloaderImageLogoHolder.gameObject.SetActive(true);
            contentPreloaderGraphics.gameObject.SetActive(true);
            contentPreloaderGraphics.ManualClose(false);
            contentPreloaderGraphics.ManualOpen(true);
            contentDownloadProgress.gameObject.SetActive(false);
            contentPopup.gameObject.SetActive(false);

            AssetBundlesLoader.Instance.onLoadPrompt += OnLoadPrompt;
            AssetBundlesLoader.Instance.onLoadError += OnLoadError;

            contentPopup_CntPromptNoConnection_ButtonDownload.onClick += ButtonActionDownloadAnyway;
            contentPopup_CntPromptNoConnection_ButtonExit.onClick += ButtonActionExitApp;
            contentPopup_CntPromptNoWifi_ButtonDownload.onClick += ButtonActionDownloadAnyway;
            contentPopup_CntPromptNoWifi_ButtonExit.onClick += ButtonActionExitApp;
            contentPopup_CntPromptError_ButtonRetry.onClick += ButtonActionDownloadAnyway;
            contentPopup_CntPromptError_ButtonExit.onClick += ButtonActionExitApp;

            UpdateLoading();
        }

        /// <summary>
        /// Answers whether a load may go ahead. It returns true on Wifi, or when the current
        /// network matches one the user has already accepted. Otherwise it hides the preloader
        /// graphics and progress, opens the popup with the no-connection or no-Wifi prompt matching
        /// the reachability, and returns false.
        /// </summary>
        private bool OnLoadPrompt()
        {
            if (Engine.internetReachability == Engine.NetworkReachability.Wifi || allowedNetwork == Engine.internetReachability)
            {
                return true;
            }

            contentPreloaderGraphics.ManualClose(true);
            contentDownloadProgress.ManualClose(true);
            contentPopup.ManualOpen(true);

            contentPopup_CntPromptNoConnection.SetActive(Engine.internetReachability == Engine.NetworkReachability.None);
            contentPopup_CntPromptNoWifi.SetActive(Engine.internetReachability == Engine.NetworkReachability.Data);
            contentPopup_CntPromptError.SetActive(false);
            return false;
        }

        /// <summary>
        /// Swaps the preloader graphics for the error popup and shows the failed item's error text.
        /// Retry goes through ButtonActionDownloadAnyway.
        /// </summary>
        private void OnLoadError(CacheItem<UnityEngine.AssetBundle> cacheItem)
        {
            contentPreloaderGraphics.ManualClose(true);
            contentDownloadProgress.ManualClose(true);
            contentPopup.ManualOpen(true);

            contentPopup_CntPromptNoConnection.SetActive(false);
            contentPopup_CntPromptNoWifi.SetActive(false);
            contentPopup_CntPromptError.SetActive(true);
            contentPopup_CntPromptError_FieldErrorMessage.text = cacheItem.error;
        }

        /// <summary>
        /// Accepting the current network first means the reload asked for next gets true from
        /// OnLoadPrompt instead of reopening the popup. The popup is closed after the preloader
        /// views are reopened.
        /// </summary>
        private void ButtonActionDownloadAnyway()
        {
            allowedNetwork = Engine.internetReachability;
            AssetBundlesLoader.Instance.ReloadPending();
            contentPreloaderGraphics.ManualOpen(true);
            contentDownloadProgress.ManualOpen(true);
            contentPopup.ManualClose(false);
        }

        private void ButtonActionExitApp()
        {
            UnityEngine.Application.Quit();
        }

        private void LateUpdate()
        {
            UpdateLoading();

            // Equal weighting of both halves, e.g. assets 1 and scene 0.5 give 0.75.
            loadedPercent = loadedPercentAssets * .5f + loadedPercentScene * .5f;
            preloaderBar.SetPercent(loadedPercent, true);
        }

        private void UpdateLoading()
        {
            canvasUtils.canvasScaler.UpdateCanvasScale();

            // An open popup also blocks the SSS3 texture download step below, so the phase cannot
            // move on while a prompt is shown.
            var isPopupOpen = contentPopup.tween.vBool;

            // Stops the bar's automatic creep while a download queue reports real progress or
            // while the popup is open, so the bar does not run ahead of loads that are stalled or
            // waiting on the user.
            preloaderBar.pauseAutoIncement = (
                (
                    loadingPhase == LoadingPhase.DownloadingAssets && 
                    (
                        (turboBundlesQueue != null && turboBundlesQueue.GetProgressBasedOnCount() > 0)
                        || (turboTexturesQueue != null && turboTexturesQueue.GetProgressBasedOnCount() > 0)
                    )
                )
                || isPopupOpen
            );

            switch (loadingPhase)
            {
                case LoadingPhase.Pending:

                    IncreaseLoadingPhase();
                    break;

                case LoadingPhase.Initializing:

                    // Resets the bar to zero before any progress is reported.
                    preloaderBar.SetPercent(0, false);

                    switch (ProjectSwitcher.Instance.project)
                    {
                        case ProjectSwitcher.Project.SSS3:
                            Debug.Log("___Preloader : Init SSS3 Firebase");
                            SSS3.SSS3Firebase.Instance.UpdateAsPreloader();
                            break;

                        case ProjectSwitcher.Project.VR:
                            Debug.Log("___Preloader : Init SolarVR Firebase");
                            VR.SolarVRFirebase.Instance.UpdateAsPreloader();
                            break;
                    }

                    // Keeps loading while the app is in the background; Finishing turns this off
                    // again.
                    Application.runInBackground = true;

                    switch (ProjectSwitcher.Instance.project)
                    {
                        case ProjectSwitcher.Project.SSS3:

                            Debug.Log("___Preloader : Project SSS3 Found");
                            QualitySettings.GetQualityLevel();
                            break;

                        case ProjectSwitcher.Project.VR:

                            Debug.Log("___Preloader : Project VR Found");
                            QualitySettings.SetQualityLevel(1, true);
                            // VR and ProxyProject force English; SSS3 leaves the language alone.
                            I2.Loc.LocalizationManager.CurrentLanguageCode = "en";
                            break;

                        case ProjectSwitcher.Project.ProxyProject:

                            Debug.Log("___Preloader : Project ProxyProject Found");
                            I2.Loc.LocalizationManager.CurrentLanguageCode = "en";
                            break;
                    }


                    // Uses the per-frame queue mode for the duration of preloading; Finishing
                    // switches back to LoadNewOnFinishPrevious.
                    BundleLoader.Instance.loadQueueManage = BundleLoader.LoadQueueManage.LoadNewOnFrame;

                    loadedPercentAssets = 0;
                    loadedPercentScene = 0;

                    IncreaseLoadingPhase();
                    break;

                case LoadingPhase.DownloadingAssets:
                    // Waits until Unity's cache system is ready, staying in this phase without
                    // advancing.
                    if (!Caching.ready)
                        break;


                    switch (ProjectSwitcher.Instance.project)
                    {
                        // Only SSS3 downloads textures; other projects fall through to close the
                        // progress view and advance straight away.
                        case ProjectSwitcher.Project.SSS3:
                            if (isPopupOpen)
                            {
                                return;
                            }

                            // The queue is built once, on the first frame this phase runs with no
                            // popup open. Its known size is rounded up for the popup buttons, e.g.
                            // 12.3 becomes "13".
                            if (turboTexturesQueue == null)
                            {
                                turboTexturesQueue = new TexturesQueue(
                                        "https://www.skyviewer.example/resources/Textures/messier_1-64.jpg",
                                        "https://www.skyviewer.example/resources/Textures/messier_65-110.jpg",
                                        "https://www.skyviewer.example/resources/Banners/partner_banner_a.png",
                                        "https://www.skyviewer.example/resources/Banners/partner_banner_b.png",
                                        "https://www.skyviewer.example/resources/Banners/partner_banner_c.png"
                                    );

                                var sizeTxt = Mathf.Ceil(
                                    turboTexturesQueue.GetKnownSize()).ToString();


                                contentPopup_CntPromptNoConnection_ButtonDownload_FieldSize.text = sizeTxt;
                                contentPopup_CntPromptNoWifi_ButtonDownload_FieldSize.text = sizeTxt;

                                if (turboTexturesQueue.LoadIfNotCached("preloader"))
                                    Debug.Log("___Preloader : Starting To Download Textures");
                                else
                                    Debug.Log("___Preloader : Downloading Textures Not Neccessary - All Cached");
                            }

                            // While textures are missing the method returns early, so the phase
                            // does not advance. The mspace tags make TextMeshPro render digits at
                            // a fixed width so the numbers do not jitter. "00.0" pads to two
                            // integer digits, e.g. 3.456 shows "03.5".
                            if (!turboTexturesQueue.ready)
                            {
                                bool showProgress = false;
                                float currentSizeMB;
                                float totalSizeMB;

                                // Size-based progress is preferred when the queue can report it;
                                // otherwise the count-based value is shown as a two-digit percent.
                                if (
                                        turboTexturesQueue.GetProgressBasedOnSize(out currentSizeMB, out totalSizeMB)
                                    )
                                {
                                    showProgress = currentSizeMB > 0;
                                    contentDownloadProgress_CntTypeSize.SetActive(true);
                                    contentDownloadProgress_CntTypePercent.SetActive(false);
                                    contentDownloadProgress_CntTypeSize_FieldSizeDownloaded.text = "<mspace=1.5em>" + currentSizeMB.ToString("00.0") + "</mspace>";
                                    contentDownloadProgress_CntTypeSize_FieldSizeTotal.text = "<mspace=1.5em>" + totalSizeMB.ToString("00.0") + "</mspace>";
                                }
                                else
                                {
                                    float curretPercent = turboTexturesQueue.GetProgressBasedOnCount(); ;
                                    showProgress = curretPercent > 0;
                                    contentDownloadProgress_CntTypeSize.SetActive(false);
                                    contentDownloadProgress_CntTypePercent.SetActive(true);
                                    contentDownloadProgress_CntTypePercent_FieldPercent.text = "<mspace=1.5em>" + curretPercent.ToString("00") + "</mspace>";
                                }

                                // The progress view opens only once something has actually
                                // arrived, so a download that has not started shows just the
                                // preloader graphics.
                                if (showProgress)
                                    contentDownloadProgress.ManualOpen(true);

                                return;
                            }

                            break;

                    }

                    contentDownloadProgress.ManualClose(true);

                    IncreaseLoadingPhase();
                    break;

                case LoadingPhase.LoadingData:
                    // Starts the version check on the first pass and waits while it is checking.
                    // Any other status, including ones not listed, initializes unlocking and
                    // location lookup and advances.
                    switch (DesktopVersionCheck.Instance.status)
                    {
                        case DesktopVersionCheck.Status.None:
                            DesktopVersionCheck.Instance.LoadVersionFromWeb(null);
                            break;

                        case DesktopVersionCheck.Status.Checking:
                            break;

                        case DesktopVersionCheck.Status.FinishedVersionPending:
                        case DesktopVersionCheck.Status.FinishedVersionUpToDate:
                        default:
                            UnlockDesktop.Instance.Init();

                            GeoFind.Instance.Find();

                            IncreaseLoadingPhase();
                            break;
                    }


                    break;

                case LoadingPhase.LoadingAssets:
                    // Preload is called on every frame of this phase, and its progress feeds the
                    // assets half of the bar.
                    ControlSSS3AssetsPreloader.Instance.Preload();

                    if (!ControlSSS3AssetsPreloader.Instance.preloadFinished)
                    {
                        loadedPercentAssets = ControlSSS3AssetsPreloader.Instance.GetProgress();

                        var forceFinish = false;
                        // After 30 seconds in this phase the loading is cut short and treated as
                        // complete.
                        if (Time.time > phaseTime + 30)
                        {
                            Debug.Log("___Preloader : Phase LoadingAssets : Forced Finish on Time");
                            forceFinish = true;
                        }

                        if (!forceFinish)
                            break;
                    }

                    // Reached both on normal completion and on the timeout, so the assets half
                    // always reads full afterwards.
                    loadedPercentAssets = 1;

                    IncreaseLoadingPhase();
                    break;




                case LoadingPhase.ShowingPlanet:
                    preloaderPlanet.AttachMaterials();
                    // The tween is created once and drives planetPercent from 0 to 1 over one
                    // second with an OutSine ease. The lines below read it each frame.
                    if (planetTweener == null)
                    {
                        planetTweener = DOTween.To(() => planetPercent, (value) => planetPercent = value, 1, 1).SetEase(Ease.OutSine);
                    }

                    // The logo shrinks from 1 to 0.7 while the planet grows from 0.7 to 1, times
                    // preloaderPlanetScale. Both alphas use planetPercent * 2, which Lerp clamps,
                    // so the logo is gone and the planet opaque by the halfway point. At 0.25 the
                    // logo scale is 0.925, the planet scale is 0.775 times preloaderPlanetScale,
                    // and each alpha is 0.5.
                    preloaderImageLogoHolder.transform.localScale = Vector3.one * Mathf.Lerp(1, 0.7f, planetPercent);
                    preloaderImageLogo.alpha = Mathf.Lerp(1, 0, planetPercent * 2);
                    preloaderImagePlanetHolder.transform.localScale = Vector3.one * (Mathf.Lerp(0.7f, 1, planetPercent) * preloaderPlanetScale);
                    preloaderImagePlanet.color = new Color(1, 1, 1, Mathf.Lerp(0, 1, planetPercent * 2));
                    preloaderImagePlanetHolder.gameObject.SetActive(true);
                    cameraScene.gameObject.SetActive(true);


                    // The logo holder is hidden only once the tween has finished.
                    if (planetPercent >= 1)
                    {
                        preloaderImageLogoHolder.gameObject.SetActive(false);

                        IncreaseLoadingPhase();
                        break;
                    }

                    break;

                case LoadingPhase.LoadingScene:

                    // Unity holds a load with allowSceneActivation off at progress 0.9 until
                    // activation is allowed, so 0.9 is treated as fully loaded here. Dividing by
                    // 0.9 stretches that range to 0..1, e.g. 0.45 gives 0.5.
                    if (sceneLoad == null)
                    {
                        sceneLoad = SceneManager.LoadSceneAsync(this.sceneName);
                        sceneLoad.allowSceneActivation = false;
                    }

                    if (!sceneLoad.isDone && sceneLoad.progress < 0.9f)
                    {
                        loadedPercentScene = Mathf.Clamp01(sceneLoad.progress / 0.9f);

                        var forceFinish = false;
                        // Same 30-second limit as LoadingAssets, measured from this phase's own
                        // start.
                        if (Time.time > phaseTime + 30)
                        {
                            Debug.Log("___Preloader : Phase LoadingScene : Forced Finish on Time");
                            forceFinish = true;
                        }

                        if (!forceFinish)
                            break;
                    }

                    // On a timeout before 0.9 the scene half keeps its last partial value, yet the
                    // phase still advances.
                    if (sceneLoad.isDone || sceneLoad.progress >= 0.9f)
                    {
                        loadedPercentScene = 1;
                    }

                    IncreaseLoadingPhase();
                    break;

                case LoadingPhase.Finishing:

                    BundleLoader.Instance.loadQueueManage = BundleLoader.LoadQueueManage.LoadNewOnFinishPrevious;
                    Application.runInBackground = false;

                    // Removed here so prompts and errors from later loads no longer open this
                    // screen's popup.
                    AssetBundlesLoader.Instance.onLoadPrompt -= OnLoadPrompt;
                    AssetBundlesLoader.Instance.onLoadError -= OnLoadError;

                    // With enableSceneSwitch off, the loaded scene stays held at 0.9 and is never
                    // activated from here.
                    if (enableSceneSwitch)
                    {
                        sceneLoad.allowSceneActivation = true;
                    }

                    IncreaseLoadingPhase();
                    break;

                case LoadingPhase.Finished:
                    break;
            }
        }

        /// <summary>
        /// Advancing relies on the enum's declared order, not the order of the switch cases:
        /// Pending, Initializing, LoadingData, DownloadingAssets, LoadingAssets, ShowingPlanet,
        /// LoadingScene, Finishing, Finished. Resetting phaseTime restarts each phase's timeout.
        /// The recursive UpdateLoading runs the new phase in the same frame.
        /// </summary>
        private void IncreaseLoadingPhase()
        {
            loadingPhase = loadingPhase + 1;
            Debug.Log("___Preloader : Phase " + loadingPhase + " : Time[" + Time.time + "] Delta[" + (Time.time - phaseTime) + "]");

            phaseTime = Time.time;

            UpdateLoading();
        }

        private AsyncOperation sceneLoad;
        DG.Tweening.Tweener planetTweener;
        private float planetPercent = 0;


        /// <summary>
        /// The value order sets the phase sequence, because IncreaseLoadingPhase adds one to move
        /// on.
        /// </summary>
        public enum LoadingPhase
        {
            Pending,
            Initializing,
            LoadingData,
            DownloadingAssets,
            LoadingAssets,
            ShowingPlanet,
            LoadingScene,
            Finishing,
            Finished
        }
    }
}
