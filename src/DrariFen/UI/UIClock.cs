/*
 * Drives an analogue clock face from a Date object and lets the user turn its hour or minute
 * handle to change that date. Each LateUpdate rotates the second segment and the hands from the
 * local time and shows the localised am/pm label taken from UIDateTimeTexts. While a handle's down
 * state is set, pointer motion around the clock centre is turned into a fraction of a turn and
 * added to the date.
 */
using UnityEngine;
using TMPro;
using I2.Loc;

namespace DrariFen.UI{
    public class UIClock:MonoBehaviour
    {
        public Date date;
        public GameObject segmentSecond;
        public GameObject arrowMinute;
        public GameObject arrowHour;
        public UIButton handleMinute;
        public UIButton handleHour;
        UIButton dragHandle;
        public TextMeshProUGUI T_AmPm;
        Vector2 pointerPosition;
        Vector2 pointerPositionLast;
        Camera cameraUI;

        void Awake()
        {
            // Subscribes to the handles' pressed state, so these buttons need enableDown set for a
            // drag to start.
            handleMinute.down.onChange += OnHandleDragMinute;
            handleHour.down.onChange += OnHandleDragHour;
        }

        void OnHandleDragMinute()
        {
            if(handleMinute.down.v){
                DragStart(handleMinute);
            }else{
                DragStop();
            }
        }

        void OnHandleDragHour()
        {
            if(handleHour.down.v){
                DragStart(handleHour);
            }else{
                DragStop();
            }
        }

        /// <summary>
        /// Pauses a running date (a stopped one stays stopped) and turns off keepSameDayTime. Then
        /// it clears the previous handle's selection and records the press position as the first
        /// reference point.
        /// </summary>
        void DragStart(UIButton handle){
            if(date.playType!=Date.PlayType.Stop){
                date.SetPlayType(Date.PlayType.Pause);
            }
            if(date.keepSameDayTime){
                date.SetKeepSameDayTime(false);
            }
            DragStop();
            pointerPositionLast=pointerPosition;
            pointerPosition=Input.mousePosition;
            dragHandle=handle;
            dragHandle.sel.v=true;
        }

        void DragStop(){
            if(dragHandle!=null){
                dragHandle.sel.v=false;
            }
            dragHandle=null;
        }

        void LateUpdate(){
            // Each unit carries the smaller units as a fraction before wrapping. Example: 15:30:00
            // gives minutes 30 and hours 15.5, which wraps to 3.5, so the hour hand turns 105°.
            // Vector3.back makes positive angles run clockwise on screen.
            float seconds=(float)date.dateLocal.Second;
            float minutes=(float)date.dateLocal.Minute+seconds/60;
            float hours=(float)date.dateLocal.Hour+minutes/60;
            seconds%=60;
            minutes%=60;
            hours%=12;

            segmentSecond.transform.localRotation=Quaternion.Euler(Vector3.back*(seconds/60)*360);
            arrowMinute.transform.localRotation=Quaternion.Euler(Vector3.back*(minutes/60)*360);
            arrowHour.transform.localRotation=Quaternion.Euler(Vector3.back*(hours/12)*360);
            T_AmPm.text=date.dateLocal.Hour<12?UIDateTimeTexts.apNames[0]:UIDateTimeTexts.apNames[1];

            // Interactions
            if(dragHandle!=null){
                Vector2 move=Input.mousePosition;
                // Moves under one pixel are ignored and the reference point is kept, so slow drags
                // add up instead of being lost.
                if(Vector3.Distance(move, pointerPosition)<1){ return; }
                pointerPositionLast=pointerPosition;
                pointerPosition=move;

                if(cameraUI==null){
                    Canvas canvas = GetComponentInParent<Canvas>();
                    if (canvas == null || canvas.worldCamera == null)
                    {
                        Debug.LogError("UIClock needs to be inside canvas with known worldCamera");
                    }
                    cameraUI = canvas.worldCamera;
                }
                Vector2 center = RectTransformUtility.WorldToScreenPoint(cameraUI, this.transform.position);
                Vector2 vectorLast=pointerPositionLast-center;
                Vector2 vector=pointerPosition-center;
                float angleLast=Mathf.Atan2(vectorLast.y, vectorLast.x)*Mathf.Rad2Deg;
                float angle=Mathf.Atan2(vector.y, vector.x)*Mathf.Rad2Deg;

                // Cursor movement
                float cursorMove=(-(angle-angleLast)/360);
                if(cursorMove<-0.5f){ cursorMove++; }
                else if(cursorMove>0.5f){ cursorMove--; }
                
                // Change dates
                if(dragHandle==handleHour){
                    date.SetDate(date.date.AddHours(cursorMove*12));
                }else if(dragHandle==handleMinute){
                    date.SetDate(date.date.AddMinutes(cursorMove*60));
                }
            }
        }
    }
}
