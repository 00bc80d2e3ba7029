// The SSS3 edition's scene: the engine's scene with SSS3Engine, its view presets (with the geo's lat/lon element on the
// Earth), options and intro, and the SSS3 canvas (SSS3UIControl and its screens, each screen's buttons, texts and
// parts as child objects named after their fields); activated as EngineSwitcher does for ProjectSwitcher.Project.SSS3.
// The canvas is one of the engine's specials: the engine's activation switches it on.
using System.Reflection;
using com.kleberswf.lib.core;
using DrariFen;
using DrariFen.DeepSpace;
using DrariFen.SSS3;
using DrariFen.SSS3.UI;
using DrariFen.SSS3.UI.Screens;
using DrariFen.Stars;
using DrariFen.UI;
using TMPro;
using UnityEngine;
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
			GameObject latLonGo = new GameObject("latLon");
			latLonGo.transform.SetParent(scene.elements, false);
			LatLonElement latLon = latLonGo.AddComponent<LatLonElement>();
			latLon.id = "latLon";
			latLon.geo = scene.geo;
			latLon.parentTarget.SetElement(SolarSystemScene.Find(scene, "earth"));

			// the prefabs' art: the path line's material, the particles'
			new SceneBuilder(Prefabs.A.transform).Fill(Prefabs.A.pathLine, Prefabs.A.particle, Prefabs.A.particleComet);

			// the Earth's model is the Earth's own (night lights, specular map, its atmosphere)
			Body earth = SolarSystemScene.Find(scene, "earth").body;
			GameObject earthModel = earth.model.gameObject;
			UnityEngine.Object.DestroyImmediate(earth.model);
			earth.model = earth.modelPlanet = earthModel.AddComponent<ModelEarth>();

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
			return scene;
		}

		// the host's start of the SSS3 edition: the scene's EngineSwitcher wakes up and activates SSS3Engine
		public static SolarSystemScene Start()
		{
			return Host.StartEngine(Build);
		}

		// the canvas (inactive until the engine activates it): the control, its canvas utils and scaler, a screen a child
		static SSS3UIControl BuildCanvas(SolarSystemScene scene, SSS3Engine engine)
		{
			GameObject canvas = Inactive("Canvas");
			canvas.AddComponent<RectTransform>();
			Canvas canvasComponent = canvas.AddComponent<Canvas>();
			canvas.AddComponent<UnityEngine.UI.GraphicRaycaster>();
			canvasComponent.renderMode = RenderMode.ScreenSpaceCamera;
			canvasComponent.worldCamera = Child<Camera>(canvas, "UICamera");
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
			new SceneBuilder(templates.transform).HoldUnder(engine.gameObject).Fill(canvas.GetComponentsInChildren<SSS3UIScreen>(true));
			return ui;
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
