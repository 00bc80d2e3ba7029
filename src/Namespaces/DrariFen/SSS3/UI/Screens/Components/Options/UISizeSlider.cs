/*
 * Keeps a UI scale slider, its percentage label and an Auto button in sync with the scale stored
 * in SSS3UIControl. Slider moves and the Auto button write the scale. LateUpdate reads it back
 * every frame.
 */
using I2.Loc;
using DrariFen.UI;
using TMPro;
using UnityEngine;

namespace DrariFen.SSS3.UI.Screens.Components.Options
{
    public class UISizeSlider : UISliderAddon
    {
        public float autoValue = 1f;

        private SSS3UIControl ui;

        public UIButton buttonAuto;

        public TextMeshProUGUI fieldSlider;

        private bool initDone = false;

        public void Init(SSS3UIControl _ui)
        {
            if (initDone)
            {
                return;
            }
            initDone = true;

            ui = _ui;

            buttonAuto.onClick += ActionButtonAuto;
        }

        private void LateUpdate()
        {
            float uiScale = ui.GetManualUIScale();

            // Detaching first keeps this assignment from calling SetManualUIScale back with the
            // value it just read.
            slider.onValueChanged.RemoveListener(UpdateFromSlider);
            slider.value = uiScale;
            slider.onValueChanged.AddListener(UpdateFromSlider);

            // For example, a scale of 1.25 shows "125%" and a scale of 0.05 shows "05%".
            fieldSlider.text = Mathf.RoundToInt(uiScale * 100).ToString("D2") + "%";

            // This is an exact float comparison, so Auto is highlighted only when the stored scale
            // equals autoValue exactly.
            buttonAuto.sel.v = uiScale == autoValue;
        }

        private void ActionButtonAuto()
        {
            ui.SetManualUIScale(autoValue);
        }

        private void UpdateFromSlider(float value)
        {
            ui.SetManualUIScale(value);
        }
    }
}
