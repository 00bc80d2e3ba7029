/*
 * A side panel menu whose whole open/close state is one number, openedPercent, running from 0
 * (closed) through shortcutOpenedPercent (partly shown) to 1 (fully open). SetPositionType chooses
 * the target percent and tweens it with DOTween. UpdateTweenStatus then turns that percent into
 * the base screen's tween status, the panel's slide offset, its alpha and interactivity, and the
 * object's active state. SetTarget sorts the selected element into a planet-like body, a Messier
 * object or a star, shows the matching buttons and picks a content panel through SetContent, which
 * swaps the scroll view's content. Init must run first, because it stores the UI control that
 * every click handler and per-frame refresh reads.
 */
using DG.Tweening;
using DrariFen.Stars;
using DrariFen.UI;
using DrariFen.SSS3.UI.Screens.Components.SceneView.PlanetMenuAddons;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DrariFen.SSS3.UI.Screens.Components.SceneView
{
	/// <summary>
	/// Overrides the UITweenScreen open, close, finish and status hooks, so the status it reports
	/// comes from openedPercent and positionType.
	/// </summary>
	public class PlanetMenu : UITweenScreen
	{
		private SSS3UIControl ui;

		/// <summary>
		/// UpdateTweenStatus moves this panel along x and fades it. A CanvasGroup is added to it on
		/// the first update if it has none.
		/// </summary>
		public RectTransform panel;

		/// <summary>
		/// Stepped with Frame on every status update and finished in TweenFinish. TweenOpenShort
		/// replays it from closed to open.
		/// </summary>
		public UITweenOpener shortOpener;

		/// <summary>
		/// The requested position. While a tween runs, openedPercent still lags behind it.
		/// </summary>
		public PositionType positionType = PositionType.Closed;

		/// <summary>
		/// Filled lazily from the parent Canvas's worldCamera the first time the right-corner
		/// position is asked for.
		/// </summary>
		private Camera cameraUI;

		/// <summary>
		/// Reused buffer for GetWorldCorners, so each position query does not allocate a new array.
		/// </summary>
		private Vector3[] panelCorners = new Vector3[4];

		/// <summary>
		/// The tween currently writing openedPercent. It is killed before any new tween starts or
		/// any value is snapped, so two writers never compete.
		/// </summary>
		private Tweener tweenOpenedPercent;
		
		/// <summary>
		/// The last non-closed position. TweenOpen returns to it, so a menu closed from Shortcut
		/// reopens at Shortcut.
		/// </summary>
		private PositionType openedTypeLast = PositionType.Opened;
		
		private float openedPercent = 0f;
		/// <summary>
		/// Starts at -1, a value openedPercent never takes here, so the first unforced status
		/// update always does its visual work.
		/// </summary>
		private float openedPercentLast = -1f;

		/// <summary>
		/// Percent used for the Shortcut position and also the divisor for alpha, so it must stay
		/// above zero. With 0.1, a percent of 0.05 gives alpha 0.5.
		/// </summary>
		public float shortcutOpenedPercent = 0.1f;

		/// <summary>
		/// SetContent replaces its content with whichever content panel is active.
		/// </summary>
		public ScrollRect scrollRect;
		public Scrollbar scrollbar;
		/// <summary>
		/// The up and down buttons show only while the scrollbar is active and the view is not near
		/// that end. Holding one adds velocity in LateUpdate.
		/// </summary>
		public UIButton scrollButtonUp;
		public UIButton scrollButtonDown;
		
		public UIButton buttonClose;

		/// <summary>
		/// Header for planet-like bodies and stars. Its button returns from a sub-panel to the
		/// planet menu.
		/// </summary>
		public TitleButtonPlanet titlePlanet;
		/// <summary>
		/// Header for Messier objects. Its side buttons step through Messier numbers, and its
		/// centre button opens the selection list.
		/// </summary>
		public TitleButtonMessier titleMessier;

		/// <summary>
		/// The five content panels. SetContent keeps at most one of them active.
		/// </summary>
		public ContentPlanetMenu contentPlanetMenu;
		public ContentPlanetEncyclopedia contentPlanetEncyclopedia;
		public ContentPlanetStructure contentPlanetStructure;
		public ContentMessier contentMessier;
		public ContentStarEncyclopedia contentStarEncyclopedia;

		/// <summary>
		/// Each duration covers the full 0-to-1 range and is scaled by the distance actually
		/// travelled. Going from 0 to 1 takes 1 s, but going from 0.9 to 1 would take 0.1 s, which
		/// is raised to tweenDurationMin (0.3 s).
		/// </summary>
		public float tweenDurationOpen = 1f;
		public float tweenDurationClose = 1f;
		public float tweenDurationMin = 0.3f;
		public Ease easeOpen = Ease.OutSine;
		public Ease easeClose = Ease.OutSine;
		/// <summary>
		/// Used when shrinking to a non-closed position, such as from 1 down to Shortcut.
		/// </summary>
		public Ease easeCloseToShortcut = Ease.OutSine;
		
		/// <summary>
		/// Names the visible content panel. Its ToString text also serves as the sub-screen ID.
		/// </summary>
		public enum ContentType
		{
			None				= 0,
			PlanetMenu			= 1,
			PlanetEncyclopedia	= 2,
			PlanetStructure		= 3,
			Messier				= 4,
			StarEncyclopedia	= 5,
		}

		public enum PositionType
		{
			Opened		= 0,
			Closed		= 1,
			Shortcut	= 2,
		}

		[System.NonSerialized]
		public ContentType contentType = ContentType.None;
		
		/// <summary>
		/// Mirrors contentType == PlanetStructure and is refreshed on every content change.
		/// </summary>
		public bool isPlanetStructure = false;

		[System.NonSerialized]
		public Element.Target target = new Element.Target();
		/// <summary>
		/// Classification flags recomputed on every accepted SetTarget. A starID of -1 means the
		/// target is not a star, and 0 is treated as the sun.
		/// </summary>
		private bool isBody = false;
		private bool isPlanetMoonDwarfSun = false;
		private bool isMoon = false;
		private bool hasMoons = false;
		private bool isStar = false;
		private bool isSun = false;
		private int starID = -1;
		private Stars.StarsGroup starsGroup = null;
		private bool isMessier = false;

		public string GetSubScreenID()
		{
			return contentType.ToString();
		}

		/// <summary>
		/// Resets to fully closed and forces an update. Because the update is forced, the closed
		/// branch does not return early, so the panel is still positioned and faded and the object
		/// ends up active. The short opener is then opened without a tween.
		/// </summary>
		public override void InitTweenScreen()
		{
			base.InitTweenScreen();
			this.openedPercent = 0f;
			this.UpdateTweenStatus(true);
			
			this.shortOpener.ManualOpen(false);
		}

		/// <summary>
		/// Only a closed menu changes position, and it tweens back to openedTypeLast. An already
		/// open menu just refreshes its status.
		/// </summary>
		public override void TweenOpen()
		{
			if(this.positionType == PositionType.Closed)
			{
				SetPositionType(this.openedTypeLast, true);
			}
			this.UpdateTweenStatus();
		}

		public override void TweenClose()
		{
			if(this.positionType != PositionType.Closed)
			{
				SetPositionType(PositionType.Closed, true);
			}
			this.UpdateTweenStatus();
		}

		/// <summary>
		/// Jumps to fully open with no tween, then restarts the short opener by closing and
		/// reopening it.
		/// </summary>
		public void TweenOpenShort()
		{
			SetPositionType(PositionType.Opened, false);

			this.UpdateTweenStatus();

			if(this.shortOpener != null)
			{
				this.shortOpener.ManualClose(false);
				this.shortOpener.ManualOpen(true);
			}
		}

		/// <summary>
		/// Toggles between Opened and Shortcut with a tween. It does nothing while Closed.
		/// </summary>
		public void SwitchOpenedPositionType()
		{
			switch(positionType)
			{
				case PositionType.Opened:
					SetPositionType(PositionType.Shortcut, true);
					break;
				case PositionType.Shortcut:
					SetPositionType(PositionType.Opened, true);
					break;
			}
		}

		/// <summary>
		/// Maps the position to a percent (Closed 0, Opened 1, Shortcut shortcutOpenedPercent). If
		/// the percent is already there, or no tween is wanted, it snaps. If the same position is
		/// requested again while tweening, it leaves the running tween alone. Otherwise it starts a
		/// new tween sized by distance.
		/// </summary>
		public void SetPositionType(PositionType _positionType, bool _tween)
		{
			float posOpenedPercentTarget = 0f;

			switch(_positionType)
			{
				case PositionType.Closed:
					posOpenedPercentTarget = 0f;
					break;
				case PositionType.Opened:
					posOpenedPercentTarget = 1f;
					break;
				case PositionType.Shortcut:
					posOpenedPercentTarget = this.shortcutOpenedPercent;
					break;
			}

			// Closing never overwrites the remembered open position, so TweenOpen can restore it.
			if(_positionType != PositionType.Closed)
			{
				this.openedTypeLast = _positionType;
			}

			// Exact float comparison: a value reached by a finished tween or by a snap compares
			// equal here.
			if(openedPercent == posOpenedPercentTarget)
			{
				if(this.tweenOpenedPercent != null)
				{
					this.tweenOpenedPercent.Kill();
					this.tweenOpenedPercent = null;
				}
				this.positionType = _positionType;
			}
			else if(!_tween)
			{
				if(this.tweenOpenedPercent != null)
				{
					this.tweenOpenedPercent.Kill();
					this.tweenOpenedPercent = null;
				}
				this.positionType = _positionType;
				this.openedPercent = posOpenedPercentTarget;
			}
			else if(positionType == _positionType)
			{
				// abort
			}
			else
			{
				// This must be set before the ease is chosen below, because the ease reads the new
				// positionType.
				this.positionType = _positionType;

				if(this.tweenOpenedPercent != null)
				{
					this.tweenOpenedPercent.Kill();
					this.tweenOpenedPercent = null;
				}

				// A positive distance means opening. Going from 1 to Shortcut at 0.1 gives -0.9,
				// so the duration is max(0.3, 1 × 0.9) = 0.9 s with easeCloseToShortcut.
				float percentDistanceFromTarget = posOpenedPercentTarget - openedPercent;

				float tweenDuration = Mathf.Max(this.tweenDurationMin, (percentDistanceFromTarget > 0 ? this.tweenDurationOpen : this.tweenDurationClose) * Mathf.Abs(percentDistanceFromTarget));

				Ease ease = (percentDistanceFromTarget > 0 ? easeOpen : positionType == PositionType.Closed ? easeClose : easeCloseToShortcut);

				// The tween only writes openedPercent. Position, alpha and active state follow on
				// the next UpdateTweenStatus.
				this.tweenOpenedPercent = DOTween.To(()=> openedPercent, (v) => 
					{
						this.openedPercent = v;
					}, posOpenedPercentTarget, tweenDuration).SetEase(ease);
			}
		}
		
		/// <summary>
		/// Forgets Shortcut as the preferred open position so the next TweenOpen opens fully. If
		/// the menu is currently open at Shortcut, it also tweens it to fully open now.
		/// </summary>
		public void ResetLastOpenedShortcutOrOpenIfShortcut()
		{
			if(this.openedTypeLast == PositionType.Shortcut)
			{
				this.openedTypeLast = PositionType.Opened;
			}
			
			if(finalStatus == UITweenScreen.FinalStatus.Opened && this.positionType == PositionType.Shortcut)
			{
				this.SetPositionType(PositionType.Opened, true);
			}
		}

		protected override void UpdateTweenStatus()
		{
			UpdateTweenStatus(false);
		}

		/// <summary>
		/// forceUpdate bypasses both the unchanged-percent early return and the return after
		/// deactivating when fully closed.
		/// </summary>
		private void UpdateTweenStatus(bool forceUpdate)
		{
			if(this.shortOpener != null)
			{
				this.shortOpener.Frame();
			}
			
			// Opening or Closing is reported until openedPercent exactly equals the percent of the
			// current position.
			switch(positionType)
			{
				case PositionType.Opened:
					this._tweenStatus = this.openedPercent == 1f ? TweenStatus.Opened : TweenStatus.Opening;
					break;
				case PositionType.Shortcut:
					this._tweenStatus = this.openedPercent == shortcutOpenedPercent ? TweenStatus.Opened : TweenStatus.Opening;
					break;
				case PositionType.Closed:
					this._tweenStatus = this.openedPercent == 0f ? TweenStatus.Closed : TweenStatus.Closing;
					break;
			}

			// Skips the layout and CanvasGroup work on frames where the percent has not moved.
			if(!forceUpdate && openedPercent == openedPercentLast)
			{
				return;
			}

			openedPercentLast = openedPercent;

			// Fully closed: the object is switched off, and an unforced update stops here.
			if(this.openedPercent == 0f && positionType == PositionType.Closed)
			{
				this.gameObject.SetActive(false);
				if(!forceUpdate)
				{
					return;
				}
			}

			UpdatePanelPositionFromOpenedPercent();

			CanvasGroup canvasGroup = panel.GetComponent<CanvasGroup>();
			if(canvasGroup == null)
			{
				canvasGroup = panel.gameObject.AddComponent<CanvasGroup>();
			}
			canvasGroup.interactable = positionType == PositionType.Opened && openedPercent > 0.99f || positionType == PositionType.Shortcut && openedPercent >= shortcutOpenedPercent - 0.99f;
			// Fades in across the first shortcutOpenedPercent of travel. With 0.1, percent 0.02
			// gives alpha 0.2, and anything from 0.1 up gives 1.
			canvasGroup.alpha = Mathf.Clamp01(openedPercent / shortcutOpenedPercent);

			// Reached whenever the panel is not fully closed, or on a forced update, so the object
			// is switched back on.
			this.gameObject.SetActive(true);

			UpdateContentByOpenedPercent();
			
		}
		
		/// <summary>
		/// Slides the panel left by its own width times the closed fraction. With width 400 and
		/// percent 0.1, x is -360; at percent 1, x is 0.
		/// </summary>
		private void UpdatePanelPositionFromOpenedPercent()
		{
			panel.anchoredPosition3D = new Vector3(-panel.rect.width * (1f - openedPercent), 0f);
		}

		/// <summary>
		/// Settled states return at once. Otherwise the running tween is killed and the percent
		/// snaps to 1 or 0 according to the base finalStatus.
		/// </summary>
		public override void TweenFinish()
		{
			if(this._tweenStatus == TweenStatus.Opened || this._tweenStatus == TweenStatus.Closed)
			{
				return;
			}

			if(this.tweenOpenedPercent != null)
			{
				this.tweenOpenedPercent.Kill();
				this.tweenOpenedPercent = null;
			}

			switch(finalStatus)
			{
				case FinalStatus.Opened:
					this._tweenStatus = TweenStatus.Opened;
					this.openedPercent = 1f;
					break;
				case FinalStatus.Closed:
					this._tweenStatus = TweenStatus.Closed;
					this.openedPercent = 0f;
					break;
			}
			
			if(this.shortOpener != null)
			{
				this.shortOpener.Finish();
			}

			// Redraws after the snap. The percent usually differs from the last drawn value, so
			// the unforced call still updates.
			UpdateTweenStatus();
		}

		public override float GetTweenOpenedPercent()
		{
			return openedPercent;
		}

		/// <summary>
		/// Returns the panel's right-edge midpoint as a fraction of screen width, clamped to 0..1,
		/// or 0 when inactive. GetWorldCorners lists corners bottom-left, top-left, top-right,
		/// bottom-right, so corners 2 and 3 form the right edge. A screen x of 480 on a 1920-wide
		/// screen gives 0.25.
		/// </summary>
		public float GetRightCornerScreenPercentPosition()
		{
			if(!gameObject.activeInHierarchy)
			{
				return 0f;
			}

			if(this.cameraUI == null)
			{
				Canvas canvas = GetComponentInParent<Canvas>();
				if(canvas == null || canvas.worldCamera == null)
				{
					Debug.LogError("SSS3UIScreen_PlanetMenu needs to be inside canvas with known worldCamera");
				}
				this.cameraUI = canvas.worldCamera;
			}

			// Repositions first so the result matches the current percent even before this frame's
			// status update has run.
			this.UpdatePanelPositionFromOpenedPercent();

			this.panel.GetWorldCorners(this.panelCorners);

			Vector3 worldPos = Vector3.Lerp(this.panelCorners[2], this.panelCorners[3], 0.5f);
			Vector3 screenPos = RectTransformUtility.WorldToScreenPoint(this.cameraUI, worldPos);

			float screenWidth = CanvasUtils_Scaler.ScreenWidth;

			return Mathf.Clamp01(screenPos.x / screenWidth);
		}

		/// <summary>
		/// Stores the UI control, starts the menu closed, attaches every button handler and shows
		/// the planet menu. SetTarget and the click handlers depend on ui being set here.
		/// </summary>
		public void Init(SSS3UIControl _ui)
		{
			this.ui = _ui;

			this.InitTweenScreen();

			titlePlanet.button.onClick += ClickMenuBack;

			titleMessier.buttonLeft.onClick += ClickMessierPrev;
			titleMessier.buttonRight.onClick += ClickMessierNext;
			titleMessier.buttonCenter.onClick += ClickMessierList;

			// Visit and Planet Orbit both send the same Visit action. UpdateOrbitOrPlanetSystem
			// decides which of the two is visible.
			contentPlanetMenu.buttonVisit.onClick += ClickVisitAndPlanetOrbit;
			contentPlanetMenu.buttonPlanetOrbit.onClick += ClickVisitAndPlanetOrbit;
			contentPlanetMenu.buttonPlanetSystem.onClick += ClickPlanetSystem;
			contentPlanetMenu.buttonNearStars.onClick += ClickNearStars;
			contentPlanetMenu.buttonSwitchTextureOrbit.onClick += ClickSwitchTextureOrbit;
			contentPlanetMenu.buttonSwitchTextureSurface.onClick += ClickSwitchTextureSurface;
			contentPlanetMenu.buttonEncyclopedia.onClick += ClickEncyclopedia;
			contentPlanetMenu.buttonStructure.onClick += ClickStructure;
			contentPlanetMenu.buttonSolarSystem.onClick += ClickSolarSystem;
			contentPlanetMenu.buttonNightsky.onClick += ClickNightsky;
			contentPlanetMenu.buttonSwitchPlanet.onClick += ClickSwitchPlanet;
			contentPlanetMenu.buttonSwitchStar.onClick += ClickSwitchStar;
			
			contentMessier.Init(this.ui);
			
			contentStarEncyclopedia.Init(this.ui);
			contentStarEncyclopedia.buttonVisit.onClick += ClickVisitStarFromStarEncyclopedia;
			
			// contentType starts as None, so this call counts as a change and activates the menu
			// panel.
			SetContent(ContentType.PlanetMenu);
		}

		private int enableFrame = -1;

		/// <summary>
		/// Ignores targets the menu cannot show, and targets equal to the current one, so the
		/// visible content is not rebuilt. Otherwise it copies the target, derives the star ID and
		/// type flags, hides every optional button, and re-enables buttons and content for the
		/// first matching kind: planet-like body, then Messier object, then star.
		/// </summary>
		public void SetTarget(Element.Target _target)
		{
			if(!IsTargetValidForMenu(_target))
			{
				return;
			}

			if(target.EqualsCountingWithCreatedGroupChild(_target))
			{
				return;
			}

			target.CopyFrom(_target);

			Element element = target.GetElementOrCreatedGroupKeyElement();
			Body body = element != null ? element.body : null;

			DeepSpace.MessierObject messierObject = GetMessierFromTarget(_target);

			// Cleared first so a previous star's ID cannot survive into a non-star target.
			starsGroup = null;
			starID = -1;

			if(element != null)
			{
				// A key element of a StarsGroup takes its star ID directly from its key.
				if(element != null && element.keyElementGroup is Stars.StarsGroup)
				{
					starsGroup = (element.keyElementGroup as Stars.StarsGroup);
					starID = element.keyElementKey;
				}
				else if(body != null)
				{
					if(body.type == Body.BodyType.Star)
					{
						Stars.StarsGroup.FindStarIDFromTargetHierarchy(_target, out starsGroup, out starID, true);
					}
				}
			}
			else
			{
				// A group target with no element can still be a star when its group is a
				// StarsGroup; the group key is then the star ID.
				if(target.GetTypeValue() == Element.Target.Type.Group && target.GetElementGroup() is Stars.StarsGroup)
				{
					starsGroup = (target.GetElementGroup() as Stars.StarsGroup);
					starID = target.GetElementGroupKey();
				}
			}

			isBody = body != null;
			isMessier = messierObject != null;
			isStar = starID != -1;
			isSun = isStar && starID == 0;
			isMoon = body != null && body.type == Body.BodyType.Moon;
			// True only when the body has an entry in moonsDict and that list is not empty.
			hasMoons = isBody && ui.engine.view.elementsAll.moonsDict.ContainsKey(body) && ui.engine.view.elementsAll.moonsDict[body].Count > 0;
			// && binds tighter than ||, so the sun counts as planet-like even without a body.
			isPlanetMoonDwarfSun =	isBody && (body.type == Body.BodyType.Planet || body.type == Body.BodyType.Moon || body.type == Body.BodyType.Dwarf) || isSun;

			// Every optional button starts hidden, and only the matching branch below shows its
			// own buttons again.
			contentPlanetMenu.buttonPlanetSystem.gameObject.SetActive(false);
			contentPlanetMenu.buttonPlanetOrbit.gameObject.SetActive(false);
			contentPlanetMenu.buttonNearStars.gameObject.SetActive(false);
			contentPlanetMenu.buttonEncyclopedia.gameObject.SetActive(false);
			contentPlanetMenu.buttonStructure.gameObject.SetActive(false);
			contentPlanetMenu.holderSwitchTexture.SetActive(false);

			if(isPlanetMoonDwarfSun)
			{
				bool contentEncyclopediaValid = this.contentPlanetEncyclopedia.CheckTargetValid(this.target);
				bool contentStructureValid = this.contentPlanetStructure.CheckTargetValid(this.target);

				bool canSwitchTexture = false;
				if(body != null)
				{
					// Only the body with ID "venus" offers the texture switch, and the click
					// handlers also require its model to be a ModelVenus.
					if(body.id == "venus")
					{
						canSwitchTexture = true;
					}
				}

				titlePlanet.SetTarget(this.target);

				// An encyclopedia or structure view stays open if it is still valid for the new
				// target; anything else falls back to the planet menu.
				if((contentType == ContentType.PlanetEncyclopedia && contentEncyclopediaValid) ||
						(contentType == ContentType.PlanetStructure && contentStructureValid))
				{
					// nothing, keep
				}
				else
				{
					SetContent(ContentType.PlanetMenu);
				}

				UpdateOrbitOrPlanetSystem();

				contentPlanetMenu.buttonStructure.gameObject.SetActive(contentStructureValid);
				contentPlanetMenu.buttonEncyclopedia.gameObject.SetActive(contentEncyclopediaValid);
				contentPlanetMenu.holderSwitchTexture.SetActive(canSwitchTexture);

				if(contentEncyclopediaValid)
				{
					this.contentPlanetEncyclopedia.SetTarget(this.target);
					this.contentPlanetEncyclopedia.paramsTable.SetTarget(target, ui.engine.view.elementsAll);
				}

				if(contentStructureValid)
				{
					this.contentPlanetStructure.SetTarget(this.target);
				}

				if(canSwitchTexture)
				{
					UpdateSwitchTexture();
				}

				contentPlanetMenu.buttonSwitchPlanet.gameObject.SetActive(true);
				contentPlanetMenu.buttonSwitchStar.gameObject.SetActive(false);
			}
			else if(isMessier)
			{
				titleMessier.SetTarget(this.target);
				contentMessier.SetTarget(this.target);
				SetContent(ContentType.Messier);
			}
			else if(isStar)
			{
				titlePlanet.SetTarget(target);
				contentStarEncyclopedia.SetTarget(target);
				
				// Only the planet menu and the star encyclopedia apply to stars, so any other
				// panel is replaced by the menu.
				if(contentType != ContentType.PlanetMenu && contentType != ContentType.StarEncyclopedia)
				{
					SetContent(ContentType.PlanetMenu);
				}
				
				UpdateOrbitOrPlanetSystem();
				
				// Always shown for stars. ClickEncyclopedia sends the sun to the planet
				// encyclopedia and other stars to the star encyclopedia.
				contentPlanetMenu.buttonEncyclopedia.gameObject.SetActive(true);
				
				contentPlanetMenu.buttonSwitchPlanet.gameObject.SetActive(false);
				contentPlanetMenu.buttonSwitchStar.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Accepts planet, moon, dwarf and star bodies, deep-sky elements that carry a Messier
		/// object, and element-less group targets whose group is a StarsGroup. Everything else is
		/// rejected.
		/// </summary>
		public static bool IsTargetValidForMenu(Element.Target target)
		{
			Element element = target != null ? target.GetElementOrCreatedGroupKeyElement() : null;

			if(element != null)
			{
				if(element.body != null)
				{
					return element.body.type == Body.BodyType.Planet || 
							element.body.type == Body.BodyType.Moon || 
							element.body.type == Body.BodyType.Dwarf || 
							element.body.type == Body.BodyType.Star;
				}
				else if (element.dso != null && element.dso.messier != null)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				if(target.GetTypeValue() == Element.Target.Type.Group && target.GetElementGroup() is Stars.StarsGroup)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Panels, scroll content and Messier arrows change only when the type actually changes.
		/// Title visibility is recomputed on every call, because SetTarget may have changed the
		/// flags it depends on.
		/// </summary>
		private void SetContent(ContentType _contentType)
		{
			if(this.contentType != _contentType)
			{
				this.contentType = _contentType;
				
				GameObject middleAreaHolder = null;
				
				switch(this.contentType)
				{
					case ContentType.PlanetMenu:
						middleAreaHolder = contentPlanetMenu.gameObject;
						break;
					case ContentType.PlanetEncyclopedia:
						middleAreaHolder = contentPlanetEncyclopedia.gameObject;
						break;
					case ContentType.PlanetStructure:
						middleAreaHolder = contentPlanetStructure.gameObject;
						break;
					case ContentType.Messier:
						middleAreaHolder = contentMessier.gameObject;
						break;
					case ContentType.StarEncyclopedia:
						middleAreaHolder = contentStarEncyclopedia.gameObject;
						break;
				}
				
				// None deactivates all five panels.
				contentPlanetMenu.gameObject.SetActive(contentType == ContentType.PlanetMenu);
				contentPlanetEncyclopedia.gameObject.SetActive(contentType == ContentType.PlanetEncyclopedia);
				contentPlanetStructure.gameObject.SetActive(contentType == ContentType.PlanetStructure);
				contentMessier.gameObject.SetActive(contentType == ContentType.Messier);
				contentStarEncyclopedia.gameObject.SetActive(contentType == ContentType.StarEncyclopedia);

				this.isPlanetStructure = contentType == ContentType.PlanetStructure;

				if(middleAreaHolder != null)
				{
					scrollRect.content = middleAreaHolder.GetComponent<RectTransform>();
					// 1 is the top of a vertical ScrollRect, so each new panel starts scrolled to
					// the top.
					scrollRect.verticalNormalizedPosition = 1f;
					UpdateContentByOpenedPercent();
				}
				
				titleMessier.buttonLeft.gameObject.SetActive(contentType == ContentType.Messier);
				titleMessier.buttonRight.gameObject.SetActive(contentType == ContentType.Messier);
				titleMessier.buttonCenter.gameObject.SetActive(contentType == ContentType.Messier);
			}

			// The planet title appears for planet-like targets in any of the three planet panels,
			// or for other stars in the menu or star encyclopedia.
			titlePlanet.gameObject.SetActive((isPlanetMoonDwarfSun && (contentType == ContentType.PlanetMenu || contentType == ContentType.PlanetEncyclopedia || contentType == ContentType.PlanetStructure)) 
					|| (!isPlanetMoonDwarfSun && isStar && (contentType == ContentType.PlanetMenu || contentType == ContentType.StarEncyclopedia)));
			titleMessier.gameObject.SetActive(isMessier && contentType == ContentType.Messier);
		}

		void OnEnable()
		{
			scrollRect.verticalNormalizedPosition = 1f;
			enableFrame = Time.frameCount;
		}

		/// <summary>
		/// Clears the target and hides all panels, so a reopened menu starts empty until SetTarget
		/// runs.
		/// </summary>
		private void OnDisable()
		{
			enableFrame = -1;
			target.ClearElement();
			SetContent(ContentType.None);
		}

		/// <summary>
		/// Each frame this refreshes the scroll arrows, turns a held arrow into scroll velocity,
		/// and re-evaluates the navigation buttons.
		/// </summary>
		protected override void LateUpdate()
		{
			base.LateUpdate();

			scrollButtonUp.gameObject.SetActive(scrollbar.gameObject.activeSelf && scrollRect.verticalNormalizedPosition < 0.98f);
			scrollButtonDown.gameObject.SetActive(scrollbar.gameObject.activeSelf && scrollRect.verticalNormalizedPosition > 0.02f);
			float moveDir = 0f;
			if(scrollButtonUp.down.v)
			{
				moveDir = -1f;
			}
			// Checked second, so when both arrows are held the down arrow wins.
			if(scrollButtonDown.down.v)
			{
				moveDir = 1f;
			}
			if(moveDir != 0f)
			{
				// Positions sitting exactly at an end are nudged 0.001 inward before velocity is
				// added.
				if(Mathf.Abs(scrollRect.verticalNormalizedPosition - 1f) < 0.001f)
				{
					scrollRect.verticalNormalizedPosition = 0.999f;
				}
				if(Mathf.Abs(scrollRect.verticalNormalizedPosition) < 0.001f)
				{
					scrollRect.verticalNormalizedPosition = 0.001f;
				}
				// Adds 300 units of velocity every frame the arrow is held, so the speed builds up
				// while it stays pressed.
				scrollRect.velocity += Vector2.up * (moveDir * 300f);
			}

			// Run every frame because the camera's nearest preset and focus can change while the
			// menu stays open.
			UpdateOrbitOrPlanetSystem();
		}

		/// <summary>
		/// The scrollbar is attached only above 90% open. At the Shortcut percent of 0.1, it is
		/// detached and hidden.
		/// </summary>
		public void UpdateContentByOpenedPercent()
		{
			bool showScrollbar = openedPercent > 0.9f;
			scrollRect.verticalScrollbar = showScrollbar ? scrollbar : null;
			if(!showScrollbar)
			{
				this.scrollbar.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// The title button returns from any sub-panel to the planet menu. On the menu itself it
		/// does nothing.
		/// </summary>
		private void ClickMenuBack()
		{
			if(contentType == ContentType.PlanetEncyclopedia || contentType == ContentType.PlanetStructure ||
					contentType == ContentType.StarEncyclopedia)
			{
				SetContent(ContentType.PlanetMenu);
			}
		}

		private void ClickVisitAndPlanetOrbit()
		{
			ui.engine.ActionElementTarget(this.target, SSS3Engine.TargetActionType.Visit);
		}

		private void ClickVisitStarFromStarEncyclopedia()
		{
			ui.engine.ActionElementTarget(this.target, SSS3Engine.TargetActionType.Visit);
		}

		private void ClickPlanetSystem()
		{
			ui.engine.viewPresets.SetPreset(ViewPresets.Type.PlanetSystem, this.target);
		}

		/// <summary>
		/// Starts the near-stars camera tween, closes the explore menu and selects the sun.
		/// </summary>
		private void ClickNearStars()
		{
			ui.engine.viewPresets.TweenToNearStarsSunOnScreenDistance();
			ui.sceneView.CloseExploreMenu();
			ui.engine.view.Select(ui.engine.view.elementsAll.targetSun);
		}

		/// <summary>
		/// Both texture handlers act only on a ModelVenus and refresh the two toggle highlights
		/// afterwards.
		/// </summary>
		private void ClickSwitchTextureOrbit()
		{
			Body body = this.target != null ? this.target.GetBody() : null;
			if(body != null)
			{
				if(body.modelPlanet is ModelVenus)
				{
					((body.modelPlanet) as ModelVenus).SetTextureSurface(false, false);
					UpdateSwitchTexture();
				}
			}
		}

		private void ClickSwitchTextureSurface()
		{
			Body body = this.target != null ? this.target.GetBody() : null;
			if(body != null)
			{
				if(body.modelPlanet is ModelVenus)
				{
					((body.modelPlanet) as ModelVenus).SetTextureSurface(true, false);
					UpdateSwitchTexture();
				}
			}
		}

		/// <summary>
		/// Does nothing while the menu's final status is Closed. It compares the current view
		/// preset and focus with this menu's target. Visit shows unless the target is already
		/// focused in an orbit or system view. Orbit or system buttons offer the other view of the
		/// focused target, and the system view requires the body to have moons or be a moon.
		/// </summary>
		private void UpdateOrbitOrPlanetSystem()
		{
			if(finalStatus == FinalStatus.Closed)
			{
				return;
			}

			//nearest planet and star

			ui.engine.viewPresets.GetNearestPresetFromView();
			ViewPresets.Type orbitOrSystem = ui.engine.viewPresets.GetNearestPresetFromViewAfterMove();

			if(isPlanetMoonDwarfSun)
			{
				bool isAlreadySelectedTarget = ui.engine.view.target.focus.EqualsCountingWithCreatedGroupChild(this.target);

				contentPlanetMenu.buttonVisit.gameObject.SetActive(!isAlreadySelectedTarget || (orbitOrSystem != ViewPresets.Type.PlanetOrbit && 
						orbitOrSystem != ViewPresets.Type.PlanetSystem));
				contentPlanetMenu.buttonPlanetOrbit.gameObject.SetActive(isAlreadySelectedTarget && orbitOrSystem == ViewPresets.Type.PlanetSystem);
				contentPlanetMenu.buttonPlanetSystem.gameObject.SetActive(isAlreadySelectedTarget && orbitOrSystem == ViewPresets.Type.PlanetOrbit && 
						(hasMoons || isMoon));
				titlePlanet.button.gameObject.SetActive(contentType != ContentType.PlanetMenu);
				titlePlanet.border.gameObject.SetActive(titlePlanet.button.gameObject.activeSelf || contentType != ContentType.PlanetMenu);
			}
			else if(isStar)
			{
				int currentSelfStarID = Stars.StarsGroup.FindStarIDFromTargetHierarchy(ui.engine.view.target.focus, true);

				// A star counts as "inside" when it is the focused star and the view is its planet
				// orbit or star system. Selecting star 5 while focused on star 0 leaves it
				// outside.
				bool insideStarSelect = (starID == currentSelfStarID) && (orbitOrSystem == ViewPresets.Type.PlanetOrbit || orbitOrSystem == ViewPresets.Type.StarSystem);

				contentPlanetMenu.buttonVisit.gameObject.SetActive(starID != currentSelfStarID || 
						(orbitOrSystem != ViewPresets.Type.PlanetOrbit && orbitOrSystem != ViewPresets.Type.StarSystem));
				contentPlanetMenu.buttonPlanetOrbit.gameObject.SetActive(starID == currentSelfStarID && orbitOrSystem == ViewPresets.Type.StarSystem);
				contentPlanetMenu.buttonNearStars.gameObject.SetActive(starID == currentSelfStarID && orbitOrSystem == ViewPresets.Type.PlanetOrbit);
				titlePlanet.button.gameObject.SetActive(contentType != ContentType.PlanetMenu && insideStarSelect);
				titlePlanet.border.gameObject.SetActive(titlePlanet.button.gameObject.activeSelf || contentType != ContentType.PlanetMenu);
				
				contentStarEncyclopedia.buttonVisit.gameObject.SetActive(!insideStarSelect);
				contentStarEncyclopedia.fieldEncyclopedia.gameObject.SetActive(insideStarSelect);

				// When outside, the menu switches automatically to the star encyclopedia, where
				// its visit button is shown instead of the encyclopedia text.
				if(!insideStarSelect && contentType == ContentType.PlanetMenu)
				{
					SetContent(ContentType.StarEncyclopedia);
				}
			}
			else
			{
				contentPlanetMenu.buttonVisit.gameObject.SetActive(false);
				contentPlanetMenu.buttonPlanetOrbit.gameObject.SetActive(false);
				contentPlanetMenu.buttonNearStars.gameObject.SetActive(false);
				titlePlanet.button.gameObject.SetActive(false);
				titlePlanet.border.gameObject.SetActive(false);
			}

			// Hides the night-sky button when the view is already the night sky and the target ID
			// is "earth".
			bool isEarthNightsky = orbitOrSystem == ViewPresets.Type.Nightsky && target.GetID() == "earth";
			contentPlanetMenu.holderButtonNightsky.gameObject.SetActive(!isEarthNightsky);
			// Highlights the Solar System and Nightsky buttons to match the current nearest
			// preset.
			contentPlanetMenu.buttonSolarSystem.sel.v = orbitOrSystem == ViewPresets.Type.SolarSystem;
			contentPlanetMenu.buttonNightsky.sel.v = orbitOrSystem == ViewPresets.Type.Nightsky;
		}

		private void UpdateSwitchTexture()
		{
			Body body = this.target != null ? this.target.GetBody() : null;
			if(body != null)
			{
				if(body.modelPlanet is ModelVenus)
				{
					ModelVenus modelVenus = body.modelPlanet as ModelVenus;
					contentPlanetMenu.buttonSwitchTextureOrbit.sel.v = !modelVenus.IsTextureSurface();
					contentPlanetMenu.buttonSwitchTextureSurface.sel.v = modelVenus.IsTextureSurface();
				}
			}
		}
		
		/// <summary>
		/// Returns null for a null or empty target, or when the element has no deep-sky object with
		/// a Messier entry.
		/// </summary>
		private static DeepSpace.MessierObject GetMessierFromTarget(Element.Target _target)
		{
			if(_target == null || _target.IsEmpty())
			{
				return null;
			}
			
			Element element = _target.GetElementOrCreatedGroupKeyElement();
			
			if(element == null || element.dso == null || element.dso.messier == null)
			{
				return null;
			}
			
			return element.dso.messier;
		}
		
		private void ClickEncyclopedia()
		{
			if(this.isStar && !this.isSun)
			{
				SetContent(ContentType.StarEncyclopedia);
			}
			else
			{
				SetContent(ContentType.PlanetEncyclopedia);
			}
		}
		
		private void ClickStructure()
		{
			SetContent(ContentType.PlanetStructure);
		}

		/// <summary>
		/// If the view is already the solar system with the sun focused, it only selects and looks
		/// at the target instead of applying the preset again.
		/// </summary>
		private void ClickSolarSystem()
		{
			bool isAlreadySolarSystem = ui.engine.viewPresets.current == ViewPresets.Type.SolarSystem;
			bool isAlSelectedSun = ui.engine.view.elementsAll.IsTargetSun(ui.engine.view.target.focus);
			
			if(isAlreadySolarSystem && isAlSelectedSun)
			{
				ui.engine.view.SelectAndLookAt(this.target, false, true);
			}
			else
			{
				ui.engine.viewPresets.SetPreset(ViewPresets.Type.SolarSystem, this.target);
			}
		}

		/// <summary>
		/// Already in the night sky: it looks at the target in place. Otherwise it switches to the
		/// night-sky preset for the target.
		/// </summary>
		private void ClickNightsky()
		{
			bool isAlreadyNightsky = ui.engine.viewPresets.current == ViewPresets.Type.Nightsky;
			
			if(isAlreadyNightsky)
			{
				ui.engine.view.SelectAndLookAt(this.target, true, true);
			}
			else
			{
				ui.engine.viewPresets.SetPreset(ViewPresets.Type.Nightsky, this.target);
			}
		}

		private void ClickSwitchPlanet()
		{
			ui.viewSelectList.SetContentType(SSS3UIScreen_ViewSelectList.ContentType.SelectPlanetExplore, this.target);
			ui.SetScreen(ui.viewSelectList);
		}

		private void ClickSwitchStar()
		{
			ui.viewSelectList.SetContentType(SSS3UIScreen_ViewSelectList.ContentType.SelectStarExplore, this.target);
			ui.SetScreen(ui.viewSelectList);
		}

		private void ClickMessierPrev()
		{
			SelectMessierID(-1);
		}
		private void ClickMessierNext()
		{
			SelectMessierID(1);
		}
		/// <summary>
		/// Steps the Messier number by one and wraps at the ends: 110 + 1 becomes 1, and 1 - 1
		/// becomes 110. It then selects the first object in the list with that number; if none
		/// matches, nothing happens.
		/// </summary>
		private void SelectMessierID(int addSign)
		{
			DeepSpace.MessierObject messierObject = GetMessierFromTarget(this.target);

			if(messierObject != null)
			{
				List<DeepSpace.MessierObject> list = ui.engine.view.elementsAll.messier;

				int nextMessierID = messierObject.messierID + (addSign < 0 ? -1 : 1);
				if(nextMessierID > 110)
				{
					nextMessierID = 1;
				}
				else if(nextMessierID < 1)
				{
					nextMessierID = 110;
				}

				foreach(DeepSpace.MessierObject item in list)
				{
					if(item.messierID == nextMessierID)
					{
						ui.engine.view.SelectAndLookAt(item.dso.selfTarget, true, true);
						return;
					}
				}
			}
		}

		/// <summary>
		/// Opens the shared selection list in Messier mode, passing the current target.
		/// </summary>
		private void ClickMessierList()
		{
			ui.viewSelectList.SetContentType(SSS3UIScreen_ViewSelectList.ContentType.SelectMessierObject, target);
			ui.SetScreen(ui.viewSelectList);
		}
	}
}
