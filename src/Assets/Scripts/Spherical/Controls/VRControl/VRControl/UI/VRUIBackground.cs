/*
 * Full-screen background behind the UI screens: its images fade together, and its UIButton click
 * is forwarded through onClick. Init must run first, because it records each image's starting
 * alpha, which SetOpacity later scales, and subscribes to the button.
 */
using UnityEngine;

using UnityEngine.UI;
using DrariFen.UI;

namespace DrariFen.VR.UI {
    [RequireComponent(typeof(UIButton))]
    public class VRUIBackground : MonoBehaviour {
        public System.Action onClick;



        UIButton _button;
        public UIButton button {
            get {
                if (_button == null) {
                    _button = GetComponent<UIButton>();
                }
                return _button;
            }
        }
        public Image[] images;
        float[] originalImageAlphas;

        public void Init() {


            if (images != null) {
                originalImageAlphas = new float[images.Length];
                for (int i = 0; i < images.Length; i++) {
                    originalImageAlphas[i] = images[i].color.a;
                }
            }
            
            button.onClick += OnClick;

            EnableButton(false);

            SetOpacity(1);
        }

        public void OnClick() {
            if (onClick != null) { onClick(); }
        }


        /// <summary>
        /// Turning off raycastTarget on the Image next to the button keeps the background from
        /// catching pointer hits while it cannot be clicked.
        /// </summary>
        public void EnableButton(bool enable) {
            button.enabled = enable;

            Image image = GetComponent<Image>();
            if (image != null) {
                image.raycastTarget = enable;
            }
        }

        float opacity = 1;

        public void SetOpacity(float _opacity) {

            if (opacity == _opacity) { return; }
            opacity = _opacity;
            
            if (images != null) {
                for (int i = 0; i < images.Length; i++) {
                    // Opacity multiplies the alpha recorded in Init, so an image authored at alpha
                    // 0.8 shows 0.4 at opacity 0.5; the colour channels stay as they are.
                    images[i].color = new Color(images[i].color.r, images[i].color.g, images[i].color.b, originalImageAlphas[i] * opacity);
                }
            }
        }
        public float GetOpacity() {
            return opacity;
        }

    }
}
