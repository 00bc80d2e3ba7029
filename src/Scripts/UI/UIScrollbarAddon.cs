/*
 * Tracks whether a scrollbar is being dragged and keeps a static registry of every enabled
 * instance. Drag begin and end set the flag, and a real change calls
 * UIButtonScrollRect.CheckDraggingAny so other code can react to any active drag.
 */
using System.Collections.Generic;
using DrariFen.Helpers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace DrariFen.UI {
    [RequireComponent(typeof(Scrollbar))]
    public class UIScrollbarAddon : MonoBehaviour, IBeginDragHandler, IEndDragHandler {
        /// <summary>
        /// Shared by all instances; holds only enabled ones, and the Contains check keeps each
        /// instance listed once.
        /// </summary>
        static public List<UIScrollbarAddon> scrollbars = new List<UIScrollbarAddon>();

        [System.NonSerialized]
        public bool dragging = false;

        void OnEnable() {
            if (!scrollbars.Contains(this)) {
                scrollbars.Add(this);
            }
        }

        void OnDisable() {
            scrollbars.Remove(this);
        }

        public void OnBeginDrag(PointerEventData eventData) {
            SetDragging(true);
        }

        public void OnEndDrag(PointerEventData eventData) {
            SetDragging(false);
        }

        /// <summary>
        /// Only an actual change of state triggers the global check.
        /// </summary>
        void SetDragging(bool _dragging) {
            if (dragging == _dragging) {
                return;
            }
            dragging = _dragging;
            UIButtonScrollRect.CheckDraggingAny();
        }
    }
}
