// The SSS3 edition's scene: the engine's scene with SSS3Engine, its view presets (with the geo's lat/lon element on the
// Earth), options and intro, and the SSS3 canvas (SSS3UIControl and its screens, each screen's buttons, texts and
// parts as child objects named after their fields); activated as EngineSwitcher does for ProjectSwitcher.Project.SSS3.
// The canvas is one of the engine's specials: the engine's activation switches it on.
using System;
using System.Reflection;
using com.kleberswf.lib.core;
using DrariFen;
using DrariFen.DeepSpace;
using DrariFen.PreloaderAddons;
using DrariFen.SSS3;
using DrariFen.SSS3.UI;
using DrariFen.SSS3.UI.Screens;
using DrariFen.Stars;
using DrariFen.UI;
using DrariFen.UI.Calendar;
using DrariFen.UI.YearsList;
using DrariFen.SSS3.UI.Screens.Components.AudioPlayer;
using SelectLanguage = DrariFen.SSS3.UI.Screens.Components.OptionsVList.SelectLanguage;
using SelectResolution = DrariFen.SSS3.UI.Screens.Components.OptionsVList.SelectResolution;
using EnhancedUI.EnhancedScroller;
using UnityEngine.UI;
using CitiesList = DrariFen.SSS3.UI.Screens.Components.Geo.CitiesList;
using SearchInput = DrariFen.SSS3.UI.Screens.Components.Search.Input;
using SearchPanels = DrariFen.SSS3.UI.Screens.Components.Search.Panels;
using SongsList = DrariFen.SSS3.UI.Screens.Components.AudioPlayer.SongsList;
using StarNodeTable = DrariFen.SSS3.UI.Screens.Components.SceneView.PlanetMenuAddons.ContentStarsEncyclopedia.StarNodeTable;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using static Player.SolarSystemScene;

namespace Player
{
	public static class Sss3Scene
	{
		// the screens by their hierarchy path: ScreensPath + the screen's field name (mainMenu, search, timePlay, ...)
		public const string ScreensPath = "Canvas/canvasOffset/";

		public static SolarSystemScene Build()
		{
			Singleton<ProjectSwitcher>.Instance.project = ProjectSwitcher.Project.SSS3;
			SolarSystemScene scene = SolarSystemScene.Build<SSS3Engine>();
			SSS3Engine engine = (SSS3Engine)scene.engine;
			GameObject engineGo = engine.gameObject;

			// the geo's place on the Earth, where the night sky preset stands
			LatLonElement latLon = LatLon(scene, "latLon", SolarSystemScene.Find(scene, "earth"), 0f, 0f);
			latLon.geo = scene.geo;

			// the prefabs' art: the path line's material, the particles'
			new SceneBuilder(Prefabs.A.transform).Fill(Prefabs.A.pathLine, Prefabs.A.particle, Prefabs.A.particleComet);

			// the Earth's model is the Earth's own (night lights, specular map, its atmosphere)
			Body earth = SolarSystemScene.Find(scene, "earth").body;
			GameObject earthModel = earth.model.gameObject;
			UnityEngine.Object.DestroyImmediate(earth.model);
			earth.model = earth.modelPlanet = earthModel.AddComponent<ModelEarth>();
			earth.modelPlanet.id = earth.id;

			MilkyWay(scene);
			RenderBodyStageOf();

			engine.viewPresets = Child<ViewPresets>(engineGo, "ViewPresets");
			engine.viewPresets.engine = engine;
			engine.viewPresets.latLon = latLon;
			engine.options = Child<SSS3Options>(engineGo, "Options");
			engine.options.engine = engine;
			engine.intro = Child<SSS3Intro>(engineGo, "Intro");

			engine.ui = BuildCanvas(scene, engine);
			engine.engineSpecials = new[] { engine.ui.gameObject };
			engine.viewPresets.timeplaySlider = engine.ui.timePlay.timePlaySlider;
			WireViewAddons(scene, engine.ui);

			// as the scene's deserializer gives them: the engine's components' serialized classes made, lists empty
			Placeholders.SerializedDefaults(engineGo);
			LocalPools(engineGo);
			LocalPools(engine.ui.gameObject);
			return scene;
		}

		// the scenes of the edition: the preloader's (the name that SSS3Engine's restart loads) and the engine's, which
		// the preloader loads (its name is the builder's choice, set as the preloader's sceneName)
		public const string PreloaderScene = "EnginePreloader";
		public const string EngineScene = "Engine";

		// the engine's scene last loaded
		public static SolarSystemScene Current;

		// the host's start of the SSS3 edition: the scenes registered in build order, then the preloader's scene, which
		// loads the engine's; there the scene's EngineSwitcher wakes up and activates SSS3Engine
		public static void Start()
		{
			Host.Start();
			Current = null;
			Singleton<ProjectSwitcher>.Instance.project = ProjectSwitcher.Project.SSS3;
			SceneManager.RegisterScene(PreloaderScene, BuildPreloader);
			SceneManager.RegisterScene(EngineScene, () =>
			{
				Current = Build();
				SolarSystemScene.WakeEngineSwitcher(Current);
			});
			BuildPreloader();
		}

		// the preloader's scene: its UI and scene cameras, a canvas with the logo, the planet's image, the loading bar, the
		// download progress and the prompts, the planet (six sides) that the scene camera shows, and Preloader_Save
		public static void BuildPreloader()
		{
			Camera cameraUI = Child<Camera>(new GameObject("Cameras"), "CameraUI");
			Camera cameraScene = Child<Camera>(cameraUI.transform.parent.gameObject, "CameraScene");
			UIPreloaderPlanet planet = Child<UIPreloaderPlanet>(cameraScene.gameObject, "PreloaderPlanet");
			planet.sides = new Renderer[6];
			for (int i = 0; i < 6; i++)
				planet.sides[i] = Placeholders.Quad(Child<Transform>(planet.gameObject, "Side" + i).gameObject).GetComponent<MeshRenderer>();
			planet.shader = Shader.Find("Blank");
			// the planet that the preloader shows: the Earth, whose bundles ship (the builder's choice)
			planet.id = "earth";

			GameObject canvas = Inactive("PreloaderCanvas");
			canvas.AddComponent<RectTransform>();
			canvas.AddComponent<Canvas>().worldCamera = cameraUI;
			canvas.AddComponent<UnityEngine.UI.CanvasScaler>();
			CanvasUtils utils = canvas.AddComponent<CanvasUtils>();
			utils.canvasScaler = canvas.AddComponent<CanvasUtils_Scaler>();

			GameObject go = Inactive("Preloader");
			Preloader_Save preloader = go.AddComponent<Preloader_Save>();
			preloader.sceneName = EngineScene;
			preloader.canvasUtils = utils;
			preloader.cameraUI = cameraUI;
			preloader.cameraScene = cameraScene;
			preloader.preloaderPlanet = planet;

			preloader.contentPreloaderGraphics = UI<UITweenOpener>(canvas.transform, "contentPreloaderGraphics");
			Transform graphics = preloader.contentPreloaderGraphics.transform;
			preloader.preloaderImageLogoHolder = UI<RectTransform>(graphics, "preloaderImageLogoHolder");
			preloader.preloaderImageLogo = UI<CanvasGroup>(preloader.preloaderImageLogoHolder, "preloaderImageLogo");
			preloader.preloaderImagePlanetHolder = UI<RectTransform>(graphics, "preloaderImagePlanetHolder");
			preloader.preloaderImagePlanet = UI<UnityEngine.UI.RawImage>(preloader.preloaderImagePlanetHolder, "preloaderImagePlanet");
			preloader.preloaderBar = UI<UIPreloaderBar_Old>(graphics, "preloaderBar");
			preloader.preloaderBar.rectLeft = UI<RectTransform>(preloader.preloaderBar.transform, "rectLeft");
			preloader.preloaderBar.rectRight = UI<RectTransform>(preloader.preloaderBar.transform, "rectRight");
			preloader.preloaderBar.fieldPercent = UI<TextMeshProUGUI>(preloader.preloaderBar.transform, "fieldPercent");

			preloader.contentDownloadProgress = UI<UITweenOpener>(canvas.transform, "contentDownloadProgress");
			Transform progress = preloader.contentDownloadProgress.transform;
			preloader.contentDownloadProgress_CntTypeSize = UI<RectTransform>(progress, "CntTypeSize").gameObject;
			preloader.contentDownloadProgress_CntTypeSize_FieldSizeDownloaded = UI<TextMeshProUGUI>(preloader.contentDownloadProgress_CntTypeSize.transform, "FieldSizeDownloaded");
			preloader.contentDownloadProgress_CntTypeSize_FieldSizeTotal = UI<TextMeshProUGUI>(preloader.contentDownloadProgress_CntTypeSize.transform, "FieldSizeTotal");
			preloader.contentDownloadProgress_CntTypePercent = UI<RectTransform>(progress, "CntTypePercent").gameObject;
			preloader.contentDownloadProgress_CntTypePercent_FieldPercent = UI<TextMeshProUGUI>(preloader.contentDownloadProgress_CntTypePercent.transform, "FieldPercent");

			preloader.contentPopup = UI<UITweenOpener>(canvas.transform, "contentPopup");
			Transform popup = preloader.contentPopup.transform;
			preloader.contentPopup_CntPromptNoConnection = UI<RectTransform>(popup, "CntPromptNoConnection").gameObject;
			preloader.contentPopup_CntPromptNoConnection_ButtonDownload = UI<UIButton>(preloader.contentPopup_CntPromptNoConnection.transform, "ButtonDownload");
			preloader.contentPopup_CntPromptNoConnection_ButtonDownload_FieldSize = UI<TextMeshProUGUI>(preloader.contentPopup_CntPromptNoConnection_ButtonDownload.transform, "FieldSize");
			preloader.contentPopup_CntPromptNoConnection_ButtonExit = UI<UIButton>(preloader.contentPopup_CntPromptNoConnection.transform, "ButtonExit");
			preloader.contentPopup_CntPromptNoWifi = UI<RectTransform>(popup, "CntPromptNoWifi").gameObject;
			preloader.contentPopup_CntPromptNoWifi_ButtonDownload = UI<UIButton>(preloader.contentPopup_CntPromptNoWifi.transform, "ButtonDownload");
			preloader.contentPopup_CntPromptNoWifi_ButtonDownload_FieldSize = UI<TextMeshProUGUI>(preloader.contentPopup_CntPromptNoWifi_ButtonDownload.transform, "FieldSize");
			preloader.contentPopup_CntPromptNoWifi_ButtonExit = UI<UIButton>(preloader.contentPopup_CntPromptNoWifi.transform, "ButtonExit");
			preloader.contentPopup_CntPromptError = UI<RectTransform>(popup, "CntPromptError").gameObject;
			preloader.contentPopup_CntPromptError_ButtonRetry = UI<UIButton>(preloader.contentPopup_CntPromptError.transform, "ButtonRetry");
			preloader.contentPopup_CntPromptError_ButtonExit = UI<UIButton>(preloader.contentPopup_CntPromptError.transform, "ButtonExit");
			preloader.contentPopup_CntPromptError_FieldErrorMessage = UI<TextMeshProUGUI>(preloader.contentPopup_CntPromptError.transform, "FieldErrorMessage");

			new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
			Placeholders.SerializedDefaults(canvas);
			canvas.SetActive(true);
			go.SetActive(true);
		}

		// the canvas (inactive until the engine activates it): the control, its canvas utils and scaler, a screen a child
		static SSS3UIControl BuildCanvas(SolarSystemScene scene, SSS3Engine engine)
		{
			GameObject canvas = Inactive("Canvas");
			canvas.AddComponent<RectTransform>();
			Canvas canvasComponent = canvas.AddComponent<Canvas>();
			canvas.AddComponent<UnityEngine.UI.GraphicRaycaster>();
			canvasComponent.renderMode = RenderMode.ScreenSpaceCamera;
			// its camera beside it (the builder's choice): Unity places the canvas in front of its camera, which it would carry along as its child
			canvasComponent.worldCamera = new GameObject("UICamera").AddComponent<Camera>();
			CanvasUtils utils = canvas.AddComponent<CanvasUtils>();
			utils.canvasScaler = canvas.AddComponent<CanvasUtils_Scaler>();
			SSS3UIControl ui = canvas.AddComponent<SSS3UIControl>();
			ui.engine = engine;
			ui.canvasUtils = utils;
			ui.canvasOffset = UI<RectTransform>(canvas.transform, "canvasOffset", true);

			GameObject templates = Inactive("UITemplates");
			foreach (FieldInfo field in typeof(SSS3UIControl).GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (!typeof(SSS3UIScreen).IsAssignableFrom(field.FieldType)) continue;
				RectTransform rect = UI<RectTransform>(ui.canvasOffset, field.Name, true);
				field.SetValue(ui, rect.gameObject.AddComponent(field.FieldType));
			}
			ScreenParts(scene, ui, templates.transform);
			new SceneBuilder(templates.transform).HoldUnder(engine.gameObject).Fill(canvas.GetComponentsInChildren<SSS3UIScreen>(true));
			SystemSettingsSliders(ui.options.contentSystemSettings);
			return ui;
		}

		// the system settings' sliders (stars count, UI size, texture quality) each in a row of its own under the page's buttons,
		// a background taking the press over the row, the value's field left of it and the auto button right of it (the builder's
		// choice: rows 400 wide and 40 high, 60 apart)
		static void SystemSettingsSliders(DrariFen.SSS3.UI.Screens.Components.Options.SystemSettings settings)
		{
			UISliderAddon[] sliders = { settings.starsCountSlider, settings.uiSizeSlider, settings.planetMapsSlider };
			TextMeshProUGUI[] fields = { settings.starsCountSlider.fieldSlider, settings.uiSizeSlider.fieldSlider, settings.planetMapsSlider.fieldSlider };
			UIButton[] autos = { settings.starsCountSlider.buttonAuto, settings.uiSizeSlider.buttonAuto, settings.planetMapsSlider.buttonAuto };
			for (int i = 0; i < sliders.Length; i++)
			{
				RectTransform rect = (RectTransform)sliders[i].transform;
				rect.sizeDelta = new Vector2(400f, 40f);
				rect.anchoredPosition = new Vector2(0f, -120f - 60f * i);
				UI<Image>(rect, "Background", true).transform.SetAsFirstSibling();
				((RectTransform)fields[i].transform).anchoredPosition = new Vector2(-260f, 0f);
				((RectTransform)autos[i].transform).anchoredPosition = new Vector2(260f, 0f);
			}
			// the builder's choice of the UI size's range, as the older edition's: half to one and a half times
			settings.uiSizeSlider.slider.minValue = 0.5f;
			settings.uiSizeSlider.slider.maxValue = 1.5f;
		}

		// the screens' parts that the scene holds as objects of their own: the geo's cities and find button, the audio
		// player's rows, songs and sliders, the date and time widgets, the language and resolution cells; the loading
		// screen, which nothing in the UI's code shows or hides, is held off
		static void ScreenParts(SolarSystemScene scene, SSS3UIControl ui, Transform templates)
		{
			GeoParts(scene, ui.geo, templates);
			AudioPlayerParts(ui.audioPlayer, templates);
			DateTimeParts(scene, ui.dateTime, templates);
			OptionsVListParts(ui.optionsVList, templates);
			SearchParts(scene, ui.search, templates);
			StarTableParts(ui.sceneView);
			ui.loading.gameObject.SetActive(false);
			foreach (GameObject part in new[] { ui.geo.gameObject, ui.audioPlayer.gameObject, ui.dateTime.gameObject, ui.optionsVList.gameObject, ui.search.gameObject, templates.gameObject })
				Placeholders.SerializedDefaults(part);
		}

		// the geo screen: the cities list and the button that finds the user's place (its texts a state each)
		static void GeoParts(SolarSystemScene scene, SSS3UIScreen_Geo geo, Transform templates)
		{
			CitiesList.Control cities = UI<CitiesList.Control>(geo.transform, "citiesList");
			cities.geo = scene.geo;
			cities.enhancedScroller = Scroller(cities.transform);
			cities.cellPrefab = Cell<CitiesList.Cell>(templates, "CityCell");
			cities.cellPrefab.fieldCity = UI<TextMeshProUGUI>(cities.cellPrefab.transform, "fieldCity");
			cities.cellPrefab.fieldCountry = UI<TextMeshProUGUI>(cities.cellPrefab.transform, "fieldCountry");

			CitiesList.ButtonFindMyPlace find = UI<CitiesList.ButtonFindMyPlace>(geo.transform, "buttonFindMyPlace");
			find.geo = scene.geo;
			find.collider = UI<Image>(find.transform, "collider");
			find.T_Find = UI<TextMeshProUGUI>(find.transform, "T_Find");
			find.T_Finding = UI<TextMeshProUGUI>(find.transform, "T_Finding");
			find.T_Found = UI<TextMeshProUGUI>(find.transform, "T_Found");
			find.T_Error = UI<TextMeshProUGUI>(find.transform, "T_Error");
		}

		// the audio player: the main content's rows (song with its progress slider, buttons, playlist, volumes with their
		// sliders and mute buttons) and the songs list
		static void AudioPlayerParts(SSS3UIScreen_AudioPlayer audio, Transform templates)
		{
			audio.contentMain = UI<RectTransform>(audio.transform, "contentMain").gameObject;
			Transform main = audio.contentMain.transform;
			audio.rowSong = UI<RectTransform>(main, "rowSong").gameObject;
			audio.titleSong = UI<TextMeshProUGUI>(audio.rowSong.transform, "titleSong");
			audio.titleComposer = UI<TextMeshProUGUI>(audio.rowSong.transform, "titleComposer");
			AudioSliderOf(audio.rowSong.transform, "songProgress", AudioSlider.OptionsType.SongProgress);
			audio.rowButtons = UI<RectTransform>(main, "rowButtons").gameObject;
			audio.buttonPlayPrev = UI<UIButton>(audio.rowButtons.transform, "buttonPlayPrev");
			audio.buttonPlayPauseSwitch = UI<UIButton>(audio.rowButtons.transform, "buttonPlayPauseSwitch");
			audio.buttonPlayPauseSwitch_iconPlay = UI<RectTransform>(audio.buttonPlayPauseSwitch.transform, "iconPlay").gameObject;
			audio.buttonPlayPauseSwitch_iconPause = UI<RectTransform>(audio.buttonPlayPauseSwitch.transform, "iconPause").gameObject;
			audio.buttonPlayNext = UI<UIButton>(audio.rowButtons.transform, "buttonPlayNext");
			audio.rowPlaylist = UI<RectTransform>(main, "rowPlaylist").gameObject;
			audio.buttonPlaylist = UI<UIButton>(audio.rowPlaylist.transform, "buttonPlaylist");
			audio.rowVolume = UI<RectTransform>(main, "rowVolume").gameObject;
			audio.rowVolumeMusic = UI<RectTransform>(audio.rowVolume.transform, "rowVolumeMusic").gameObject;
			AudioSliderOf(audio.rowVolumeMusic.transform, "volume", AudioSlider.OptionsType.VolumeMusic);
			audio.rowVolumeSFX = UI<RectTransform>(audio.rowVolume.transform, "rowVolumeSFX").gameObject;
			AudioSliderOf(audio.rowVolumeSFX.transform, "volume", AudioSlider.OptionsType.VolumeSFX);

			audio.contentSongs = UI<RectTransform>(audio.transform, "contentSongs").gameObject;
			SongsList.Control songs = UI<SongsList.Control>(audio.contentSongs.transform, "songsList");
			songs.enhancedScroller = Scroller(songs.transform);
			songs.cellPrefab = Cell<SongsList.Cell>(templates, "SongCell");
			songs.cellPrefab.buttonSelect = UI<UIButton>(songs.cellPrefab.transform, "buttonSelect");
			songs.cellPrefab.fieldTitle = UI<TextMeshProUGUI>(songs.cellPrefab.buttonSelect.transform, "fieldTitle");
			songs.cellPrefab.fieldComposer = UI<TextMeshProUGUI>(songs.cellPrefab.buttonSelect.transform, "fieldComposer");
			songs.cellPrefab.buttonEnabled = UI<UIButton>(songs.cellPrefab.transform, "buttonEnabled");
		}

		static AudioSlider AudioSliderOf(Transform row, string name, AudioSlider.OptionsType type)
		{
			AudioSlider slider = UI<AudioSlider>(row, name);
			slider.optionsType = type;
			slider.buttonMute = UI<UIButton>(row, "buttonMute");
			slider.buttonMute_iconOn = UI<RectTransform>(slider.buttonMute.transform, "iconOn").gameObject;
			slider.buttonMute_iconOff = UI<RectTransform>(slider.buttonMute.transform, "iconOff").gameObject;
			return slider;
		}

		// the date and time screen: the ui-kit's widgets on the engine's date (the calendar's days, the years list, the value
		// arrows of month, hour and minute, the clock) and the texts of the date
		static void DateTimeParts(SolarSystemScene scene, SSS3UIScreen_DateTime dateTime, Transform templates)
		{
			Transform screen = dateTime.transform;
			DrariFen.UI.Calendar.UICalendar calendar = UI<DrariFen.UI.Calendar.UICalendar>(screen, "calendar");
			calendar.date = scene.date;
			CellName cellName = Template<CellName>(templates, "CellName");
			cellName.text = UI<TextMeshProUGUI>(cellName.transform, "text");
			CellDay cellDay = Template<CellDay>(templates, "CellDay");
			Set(cellDay, "text", UI<TextMeshProUGUI>(cellDay.transform, "text"));
			Set(cellDay, "background", cellDay.gameObject.AddComponent<Image>());
			Set(calendar, "prefabCellName", cellName);
			Set(calendar, "prefabCellDay", cellDay);

			UIYearsList years = UI<UIYearsList>(screen, "yearsList");
			years.date = scene.date;
			CellYear cellYear = Template<CellYear>(templates, "CellYear");
			Set(cellYear, "text", UI<TextMeshProUGUI>(cellYear.transform, "text"));
			Set(years, "prefabCell", cellYear);

			UIDateTimeValueArrows arrows = UI<UIDateTimeValueArrows>(screen, "valueArrows");
			arrows.date = scene.date;
			arrows.arrowMonth = ValueArrows(arrows.transform, "arrowMonth");
			arrows.arrowHour = ValueArrows(arrows.transform, "arrowHour");
			arrows.arrowMinute = ValueArrows(arrows.transform, "arrowMinute");

			DrariFen.UI.UIClock clock = UI<DrariFen.UI.UIClock>(screen, "clock");
			clock.date = scene.date;
			clock.segmentSecond = UI<RectTransform>(clock.transform, "segmentSecond").gameObject;
			clock.arrowMinute = UI<RectTransform>(clock.transform, "arrowMinute").gameObject;
			clock.arrowHour = UI<RectTransform>(clock.transform, "arrowHour").gameObject;
			clock.handleMinute = UI<UIButton>(clock.arrowMinute.transform, "handleMinute");
			clock.handleHour = UI<UIButton>(clock.arrowHour.transform, "handleHour");
			// the handles are dragged: their down state is on
			clock.handleMinute.enableDown = clock.handleHour.enableDown = true;
			clock.T_AmPm = UI<TextMeshProUGUI>(clock.transform, "T_AmPm");

			UIDateTimeTexts texts = UI<UIDateTimeTexts>(screen, "texts");
			texts.date = scene.date;
			texts.T_Year.Add(UI<TextMeshProUGUI>(texts.transform, "T_Year"));
			texts.T_Day.Add(UI<TextMeshProUGUI>(texts.transform, "T_Day"));
			texts.T_Month.Add(Get<TextMeshProUGUI>(arrows.arrowMonth, "T_Value"));
			texts.T_Hour.Add(Get<TextMeshProUGUI>(arrows.arrowHour, "T_Value"));
			texts.T_Minute.Add(Get<TextMeshProUGUI>(arrows.arrowMinute, "T_Value"));
			texts.T_GMT.Add(UI<TextMeshProUGUI>(texts.transform, "T_GMT"));
		}

		static UIValueArrows ValueArrows(Transform parent, string name)
		{
			UIValueArrows arrows = UI<UIValueArrows>(parent, name);
			arrows.buttonLeft = UI<UIButton>(arrows.transform, "buttonLeft");
			arrows.buttonRight = UI<UIButton>(arrows.transform, "buttonRight");
			// an arrow triggers while it is held down
			arrows.buttonLeft.enableDown = arrows.buttonRight.enableDown = true;
			Set(arrows, "T_Value", UI<TextMeshProUGUI>(arrows.transform, "T_Value"));
			return arrows;
		}

		// the options' lists: the languages' and the resolutions' scrollers and cells
		static void OptionsVListParts(SSS3UIScreen_OptionsVList list, Transform templates)
		{
			list.contentSelectLanguage = UI<SelectLanguage.LanguagesList>(list.transform, "contentSelectLanguage");
			list.contentSelectLanguage.enhancedScroller = Scroller(list.contentSelectLanguage.transform);
			list.contentSelectLanguage.cellPrefab = Cell<SelectLanguage.LanguageCell>(templates, "LanguageCell");
			list.contentSelectLanguage.cellPrefab.field = UI<TextMeshProUGUI>(list.contentSelectLanguage.cellPrefab.transform, "field");
			list.contentSelectDesktopResolution = UI<SelectResolution.ResolutionsList>(list.transform, "contentSelectDesktopResolution");
			list.contentSelectDesktopResolution.enhancedScroller = Scroller(list.contentSelectDesktopResolution.transform);
			list.contentSelectDesktopResolution.cellPrefab = Cell<SelectResolution.ResolutionCell>(templates, "ResolutionCell");
			list.contentSelectDesktopResolution.cellPrefab.field = UI<TextMeshProUGUI>(list.contentSelectDesktopResolution.cellPrefab.transform, "field");
		}

		// the search screen: the name input with its result cells (its height the builder's choice: the input and seven
		// results) and the panels, each a scroller with its vertical scrollbar, with their title and button cells
		static void SearchParts(SolarSystemScene scene, SSS3UIScreen_Search search, Transform templates)
		{
			SearchInput.Control input = search.searchInput = UI<SearchInput.Control>(search.transform, "searchInput");
			input.engine = (SSS3Engine)scene.engine;
			((RectTransform)input.transform).sizeDelta = new Vector2(400f, 8 * 110f);
			input.inputFieldCell = UI<LayoutElement>(input.transform, "inputFieldCell");
			input.inputField = UI<TMP_InputField>(input.inputFieldCell.transform, "inputField");
			input.infoHolder = UI<RectTransform>(input.transform, "infoHolder").gameObject;
			input.prefab = Template<SearchInput.Cell>(templates, "SearchCell");
			foreach (string text in new[] { "topic", "textType", "textAltNames" })
				Set(input.prefab, text, UI<TextMeshProUGUI>(input.prefab.transform, text));

			SearchPanels.Control panels = search.searchPanels = UI<SearchPanels.Control>(search.transform, "searchPanels");
			panels.engine = (SSS3Engine)scene.engine;
			SearchPanels.Panel panel = panels.prefab = Template<SearchPanels.Panel>(templates, "SearchPanel");
			panel.enhancedScroller = Scroller(panel.transform);
			panel.enhancedScroller.GetComponent<ScrollRect>().verticalScrollbar = UI<Scrollbar>(panel.enhancedScroller.transform, "scrollbar");
			panel.cellButtonPrefab = Cell<SearchPanels.CellButton>(templates, "SearchPanelButton");
			panel.cellButtonPrefab.topic = UI<TextMeshProUGUI>(panel.cellButtonPrefab.transform, "topic");
			panel.cellTitlePrefab = Template<SearchPanels.CellText>(templates, "SearchPanelTitle");
			panel.cellTitlePrefab.cellIdentifier = "SearchPanelTitle";
			panel.cellTitlePrefab.topic = UI<TextMeshProUGUI>(panel.cellTitlePrefab.transform, "topic");
		}

		// the planet menu's star table: each of its titles and rows an object of its own, named after its field, with its parts
		// under it (the icon's art blank)
		static void StarTableParts(SSS3UIScreen_SceneView sceneView)
		{
			Transform content = UI<RectTransform>(UI<RectTransform>(sceneView.transform, "planetMenu").transform, "contentStarEncyclopedia").transform;
			StarNodeTable table = UI<StarNodeTable>(content, "starTable");
			foreach (FieldInfo field in typeof(StarNodeTable).GetFields())
			{
				if (field.FieldType.DeclaringType != typeof(StarNodeTable)) continue;
				object part = Activator.CreateInstance(field.FieldType);
				GameObject holder = UI<RectTransform>(table.transform, field.Name).gameObject;
				foreach (FieldInfo inner in field.FieldType.GetFields())
				{
					GameObject go = inner.Name == "holder" ? holder : UI<RectTransform>(holder.transform, inner.Name).gameObject;
					inner.SetValue(part, inner.FieldType == typeof(GameObject) ? go : (object)go.AddComponent(inner.FieldType));
				}
				field.SetValue(table, part);
			}
			foreach (StarGradientMapIcon icon in table.GetComponentsInChildren<StarGradientMapIcon>(true))
				icon.texture = (Texture2D)Placeholders.Art(typeof(Texture2D));
		}

		// a list's scroller: the ScrollRect with the EnhancedScroller; its size the builder's choice (ten cells high)
		static EnhancedScroller Scroller(Transform parent)
		{
			RectTransform rect = UI<RectTransform>(parent, "enhancedScroller");
			rect.sizeDelta = new Vector2(400f, 10 * CellHeight);
			rect.gameObject.AddComponent<ScrollRect>();
			return rect.gameObject.AddComponent<EnhancedScroller>();
		}

		// a list's cell, as its prefab (under the inactive templates), with its button; its size the builder's choice
		const float CellHeight = 60f;
		static T Cell<T>(Transform templates, string name) where T : EnhancedScrollerCellView
		{
			T cell = Template<T>(templates, name);
			if (cell.GetComponent<UIButton>() == null) cell.gameObject.AddComponent<UIButton>();
			cell.cellIdentifier = name;
			return cell;
		}

		static T Template<T>(Transform templates, string name) where T : Component
		{
			T part = UI<T>(templates, name);
			((RectTransform)part.transform).sizeDelta = new Vector2(400f, CellHeight);
			return part;
		}

		static T Get<T>(Component part, string field)
		{
			return (T)part.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(part);
		}

		// the view addons' parts that the SSS3 view uses: the lens flares' flare camera, the search pointer's arrow
		// and its areas on the canvas (the scene view's area, the whole canvas)
		static void WireViewAddons(SolarSystemScene scene, SSS3UIControl ui)
		{
			DrariFen.ViewAddons.ViewAddonsList addons = scene.view.addons;
			addons.lensFlares.flareBatchMain.GameCamera = scene.view.backgroundCamera;
			addons.lensFlares.flareBatchMain.FlareCamera = Child<Camera>(addons.lensFlares.flareBatchMain.gameObject, "FlareCamera");

			DrariFen.ViewAddons.SearchPointer.SearchPointerElement element = addons.searchPointer.pointerElement;
			element.arrowMesh.AddComponent<MeshFilter>();
			addons.searchPointer.pointerArea = ui.sceneView.sceneRect;
			addons.searchPointer.canvasArea = (RectTransform)ui.transform;

			SolarSystemScene.HoldStars(scene);
		}

		// the item lists of the scene (topics, cells) keep their pools in the scene (Local): a static pool would hand out the
		// items of the scene that a restart through the preloader destroyed
		static void LocalPools(GameObject root)
		{
			foreach (MonoBehaviour component in root.GetComponentsInChildren<MonoBehaviour>(true))
				for (Type type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
					if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(ItemsListInstancer<>))
						type.GetField("poolType").SetValue(component, Enum.Parse(type.GetField("poolType").FieldType, "Local"));
		}

		// the stage that the UI's body images are rendered on: its camera, light, materials and render texture
		static RenderBodyStage RenderBodyStageOf()
		{
			GameObject go = new GameObject("RenderBodyStage");
			RenderBodyStage stage = go.AddComponent<RenderBodyStage>();
			stage.camera = Child<Camera>(go, "Camera");
			stage.camera.gameObject.SetActive(false);
			stage.light = Child<Light>(go, "Light");
			stage.renderMaterialDefault = new Material(Shader.Find("Blank"));
			stage.renderMaterialAdditive = new Material(Shader.Find("Blank"));
			stage.renderTexture = new RenderTexture(256, 256, 24);
			return stage;
		}
	}
}
