/*
 * Shows one modal popup whose content panel, close behaviour, and background and panel tints are
 * chosen by a Preset. SetPreset maps each preset to a disableClose flag and two opacity levels.
 * UpdateParams then activates only the content object that matches the preset and picks each image
 * colour from the serialized colours, or fully transparent black. SetParams lets a caller override
 * those three values for the current preset. Init hands every content the unconditional close
 * callback, while the inherited ActionClose path is blocked whenever disableClose is set.
 */
using DrariFen.SSS3.UI.Screens.Components.Popup;
using DrariFen.UI;
using UnityEngine;
using UnityEngine.UI;

namespace DrariFen.SSS3.UI.Screens
{
    public class SSS3UIScreen_Popup : SSS3UIScreen
    {
        public enum Preset
        {
            None,
            Message,
            DisableDeviceOrientation,
            AfterQualityPurchase,
            LoadingWithCancel,
            Loading,
            ExitApp,
            PurchasePromptFromWebGL,
            PurchasePromptMobile,
            ActivationCode
        }

        /// <summary>
        /// Defaults to None; while it is None, UpdateParams hides every content object.
        /// </summary>
        private Preset preset;

        public enum OpacityType
        {
            Transparent,
            Solid,
            SemiTransparent
        }

        /// <summary>
        /// Blocks only ActionClose; content panels close through ActionCloseManual and are not
        /// affected by it.
        /// </summary>
        [System.NonSerialized]
        public bool disableClose = false;

        /// <summary>
        /// These two are read only by UpdateParams, so changing them has no visible effect until it
        /// runs.
        /// </summary>
        private OpacityType backgroundOpacity = OpacityType.Transparent;
        private OpacityType panelOpacity = OpacityType.Solid;
        public Image background;
        public Image panel;
        public Color backgroundColorSolid;
        public Color backgroundColorSemiTransparent;
        public Color panelColorSolid;
        public Color panelColorSemiTransparent;
        public ContentMessage contentMessage;
        public ContentDisableDeviceOrientation contentDisableDeviceOrientation;
        public ContentAfterQualityPurchase contentAfterQualityPurchase;
        public ContentLoadingWithCancel contentLoadingWithCancel;
        public ContentLoading contentLoading;
        public ContentExitApplication contentExitApp;
        public ContentPurchasePromptFromWebGL contentPurchasePromptFromWebGL;
        public ContentPurchasePromptMobile contentPurchasePromptMobile;
        public ContentActivationCode contentActivationCode;

        private PopupContent[] contents;

        public override string GetScreenID()
        {
            return "Popup";
        }

        public override string GetSubScreenID()
        {
            return preset.ToString();
        }

        public override void Init(SSS3UIControl ui)
        {
            base.Init(ui);
            // UpdateParams addresses each content field directly, so the order of this array only
            // affects the order of the Init calls.
            contents = new PopupContent[] { contentMessage, contentDisableDeviceOrientation, contentAfterQualityPurchase, contentLoadingWithCancel, contentLoading, contentExitApp, contentPurchasePromptFromWebGL,contentPurchasePromptMobile, contentActivationCode };
            foreach (PopupContent c in contents)
                c.Init(this, ActionCloseManual);
        }

        /// <summary>
        /// Overrides the base close so that close requests to the screen are dropped while
        /// disableClose is true; under the Loading preset, for example, only a content calling the
        /// callback it got in Init can dismiss the popup.
        /// </summary>
        protected override void ActionClose()
        {
            if (!disableClose)
            {
                ActionCloseManual();
            }
        }

        /// <summary>
        /// Returns to the previous screen whatever disableClose holds.
        /// </summary>
        private void ActionCloseManual()
        {
            ui.SetScreenBack();
        }

        public void SetPreset(Preset _preset)
        {
            // A repeated preset returns early. Calling SetPreset(Message) again after changing
            // contentMessage.closeable does not re-read it, and values set by SetParams survive a
            // repeated call.
            if (preset == _preset)
                return;
            preset = _preset;
            switch (preset)
            {
                case Preset.Message:
                    // Set contentMessage.closeable before switching to this preset: it is read
                    // only here, and false makes the popup uncloseable through ActionClose.
                    disableClose = !contentMessage.closeable;
                    panelOpacity = OpacityType.Solid;
                    backgroundOpacity = OpacityType.Transparent;
                    break;

                case Preset.DisableDeviceOrientation:
                    disableClose = false;
                    panelOpacity = OpacityType.SemiTransparent;
                    backgroundOpacity = OpacityType.Transparent;
                    break;

                case Preset.AfterQualityPurchase:
                    disableClose = true;
                    panelOpacity = OpacityType.Solid;
                    backgroundOpacity = OpacityType.Solid;
                    break;

                case Preset.LoadingWithCancel:
                    disableClose = true;
                    panelOpacity = OpacityType.SemiTransparent;
                    backgroundOpacity = OpacityType.Transparent;
                    break;

                case Preset.Loading:
                    disableClose = true;
                    panelOpacity = OpacityType.Solid;
                    backgroundOpacity = OpacityType.Transparent;
                    break;

                case Preset.ExitApp:
                    disableClose = false;
                    panelOpacity = OpacityType.Solid;
                    backgroundOpacity = OpacityType.Transparent;
                    break;

                case Preset.PurchasePromptFromWebGL:
                    disableClose = false;
                    panelOpacity = OpacityType.Solid;
                    backgroundOpacity = OpacityType.Transparent;
                    break;
                
                case Preset.PurchasePromptMobile:
                    disableClose = false;
                    panelOpacity = OpacityType.Solid;
                    backgroundOpacity = OpacityType.Transparent;
                    break;
                case Preset.ActivationCode:
                    disableClose = true;
                    panelOpacity = OpacityType.Solid;
                    backgroundOpacity = OpacityType.Transparent;
                    break;
            }
            // Reached only after a real preset change, because of the early return above.
            UpdateParams();
        }

        /// <summary>
        /// Overrides the preset's choices for the content now shown; a later SetPreset to a
        /// different preset replaces them again.
        /// </summary>
        public void SetParams(bool _disableClose, OpacityType _backgroundOpacity, OpacityType _panelOpacity)
        {
            disableClose = _disableClose;
            backgroundOpacity = _backgroundOpacity;
            panelOpacity = _panelOpacity;
            UpdateParams();
        }

        public void UpdateParams()
        {
            contentMessage.gameObject.SetActive(preset == Preset.Message);
            contentDisableDeviceOrientation.gameObject.SetActive(preset == Preset.DisableDeviceOrientation);
            contentAfterQualityPurchase.gameObject.SetActive(preset == Preset.AfterQualityPurchase);
            contentLoadingWithCancel.gameObject.SetActive(preset == Preset.LoadingWithCancel);
            contentLoading.gameObject.SetActive(preset == Preset.Loading);
            contentExitApp.gameObject.SetActive(preset == Preset.ExitApp);
            contentPurchasePromptFromWebGL.gameObject.SetActive(preset == Preset.PurchasePromptFromWebGL);
            contentPurchasePromptMobile.gameObject.SetActive(preset == Preset.PurchasePromptMobile);
            contentActivationCode.gameObject.SetActive(preset == Preset.ActivationCode);
            switch (backgroundOpacity)
            {
                case OpacityType.Transparent:
                    // Transparent means fully clear black rather than a serialized colour, so the
                    // colour fields are ignored in this case.
                    background.color = new Color(0f, 0f, 0f, 0f);
                    break;

                case OpacityType.Solid:
                    background.color = backgroundColorSolid;
                    break;

                case OpacityType.SemiTransparent:
                    background.color = backgroundColorSemiTransparent;
                    break;
            }
            switch (panelOpacity)
            {
                case OpacityType.Transparent:
                    panel.color = new Color(0f, 0f, 0f, 0f);
                    break;
                case OpacityType.Solid:
                    panel.color = panelColorSolid;
                    break;
                case OpacityType.SemiTransparent:
                    panel.color = panelColorSemiTransparent;
                    break;
            }
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();
            // Re-evaluated every frame, so whether the background object is active follows
            // finalStatus rather than the preset's background opacity.
            background.gameObject.SetActive(finalStatus == UITweenScreen.FinalStatus.Opened);
        }
    }
}
