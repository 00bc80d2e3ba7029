/*
 * Lists the screen resolutions in an EnhancedScroller, led by one resizable-window entry, and
 * serves as the scroller's delegate. Each LateUpdate rebuilds the list when the count of distinct
 * sizes changes, re-translates the window entry's label when the language changes, and re-marks
 * the selected row whenever the screen size or fullscreen flag differs from the last values seen.
 * Picking a row applies it through Screen.SetResolution and goes back one screen. Init must supply
 * the ui first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using DrariFen.UI;

namespace DrariFen.SSS3.UI.Screens.Components.OptionsVList.SelectResolution {
	public class ResolutionsList : MonoBehaviour, IEnhancedScrollerDelegate {
		public class ResolutionData {
			public string name;
			public Resolution resolution;
			public bool windowed;
			public bool sel;
			public System.Action<ResolutionData> triggerAction;
		}
		/// <summary>
		/// Compared each frame only to re-translate the window entry's label.
		/// </summary>
		string currentLanguageCode="";

		SSS3UIControl ui;
		public EnhancedScroller enhancedScroller;
		public ResolutionCell cellPrefab;
		List<ResolutionData> data=new List<ResolutionData>();
		/// <summary>
		/// Reused across rebuilds rather than recreated, so its translated name survives a rebuild
		/// until the language changes.
		/// </summary>
		ResolutionData dataWindowed=new ResolutionData();
		bool pendingScrollPosition=true;

		/// <summary>
		/// Last size and fullscreen flag used to mark the selection. A rebuild resets them to a
		/// default Resolution so the next LateUpdate re-marks the new rows.
		/// </summary>
		Resolution currentResolution;
		bool currentFullscreen;
		bool initDone;
		void UpdateResolutions() {
			Resolution[] resolutions = Screen.resolutions;
			List<Resolution> list = new List<Resolution>();
			// Walks Screen.resolutions from the end and keeps the first entry met for each width
			// and height. For example, [1280x720@60, 1920x1080@60, 1920x1080@144] yields
			// [1920x1080@144, 1280x720@60].
			for(int i=resolutions.Length-1;i>=0;--i) {
				bool add=true;
				foreach(Resolution resolution in list) {
					if(resolution.width == resolutions[i].width && resolution.height == resolutions[i].height) {
						add=false;
						break;
					}
				}
				if(add) {
					list.Add(resolutions[i]);
				}
			}
			// data holds the window entry plus one row per kept size. A matching count counts as
			// unchanged, so no rebuild happens.
			if(data.Count == list.Count + 1) {
				return;
			}
			data.Clear();
			if(list.Count > 0) {
				dataWindowed.windowed=true;
				// The window entry takes the last kept size, which becomes the window size when
				// switching to windowed mode.
				dataWindowed.resolution=list[list.Count-1];
				dataWindowed.triggerAction=DataAction;
				data.Add(dataWindowed);
			}
			foreach(Resolution resolution in list) {
				ResolutionData d=new ResolutionData();
				d.resolution=resolution;
				d.windowed=false;
				d.name=resolution.width+" x "+resolution.height;
				d.triggerAction = DataAction;
				data.Add(d);
			}
			enhancedScroller.Delegate = this;
			enhancedScroller.ReloadData();
			currentResolution=new Resolution();
			if(enhancedScroller.ScrollRect != null && enhancedScroller.ScrollRect.content != null) {
				if(enhancedScroller.ScrollRect.content.GetComponent<Image>()==null) {
					Image c=enhancedScroller.ScrollRect.content.gameObject.AddComponent<Image>();
					c.color=new Color(0,0,0,0);
					c.raycastTarget=true;
				}
				if(enhancedScroller.ScrollRect.content.GetComponent<VerticalLayoutGroup>() != null) {
					VerticalLayoutGroup lg = enhancedScroller.ScrollRect.content.GetComponent<VerticalLayoutGroup>();
					lg.childAlignment=TextAnchor.UpperCenter;
					lg.childForceExpandWidth=false;
				}
			}
			pendingScrollPosition=true;
		}
		void OnEnable() {
			pendingScrollPosition=true;
		}
		void LateUpdate() {
			UpdateResolutions();
			if(currentLanguageCode != I2.Loc.LocalizationManager.CurrentLanguageCode) {
				currentLanguageCode = I2.Loc.LocalizationManager.CurrentLanguageCode;
				// Only the window entry has a translated name. Size rows use plain numbers such as
				// "1920 x 1080".
				dataWindowed.name=I2.Loc.LocalizationManager.GetTranslation("ui/options/system/resolution/resizableWindow");
			}
			// fullScreen is checked along with the size, so switching mode at the same size still
			// moves the mark.
			if(currentResolution.width != Screen.currentResolution.width || currentResolution.height != Screen.currentResolution.height || currentFullscreen != Screen.fullScreen) {
				UpdateResolutionSel();
			}
			if(pendingScrollPosition) {
				UpdateScrollPosition();
			}
		}
		void UpdateScrollPosition() {
			pendingScrollPosition=false;
			for(int i=0;i<data.Count;++i) {
				if(data[i].sel) {
					enhancedScroller.JumpToDataIndex(i, 0.5f, 0.5f);
					return;
				}
			}
		}

		void UpdateResolutionSel() {
				currentResolution.width=Screen.currentResolution.width;
				currentResolution.height=Screen.currentResolution.height;
				currentFullscreen=Screen.fullScreen;
			foreach(ResolutionData d in data) {
				// The window entry is selected whenever the screen is not fullscreen, whatever the
				// window size. Size rows are selected only in fullscreen at a matching width and
				// height.
				if(d.windowed) {
					d.sel = !currentFullscreen;
				}
				else {
					d.sel = currentFullscreen && d.resolution.width == currentResolution.width && d.resolution.height == currentResolution.height;
				}
			}
		}

		void DataAction(ResolutionData _data) {
			if(_data.windowed) {
				// Already windowed: nothing changes and the screen stays open.
				if(!Screen.fullScreen) {
					return;
				}
				Screen.SetResolution(_data.resolution.width, _data.resolution.height,false);
			}
			else {
				// Choosing the current fullscreen size is ignored, and the screen stays open.
				if(Screen.fullScreen && _data.resolution.width == Screen.currentResolution.width && _data.resolution.height == Screen.currentResolution.height) {
					return;
				}
				Screen.SetResolution(_data.resolution.width, _data.resolution.height,true);
			}
			// Reached only after a SetResolution call.
			ui.SetScreenBack();
		}

		public void Init(SSS3UIControl _ui) {
			if(initDone) {
				return;
			}
			initDone=true;
			ui=_ui;
		}

		#region scroller methods

		public int GetNumberOfCells(EnhancedScroller scroller) {
			return data.Count;
		}

		public float GetCellViewSize(EnhancedScroller scroller, int dataIndex) {
			// Every row uses the prefab's height, so the scroller gets fixed-size cells.
			return cellPrefab.GetComponent<RectTransform>().rect.height;
		}

		public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex) {
			ResolutionData data = this.data[dataIndex];
			ResolutionCell cellView = scroller.GetCellView(cellPrefab) as ResolutionCell;
			cellView.Set(data);
			return cellView;
		}

		#endregion

	}
}
