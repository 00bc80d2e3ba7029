/*
 * Drives the time play speed from a Scrollbar and keeps the two in step both ways. The slider's
 * 0..1 maps to a speed percent of -1..1, and the speed is playSpeedMax times the percent's
 * magnitude raised to playSpeedPow, keeping the sign. Date events and preset changes flow in
 * through ValueFromDate and UpdateRange, and user drags flow out through ValueFromSlider. Each
 * direction briefly unhooks the other's listener so that one change does not echo back.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrariFen.UI
{
    // The play speed slider of the time play screen: the middle pauses, the ends play backwards and forwards up to
    // playSpeedMax seconds a second on a power curve; a preset sets the range (night sky: up to a day a second).
    [RequireComponent(typeof(Scrollbar))]
    public class TimePlaySlider : MonoBehaviour
    {
        public enum Preset { Default, Nightsky }

        public Date date;
        public Scrollbar slider;

        Preset preset = Preset.Default;
        float playSpeedMin;
        /// <summary>
        /// These starting values match the Default range (0 to a year, power 5), so the first
        /// UpdateRange for that preset returns early and changes nothing.
        /// </summary>
        float playSpeedMax = YearSeconds;
        float playSpeedPow = 5;

        const float DaySeconds = 24f * 60f * 60f;
        const float YearSeconds = 31556924f;
        const float SpeedPercentMin = 0.05f;

        void Awake()
        {
            if (slider == null)
                slider = GetComponent<Scrollbar>();
            slider.onValueChanged.AddListener(ValueFromSlider);
        }

        void OnEnable()
        {
            // Removing before adding keeps a single subscription however often the component is
            // enabled.
            date.OnUpdatePlaySpeed -= ValueFromDate;
            date.OnUpdatePlaySpeed += ValueFromDate;
            date.OnUpdatePlayType -= ValueFromDate;
            date.OnUpdatePlayType += ValueFromDate;
            date.OnUpdateKeepSameDayTime -= UpdateRange;
            date.OnUpdateKeepSameDayTime += UpdateRange;
            UpdateRange();
            ValueFromDate();
        }

        void OnDisable()
        {
            date.OnUpdatePlaySpeed -= ValueFromDate;
            date.OnUpdatePlayType -= ValueFromDate;
            date.OnUpdateKeepSameDayTime -= UpdateRange;
        }

        public void SetPreset(Preset _preset)
        {
            preset = _preset;
            UpdateRange();
        }

        // the play speed at a percent of the range (-1 fastest backwards, 0 slowest, 1 fastest forwards)
        public float GetPlaySpeedFromPercent(float speedPercent)
        {
            // Example for the Default range: a percent of 0.5 gives 31556924 × 0.5^5 = 986153.875
            // seconds a second, which is then raised to at least playSpeedMin.
            float speed = Mathf.Max(playSpeedMax * Mathf.Pow(Mathf.Abs(speedPercent), playSpeedPow), playSpeedMin);
            return speed * (speedPercent < 0 ? -1 : 1);
        }

        void UpdateRange()
        {
            if (preset == Preset.Nightsky)
            {
                // With keepSameDayTime the speed stays between a day and half a year a second.
                // Otherwise it runs from zero to a day a second, in both cases on a gentler power
                // of 2.
                if (date != null && date.keepSameDayTime)
                    SetPlaySpeedRange(DaySeconds, YearSeconds / 2f, 2f);
                else
                    SetPlaySpeedRange(0f, DaySeconds, 2f);
            }
            else
            {
                SetPlaySpeedRange(0f, YearSeconds, 5f);
            }
        }

        void SetPlaySpeedRange(float _playSpeedMin, float _playSpeedMax, float _playSpeedPow)
        {
            // An unchanged range leaves the date alone.
            if (playSpeedMin == _playSpeedMin && playSpeedMax == _playSpeedMax && playSpeedPow == _playSpeedPow)
                return;
            playSpeedMin = _playSpeedMin;
            playSpeedMax = _playSpeedMax;
            playSpeedPow = _playSpeedPow;
            if (date == null)
                return;

            float speed = Mathf.Abs(date.playSpeed);
            float sign = date.playSpeed < 0 ? -1 : 1;
            bool playing = date.playType == Date.PlayType.Play;
            // A playing speed outside the new range is clamped to its nearer end with its sign
            // kept. Otherwise only the slider is placed again for the new curve.
            if (playing && speed < playSpeedMin)
                date.Play(playSpeedMin * sign);
            else if (playing && speed > playSpeedMax)
                date.Play(playSpeedMax * sign);
            else
                ValueFromDate();
        }

        void ValueFromSlider(float sliderPercent)
        {
            float speedPercent = SliderPercentToSpeedPercent(sliderPercent);
            float speed = playSpeedMax * Mathf.Pow(Mathf.Abs(speedPercent), playSpeedPow) * (speedPercent < 0 ? -1 : 1);
            // Near the middle the slider snaps to 0.5 and sets speed 0. For example, 0.52 gives a
            // percent of 0.04, which is under 0.05. Speeds below playSpeedMin also snap, so with a
            // night sky minimum of a day, any slower speed pauses.
            if (Mathf.Abs(speedPercent) < SpeedPercentMin || Mathf.Abs(speed) < playSpeedMin)
            {
                SetValueSlider(SpeedPercentToSliderPercent(0));
                SetValueDate(0);
                return;
            }
            SetValueDate(speed);
        }

        void ValueFromDate()
        {
            if (slider == null || date == null)
                return;
            float speed = date.playType == Date.PlayType.Play ? date.playSpeed : 0;
            // This is the inverse of the curve, clamped to the range. For example, 986153.875 /
            // 31556924 = 0.03125, and its fifth root is 0.5, which puts the slider at 0.75.
            float speedPercent = Mathf.Pow(Mathf.Clamp01(Mathf.Abs(speed) / playSpeedMax), 1 / playSpeedPow) * (speed < 0 ? -1 : 1);
            SetValueSlider(SpeedPercentToSliderPercent(speedPercent));
        }

        void SetValueDate(float speed)
        {
            // ValueFromDate is unhooked around Play so the slider keeps the user's position rather
            // than being set again from the new speed.
            date.OnUpdatePlaySpeed -= ValueFromDate;
            date.Play(speed);
            date.OnUpdatePlaySpeed += ValueFromDate;
        }

        void SetValueSlider(float value)
        {
            // Setting the value with the listener removed keeps a date-driven update from calling
            // ValueFromSlider and setting the date again.
            slider.onValueChanged.RemoveListener(ValueFromSlider);
            slider.value = value;
            slider.onValueChanged.AddListener(ValueFromSlider);
        }

        float SliderPercentToSpeedPercent(float sliderPercent)
        {
            return sliderPercent * 2 - 1;
        }

        float SpeedPercentToSliderPercent(float speedPercent)
        {
            return speedPercent / 2 + 0.5f;
        }
    }
}
