/*
 * Drives the planet-map quality slider. Each frame it copies the TextureQuality singleton's level
 * into the slider unless the user is dragging, shows a localized label for that level, and lights
 * the auto button from the singleton's auto flag. Only a finished drag sends the chosen level to
 * the engine, which checks it before applying it. The auto button only switches the auto flag back
 * on. Init must run before the first drag, because it stores the ui that OnEndDrag uses.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using DrariFen.UI;
using com.kleberswf.lib.core;

namespace DrariFen.SSS3.UI.Screens.Components.Options {
	public class PlanetMapsSlider : UISliderAddon {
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
			slider.minValue=0;
			// Whole-number steps run from 0 up to the integer value of Type.Min, so each slider
			// position casts straight back to a TextureQuality.Type.
			slider.maxValue=(int)TextureQuality.Type.Min;
			slider.wholeNumbers=true;
			buttonAuto.onClick+=ActionButtonAuto;
		}
		void LateUpdate() {
			int s=(int)Singleton<TextureQuality>.Instance.type.v;
			// While dragging, the label follows the slider so it previews the pending choice.
			// Otherwise the stored setting wins and overwrites the slider. A value matching none
			// of the three levels leaves the label unchanged.
			if(!dragging) {
				slider.value=s;
			}
			else {
				s=(int)slider.value;
			}
			if(s == (int)TextureQuality.Type.Max) {
				fieldSlider.text=I2.Loc.LocalizationManager.GetTranslation("ui/options/system/planetMapsBest");
			}
			else if(s == (int)TextureQuality.Type.Mid) {
				fieldSlider.text=I2.Loc.LocalizationManager.GetTranslation("ui/options/system/planetMapsMedium");
			}
			else if(s == (int)TextureQuality.Type.Min) {
				fieldSlider.text=I2.Loc.LocalizationManager.GetTranslation("ui/options/system/planetMapsSmall");
			}
			buttonAuto.sel.v=Singleton<TextureQuality>.Instance.auto.v;
		}
		void ActionButtonAuto() {
			Singleton<TextureQuality>.Instance.auto.v=true;
		}
		public override void OnEndDrag(PointerEventData eventData) {
			base.OnEndDrag(eventData);
			// Only the final drag value is applied. The next LateUpdate shows whatever level the
			// singleton actually ends up holding.
			ui.engine.CheckAvailableAndSetTextureQuality((TextureQuality.Type)((int)slider.value));
		}
	}
}
