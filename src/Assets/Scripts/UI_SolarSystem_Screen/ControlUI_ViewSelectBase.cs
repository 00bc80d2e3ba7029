/*
 * Shows the five top-level view buttons and marks the one that matches the current view each time
 * the panel is enabled. Clicks call into the UI controller reached through ControlSSS3.A.ui. The
 * planet-system and planet-explore buttons open the planet-list screens. The other three buttons
 * switch the view directly.
 */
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
        var solarSystemStats = buttonSolarSystem.stats;
        var planetSystemStats = buttonPlanetSystem.stats;
        var planetExploreStats = buttonPlanetExplore.stats;
        var nightskyStats = buttonNightsky.stats;
        var nearStarsStats = buttonNearStars.stats;

        // Hover and pressed flags are reset on every enable, so a button highlighted the last time
        // the panel was open does not stay lit.
        solarSystemStats.over.v = false;
        planetSystemStats.over.v = false;
        planetExploreStats.over.v = false;
        nightskyStats.over.v = false;
        nearStarsStats.over.v = false;

        solarSystemStats.down.v = false;
        planetSystemStats.down.v = false;
        planetExploreStats.down.v = false;
        nightskyStats.down.v = false;
        nearStarsStats.down.v = false;

        ViewConstruct vc = ControlSSS3.A.ui.viewAct;

        // Walks the saved screen list from its end backward and keeps the first entry that is not
        // one of the three view-select screens. If every entry is a view-select screen, or the
        // list is empty, s stays None.
        ControlUI.UIScreen s = ControlUI.UIScreen.None;
        for (int i = ControlSSS3.A.ui.SavedScreenAndViews.Count - 1; i >= 0; i--) {
            var sv1 = ControlSSS3.A.ui.SavedScreenAndViews[i];
            if (sv1.screen != ControlUI.UIScreen.ViewSelectBase && sv1.screen != ControlUI.UIScreen.ViewSelectPlanetExplore && sv1.screen != ControlUI.UIScreen.ViewSelectPlanetSystem) {
                s = sv1.screen;
                break;
            }
        }
        bool isPlanetDetail = s == ControlUI.UIScreen.PlanetMenu || s == ControlUI.UIScreen.PlanetMenuEncyclopedia || s == ControlUI.UIScreen.PlanetMenuStructure;

        // The planet-system view backs two buttons, so the earlier screen decides between them. If
        // viewAct is view_planetSystem and s is PlanetMenuEncyclopedia, isPlanetDetail is true:
        // Planet Explore is selected and Planet System is not.
        solarSystemStats.sel.v = vc == ControlSSS3.A.view_heliocentric;
        planetSystemStats.sel.v = vc == ControlSSS3.A.view_planetSystem && !isPlanetDetail;
        planetExploreStats.sel.v = (vc == ControlSSS3.A.view_planetSystem || vc == ControlSSS3.A.view_planetStructure) && isPlanetDetail;
        nightskyStats.sel.v = vc == ControlSSS3.A.view_nightsky;
        nearStarsStats.sel.v = vc == ControlSSS3.A.view_starsNear;
    }
}
