/*
 * Runs the view-selection screen. Back and background-close clicks are passed to whichever
 * onButtonBack or onButtonClose callbacks have been assigned; if a callback is unassigned, the
 * click does nothing. SetView shows the content panel that matches the requested screen.
 */
using System;
using UnityEngine;

public class ControlUI_ScreenViewSelect : MonoBehaviour {
    public Action onButtonClose;
    public Action onButtonBack;

    public UI_Stats_Element backgroundClose;
    public UI_Stats_Element buttonBack;


    public ControlUI_ViewSelectBase contentBase;

    public ControlUI_ViewSelectPlanets contentPlanets;

    void Awake()
    {
        this.buttonBack.onClick += this.OnBackAction;
        this.backgroundClose.onClick += this.OnCloseAction;
    }

    private void OnCloseAction()
    {
        if (this.onButtonClose != null)
        {
            this.onButtonClose();
        }
    }

    private void OnBackAction()
    {
        if (this.onButtonBack != null)
        {
            this.onButtonBack();
        }
    }

    /// <summary>
    /// Both panels are hidden first, so a screen value outside the three handled cases leaves
    /// nothing visible. The two planet screens share one panel and differ only in the list type
    /// they pass on, along with the optional focus body.
    /// </summary>
    public void SetView(ControlUI.UIScreen screen, SolarBody planet)
    {
        this.contentBase.gameObject.SetActive(false);
        this.contentPlanets.gameObject.SetActive(false);

        switch (screen)
        {
            case ControlUI.UIScreen.ViewSelectBase:
                this.contentBase.gameObject.SetActive(true);
                break;
            case ControlUI.UIScreen.ViewSelectPlanetExplore:
                this.contentPlanets.gameObject.SetActive(true);
                this.contentPlanets.SetType(ControlUI_ViewSelectPlanets.ListType.SelectPlanetExplore_SolarSystem, planet);
                break;
            case ControlUI.UIScreen.ViewSelectPlanetSystem:
                this.contentPlanets.gameObject.SetActive(true);
                this.contentPlanets.SetType(ControlUI_ViewSelectPlanets.ListType.SelectPlanetSystem, planet);
                break;
        }
    }
}
