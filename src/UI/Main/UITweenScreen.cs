/// <summary>
/// Screen with tween smooth close/open, handle complex children UI items tweens also.
/// Use TweenOpen(), check TweenStatus, TweenClose(), check TweenStatus.
/// </summary>
using Mosframe;
using System.Collections.Generic;
using UnityEngine;

namespace DrariFen.UI
{
	/// <summary>
	/// Status goes Closed → Opening → Opened and Opened → Closing → Closed. An in-between state
	/// ends when every child UITweenOpener reports Finished, which is checked each LateUpdate, or
	/// at once through TweenFinish.
	/// </summary>
	public class UITweenScreen : MonoBehaviour
    {
        public enum FinalStatus { Opened, Closed }
        public enum TweenStatus { Opening, Closing, Opened, Closed }

        protected UITweenOpener[] tweenOpeners;
        /// <summary>
        /// Extra objects that follow the screen. They are turned on at the start of TweenOpen and
        /// off at the start of TweenClose, without waiting for any tween.
        /// </summary>
        protected List<GameObject> pairObjectsActiveWithFinalStatus = new List<GameObject>();
        protected UITweenScreen.TweenStatus _tweenStatus;

        /// <summary>
        /// The screen starts hidden and in the Closed state, with no tween running.
        /// </summary>
        public virtual void InitTweenScreen()
        {
            gameObject.SetActive(false);
            _tweenStatus = TweenStatus.Closed;
        }

        public virtual TweenStatus tweenStatus => _tweenStatus;
        
        /// <summary>
        /// Maps an in-progress state to its target, so Opening counts as Opened and Closing counts
        /// as Closed.
        /// </summary>
        public virtual FinalStatus finalStatus
        {
            get 
            {
                if (_tweenStatus == TweenStatus.Opened || _tweenStatus == TweenStatus.Opening)
                    return FinalStatus.Opened;
                else
                    return FinalStatus.Closed;
            }
        }

        public virtual void TweenOpen()
        {
            // The screen is activated before the search below. GetComponentsInChildren without
            // arguments skips inactive objects, so inactive children would not be found.
            if (!gameObject.activeSelf)
                gameObject.SetActive(true);

            foreach (GameObject go in pairObjectsActiveWithFinalStatus)
                if (!go.activeSelf)
                    go.SetActive(true);
               

            // If the screen is already opened or opening, nothing new starts, but the activations
            // above still take effect.
            if (finalStatus == FinalStatus.Opened)
                return;

            tweenOpeners = GetComponentsInChildren<UITweenOpener>();

            // With no child tweens there is nothing to wait for, so the screen is opened at once.
            if (tweenOpeners == null || tweenOpeners.Length == 0)
            {
                _tweenStatus = TweenStatus.Opened;
                return;
            }

            _tweenStatus = TweenStatus.Opening;

            foreach (UITweenOpener child in tweenOpeners)
            {
                child.ManualOpen(true);
            }
        }

        public virtual void TweenClose()
        {
            // An inactive screen counts as closed, so the check below returns without starting any
            // tween.
            if (!gameObject.activeSelf)
                _tweenStatus = TweenStatus.Closed;

            foreach (GameObject go in pairObjectsActiveWithFinalStatus)
                if (go.activeSelf)
                    go.SetActive(false);

            if (finalStatus == FinalStatus.Closed)
                return;

            tweenOpeners = GetComponentsInChildren<UITweenOpener>();

            // With no child tweens the screen is closed and hidden at once.
            if (tweenOpeners == null || tweenOpeners.Length == 0)
            {
                _tweenStatus = TweenStatus.Closed;
                gameObject.SetActive(false);
                return;
            }

            _tweenStatus = TweenStatus.Closing;

            foreach (UITweenOpener child in tweenOpeners)
            {
                child.ManualClose(true);
            }
        }

        /// <summary>
        /// Jumps a running tween to its end. It sets the final state, hides the screen when
        /// closing, then calls ManualOpen(false) or ManualClose(false) on the openers found
        /// earlier.
        /// </summary>
        public virtual void TweenFinish()
        {
            if (_tweenStatus == TweenStatus.Opened || _tweenStatus == TweenStatus.Closed)
                return;

            switch (finalStatus)
            {
                case FinalStatus.Opened: _tweenStatus = TweenStatus.Opened; break;
                case FinalStatus.Closed: _tweenStatus = TweenStatus.Closed; gameObject.SetActive(false); break;
            }

            // tweenOpeners is still null if no open, close or status check ever searched for them.
            if (tweenOpeners == null)
                return;

            foreach (UITweenOpener child in tweenOpeners)
            {
                switch (finalStatus)
                {
                    case FinalStatus.Opened: child.ManualOpen(false); break;
                    case FinalStatus.Closed: child.ManualClose(false); break;
                }
            }
        }

        protected virtual void LateUpdate()
        {
            UpdateTweenStatus();
        }

        protected virtual void UpdateTweenStatus()
        {
            if (_tweenStatus == TweenStatus.Closed || _tweenStatus == TweenStatus.Opened)
                return;

            bool finished = true;

            // The openers are fetched here if the status was set to Opening or Closing without a
            // search.
            if (tweenOpeners == null)
                tweenOpeners = GetComponentsInChildren<UITweenOpener>();

            // An empty array leaves finished true, so the state completes on this frame.
            if (tweenOpeners != null)
            {
                foreach (UITweenOpener child in tweenOpeners)
                {
                    if (!child.Finished())
                    {
                        finished = false;
                        break;
                    }
                }
            }

            if (finished)
            {
                switch (finalStatus)
                {
                    case FinalStatus.Opened: _tweenStatus = TweenStatus.Opened; break;
                    case FinalStatus.Closed: gameObject.SetActive(false); _tweenStatus = TweenStatus.Closed; break;
                }
            }
        }

        /// <summary>
        /// While tweening, calls Frame on each child and returns the average of their tween.v
        /// values. For example, children at 0.2 and 0.6 give 0.4.
        /// </summary>
        public virtual float GetTweenOpenedPercent()
        {
            switch (_tweenStatus)
            {
                case TweenStatus.Opened: return 1;
                case TweenStatus.Closed: return 0;
                case TweenStatus.Opening:
                case TweenStatus.Closing:
                    if (tweenOpeners != null && tweenOpeners.Length > 0)
                    {
                        float v = 0;
                        foreach (UITweenOpener child in tweenOpeners)
                        {
                            child.Frame();
                            v += child.tween.v;
                        }
                        return v / tweenOpeners.Length;
                    }
                    break;
            }
            // This is reached only while tweening with no openers, and it reports fully open.
            return 1;
        }

        /// <summary>
        /// Usable for UIRotator scale tweening
        /// </summary>
        public virtual float GetTweenOpenedPercentLinear()
        {
            switch (_tweenStatus)
            {
                case TweenStatus.Opened: return 1;
                case TweenStatus.Closed: return 0;
                case TweenStatus.Opening:
                case TweenStatus.Closing:
                    if (tweenOpeners != null && tweenOpeners.Length > 0)
                    {
                        float v = 0;
                        foreach (UITweenOpener child in tweenOpeners)
                        {
                            child.Frame();
                            v += child.tween.vLinear;
                        }
                        return v / tweenOpeners.Length;
                    }
                    break;
            }
            return 1;
        }
    }
}
