/*
 * Makes a button that sits inside a ScrollRect pass drag and scroll-wheel events on to that
 * ScrollRect, so the list still scrolls when a gesture starts on the button. A static registry of
 * enabled instances and a static draggingAny flag, which also counts scrollbars carrying
 * UIScrollbarAddon, freeze hover on every such button while anything is dragged. Enters and exits
 * that happen during a drag are remembered and applied when it ends. A click that ends a drag is
 * dropped unless the pointer stayed close to where the drag began.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

namespace DrariFen.UI{
    public class UIButtonScrollRect:UIButton, IBeginDragHandler, IEventSystemHandler, IDragHandler,
		IEndDragHandler, IScrollHandler
    {
        /// <summary>
        /// Enabled instances. They are added in OnEnable and removed in OnDisable, so the
        /// drag-state broadcast reaches only live buttons.
        /// </summary>
        static List<UIButtonScrollRect> buttons = new List<UIButtonScrollRect>();
        public static bool draggingAny = false;

        ScrollRect _scrollRect;
        /// <summary>
        /// Runs Init on every access. When no parent ScrollRect exists it logs an error and returns
        /// null.
        /// </summary>
        ScrollRect scrollRect
        {
            get
            {
                Init();
                if (_scrollRect == null)
                {
                    Debug.LogError("ScrollRect not found for UIButtonScrollRect");
                }
                return _scrollRect;
            }
        }
        View view;
        bool initDone = false;
        bool dragging = false;
        Vector2 draggingStartPosition;

        /// <summary>
        /// Retried on each call until a parent ScrollRect is found, and only then marked done. Adds
        /// UIScrollbarAddon to each scrollbar so their drags count toward draggingAny, and takes
        /// the view of an ancestor Engine for the click threshold.
        /// </summary>
        void Init(){
            if(initDone){ return; }
            _scrollRect = GetComponentInParent<ScrollRect>();
            if (_scrollRect == null)
            {
                return;
            }
            initDone=true;
            if (_scrollRect.horizontalScrollbar != null && _scrollRect.horizontalScrollbar.gameObject.GetComponent<UIScrollbarAddon>() == null)
            {
                _scrollRect.horizontalScrollbar.gameObject.AddComponent<UIScrollbarAddon>();
            }
            if (_scrollRect.verticalScrollbar != null && _scrollRect.verticalScrollbar.gameObject.GetComponent<UIScrollbarAddon>() == null)
            {
                _scrollRect.verticalScrollbar.gameObject.AddComponent<UIScrollbarAddon>();
            }
            Engine engine = GetComponentInParent<Engine>();
            if (engine != null)
            {
                view = engine.view;
            }
        }

        protected override void LateUpdate()
        {
            Init();
            base.LateUpdate();
        }

        /// <summary>
        /// Registers without calling the base, so the end-of-frame hover check is not started. A
        /// button that appears during a drag starts unhovered.
        /// </summary>
        protected override void OnEnable()
        {
            if(buttons.Contains(this)==false){ buttons.Add(this); }
            if(draggingAny){ over.v=false; }
        }
        protected override void OnDisable()
        {
            base.OnDisable();
            buttons.Remove(this);
        }
        
        //================================================================//
        //  ScrollRect interface
        //
        public void OnBeginDrag(PointerEventData eventData)
        {
            scrollRect.OnBeginDrag(eventData);
            SetDragging(true);
        }

        public void OnDrag(PointerEventData eventData)
        {
            scrollRect.OnDrag(eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            scrollRect.OnEndDrag(eventData);
            SetDragging(false);
        }

		public void OnScroll(PointerEventData data)
		{
			scrollRect.OnScroll(data);
		}

        //================================================================//
        //  Interactions
        //
        void SetDragging(bool _dragging){
            // Repeated values are ignored, so the start position is kept from the first
            // begin-drag.
            if(dragging==_dragging){ return; }
            dragging=_dragging;
            if(dragging){
                draggingStartPosition=PointerEvents.GetPointerPosition();
            }
            CheckDraggingAny();
        }

        /// <summary>
        /// Recomputes the global flag from button drags, then scrollbar drags. It notifies every
        /// registered button only when the flag changes, so each transition is handled once.
        /// </summary>
        public static void CheckDraggingAny(){
            bool draggingAnyNew=false;
            if(draggingAnyNew==false){
                foreach (UIButtonScrollRect button in buttons){
                    if(button.dragging){
                        draggingAnyNew=true;
                        break;
                    }
                }
            }
            if(draggingAnyNew==false){
                foreach (UIScrollbarAddon sb in UIScrollbarAddon.scrollbars){
                    if(sb.dragging){
                        draggingAnyNew=true;
                        break;
                    }
                }
            }
            if(draggingAny==draggingAnyNew){ return; }
            draggingAny=draggingAnyNew;
            foreach (UIButtonScrollRect button in buttons){
                button.UpdateDraggingAny();
            }
        }

        /// <summary>
        /// When a drag starts the current hover is saved. When it ends, hover is set from
        /// pendingOver, which the enter and exit overrides kept current in the meantime.
        /// </summary>
        void UpdateDraggingAny(){
            if(!draggingAny){
                over.v=pendingOver;
            }else{
                pendingOver=over.v;
            }
        }

        bool pendingOver=false;
        /// <summary>
        /// Hover, audio and the shared hovered-button field change only when nothing is dragging,
        /// but pendingOver always tracks where the pointer really is.
        /// </summary>
        public override void OnPointerEnter(PointerEventData eventData)
        {
            if(!draggingAny){
                base.OnPointerEnter(eventData);
            }
            pendingOver=true;
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            if(!draggingAny){
                base.OnPointerExit(eventData);
            }
            pendingOver=false;
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            if(dragging){
                if(view!=null){
                    // The movement, as a fraction of screen height, is compared with twice the
                    // view's hit size. Example: 30 px on a 1080 px screen is about 0.028; with
                    // hitScreenPercent 0.01 the limit is 0.02, so the click is dropped.
                    if(Vector2.Distance(draggingStartPosition, PointerEvents.GetPointerPosition())/Screen.height>view.hitScreenPercent*2){
                        return;
                    }
                }else{
                    return;
                }
            }
            base.OnPointerClick(eventData);
        }
    }
}
