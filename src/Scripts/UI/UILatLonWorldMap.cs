/*
 * Turns a rectangular world map into a location picker and shows the chosen point as a crosshair.
 * Pointer down and drag convert the pointer into the rect's local space and map it linearly onto
 * the full rect, left to right -180 to 180 longitude and bottom to top -90 to 90 latitude, then
 * write the result to the Geo component. LateUpdate reads the Geo location back and positions the
 * center marker and four lines with anchors, so locations set from elsewhere also show on the map.
 */
using DrariFen.Helpers;
using UnityEngine;
using UnityEngine.EventSystems;

namespace DrariFen.UI {
    public class UILatLonWorldMap : UIButton, IDragHandler {
        public Geo geo;
        public RectTransform pointerCenter;
        public RectTransform pointerLineL;
        public RectTransform pointerLineR;
        public RectTransform pointerLineT;
        public RectTransform pointerLineB;

        Camera cameraUI;

        /// <summary>
        /// NaN makes the first LateUpdate comparison fail, so the pointer is placed on the first
        /// frame.
        /// </summary>
        float lat = float.NaN;
        float lon = float.NaN;

        public override void OnPointerDown(PointerEventData eventData) {
            base.OnPointerDown(eventData);
            SetLatLonFromEvent(eventData);
        }

        public void OnDrag(PointerEventData eventData) {
            SetLatLonFromEvent(eventData);
        }

        void SetLatLonFromEvent(PointerEventData eventData) {
            // The canvas camera is looked up once and cached for converting screen points.
            if (cameraUI == null) {
                var canvas = GetComponentInParent<Canvas>();
                if (canvas == null || canvas.worldCamera == null) {
                    Debug.LogError("SSS3UIScreen_PlanetMenu needs to be inside canvas with known worldCamera");
                }
                cameraUI = canvas.worldCamera;
            }

            var rt = GetComponent<RectTransform>();
            Vector2 localPoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, eventData.position, cameraUI, out localPoint);

            // Normalizes to -1..1 with clamping, so drags outside the map stick to its edges: a
            // pointer at three quarters of the width gives 0.75 × 2 - 1 = 0.5, i.e. longitude 90.
            var relX = Mathf.Clamp01((localPoint.x - rt.rect.x) / rt.rect.width) * 2 - 1;//180 ~ -180
            var relY = Mathf.Clamp01((localPoint.y - rt.rect.y) / rt.rect.height) * 2 - 1;//90 ~ -90
            geo.SetLocation(relY * 90, relX * 180);
        }

        protected override void LateUpdate() {
            base.LateUpdate();

            // Exact float comparison; the pointer is rebuilt only when Geo holds a different
            // value.
            if (lat == geo.lat && lon == geo.lon) {
                return;
            }
            lat = geo.lat;
            lon = geo.lon;

            // Inverse of the pointer mapping: longitude 90 gives 90 / 180 / 2 + 0.5 = 0.75 of the
            // width.
            var posX = lon / 180f / 2 + 0.5f;//180 ~ -180
            var posY = lat / 90f / 2 + 0.5f;//90 ~ -90

            pointerCenter.anchorMin = new Vector2(posX, posY);
            pointerCenter.anchorMax = new Vector2(posX, posY);

            // Each line stretches from one edge of the map to the center point, so the four lines
            // together form a crosshair through it.
            pointerLineL.anchorMin = new Vector2(0, posY);
            pointerLineL.anchorMax = new Vector2(posX, posY);

            pointerLineR.anchorMin = new Vector2(posX, posY);
            pointerLineR.anchorMax = new Vector2(1, posY);

            pointerLineT.anchorMin = new Vector2(posX, posY);
            pointerLineT.anchorMax = new Vector2(posX, 1);

            pointerLineB.anchorMin = new Vector2(posX, 0);
            pointerLineB.anchorMax = new Vector2(posX, posY);
        }
    }
}
