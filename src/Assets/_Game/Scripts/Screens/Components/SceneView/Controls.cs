/*
 * Drives the scene-view overlay. Controls wires the left-panel and time-panel buttons to screen
 * switches, and keeps the selection panel open only while the overlay is Opened and the panel
 * holds an actionable target. SelPanel turns an element target into an image or icon, a name and a
 * sub-title that match the action the engine would run on it, and clicking it hands both back to
 * the engine. Zoombar binds a slider and two hold buttons to the active orbit or look interaction.
 * Each frame it decides whether the slider drives the view or the view drives the slider.
 */
using UnityEngine;

using DG.Tweening;

using DrariFen;
using DrariFen.ImageLoaders;
using DrariFen.Stars;
using DrariFen.UI;
using DrariFen.SSS3.UI.Screens.Components.SceneView.ZoombarAddons;
using DrariFen.ViewCameraEffects;
using DrariFen.ViewAddons;

namespace DrariFen.SSS3.UI.Screens.Components.SceneView {
	/// <summary>
	/// Owns the overlay panels. Init must run before any button reacts, because the handlers are
	/// subscribed there and every handler reads ui.
	/// </summary>
	public class Controls : UITweenScreen {
		SSS3UIControl ui;
		public LeftPanel leftPanel;
		public TimePanel timePanel;
		public SelPanel selPanel;
		public Zoombar zoomBar;
		public ScreenTopics screenTopics;
		/// <summary>
		/// Stores the UI controller and passes it on to the selection panel, whose SetTarget reads
		/// ui.engine. It then subscribes each button to the screen it opens; a second call would
		/// subscribe every handler twice.
		/// </summary>
		public void Init(SSS3UIControl _ui) {
			ui = _ui;
			selPanel.Init(_ui);
			InitTweenScreen();
			// left buttons
			leftPanel.buttonView.onClick += ClickView;
			leftPanel.buttonOptions.onClick += ClickOptions;
			leftPanel.buttonFind.onClick += ClickFind;
			// top buttons
			timePanel.buttonPlay.onClick += ClickShowPlay;
			timePanel.buttonTime.onClick += ClickShowDateTime;
			timePanel.buttonGeo.onClick += ClickShowGeo;
			// sel panel
			selPanel.button.onClick += ClickSelPanel;
		}
		/// <summary>
		/// Re-checks the selection panel right after the base open, so the panel follows the
		/// overlay without waiting for LateUpdate.
		/// </summary>
		public override void TweenOpen() {
			base.TweenOpen();
			UpdateSelPanelOpen();
		}
		/// <summary>
		/// Same re-check after closing, so the selection panel closes together with the overlay.
		/// </summary>
		public override void TweenClose() {
			base.TweenClose();
			UpdateSelPanelOpen();
		}
		/// <summary>
		/// The panel opens only when the last SetTarget found an actionable target and the
		/// overlay's finalStatus is Opened; any other combination closes it.
		/// </summary>
		public void UpdateSelPanelOpen() {
			if (selPanel.validOpen && this.finalStatus == FinalStatus.Opened) {
				selPanel.panelOpener.ManualOpen(true);
			} else {
				selPanel.panelOpener.ManualClose(true);
			}
		}
		// needed to show again if panel closed for another panel
		protected override void LateUpdate() {
			UpdateSelPanelOpen();
			// The geo button is shown only in the Nightsky view preset. It is re-evaluated every
			// frame, so switching presets shows or hides it on the next frame.
			timePanel.buttonGeo.gameObject.SetActive(ui.engine.viewPresets.current == ViewPresets.Type.Nightsky);
			base.LateUpdate();
		}
		void ClickView() {
			ui.SetScreen(ui.viewSelectList);
		}
		void ClickOptions() {
			ui.SetScreen(ui.options);
		}
		void ClickFind() {
			ui.SetScreen(ui.search);
		}
		void ClickShowPlay() {
			ui.SetScreen(ui.timePlay);
		}
		void ClickShowDateTime() {
			ui.SetScreen(ui.dateTime);
		}
		void ClickShowGeo() {
			ui.SetScreen(ui.geo);
		}
		/// <summary>
		/// Runs the action chosen by the last SetTarget that got past its validity checks. Earlier
		/// returns leave target and targetActionType as they were.
		/// </summary>
		void ClickSelPanel() {
			ui.engine.ActionElementTarget(selPanel.target, selPanel.targetActionType);
		}
	}
	public class LeftPanel : MonoBehaviour {
		public UIButton buttonView;
		public UIButton buttonOptions;
		public UIButton buttonFind;
	}
	public class TimePanel : MonoBehaviour {
		public UIButton buttonPlay;
		public UIButton buttonTime;
		public UIButton buttonGeo;
	}
	public class ScreenTopics : MonoBehaviour {
	}
	/// <summary>
	/// Shows the current selection. target is the panel's own instance, rewritten by SetTarget;
	/// element, body and the star fields are derived from it and read by UpdateTopicText.
	/// </summary>
	public class SelPanel : MonoBehaviour {
		[System.NonSerialized]
		public SSS3UIControl ui;
		public Element.Target target = new Element.Target();
		public UITweenOpener panelOpener;
		public UIButton button;
		public RenderBodyImage renderBodyImage;
		public UnityEngine.UI.Image galleryImage;
		public StarGradientMapIcon starIcon;
		public GameObject renderBodyImageHolder;
		public GameObject galleryImageHolder;
		public GameObject starIconHolder;
		public GameObject spacecraftIconHolder;
		public TMPro.TextMeshProUGUI topic;	// body/star/messier name
		// subtitle topics
		public TMPro.TextMeshProUGUI topicSub_Explore;
		public TMPro.TextMeshProUGUI topicSub_Center;
		public TMPro.TextMeshProUGUI topicSub_LookAt;
		public TMPro.TextMeshProUGUI topicSub_SetTime;
		public TMPro.TextMeshProUGUI topicSub_Visit;
		public TMPro.TextMeshProUGUI topicSub_PlanetOrbit;
		public SSS3Engine.TargetActionType targetActionType;
		/// <summary>
		/// Set by SetTarget: true only for a non-empty target whose action type is not None.
		/// Controls reads it to decide whether the panel may open.
		/// </summary>
		public bool validOpen;
		Element element;
		Body body;
		bool isStar = false;
		/// <summary>
		/// -1 means no star index is known; the name lookup then falls back to starHNode.
		/// </summary>
		int starID = -1;
		GenericStarSystem.StarNodeHierarchy starHNode = null;
		public void Init(SSS3UIControl _ui) {
			ui = _ui;
		}
		public void SetTarget(Element.Target _target) {
			// The validity checks come first, so an empty or non-actionable target only closes the
			// panel and leaves the previous image and text in place.
			validOpen = _target != null && !(_target.IsEmpty());
			if (!validOpen) {
				return;
			}
			targetActionType = ui.engine.GetTargetSelPanelActionType(_target);
			validOpen = targetActionType != SSS3Engine.TargetActionType.None;
			if (!validOpen) {
				return;
			}
			// Reselecting the same target, counting a created group child, keeps the current
			// visuals. targetActionType and validOpen have still been refreshed above.
			if (target.EqualsCountingWithCreatedGroupChild(_target)) {
				return;
			}
			target.CopyFrom(_target);
			// Star state is cleared before it is derived again, since the new target may not be a
			// star.
			isStar = false;
			starID = -1;
			starHNode = null;
			element = target.GetElementOrCreatedGroupKeyElement();
			body = element != null ? element.body : null;
			// make sure only topic star key-element stays selected
			if (body != null && body.keyElementGroup != null) {
				target.SetElement(body.keyElementGroup, body.keyElementKey);
			}
			// All four holders are hidden first, so at most one is switched back on below. None is
			// shown when the target matches no case.
			renderBodyImageHolder.gameObject.SetActive(false);
			galleryImageHolder.gameObject.SetActive(false);
			starIconHolder.gameObject.SetActive(false);
			spacecraftIconHolder.gameObject.SetActive(false);
			if (element == null) {
				// With no element, only a group target inside the engine's star group is shown.
				// Its group key serves as the star index, and the star is rendered from the stored
				// target.
				if (target.GetTypeValue() == Element.Target.Type.Group) {
					ElementGroup group = target.GetElementGroup();
					int index = target.GetElementGroupKey();
					if (group == ui.engine.view.elementsAll.starsGroup) {
						isStar = true;
						starID = index;
						starHNode = ui.engine.view.elementsAll.starsGroup.genericStarSystem.FindHNode(starID);
						renderBodyImage.target.CopyFrom(target);
						renderBodyImageHolder.gameObject.SetActive(true);
					}
				}
			} else {
				if (body != null) {
					// For a star body the key-element key becomes the star index, and
					// UpdateTopicText prefers that index over the node found here.
					if (body.type == Body.BodyType.Star) {
						isStar = true;
						starID = body.keyElementKey;
						starHNode = ui.engine.view.elementsAll.starsGroup.genericStarSystem.FindHNode(body);
					}
					// Spacecraft get a fixed icon. Every other body, stars included, is rendered
					// from the element's own target.
					if (body.type == Body.BodyType.Spacecraft) {
						spacecraftIconHolder.gameObject.SetActive(true);
					} else {
						renderBodyImage.target.CopyFrom(element.selfTarget);
						renderBodyImageHolder.gameObject.SetActive(true);
					}
				} else if (element.dso != null && element.dso.messier != null) {
					Messier.Instance.Load(element.dso.messier.messierID, galleryImage);
					galleryImageHolder.gameObject.SetActive(true);
				}
			}
			// set sub-topic
			TMPro.TextMeshProUGUI subTopic = null;
			// Info and InfoAndVisit share the Explore sub-title. An action type not listed leaves
			// subTopic null, which hides every sub-title below.
			switch (targetActionType) {
				case SSS3Engine.TargetActionType.Info:
				case SSS3Engine.TargetActionType.InfoAndVisit:
					subTopic = topicSub_Explore;
					break;
				case SSS3Engine.TargetActionType.Center:
					subTopic = topicSub_Center;
					break;
				case SSS3Engine.TargetActionType.LookAt:
					subTopic = topicSub_LookAt;
					break;
				case SSS3Engine.TargetActionType.SetTime:
					subTopic = topicSub_SetTime;
					break;
				case SSS3Engine.TargetActionType.Visit:
					subTopic = topicSub_Visit;
					break;
			}
			// Each label is compared with the chosen one, so only the matching sub-title stays
			// visible.
			topicSub_Explore.gameObject.SetActive(subTopic == topicSub_Explore);
			topicSub_Center.gameObject.SetActive(subTopic == topicSub_Center);
			topicSub_LookAt.gameObject.SetActive(subTopic == topicSub_LookAt);
			topicSub_SetTime.gameObject.SetActive(subTopic == topicSub_SetTime);
			topicSub_PlanetOrbit.gameObject.SetActive(subTopic == topicSub_PlanetOrbit);
			topicSub_Visit.gameObject.SetActive(subTopic == topicSub_Visit);
			// set topic
			UpdateTopicText();
		}
		/// <summary>
		/// Only star names are refreshed per frame, since their combined name depends on distance;
		/// other topics change only through SetTarget.
		/// </summary>
		void LateUpdate() {
			// update topic text even if same target (ie; REALTIME)
			if (isStar) {
				UpdateTopicText();
			}
		}
		/// <summary>
		/// Picks the star name by index when known, else by hierarchy node. Otherwise it uses the
		/// body's localized name or the Messier object's combined name, and for anything else it
		/// clears the text.
		/// </summary>
		void UpdateTopicText() {
			string txt = "";
			if (isStar) {
				if (starID != -1) {
					txt = ui.engine.view.elementsAll.starsGroup.stars.data.GetStarNameCombinedBasedOnDistance(starID);
				} else if (starHNode != null) {
					txt = ui.engine.view.elementsAll.starsGroup.stars.data.GetStarNameCombinedBasedOnDistance(starHNode);
				}
			} else if (element != null) {
				if (element.body != null) {
					txt = element.body.GetLocalizedName();
				} else if (element.dso != null && element.dso.messier != null) {
					txt = element.dso.messier.GetLocalizedNameCombined();
				}
			}
			topic.text = txt;
		}
	}
	/// <summary>
	/// The slider means a log-distance offset for orbit and an absolute field of view for look.
	/// interactActive records which of the two it serves and is re-chosen every LateUpdate.
	/// </summary>
	public class Zoombar : MonoBehaviour {
		public PointerEvents pointerEvents;
		public UIButton buttonTop;
		public UIButton buttonBottom;
		public UIButton sliderHandle;
		public UnityEngine.UI.Slider slider;
		public ZoombarTopics topics;
		public ViewInteractOrbit interactOrbit;
		public ViewInteractLook interactLook;
		public ViewInteract interactActive;
		/// <summary>
		/// dragging is true while any of the three pointer flags below is set. While it is true,
		/// the slider drives the view instead of the reverse.
		/// </summary>
		bool dragging;
		bool sliderHandleDown;
		bool sliderDown;
		bool sliderDrag;
		bool buttonTopDown;
		float buttonTopDownTime;
		bool buttonBottomDown;
		float buttonBottomDownTime;
		/// <summary>
		/// The orbit slider spans ±0.25 in log distance. Holding a button moves log distance at 5
		/// per second or FOV at 250 per second, and the same per-second value is also passed as the
		/// second argument.
		/// </summary>
		const float SliderDistLogMax = 0.25f;
		const float ButtonDistLogDelta = 1;
		const float ButtonDistLogMaxPS = 5;
		const float ButtonFOVMaxPS = 250;
		void Awake() {
			sliderHandle.down.onChange += OnSliderHandleDownChange;
		}
		/// <summary>
		/// dir is -1 for the top button and 1 for the bottom. The step scales with frame time: at
		/// 60 fps an orbit step is 5/60 ≈ 0.083 log units and a look step 250/60 ≈ 4.2 FOV units.
		/// </summary>
		void ButtonTBAutoIncrease(int dir) {
			if (interactActive == interactOrbit) {
				interactOrbit.SetManualDistLogRemain(ButtonDistLogMaxPS * Time.deltaTime * dir, ButtonDistLogMaxPS);
			} else if (interactActive == interactLook) {
				interactLook.SetManualFOVRemain(ButtonFOVMaxPS * Time.deltaTime * dir, ButtonFOVMaxPS);
			}
		}
		void OnSliderHandleDownChange() {
			sliderHandleDown = sliderHandle.down.v;
			UpdateDragging();
		}
		public void OnSliderBeginDrag() {
			sliderDrag = true;
			UpdateDragging();
		}
		public void OnSliderEndDrag() {
			sliderDrag = false;
			UpdateDragging();
		}
		public void OnSliderPointerDown() {
			sliderDown = true;
			UpdateDragging();
		}
		public void OnSliderPointerUp() {
			sliderDown = false;
			UpdateDragging();
		}
		/// <summary>
		/// Combines the three pointer sources, so dragging stays on until every one of them has
		/// been released.
		/// </summary>
		void UpdateDragging() {
			dragging = sliderHandleDown || sliderDown || sliderDrag;
		}
		void LateUpdate() {
			// clear up pointer triggers if dragging ended while not over bar
			if (dragging && !(pointerEvents.down)) {
				// All flags are reset together; if any one stayed set, the slider would keep
				// driving the view after the press ended.
				sliderHandleDown = false;
				sliderDown = false;
				sliderDrag = false;
				dragging = false;
			}
			// increase dist/fov from press and hold of top/bottom buttons
			if (buttonTop.down.v && !buttonTopDown) {
				buttonTopDown = true;
				buttonTopDownTime = Time.time;
			} else if (!(buttonTop.down.v) && buttonTopDown) {
				buttonTopDown = false;
			}
			if (buttonTop.down.v) {
				ButtonTBAutoIncrease(-1);
			}
			if (buttonBottom.down.v && !(buttonBottomDown)) {
				buttonBottomDown = true;
				buttonBottomDownTime = Time.time;
			} else if (!(buttonBottom.down.v) && buttonBottomDown) {
				buttonBottomDown = false;
			}
			if (buttonBottom.down.v) {
				ButtonTBAutoIncrease(1);
			}
			// find active (orbit takes priority for overlapping views like LookAt)
			ViewInteract interactActiveNew = null;
			// Stays null when neither interaction is active and enabled; the slider then neither
			// drives nor follows a view.
			if (interactOrbit != null && interactOrbit.isActiveAndEnabled) {
				interactActiveNew = interactOrbit;
			} else if (interactLook != null && interactLook.isActiveAndEnabled) {
				interactActiveNew = interactLook;
			}
			// do shift in slider for view switching
			if (interactActive != interactActiveNew) {
				// On a switch the slider range is redefined. Orbit gets the fixed ±0.25 offset
				// window, and look gets the interaction's FOV limits with numbered topics. Topics
				// are cleared first so the previous mode's labels are removed.
				interactActive = interactActiveNew;
				topics.ClearItems();
				if (interactActive == interactOrbit) {
					slider.minValue = -SliderDistLogMax;
					slider.maxValue = SliderDistLogMax;
				} else if (interactActive == interactLook) {
					slider.minValue = interactLook.fovMin;
					slider.maxValue = interactLook.fovMax;
					topics.SetTypeFOVNumbers(interactLook.fovMin, interactLook.fovMax);
				}
			}
			// update slider value or active from active view
			if (interactActive != null) {
				if (dragging) {
					UpdateViewInteractFromSlider();
				} else {
					UpdateSliderFromViewInteract();
				}
			}
			// update slider topic
			if (interactActive == interactOrbit) {
				topics.SetTypeDistanceTopic(interactOrbit.distFromSurface);
			}
			// Slider position as a 0–1 fraction: a value of 0.1 in the orbit range -0.25..0.25
			// gives 0.35 / 0.5 = 0.7.
			topics.UpdateSliderPercent((slider.value - slider.minValue) / (slider.maxValue - slider.minValue));
		}
		void UpdateViewInteractFromSlider() {
			if (interactActive == interactOrbit) {
				// For orbit, the slider value is handed over directly as the remaining
				// log-distance change, with -1 as the second argument.
				interactOrbit.SetManualDistLogRemain(slider.value, -1f);
			} else if (interactActive == interactLook) {
				// FOVRemain is to be added to FOV as intended so add diff between slider value and current FOV
				interactLook.SetManualFOVRemain(slider.value - interactLook.view.camera.fov);
			}
		}
		/// <summary>
		/// While a hold button is down, the orbit slider is pinned to the end it moves toward;
		/// otherwise it shows the remaining log-distance change. For look, the slider is reset to
		/// the current FOV only when it differs by more than 0.1 from the FOV plus the pending
		/// change; within that tolerance it keeps its value.
		/// </summary>
		void UpdateSliderFromViewInteract() {
			if (interactActive == interactOrbit) {
				if (buttonTopDown) {
					slider.value = slider.minValue;
				} else if (buttonBottomDown) {
					slider.value = slider.maxValue;
				} else {
					slider.value = interactOrbit.GetDistLogRemain();
				}
			} else if (interactActive == interactLook) {
				float curFOV = interactLook.view.camera.fov;
				float curSliderFOV = interactLook.view.camera.fov + interactLook.GetFOVRemain();
				if (Mathf.Abs(slider.value - curSliderFOV) > 0.1f) {
					slider.value = curFOV;
				}
			}
		}
	}
}
