/*
 * Lists every language from LocalizationManager as a button and switches language through the
 * FontBundleLoader singleton's auto loader, which preloads fonts before changing. If loading has
 * not finished right after the call, a cancellable loading popup is shown. UpdateContent runs when
 * the preload finishes and on every localization event. Once loading is done it drops its finish
 * subscription and closes that popup, and it always marks the button whose id matches the current
 * language.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;
using System.Collections.Generic;
using com.kleberswf.lib.core;

public class Options_System_Language : OptionsUI_VListScreen
{
    public List<string> languages;
    public GameObject objectLoading;

    public override void CreateButtons()
    {
        ClearButtons();
        // No id is passed to AddButton, so each button's id is its language name string, which
        // ButtonClick and UpdateContent cast back.
        languages = LocalizationManager.GetAllLanguages();
        foreach(string s in languages)
        {
            AddButton(s);
        }

        base.CreateButtons();
    }

    void OnEnable()
    {
        LocalizationManager.OnLocalizeEvent -= UpdateContent;
        LocalizationManager.OnLocalizeEvent += UpdateContent;
        
        UpdateContent();
    }

    void OnDisable()
    {
        LocalizationManager.OnLocalizeEvent -= UpdateContent;
    }

    protected override void ButtonClick(OptionsUI_VListButton button)
    {
        string lang = (string)button.id;

        // Remove-then-add keeps a single finish subscription even after repeated clicks.
        Singleton<FontBundleLoader>.Instance.auto.onFinish -= UpdateContent;
        Singleton<FontBundleLoader>.Instance.auto.onFinish += UpdateContent;
        Singleton<FontBundleLoader>.Instance.auto.PreloadAndChange(lang);

        if(!Singleton<FontBundleLoader>.Instance.auto.loadFinished)
        {
            ControlSSS3.A.ui.ScreenPopup.ShowPreset(ControlUI_PopupScreen.Preset.LoadingWithCancel);
            ControlSSS3.A.ui.ScreenPopup.backgroundCloseEnabled = false;
            // Setting the cancel action to CancelPreload also lets UpdateContent recognise this
            // popup later.
            ControlSSS3.A.ui.ScreenPopup.cntLoadingWithCancel.ButtonCancelAction = Singleton<FontBundleLoader>.Instance.auto.CancelPreload;
        }
    }

    void UpdateContent()
    {
        if(Singleton<FontBundleLoader>.Instance.auto.loadFinished)
        {
            Singleton<FontBundleLoader>.Instance.auto.onFinish -= UpdateContent;

            // Closes the popup only if it is still the loading preset carrying this loader's
            // cancel action, so a different popup opened in the meantime stays open.
            if( ControlSSS3.A.ui.ScreenPopup.preset == ControlUI_PopupScreen.Preset.LoadingWithCancel &&
                ControlSSS3.A.ui.ScreenPopup.cntLoadingWithCancel.ButtonCancelAction == Singleton<FontBundleLoader>.Instance.auto.CancelPreload)
            {
                ControlSSS3.A.ui.ScreenPopup.Close();
            }
        }
        
        foreach(OptionsUI_VListButton b in buttons)
        {
            b.stats.sel.v = LocalizationManager.CurrentLanguage == (string)b.id;
        }        
    }
}
