/*
 * Lets the player change language, resolution, quality and units on the system options panel. Init
 * wires each button to its handler once, and must run before the first LateUpdate because
 * LateUpdate reads ui. Each frame, LateUpdate checks engine, localization, screen and MetricSystem
 * state, so the labels and highlights follow changes made from anywhere. The language and
 * resolution buttons open the shared options list screen with different content. The cached
 * language code and resolution let the text labels be rebuilt only when something changed.
 */
using I2.Loc;
using com.kleberswf.lib.core;
using DrariFen.UI;
using DrariFen.SSS3.UI.Screens.Components;
using TMPro;
using UnityEngine;

namespace DrariFen.SSS3.UI.Screens.Components.Options
{
    public class SystemSettings : MonoBehaviour
    {
        private SSS3UIControl ui;

        public UIButton buttonLanguage;
        public TextMeshProUGUI buttonLanguageField;

        public UIButton buttonAudio;

        public UIButton buttonDesktopResolution;
        public TextMeshProUGUI buttonDesktopResolutionField;

        public UIButton buttonWebglFullscreen;

        public GameObject tempLockedUnlocked;
        public UIButton tempButtonLocked;
        public UIButton tempButtonUnlocked;

        public UIButton buttonQualityFast;
        public UIButton buttonQualityGood;
        public UIButton buttonQualityBest;

        public PlanetMapsSlider planetMapsSlider;
        public StarsCountSlider starsCountSlider;
        public UISizeSlider uiSizeSlider;

        public UIButton buttonMetricKm;
        public UIButton buttonMetricMi;
        public UIButton buttonMetricDegC;
        public UIButton buttonMetricDegF;
        
        private string localizedLang = "";

        private Resolution desktopResolution;

        private bool initDone = false;

        public void Init(SSS3UIControl _ui)
        {
            // Repeat calls return here, so handlers are never added twice and a button press never
            // fires its action more than once.
            if (initDone)
            {
                return;
            }
            initDone = true;

            ui = _ui;

            buttonLanguage.onClick += ActionButtonLanguage;
            // The language button is shown only when ProjectSwitcher forces no single language
            // code.
            buttonLanguage.gameObject.SetActive(string.IsNullOrEmpty(Singleton<ProjectSwitcher>.Instance.forceSingleLanguageCode));

            buttonAudio.onClick += ActionButtonAudio;

            // Hidden first, then shown with its handler only when exit is not disabled, so a
            // hidden button never gets a handler.
            buttonDesktopResolution.gameObject.SetActive(false);
            if (!Singleton<ProjectSwitcher>.Instance.disableExit)
            {
                buttonDesktopResolution.onClick += ActionButtonDesktopResolution;
                buttonDesktopResolution.gameObject.SetActive(true);
            }

            buttonWebglFullscreen.gameObject.SetActive(false);

            tempLockedUnlocked.gameObject.SetActive(false);

            buttonQualityFast.onClick += ActionButtonQualityFast;
            buttonQualityGood.onClick += ActionButtonQualityGood;
            buttonQualityBest.onClick += ActionButtonQualityBest;

            buttonMetricKm.onClick += ActionButtonMetricKm;
            buttonMetricMi.onClick += ActionButtonMetricMi;
            buttonMetricDegC.onClick += ActionButtonMetricDegC;
            buttonMetricDegF.onClick += ActionButtonMetricDegF;

            planetMapsSlider.Init(_ui);
            starsCountSlider.Init(_ui);
            uiSizeSlider.Init(_ui);
        }

        private void LateUpdate()
        {
            bool langChanged = false;
            // Comparing with the cached code detects a language switch made on any screen.
            if (localizedLang != LocalizationManager.CurrentLanguageCode)
            {
                localizedLang = LocalizationManager.CurrentLanguageCode;
                langChanged = true;
            }
            if (langChanged)
            {
                UpdateButtonLanguage();
            }

            // A language change forces a rebuild even when the resolution is unchanged, because
            // the label text is translated.
            if (langChanged || 
                desktopResolution.width != Screen.currentResolution.width ||
                desktopResolution.height != Screen.currentResolution.height)
            {
                UpdateButtonResolution(langChanged);
            }

            // Quality indices 0, 1 and 2 map to Fast, Good and Best, so at most one button is
            // highlighted. An index outside 0 to 2 highlights none.
            int cur = ui.engine.GetCurrentQuality();
            buttonQualityFast.sel.v = cur == 0;
            buttonQualityGood.sel.v = cur == 1;
            buttonQualityBest.sel.v = cur == 2;

            // The highlights are re-read from MetricSystem every frame, so a unit change made
            // elsewhere also shows here.
            buttonMetricKm.sel.v = Singleton<MetricSystem>.Instance.distance.metricType == MetricSystem.MetricDistance.MetricType.Km;
            buttonMetricMi.sel.v = Singleton<MetricSystem>.Instance.distance.metricType == MetricSystem.MetricDistance.MetricType.Mi;
            buttonMetricDegC.sel.v = Singleton<MetricSystem>.Instance.temperature.metricType == MetricSystem.MetricTemperature.MetricType.DegC;
            buttonMetricDegF.sel.v = Singleton<MetricSystem>.Instance.temperature.metricType == MetricSystem.MetricTemperature.MetricType.DegF;
        }

        private void UpdateButtonLanguage()
        {
            buttonLanguageField.text = LocalizationManager.GetTranslation("ui/options/system/language") + ": " + LocalizationManager.CurrentLanguage;
        }

        /// <summary>
        /// The same change check is repeated here, so a caller can pass force as false and still
        /// skip work when the resolution is unchanged.
        /// </summary>
        private void UpdateButtonResolution(bool force)
        {
            if (!force &&
                desktopResolution.width == Screen.currentResolution.width && 
                desktopResolution.height == Screen.currentResolution.height)
            {
                return;
            }

            // Caching before building the text makes the next LateUpdate see no change until the
            // screen resolution moves again.
            desktopResolution = Screen.currentResolution;

            // In fullscreen at 1920 by 1080, this gives "1920 x 1080". In a window, the translated
            // resizable-window text is used instead of the numbers.
            string modeName = Screen.fullScreen ? desktopResolution.width + " x " + desktopResolution.height : LocalizationManager.GetTranslation("ui/options/system/resolution/resizableWindow");
            buttonDesktopResolutionField.text = LocalizationManager.GetTranslation("ui/options/system/resolution") + ": " + modeName;
        }

        private void ActionButtonLanguage()
        {
            // The content type is set before the screen is shown, so the shared list opens with
            // the language choices.
            ui.optionsVList.SetContent(SSS3UIScreen_OptionsVList.ContentType.SelectLanguage);
            ui.SetScreen(ui.optionsVList);
        }

        private void ActionButtonAudio()
        {
            ui.SetScreen(ui.audioPlayer);
        }

        private void ActionButtonQualityFast()
        {
            ui.engine.CheckAvailableAndSetQuality(0, false);
        }

        private void ActionButtonQualityGood()
        {
            ui.engine.CheckAvailableAndSetQuality(1, false);
        }

        private void ActionButtonQualityBest()
        {
            ui.engine.CheckAvailableAndSetQuality(2, false);
        }

        private void ActionButtonMetricKm()
        {
            Singleton<MetricSystem>.Instance.distance.SetMetricTypeManual(MetricSystem.MetricDistance.MetricType.Km);
        }

        private void ActionButtonMetricMi()
        {
            Singleton<MetricSystem>.Instance.distance.SetMetricTypeManual(MetricSystem.MetricDistance.MetricType.Mi);
        }

        private void ActionButtonMetricDegC()
        {
            Singleton<MetricSystem>.Instance.temperature.SetMetricTypeManual(MetricSystem.MetricTemperature.MetricType.DegC);
        }

        private void ActionButtonMetricDegF()
        {
            Singleton<MetricSystem>.Instance.temperature.SetMetricTypeManual(MetricSystem.MetricTemperature.MetricType.DegF);
        }

        private void ActionButtonDesktopResolution()
        {
            // Uses the same list screen as the language button, switched to resolution content.
            ui.optionsVList.SetContent(SSS3UIScreen_OptionsVList.ContentType.SelectDesktopResolution);
            ui.SetScreen(ui.optionsVList);
        }
    }
}
