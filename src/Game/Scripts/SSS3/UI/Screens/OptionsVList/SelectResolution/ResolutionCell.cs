/*
 * One row of the resolution list. Set binds a ResolutionData and names the object after it. Each
 * LateUpdate copies the entry's selection and label onto the button and the text. A click forwards
 * the entry to its triggerAction.
 */
using UnityEngine;
using TMPro;
using EnhancedUI.EnhancedScroller;
using DrariFen.UI;

namespace DrariFen.SSS3.UI.Screens.Components.OptionsVList.SelectResolution {
	[RequireComponent(typeof(UIButton))]
	public class ResolutionCell : EnhancedScrollerCellView {
		public TextMeshProUGUI field;
		public ResolutionsList.ResolutionData data;
		UIButton button;
		void Awake() {
			if(button == null) button=GetComponent<UIButton>();
			button.onClick += OnClick;
		}
		void OnDisable() {
			// Renamed on disable so a recycled cell no longer carries the name of its last
			// resolution.
			name="EmptyCell";
		}
		void OnClick() {
			if(data != null && data.triggerAction != null) {
				data.triggerAction(data);
			}
		}
		public void Set(ResolutionsList.ResolutionData _data) {
			data=_data;
			// The window entry becomes Cell_Windowed. A 1920 by 1080 entry becomes Cell_1920x1080.
			gameObject.name="Cell_"+(data.windowed ? "Windowed" : (data.resolution.width+"x"+data.resolution.height));
		}
		void LateUpdate() {
			if(data == null) {
				return;
			}
			if(button == null) button=GetComponent<UIButton>();
			button.sel.v=data.sel;
			field.text=data.name;
		}

	}
}
