/*
 * Drives the system options panel. The three quality buttons call SetQuality with 0, 1 or 2. The
 * language button label is refreshed on enable and on every localization event. Update polls the
 * quality level and the screen resolution each frame and rewrites the highlights or the resolution
 * label only when the polled value changes.
 */
using UnityEngine;
using TMPro;
using com.kleberswf.lib.core;
using I2.Loc;

public class Options_System : MonoBehaviour
{
    public UI_Stats_Element ButtonLanguage;
    public UI_Stats_Element ButtonQualityFast;
    public UI_Stats_Element ButtonQualityGood;
    public UI_Stats_Element ButtonQualityBest;
    public UI_Stats_Element ButtonResolution;
    public UI_Stats_Element ButtonFullscreenMode;

    /// <summary>
    /// Starts at -1, which no quality index equals, so the first UpdateQuality call always sets the
    /// highlights.
    /// </summary>
    int qualityLevel = -1;
    Resolution desktopResolution;

    void Awake()
    {
        ButtonQualityFast.onClick += () => { ControlSSS3.A.SetQuality(0); };
        ButtonQualityGood.onClick += () => { ControlSSS3.A.SetQuality(1); };
        ButtonQualityBest.onClick += () => { ControlSSS3.A.SetQuality(2); };
        
    }

    void OnEnable()
    {
        LocalizationManager.OnLocalizeEvent -= UpdateLanguage;
        LocalizationManager.OnLocalizeEvent += UpdateLanguage;

        UpdateLanguage();
    }

    void OnDisable()
    {
        LocalizationManager.OnLocalizeEvent -= UpdateLanguage;
    }

    void UpdateLanguage()
    {
        ButtonLanguage.GetComponentInChildren<TextMeshProUGUI>(true).text = LocalizationManager.GetTranslation("ui/options/system/language") + " : " + LocalizationManager.CurrentLanguage;
    }

    void UpdateQuality()
    {
        int level = QualitySettings.GetQualityLevel();
        if(qualityLevel == level)
            return;
        qualityLevel = level;

        // Levels 0 to 1 light Fast, 2 to 3 light Good, and 4 and above light Best; for example,
        // level 3 selects Good.
        ButtonQualityFast.stats.sel.v = qualityLevel <= 1;
        ButtonQualityGood.stats.sel.v = (qualityLevel >= 2 && qualityLevel <= 3);
        ButtonQualityBest.stats.sel.v = qualityLevel >= 4;
    }

    void UpdateResolution()
    {
        // desktopResolution starts zeroed, so the first frame fills the label; after that, only a
        // change of width or height triggers a rewrite.
        if(desktopResolution.width == Screen.currentResolution.width && desktopResolution.height == Screen.currentResolution.height)
            return;
        desktopResolution = Screen.currentResolution;

        // In fullscreen the label shows width x height, for example "1920 x 1080"; in a window it
        // shows the localized resizable-window text.
        ButtonResolution.GetComponentInChildren<TextMeshProUGUI>(true).text = LocalizationManager.GetTranslation("ui/options/system/resolution") + " : " + 
            (Screen.fullScreen?(desktopResolution.width + " x " + desktopResolution.height):LocalizationManager.GetTranslation("ui/options/system/resolution/resizableWindow"));
    }

    void Update()
    {
        UpdateQuality();
        UpdateResolution();
    }
}
