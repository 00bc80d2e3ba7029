/*
 * Base class for VR UI screens on top of UITweenScreen. Init stores the VRUIControl and prepares
 * tweening, and ActionClose steps back one screen. Each time the screen is enabled, its
 * ScrollRects are pushed to the top on that frame and the next two.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace DrariFen.VR.UI.Screens {

	public class VRUIScreen : DrariFen.UI.UITweenScreen {

		//===================================== Screen content ==============

		[NonSerialized] public VRUIControl ui;
		public float backgroundOpacity;
		public bool enableBackOnBackgroundClick;

		//===================================== Init ======================

		public virtual void Init(VRUIControl _ui) {
			ui = _ui;
			InitTweenScreen();
			scrollRects = GetComponentsInChildren<ScrollRect>();
		}
		
		//===================================== Handle Input =====================================================



		//-------------------------------------- Actions -------------------------

		public virtual void ActionClose() {
			ui.SetScreenBack();
		}

		//------------------------------------ Init UI Function -----------------------------------

		private int enableFrame = -1;

		private void OnEnable() {
			enableFrame = Time.frameCount;
			ScrollChildsToTop();
		}

		protected override void LateUpdate() {
			base.LateUpdate();
			// Repeats the reset just after enabling; for example, a screen enabled on frame 100 is
			// reset on frames 100 to 102.
			if (Time.frameCount <= enableFrame + 2) ScrollChildsToTop();
		}
		
		//---------- Fix scroll related to Unity UI ScrollRect ------------

		private ScrollRect[] scrollRects;

		private void ScrollChildsToTop() {
			// OnEnable can run before Init has filled scrollRects, so an empty or null array is
			// skipped.
			if (scrollRects == null || scrollRects.Length == 0) return;
			foreach (var scrollRect in scrollRects) {
				scrollRect.verticalNormalizedPosition = 1f;
			}
		}


		

	}

}
