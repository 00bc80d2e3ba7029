using I2.Loc;
using UnityEngine;

public class ControlUI_ViewSelectBase : MonoBehaviour {
	public ControlUI_ViewSelectBaseButton buttonSolarSystem;
	public ControlUI_ViewSelectBaseButton buttonPlanetSystem;
	public ControlUI_ViewSelectBaseButton buttonPlanetExplore;
	public ControlUI_ViewSelectBaseButton buttonNightsky;
	public ControlUI_ViewSelectBaseButton buttonNearStars;

    void Awake()
    {
        this.buttonSolarSystem.onClick += () => ControlSSS3.A.ui.SetViewHeliocentric();
        this.buttonPlanetSystem.onClick += () => ControlSSS3.A.ui.SetScreenAndView(ControlUI.UIScreen.ViewSelectPlanetSystem);
        this.buttonPlanetExplore.onClick += () => ControlSSS3.A.ui.SetScreenAndView(ControlUI.UIScreen.ViewSelectPlanetExplore);
        this.buttonNightsky.onClick += () => ControlSSS3.A.ui.SetViewNightsky();
        this.buttonNearStars.onClick += () => ControlSSS3.A.ui.SetViewStarsNear();
    }

    private void OnEnable()
    {
        this.UpdateStats();
    }

    private void UpdateStats()
    {
        var ssstats1 = buttonSolarSystem.stats;
        var ssstats2 = buttonPlanetSystem.stats;
        var ssstats3 = buttonPlanetExplore.stats;
        var ssstats4 = buttonNightsky.stats;
        var ssstats5 = buttonNearStars.stats;

        ssstats1.over.v = false;
        ssstats2.over.v = false;
        ssstats3.over.v = false;
        ssstats4.over.v = false;
        ssstats5.over.v = false;

        ssstats1.down.v = false;
        ssstats2.down.v = false;
        ssstats3.down.v = false;
        ssstats4.down.v = false;
        ssstats5.down.v = false;

        ViewConstruct vc = ControlSSS3.A.ui.viewAct;

        ControlUI.UIScreen s = ControlUI.UIScreen.None;
        for (int i = ControlSSS3.A.ui.SavedScreenAndViews.Count - 1; i >= 0; i--) {
            var sv1 = ControlSSS3.A.ui.SavedScreenAndViews[i];
            if (sv1.screen != ControlUI.UIScreen.ViewSelectBase && sv1.screen != ControlUI.UIScreen.ViewSelectPlanetExplore && sv1.screen != ControlUI.UIScreen.ViewSelectPlanetSystem) {
                s = sv1.screen;
                break;
            }
        }
        bool isPlanetDetail = s == ControlUI.UIScreen.PlanetMenu || s == ControlUI.UIScreen.PlanetMenuEncyclopedia || s == ControlUI.UIScreen.PlanetMenuStructure;

        ssstats1.sel.v = vc == ControlSSS3.A.view_heliocentric;
        ssstats2.sel.v = vc == ControlSSS3.A.view_planetSystem && !isPlanetDetail;
        ssstats3.sel.v = (vc == ControlSSS3.A.view_planetSystem || vc == ControlSSS3.A.view_planetStructure) && isPlanetDetail;
        ssstats4.sel.v = vc == ControlSSS3.A.view_nightsky;
        ssstats5.sel.v = vc == ControlSSS3.A.view_starsNear;
    }
}
