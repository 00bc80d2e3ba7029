/*
 * Gives a UI panel a 2.5D tilt. In Horizontal mode it turns the panel about the y axis by angle
 * plus a term from how far the panel's centre sits from the screen's horizontal middle, and it
 * narrows the width to match. In Vertical mode it tilts the panel about x by angle and scales its
 * height. LateUpdate reapplies this on the first frame, on every frame when updatePerFrame is set,
 * and in Horizontal mode whenever the screen aspect ratio changes.
 */
using UnityEngine;
using Mosframe;

namespace DrariFen.UI.Style25D
{
    public class Style25D_PanelRotation : MonoBehaviour
    {
        public enum Align25D { Horizontal, Vertical }

        public Align25D align;
        public bool updatePerFrame;
        public float scale = 1.0f;
        public float angle = 0;

        bool firstUpdate = true;
        /// <summary>
        /// -1 cannot be a real aspect ratio, so the first Horizontal check always counts as a
        /// change.
        /// </summary>
        float screenAsp = -1;

        Camera cameraUI;

        private void LateUpdate()
        {
            bool doUpdate = false;

            if (firstUpdate)
            {
                firstUpdate = false;
                doUpdate = true;
            }
            
            if (updatePerFrame)
                doUpdate = true;

            // global update
            if (align == Align25D.Horizontal)
            {
                float w = CanvasUtils_Scaler.ScreenWidth;
                float h = CanvasUtils_Scaler.ScreenHeight;
                float asp = (float)w / (float)h;

                if (screenAsp != asp)
                {
                    screenAsp = asp;
                    doUpdate = true;
                }
            }

            if (doUpdate)
                Update25D();
        }

        void Update25D()
        {
            switch (align)
            {
                case Align25D.Horizontal:
                    {
                        // The canvas camera is looked up once and cached for later updates.
                        if (cameraUI == null)
                        {
                            Canvas canvas = GetComponentInParent<Canvas>();

                            if(canvas == null || canvas.worldCamera == null)
                                Debug.LogError("Style25D_PanelRotation needs to be inside canvas with known worldCamera");
                            
                            cameraUI = canvas.worldCamera;
                        }

                        // angle 0
                        transform.localRotation = Quaternion.identity;
                        transform.localScale = Vector3.one;

                        // corners
                        Vector3[] corners = new Vector3[4];
                        RectTransform rt = GetComponent<RectTransform>();
                        rt.GetWorldCorners(corners);

                        // center
                        Vector3 center = Vector3.Lerp(corners[0], corners[2], 0.5f);
                        center = RectTransformUtility.WorldToScreenPoint(cameraUI, center);

                        // center coordinates
                        float w = CanvasUtils_Scaler.ScreenWidth;
                        float h = CanvasUtils_Scaler.ScreenHeight;
                        
                        // This is the horizontal distance from the screen middle, in half-heights.
                        // On 1920×1080, a centre at x=1500 gives (1500-960)/540 = 1.
                        float centerDev = (center.x - w / 2) / (h / 2);
                        
                        // set proper rotation and scale
                        transform.localRotation = Quaternion.AngleAxis(angle + 12 * centerDev, Vector3.up);
                        transform.localScale = new Vector3(scale * Mathf.Pow(0.75f, centerDev * Mathf.Sign(angle)), 1, 1);
                    }
                    break;
                case Align25D.Vertical:
                    {
                        transform.localRotation = Quaternion.AngleAxis(angle, Vector3.right);
                        transform.localScale = new Vector3(1, scale, 1);
                    }
                    break;
            }
        }
    }
}
