/*
 * Lets a button placed on a Unity Slider forward press, drag and scroll events to the slider's
 * UISliderAddon, adding that addon on first use if it is missing. While this button is pressed or
 * the addon reports a drag, hover stays on wherever the pointer goes. The real enter/exit state is
 * kept in pendingOver and applied on release.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace DrariFen.UI{
    public class UIButtonSlider:UIButton, IBeginDragHandler, IEventSystemHandler, IDragHandler,
		IEndDragHandler, IScrollHandler
    {
        Slider _slider;
        Slider slider
        {
            get
            {
                Init();
                if (_slider == null)
                {
                    Debug.LogError("Slider not found for UIButtonSlider");
                }
                return _slider;
            }
        }
        UISliderAddon _sliderAddon;
        UISliderAddon sliderAddon{
            get{
                Init();
                return _sliderAddon;
            }
        }
        bool initDone = false;
        bool dragging = false;
        bool pendingOver = false;

        /// <summary>
        /// Finds the parent Slider and its addon, retrying on later calls until a Slider exists.
        /// sliderAddon is null until then.
        /// </summary>
        void Init(){
            if(initDone){ return; }
            _slider = GetComponentInParent<Slider>();
            if (_slider == null)
            {
                return;
            }
            _sliderAddon = _slider.GetComponent<UISliderAddon>();
            if (_sliderAddon == null)
            {
                _sliderAddon = _slider.gameObject.AddComponent<UISliderAddon>();
            }
            initDone=true;
        }

        protected override void LateUpdate()
        {
            Init();
            base.LateUpdate();
        }

        /// <summary>
        /// Base handling runs first, so the down and selection states are updated before the addon
        /// sees the press.
        /// </summary>
        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            dragging=true;
            sliderAddon.OnPointerDown(eventData);
        }

        /// <summary>
        /// Hover is re-evaluated after the drag flag is cleared, so releasing outside the button
        /// drops the hover that was held during the drag.
        /// </summary>
        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            dragging=false;
            sliderAddon.OnPointerUp(eventData);
            UpdateOver();
        }

        /// <summary>
        /// During a drag the base enter is skipped, so no over sound plays and the hovered-button
        /// field is unchanged. UpdateOver keeps hover on.
        /// </summary>
        public override void OnPointerEnter(PointerEventData eventData)
        {
            if(!dragging&&!sliderAddon.dragging){
                base.OnPointerEnter(eventData);
                sliderAddon.OnPointerEnter(eventData);
            }else{
                UpdateOver();
            }
            pendingOver=true;
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            if(!dragging&&!sliderAddon.dragging){
                base.OnPointerExit(eventData);
                sliderAddon.OnPointerExit(eventData);
            }else{
                UpdateOver();
            }
            pendingOver=false;
        }

        //================================================================//
        //  Drag interface
        //
        public void OnBeginDrag(PointerEventData eventData)
        {
            sliderAddon.OnBeginDrag(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            sliderAddon.OnDrag(eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            sliderAddon.OnEndDrag(eventData);
        }

		public void OnScroll(PointerEventData eventData)
		{
			sliderAddon.OnScroll(eventData);
		}

        //================================================================//
        //  Misc
        //
        public override void OnPointerClick(PointerEventData eventData)
        {
            // A click that arrives while the press flag is still set is dropped.
            if(dragging){
                return;
            }
            base.OnPointerClick(eventData);
        }

        /// <summary>
        /// Forced true while this button or the addon is dragging; otherwise it matches the last
        /// enter or exit.
        /// </summary>
        public void UpdateOver(){
            if(dragging||sliderAddon.dragging){
                over.v=true;
            }else{
                over.v=pendingOver;
            }
        }
    }
}
