using com.kleberswf.lib.core;
using DrariFen.SSS3.UI.Screens.Components.SceneView;
using DrariFen.UI;
using System;
using TMPro;
using UnityEngine;

namespace DrariFen.SSS3.UI.Screens
{
    public class SSS3UIScreen_SceneView : SSS3UIScreen
    {
        public RectTransform sceneRect;
        public Controls controls;
        public PlanetMenu planetMenu;
        public StructureLayers structureLayers;
        public TRButtons trButtons;

        private enum MenuType
        {
            None,
            Planet,
            Messier
        }

        private Element.Target manualMenuTarget = new Element.Target();
        private Element.Target autoMenuTarget = new Element.Target();
        private Element.Target menuTarget = new Element.Target();
        public bool clearManualMenuTargetOnDeselect = true;

        private Element.Target autoSelTarget = new Element.Target();
        private bool menuManuallyClosed = false;
        private bool uiManuallyClosed = false;
        public TextMeshProUGUI fieldVersion;
        public GameObject desktopTrialHolder;
        public TextMeshProUGUI fieldDesktopTrialTime;

        public bool IsUIManuallyClosed()
        {
            return uiManuallyClosed;
        }

        public override string GetScreenID()
        {
            return "SceneView";
        }

        public override string GetSubScreenID()
        {
            if (planetMenu.finalStatus == FinalStatus.Opened)
                return planetMenu.GetSubScreenID();
            return string.Empty;
        }

        public override void Init(SSS3UIControl _ui)
        {
            base.Init(_ui);
            controls.Init(_ui);
            planetMenu.Init(_ui);
            structureLayers.Init(_ui);
            trButtons.Init(_ui);
            planetMenu.buttonClose.onClick += CloseExploreMenu;
            fieldVersion.gameObject.SetActive(false);
        }

        public override void TweenOpen()
        {
            if (finalStatus == FinalStatus.Opened)
                return;
            _tweenStatus = TweenStatus.Opening;
            if (!gameObject.activeSelf)
                gameObject.SetActive(true);
            trButtons.TweenOpen();
            UpdateContent();
            UpdateTweenStatus();
        }

        public override void TweenClose()
        {
            if (finalStatus == FinalStatus.Closed)
                return;
            _tweenStatus = TweenStatus.Closing;
            trButtons.TweenClose();
            UpdateContent();
            UpdateTweenStatus();
        }

        public void OpenExploreMenu(Element.Target _manualMenuTarget = null)
        {
            manualMenuTarget.CopyFrom(_manualMenuTarget);
            manualMenuTarget.ConvertElementToElementGroupIfPossible();
            menuManuallyClosed = false;
            UpdateContent();
        }

        public void SwitchUIManuallyClosed()
        {
            uiManuallyClosed = !uiManuallyClosed;
            UpdateContent();
        }

        public void CloseExploreMenu()
        {
            manualMenuTarget.ClearElement();
            menuManuallyClosed = true;
        }

        public void ClearMenuManuallyClosed()
        {
            menuManuallyClosed = false;
        }

        private void UpdateContent()
        {
            // detect entering a menu-able star/planet and keep focus
            Element.Target elementTargetSel = ui.engine.view.pointerEvents.GetElementSel();
            bool manualMenuTargetSelTargetIsValid = PlanetMenu.IsTargetValidForMenu(elementTargetSel);
            if (manualMenuTargetSelTargetIsValid)
            {
                if (!manualMenuTarget.IsEmpty() && !manualMenuTarget.EqualsCountingWithCreatedGroupChild(elementTargetSel))
                {
                    manualMenuTarget.CopyFrom(elementTargetSel);
                    manualMenuTarget.ConvertElementToElementGroupIfPossible();
                }
            }
            else if (elementTargetSel.IsEmpty() && !manualMenuTarget.IsEmpty() && clearManualMenuTargetOnDeselect)
            {
                manualMenuTarget.ClearElement();
            }
            autoMenuTarget.ClearElement();
            autoSelTarget.ClearElement();
            Element.Target elementTargetFocus = ui.engine.view.target.focus; 
            Element elementTargetFocusKeyElement = elementTargetFocus.GetElementOrCreatedGroupKeyElement();
            ViewPresets.Type viewPresetsType = ui.engine.viewPresets.GetNearestPresetFromViewAfterMove();
            if (elementTargetFocusKeyElement != null)
            {
                if (PlanetMenu.IsTargetValidForMenu(elementTargetFocus))
                {
                    if (viewPresetsType == ViewPresets.Type.PlanetOrbit
                        || viewPresetsType == ViewPresets.Type.PlanetSystem || viewPresetsType == ViewPresets.Type.StarSystem)
                        autoMenuTarget.CopyFrom(elementTargetFocus);
                    if (viewPresetsType == ViewPresets.Type.PlanetOrbit)
                        autoSelTarget.CopyFrom(elementTargetFocus);
                }
            }
            if (!manualMenuTarget.IsEmpty())
                menuTarget.CopyFrom(manualMenuTarget);
            else if (!autoMenuTarget.IsEmpty())
                menuTarget.CopyFrom(autoMenuTarget);
            else menuTarget.ClearElement();

            bool resetCamera = false;
            controls.selPanel.SetTarget((!elementTargetSel.IsEmpty()) ? elementTargetSel : autoSelTarget);
            if (finalStatus == FinalStatus.Opened && !menuTarget.IsEmpty() && !menuManuallyClosed && !uiManuallyClosed)
            {
                if (manualMenuTargetSelTargetIsValid)
                {
                    manualMenuTarget.CopyFrom(elementTargetSel);
                    menuTarget.CopyFrom(elementTargetSel);
                }
                if (!planetMenu.target.EqualsCountingWithCreatedGroupChild(menuTarget) || planetMenu.finalStatus != FinalStatus.Opened)
                    resetCamera = true;
                planetMenu.TweenOpen();
                planetMenu.SetTarget(menuTarget);
            }
            else
            {
                planetMenu.TweenClose();
            }
            // hide ui if manual menu is open
            if (!uiManuallyClosed && finalStatus == FinalStatus.Opened && planetMenu.GetTweenOpenedPercent() < planetMenu.shortcutOpenedPercent + 0.1f
                && (planetMenu.finalStatus == FinalStatus.Closed || controls.GetTweenOpenedPercent() > 0.5f))
            {
                controls.TweenOpen();
            }
            else
            {
                controls.TweenClose();
            }
            if (ui.engine.viewPresets.IsMajorChange() && resetCamera)
            {
                if (planetMenu.finalStatus == FinalStatus.Opened)
                {
                    planetMenu.TweenOpenShort();
                    controls.TweenClose();
                    controls.TweenFinish();
                }
                else
                {
                    planetMenu.TweenFinish();
                }
            }

            // add/hide planet structure
            if (finalStatus == FinalStatus.Opened && planetMenu.finalStatus == FinalStatus.Opened
                && planetMenu.isPlanetStructure)
            {
                structureLayers.SetTarget(planetMenu.target);
                structureLayers.TweenOpen();
                if (!ui.engine.view.addons.planetStructure.target.EqualsCountingWithCreatedGroupChild(planetMenu.target))
                {
                    ui.engine.viewPresets.SetPreset(ViewPresets.Type.PlanetOrbit, planetMenu.target);
                    Element elementAsGroupKey = planetMenu.target.GetElementOrCreateGroupKeyElement();
                    bool snowPole = false;
                    if (elementAsGroupKey != null && elementAsGroupKey.body != null && elementAsGroupKey.body.calc != null && Mathf.Abs(elementAsGroupKey.body.calc.axialTilt) > 45)
                        snowPole = true;
                    ui.engine.viewPresets.RotateAccordingToTargetViewRotation(planetMenu.target, true, 
                        Quaternion.AngleAxis(snowPole ? 170f : -80f, Vector3.up) * Quaternion.AngleAxis(snowPole ? -30f : 30f, Vector3.right));
                    ui.engine.view.addons.planetStructure.SetTarget(planetMenu.target);
                }
            }
            else
            {
                structureLayers.TweenClose();
                ui.engine.view.addons.planetStructure.ClearTarget();
            }

            // set camera center point
            float rightCornerScreenPercentPosition = (planetMenu.tweenStatus == TweenStatus.Closed) ? 0 : planetMenu.GetRightCornerScreenPercentPosition();
            if (rightCornerScreenPercentPosition==0)
            {
                ui.engine.view.ResetCameraCenterPoint();
            }
            else
            {
                float xMidPoint = rightCornerScreenPercentPosition + (1f - rightCornerScreenPercentPosition) * 0.5F;
                float newX = Mathf.Lerp(1f, -1f, xMidPoint);
                ui.engine.view.SetCameraCenterPoint(newX, 0);
            }
            sceneRect.anchorMin = new Vector2(rightCornerScreenPercentPosition, 0f);
            sceneRect.anchorMax = new Vector2(1f, 1f);
            sceneRect.offsetMin = Vector3.zero;
            sceneRect.offsetMax = Vector3.zero;
#if !BUILD_TYPE_MOBILE
            desktopTrialHolder.SetActive(false);
#elif BUILD_TYPE_QUALITY
            bool active = (!Singleton<UnlockDesktop>.Instance.status.unlocked && Singleton<UnlockDesktop>.Instance.trial.running);
            desktopTrialHolder.SetActive(active);
            if (active)
                fieldDesktopTrialTime.text = "<mspace=0.8em>" + Mathf.RoundToInt(Singleton<UnlockDesktop>.Instance.trial.GetTimeRemaining()).ToString("D2") + "</mspace>";           
#endif
        }

        private void OnDisable()
        {
            // failsafe for when must deactivate
            if (ui!=null)
                ui.engine.view.ResetCameraCenterPoint();
        }

        protected override void LateUpdate()
        {
            if (Input.GetKeyDown(KeyCode.Tab))
                uiManuallyClosed = !uiManuallyClosed;
            UpdateTweenStatus();
            UpdateContent();
        }

        protected override void UpdateTweenStatus()
        {
            if (_tweenStatus == TweenStatus.Closed || _tweenStatus == TweenStatus.Opened)
                return;
            if (controls.tweenStatus != TweenStatus.Closed && controls.tweenStatus != TweenStatus.Opened
                || planetMenu.tweenStatus != TweenStatus.Closed && planetMenu.tweenStatus != TweenStatus.Opened)
                return;
            switch (finalStatus)
            {
                case FinalStatus.Opened:
                    _tweenStatus = TweenStatus.Opened;
                    break;

                case FinalStatus.Closed:
                    gameObject.SetActive(false);
                    _tweenStatus = TweenStatus.Closed;
                    break;
            }
        }

        public override void TweenFinish()
        {
            if (tweenStatus == TweenStatus.Opened || tweenStatus == TweenStatus.Closed)
                return;

            switch (finalStatus)
            {
                case FinalStatus.Opened:
                    _tweenStatus = TweenStatus.Opened;
                    break;
                case FinalStatus.Closed:
                    _tweenStatus = TweenStatus.Closed;
                    break;
            }
            UpdateContent();

            trButtons.TweenFinish();
            controls.TweenFinish();
            planetMenu.TweenFinish();
            structureLayers.TweenFinish();
            if (finalStatus == FinalStatus.Closed && gameObject.activeSelf)
                gameObject.SetActive(false);
        }

        public override float GetTweenOpenedPercent()
        {
            return Mathf.Max(planetMenu.GetTweenOpenedPercent(), controls.GetTweenOpenedPercent());
        }
    }
}
