// The VR editions' scene (ProjectSwitcher.Project.VR and VROrbiter): the engine's scene with VREngine, its view points
// (the observer on the Earth's ground and the terrains of the Curiosity and Apollo 11 sites), options, intro, rotation
// and the VR UI canvas (black screen, background, pointer, the screens and labels); activated as EngineSwitcher does.
// No headset is present: XR stays disabled and the edition runs in its non-VR mode.
using System;
using com.kleberswf.lib.core;
using DrariFen;
using DrariFen.Stars;
using DrariFen.UI;
using DrariFen.VR;
using DrariFen.VR.UI;
using DrariFen.VR.UI.Screens;
using DrariFen.VR.UI.Screens.Components.Popup;
using DrariFen.VR.UI.Screens.Components.ViewSelect;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static class VrScene
	{
		public const string UIPath = "VRUI";

		public static SolarSystemScene Build(ProjectSwitcher.Project project)
		{
			if (project != ProjectSwitcher.Project.VR && project != ProjectSwitcher.Project.VROrbiter)
				throw new ArgumentException("not a VR project: " + project);
			Singleton<ProjectSwitcher>.Instance.project = project;
			SolarSystemScene scene = SolarSystemScene.Build<VREngine>();
			VREngine engine = (VREngine)scene.engine;
			GameObject engineGo = engine.gameObject;
			Transform templates = GameObject.Find("Prefabs").transform;

			engine.points = Child<VRPoints>(engineGo, "VRPoints");
			engine.points.engine = engine;
			BuildTerrains(scene, engine.points);
			engine.options = Child<VROptions>(engineGo, "VROptions");
			engine.options.engine = engine;
			engine.options.latLon = engine.points.latlon;
			engine.interact = Child<VRInteract>(engineGo, "VRInteract");
			engine.interact.engine = engine;
			engine.intro = Child<VRIntro>(engineGo, "VRIntro");
			engine.vrRotation = Child<VRRotation>(engineGo, "VRRotation");
			Placeholders.Fill(engine, templates);
			Placeholders.Fill(Prefabs.A.pathLine, templates); // the path lines' blank art, which the VR points show
			BuildLensFlares(scene.view.addons.lensFlares);
			BrightStars(scene.stars.stars.data);
			scene.stars.constellations.starsGroup = scene.stars;
			scene.stars.stars.data.view = scene.view;
			StarsGroupReferences(engineGo, scene.stars);
			MilkyWay(scene);
			Placeholders.SerializedDefaults(engineGo);
			engine.ui = BuildUI(engine, scene.view.backgroundCamera, templates);
			return scene;
		}

		// the host's start of a VR edition: the scene's EngineSwitcher wakes up and activates VREngine for the project
		public static SolarSystemScene Start(ProjectSwitcher.Project project)
		{
			Host.Start();
			SolarSystemScene scene = Build(project);
			SolarSystemScene.WakeEngineSwitcher(scene);
			return scene;
		}

		static T Child<T>(GameObject parent, string name) where T : Component
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			return go.AddComponent<T>();
		}

		// the observer's place on the Earth (from Geo) with the ground terrain of the night sky, and the landing sites
		static void BuildTerrains(SolarSystemScene scene, VRPoints points)
		{
			points.latlon = LatLon(scene, "latlon", SolarSystemScene.Find(scene, "earth"), 0f, 0f);
			points.latlon.geo = scene.geo;
			points.terrainEarth = Terrain(scene, "terrainEarth", points.latlon);
			points.terrainMars = new[] { Terrain(scene, "terrainMars", LatLon(scene, "latlonCuriosity", SolarSystemScene.Find(scene, "mars"), -4.5895f, 137.4417f)) };
			points.terrainMoon = new[] { Terrain(scene, "terrainMoon", LatLon(scene, "latlonApollo11", SolarSystemScene.Find(scene, "moon"), 0.67408f, 23.47297f)) };
		}

		static LatLonElement LatLon(SolarSystemScene scene, string id, Element parent, float lat, float lon)
		{
			GameObject go = new GameObject(id);
			go.transform.SetParent(scene.elements, false);
			LatLonElement element = go.AddComponent<LatLonElement>();
			element.id = id;
			element.lat = lat;
			element.lon = lon;
			element.parentTarget.SetElement(parent);
			return element;
		}

		// a terrain patch 2 km across at the place
		static DrariFen.Terrain Terrain(SolarSystemScene scene, string id, Element place)
		{
			GameObject go = new GameObject(id);
			go.transform.SetParent(scene.elements, false);
			DrariFen.Terrain terrain = go.AddComponent<DrariFen.Terrain>();
			terrain.id = id;
			terrain.parentTarget.SetElement(place);
			terrain.radius.CopyFrom(MDist.CreateKm(1f));
			terrain.proxySpace = terrain.radius.space;
			return terrain;
		}

		// the brightest stars around the sky beside the Sun (star 0), as the star catalogue holds them: Hipparcos ID,
		// right ascension and declination (degrees), distance (pc), absolute magnitude and B-V colour index
		static readonly float[,] Stars =
		{
			{ 32349, 101.2872f, -16.7161f, 2.64f, 1.42f, 0.01f },     // Sirius
			{ 30438, 95.9880f, -52.6957f, 95f, -5.53f, 0.16f },      // Canopus
			{ 69673, 213.9153f, 19.1824f, 11.26f, -0.30f, 1.24f },   // Arcturus
			{ 91262, 279.2347f, 38.7837f, 7.68f, 0.58f, 0.00f },     // Vega
			{ 24608, 79.1723f, 45.9980f, 13.12f, -0.48f, 0.80f },    // Capella
			{ 24436, 78.6345f, -8.2016f, 264f, -7.84f, -0.03f },     // Rigel
			{ 37279, 114.8255f, 5.2250f, 3.51f, 2.66f, 0.42f },      // Procyon
			{ 27989, 88.7929f, 7.4071f, 168f, -5.85f, 1.85f },       // Betelgeuse
			{ 97649, 297.6958f, 8.8683f, 5.13f, 2.22f, 0.22f },      // Altair
			{ 21421, 68.9802f, 16.5093f, 20.4f, -0.64f, 1.54f },     // Aldebaran
			{ 80763, 247.3519f, -26.4320f, 170f, -5.28f, 1.83f },    // Antares
			{ 65474, 201.2983f, -11.1613f, 77f, -3.55f, -0.23f },    // Spica
			{ 37826, 116.3290f, 28.0262f, 10.36f, 1.08f, 1.00f },    // Pollux
			{ 113368, 344.4127f, -29.6222f, 7.70f, 1.72f, 0.09f },   // Fomalhaut
			{ 102098, 310.3580f, 45.2803f, 802f, -8.38f, 0.09f },    // Deneb
			{ 11767, 37.9546f, 89.2641f, 133f, -3.64f, 0.64f },      // Polaris
			{ 60718, 186.6496f, -63.0991f, 99f, -4.19f, -0.24f },    // Acrux
		};

		static void BrightStars(StarsData data)
		{
			MSpace position = new MSpace();
			for (int i = 0; i < Stars.GetLength(0); i++)
			{
				StarsData.ConvertRaDeToPosition3D(Stars[i, 1], Stars[i, 2], MDist.CreatePC(Stars[i, 3]), ref position);
				data.starPositions.Add(position.GetVector(DrariFen.Stars.StarsGroup.StarPositionSpace));
				data.starHIPIDs.Add((int)Stars[i, 0]);
				data.starAbsMags.Add(Stars[i, 4]);
				data.starColorIndices.Add(Stars[i, 5]);
			}
		}

		// the scene's components that name the stars group (the constellation topics, ...) hold the one stars group
		static void StarsGroupReferences(GameObject root, StarsGroup stars)
		{
			foreach (MonoBehaviour component in root.GetComponentsInChildren<MonoBehaviour>(true))
				foreach (System.Reflection.FieldInfo field in component.GetType().GetFields())
					if (field.FieldType == typeof(StarsGroup) && !field.IsNotSerialized && field.GetValue(component) as StarsGroup == null)
						field.SetValue(component, stars);
		}

		// the Milky Way, the galaxy the intro flies out to: centre at Sagittarius A* (8.2 kpc), 15 kpc across its radius
		static void MilkyWay(SolarSystemScene scene)
		{
			GameObject go = new GameObject("milkyWay");
			go.transform.SetParent(scene.elements, false);
			DrariFen.DeepSpace.Galaxy galaxy = go.AddComponent<DrariFen.DeepSpace.Galaxy>();
			galaxy.id = "milkyWay";
			galaxy.ra = 266.4168f;
			galaxy.de = -29.0078f;
			MSpace position = galaxy.position;
			StarsData.ConvertRaDeToPosition3D(galaxy.ra, galaxy.de, MDist.CreatePC(8200f), ref position);
			galaxy.radius.CopyFrom(MDist.CreatePC(15000f));
			galaxy.possibleDistanceMin = MDist.CreatePC(8200f);
			galaxy.possibleDistanceMax = MDist.CreatePC(8200f);
			galaxy.parentTarget.SetElement(scene.stars, 0);
		}

		// the lens flares' holder and their ProFlare batch, which draws them through its flare camera
		static void BuildLensFlares(DrariFen.ViewAddons.LensFlares.LensFlaresAddon flares)
		{
			flares.flareHolderMain = Child<Transform>(flares.gameObject, "FlareHolderMain");
			flares.flareBatchMain = Child<ProFlareBatch>(flares.flareHolderMain.gameObject, "FlareBatch");
			flares.flareBatchMain.FlareCamera = Child<Camera>(flares.flareBatchMain.gameObject, "FlareCamera");
		}

		// ---- the VR UI ----

		static VRUIControl BuildUI(VREngine engine, Camera camera, Transform templates)
		{
			GameObject root = new GameObject(UIPath);
			root.SetActive(false);
			root.AddComponent<RectTransform>();
			Canvas canvas = root.AddComponent<Canvas>();
			canvas.renderMode = RenderMode.WorldSpace;
			canvas.worldCamera = camera;
			CanvasUtils canvasUtils = root.AddComponent<CanvasUtils>();
			canvasUtils.canvasScaler = root.AddComponent<CanvasUtils_Scaler>();
			VRUIControl ui = root.AddComponent<VRUIControl>();
			ui.engine = engine;
			ui.canvasUtils = canvasUtils;
			ui.worldSpaceCanvas = canvas;
			ui.canvasOffset = UI<RectTransform>(root.transform, "CanvasOffset");
			Transform t = ui.canvasOffset;

			ui.uiBackground = UI<VRUIBackground>(t, "Background");
			ui.uiBackground.images = new[] { ui.uiBackground.gameObject.AddComponent<Image>() };

			ui.screenSelectMode = Screen<VRUIScreen_SelectMode>(t, "SelectMode", 1f, false, templates);
			ui.screenSelectMode.imageLogo = UI<Image>(ui.screenSelectMode.transform, "imageLogo");
			ui.screenSelectMode.fieldUpgraded.gameObject.SetActive(false);
			ui.screenSelectMode.buttonAboutApp_AfterUpgrade.gameObject.SetActive(false);
			ui.screenSelectMode.buttonRunDebugConsole.gameObject.SetActive(false);
			// the select mode's buttons call the engine as the scene's click events do
			OnClick(ui.screenSelectMode.buttonNonVRMode, engine.StartModeNonVR);
			OnClick(ui.screenSelectMode.buttonVRMode, engine.StartModeVR);
			OnClick(ui.screenSelectMode.buttonAboutApp_BeforeUpgrade, engine.SetScreenAbout);
			OnClick(ui.screenSelectMode.buttonAboutApp_AfterUpgrade, engine.SetScreenAbout);
			OnClick(ui.screenSelectMode.buttonUpgrade, () => ui.SetPopup(VRUIScreen_Popup.PopupType.UpgradePrompt));
			ui.screenChooseVRInteractMode = Screen<VRUIScreen_ChooseVRInteractMode>(t, "ChooseVRInteractMode", 1f, true, templates);
			ui.screenAbout = Screen<VRUIScreen_About>(t, "About", 1f, true, templates);
			FillRects(ui.screenAbout.contentPrileVioVR);
			FillRects(ui.screenAbout.contentPlanetOrbiterVR);
			ui.screenHelpVRClick = Screen<VRUIScreen_HelpVRClick>(t, "HelpVRClick", 1f, false, templates);
			ui.screenHelpVRGaze = Screen<VRUIScreen_HelpVRGaze>(t, "HelpVRGaze", 1f, false, templates);
			ui.screenHelpNonVR = Screen<VRUIScreen_HelpNonVR>(t, "HelpNonVR", 0.5f, true, templates);
			ui.screenControlsNonVR = Screen<VRUIScreen_ControlsNonVR>(t, "ControlsNonVR", 0f, false, templates);
			ui.screenViewSelect = ViewSelect(t, "ViewSelect", templates);
			ui.screenViewSelectVR = ViewSelect(t, "ViewSelectVR", templates);
			ui.screenPopup = Screen<VRUIScreen_Popup>(t, "Popup", 0.8f, true, templates);
			PopupTypes(ui.screenPopup);
			ui.screenVRPointerMenu = Screen<VRUIScreen_VRPointerMenu>(t, "VRPointerMenu", 0f, false, templates);
			foreach (VRUIButton button in new[] { ui.screenVRPointerMenu.buttonMoveForward, ui.screenVRPointerMenu.buttonMoveBackward, ui.screenVRPointerMenu.buttonOpenViewSelectMenu })
				button.gameObject.AddComponent<Image>();
			foreach (string icon in new[] { "iconMoveForward", "iconMoveForwardStop", "iconMoveBackward", "iconMoveBackwardStop" })
				typeof(VRUIScreen_VRPointerMenu).GetField(icon).SetValue(ui.screenVRPointerMenu, UI<RectTransform>(ui.screenVRPointerMenu.transform, icon).gameObject);
			ui.loadingLabel = Screen<VRUIScreen_LoadingLabel>(t, "LoadingLabel", 1f, false, templates);
			ui.introLabel = Screen<VRUIScreen_IntroLabel>(t, "IntroLabel", 0f, false, templates);

			ui.pointerGraphicsHolder_MoveWithCamera = UI<RectTransform>(t, "PointerHolderMoveWithCamera");
			ui.pointerGraphicsHolder_Static = UI<RectTransform>(t, "PointerHolderStatic");
			ui.pointerGraphics = UI<VRPointerGraphics>(ui.pointerGraphicsHolder_Static, "PointerGraphics");
			ui.pointerGraphics.gameObject.AddComponent<UITweenOpener>();
			ui.pointerGraphics.imageDot = UI<Image>(ui.pointerGraphics.transform, "Dot");
			ui.pointerGraphics.imageCircHolder = UI<RectTransform>(ui.pointerGraphics.transform, "CircHolder");
			ui.pointerGraphics.imageCirc = UI<Image>(ui.pointerGraphics.imageCircHolder, "Circ");
			ui.pointerGraphics.imagesCircProgress = new[] { UI<Image>(ui.pointerGraphics.imageCircHolder, "CircProgress") };

			// the black screen over everything, last
			ui.uiBlackScreen = UI<VRUIBlackScreen>(t, "BlackScreen");
			ui.uiBlackScreen.engine = engine;
			ui.uiBlackScreen.image = UI<Image>(ui.uiBlackScreen.transform, "Image");
			ui.uiBlackScreen.image.color = Color.black;

			ui.tempVRStatus = UI<VRUITempVRStatus>(t, "TempVRStatus");
			Placeholders.Fill(ui.tempVRStatus, templates, ui.tempVRStatus.transform);
			ui.tempVRStatus.gameObject.SetActive(false);
			Placeholders.SerializedDefaults(root);
			root.SetActive(true);
			return ui;
		}

		static T UI<T>(Transform parent, string name) where T : Component
		{
			GameObject go = new GameObject(name);
			go.AddComponent<RectTransform>();
			go.transform.SetParent(parent, false);
			return go.AddComponent<T>();
		}

		static void OnClick(UIButton button, UnityEngine.Events.UnityAction action)
		{
			button.gameObject.AddComponent<Button>().onClick.AddListener(action);
		}

		static T Screen<T>(Transform parent, string name, float backgroundOpacity, bool backOnBackground, Transform templates) where T : VRUIScreen
		{
			T screen = UI<T>(parent, name);
			screen.backgroundOpacity = backgroundOpacity;
			screen.enableBackOnBackgroundClick = backOnBackground;
			Placeholders.Fill(screen, templates, screen.transform);
			return screen;
		}

		// the view points' buttons: the commercial ones (ISS, Curiosity, Apollo 11) carry their lock
		static VRUIScreen_ViewSelect ViewSelect(Transform parent, string name, Transform templates)
		{
			VRUIScreen_ViewSelect screen = Screen<VRUIScreen_ViewSelect>(parent, name, 0.5f, true, templates);
			foreach (UIButton button in new[] { screen.buttonISS, screen.buttonCuriosityRover, screen.buttonApollo11 })
			{
				BtnViewSelect lockable = button.gameObject.AddComponent<BtnViewSelect>();
				lockable.contentLocked = new[] { UI<RectTransform>(button.transform, "Locked").gameObject };
				lockable.contentUnlocked = new[] { UI<RectTransform>(button.transform, "Unlocked").gameObject };
			}
			return screen;
		}

		// each popup content knows its type; all hidden until the popup shows one
		static void PopupTypes(VRUIScreen_Popup popup)
		{
			Type(popup.contentVRModeNotAvailable, VRUIScreen_Popup.PopupType.VRModeNotAvailable);
			Type(popup.contentDeviceOrientationNotAvailable, VRUIScreen_Popup.PopupType.DeviceOrientationNotAvailable);
			Type(popup.contentExitApp, VRUIScreen_Popup.PopupType.ExitApp);
			Type(popup.contentDisableDeviceOrientation, VRUIScreen_Popup.PopupType.DisableDeviceOrientation);
			Type(popup.contentUpgradePrompt, VRUIScreen_Popup.PopupType.UpgradePrompt);
			Type(popup.contentActivationCode, VRUIScreen_Popup.PopupType.ActivationCode);
			Type(popup.contentUpgradeSuccessful, VRUIScreen_Popup.PopupType.UpgradeSuccessful);
			Type(popup.contentDebugConsole, VRUIScreen_Popup.PopupType.DebugConsole);
			Type(popup.contentMessage, VRUIScreen_Popup.PopupType.Message);
			foreach (string sub in new[] { "subcontentInput", "subcontentConnecting", "subcontentResultConnectionError", "subcontentResultInvalidCode" })
				typeof(ContentActivationCode).GetField(sub).SetValue(popup.contentActivationCode, UI<RectTransform>(popup.contentActivationCode.transform, sub).gameObject);
		}

		static void Type(PopupContent content, VRUIScreen_Popup.PopupType type)
		{
			content.type = type;
			content.backgroundOpacity = 0.8f;
			content.enableBackOnBackgroundClick = type != VRUIScreen_Popup.PopupType.Message;
			content.gameObject.SetActive(false);
		}

		// RectTransform fields of a component: child objects of the same name
		static void FillRects(Component component)
		{
			foreach (System.Reflection.FieldInfo field in component.GetType().GetFields())
				if (field.FieldType == typeof(RectTransform) && field.GetValue(component) as RectTransform == null)
					field.SetValue(component, UI<RectTransform>(component.transform, field.Name));
		}
	}
}
