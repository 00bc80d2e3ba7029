/*
 * Keeps a navigation history of UI screens and decides which one is shown. SetScreen either
 * appends a new screen or cuts the history back to a screen already in it, then tween-opens the
 * target and tween-closes every other listed screen. The last history entry is the current screen,
 * and the back, popup and view-update checks all read it. HideScreens hides or restores the
 * current screen without changing the history. SerializeString and DeserializeString save and
 * restore the history as '|'-joined type names. Init must run first, because it builds the screen
 * array that the other methods loop over.
 */
using com.kleberswf.lib.core;
using DG.Tweening;
using DrariFen.SSS3.UI.Screens;
using DrariFen.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DrariFen.SSS3.UI
{

    public class SSS3UIControl : MonoBehaviour
    {


        // references...
        public SSS3Engine engine;

        // canvas..
        public CanvasUtils canvasUtils;
        public RectTransform canvasOffset;


        // the screens..
        public Screens.SSS3UIScreen_Loading loading;
        public Screens.SSS3UIScreen_SceneView sceneView;
        public Screens.SSS3UIScreen_TimePlay timePlay;
        public Screens.SSS3UIScreen_DateTime dateTime;
        public Screens.SSS3UIScreen_GMTSelect gmtSelect;
        public Screens.SSS3UIScreen_Search search;
        public Screens.SSS3UIScreen_Geo geo;
        public Screens.SSS3UIScreen_BodyDates bodyDates;
        public Screens.SSS3UIScreen_Options options;
        public Screens.SSS3UIScreen_OptionsVList optionsVList;
        public Screens.SSS3UIScreen_ViewSelectList viewSelectList;
        public Screens.SSS3UIScreen_MainMenu mainMenu;
        public Screens.SSS3UIScreen_Popup popup;
        public Screens.SSS3UIScreen_AudioPlayer audioPlayer;
        public Screens.SSS3UIScreen_Ads ads;
        public Screens.SSS3UIScreen_DesktopVersionUpdate desktopVersionUpdate;
        public Screens.SSS3UIScreen_DesktopLogin desktopLogin;
        public Screens.SSS3UIScreen_Intro intro;




        /// <summary>
        /// Navigation stack whose last element is the current screen. It is marked NonSerialized so
        /// Unity neither stores it nor shows it in the inspector, and it is rebuilt at run time.
        /// </summary>
        [NonSerialized]
        public List<SSS3UIScreen> screenHistory = new List<SSS3UIScreen>();

        public float GetManualUIScale()
        {
            return manualUIScale;
        }

        /// <summary>
        /// Keeps the stored scale, the canvas scaler and the engine view's text scale in step, so
        /// all three always hold the same value.
        /// </summary>
        public void SetManualUIScale( float value )
        {
            manualUIScale = value;
            canvasUtils.canvasScaler.manualScale = value;
            engine.view.textUIScale = value;
        }


        /// <summary>
        /// Returns the top of the history, or null while the history is empty. Every screen
        /// comparison in this class reads this property.
        /// </summary>
        public SSS3UIScreen screen
        {
            get
            {
                if ( screenHistory.Count <= 0 )
                {
                    return null;
                }
                return screenHistory[screenHistory.Count - 1];
            }
        }





        private float manualUIScale = 1f;
        /// <summary>
        /// Built in Init. It leaves out the loading screen, so SetScreen, TweenFinish and
        /// DeserializeString never open, close or snap that screen. The foreach loops cast each
        /// entry to SSS3UIScreen, so any other MonoBehaviour placed here would throw an
        /// InvalidCastException.
        /// </summary>
        private MonoBehaviour[] screensList;




        /// <summary>
        /// Stores the engine, resets the scale to 1 and builds screensList. It then hands this
        /// controller to each screen's Init, which sets that screen's back-reference and its tween
        /// state.
        /// </summary>
        public void Init( SSS3Engine _engine )
        {
            engine = _engine;

            SetManualUIScale( 1f );

            screensList = new MonoBehaviour[]
            {
                sceneView,
                timePlay,
                dateTime,
                gmtSelect,
                search,
                geo,
                bodyDates,
                options,
                optionsVList,
                viewSelectList,
                mainMenu,
                popup,
                audioPlayer,
                ads,
                desktopVersionUpdate,
                desktopLogin,
                intro,
            };
            foreach ( SSS3UIScreen screen in screensList )
            {
                screen.Init( this );
            }
        }



        /// <summary>
        /// Ignores null and the screen that is already current. A screen missing from the history
        /// is pushed onto it. A screen already in the history becomes the top, and everything above
        /// it is dropped. For example, with [sceneView, mainMenu, options], SetScreen(sceneView)
        /// leaves [sceneView]. SetScreenBack depends on this truncation to pop entries.
        /// </summary>
        public void SetScreen( SSS3UIScreen _screen )
        {
            if ( screen == _screen || _screen == null )
            {
                return;
            }

            int screenHistoryIndex = screenHistory.IndexOf( _screen );
            if ( screenHistoryIndex == -1 )
            {
                screenHistory.Add( _screen );
            }
            else
            {
                int removeFromIndex = screenHistoryIndex + 1;
                if ( removeFromIndex < screenHistory.Count )
                {
                    screenHistory.RemoveRange( removeFromIndex, screenHistory.Count - removeFromIndex );
                }
            }

            // While the screens are hidden, only the history is updated and nothing is tweened.
            // HideScreens(false) later opens whatever ended up on top.
            if ( hideScreens ) { return; }

            foreach ( SSS3UIScreen loopScreen in screensList )
            {
                if ( loopScreen == _screen && hideScreens == false )
                {
                    loopScreen.TweenOpen();
                }
                else
                {
                    loopScreen.TweenClose();
                }
            }
        }

        private bool hideScreens = false;
        /// <summary>
        /// Only the current screen is toggled. The other screens are expected to be closed already
        /// because SetScreen closed them. A call that repeats the current hidden state does
        /// nothing.
        /// </summary>
        public void HideScreens( bool hide )
        {
            if ( hideScreens == hide )
            {
                return;
            }

            hideScreens = hide;

            if ( screen != null )
            {
                if ( hideScreens )
                {
                    screen.TweenClose();
                }
                else
                {
                    screen.TweenOpen();
                }
            }
        }







        /// <summary>
        /// Snaps every listed screen to the end of its open or close animation.
        /// </summary>
        public void TweenFinish()
        {
            foreach ( SSS3UIScreen screen in screensList )
            {
                screen.TweenFinish();
            }
        }

        /// <summary>
        /// Joins the full type names of the history entries with '|', and skips transient screens.
        /// For example, [sceneView, mainMenu, popup] gives
        /// "DrariFen.SSS3.UI.Screens.SSS3UIScreen_SceneView|DrariFen.SSS3.UI.Screens.SSS3UIScreen_MainMenu".
        /// </summary>
        public string SerializeString()
        {
            string s = "";
            foreach ( SSS3UIScreen screen in screenHistory )
            {
                if ( screen == loading ) { continue; }
                if ( screen == popup ) { continue; }
                if ( screen == ads ) { continue; }
                if ( screen == bodyDates ) { continue; }
                if ( screen == optionsVList ) { continue; }

                if ( s.Length > 0 ) { s += "|"; }
                s += screen.GetType().ToString();
            }
            return s;
        }

        /// <summary>
        /// Rebuilds the history by matching each name against the runtime types of the entries in
        /// screensList. A name that Type.GetType cannot resolve gives null and matches nothing, so
        /// it is skipped. If no name matches, the history falls back to sceneView. The new top is
        /// opened and every other screen is closed, and each screen is then snapped with
        /// TweenFinish, so the restore runs without animation.
        /// </summary>
        public void DeserializeString( string from )
        {
            if ( string.IsNullOrEmpty( from ) )
            {
                Debug.LogError( "SSS3UIControl DeserializeString Error" );
                return;
            }
            string[] fromArray = from.Split( '|' );
            if ( fromArray.Length == 0 )
            {
                Debug.LogError( "SSS3UIControl DeserializeString Error" );
                return;
            }

            screenHistory.Clear();

            foreach ( string fromTypeFullName in fromArray )
            {
                Type targetType = Type.GetType( fromTypeFullName );
                foreach ( SSS3UIScreen loopScreen in screensList )
                {
                    if ( loopScreen.GetType() == targetType )
                    {
                        screenHistory.Add( loopScreen );
                        break;
                    }
                }
            }

            if ( screenHistory.Count == 0 )
            {
                screenHistory.Add( sceneView );
            }
            SSS3UIScreen lastFromScreen = screenHistory.Last();
            foreach ( SSS3UIScreen loopScreen in screensList )
            {
                if ( loopScreen == lastFromScreen )
                {
                    loopScreen.TweenOpen();
                }
                else
                {
                    loopScreen.TweenClose();
                }
                loopScreen.TweenFinish();
            }

        }




        /// <summary>
        /// Needs at least two entries. It targets the second-to-last entry, and SetScreen's
        /// truncation then removes the top one.
        /// </summary>
        public void SetScreenBack()
        {
            if ( screenHistory.Count <= 1 )
            {
                Debug.LogError( "cannot set screen back because there is no history" );
                return;
            }
            SetScreen( screenHistory[screenHistory.Count - 2] );
        }

        /// <summary>
        /// Handles the back button. An empty history does nothing. With a single entry, or while
        /// desktopLogin is current, it shows the exit prompt unless exiting is disabled. A popup
        /// flagged disableClose swallows the press. Every other case steps back one screen.
        /// </summary>
        public void CheckScreenBack()
        {
            if ( screenHistory.Count == 0 ) { return; }

            if ( screenHistory.Count == 1 )
            {
                if ( Singleton<ProjectSwitcher>.Instance.disableExit ) { return; }
                popup.SetPreset( Screens.SSS3UIScreen_Popup.Preset.ExitApp );
                SetScreen( popup );
                return;
            }

            if ( screen == popup && popup.disableClose == true )
            {
                return;
            }

            if ( screen == desktopLogin )
            {
                if ( Singleton<ProjectSwitcher>.Instance.disableExit ) { return; }
                popup.SetPreset( Screens.SSS3UIScreen_Popup.Preset.ExitApp );
                SetScreen( popup );
                return;
            }

            SetScreenBack();
        }



        /// <summary>
        /// The preset is applied before SetScreen. If the popup is already current, SetScreen
        /// returns early, but the popup content still changes in place.
        /// </summary>
        public void SetPopup( Screens.SSS3UIScreen_Popup.Preset preset )
        {
            popup.SetPreset( preset );
            SetScreen( popup );
        }

        public void SetPopupMessage( string message, bool closeable = false )
        {
            popup.contentMessage.SetMessage( message, closeable );
            popup.SetPreset( Screens.SSS3UIScreen_Popup.Preset.Message );
            SetScreen( popup );
        }

        public void SetPopupMessageWithActionOnClose( string message, Action action )
        {
            popup.contentMessage.SetMessageWithActionOnClose( message, action );
            popup.SetPreset( Screens.SSS3UIScreen_Popup.Preset.Message );
            SetScreen( popup );
        }

        public void SetPopupPurchaseQualityPrompt()
        {
        }





        /// <summary>
        /// Returns true while the screens are hidden, and also when no screen is current. It
        /// returns false only when the top screen is one of the overlay screens listed here.
        /// </summary>
        public bool CheckViewUpdateAllowedByUI()
        {
            if ( hideScreens ) { return true; }

            if ( screen == optionsVList ) { return false; }
            if ( screen == viewSelectList ) { return false; }
            if ( screen == mainMenu ) { return false; }
            if ( screen == audioPlayer ) { return false; }
            if ( screen == popup ) { return false; }
            if ( screen == ads ) { return false; }
            if ( screen == desktopLogin ) { return false; }

            return true;
        }



    }
}
