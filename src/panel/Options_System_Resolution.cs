/*
 * Builds a resolution list from Screen.resolutions, with an extra resizable-window button at the
 * top. Update polls the current resolution and the fullscreen flag and refreshes the highlights
 * when either changes. Clicking a size goes fullscreen at that size; clicking the window button
 * leaves fullscreen.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;
using System.Collections.Generic;

public class Options_System_Resolution : OptionsUI_VListScreen
{
    List<Resolution> resolutions = new List<Resolution>();

    Resolution lastResolution;

    bool lastFullscreen;

    OptionsUI_VListButton buttonWindow;

    public override void CreateButtons()
    {
        ClearButtons();
        resolutions.Clear();

        Resolution[] rs = Screen.resolutions;
        // Walks backwards, so the list reverses Screen.resolutions, and skips any entry equal to
        // one already added.
        for(int i=rs.Length-1; i>=0; --i)
        {
            if(resolutions.IndexOf(rs[i]) == -1)
                resolutions.Add(rs[i]);
        }

        // The window button's id is the last list entry, which is the first entry of
        // Screen.resolutions; for [800x600, 1920x1080] the list becomes [1920x1080, 800x600] and
        // the window uses 800x600.
        buttonWindow = AddButton("", resolutions[resolutions.Count-1]);
        foreach(Resolution res in resolutions)
        {
            AddButton(res.width+" x "+res.height, res);
        }

        // UpdateSelection reads buttonWindow, so it runs only after all buttons exist.
        UpdateSelection();

        base.CreateButtons();

        UpdateLanguage();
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
        if(buttonWindow != null)
        {
            buttonWindow.T_Name.text = LocalizationManager.GetTranslation("ui/options/system/resolution/resizableWindow");
        }
    }

    void Update()
    {
        Resolution lastRes = lastResolution;
        Resolution res = Screen.currentResolution;

        // Compares against the values UpdateSelection stored last, so selection is recomputed only
        // on a size or fullscreen change.
        if(lastRes.width != res.width || lastRes.height != res.height || lastFullscreen != Screen.fullScreen)
        {
            UpdateSelection();
        }
    }

    protected override void ButtonClick(OptionsUI_VListButton button)
    {
        if(button == buttonWindow)
        {
            // Only switches fullscreen off at the window button's size; if already windowed, the
            // click does nothing.
            if(Screen.fullScreen)
            {
                Resolution res = (Resolution)button.id;
                Screen.SetResolution(res.width, res.height, false);
            }
        }
        else
        {
            Resolution res = Screen.currentResolution;
            Resolution resButton = (Resolution)button.id;

            // Skips the call when already fullscreen at that exact size.
            if(!(res.width == resButton.width && res.height == resButton.height && Screen.fullScreen))
                Screen.SetResolution(resButton.width, resButton.height, true);
        }
    }

    void UpdateSelection()
    {
        Resolution res = Screen.currentResolution;

        buttonWindow.stats.sel.v = !Screen.fullScreen;

        foreach(OptionsUI_VListButton button in buttons)
        {
            if(button == buttonWindow)
                continue;

            Resolution resButton = (Resolution)button.id;
            // A size button is lit only in fullscreen; in a window, only the window button is
            // selected.
            button.stats.sel.v = res.width == resButton.width && res.height == resButton.height && Screen.fullScreen;
        }

        lastFullscreen = Screen.fullScreen;
        lastResolution = res;
    }
}
