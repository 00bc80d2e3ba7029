/*
 * Keeps a navigation history of screen, view and argument entries and switches the active UI
 * panels and 3D view to match. SetScreenAndView does the work: it trims transient entries off the
 * history, either truncates back to an equal earlier entry or appends the new one, sets camera
 * actions on the target view from the entry being left, enables the view, stores the screen and
 * then rebuilds panel visibility in OnUIScreenChange. Register wires the sub-panels' button
 * callbacks to these methods exactly once, from Awake or from the first SetScreenAndView call,
 * whichever comes first. Close and back buttons return through LoadLastScreenAndView, which
 * re-enters the second-to-last entry, so the list acts as a stack whose top is what is on screen.
 */
using com.kleberswf.lib.core;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class ControlUI : MonoBehaviour
{
    public CanvasScalerAdvanced canvasScaler;
    public ControlUI_PopupScreen ScreenPopup;
    public ControlUI_CoreLeftPanel CoreLeftPanel;
    public ControlUI_CoreBottomPanel CoreBottomPanel;
    public ControlUI_Zoombar CoreZoomBar;
    public ControlUI_ScreenTopics CoreScreenTopics;
    public ControlUI_SelBodyPanel CoreSelBodyPanel;
    public ControlUI_ScreenTimePlay ScreenTimePlay;
    public ControlUI_ScreenDateTime ScreenDateTime;
    public ControlUI_ScreenGMT ScreenGMT;
    public ControlUI_ScreenSearch ScreenSearch;
    public ControlUI_ScreenOptions ScreenOptions;
    public ControlUI_ScreenCometDates ScreenCometDates;
    public ControlUI_ScreenMainMenu ScreenMainMenu;
    public ControlUI_ScreenViewSelect ScreenViewSelect;
    public ControlUI_ScreenAudio ScreenAudio;
    public ControlUI_ScreenPurchaseQuality ScreenPurchaseQuality;
    public ControlUI_ScreenSolarAds ScreenSolarAds;
    public ControlUI_TRButtons TRButtons;
    public ControlUI_PlanetViewMenu PlanetViewMenu;
    public ControlUI_PlanetViewScene PlanetViewScene;
    public PlanetStructure_UILayerBoxList StructureUILayerBoxes;
    public SearchPointer searchPointer;
    public UIDesktopVersionUpdateScreen ScreenDesktopVersionUpdate;
    public UIDesktopLoginScreen ScreenDesktopLogin;
    public UILoadingTopic loadingTopic;

    /// <summary>
    /// Current screen. SetScreenAndView assigns its value before calling OnUIScreenChange, which
    /// reads it to decide which panels to show.
    /// </summary>
    public UIScreenValue Screen = new UIScreenValue();
    /// <summary>
    /// Navigation history. The last element is the entry on screen, and the second-to-last is where
    /// LoadLastScreenAndView returns. Entries are public and serializable, so Unity stores them
    /// with the component.
    /// </summary>
    public List<UIScreenAndViewValue> SavedScreenAndViews = new List<UIScreenAndViewValue>();

    /// <summary>
    /// One history entry. Equality and hashing use only viewID and screen, never custom, so two
    /// entries for different bodies on the same screen and view count as equal.
    /// </summary>
    [Serializable]
    public class UIScreenAndViewValue
    {
        public UIScreen screen;

        /// <summary>
        /// Unity does not serialize private fields without SerializeField, so after deserialization
        /// only viewID is set and the getter resolves the view lazily through
        /// Control.GetViewFromID.
        /// </summary>
        private ViewConstruct _view;

        public ViewConstruct view
        {
            get
            {
                if (_view == null)
                {
                    _view = Control.GetViewFromID(viewID);
                }
                return _view;
            }
            // The setter reads value.id, so it needs a non-null view, and it keeps viewID in step
            // with the cached view.
            set
            {
                _view = value;
                viewID = value.id;
            }
        }

        public string[] custom;

        public string viewID;

        public UIScreenAndViewValue(UIScreen __screen, ViewConstruct __view, string[] __custom = null)
        {
            screen = __screen;
            view = __view;
            custom = __custom;
        }

        /// <summary>
        /// ReferenceEquals is used for the null checks because testing a == null here would call
        /// this operator again and recurse.
        /// </summary>
        public static bool
        operator ==(UIScreenAndViewValue a, UIScreenAndViewValue b)
        {
            if (ReferenceEquals(a, null) && ReferenceEquals(b, null))
                return true;

            if ((ReferenceEquals(a, null)) || (ReferenceEquals(b, null)))
                return false;

            return a.viewID == b.viewID && a.screen == b.screen;
        }

        public static bool
        operator !=(UIScreenAndViewValue a, UIScreenAndViewValue b)
        {
            if (ReferenceEquals(a, null) && ReferenceEquals(b, null))
                return false;

            if ((ReferenceEquals(a, null)) || (ReferenceEquals(b, null)))
                return true;
            
            // This is the exact negation of ==: entries differ if either the view id or the screen
            // differs.
            return a.viewID != b.viewID || !(a.screen == b.screen);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            UIScreenAndViewValue i = obj as UIScreenAndViewValue;
            if (ReferenceEquals(i, null))
                return false;

            return (viewID == i.viewID) && (screen == i.screen);
        }

        public bool Equals(UIScreenAndViewValue b)
        {
            if (ReferenceEquals(b, null))
                return false;

            return (viewID == b.viewID) && (screen == b.screen);
        }

        /// <summary>
        /// XOR of the two hashes stays consistent with Equals because it uses the same two fields.
        /// </summary>
        public override int GetHashCode()
        {
            return viewID.GetHashCode()
                ^ screen.GetHashCode();
        }
    }

    /// <summary>
    /// Guards Register so the callbacks are assigned once, even when another component calls
    /// SetScreenAndView before this object's Awake has run.
    /// </summary>
    private bool registered = false;

    private void Awake()
    {
        Register();
    }

    private void Register()
    {
        if (registered)
        {
            return;
        }

        registered = true;

        canvasScaler.UpdateCanvasScale();

        // Starts with every panel hidden, so nothing shows until the first SetScreenAndView runs
        // OnUIScreenChange.
        HideUIElements();

        // The view button changes only the screen. The one-argument overload keeps the top entry's
        // view and custom arguments.
        CoreLeftPanel.OnButtonView = delegate { SetScreenAndView(UIScreen.ViewSelectBase); };
        CoreLeftPanel.OnButtonOptions = SetScreenOptions;
        CoreLeftPanel.OnButtonFind = SetScreenSearch;

        CoreBottomPanel.OnButtonPlay = SetScreenTimePlay;
        CoreBottomPanel.OnButtonTime = SetScreenDateTime;

        TRButtons.onButtonMain = SetScreenMainMenu;
        TRButtons.onButtonAudio = SetScreenAudio;

        ScreenDateTime.OnButtonGMT = SetScreenGMT;

        ScreenPopup.parentShowTrigger = ShowPopup;
        // Each close handler acts only when its own screen is current, so a stray close from a
        // panel that is not on top leaves the history alone. Otherwise it steps back one entry.
        ScreenTimePlay.onButtonClose = delegate
        {
            if (Screen.v == UIScreen.TimePlay)
            {
                LoadLastScreenAndView();
            }
        };
        ScreenSearch.onButtonClose = delegate
        {
            if (Screen.v == UIScreen.Search)
            {
                LoadLastScreenAndView();
            }
        };
        // All six options sub-screens share the ScreenOptions panel, so closing from any of them
        // counts.
        ScreenOptions.onButtonClose = delegate
        {
            if (
                Screen.v == UIScreen.OptionsGMT ||
                Screen.v == UIScreen.OptionsLanguage ||
                Screen.v == UIScreen.OptionsLocation ||
                Screen.v == UIScreen.OptionsResolution ||
                Screen.v == UIScreen.OptionsSystem ||
                Screen.v == UIScreen.OptionsView
            )
            {
                LoadLastScreenAndView();
            }
        };
        ScreenCometDates.onButtonClose = delegate
        {
            if (Screen.v == UIScreen.CometDates)
            {
                LoadLastScreenAndView();
            }
        };
        ScreenDateTime.onButtonClose = delegate
        {
            if (Screen.v == UIScreen.DateTime)
            {
                LoadLastScreenAndView();
            }
        };
        ScreenGMT.onButtonClose = delegate
        {
            if (Screen.v == UIScreen.GMT)
            {
                LoadLastScreenAndView();
            }
        };
        ScreenPopup.onButtonClose = delegate
        {
            if (Screen.v == UIScreen.Popup)
            {
                LoadLastScreenAndView();
            }
        };
        ScreenMainMenu.onButtonClose = delegate
        {
            if (Screen.v == UIScreen.MainMenu)
            {
                LoadLastScreenAndView();
            }
        };
        ScreenViewSelect.onButtonClose = delegate
        {
            if (
                Screen.v == UIScreen.ViewSelectBase ||
                Screen.v == UIScreen.ViewSelectPlanetExplore ||
                Screen.v == UIScreen.ViewSelectPlanetSystem
            )
            {
                LoadLastScreenAndView();
            }
        };
        // Back steps from a sub view-select page to the base page, and from the base page it
        // leaves view selection.
        ScreenViewSelect.onButtonBack = delegate
        {
            if (
                Screen.v == UIScreen.ViewSelectPlanetExplore ||
                Screen.v == UIScreen.ViewSelectPlanetSystem
            )
            {
                SetScreenAndView(UIScreen.ViewSelectBase);
            }
            else if (
                Screen.v == UIScreen.ViewSelectBase
            )
            {
                LoadLastScreenAndView();
            }
        };
        ScreenAudio.onButtonClose = delegate
        {
            if (Screen.v == UIScreen.Audio)
            {
                LoadLastScreenAndView();
            }
        };
        
        ScreenPurchaseQuality.onButtonClose = delegate
        {
            if (Screen.v == UIScreen.PurchaseQuality)
            {
                LoadLastScreenAndView();
            }
        };    

        ScreenDesktopVersionUpdate.onButtonClose = delegate
        {
            if (Screen.v == UIScreen.DesktopVersionUpdate)
            {
                LoadLastScreenAndView();
            }
        };   
        
        CoreSelBodyPanel.button.onClick += SelBodyAction;

        PlanetViewMenu.OnButtonBack = delegate
        {
            // Leaving the structure or encyclopedia menu searches down the history from the entry
            // below the top for one on the planet system view and re-enters it. It uses the top
            // entry's custom, so the body currently shown carries over. For example, with
            // [Heliocentric, PlanetMenu Earth, PlanetMenuStructure Earth] the loop starts at index
            // 1, finds PlanetMenu and restores it with Earth.
            if (Screen.v == UIScreen.PlanetMenuStructure || Screen.v == UIScreen.PlanetMenuEncyclopedia)
            {
                for (int i = SavedScreenAndViews.Count - 2; i >= 0; i--)
                {
                    if (SavedScreenAndViews[i].view == ControlSSS3.A.view_planetSystem)
                    {
                        string[] v = SavedScreenAndViews[i].custom;

                        if (SavedScreenAndViews.Count > 0)
                        {
                            v = SavedScreenAndViews[SavedScreenAndViews.Count - 1].custom;
                        }

                        SetScreenAndView(
                            SavedScreenAndViews[i].screen,
                            SavedScreenAndViews[i].view,
                            v
                        );

                        return;
                    }
                }
            }
            
            // Coming from the planet system view with a different body, the handler jumps back to
            // the latest heliocentric or night sky entry instead of stepping to the previous body.
            // If the previous body is what SCSolarSystem.GetPlanetFromBody returns for the current
            // body, it falls through and steps back one entry. It reads element 0 of both the
            // current and previous custom arrays.
            if (viewPrev == ControlSSS3.A.view_planetSystem)
            {
                SolarBody bodyCurrent = Control.A.solarSystem.GetBodyFromName(custAct[0]);
                SolarBody bodyPrev = Control.A.solarSystem.GetBodyFromName(custPrev[0]);

                SolarBody bodyCurrentSystem = SCSolarSystem.GetPlanetFromBody(bodyCurrent);

                if (bodyCurrent != bodyPrev && bodyPrev != bodyCurrentSystem)
                {
                    for (int i = SavedScreenAndViews.Count - 1; i >= 0; i--)
                    {
                        if (SavedScreenAndViews[i].view == ControlSSS3.A.view_heliocentric || SavedScreenAndViews[i].view == ControlSSS3.A.view_nightsky)
                        {
                            SetScreenAndView(
                                SavedScreenAndViews[i].screen,
                                SavedScreenAndViews[i].view,
                                SavedScreenAndViews[i].custom
                            );

                            return;
                        }
                    }
                }
            }

            LoadLastScreenAndView();
        };
        // Both calls run fully. The second call pops the ViewSelectBase entry pushed by the first,
        // because view-select entries are removed from the top, so only the Explore entry remains.
        PlanetViewMenu.OnButtonSwitch = delegate
        {
            SetScreenAndView(UIScreen.ViewSelectBase);
            SetScreenAndView(UIScreen.ViewSelectPlanetExplore);
        };
        PlanetViewMenu.OnButtonViewPlanetSystem = delegate
        {
            SetViewPlanetSystem(PlanetViewMenu.Body);
        };
        PlanetViewMenu.OnButtonViewOrbit = delegate
        {
            SetViewPlanetOrbit(PlanetViewMenu.Body);
        };
        PlanetViewMenu.OnButtonViewStructure = delegate
        {
            SetViewPlanetStructure(PlanetViewMenu.Body);
        };
        PlanetViewMenu.OnButtonViewEncyclopedia = delegate
        {
            SetViewPlanetEncyclopedia(PlanetViewMenu.Body);
        };

        // If the previous entry is the planet system view for a different body, the handler
        // re-enters the previous screen and view with the current body's arguments. Otherwise it
        // steps back normally.
        PlanetViewScene.OnButtonBack = delegate
        {
            if (viewPrev == ControlSSS3.A.view_planetSystem)
            {
                SolarBody bodyCurrent = Control.A.solarSystem.GetBodyFromName(custAct[0]);
                SolarBody bodyPrev = Control.A.solarSystem.GetBodyFromName(custPrev[0]);

                if (bodyCurrent != bodyPrev)
                {
                    SetScreenAndView(screenPrev, viewPrev, custAct);
                    return;
                }
            }

            LoadLastScreenAndView();
        };
        PlanetViewScene.OnButtonOptions = SetScreenOptions;
        PlanetViewScene.OnButtonFind = SetScreenSearch;
        
        ControlSSS3.A.view_planetList.OnButtonBack = LoadLastScreenAndView;
        ControlSSS3.A.view_planetList.OnBodySelect = SetViewPlanetMenuFromPlanetList;
        
        // A double-click on a body triggers the same action as the selected-body panel's button.
        Control.A.solarSystem.Selection.OnBodyDoubleClick = SelBodyAction;
    }

    /// <summary>
    /// Rebuilds panel visibility from Screen.v: it hides everything, then enables only the set for
    /// the current screen. A screen with no case, such as None, leaves every panel hidden.
    /// </summary>
    private void OnUIScreenChange()
    {
        // Records when the screen changed and clears the flare occlusion flag. The cases below set
        // the flag back to true where needed.
        Control.A.solarSystem.Selection.lastScreenChangeTime = Time.time;
        Control.A.solarSystem.SunFlare.forceOcclusionFromUI = false;

        HideUIElements();

        switch (Screen.v)
        {
            case UIScreen.Heliocentric:
            case UIScreen.Nightsky:
                CoreLeftPanel.gameObject.SetActive(true);
                CoreBottomPanel.gameObject.SetActive(true);
                CoreZoomBar.gameObject.SetActive(true);
                CoreScreenTopics.gameObject.SetActive(true);
                CoreSelBodyPanel.gameObject.SetActive(true);
                searchPointer.gameObject.SetActive(true);
                TRButtons.gameObject.SetActive(true);
                break;

            case UIScreen.TimePlay:
                ScreenTimePlay.gameObject.SetActive(true);
                searchPointer.gameObject.SetActive(true);
                TRButtons.gameObject.SetActive(true);
                break;

            case UIScreen.DateTime:
                ScreenDateTime.gameObject.SetActive(true);
                // While these screens are open the sun flare is forced occluded. Each screen
                // change resets the flag first, so leaving them clears it.
                Control.A.solarSystem.SunFlare.forceOcclusionFromUI = true;
                break;

            case UIScreen.GMT:
                ScreenGMT.gameObject.SetActive(true);
                Control.A.solarSystem.SunFlare.forceOcclusionFromUI = true;
                break;

            case UIScreen.Search:
                ScreenSearch.gameObject.SetActive(true);
                Control.A.solarSystem.SunFlare.forceOcclusionFromUI = true;
                break;

            case UIScreen.OptionsView:
            case UIScreen.OptionsLocation:
            case UIScreen.OptionsSystem:
            case UIScreen.OptionsLanguage:
            case UIScreen.OptionsResolution:
            case UIScreen.OptionsGMT:
                ScreenOptions.gameObject.SetActive(true);
                // The options panel switches its content to match the specific options sub-screen.
                ScreenOptions.UpdateContentType(Screen.v);
                Control.A.solarSystem.SunFlare.forceOcclusionFromUI = true;
                break;

            case UIScreen.CometDates:
                ScreenCometDates.gameObject.SetActive(true);
                break;

            case UIScreen.PlanetSystem:
                PlanetViewScene.gameObject.SetActive(true);
                CoreBottomPanel.gameObject.SetActive(true);
                CoreZoomBar.gameObject.SetActive(true);
                CoreScreenTopics.gameObject.SetActive(true);
                CoreSelBodyPanel.gameObject.SetActive(true);
                searchPointer.gameObject.SetActive(true);
                break;

            case UIScreen.PlanetMenu:
                PlanetViewMenu.gameObject.SetActive(true);
                PlanetViewMenu.SetType(ControlUI_PlanetViewMenu.Type.Default);
                break;

            case UIScreen.PlanetMenuStructure:
                PlanetViewMenu.gameObject.SetActive(true);
                PlanetViewMenu.SetType(ControlUI_PlanetViewMenu.Type.Structure);
                StructureUILayerBoxes.gameObject.SetActive(true);
                break;

            case UIScreen.PlanetMenuEncyclopedia:
                PlanetViewMenu.gameObject.SetActive(true);
                PlanetViewMenu.SetType(ControlUI_PlanetViewMenu.Type.Encyclopedia);
                break;

            case UIScreen.StarsNear:
                CoreLeftPanel.gameObject.SetActive(true);
                CoreZoomBar.gameObject.SetActive(true);
                CoreScreenTopics.gameObject.SetActive(true);
                CoreSelBodyPanel.gameObject.SetActive(true);
                searchPointer.gameObject.SetActive(true);
                TRButtons.gameObject.SetActive(true);
                break;

            case UIScreen.Popup:
                ScreenPopup.gameObject.SetActive(true);
                break;

            case UIScreen.MainMenu:
                ScreenMainMenu.gameObject.SetActive(true);
                break;

            case UIScreen.ViewSelectBase:
            case UIScreen.ViewSelectPlanetExplore:
            case UIScreen.ViewSelectPlanetSystem:
                ScreenViewSelect.gameObject.SetActive(true);
                // The view-select panel receives the body named by element 0 of the top entry's
                // custom, or null when there are no arguments.
                ScreenViewSelect.SetView(
                    Screen.v,
                    custAct == null || custAct.Length == 0 ? null : Control.A.solarSystem.GetBodyFromName(custAct[0])
                );
                break;

            case UIScreen.Audio:
                ScreenAudio.gameObject.SetActive(true);
                break;

            case UIScreen.PurchaseQuality:
                ScreenPurchaseQuality.gameObject.SetActive(true);
                break;                
                
            case UIScreen.DesktopVersionUpdate:
                ScreenDesktopVersionUpdate.gameObject.SetActive(true);
                break;           
                
            case UIScreen.DesktopLoginScreen:
                ScreenDesktopLogin.gameObject.SetActive(true);
                break;

        }
        
        // Forces the canvas layout to refresh in the same frame, so the newly enabled panels are
        // laid out at once.
        Canvas.ForceUpdateCanvases();
    }

    /// <summary>
    /// Deactivates every switchable panel. Only OnUIScreenChange and Register re-enable or rely on
    /// this. The canvas scaler and loadingTopic are not touched.
    /// </summary>
    public void HideUIElements()
    {
        CoreLeftPanel.gameObject.SetActive(false);
        CoreBottomPanel.gameObject.SetActive(false);
        CoreZoomBar.gameObject.SetActive(false);
        CoreScreenTopics.gameObject.SetActive(false);
        CoreSelBodyPanel.gameObject.SetActive(false);
        ScreenPopup.gameObject.SetActive(false);
        ScreenTimePlay.gameObject.SetActive(false);
        ScreenDateTime.gameObject.SetActive(false);
        ScreenGMT.gameObject.SetActive(false);
        ScreenSearch.gameObject.SetActive(false);
        ScreenOptions.gameObject.SetActive(false);
        ScreenCometDates.gameObject.SetActive(false);
        ScreenMainMenu.gameObject.SetActive(false);
        ScreenViewSelect.gameObject.SetActive(false);
        ScreenAudio.gameObject.SetActive(false);
        ScreenPurchaseQuality.gameObject.SetActive(false);
        TRButtons.gameObject.SetActive(false);
        PlanetViewMenu.gameObject.SetActive(false);
        PlanetViewScene.gameObject.SetActive(false);
        StructureUILayerBoxes.gameObject.SetActive(false);
        ScreenDesktopVersionUpdate.gameObject.SetActive(false);
        ScreenDesktopLogin.gameObject.SetActive(false);
        searchPointer.gameObject.SetActive(false);
    }

    public void SetScreenAndView(UIScreenAndViewValue v)
    {
        // Registers here too, so callbacks are in place even if this runs before Awake.
        Register();

        // A structure view for a body without structure data falls back to the planet menu on the
        // planet system view with the same arguments. Element 0 of custom must exist.
        if (v.view == ControlSSS3.A.view_planetStructure && !Control.A.planetStructure.HasBody(v.custom[0]))
        {
            SetScreenAndView(UIScreen.PlanetMenu, ControlSSS3.A.view_planetSystem, v.custom);
            return;
        }

        // View-select entries are transient. Popping them off the top means they never become a
        // back target. For example, [Heliocentric, ViewSelectBase] becomes [Heliocentric] before
        // Nightsky is added.
        while (
            SavedScreenAndViews.Count > 0 &&
            (
                SavedScreenAndViews[SavedScreenAndViews.Count - 1].screen == ControlUI.UIScreen.ViewSelectBase ||
                SavedScreenAndViews[SavedScreenAndViews.Count - 1].screen == ControlUI.UIScreen.ViewSelectPlanetExplore ||
                SavedScreenAndViews[SavedScreenAndViews.Count - 1].screen == ControlUI.UIScreen.ViewSelectPlanetSystem
            )
        )
        {
            SavedScreenAndViews.RemoveAt(SavedScreenAndViews.Count - 1);
        }

        // Get previous screen
        UIScreenAndViewValue vPrev = null;
        
        // vPrev is the top entry after popping, that is, the entry being left. The camera logic
        // and audio below compare against it.
        if (SavedScreenAndViews.Count > 0)
        {
            vPrev = SavedScreenAndViews[SavedScreenAndViews.Count - 1];
            UIScreenAndViewValue last = SavedScreenAndViews[SavedScreenAndViews.Count - 1];

            // Remove last option screen, so its not repeated
            if (v.screen == UIScreen.OptionsView || v.screen == UIScreen.OptionsLocation || v.screen == UIScreen.OptionsSystem)
            {
                if (last.screen == UIScreen.OptionsView || last.screen == UIScreen.OptionsLocation || last.screen == UIScreen.OptionsSystem)
                {
                    SavedScreenAndViews.RemoveAt(SavedScreenAndViews.Count - 1);
                }
            }
        }
        
        // Remove this screen and all last screens if this screen is in the queue
        for (int i = SavedScreenAndViews.Count - 1; i >= 0; i--)
        {
            if (v == SavedScreenAndViews[i])
            {
                if (i < SavedScreenAndViews.Count - 1)
                {
                    SavedScreenAndViews.RemoveRange(i + 1, SavedScreenAndViews.Count - (i + 1));
                }

                break;
            }
        }

        // Add the current view to the end, if the last view its not the one
        if (SavedScreenAndViews.Count == 0 || SavedScreenAndViews[SavedScreenAndViews.Count - 1] != v)
        {
            SavedScreenAndViews.Add(v);
        }

        SavedScreenAndViews[SavedScreenAndViews.Count - 1].custom = v.custom;

        if (v.view == ControlSSS3.A.view_planetSystem || v.view == ControlSSS3.A.view_planetStructure)
        {
            // Both the planet system and planet structure views are cast to ViewPlanetSystem, and
            // the body is taken from element 0 of custom.
            ViewPlanetSystem view = (ViewPlanetSystem)v.view;

            view.body.v = Control.A.solarSystem.GetBodyFromName(v.custom[0]);
            
            // bodyPivot is true when the previous screen was a planet menu. bodyPivotNew is the
            // same test for the new screen, which also counts the view-select screens. A change
            // between the two decides whether the camera zooms.
            bool bodyPivot = vPrev != null && (vPrev.screen == UIScreen.PlanetMenu || vPrev.screen == UIScreen.PlanetMenuStructure || vPrev.screen == UIScreen.PlanetMenuEncyclopedia);
            bool bodyPivotNew = v.screen == UIScreen.PlanetMenu || v.screen == UIScreen.PlanetMenuStructure || v.screen == UIScreen.PlanetMenuEncyclopedia || v.screen == UIScreen.ViewSelectBase || v.screen == UIScreen.ViewSelectPlanetExplore || v.screen == UIScreen.ViewSelectPlanetSystem;

            // All camera actions are cleared first, so only the rules below can set them.
            view.cameraActionZoom = ViewPlanetSystem.CameraActionZoom.None;
            view.cameraActionZoomMotion = ViewPlanetSystem.CameraActionZoomMotion.None;
            view.cameraActionRotate = false;
            view.cameraActionRotateMotion = false;
            
            // Arriving from any view other than planet system or structure, or with no previous
            // entry, marks the body as updated. Otherwise the existing flag is left as it is.
            if (vPrev == null || (vPrev.view != ControlSSS3.A.view_planetSystem && vPrev.view != ControlSSS3.A.view_planetStructure))
            {
                view.bodyUpdated = true;
            }

            // When the body changed or the pivot state flips, the camera zooms with Short motion
            // and rotates: Near when entering a menu or view-select screen, Far otherwise.
            if (view.bodyUpdated || bodyPivot != bodyPivotNew)
            {
                view.cameraActionZoomMotion = ViewPlanetSystem.CameraActionZoomMotion.Short;
                view.cameraActionZoom = bodyPivotNew ? ViewPlanetSystem.CameraActionZoom.Near : ViewPlanetSystem.CameraActionZoom.Far;
                view.cameraActionRotate = true;
            }
            // This condition is the exact complement of the one above, so it clears the camera
            // actions again in every case where no zoom was chosen.
            if (!view.bodyUpdated && bodyPivot == bodyPivotNew)
            {
                view.cameraActionZoom = ViewPlanetSystem.CameraActionZoom.None;
                view.cameraActionZoomMotion = ViewPlanetSystem.CameraActionZoomMotion.None;
                view.cameraActionRotate = false;
            }

            // Arriving from the planet list keeps the zoom target but removes the zoom motion.
            if (vPrev != null && vPrev.view == ControlSSS3.A.view_planetList)
            {
                view.cameraActionZoomMotion = ViewPlanetSystem.CameraActionZoomMotion.None;
            }

            // Entering or leaving the structure view with an unchanged pivot state has no zoom
            // motion. For example, going from PlanetMenu on planet system to PlanetMenuStructure
            // gives pivot true on both sides, so the camera rotates and targets Near without
            // motion.
            if ((v.view == ControlSSS3.A.view_planetStructure || (vPrev != null && vPrev.view == ControlSSS3.A.view_planetStructure)) && bodyPivot == bodyPivotNew)
            {
                view.cameraActionZoomMotion = ViewPlanetSystem.CameraActionZoomMotion.None;

                if (v.view == ControlSSS3.A.view_planetStructure)
                {
                    view.cameraActionRotate = true;
                    view.cameraActionZoom = ViewPlanetSystem.CameraActionZoom.Near;
                }
                else
                {
                    view.cameraActionRotate = false;
                    view.cameraActionZoom = ViewPlanetSystem.CameraActionZoom.None;
                }
            }
        }
        else if (v.view == ControlSSS3.A.view_heliocentric)
        {
            ViewHeliocentric view = (ViewHeliocentric)v.view;

            // Picks the camera target from the previous view: inner planets from nowhere or from
            // night sky, the current body from planet system, and none from anything else.
            if (vPrev == null)
            {
                view.cameraAction = ViewHeliocentric.CameraAction.InnerPlanets;
            }
            // From night sky
            else if (vPrev.view == ControlSSS3.A.view_nightsky)
            {
                view.cameraAction = ViewHeliocentric.CameraAction.InnerPlanets;
            }
            // From planet system
            else if (vPrev.view == ControlSSS3.A.view_planetSystem)
            {
                view.cameraAction = ViewHeliocentric.CameraAction.Current;
            }
            // From planet view
            else
            {
                view.cameraAction = ViewHeliocentric.CameraAction.None;
            }
            
            // With no previous entry the motion depends on the live zoom. At or above the
            // from-outer threshold the motion is FromOuter, at or below the from-inner threshold
            // it is FromInner, and in between no action runs. An inactive view always uses
            // FromOuter.
            if (vPrev == null)
            {
                view.cameraAction = ViewHeliocentric.CameraAction.InnerPlanets;
                view.cameraActionMotion = ViewHeliocentric.CameraActionMotion.None;

                if (view.isActiveAndEnabled)
                {
                    if (view.orbitMotion.Zoom >= ViewHeliocentric.SOLARCAMERA_ZOOM_INNER_FROMOUTER)
                    {
                        view.cameraActionMotion = ViewHeliocentric.CameraActionMotion.FromOuter;
                    }
                    else if (view.orbitMotion.Zoom <= ViewHeliocentric.SOLARCAMERA_ZOOM_INNER_FROMINNER)
                    {
                        view.cameraActionMotion = ViewHeliocentric.CameraActionMotion.FromInner;
                    }
                    else
                    {
                        view.cameraAction = ViewHeliocentric.CameraAction.None;
                        view.cameraActionMotion = ViewHeliocentric.CameraActionMotion.None;
                    }
                }
                else
                {
                    view.cameraActionMotion = ViewHeliocentric.CameraActionMotion.FromOuter;
                }
            }
            else if (view.cameraAction != ViewHeliocentric.CameraAction.None)
            {
                view.cameraActionMotion = ViewHeliocentric.CameraActionMotion.FromInner;
            }
            else
            {
                view.cameraActionMotion = ViewHeliocentric.CameraActionMotion.None;
            }
        }
        else if (v.view == ControlSSS3.A.view_nightsky)
        {
            ViewNightsky view = (ViewNightsky)v.view;

            // The night sky camera resets its field of view only when entering from another view.
            // It comes FromInner from planet system and FromOuter from anything else. Re-entering
            // from the night sky view itself leaves its camera fields unchanged.
            if (vPrev != null && vPrev.view != v.view)
            {
                view.cameraAction = ViewNightsky.CameraAction.DefFOV;
                
                if (vPrev.view == ControlSSS3.A.view_planetSystem)
                {
                    view.cameraActionMotion = ViewNightsky.CameraActionMotion.FromInner;
                }
                else
                {
                    view.cameraActionMotion = ViewNightsky.CameraActionMotion.FromOuter;
                }
            }
        }

        // Order matters here: the view is enabled, then the screen is stored, and only then are
        // the panels rebuilt from Screen.v.
        v.view.Enable();

        Screen.v = v.screen;

        OnUIScreenChange();

        // Audio
        if (vPrev == null || vPrev.view != v.view)
        {
            AudioManager.Instance.sfx.ClearPlay();
            AudioManager.Instance.sfx.Play(AudioSFX.SoundType.SwipeIn, 999, this);
        }
    }

    public void SetScreenAndView(UIScreen _screen, ViewConstruct _view, string[] _custom = null)
    {
        SetScreenAndView(new UIScreenAndViewValue(_screen, _view, _custom));
    }

    /// <summary>
    /// Changes only the screen and keeps the top entry's view and custom arguments. With an empty
    /// history it uses ViewConstruct.Current.v and no arguments.
    /// </summary>
    public void SetScreenAndView(UIScreen _screen)
    {
        if (SavedScreenAndViews.Count > 0)
        {
            UIScreenAndViewValue last = SavedScreenAndViews[SavedScreenAndViews.Count - 1];
            SetScreenAndView(_screen, last.view, last.custom);
        }
        else
        {
            SetScreenAndView(_screen, ViewConstruct.Current.v, null);
        }
    }

    /// <summary>
    /// Changes only the view and keeps the top entry's screen and arguments. With an empty history
    /// it uses the current Screen.v.
    /// </summary>
    public void SetScreenAndView(ViewConstruct _view)
    {
        if (SavedScreenAndViews.Count > 0)
        {
            UIScreenAndViewValue last = SavedScreenAndViews[SavedScreenAndViews.Count - 1];
            SetScreenAndView(last.screen, _view, last.custom);
        }
        else
        {
            SetScreenAndView(Screen.v, _view, null);
        }
    }

    /// <summary>
    /// Re-enters the second-to-last entry, and the truncation in SetScreenAndView then drops the
    /// top. For example, [Heliocentric, Search] becomes [Heliocentric]. It needs at least two
    /// entries.
    /// </summary>
    public void LoadLastScreenAndView()
    {
        SetScreenAndView(SavedScreenAndViews[SavedScreenAndViews.Count - 2]);
    }

    /// <summary>
    /// The accessors below read the top (Act) or second-to-last (Prev) history entry. They return
    /// null, or None for the screen, when that entry does not exist.
    /// </summary>
    public UIScreenAndViewValue vAct
    {
        get
        {
            if (SavedScreenAndViews.Count > 0)
            {
                return SavedScreenAndViews[SavedScreenAndViews.Count - 1];
            }

            return null;
        }
    }

    public ViewConstruct viewAct
    {
        get
        {
            if (SavedScreenAndViews.Count > 0)
            {
                return SavedScreenAndViews[SavedScreenAndViews.Count - 1].view;
            }

            return null;
        }
    }

    public string[] custAct
    {
        get
        {
            if (SavedScreenAndViews.Count > 0)
            {
                return SavedScreenAndViews[SavedScreenAndViews.Count - 1].custom;
            }

            return null;
        }
    }

    public UIScreenAndViewValue vPrev
    {
        get
        {
            if (SavedScreenAndViews.Count > 1)
            {
                return SavedScreenAndViews[SavedScreenAndViews.Count - 2];
            }

            return null;
        }
    }

    public ViewConstruct viewPrev
    {
        get
        {
            if (SavedScreenAndViews.Count > 1)
            {
                return SavedScreenAndViews[SavedScreenAndViews.Count - 2].view;
            }

            return null;
        }
    }

    public UIScreen screenPrev
    {
        get
        {
            if (SavedScreenAndViews.Count > 1)
            {
                return SavedScreenAndViews[SavedScreenAndViews.Count - 2].screen;
            }

            return UIScreen.None;
        }
    }

    public string[] custPrev
    {
        get
        {
            if (SavedScreenAndViews.Count > 1)
            {
                return SavedScreenAndViews[SavedScreenAndViews.Count - 2].custom;
            }

            return null;
        }
    }
    
    private void SetViewFlip()
    {
        // Goes to heliocentric when neither the heliocentric nor the near-stars view is active,
        // and to night sky otherwise.
        if (!ControlSSS3.A.view_heliocentric.isActiveAndEnabled && !ControlSSS3.A.view_starsNear.isActiveAndEnabled)
            SetViewHeliocentric();
        else
            SetViewNightsky();
    }

    // Others
    private void SetScreenTimePlay()
    {
        SetScreenAndView(UIScreen.TimePlay);
    }

    private void SetScreenDateTime()
    {
        SetScreenAndView(UIScreen.DateTime);
    }

    private void SetScreenGMT()
    {
        SetScreenAndView(UIScreen.GMT);
    }

    private void SetScreenSearch()
    {
        // Passes the search panel the current view id and, on the planet system view, its body.
        // viewAct must exist, so the history must not be empty.
        ScreenSearch.SetView(viewAct.id, viewAct.id == "planetSystem" ? ControlSSS3.A.view_planetSystem.body.v : null);
        SetScreenAndView(UIScreen.Search);
    }

    private void SetScreenOptions()
    {
        SetScreenAndView(UIScreen.OptionsView);
    }

    private void SetScreenMainMenu()
    {
        SetScreenAndView(UIScreen.MainMenu);
    }

    private void SetScreenAudio()
    {
        SetScreenAndView(UIScreen.Audio);
    }

    public void SetViewHeliocentric()
    {
        SetScreenAndView(UIScreen.Heliocentric, ControlSSS3.A.view_heliocentric);
    }

    public void SetViewNightsky()
    {
        SetScreenAndView(UIScreen.Nightsky, ControlSSS3.A.view_nightsky);
    }

    public void SetViewStarsNear()
    {
        SetScreenAndView(UIScreen.StarsNear, ControlSSS3.A.view_starsNear);
    }

    public void SetViewPlanetMenu(SolarBody body)
    {
        SetScreenAndView(UIScreen.PlanetMenu, ControlSSS3.A.view_planetSystem, new string[] { body.name });
    }

    /// <summary>
    /// Reuses the most recent planet menu variant (plain, encyclopedia or structure) for the new
    /// body. The truncation in SetScreenAndView then drops the entries above the match.
    /// </summary>
    public void SetViewPlanetMenuLast(SolarBody body)
    {
        for (int i = SavedScreenAndViews.Count - 1; i >= 0; i--)
        {
            if (SavedScreenAndViews[i].screen == UIScreen.PlanetMenu || SavedScreenAndViews[i].screen == UIScreen.PlanetMenuEncyclopedia || SavedScreenAndViews[i].screen == UIScreen.PlanetMenuStructure)
            {
                SetScreenAndView(SavedScreenAndViews[i].screen, SavedScreenAndViews[i].view, new string[] { body.name });
                return;
            }
        }
        
        SetScreenAndView(UIScreen.PlanetMenu, ControlSSS3.A.view_planetSystem, new string[] { body.name });
    }

    /// <summary>
    /// SetViewPlanetSystem and SetViewPlanetOrbit use the same screen and view and differ only in
    /// the ZoomFinal value set before switching: 1 here and 0 in the orbit variant.
    /// </summary>
    public void SetViewPlanetSystem(SolarBody body)
    {
        ControlSSS3.A.view_planetSystem.orbitMotion.ZoomFinal = 1;
        SetScreenAndView(UIScreen.PlanetSystem, ControlSSS3.A.view_planetSystem, new string[] { body.name });
    }
    
    public void SetViewPlanetOrbit(SolarBody body)
    {
        ControlSSS3.A.view_planetSystem.orbitMotion.ZoomFinal = 0;
        SetScreenAndView(UIScreen.PlanetSystem, ControlSSS3.A.view_planetSystem, new string[] { body.name });
    }

    /// <summary>
    /// If the planet system view is anywhere in the history, it switches without touching
    /// ZoomFinal. Otherwise SetViewPlanetSystem sets ZoomFinal to 1.
    /// </summary>
    public void SetViewPlanetSystemLast(SolarBody body)
    {
        for (int i = SavedScreenAndViews.Count - 1; i >= 0; i--)
        {
            if (SavedScreenAndViews[i].view == ControlSSS3.A.view_planetSystem)
            {
                SetScreenAndView(UIScreen.PlanetSystem, ControlSSS3.A.view_planetSystem, new string[] { body.name });
                return;
            }
        }

        SetViewPlanetSystem(body);
    }

    public void SetViewPlanetStructure(SolarBody body)
    {
        // Bodies without structure data open the plain planet menu instead.
        if (!Control.A.planetStructure.HasBody(body))
        {
            SetViewPlanetMenu(body);
            return;
        }

        ControlSSS3.A.view_planetStructure.body.v = body;
        SetScreenAndView(UIScreen.PlanetMenuStructure, ControlSSS3.A.view_planetStructure, new string[] { body.name });
    }

    public void SetViewPlanetEncyclopedia(SolarBody body)
    {
        SetScreenAndView(UIScreen.PlanetMenuEncyclopedia, ControlSSS3.A.view_planetSystem, new string[] { body.name });
    }

    /// <summary>
    /// Does nothing when no body is selected. Comets open the comet dates screen on the current
    /// view, and every other body type opens the planet menu.
    /// </summary>
    private void SelBodyAction()
    {
        SolarBody body = Control.A.solarSystem.Selection.bodySel.v;

        if (body == null)
        {
            return;
        }

        if (body.type == SolarBody.Type.Comet)
        {
            SetScreenAndView(UIScreen.CometDates);
        }
        else
        {
            SetViewPlanetMenu(body);
        }
    }

    private void SetViewPlanetMenuFromPlanetList()
    {
        SolarBody body = ControlSSS3.A.view_planetList.body;

        // Picking a body from the planet list keeps the menu variant that is currently set on
        // PlanetViewMenu.
        switch (PlanetViewMenu.type)
        {
            case ControlUI_PlanetViewMenu.Type.Structure:
                SetViewPlanetStructure(body);
                break;

            case ControlUI_PlanetViewMenu.Type.Encyclopedia:
                SetViewPlanetEncyclopedia(body);
                break;

            default:
                SetViewPlanetMenu(body);
                break;
        }
    }

    private void SetViewPlanetList()
    {
        ControlSSS3.A.view_planetList.SetFromBody(ControlSSS3.A.view_planetSystem.body.v);
        // The planet list runs under screen None, so OnUIScreenChange leaves every panel hidden.
        SetScreenAndView(ControlUI.UIScreen.None, ControlSSS3.A.view_planetList);
    }

    private void ShowPopup()
    {
        SetScreenAndView(UIScreen.Popup);
    }

    /// <summary>
    /// Removes history entries whose screen matches. If that screen was showing, it re-enters
    /// whatever entry is then on top.
    /// </summary>
    private void RemoveScreen(UIScreen _screen)
    {
        bool removeLast = Screen.v == _screen;

        for (int i = SavedScreenAndViews.Count, k = 0; k < i; k++)
        {
            if (SavedScreenAndViews[k].screen == _screen)
            {
                SavedScreenAndViews.RemoveAt(k);
                i--;
            }
        }

        if (removeLast)
        {
            SetScreenAndView(SavedScreenAndViews[SavedScreenAndViews.Count - 1]);
        }
    }

    public void RemoveFromSavedScreenAndViews(UIScreen _screen)
    {
        // Iterates backwards so RemoveAt never shifts an index that has not been visited yet,
        // which removes every match. The displayed screen is not changed.
        for (int i = SavedScreenAndViews.Count - 1; i >= 0; i--)
        {
            if (SavedScreenAndViews[i].screen == _screen)
            {
                SavedScreenAndViews.RemoveAt(i);
            }
        }
    }

    public void RemoveFromSavedScreenAndViews(ViewConstruct _view)
    {
        for (int i = SavedScreenAndViews.Count - 1; i >= 0; i--)
        {
            if (SavedScreenAndViews[i].view == _view)
            {
                SavedScreenAndViews.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// The values are explicit because history entries are serialized by Unity as the enum's
    /// integer value, so renumbering would change the meaning of stored entries.
    /// </summary>
    public enum UIScreen
    {
        None = 0,
        Heliocentric = 1,
        Nightsky = 2,
        TimePlay = 3,
        DateTime = 4,
        GMT = 5,
        Search = 6,
        OptionsView = 7,
        OptionsLocation = 8,
        OptionsSystem = 9,
        OptionsLanguage = 10,
        OptionsResolution = 11,
        OptionsGMT = 12,
        CometDates = 13,
        PlanetMenu = 14,
        PlanetMenuStructure = 15,
        PlanetMenuEncyclopedia = 16,
        PlanetSystem = 17,
        StarsNear = 18,
        Popup = 19,
        MainMenu = 20,
        ViewSelectBase = 21,
        ViewSelectPlanetExplore = 22,
        ViewSelectPlanetSystem = 23,
        Audio = 24,
        PurchaseQuality = 25,
        DesktopVersionUpdate = 26,
        DesktopLoginScreen = 27,
    }

    private void Update()
    {
        // The F key opens search only on the main heliocentric or night sky screens. It calls
        // SetScreenAndView directly, without the ScreenSearch.SetView call that SetScreenSearch
        // makes.
        if (Input.GetKeyDown(KeyCode.F))
        {
            if ((viewAct == ControlSSS3.A.view_heliocentric && Screen.v == UIScreen.Heliocentric) || (viewAct == ControlSSS3.A.view_nightsky && Screen.v == UIScreen.Nightsky))
            {
                SetScreenAndView(UIScreen.Search);
            }
        }
    }
}
