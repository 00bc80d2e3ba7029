/*
 * Wires left and right arrow controls to step a Date back or forward by one minute, hour or month;
 * any arrow that is not assigned is skipped.
 */
using System;
using I2.Loc;
using UnityEngine;

namespace DrariFen.UI{
    public class UIDateTimeValueArrows:MonoBehaviour
    {
        public Date date;
        public UIValueArrows arrowMinute;
        public UIValueArrows arrowHour;
        public UIValueArrows arrowMonth;

        void Awake()
        {
            if(arrowMinute){
                arrowMinute.onLeft+=OnMinuteLeft;
                arrowMinute.onRight+=OnMinuteRight;
            }
            if(arrowHour){
                arrowHour.onLeft+=OnHourLeft;
                arrowHour.onRight+=OnHourRight;
            }
            if(arrowMonth){
                arrowMonth.onLeft+=OnMonthLeft;
                arrowMonth.onRight+=OnMonthRight;
            }
        }

        void OnMinuteLeft(){
            SetDate(date.date.AddMinutes(-1));
        }

        void OnMinuteRight(){
            SetDate(date.date.AddMinutes(1));
        }

        void OnHourLeft(){
            SetDate(date.date.AddHours(-1));
        }

        void OnHourRight(){
            SetDate(date.date.AddHours(1));
        }

        void OnMonthLeft(){
            SetDate(date.date.AddMonths(-1));
        }

        void OnMonthRight(){
            SetDate(date.date.AddMonths(1));
        }

        /// <summary>
        /// Pauses a running date unless it is stopped, and turns off keepSameDayTime, before
        /// setting the new value. Month steps use DateTime.AddMonths, which clamps the day, so 31
        /// January plus one month lands on the last day of February.
        /// </summary>
        void SetDate(DateTime dateTime){
            if(date.playType!=Date.PlayType.Stop){
                date.SetPlayType(Date.PlayType.Pause);
            }
            if(date.keepSameDayTime){
                date.SetKeepSameDayTime(false);
            }
            date.SetDate(dateTime);
        }
    }
}
