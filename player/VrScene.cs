// The VR editions' scene (ProjectSwitcher.Project.VR and VROrbiter): the engine's scene with VREngine, its view points
// (the observer on the Earth's ground and the terrains of the Curiosity and Apollo 11 sites), options, intro, rotation
// and the VR UI canvas (black screen, background, pointer, the screens and labels); activated as EngineSwitcher does.
// No headset is present: XR stays disabled and the edition runs in its non-VR mode.
using System;
using System.Collections.Generic;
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
using static Player.SolarSystemScene;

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
			// the tap that ends the intro: the builder's choice puts MouseScreenClick on the intro's object, which is active only while the intro plays
			engine.intro.gameObject.AddComponent<MouseScreenClick>();
			engine.vrRotation = Child<VRRotation>(engineGo, "VRRotation");
			new SceneBuilder(templates).HoldUnder(engineGo).Fill(engine, Prefabs.A.pathLine); // with the path lines' blank art, which the VR points show
			BuildLensFlares(scene.view.addons.lensFlares);
			scene.stars.constellations.starsGroup = scene.stars;
			SolarSystemScene.HoldStars(scene);
			MilkyWay(scene);
			Placeholders.SerializedDefaults(engineGo);
			engine.ui = BuildUI(engine, scene.view.backgroundCamera, templates);
			return scene;
		}

		// the host's start of a VR edition: the scene's EngineSwitcher wakes up and activates VREngine for the project
		public static SolarSystemScene Start(ProjectSwitcher.Project project)
		{
			return Host.StartEngine(() => Build(project));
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

		// a terrain patch 2 km across at the place
		static DrariFen.Terrain Terrain(SolarSystemScene scene, string id, Element place)
		{
			DrariFen.Terrain terrain = AddElement<DrariFen.Terrain>(scene.elements, id);
			terrain.parentTarget.SetElement(place);
			terrain.radius.CopyFrom(MDist.CreateKm(1f));
			terrain.proxySpace = terrain.radius.space;
			return terrain;
		}

		// the lens flares' ProFlare batch draws them through its flare camera
		static void BuildLensFlares(DrariFen.ViewAddons.LensFlares.LensFlaresAddon flares)
		{
			flares.flareBatchMain.FlareCamera = Child<Camera>(flares.flareBatchMain.gameObject, "FlareCamera");
		}

		// ---- the VR UI ----

		static VRUIControl BuildUI(VREngine engine, Camera camera, Transform templates)
		{
			GameObject root = Inactive(UIPath);
			root.AddComponent<RectTransform>();
			Canvas canvas = root.AddComponent<Canvas>();
			root.AddComponent<GraphicRaycaster>();
			canvas.renderMode = RenderMode.WorldSpace;
			canvas.worldCamera = camera;
			// the world space canvas in front of its camera, at the distance that VRUIControl.SetCanvas3DRotation keeps; the
			// builder's choice: 1 m away, 1000 x 600 canvas units (CanvasUtils_Scaler's reference screen) of 1 mm each
			((RectTransform)root.transform).sizeDelta = new Vector2(1000f, 600f);
			root.transform.localScale = Vector3.one * 0.001f;
			root.transform.position = camera.transform.position + camera.transform.forward * 1f;
			root.transform.rotation = camera.transform.rotation;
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
			ui.screenSelectMode.fieldUpgraded.gameObject.SetActive(false);
			ui.screenSelectMode.buttonAboutApp_AfterUpgrade.gameObject.SetActive(false);
			ui.screenSelectMode.buttonRunDebugConsole.gameObject.SetActive(false);
			// the select mode's buttons call the engine and the UI as the scene's click events do: VR mode first asks for the
			// interact mode (its help screens' close starts VR mode); no code opens the upgrade prompt (SetPopup takes an enum,
			// which a scene's click event can't pass), so the Upgrade button keeps no action
			OnClick(ui.screenSelectMode.buttonNonVRMode, engine.StartModeNonVR);
			OnClick(ui.screenSelectMode.buttonVRMode, () => ui.SetScreen(ui.screenChooseVRInteractMode));
			OnClick(ui.screenSelectMode.buttonAboutApp_BeforeUpgrade, engine.SetScreenAbout);
			OnClick(ui.screenSelectMode.buttonAboutApp_AfterUpgrade, engine.SetScreenAbout);
			// a background click goes back (VRUIControl.SetScreenBack) on the screens that SetScreenBack names: choose interact
			// mode, the VR helps, about, view select and the popup; the others keep the default (no back)
			ui.screenChooseVRInteractMode = Screen<VRUIScreen_ChooseVRInteractMode>(t, "ChooseVRInteractMode", 1f, true, templates);
			ui.screenAbout = Screen<VRUIScreen_About>(t, "About", 1f, true, templates);
			ui.screenHelpVRClick = Screen<VRUIScreen_HelpVRClick>(t, "HelpVRClick", 1f, true, templates);
			ui.screenHelpVRGaze = Screen<VRUIScreen_HelpVRGaze>(t, "HelpVRGaze", 1f, true, templates);
			ui.screenHelpNonVR = Screen<VRUIScreen_HelpNonVR>(t, "HelpNonVR", 0.5f, false, templates);
			ui.screenControlsNonVR = Screen<VRUIScreen_ControlsNonVR>(t, "ControlsNonVR", 0f, false, templates);
			ui.screenViewSelect = ViewSelect(t, "ViewSelect", templates);
			ui.screenViewSelectVR = ViewSelect(t, "ViewSelectVR", templates);
			ui.screenPopup = Screen<VRUIScreen_Popup>(t, "Popup", 0.8f, true, templates);
			PopupTypes(ui.screenPopup);
			ui.screenVRPointerMenu = Screen<VRUIScreen_VRPointerMenu>(t, "VRPointerMenu", 0f, false, templates);
			foreach (VRUIButton button in new[] { ui.screenVRPointerMenu.buttonMoveForward, ui.screenVRPointerMenu.buttonMoveBackward, ui.screenVRPointerMenu.buttonOpenViewSelectMenu })
				button.gameObject.AddComponent<Image>();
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

			// the black screen behind the background, the screens and the labels, which show over it while it is black (the
			// select mode, the loading label) and take the pointer
			ui.uiBlackScreen = UI<VRUIBlackScreen>(t, "BlackScreen");
			ui.uiBlackScreen.transform.SetAsFirstSibling();
			ui.uiBlackScreen.engine = engine;
			ui.uiBlackScreen.image = UI<Image>(ui.uiBlackScreen.transform, "Image");
			ui.uiBlackScreen.image.color = Color.black;

			ui.tempVRStatus = UI<VRUITempVRStatus>(t, "TempVRStatus");
			new SceneBuilder(templates).Fill(ui.tempVRStatus);
			ui.tempVRStatus.gameObject.SetActive(false);
			VRButtons(ui.screenPopup.gameObject);
			Placeholders.SerializedDefaults(root);
			root.SetActive(true);
			return ui;
		}

		// the popups' buttons (shown in VR mode too) are VRUIButtons, which the pointer selects (the mouse, or the gaze after its
		// time), each on a graphic that the raycaster finds; enableDown as the scene held it: without it VRUIButton's press never
		// ends in a click
		static void VRButtons(GameObject root)
		{
			Dictionary<UIButton, VRUIButton> made = new Dictionary<UIButton, VRUIButton>();
			foreach (MonoBehaviour owner in root.GetComponentsInChildren<MonoBehaviour>(true))
				foreach (System.Reflection.FieldInfo field in owner.GetType().GetFields())
					if (field.FieldType == typeof(UIButton) && field.GetValue(owner) is UIButton button && button.GetType() == typeof(UIButton))
					{
						if (!made.TryGetValue(button, out VRUIButton vrButton))
						{
							GameObject go = button.gameObject;
							UnityEngine.Object.DestroyImmediate(button);
							made[button] = vrButton = go.AddComponent<VRUIButton>();
							vrButton.enableDown = true;
							if (go.GetComponent<Graphic>() == null) go.AddComponent<Image>();
						}
						field.SetValue(owner, vrButton);
					}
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
			new SceneBuilder(templates).Fill(screen);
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
		}

		static void Type(PopupContent content, VRUIScreen_Popup.PopupType type)
		{
			content.type = type;
			content.backgroundOpacity = 0.8f;
			content.enableBackOnBackgroundClick = type != VRUIScreen_Popup.PopupType.Message;
			content.gameObject.SetActive(false);
		}
	}
}
