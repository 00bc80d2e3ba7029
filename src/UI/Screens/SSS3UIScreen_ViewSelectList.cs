/*
 * Drives the view selection screen, which switches between a menu of view presets and sub-lists of
 * planets, stars or Messier objects, then applies the chosen preset and returns to the previous
 * screen. The current mode lives in contentType. SetContentType activates exactly the list that
 * matches the mode and hands the optional target to that list. Back steps from a sub-list to the
 * menu before closing, and disabling the screen resets the mode to None so the next enable opens
 * on the menu. The same file also holds two layout helpers that limit a RectTransform's size
 * against its parent on every frame, one through an AspectRatioFitter and one directly.
 */
using System;
using System.Linq;
using UnityEngine;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine.UI;
using DrariFen.Stars;
using DrariFen.UI;
using DrariFen.ImageLoaders;

namespace DrariFen.SSS3.UI.Screens
{
    public class SSS3UIScreen_ViewSelectList : SSS3UIScreen
    {
        public DrariFen.View view;
        public ViewPresets viewPresets;
        public DrariFen.SSS3.UI.Screens.Components.ViewSelectList.ViewsList viewsList;
        public DrariFen.SSS3.UI.Screens.Components.ViewSelectList.PlanetsList planetsList;
        public DrariFen.SSS3.UI.Screens.Components.StarSelectList.StarList starList;
        public DrariFen.SSS3.UI.Screens.Components.MessierSelectList.MessierList messierList;
        public UIButton buttonBack;

        public enum ContentType {None, SelectView, SelectPlanetExplore, SelectPlanetSystem, SelectStarExplore, SelectMessierObject}

        private ContentType contentType;

        public override string GetScreenID()
        {
            return "ViewSelectList";
        }

        public override string GetSubScreenID()
        {
            // The enum name doubles as the sub-screen ID, so renaming an enum value changes that
            // ID.
            return contentType.ToString();
        }

        public override void Init(SSS3UIControl ui)
        {
            base.Init(ui);
            // These handlers are added and never removed, so each extra Init call would subscribe
            // them again.
            buttonBack.onClick += ClickBack;
            viewsList.buttonSolarSystem.onClick += ClickView_SolarSystem;
            viewsList.buttonNightsky.onClick += ClickView_Nightsky;
            viewsList.buttonPlanetExplore.onClick += ClickView_PlanetExplore;
            viewsList.buttonPlanetSystem.onClick += ClickView_PlanetSystem;
            viewsList.buttonStarExplore.onClick += ClickView_StarExplore;
            viewsList.buttonNearStars.onClick += ClickView_NearStars;
            viewsList.buttonMessier.onClick += ClickView_MessierObjects;
            viewsList.buttonIntro.onClick += ClickView_Intro;
            planetsList.Init(view, ClickTarget_PlanetExplore, ClickTarget_PlanetSystem);
            SetContentType(ContentType.SelectView, null);
        }

        private void UIBackAndCloseImmediate()
        {
            gameObject.SetActive(false);
            ui.SetScreenBack();
        }

        private void ClickBack()
        {
            // From any sub-list, Back returns to the menu instead of closing the screen.
            if (contentType != ContentType.SelectView)
            {
                SetContentType(ContentType.SelectView);
                return;
            }
            ActionClose();
        }

        private void OnDisable()
        {
            // Resetting to None hides every list. OnEnable can then tell a fresh opening from one
            // where SetContentType already chose a mode while the screen was inactive.
            SetContentType(ContentType.None);
        }

        private void OnEnable()
        {
            // Keeps a mode chosen before activation, such as a star list opened with a target, and
            // only defaults to the menu otherwise.
            if (contentType == ContentType.None)
            {
                SetContentType(ContentType.SelectView);
            }
        }

        private void ClickView_SolarSystem()
        {
            // Presets that need no target apply at once and leave the screen.
            viewPresets.SetPreset(ViewPresets.Type.SolarSystem);
            ui.SetScreenBack();
        }

        private void ClickView_Nightsky()
        {
            viewPresets.SetPreset(ViewPresets.Type.Nightsky);
            ui.SetScreenBack();
        }

        private void ClickView_PlanetExplore()
        {
            SetContentType(ContentType.SelectPlanetExplore);
        }

        private void ClickView_PlanetSystem()
        {
            SetContentType(ContentType.SelectPlanetSystem);
        }

        private void ClickView_StarExplore()
        {
            SetContentType(ContentType.SelectStarExplore);
        }

        private void ClickView_NearStars()
        {
            viewPresets.SetPreset(ViewPresets.Type.NearStars);
            ui.SetScreenBack();
        }

        private void ClickView_MessierObjects()
        {
            SetContentType(ContentType.SelectMessierObject);
        }

        private void ClickView_Intro()
        {
            // Starts the intro without leaving this screen.
            ui.engine.intro.SetActiveAndBegin();
        }

        private void ClickTarget_PlanetExplore(Element.Target target)
        {
            viewPresets.SetPreset(ViewPresets.Type.PlanetOrbit, target);
            ui.SetScreenBack();
        }

        private void ClickTarget_PlanetSystem(Element.Target target)
        {
            viewPresets.SetPreset(ViewPresets.Type.PlanetSystem, target);
            ui.SetScreenBack();
        }

        public void SetContentType(ContentType _contentType, Element.Target contentTarget = null)
        {
            contentType = _contentType;
            // Each list is active only in its own mode, and None leaves all four hidden.
            viewsList.gameObject.SetActive(contentType == ContentType.SelectView);
            planetsList.gameObject.SetActive(contentType == ContentType.SelectPlanetExplore || contentType == ContentType.SelectPlanetSystem);
            messierList.gameObject.SetActive(contentType == ContentType.SelectMessierObject);
            starList.gameObject.SetActive(contentType == ContentType.SelectStarExplore);
            // The lists are activated before this switch, so when the screen is active their
            // OnEnable handlers run first. MessierList's OnEnable queues the current selection,
            // and the explicit target passed below then replaces it. The menu modes and
            // SelectPlanetSystem ignore contentTarget.
            switch (contentType)
            {
                default: break;
                case ContentType.SelectPlanetExplore: planetsList.CreateContentPlanetExplore(contentTarget); break;
                case ContentType.SelectPlanetSystem: planetsList.CreateContentPlanetSystem(); break;
                case ContentType.SelectMessierObject: messierList.SelectMessierFromTarget(contentTarget); break;
                case ContentType.SelectStarExplore: starList.SelectStarFromTarget(contentTarget); break;
            }
        }
    }
}

namespace DrariFen.SSS3.UI.Screens
{
	/// <summary>
	/// Aspect ratio fitter advanced.
	/// 
	/// This script based on Unity UGUI UI.AspectRatioFitter
	/// </summary>
	[ExecuteInEditMode]
	[RequireComponent(typeof (AspectRatioFitter))]
	public class UIAspectRatioFitterAdvanced : MonoBehaviour
	{
		/// <summary>
		/// Caps the area an AspectRatioFitter fills to maxSize while keeping the fitter's ratio.
		/// The components below are fetched lazily and cached, and parentRectTransform assumes the
		/// object has a parent.
		/// </summary>
		private AspectRatioFitter _aspectRatioFitter;

		public AspectRatioFitter aspectRatioFitter {
			get {
				if (this._aspectRatioFitter == null) {
					this._aspectRatioFitter = this.GetComponent<AspectRatioFitter> ();
				}
				return this._aspectRatioFitter;
			}
		}

		private RectTransform _rectTransform;

		public RectTransform rectTransform {
			get {
				if (this._rectTransform == null) {
					this._rectTransform = this.GetComponent<RectTransform> ();
				}
				return this._rectTransform;
			}
		}

		private RectTransform _parentRectTransform;

		public RectTransform parentRectTransform {
			get {
				if (this._parentRectTransform == null) {
					this._parentRectTransform = this.transform.parent.GetComponent<RectTransform>();
				}
				return this._parentRectTransform;
			}
		}

		/// <summary>
		/// Caps in the same units as the parent rect size, applied only on axes whose enable flag
		/// is set. These fields are hidden from the default inspector.
		/// </summary>
		[HideInInspector] public Vector2 maxSize = Vector2.zero;

		[HideInInspector] public bool enableMaxWidth = false;

		[HideInInspector] public bool enableMaxHeight = false;

		private Vector2 parentSize {
			get {
				return this.parentRectTransform.rect.size;
			}
		}

		void Update()
		{
			if (this.enableMaxWidth == false && this.enableMaxHeight == false) {
				// 沒致能任何強制最大寬高時就使用 Unity 的預設 AspectRatioFitter
				this.aspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.FitInParent;
				return;
			}
			// Axes without a cap take the parent's size, so they never limit anything.
			Vector2 currentParentSize = this.parentSize;
			Vector2 maxAvailableSize = new Vector2 (
				this.enableMaxWidth ? this.maxSize.x : currentParentSize.x,
				this.enableMaxHeight ? this.maxSize.y : currentParentSize.y);
			if (currentParentSize.x <= maxAvailableSize.x &&
			    currentParentSize.y <= maxAvailableSize.y) {
				// 原版尺寸小於強制限制尺寸就使用 Unity 的預設 AspectRatioFitter
				this.aspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.FitInParent;
				return;
			}

			// 最大可顯示尺寸
			if (maxAvailableSize.x / maxAvailableSize.y > this.aspectRatioFitter.aspectRatio) {
				// A box wider than the target ratio keeps its height and narrows its width to
				// match the ratio.
				maxAvailableSize.x = maxAvailableSize.y * this.aspectRatioFitter.aspectRatio;
			} else {
				// Example: a 2000 x 1000 parent with only a 1200 width cap and ratio 1.5 gives a
				// 1200 x 1000 box. Its ratio of 1.2 is not above 1.5, so its height becomes 1200 /
				// 1.5 = 800.
				maxAvailableSize.y = maxAvailableSize.x / this.aspectRatioFitter.aspectRatio;
			}

			// Continuing the example, the parent's ratio of 2 is above 1.5, so width drives the
			// size. Insets of (2000 - 1200) / 2 = 400 on each side leave a width of 1200, and the
			// fitter derives a height of 800 from it.
			if (currentParentSize.x / currentParentSize.y > this.aspectRatioFitter.aspectRatio) {
				// 寬度會被裁切
				this.aspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.WidthControlsHeight;
				float xOffset = (currentParentSize.x - maxAvailableSize.x) / 2.0f;
				this.rectTransform.anchorMin = Vector2.zero;
				this.rectTransform.anchorMax = Vector2.one;
				// Stretching to full anchors and insetting both sides equally keeps the rect
				// centred in the parent.
				this.rectTransform.offsetMin = new Vector2 (xOffset, 0.0f);
				this.rectTransform.offsetMax = new Vector2 (-xOffset, 0.0f);
				this.rectTransform.anchoredPosition = Vector2.zero;
			} else {
				// 高度會被裁切
				this.aspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.HeightControlsWidth;
				// The same approach for a parent no wider than the ratio: equal top and bottom
				// insets, with the fitter deriving the width from the height.
				float yOffset = (currentParentSize.y - maxAvailableSize.y) / 2.0f;
				this.rectTransform.anchorMin = Vector2.zero;
				this.rectTransform.anchorMax = Vector2.one;
				this.rectTransform.offsetMin = new Vector2 (0.0f, yOffset);
				this.rectTransform.offsetMax = new Vector2 (0.0f, -yOffset);
				this.rectTransform.anchoredPosition = Vector2.zero;
			}
		}
	}
}

namespace DrariFen.SSS3.UI.Screens
{
    /// <summary>
    /// Clamps this RectTransform's width and/or height to the smaller of the parent's size and a
    /// fixed maximum, on every frame and also in the editor.
    /// </summary>
    [ExecuteInEditMode]
    public class UIMaxSizeControl : MonoBehaviour
    {
        private RectTransform _rectTransform;

        public RectTransform rectTransform {
            get {
                if (this._rectTransform == null) {
                    this._rectTransform = this.GetComponent<RectTransform> ();
                }
                return this._rectTransform;
            }
        }

        private RectTransform _parentRectTransform;

        public RectTransform parentRectTransform {
            get {
                if (this._parentRectTransform == null) {
                    this._parentRectTransform = this.transform.parent.GetComponent<RectTransform>();
                }
                return this._parentRectTransform;
            }
        }

        [HideInInspector] public bool enableControlWidth = false;

        [HideInInspector] public bool enableControlHeight = false;

        /// <summary>
        /// Maximums are read only for enabled axes. A value of 0 on an enabled axis gives that axis
        /// zero size.
        /// </summary>
        [HideInInspector] public float maxWidth = 0f;

        [HideInInspector] public float maxHeight = 0f;

        void Update()
        {
            this.UpdateMaxSize();
        }

        public void UpdateMaxSize()
        {
            // With both flags off, the rect is left untouched.
            if (this.enableControlWidth == false && this.enableControlHeight == false) return;
            if (this.enableControlWidth)
            {
                // Example: a parent width of 1500 with maxWidth 1000 gives 1000, while an 800-wide
                // parent gives 800.
                this.rectTransform.SetSizeWithCurrentAnchors(
                    RectTransform.Axis.Horizontal, 
                    Mathf.Min(this.parentRectTransform.rect.size.x, this.maxWidth));
            }
            if (this.enableControlHeight)
            {
                this.rectTransform.SetSizeWithCurrentAnchors (
                    RectTransform.Axis.Vertical, 
                    Mathf.Min(this.parentRectTransform.rect.size.y, this.maxHeight));
            }
        }
    }
}
