// The older edition's scenes, built in code as the Unity scenes hold them: the preloader's scene (ControlPreloader with
// its loading bar), which loads the scene of Control (its solar system of SolarBody with the older Calc classes, stars,
// planet structure, cameras, date, geo and selection) with ControlSSS3 on it, its views and ControlUI with its screens.
// Both are registered with the SceneManager, so that ControlPreloader's scene load builds the Control scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Player.SolarSystemScene;

namespace Player
{
	public static class LegacyScene
	{
		public const string PreloaderScene = "SceneSSS3Preloader";
		public const string ControlScene = "SceneSSS3";

		// the older edition's layers (its TagManager), after the engine's LayerSpace0..11
		static readonly string[] Layers = { "Skybox", "Stars", "SolarSystem", "PlanetSystem", "Body", "Observer", "Selection" };

		// the host's start: the local server and Resources' prefabs, the scenes registered in build order, then the first one
		public static void Start()
		{
			Host.Start();
			SolarSystemScene.DefineLayers();
			for (int i = 0; i < Layers.Length; i++) LayerMask.SetLayerName(20 + i, Layers[i]);
			LayerMask.SetLayerName(5, "UI");
			SceneManager.RegisterScene(PreloaderScene, BuildPreloader);
			SceneManager.RegisterScene(ControlScene, BuildControl);
			BuildPreloader();
		}

		// ---- the preloader's scene: a canvas with the loading bar, and ControlPreloader that loads the Control scene ----
		public static void BuildPreloader()
		{
			GameObject camera = new GameObject("Camera");
			camera.AddComponent<Camera>();
			camera.tag = "MainCamera";

			GameObject canvas = Inactive("Canvas");
			canvas.AddComponent<Canvas>();
			canvas.AddComponent<GraphicRaycaster>();
			canvas.AddComponent<CanvasScaler>();
			LoaderBar bar = Child<LoaderBar>(canvas, "LoaderBar");
			bar.gameObject.AddComponent<HorizontalLayoutGroup>();
			bar.part0Done = BarPart(bar, "Part0Done");
			bar.part1Act = BarPart(bar, "Part1Act");
			bar.part2Pending = BarPart(bar, "Part2Pending");
			bar.topicPercent = Child<TMPro.TextMeshProUGUI>(bar.gameObject, "TopicPercent");

			GameObject go = Inactive("ControlPreloader");
			ControlPreloader preloader = go.AddComponent<ControlPreloader>();
			preloader.sceneName = ControlScene;
			preloader.loaderBar = bar;
			preloader.loadOnStart = true;

			new GameObject("EventSystem").AddComponent<EventSystem>();
			canvas.SetActive(true);
			go.SetActive(true);
		}

		static GameObject BarPart(LoaderBar bar, string name)
		{
			GameObject go = UI<LayoutElement>(bar.transform, name).gameObject;
			go.AddComponent<CanvasGroup>();
			((RectTransform)go.transform).sizeDelta = new Vector2(100f, 20f);
			return go;
		}

		// ---- the Control scene ----
		public class ControlParts
		{
			public ControlSSS3 sss3;
		}

		public static ControlParts Scene;

		public static void BuildControl()
		{
			ControlParts scene = Scene = new ControlParts();
			SceneBuilder builder = new SceneBuilder(Inactive("Prefabs").transform);

			// Control and its parts
			GameObject controlGo = Inactive("Control");
			Control control = controlGo.AddComponent<Control>();
			control.camera = BuildCameras(controlGo);
			control.date = Child<DateControl>(controlGo, "DateControl");
			control.geo = Child<GeoControl>(controlGo, "GeoControl");
			control.sel = Child<SelControl>(controlGo, "SelControl");
			control.stars = BuildStars(controlGo);
			control.solarSystem = BuildSolarSystem(controlGo);
			control.planetStructure = Child<SC_PlanetStructure>(controlGo, "PlanetStructure");
			CometDatesCreator cometDates = control.solarSystem.gameObject.AddComponent<CometDatesCreator>();

			// ControlSSS3 with its views, and the UI canvas with ControlUI
			GameObject sss3Go = Inactive("ControlSSS3");
			ControlSSS3 sss3 = scene.sss3 = sss3Go.AddComponent<ControlSSS3>();
			sss3.view_heliocentric = View<ViewHeliocentric>(sss3Go, "ViewHeliocentric");
			sss3.view_nightsky = View<ViewNightsky>(sss3Go, "ViewNightsky");
			sss3.view_planetSystem = View<ViewPlanetSystem>(sss3Go, "ViewPlanetSystem");
			sss3.view_planetStructure = View<ViewPlanetStructure>(sss3Go, "ViewPlanetStructure");
			sss3.view_planetList = View<ViewPlanetList>(sss3Go, "ViewPlanetList");
			sss3.view_starsNear = View<ViewStarsNear>(sss3Go, "ViewStarsNear");

			GameObject uiGo = Inactive("UI");
			uiGo.layer = 5;
			uiGo.AddComponent<RectTransform>();
			uiGo.AddComponent<Canvas>();
			uiGo.AddComponent<GraphicRaycaster>();
			ControlUI ui = sss3.ui = uiGo.AddComponent<ControlUI>();
			// ControlUI's scaler on the canvas it scales, beside the canvas' CanvasScaler that it requires
			ui.canvasScaler = uiGo.AddComponent<CanvasScalerAdvanced>();

			// the scene's shared parts: one of each, that every part naming its type refers to
			builder.Hold(control, control.camera, control.date, control.geo, control.sel, control.stars, control.solarSystem, control.planetStructure, sss3, ui, ui.canvasScaler,
				control.stars.particles, control.stars.starsTopics, control.stars.constLines, control.stars.constTopics, control.stars.selection);
			builder.Hold(sss3.view_heliocentric, sss3.view_nightsky, sss3.view_planetSystem, sss3.view_planetStructure, sss3.view_planetList, sss3.view_starsNear);
			BuildBelts(control.solarSystem);
			BuildSearch(control, ui);
			BuildSelectionBox(control);
			BuildPlanetStructure(control.planetStructure);
			BuildStructureBoxes(ui);
			BuildTimePlaySlider(ui, sss3.view_nightsky);
			BuildViewCameras(sss3);
			BuildViewOptions(ui, sss3);
			BuildGMTTable(ui);
			BuildDateTime(ui);
			BuildEncyclopedia(ui);
			BuildAudio(ui);
			BuildMainMenu(ui);
			BuildTechParts(ui);
			BuildBodyModels(control.solarSystem);
			BuildStructureGroundGrid(sss3.view_planetStructure);
			// the parts of the UI and of Control first, so that the views' references to them find them; the bodies are built whole
			builder.Fill(new Component[] { ui, control, control.solarSystem, control.stars, control.camera, control.date, control.geo, control.sel, control.planetStructure, sss3 }, true);
			foreach (GameObject root in new[] { uiGo, controlGo, sss3Go })
				builder.Fill(Array.FindAll(root.GetComponentsInChildren<MonoBehaviour>(true), c => !(c is SolarBody)));
			WireSolarSystem(control.solarSystem);
			ViewSelectTypes(ui.GetComponentInChildren<ControlUI_ViewSelectBase>(true));
			CreateStructureModels(control.planetStructure);
			// the zoom bar sliders' handles, which their sliders hold
			foreach (ControlUI_Zoombar_Slider slider in uiGo.GetComponentsInChildren<ControlUI_Zoombar_Slider>(true))
			{
				slider.slider.handleRect = (RectTransform)UI<UI_Stats_Element>(slider.transform, "Handle").transform;
			}
			// the zoom bar as the scene lays it (its place and size the builder's choice): a column at the screen's right edge,
			// its slider over the whole column, vertical from zoom 0 at the top, its background taking the press; the topics
			// over the slider, stacked from the top by their VerticalLayoutGroup in the order that ControlUI_Zoombar_TopicList
			// .UpdateValue gives each its equal share of the value, texts that take no press (a press at one reaches the slider)
			ControlUI_Zoombar zoombar = ui.CoreZoomBar;
			RectTransform bar = (RectTransform)zoombar.transform;
			bar.sizeDelta = new Vector2(160f, 400f);
			bar.localPosition = new Vector3(((RectTransform)ui.transform).rect.xMax - 100f, 0f, 0f);
			RectTransform sliderRect = (RectTransform)zoombar.sliderControl.transform;
			sliderRect.sizeDelta = new Vector2(160f, 400f);
			zoombar.sliderControl.slider.direction = Slider.Direction.TopToBottom;
			UI<Image>(sliderRect, "Background", true);
			RectTransform topicsRect = (RectTransform)zoombar.topics.transform;
			topicsRect.sizeDelta = new Vector2(130f, 400f);
			topicsRect.localPosition = new Vector3(-15f, 0f, 0f);
			zoombar.topics.topicPrefab.topic.raycastTarget = false;

			// what the editor made and the scene holds serialized: the solar system's lists, the comets' dates, the night sky's
			// topics (the constellations' names, the cardinal points) and the near stars' stars with their lines and names
			control.solarSystem.UpdateLists();
			cometDates.CreateDates();
			control.stars.constTopics.CreateTopics();
			sss3.view_nightsky.topics.CreateTopics();
			sss3.view_starsNear.starLines.UpdateStarsList();
			// the builder's choice of their colours, as the selection box's: the hovered one grey, the selected one white (the
			// near stars' first name, the Sun's, too), the near stars' lines a darker grey
			control.stars.constTopics.colorOver = control.stars.starsTopics.overColor = sss3.view_starsNear.starLines.colorOver = new Color(0.6f, 0.6f, 0.6f, 1f);
			control.stars.constTopics.colorSel = control.stars.starsTopics.selColor = sss3.view_starsNear.starLines.colorSel = Color.white;
			sss3.view_starsNear.starLines.colorDef = new Color(0.4f, 0.4f, 0.4f, 1f);
			// the near stars' lines drawn among the stars, by the stars' camera (its layer's)
			sss3.view_starsNear.starLines.gameObject.layer = control.stars.gameObject.layer;

			new GameObject("EventSystem").AddComponent<EventSystem>();

			// the scene wakes: Control and its parts, the UI, then ControlSSS3 (its views stay inactive until one is shown)
			controlGo.SetActive(true);
			uiGo.SetActive(true);
			sss3Go.SetActive(true);
		}

		// what the solar system's parts hold of it: the Sun of the flare, the topic types (one a SolarBodyTopicList.Type)
		static void WireSolarSystem(SCSolarSystem ss)
		{
			// the bodies' spheres as the editor made them (their sides and materials)
			foreach (SolarBody body in ss.GetComponentsInChildren<SolarBody>(true))
				if (body.ModelSphere != null) body.ModelSphere.CreateSphere();
			ss.SunFlare.Sun = ss.Sun;
			ss.Topics.types = new SolarBodyTopicList.SolarTopicsType[Enum.GetValues(typeof(SolarBodyTopicList.Type)).Length];
			for (int i = 0; i < ss.Topics.types.Length; i++)
				ss.Topics.types[i] = new SolarBodyTopicList.SolarTopicsType { name = ((SolarBodyTopicList.Type)i).ToString() };
		}

		// the view select's buttons, each of the type that the scene set (their topic and the view they show)
		static void ViewSelectTypes(ControlUI_ViewSelectBase select)
		{
			select.buttonPlanetSystem.type = ControlUI_ViewSelectBaseButton.Type.PlanetSystem;
			select.buttonPlanetExplore.type = ControlUI_ViewSelectBaseButton.Type.PlanetExplore;
			select.buttonNightsky.type = ControlUI_ViewSelectBaseButton.Type.Nightsky;
			select.buttonNearStars.type = ControlUI_ViewSelectBaseButton.Type.StarsNear;
		}

		// each Calc turns and scales its body's model (CalcOrbital.ScaleAndRotateObject), so that the moons, children of the
		// body, keep their own size (the Earth's turn anchored to the sky by its CalcEarthOrbit)
		static void BuildBodyModels(SCSolarSystem ss)
		{
			foreach (SolarBody body in ss.GetComponentsInChildren<SolarBody>(true)) body.Calc.ScaleAndRotateObject = body.Model;
		}

		// the views' cameras as their code walks them: each orbitMotionFinder on its orbitMotion's object (CameraOrbitMotionFinder
		// turns the CameraOrbitMotion beside it); the night sky's observer nested as ViewNightsky.LateUpdate places it,
		// observerGeo → observerTopoRotation → observerTopoRotationAndOffset → orbitMotion, whose CameraOrbitMotion reads
		// the device orientation beside it
		static void BuildViewCameras(ControlSSS3 sss3)
		{
			ViewNightsky ns = sss3.view_nightsky;
			ns.observerGeo = Child<Transform>(ns.gameObject, "observerGeo").gameObject;
			ns.observerTopoRotation = Child<Transform>(ns.observerGeo, "observerTopoRotation").gameObject;
			ns.observerTopoRotationAndOffset = Child<Transform>(ns.observerTopoRotation, "observerTopoRotationAndOffset").gameObject;
			ns.orbitMotion = Child<CameraOrbitMotion>(ns.observerTopoRotationAndOffset, "orbitMotion");
			ns.orbitMotionFinder = Finder(ns.orbitMotion);
			ns.deviceOrientation = ns.orbitMotion.gameObject.AddComponent<CameraDeviceOrientation>();
			// the cardinal points in the observer's horizon (its up the zenith, +z north), drawn by the observer's camera
			ns.topics = Child<NightskyTopics>(ns.observerTopoRotationAndOffset, "topics");
			ns.topics.gameObject.layer = LayerMask.NameToLayer("Observer");
			sss3.view_heliocentric.orbitMotion = Child<CameraOrbitMotion>(sss3.view_heliocentric.gameObject, "orbitMotion");
			sss3.view_heliocentric.orbitMotionFinder = Finder(sss3.view_heliocentric.orbitMotion);
			foreach (ViewPlanetSystem view in new[] { sss3.view_planetSystem, sss3.view_planetStructure })
			{
				view.orbitMotion = Child<CameraOrbitMotion>(view.gameObject, "orbitMotion");
				view.orbitMotionFinder = Finder(view.orbitMotion);
			}
			sss3.view_starsNear.orbitMotion = Child<CameraOrbitMotion>(sss3.view_starsNear.gameObject, "orbitMotion");
			sss3.view_starsNear.orbitMotionFinder = Finder(sss3.view_starsNear.orbitMotion);
		}

		// a finder beside its orbit motion; the scene left its ground empty, which its Awake takes as the orbit motion's parent
		// (set here, as the builder would make a "ground" child that turns with the orbit)
		static CameraOrbitMotionFinder Finder(CameraOrbitMotion orbitMotion)
		{
			CameraOrbitMotionFinder finder = orbitMotion.gameObject.AddComponent<CameraOrbitMotionFinder>();
			finder.ground = orbitMotion.transform.parent;
			return finder;
		}

		// the structure view's ground grid: its options (never reset by OptionsSSS3) keep it hidden, yet ViewPlanetSystem's
		// LateUpdate updates it; it woke with the scene's load (its materials made in Awake) while the stand-in wakes a view's
		// parts only when the view is shown, so it wakes on its own here before it joins its view
		static void BuildStructureGroundGrid(ViewPlanetStructure view)
		{
			GameObject grid = Inactive("groundGrid");
			for (int i = 0; i < 3; i++) Placeholders.Quad(Child<Transform>(grid, "quad" + i).gameObject);
			GroundGrid groundGrid = view.groundGrid = grid.AddComponent<GroundGrid>();
			groundGrid.quad0 = grid.transform.GetChild(0).gameObject;
			groundGrid.quad1 = grid.transform.GetChild(1).gameObject;
			groundGrid.quad2 = grid.transform.GetChild(2).gameObject;
			grid.SetActive(true);
			grid.transform.SetParent(view.transform, false);
		}

		// the belts around the Sun in the heliocentric view's units (ViewHeliocentric.AU_SIZE an AU): the asteroid belt between
		// Mars and Jupiter (2.2 to 3.3 AU) and the Kuiper belt (30 to 50 AU), as the SSS3 scene's; their asteroids turn once in
		// a Kepler period (a^1.5 years; the belt's Age counts years) in the planets' sense, which in the belt's sin/cos of the
		// angle is a falling angle; their thickness (a tenth of their width) is the builder's choice
		static void BuildBelts(SCSolarSystem ss)
		{
			ss.asteroidBelt = Belt(ss, "asteroidBelt", 2.2f, 3.3f);
			ss.kuiperBelt = Belt(ss, "kuiperBelt", 30f, 50f);
		}

		static SCSolarSystemAsteroidBeltComposite Belt(SCSolarSystem ss, string name, float innerAU, float outerAU)
		{
			SCSolarSystemAsteroidBeltComposite belt = Child<SCSolarSystemAsteroidBeltComposite>(ss.gameObject, name);
			belt.InnerRadius = innerAU * ViewHeliocentric.AU_SIZE;
			belt.OuterRadius = outerAU * ViewHeliocentric.AU_SIZE;
			belt.Thickness = (belt.OuterRadius - belt.InnerRadius) * 0.1f;
			belt.InnerSpeed = -2f * Mathf.PI / Mathf.Pow(innerAU, 1.5f);
			belt.OuterSpeed = -2f * Mathf.PI / Mathf.Pow(outerAU, 1.5f);
			return belt;
		}

		// the search: the older edition's SearchNames on Control (SearchNames.A, over the solar system's bodies and the stars'
		// lists); the search screen's manual search in its holder, which the screen shows for the views that search by name,
		// and the holder of its lists, a RectTransform that each list sizes itself from
		static void BuildSearch(Control control, ControlUI ui)
		{
			Child<SearchNames>(control.gameObject, "SearchNames");
			ControlUI_ScreenSearch search = ui.ScreenSearch = UI<ControlUI_ScreenSearch>(ui.transform, "ScreenSearch");
			search.searchManualHolder = UI<RectTransform>(search.transform, "searchManualHolder").gameObject;
			search.searchManual = UI<ControlUI_SearchManual>(search.searchManualHolder.transform, "searchManual");
			search.searchManual.cellsHolder = UI<RectTransform>(search.searchManual.transform, "cellsHolder");
			// the builder's choice: the cells' holder tall enough for the input's row and 5 result rows of the code's 110 px cells
			search.searchManual.cellsHolder.sizeDelta = new Vector2(600f, 660f);
			search.panelsHolder = UI<RectTransform>(search.transform, "panelsHolder");
			// the templates (inactive) that they copy: a result cell, which the manual search sizes by the layout element beside
			// it, and a list, whose scroller's scroll rect has its vertical scrollbar
			ControlUI_SearchManualCell cell = search.searchManual.cellPrefab = UI<ControlUI_SearchManualCell>(search.searchManual.transform, "cellPrefab");
			cell.gameObject.AddComponent<LayoutElement>();
			cell.gameObject.SetActive(false);
			ControlUI_SearchList list = search.searchListPrefab = UI<ControlUI_SearchList>(search.transform, "searchListPrefab");
			list.scroller = UI<EnhancedUI.EnhancedScroller.EnhancedScroller>(list.transform, "scroller");
			list.scroller.GetComponent<ScrollRect>().verticalScrollbar = UI<Scrollbar>(list.scroller.transform, "scrollbar");
			list.gameObject.SetActive(false);
		}

		// the selection box: SelectionBoxControl marks the body or star under the pointer (CircOver) and the selected one (CircSel,
		// which tweens between circle and hexagon), with the circle and hexagon points that CircHexPoints holds as the editor made them
		static void BuildSelectionBox(Control control)
		{
			Child<CircHexPoints>(control.gameObject, "CircHexPoints").Create();
			SelectionBoxControl box = Child<SelectionBoxControl>(control.gameObject, "SelectionBox");
			box.gameObject.layer = LayerMask.NameToLayer("Selection");
			box.CircOver = Child<SelectionBox>(box.gameObject, "CircOver");
			box.CircOver.type = SelectionBox.Type.Circ;
			box.CircSel = Child<SelectionBox>(box.gameObject, "CircSel");
			box.CircSel.type = SelectionBox.Type.CircHexTween;
			// the builder's choice of kinds and colours: the hovered one a grey circle, the selected one white, tweening to a hexagon
			box.colorOver = new Color(0.6f, 0.6f, 0.6f, 1f);
			box.colorSel = Color.white;
		}

		// the planet structure as the editor made it: a structure body for each body of PlanetStructureSource, with a layer
		// object for each of its layers (their weights in km); their models are made once the bodies' spheres are
		static void BuildPlanetStructure(SC_PlanetStructure ps)
		{
			PlanetStructureSource.Init();
			foreach (KeyValuePair<SolarBody, PlanetStructureLayer[]> source in PlanetStructureSource.Layers)
			{
				SC_PlanetStructure_Body body = Child<SC_PlanetStructure_Body>(ps.gameObject, source.Key.name);
				body.BodySource = source.Key;
				body.Layers = new SC_PlanetStructure_Layer[source.Value.Length];
				for (int i = 0; i < source.Value.Length; i++)
				{
					body.Layers[i] = Child<SC_PlanetStructure_Layer>(body.gameObject, "Layer" + i + "_" + source.Value[i].textureType);
					body.Layers[i].Weight = source.Value[i].weightKm;
				}
				// the body shown (ClearBody empties it at the start, OnBodyChange sets it): one of the structure bodies
				ps.structureBody = body;
			}
		}

		// the audio screen: its main page's rows (the music's and the sound effects' volume sliders, the song's progress slider,
		// the playlist button, the play buttons) and its songs page (the songs list, its items copied from a template)
		static void BuildAudio(ControlUI ui)
		{
			ControlUI_ScreenAudio screen = ui.ScreenAudio = UI<ControlUI_ScreenAudio>(ui.transform, "ScreenAudio");
			screen.contentMain = UI<VerticalLayoutGroup>(screen.transform, "contentMain").GetComponent<RectTransform>();
			screen.rowVolume = UI<VerticalLayoutGroup>(screen.contentMain, "rowVolume").gameObject;
			screen.rowVolumeMusic = AudioSlider(screen.rowVolume.transform, "rowVolumeMusic", ControlUI_AudioSlider.OptionsType.VolumeMusic);
			screen.rowVolumeSFX = AudioSlider(screen.rowVolume.transform, "rowVolumeSFX", ControlUI_AudioSlider.OptionsType.VolumeSFX);
			screen.rowSong = AudioSlider(screen.contentMain, "rowSong", ControlUI_AudioSlider.OptionsType.SongProgress);
			screen.titleSong = UI<TMPro.TextMeshProUGUI>(screen.rowSong.transform, "titleSong");
			screen.titleComposer = UI<TMPro.TextMeshProUGUI>(screen.rowSong.transform, "titleComposer");
			screen.rowPlaylist = UI<HorizontalLayoutGroup>(screen.contentMain, "rowPlaylist").gameObject;
			screen.buttonPlaylist = UI<UI_Stats_Element>(screen.rowPlaylist.transform, "buttonPlaylist");
			screen.rowButtons = UI<HorizontalLayoutGroup>(screen.contentMain, "rowButtons").gameObject;
			screen.buttonPlayPrev = UI<UI_Stats_Element>(screen.rowButtons.transform, "buttonPlayPrev");
			screen.buttonPlayPauseSwitch = UI<UI_Stats_Element>(screen.rowButtons.transform, "buttonPlayPauseSwitch");
			screen.buttonPlayNext = UI<UI_Stats_Element>(screen.rowButtons.transform, "buttonPlayNext");
			screen.contentSongs = UI<VerticalLayoutGroup>(screen.transform, "contentSongs").GetComponent<RectTransform>();
			ControlUI_SongsList songs = UI<ControlUI_SongsList>(screen.contentSongs, "songs");
			songs.itemPrefab = UI<ControlUI_SongsListItem>(songs.transform, "itemPrefab");
			songs.itemPrefab.gameObject.SetActive(false);
		}

		// the main menu's content pages (the scroll rect shows one), each holding its own buttons: the news page the lab's and
		// the newsletter's, the unlock page the unlock and restore buttons with the price, the credits page the composers'
		static void BuildMainMenu(ControlUI ui)
		{
			ControlUI_ScreenMainMenu menu = ui.ScreenMainMenu = UI<ControlUI_ScreenMainMenu>(ui.transform, "ScreenMainMenu");
			menu.CntUnlock = UI<VerticalLayoutGroup>(menu.transform, "CntUnlock").gameObject;
			menu.CntBtnUnlock = UI<UI_Stats_Element>(menu.CntUnlock.transform, "CntBtnUnlock");
			menu.CntBtnRestorePurchase = UI<UI_Stats_Element>(menu.CntUnlock.transform, "CntBtnRestorePurchase");
			menu.CntBtnUnlockPriceText = UI<TMPro.TextMeshProUGUI>(menu.CntBtnUnlock.transform, "CntBtnUnlockPriceText");
			menu.CntNews = UI<VerticalLayoutGroup>(menu.transform, "CntNews").gameObject;
			menu.CntBtnSpaceLab = UI<UI_Stats_Element>(menu.CntNews.transform, "CntBtnSpaceLab");
			menu.CntBtnNewsletter = UI<UI_Stats_Element>(menu.CntNews.transform, "CntBtnNewsletter");
			menu.CntMotivation = UI<VerticalLayoutGroup>(menu.transform, "CntMotivation").gameObject;
			menu.CntCredits = UI<VerticalLayoutGroup>(menu.transform, "CntCredits").gameObject;
			menu.CntBtnBrarevan = UI<UI_Stats_Element>(menu.CntCredits.transform, "CntBtnBrarevan");
			menu.CntBtnTalteto = UI<UI_Stats_Element>(menu.CntCredits.transform, "CntBtnTalteto");
		}

		// the parts that act on their screen's look: the main menu's page buttons (UI_Button), each showing its selected
		// content while its page is shown; the bottom panel tilted back in 2.5D at the screen's bottom, its buttons rising and
		// taking the hover colour under the pointer; the view select's planets list no wider than its maximum width
		static void BuildTechParts(ControlUI ui)
		{
			ControlUI_ScreenMainMenu menu = ui.ScreenMainMenu;
			menu.BtnUnlockMenu = MenuButton(menu, "BtnUnlockMenu");
			menu.BtnNews = MenuButton(menu, "BtnNews");
			menu.BtnMotivation = MenuButton(menu, "BtnMotivation");
			menu.BtnCredits = MenuButton(menu, "BtnCredits");
			ControlUI_CoreBottomPanel bottom = ui.CoreBottomPanel = UI<ControlUI_CoreBottomPanel>(ui.transform, "CoreBottomPanel");
			bottom.gameObject.AddComponent<TechUI_25D_PanelRotate>().Align = TechUI_25D_PanelRotate.Align25D.Bottom;
			// the builder's choice of the panel's place and size: a row of 400 x 100 px at the screen's bottom, its two buttons side by side
			((RectTransform)bottom.transform).sizeDelta = new Vector2(400f, 100f);
			bottom.transform.localPosition = new Vector3(0f, ((RectTransform)ui.transform).rect.yMin + 60f, 0f);
			bottom.ButtonPlay = HoverButton25D(bottom.transform, "ButtonPlay", -100f);
			bottom.ButtonTime = HoverButton25D(bottom.transform, "ButtonTime", 100f);
			ControlUI_ScreenViewSelect select = ui.ScreenViewSelect = UI<ControlUI_ScreenViewSelect>(ui.transform, "ScreenViewSelect", true);
			select.contentPlanets = UI<ControlUI_ViewSelectPlanets>(select.transform, "contentPlanets");
			// the builder's choice: the list at most 1200 px wide, as tall as the screen
			UIMaxSizeFitter fitter = select.contentPlanets.gameObject.AddComponent<UIMaxSizeFitter>();
			fitter.maxWidth = 1200f;
			((RectTransform)fitter.transform).anchorMin = new Vector2(0.5f, 0f);
			((RectTransform)fitter.transform).anchorMax = new Vector2(0.5f, 1f);
			((RectTransform)fitter.transform).sizeDelta = Vector2.zero;
		}

		static UI_Button MenuButton(ControlUI_ScreenMainMenu menu, string name)
		{
			UI_Button button = UI<UI_Button>(menu.transform, name);
			button.ContentDef = new[] { UI<TMPro.TextMeshProUGUI>(button.transform, "contentDef").gameObject };
			button.ContentSel = new[] { UI<TMPro.TextMeshProUGUI>(button.transform, "contentSel").gameObject };
			return button;
		}

		// a button of the 2.5D panel: its face rises towards the viewer by HoverZ and its background takes HoverColor (the
		// builder's choice of both) under the pointer
		static TechUI_25D_ButtonHover HoverButton25D(Transform panel, string name, float x)
		{
			TechUI_25D_ButtonHover button = UI<TechUI_25D_ButtonHover>(panel, name);
			((RectTransform)button.transform).sizeDelta = new Vector2(160f, 80f);
			button.transform.localPosition = new Vector3(x, 0f, 0f);
			button.HoverZ = -20f;
			button.HoverColor = Color.white;
			button.HoverObjects = new[] { UI<RectTransform>(button.transform, "face").gameObject };
			button.ColorObjects = new[] { UI<Image>(button.transform, "background", true).gameObject };
			return button;
		}

		static GameObject AudioSlider(Transform parent, string row, ControlUI_AudioSlider.OptionsType type)
		{
			GameObject go = UI<HorizontalLayoutGroup>(parent, row).gameObject;
			UI<ControlUI_AudioSlider>(go.transform, "slider").optionsType = type;
			return go;
		}

		// the planet menu's encyclopedia page (the body's texts and its table of parameters, the table's list made by
		// CreateParameters as the editor made it, its rows copied from a template) and its structure page (the structure texts)
		static void BuildEncyclopedia(ControlUI ui)
		{
			ControlUI_PlanetViewMenu menu = ui.PlanetViewMenu = UI<ControlUI_PlanetViewMenu>(ui.transform, "PlanetViewMenu");
			menu.EncyclopediaTexts = UI<RectTransform>(menu.transform, "EncyclopediaTexts").gameObject;
			UI<UIEncyclopediaTexts>(menu.EncyclopediaTexts.transform, "texts");
			UIEncyclopediaBodyParametersTable table = UI<UIEncyclopediaBodyParametersTable>(menu.EncyclopediaTexts.transform, "parameters");
			table.rowsParent = UI<VerticalLayoutGroup>(table.transform, "rowsParent").transform;
			UIEncyclopediaBodyParametersRow row = table.rowPrefab = UI<UIEncyclopediaBodyParametersRow>(table.transform, "rowPrefab");
			row.T_ParamName = UI<TMPro.TextMeshProUGUI>(row.transform, "T_ParamName");
			row.T_ParamValue = UI<TMPro.TextMeshProUGUI>(row.transform, "T_ParamValue");
			row.bg = UI<Image>(row.transform, "bg").gameObject;
			row.gameObject.SetActive(false);
			table.CreateParameters();
			menu.StructureTexts = UI<RectTransform>(menu.transform, "StructureTexts").gameObject;
			UI<UIStructureTexts>(menu.StructureTexts.transform, "texts");
		}

		// the date and time screen: the calendar control (the month's arrows over the calendar, whose rows and cells Create
		// made as the editor made them from its templates, shown as the prefabs' copies are), the year list (its cells made the
		// same way), the hour and minute arrows and the button back to the actual time
		static void BuildDateTime(ControlUI ui)
		{
			ControlUI_ScreenDateTime screen = ui.ScreenDateTime = UI<ControlUI_ScreenDateTime>(ui.transform, "ScreenDateTime");
			UICalendarControl control = UI<UICalendarControl>(screen.transform, "calendarControl");
			control.yearMonthArrows = UI<UIYearMonthValueArrows>(control.transform, "yearMonthArrows");
			UICalendar calendar = control.calendar = UI<UICalendar>(control.transform, "calendar");
			calendar.prefabRow = UI<HorizontalLayoutGroup>(calendar.transform, "prefabRow").gameObject;
			calendar.prefabCellDayName = UI<UICalendarCellDayName>(calendar.transform, "prefabCellDayName");
			calendar.prefabCellDayName.T_DayName = UI<TMPro.TextMeshProUGUI>(calendar.prefabCellDayName.transform, "T_DayName");
			calendar.prefabCell = UI<UICalendarCell>(calendar.transform, "prefabCell");
			calendar.prefabCell.T_Day = UI<TMPro.TextMeshProUGUI>(calendar.prefabCell.transform, "T_Day");
			foreach (Component template in new Component[] { calendar.prefabRow.transform, calendar.prefabCellDayName, calendar.prefabCell }) template.gameObject.SetActive(false);
			calendar.Create();
			foreach (GameObject row in calendar.rows) row.SetActive(true);
			foreach (UICalendarCellDayName cell in calendar.cellsDayNames) cell.gameObject.SetActive(true);
			foreach (UICalendarCell cell in calendar.cellsDays) cell.gameObject.SetActive(true);
			UIYearList years = UI<UIYearList>(screen.transform, "yearList");
			years.prefabCell = UI<UIYearListCell>(years.transform, "prefabCell");
			years.prefabCell.T_Year = UI<TMPro.TextMeshProUGUI>(years.prefabCell.transform, "T_Year");
			years.prefabCell.gameObject.SetActive(false);
			years.Create();
			foreach (UIYearListCell cell in years.cells) cell.gameObject.SetActive(true);
			UI<UIHourMinValueArrows>(screen.transform, "hourMinArrows");
			UI<UIActualTimeButton>(screen.transform, "buttonActualTime");
		}

		// the GMT screen's table of offsets, its rows and cells made by CreateTable as the editor made them, with its auto and
		// manual buttons; the row and cell prefabs are inactive templates here, so their copies are shown as the prefabs' are
		static void BuildGMTTable(ControlUI ui)
		{
			ui.ScreenGMT = UI<ControlUI_ScreenGMT>(ui.transform, "ScreenGMT");
			ControlUI_GMTTable table = UI<ControlUI_GMTTable>(ui.ScreenGMT.transform, "gmtTable");
			table.buttonAuto = UI<UI_Stats_Element>(table.transform, "buttonAuto");
			table.buttonManual = UI<UI_Stats_Element>(table.transform, "buttonManual");
			table.cellsParent = UI<VerticalLayoutGroup>(table.transform, "cellsParent").gameObject;
			table.prefabRow = UI<HorizontalLayoutGroup>(table.transform, "prefabRow").gameObject;
			table.prefabRow.SetActive(false);
			table.prefabCell = UI<ControlUI_GMTTableCell>(table.transform, "prefabCell");
			table.prefabCell.topic = UI<TMPro.TextMeshProUGUI>(table.prefabCell.transform, "topic");
			table.prefabCell.gameObject.SetActive(false);
			table.CreateTable();
			foreach (GameObject row in table.rows) row.SetActive(true);
			foreach (ControlUI_GMTTableCell cell in table.cells) cell.gameObject.SetActive(true);
		}

		// the options screen's view pages: each view's options (its Options component, on the view's object where ControlSSS3's
		// view save looks for it) with a switch for each of its values
		// (an OptionsUI over a button, named by the value, that the value keeps in its ui), on the page that
		// ControlUI_ScreenOptions shows for that view; and its system page
		static void BuildViewOptions(ControlUI ui, ControlSSS3 sss3)
		{
			ControlUI_ScreenOptions screen = ui.ScreenOptions = UI<ControlUI_ScreenOptions>(ui.transform, "ScreenOptions");
			screen.ContentHeliocentric = OptionsPage(screen, "ContentHeliocentric", sss3.view_heliocentric.options = sss3.view_heliocentric.gameObject.AddComponent<Options_View_Heliocentric>());
			screen.ContentNightsky = OptionsPage(screen, "ContentNightsky", sss3.view_nightsky.options = sss3.view_nightsky.gameObject.AddComponent<Options_View_Nightsky>());
			// the night sky's page also tells whether the device's orientation can turn the sky, and holds the sensors' switches
			UI<Options_DeviceOrientationSupported>(screen.ContentNightsky.transform, "deviceOrientationSupported");
			UI<TempOptionsAccGyro>(screen.ContentNightsky.transform, "accGyro").deviceOrientation = sss3.view_nightsky.deviceOrientation;
			screen.ContentPlanetSystem = OptionsPage(screen, "ContentPlanetSystem", sss3.view_planetSystem.options = sss3.view_planetSystem.gameObject.AddComponent<Options_View_PlanetSystem>());
			screen.ContentStarsNear = OptionsPage(screen, "ContentStarsNear", sss3.view_starsNear.options = sss3.view_starsNear.gameObject.AddComponent<Options_View_StarsNear>());
			BuildPlacePage(screen);
			// the system page: its language and resolution buttons show their setting in the text they hold
			Options_System system = screen.ContentSystem = UI<Options_System>(screen.transform, "ContentSystem");
			foreach (string button in new[] { "ButtonLanguage", "ButtonResolution" })
			{
				UI_Stats_Element element = UI<UI_Stats_Element>(system.transform, button);
				UI<TMPro.TextMeshProUGUI>(element.transform, "text");
				if (button == "ButtonLanguage") system.ButtonLanguage = element; else system.ButtonResolution = element;
			}
			// the system page's sliders: the texture quality's on the slider's object (its pointer's down and up are the slider's),
			// the UI size's told of the slider's drag by the scene's event trigger
			OptionsUI_SliderTextureQuality quality = UI<OptionsUI_SliderTextureQuality>(system.transform, "sliderTextureQuality");
			quality.slider = quality.gameObject.AddComponent<Slider>();
			quality.sliderHandle = SliderHandle(quality.slider, out quality.T_sliderHandleText);
			OptionsUI_SliderUISize size = UI<OptionsUI_SliderUISize>(system.transform, "sliderUISize");
			size.slider = UI<Slider>(size.transform, "slider");
			// the builder's choice of the UI size's range: half to one and a half times
			size.slider.minValue = 0.5f;
			size.slider.maxValue = 1.5f;
			size.sliderHandle = SliderHandle(size.slider, out size.T_sliderHandleText);
			EventTrigger trigger = size.slider.gameObject.AddComponent<EventTrigger>();
			trigger.triggers.Add(Trigger(EventTriggerType.BeginDrag, e => size.OnBeginDrag((PointerEventData)e)));
			trigger.triggers.Add(Trigger(EventTriggerType.EndDrag, e => size.OnEndDrag((PointerEventData)e)));
			// the stars count's slider (StarsList's limit, from LimitCountMin to the catalogue's count); the builder's choice: it
			// sits 200 below the page's middle, clear of the other sliders there
			OptionsUI_SliderStarsCount stars = UI<OptionsUI_SliderStarsCount>(system.transform, "sliderStarsCount");
			((RectTransform)stars.transform).anchoredPosition = new Vector2(0f, -200f);
			stars.slider = UI<Slider>(stars.transform, "slider");
			stars.sliderHandle = SliderHandle(stars.slider, out stars.T_sliderHandleText);
			// the system page's lists, which its language and resolution buttons open: a button for each (copied from a template),
			// in the screen's table, a scroll rect (the screen shows a page of the table in it) whose items scroll it, back at
			// its top each time it shows
			screen.ContentTableHolder = UI<RectTransform>(screen.transform, "ContentTableHolder").gameObject;
			ScrollRect table = UI<ScrollRect>(screen.ContentTableHolder.transform, "scrollRect");
			table.gameObject.AddComponent<UI_ScrollRect_InteractableItemControl>();
			table.gameObject.AddComponent<UI_ScrollRect_ScrollToTop>();
			screen.ContentLanguage = VList<Options_System_Language>(table.transform, "ContentLanguage").gameObject;
			screen.ContentResolution = VList<Options_System_Resolution>(table.transform, "ContentResolution").gameObject;
		}

		// a slider's handle, with the text that it carries, handing the pointer's press and drag on to its slider
		static UI_Stats_Element SliderHandle(Slider slider, out TMPro.TextMeshProUGUI text)
		{
			UI_Stats_Element handle = UI<UI_Stats_Element>(slider.transform, "handle");
			handle.gameObject.AddComponent<UI_Slider_InteractableItem>();
			slider.handleRect = (RectTransform)handle.transform;
			text = UI<TMPro.TextMeshProUGUI>(handle.transform, "T_sliderHandleText");
			return handle;
		}

		static EventTrigger.Entry Trigger(EventTriggerType type, UnityEngine.Events.UnityAction<BaseEventData> call)
		{
			EventTrigger.Entry entry = new EventTrigger.Entry { eventID = type };
			entry.callback.AddListener(call);
			return entry;
		}

		static T VList<T>(Transform table, string name) where T : OptionsUI_VListScreen
		{
			T list = UI<T>(table, name);
			list.gameObject.SetActive(false);
			list.buttonsParent = UI<VerticalLayoutGroup>(list.transform, "buttonsParent").transform;
			OptionsUI_VListButton template = list.buttonPrefab = UI<OptionsUI_VListButton>(list.transform, "buttonPrefab");
			template.T_Name = UI<TMPro.TextMeshProUGUI>(template.transform, "T_Name");
			template.gameObject.SetActive(false);
			return list;
		}

		// the options screen's place page: the world map with its pin, and the city buttons (the list's default cities, made as
		// the editor made them, each named by its city: the builder's choice) with the actual location's button first
		static void BuildPlacePage(ControlUI_ScreenOptions screen)
		{
			GameObject page = screen.ContentLocation = UI<RectTransform>(screen.transform, "ContentLocation").gameObject;
			UIGeoWorldMap map = UI<UIGeoWorldMap>(page.transform, "worldMap");
			map.pointer = UI<RectTransform>(map.transform, "pointer");
			UIGeoCityButtonList cities = UI<UIGeoCityButtonList>(page.transform, "cities");
			cities.buttonsParent = UI<VerticalLayoutGroup>(cities.transform, "buttonsParent").GetComponent<RectTransform>();
			UIGeoActualLocationButton actual = cities.buttonActualLocation = UI<UIGeoActualLocationButton>(cities.buttonsParent, "buttonActualLocation");
			actual.T_City = UI<TMPro.TextMeshProUGUI>(actual.transform, "T_City");
			actual.T_Find = UI<TMPro.TextMeshProUGUI>(actual.transform, "T_Find");
			actual.T_Finding = UI<TMPro.TextMeshProUGUI>(actual.transform, "T_Finding");
			actual.T_Error = UI<TMPro.TextMeshProUGUI>(actual.transform, "T_Error");
			UIGeoCityButton template = cities.buttonPrefab = UI<UIGeoCityButton>(cities.transform, "buttonPrefab");
			template.T_City = UI<TMPro.TextMeshProUGUI>(template.transform, "T_City");
			template.gameObject.SetActive(false);
			cities.CreateDefaultCityButtons();
			foreach (UIGeoCityButton button in cities.buttons) button.name = button.city.name;
		}

		static GameObject OptionsPage(ControlUI_ScreenOptions screen, string name, Options options)
		{
			GameObject page = UI<RectTransform>(screen.transform, name).gameObject;
			foreach (Options.Value value in options.options)
			{
				OptionsUI toggle = UI<OptionsUI>(page.transform, value.name);
				toggle.actionType = OptionsUI.ActionType.Switch;
				toggle.statsElements = new[] { UI<UI_Stats_Element>(toggle.transform, "button") };
				toggle.statsElementsInv = new UI_Stats_Element[0];
				value.ui = new[] { toggle };
			}
			return page;
		}

		// the night sky's play speed slider is the time play screen's, with its own Scrollbar beside it (RequireComponent); it
		// wakes as the scene loads, before ControlUI hides its screens and before the night sky sets its range (the stand-in
		// wakes a parent before its children, so the slider wakes on its own and then joins the screen)
		static void BuildTimePlaySlider(ControlUI ui, ViewNightsky nightsky)
		{
			ui.ScreenTimePlay = UI<ControlUI_ScreenTimePlay>(ui.transform, "ScreenTimePlay");
			GameObject go = Inactive("playSpeedSlider");
			go.AddComponent<RectTransform>();
			ControlUI_ScreenTimePlaySlider slider = nightsky.playSpeedSlider = go.AddComponent<ControlUI_ScreenTimePlaySlider>();
			slider.slider = slider.GetComponent<Scrollbar>();
			go.SetActive(true);
			go.transform.SetParent(ui.ScreenTimePlay.transform, false);
		}

		// the structure's layer boxes over the screen: their holders are parts of the canvas (RectTransforms, which the list
		// stretches along the body), the boxes' one laid out in a column
		static void BuildStructureBoxes(ControlUI ui)
		{
			PlanetStructure_UILayerBoxList boxes = ui.StructureUILayerBoxes = UI<PlanetStructure_UILayerBoxList>(ui.transform, "StructureUILayerBoxes");
			boxes.boxesParent = UI<VerticalLayoutGroup>(boxes.transform, "boxesParent").transform;
			boxes.lineBoxesParent = UI<RectTransform>(boxes.transform, "lineBoxesParent");
			// the templates (inactive) of a layer's box and its line, each sized by the layout element beside it
			boxes.boxPrefab = UI<PlanetStructure_UILayerBox>(boxes.transform, "boxPrefab");
			boxes.boxPrefab.gameObject.AddComponent<LayoutElement>();
			boxes.boxPrefab.gameObject.SetActive(false);
			boxes.lineBoxPrefab = UI<PlanetStructure_UILineBox>(boxes.transform, "lineBoxPrefab");
			boxes.lineBoxPrefab.gameObject.AddComponent<LayoutElement>();
			boxes.lineBoxPrefab.gameObject.SetActive(false);
		}

		// the editor made the layer models in its open scene, where every object is active (SphereSaturn's halves look for their
		// ring among their active children): the structure is held as an active root meanwhile, then put back under Control,
		// its structure bodies cleared as its Awake clears them when the scene starts
		static void CreateStructureModels(SC_PlanetStructure ps)
		{
			Transform control = ps.transform.parent;
			ps.transform.SetParent(null, false);
			ps.CreateAllBodyLayerModels();
			ps.transform.SetParent(control, false);
			ps.ClearBody();
		}

		static T View<T>(GameObject parent, string name) where T : ViewConstruct
		{
			T view = Child<T>(parent, name);
			view.gameObject.SetActive(false);
			return view;
		}

		// the cameras, each drawing its layer; the UI camera is the main one
		static CameraControl BuildCameras(GameObject controlGo)
		{
			CameraControl cc = Child<CameraControl>(controlGo, "CameraControl");
			cc.Camera_UI = Cam(cc, "Camera_UI", 5);
			cc.Camera_UI.gameObject.tag = "MainCamera";
			cc.Camera_Skybox = Cam(cc, "Camera_Skybox", LayerMask.NameToLayer("Skybox"));
			cc.Camera_Stars = Cam(cc, "Camera_Stars", LayerMask.NameToLayer("Stars"));
			cc.Camera_SolarSystem = Cam(cc, "Camera_SolarSystem", LayerMask.NameToLayer("SolarSystem"));
			cc.Camera_PlanetSystem = Cam(cc, "Camera_PlanetSystem", LayerMask.NameToLayer("PlanetSystem"));
			cc.Camera_Body = Cam(cc, "Camera_Body", LayerMask.NameToLayer("Body"));
			cc.Camera_Observer = Cam(cc, "Camera_Observer", LayerMask.NameToLayer("Observer"));
			return cc;
		}

		static Camera Cam(CameraControl cc, string name, int layer)
		{
			Camera camera = Child<Camera>(cc.gameObject, name);
			camera.cullingMask = 1 << layer;
			camera.fieldOfView = 60f;
			return camera;
		}

		// ---- stars: the catalogue that StarsList holds serialized, read from the small catalogue that ships ----
		static SCStars BuildStars(GameObject controlGo)
		{
			SCStars stars = Child<SCStars>(controlGo, "Stars");
			stars.gameObject.layer = LayerMask.NameToLayer("Stars");
			StarsList list = stars.gameObject.AddComponent<StarsList>();
			LoadCatalogue(list);
			stars.particles = Child<StarsParticles>(stars.gameObject, "Particles");
			stars.particles.particleSystem = stars.particles.gameObject.AddComponent<ParticleSystem>();
			stars.particles.gameObject.AddComponent<ParticleSystemRenderer>().sharedMaterial = new Material(Shader.Find("Blank"));
			stars.starsTopics = Child<StarsTopics>(stars.gameObject, "StarsTopics");
			stars.constLines = Child<ConstellationLines>(stars.gameObject, "ConstellationLines");
			stars.constTopics = Child<ConstellationTopics>(stars.gameObject, "ConstellationTopics");
			stars.selection = Child<StarsSelection>(stars.gameObject, "StarsSelection");
			return stars;
		}

		// LegacyStars.txt: the stars, one a line as StarInfo.CreateFromLine reads them (the Sun first);
		// LegacyConstellations.txt: a constellation a line, "abbreviation|Latin name|genitive|lines" (lines: HYG ids, empty between strokes)
		public static void LoadCatalogue(StarsList list)
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			try
			{
				List<StarInfo> stars = new List<StarInfo>();
				foreach (string line in Lines("LegacyStars")) stars.Add(StarInfo.CreateFromLine(line, stars.Count));
				list.stars = stars.ToArray();
				List<int> named = new List<int>(), main = new List<int>(), bayer = new List<int>(), indi = new List<int>();
				foreach (StarInfo star in list.stars)
				{
					indi.Add(star.key);
					if (star.VMag < 2.5f) main.Add(star.key);
					if (!string.IsNullOrEmpty(star.Name)) named.Add(star.key);
					// the stars known by a name or a Bayer letter (SearchNames looks up both)
					if (!string.IsNullOrEmpty(star.Name) || star.ID_Bayer != -1) bayer.Add(star.key);
				}
				list.starKeysIndi = indi.ToArray();
				list.starKeysMain = main.ToArray();
				list.starKeysNamed = named.ToArray();
				list.starKeysNamedBayer = bayer.ToArray();

				List<ConstellationInfo> constellations = new List<ConstellationInfo>();
				List<string> lines = new List<string>();
				foreach (string line in Lines("LegacyConstellations"))
				{
					string[] parts = line.Split(new[] { '|' }, 4);
					ConstellationInfo c = new ConstellationInfo(constellations.Count);
					c.CreateConstNamesFromLine(parts[0] + "|" + parts[1] + "|" + parts[2]);
					c.nameLocalized = c.nameActual = c.nameLatin;
					constellations.Add(c);
					lines.Add(parts[3]);
				}
				list.constellations = constellations.ToArray();
				StarsList.A = list;
				for (int i = 0; i < constellations.Count; i++)
				{
					constellations[i].CreateDataFromStars();
					constellations[i].CreateConstLineDataFromLine(lines[i]);
				}
			}
			finally { CultureInfo.CurrentCulture = culture; }
		}

		static IEnumerable<string> Lines(string resource)
		{
			foreach (string line in Resources.Load<TextAsset>(resource).text.Split('\n'))
			{
				string l = line.TrimEnd('\r');
				if (l.Length > 0 && !l.StartsWith("#")) yield return l;
			}
		}

		// ---- the solar system: the Sun, planets and their moons (children of their planet), dwarf planets, comets ----
		static SCSolarSystem BuildSolarSystem(GameObject controlGo)
		{
			SCSolarSystem ss = Child<SCSolarSystem>(controlGo, "SolarSystem");
			ss.gameObject.layer = LayerMask.NameToLayer("SolarSystem");
			Transform h = ss.transform;
			ss.Sun = Body<CalcSun, SphereSun>(h, "Sun");

			ss.Mercury = Body<CalcMercury>(h, "Mercury");
			ss.Venus = Body<CalcVenus, SphereVenus>(h, "Venus");
			ss.Earth = Body<CalcEarthOrbit, SphereEarth>(h, "Earth");
			ss.Mars = Body<CalcMars>(h, "Mars");
			ss.Jupiter = Body<CalcJupiter>(h, "Jupiter");
			ss.Saturn = Body<CalcSaturn, SphereSaturn>(h, "Saturn");
			ss.Uranus = Body<CalcUranus, SphereUranus>(h, "Uranus");
			ss.Neptune = Body<CalcNeptune>(h, "Neptune");

			ss.Moon = Body<CalcMoon>(ss.Earth.transform, "Moon");
			ss.Phobos = Body<CalcPhobos>(ss.Mars.transform, "Phobos");
			ss.Deimos = Body<CalcDeimos>(ss.Mars.transform, "Deimos");
			ss.Io = Body<CalcIo>(ss.Jupiter.transform, "Io");
			ss.Europa = Body<CalcEuropa>(ss.Jupiter.transform, "Europa");
			ss.Ganymede = Body<CalcGanymede>(ss.Jupiter.transform, "Ganymede");
			ss.Callisto = Body<CalcCallisto>(ss.Jupiter.transform, "Callisto");
			Transform s = ss.Saturn.transform;
			ss.Mimas = Body<CalcMimas>(s, "Mimas");
			ss.Enceladus = Body<CalcEnceladus>(s, "Enceladus");
			ss.Tethys = Body<CalcTethys>(s, "Tethys");
			ss.Dione = Body<CalcDione>(s, "Dione");
			ss.Rhea = Body<CalcRhea>(s, "Rhea");
			ss.Titan = Body<CalcTitan>(s, "Titan");
			ss.Hyperion = Body<CalcHyperion>(s, "Hyperion");
			ss.Iapetus = Body<CalcIapetus>(s, "Iapetus");
			Transform u = ss.Uranus.transform;
			ss.Miranda = Body<CalcMiranda>(u, "Miranda");
			ss.Ariel = Body<CalcAriel>(u, "Ariel");
			ss.Umbriel = Body<CalcUmbriel>(u, "Umbriel");
			ss.Titania = Body<CalcTitania>(u, "Titania");
			ss.Oberon = Body<CalcOberon>(u, "Oberon");
			ss.Puck = Body<CalcPuck>(u, "Puck");
			ss.Triton = Body<CalcTriton>(ss.Neptune.transform, "Triton");
			ss.Proteus = Body<CalcProteus>(ss.Neptune.transform, "Proteus");
			ss.Earth.PlanetSystem = new[] { ss.Moon };
			ss.Mars.PlanetSystem = new[] { ss.Phobos, ss.Deimos };
			ss.Jupiter.PlanetSystem = new[] { ss.Io, ss.Europa, ss.Ganymede, ss.Callisto };
			ss.Saturn.PlanetSystem = new[] { ss.Mimas, ss.Enceladus, ss.Tethys, ss.Dione, ss.Rhea, ss.Titan, ss.Hyperion, ss.Iapetus };
			ss.Uranus.PlanetSystem = new[] { ss.Miranda, ss.Ariel, ss.Umbriel, ss.Titania, ss.Oberon, ss.Puck };
			ss.Neptune.PlanetSystem = new[] { ss.Triton, ss.Proteus };

			ss.Ceres = Body<CalcCeres>(h, "Ceres");
			ss.Eris = Body<CalcEris>(h, "Eris");
			ss.Haumea = Body<CalcHaumea>(h, "Haumea");
			ss.Makemake = Body<CalcMakemake>(h, "Makemake");
			ss.Pluto = Body<CalcPluto>(h, "Pluto");

			ss.Comet67P = Comet<Calc67P>(h, "Comet67P");
			ss.CometEncke = Comet<CalcEncke>(h, "CometEncke");
			ss.CometHalley = Comet<CalcHalley>(h, "CometHalley");
			ss.CometISON = Comet<CalcISON>(h, "CometISON");
			ss.CometLinear209p = Comet<CalcLinear209p>(h, "CometLinear209p");
			ss.CometLovejoy2011 = Comet<CalcLovejoy2011>(h, "CometLovejoy2011");
			ss.CometLovejoy2013 = Comet<CalcLovejoy2013>(h, "CometLovejoy2013");
			ss.CometPanStarrs = Comet<CalcPanStarrs>(h, "CometPanStarrs");
			ss.CometSidingSpring = Comet<CalcSidingSpring>(h, "CometSidingSpring");

			ss.SunLight = Child<Light>(ss.gameObject, "SunLight");
			return ss;
		}

		static SolarBody Body<TCalc>(Transform parent, string name) where TCalc : CalcOrbital
		{
			return Body<TCalc, SphereBody>(parent, name);
		}

		// a body: its Calc and its orbit line on it, its model (a sphere of the body's kind, with its quad) as child
		static SolarBody Body<TCalc, TSphere>(Transform parent, string name) where TCalc : CalcOrbital where TSphere : SphereBody
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent, false);
			go.layer = parent.gameObject.layer;
			SolarBody body = go.AddComponent<SolarBody>();
			body.Calc = go.AddComponent<TCalc>();
			body.PlanetSystem = new SolarBody[0];
			body.Model = new GameObject("Model").transform;
			body.Model.SetParent(go.transform, false);
			body.Model.gameObject.layer = go.layer;
			body.Orbit = go.AddComponent<OrbitalLine>();
			body.ModelSphere = Child<TSphere>(body.Model.gameObject, "Sphere");
			body.ModelSphere.originalBody = body;
			// the effects that the sphere of the body's kind finds beside it
			GameObject sphere = body.ModelSphere.gameObject;
			if (body.ModelSphere is SphereEarth) { sphere.AddComponent<SgtAtmosphere>(); sphere.AddComponent<SgtCloudsphere>(); }
			if (body.ModelSphere is SphereSun) { sphere.AddComponent<SgtCorona>(); sphere.AddComponent<SgtProminence>(); }
			if (body.ModelSphere is SphereUranus) Child<SgtRing>(sphere, "Ring");
			if (body.ModelSphere is SphereSaturn)
			{
				sphere.AddComponent<SgtShadowLayer>();
				sphere.AddComponent<SgtSphereShadow>();
				Child<SgtRing>(sphere, "Ring").gameObject.AddComponent<SgtRingShadow>();
			}
			body.Quad = Child<QuadParticle>(body.Model.gameObject, "Quad");
			return body;
		}

		static SolarBody Comet<TCalc>(Transform parent, string name) where TCalc : CalcOrbital
		{
			SolarBody body = Body<TCalc>(parent, name);
			UnityEngine.Object.DestroyImmediate(body.ModelSphere.gameObject);
			UnityEngine.Object.DestroyImmediate(body.Quad.gameObject);
			body.ModelSphere = null;
			body.Quad = null;
			body.ModelComet = Child<CometModel>(body.Model.gameObject, "Comet");
			return body;
		}
	}
}
