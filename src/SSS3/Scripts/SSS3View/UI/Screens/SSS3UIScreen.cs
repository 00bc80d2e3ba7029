/*
 * Provides the base class for app screens and a separate tween state machine. SSS3UIScreen keeps
 * the controller reference and the screen ids, and its Init wires an optional background button
 * that steps back through the controller. SSS3UIScreenTween tracks a target state and an animation
 * state. TweenOpen and TweenClose set the target immediately and start the child UITweenOpener
 * animations. LateUpdate polls those openers to finish the transition, and deactivates the object
 * once a close completes. TweenFinish skips straight to the end state. Objects in
 * pairObjectsActiveWithFinalStatus are kept active only while the target state is Opened.
 */
using DrariFen.UI;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DrariFen.SSS3.UI.Screens
{
    public class SSS3UIScreen : UITweenScreen
    {
        [NonSerialized]
        public SSS3UIControl ui;

        public UIButton backgroundCloser;







        /// <summary>
        /// By default returns the class name without its namespace, for example "SSS3UIScreen_Geo".
        /// Subclasses override it with fixed ids.
        /// </summary>
        public virtual string GetScreenID()
        {
            return GetType().Name;
        }


        /// <summary>
        /// Screens that have inner modes override this. Other screens return an empty string.
        /// </summary>
        public virtual string GetSubScreenID() { return string.Empty; }


        /// <summary>
        /// Called once from the controller's Init. The background closer is paired with the final
        /// status, so it is visible only while the screen is meant to be open. Clicking it routes
        /// through ActionClose, which lets subclasses intercept it.
        /// </summary>
        public virtual void Init( SSS3UIControl _ui )
        {
            ui = _ui;

            InitTweenScreen();

            if ( backgroundCloser != null )
            {
                pairObjectsActiveWithFinalStatus.Add( backgroundCloser.gameObject );
                backgroundCloser.onClick += ActionClose;
            }
        }


        /// <summary>
        /// By default steps back one entry in the controller's history.
        /// </summary>
        protected virtual void ActionClose()
        {
            ui.SetScreenBack();
        }

    }




    public class SSS3UIScreenTween : MonoBehaviour
    {
        /// <summary>
        /// Cache of the child openers taken at the last open or close. TweenFinish and
        /// GetTweenOpenedPercent reuse it instead of querying the children again.
        /// </summary>
        protected UITweenOpener[] tweenOpeners;

        /// <summary>
        /// TweenStatus records how far the animation has progressed. FinalStatus records the state
        /// being moved toward, and it changes as soon as an open or close is requested.
        /// </summary>
        public enum TweenStatus { Opening, Closing, Opened, Closed }
        public enum FinalStatus { Opened, Closed }

        protected TweenStatus _tweenStatus;
        protected FinalStatus _finalStatus;


        protected List<GameObject> pairObjectsActiveWithFinalStatus = new List<GameObject>();








        /// <summary>
        /// Starts inactive and Closed, so the first TweenOpen does a real open and is not skipped
        /// as a repeat.
        /// </summary>
        public virtual void InitScreenTween()
        {
            gameObject.SetActive( false );

            _tweenStatus = TweenStatus.Closed;
            _finalStatus = FinalStatus.Closed;
        }




        public virtual TweenStatus tweenStatus { get { return _tweenStatus; } }
        public virtual FinalStatus finalStatus { get { return _finalStatus; } }

        /// <summary>
        /// Activates the object before anything else, so the child openers can be found and
        /// LateUpdate runs. A repeat call while the target is already Opened returns after that.
        /// With no openers the screen counts as Opened immediately. Otherwise it stays Opening
        /// until UpdateTweenStatus sees every opener finish.
        /// </summary>
        public virtual void TweenOpen()
        {
            if ( !gameObject.activeSelf )
            {
                gameObject.SetActive( true );
            }

            if ( _finalStatus == FinalStatus.Opened )
            {
                return;
            }

            _finalStatus = FinalStatus.Opened;


            UpdateFinalStatus();


            tweenOpeners = GetComponentsInChildren<UITweenOpener>();
            if ( tweenOpeners == null || tweenOpeners.Length == 0 )
            {
                _tweenStatus = TweenStatus.Opened;
                return;
            }

            _tweenStatus = TweenStatus.Opening;
            foreach ( UITweenOpener tweenObject in tweenOpeners )
            {
                tweenObject.ManualOpen( true );
            }

        }



        /// <summary>
        /// On an inactive object, both statuses are set to Closed without animating. A repeat call
        /// while the target is already Closed does nothing. With no openers the object is
        /// deactivated at once. Otherwise deactivation waits until UpdateTweenStatus sees the
        /// animations finish.
        /// </summary>
        public virtual void TweenClose()
        {
            if ( !gameObject.activeSelf )
            {
                _tweenStatus = TweenStatus.Closed;
                _finalStatus = FinalStatus.Closed;
                return;
            }

            if ( _finalStatus == FinalStatus.Closed )
            {
                return;
            }

            _finalStatus = FinalStatus.Closed;


            tweenOpeners = GetComponentsInChildren<UITweenOpener>();
            if ( tweenOpeners == null || tweenOpeners.Length == 0 )
            {
                _tweenStatus = TweenStatus.Closed;
                gameObject.SetActive( false );
                return;
            }

            _tweenStatus = TweenStatus.Closing;
            foreach ( UITweenOpener tweenObject in tweenOpeners )
            {
                tweenObject.ManualClose( true );
            }
        }



        /// <summary>
        /// Does nothing unless an animation is in progress. It sets the animation status to match
        /// the target, deactivating the object on close. It then calls ManualOpen or ManualClose on
        /// the cached openers with false, where starting an animation passes true.
        /// </summary>
        public virtual void TweenFinish()
        {
            if ( _tweenStatus == TweenStatus.Opened || _tweenStatus == TweenStatus.Closed )
            {
                return;
            }

            switch ( _finalStatus )
            {
                case FinalStatus.Opened:
                    _tweenStatus = TweenStatus.Opened;
                    break;
                case FinalStatus.Closed:
                    _tweenStatus = TweenStatus.Closed;
                    gameObject.SetActive( false );
                    break;
            }


            if ( tweenOpeners == null ) { return; }
            foreach ( UITweenOpener tweenObject in tweenOpeners )
            {
                switch ( _finalStatus )
                {
                    case FinalStatus.Opened:
                        tweenObject.ManualOpen( false );
                        break;
                    case FinalStatus.Closed:
                        tweenObject.ManualClose( false );
                        break;
                }
            }
        }



        /// <summary>
        /// Unity calls this only while the object is active and enabled, so a fully closed screen
        /// stops polling. The paired objects are reapplied every frame.
        /// </summary>
        protected virtual void LateUpdate()
        {
            UpdateTweenStatus();
            UpdateFinalStatus();
        }


        /// <summary>
        /// Runs only while Opening or Closing. The transition completes once every opener reports
        /// Finished(). An empty openers array counts as finished.
        /// </summary>
        protected virtual void UpdateTweenStatus()
        {
            if ( _tweenStatus != TweenStatus.Closing && _tweenStatus != TweenStatus.Opening ) { return; }

            bool opened = true;

            if ( tweenOpeners == null )
            {
                tweenOpeners = GetComponentsInChildren<UITweenOpener>();
            }
            if ( tweenOpeners != null )
            {
                foreach ( UITweenOpener tweenObject in tweenOpeners )
                {
                    if ( tweenObject.Finished() == false )
                    {
                        opened = false;
                        break;
                    }
                }
            }

            if ( opened )
            {
                switch ( _tweenStatus )
                {
                    case TweenStatus.Opening:
                        _tweenStatus = TweenStatus.Opened;
                        break;
                    case TweenStatus.Closing:
                        gameObject.SetActive( false );
                        _tweenStatus = TweenStatus.Closed;
                        break;
                }
            }

        }



        /// <summary>
        /// While animating, returns the average of each opener's tween value after calling Frame()
        /// on it. For example, two openers at 0.2 and 0.6 give 0.4. If it is mid-animation with no
        /// cached openers, it returns 1.
        /// </summary>
        public virtual float GetTweenOpenedPercent()
        {
            switch ( _tweenStatus )
            {
                case TweenStatus.Opened:
                    return 1f;
                case TweenStatus.Closed:
                    return 0f;
                case TweenStatus.Opening:
                case TweenStatus.Closing:
                    if ( tweenOpeners != null && tweenOpeners.Length > 0 )
                    {
                        float totalValue = 0f;
                        foreach ( UITweenOpener tweenObject in tweenOpeners )
                        {
                            tweenObject.Frame();
                            totalValue += tweenObject.tween.v;
                        }
                        return totalValue / tweenOpeners.Length;
                    }
                    break;
            }
            return 1f;
        }



        /// <summary>
        /// Paired objects are active only while the target status is Opened, even while the close
        /// animation is still playing.
        /// </summary>
        protected void UpdateFinalStatus()
        {
            foreach ( GameObject obj in pairObjectsActiveWithFinalStatus )
            {
                obj.SetActive( finalStatus == FinalStatus.Opened );
            }
        }
    }
}
