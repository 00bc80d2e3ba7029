/*
 * Receives pointer and drag events on a slider object, forwards them to the Slider component, and
 * tracks dragging and hover state. While a drag is in progress the hover flag is frozen; enters
 * and exits are recorded in pendingOver and applied on pointer up, after which a child
 * UIButtonSlider is told to refresh its hover look.
 */
using DrariFen.Helpers;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


namespace DrariFen.UI {
    [RequireComponent(typeof(Slider))]
    public class UISliderAddon : MonoBehaviour,
    IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler,
    IBeginDragHandler, IDragHandler, IEndDragHandler,
    IScrollHandler {
        bool _dragging = false;
        bool _over = false;

        public bool dragging {
            get {
                return _dragging;
            }
        }

        public bool over {
            get {
                return _over;
            }
        }

        Slider _slider;
        /// <summary>
        /// Looked up on first access and cached.
        /// </summary>
        public Slider slider {
            get {
                if (_slider == null) {
                    _slider = GetComponent<Slider>();
                }
                return _slider;
            }
        }

        /// <summary>
        /// Latest real pointer presence, updated even while dragging, when _over is held.
        /// </summary>
        bool pendingOver = false;

        /// <summary>
        /// _over is updated before calling UpdateOver so the button reads the final hover state.
        /// </summary>
        public virtual void OnPointerUp(PointerEventData eventData) {
            _dragging = false;
            _over = pendingOver;
            var btn = GetComponentInChildren<UIButtonSlider>();
            if (btn != null) {
                btn.UpdateOver();
            }
            slider.OnPointerUp(eventData);
        }

        public virtual void OnPointerDown(PointerEventData eventData) {
            // Dragging counts from pointer down, not from the begin-drag event.
            _dragging = true;
            slider.OnPointerDown(eventData);
        }

        public virtual void OnPointerEnter(PointerEventData eventData) {
            if (!_dragging) {
                _over = true;
            }
            pendingOver = true;
            slider.OnPointerEnter(eventData);
        }

        public virtual void OnPointerExit(PointerEventData eventData) {
            if (!_dragging) {
                _over = false;
            }
            pendingOver = false;
            slider.OnPointerExit(eventData);
        }

        /// <summary>
        /// Implementing a drag interface, even with no body, makes this object the event target, so
        /// begin-drag does not pass up to a parent handler such as a scroll view.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData) {
        }

        public virtual void OnDrag(PointerEventData eventData) {
            slider.OnDrag(eventData);
        }

        public virtual void OnEndDrag(PointerEventData eventData) {
        }

        /// <summary>
        /// Handling scroll here, with no body, keeps the wheel event from reaching parent scroll
        /// handlers.
        /// </summary>
        public virtual void OnScroll(PointerEventData eventData) {
        }
    }
}
