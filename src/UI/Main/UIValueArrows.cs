/*
 * Drives a value stepper from two arrow buttons with hold-to-repeat. A change in either button's
 * down state picks the pressed button, with left winning if both are down, marks it selected and
 * fires onLeft or onRight at once. LateUpdate fires again after timeToAutoTriggerStart seconds of
 * holding, then every autoTriggerSpeed seconds until release. SetText only updates the shown
 * value.
 */
using System;
using TMPro;
using UnityEngine;

namespace DrariFen.UI
{
	public class UIValueArrows : MonoBehaviour
    {
        /// <summary>
        /// Seconds between repeats once repeating has begun. Zero or less turns auto repeat off,
        /// though the first fire on press still happens.
        /// </summary>
        public float autoTriggerSpeed = 0.075f;
        
        public UIButton buttonLeft;
        public UIButton buttonRight;

        private UIButton buttonDown;

        [SerializeField]
        TextMeshProUGUI T_Value;

        private const float timeToAutoTriggerStart = 0.5f;
        private float triggerTimeLast = 0;
        private bool autoTriggerStarted;

        public Action onLeft;
        public Action onRight;

        private void Awake()
        {
            buttonLeft.down.onChange += OnButtonDownChange;
            buttonRight.down.onChange += OnButtonDownChange;
        }

        void OnButtonDownChange()
        {
            if (buttonLeft.down.v)
                SetButtonDown(buttonLeft);
            else if (buttonRight.down.v)
                SetButtonDown(buttonRight);
            else
                SetButtonDown(null);
        }

        void SetButtonDown(UIButton _buttonDown)
        {
            // The same button again keeps its current timing instead of restarting it.
            if (buttonDown == _buttonDown)
                return;

            if (buttonDown != null)
                buttonDown.sel.v = false;

            // Resetting this makes a new press wait the full initial delay before repeating.
            autoTriggerStarted = false;
            
            buttonDown = _buttonDown;

            if(buttonDown != null)
            {
                buttonDown.sel.v = true;
                ActionTrigger();
            }
        }

        void LateUpdate()
        {
            if(buttonDown != null && autoTriggerSpeed > 0)
            {
                if (!autoTriggerStarted)
                {
                    // Holding from t=2.0 fires at 2.0, then at 2.5 when repeat starts, then at
                    // 2.575, 2.65 and so on. It fires at most once per frame.
                    if (Time.time >= triggerTimeLast + timeToAutoTriggerStart)
                    {
                        autoTriggerStarted = true;
                        ActionTrigger();
                    }
                }
                else
                {
                    if (Time.time >= triggerTimeLast + autoTriggerSpeed)
                        ActionTrigger();
                }
            }
        }

        public void SetText(string text)
        {
            T_Value.text = text;
        }

        void ActionTrigger()
        {
            // This time drives both the initial delay and the repeat interval checked in
            // LateUpdate.
            triggerTimeLast = Time.time;

            if (buttonDown == buttonLeft)
            {
                if (onLeft != null) onLeft();
            }
            else if (buttonDown == buttonRight)
            {
                if (onRight != null) onRight();
            }
        }
    }
}
