/*
 * Fills an EnhancedScroller with the localization manager's languages and acts as its delegate.
 * Each LateUpdate rebuilds the list when the language count changes, re-marks the selected entry
 * when the current language code differs from the last one seen, and centers the view on that
 * entry after a rebuild or enable. Picking a row starts a font preload through the
 * FontBundleLoader singleton and shows a cancellable loading popup if the preload is still
 * running. OnLoadFinish then refreshes the selection and reopens the language screen. Init must
 * supply the ui before any row is picked.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using DrariFen.UI;
using com.kleberswf.lib.core;

namespace DrariFen.SSS3.UI.Screens.Components.OptionsVList.SelectLanguage {
	public class LanguagesList : MonoBehaviour, IEnhancedScrollerDelegate {
		public class LanguageData {
			public string name;
			public bool sel;
			public System.Action<LanguageData> triggerAction;
		}
		/// <summary>
		/// Last language code marked in the list. It is cleared on rebuild so new entries get their
		/// sel flags on the same LateUpdate.
		/// </summary>
		string currentLanguageCode="";

		SSS3UIControl ui;
		public EnhancedScroller enhancedScroller;
		public LanguageCell cellPrefab;
		List<LanguageData> data=new List<LanguageData>();
		/// <summary>
		/// Set at start, after each rebuild and on enable, so the scroller jumps to the selected
		/// row once and then leaves the user's scrolling alone.
		/// </summary>
		bool pendingScrollPosition=true;
		bool initDone;

		void UpdateLanguages() {
			List<string> allLanguages = I2.Loc.LocalizationManager.GetAllLanguages(true);
			// Only the count is compared, so a change that keeps the same number of languages does
			// not rebuild the list.
			if(allLanguages.Count == data.Count) {
				return;
			}
			// Sorted so rows appear in name order, whatever order the localization manager
			// returns.
			allLanguages.Sort();
			data.Clear();
			foreach(string language in allLanguages) {
				LanguageData d=new LanguageData();
				d.name=language;
				d.triggerAction = DataAction;
				data.Add(d);
			}
			enhancedScroller.Delegate = this;
			if(data.Count > 0) {
				enhancedScroller.ReloadData();
			}
			currentLanguageCode="";
			if(enhancedScroller.ScrollRect != null && enhancedScroller.ScrollRect.content != null) {
				// A fully transparent Image that takes raycasts gives the whole content area a hit
				// target, so pointer events over gaps between cells still land on it.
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
			UpdateLanguages();
			// Runs after UpdateLanguages, so a rebuild, which clears currentLanguageCode, is
			// marked in the same frame, before the scroll jump looks for the selected row.
			if(currentLanguageCode != I2.Loc.LocalizationManager.CurrentLanguageCode) {
				UpdateLanguageSel();
			}
			if(pendingScrollPosition) {
				UpdateScrollPosition();
			}
		}
		void UpdateScrollPosition() {
			pendingScrollPosition=false;
			for(int i=0;i<data.Count;++i) {
				if(data[i].sel) {
					// Offsets of 0.5 and 0.5 center the selected row in the viewport. With no
					// selected row the flag is still cleared and no jump happens.
					enhancedScroller.JumpToDataIndex(i, 0.5f, 0.5f);
					return;
				}
			}
		}

		void UpdateLanguageSel() {
			currentLanguageCode=I2.Loc.LocalizationManager.CurrentLanguageCode;
			foreach(LanguageData d in data) {
				// The change check uses the language code, but entries are matched by display name
				// against CurrentLanguage.
				d.sel = d.name == I2.Loc.LocalizationManager.CurrentLanguage;
			}
		}

		void DataAction(LanguageData _data) {
			string newLanguage=_data.name;
			// Removing before adding keeps OnLoadFinish subscribed once, even when rows are
			// clicked repeatedly.
			Singleton<FontBundleLoader>.Instance.auto.onFinish-=OnLoadFinish;
			Singleton<FontBundleLoader>.Instance.auto.onFinish+=OnLoadFinish;
			Singleton<FontBundleLoader>.Instance.auto.PreloadAndChange(newLanguage);
			// The cancellable popup appears only when loading is still running after
			// PreloadAndChange returns. Its cancel button calls the same loader's CancelPreload.
			if(!Singleton<FontBundleLoader>.Instance.auto.loadFinished) {
				ui.SetPopup(SSS3UIScreen_Popup.Preset.LoadingWithCancel);
				ui.popup.contentLoadingWithCancel.buttonCancel.onClick+=Singleton<FontBundleLoader>.Instance.auto.CancelPreload;
			}
		}
		void OnLoadFinish() {
			Singleton<FontBundleLoader>.Instance.auto.onFinish-=OnLoadFinish;
			// Both handlers are unhooked so the next selection does not stack them.
			ui.popup.contentLoadingWithCancel.buttonCancel.onClick-=Singleton<FontBundleLoader>.Instance.auto.CancelPreload;
			// When loadFinished is false, the old selection stays, but the screen is still reset
			// below.
			if(Singleton<FontBundleLoader>.Instance.auto.loadFinished) {
				UpdateLanguageSel();
			}
			ui.optionsVList.SetContent(SSS3UIScreen_OptionsVList.ContentType.SelectLanguage);
			ui.SetScreen(ui.optionsVList);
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
			LanguageData data = this.data[dataIndex];
			// Cells come from the scroller's recycle pool and are rebound to this row's data
			// through Set.
			LanguageCell cellView = scroller.GetCellView(cellPrefab) as LanguageCell;
			cellView.Set(data);
			return cellView;
		}

		public int GetLanguagesCount() {
			return data.Count;
		}
		public LanguageData GetCurrentLanguage() {
			// Also records the current code, so the next LateUpdate skips UpdateLanguageSel for
			// this code. Returns null when no entry matches or the list is still empty.
			currentLanguageCode=I2.Loc.LocalizationManager.CurrentLanguageCode;
			foreach(LanguageData d in data) {
				if(d.name == I2.Loc.LocalizationManager.CurrentLanguage) {
					return d;
				}
			}
			return null;
		}

		#endregion

	}
}
