/*
 * Binds the stars-count slider to the engine's options. Init takes the range from the options'
 * minimum and maximum. Each LateUpdate copies the current count into the slider, the label and the
 * auto button. User moves go through UpdateFromSlider, which clears the button's highlight and
 * asks the options to check and set the count.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using UnityEngine.EventSystems;
using DrariFen.UI;

namespace DrariFen.SSS3.UI.Screens.Components.Options {
	public class StarsCountSlider : UISliderAddon {
		SSS3UIControl ui;
		public UIButton buttonAuto;
		public TextMeshProUGUI fieldSlider;
		
		bool initDone;
		public void Init(SSS3UIControl _ui) {
			if(initDone) {
				return;
			}
			initDone=true;
			ui=_ui;
			buttonAuto.onClick+=ActionButtonAuto;
			slider.minValue=ui.engine.options.GetStarsCountMin();
			slider.maxValue=ui.engine.options.GetStarsCountMax();
		} 
		void LateUpdate() {
			int c=ui.engine.options.GetStarsCount();
			// The listener is detached around this write so the per-frame sync does not call
			// UpdateFromSlider and turn auto off.
			slider.onValueChanged.RemoveListener(UpdateFromSlider);
				slider.value=c;
			slider.onValueChanged.AddListener(UpdateFromSlider);
			fieldSlider.text=c.ToString();
			buttonAuto.sel.v=ui.engine.options.starsCountAuto.v;
		}
		void ActionButtonAuto() {
			ui.engine.options.starsCountAuto.v=true;
		}
		void UpdateFromSlider(float value) {
			buttonAuto.sel.v=false;
			ui.engine.options.CheckAvailableAndSetStarsCount((int)value,true);
		}

	}
}
