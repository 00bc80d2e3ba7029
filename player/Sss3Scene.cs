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
			GameObject latLonGo = new GameObject("latLon");
			latLonGo.transform.SetParent(scene.elements, false);
			LatLonElement latLon = latLonGo.AddComponent<LatLonElement>();
			latLon.id = "latLon";
			latLon.geo = scene.geo;
			latLon.parentTarget.SetElement(SolarSystemScene.Find(scene, "earth"));

			// the prefabs' art: the path line's material, the particles'
			foreach (Component prefab in new Component[] { Prefabs.A.pathLine, Prefabs.A.particle, Prefabs.A.particleComet })
				Placeholders.Fill(prefab, Prefabs.A.transform);

			// the Earth's model is the Earth's own (night lights, specular map, its atmosphere)
			Body earth = SolarSystemScene.Find(scene, "earth").body;
			GameObject earthModel = earth.model.gameObject;
			UnityEngine.Object.DestroyImmediate(earth.model);
			earth.model = earth.modelPlanet = earthModel.AddComponent<ModelEarth>();

			MilkyWay(scene);
			BrightStars(scene.stars.stars.data);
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
			canvasComponent.renderMode = RenderMode.ScreenSpaceCamera;
			canvasComponent.worldCamera = Child<Camera>(canvas, "UICamera");
			CanvasUtils utils = canvas.AddComponent<CanvasUtils>();
			utils.canvasScaler = canvas.AddComponent<CanvasUtils_Scaler>();
			SSS3UIControl ui = canvas.AddComponent<SSS3UIControl>();
			ui.engine = engine;
			ui.canvasUtils = utils;
			ui.canvasOffset = UI<RectTransform>(canvas.transform, "canvasOffset");

			GameObject templates = Inactive("UITemplates");
			Wiring wiring = new Wiring { scene = scene, ui = ui, templates = templates.transform };
			foreach (FieldInfo field in typeof(SSS3UIControl).GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (!typeof(SSS3UIScreen).IsAssignableFrom(field.FieldType)) continue;
				RectTransform rect = UI<RectTransform>(ui.canvasOffset, field.Name);
				field.SetValue(ui, rect.gameObject.AddComponent(field.FieldType));
			}
			foreach (FieldInfo field in typeof(SSS3UIControl).GetFields(BindingFlags.Instance | BindingFlags.Public))
				if (typeof(SSS3UIScreen).IsAssignableFrom(field.FieldType)) wiring.Fill((Component)field.GetValue(ui), 0);
			return ui;
		}

		// the view addons' parts that the SSS3 view uses: the lens flares' holder and batch, the search pointer's element
		// and its areas on the canvas (the scene view's area, the whole canvas)
		static void WireViewAddons(SolarSystemScene scene, SSS3UIControl ui)
		{
			DrariFen.ViewAddons.ViewAddonsList addons = scene.view.addons;
			GameObject holder = new GameObject("FlareHolderMain");
			holder.transform.SetParent(addons.lensFlares.transform, false);
			addons.lensFlares.flareHolderMain = holder.transform;
			addons.lensFlares.flareBatchMain = holder.AddComponent<ProFlareBatch>();
			addons.lensFlares.flareBatchMain.GameCamera = scene.view.backgroundCamera;
			addons.lensFlares.flareBatchMain.FlareCamera = Child<Camera>(holder, "FlareCamera");

			DrariFen.ViewAddons.SearchPointer.SearchPointerElement element = addons.searchPointer.pointerElement;
			element.arrowMesh = Child<MeshFilter>(element.gameObject, "Arrow").gameObject;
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

		// the serialized fields of the canvas' components, as the scene holds them: the scene's own objects where the
		// field names one (date, view, its addons), else a child object named after the field with the component;
		// serialized classes made, arrays and lists empty, strings empty, art blank
		class Wiring
		{
			public SolarSystemScene scene;
			public SSS3UIControl ui;
			public Transform templates;
			const int MaxDepth = 8;

			public void Fill(Component component, int depth)
			{
				for (Type type = component.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(Component); type = type.BaseType)
					foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (!Placeholders.Serialized(field)) continue;
						object value = field.GetValue(component);
						object made = Make(component, field.FieldType, field.Name, value, depth);
						if (made != null) field.SetValue(component, made);
					}
			}

			// the value for an empty field (null: leave it)
			object Make(Component owner, Type t, string name, object value, int depth)
			{
				if (typeof(UnityEngine.Object).IsAssignableFrom(t))
				{
					if (value as UnityEngine.Object != null) return null;
					return Reference(owner, t, name, depth);
				}
				if (value != null)
				{
					if (Own(t) && t.IsClass && t.GetCustomAttribute<SerializableAttribute>() != null && depth < MaxDepth) FillPlain(owner, value, depth + 1);
					return null;
				}
				if (t == typeof(string)) return "";
				if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>)) return Activator.CreateInstance(t);
				if (t.IsClass && !t.IsAbstract && t.GetCustomAttribute<SerializableAttribute>() != null && t.GetConstructor(Type.EmptyTypes) != null && depth < MaxDepth)
				{
					object plain = Activator.CreateInstance(t);
					FillPlain(owner, plain, depth + 1);
					return plain;
				}
				return null;
			}

			void FillPlain(Component owner, object plain, int depth)
			{
				foreach (FieldInfo field in plain.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (!Placeholders.Serialized(field) || typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType)) continue;
					object made = Make(owner, field.FieldType, field.Name, field.GetValue(plain), depth);
					if (made != null) field.SetValue(plain, made);
				}
			}

			static bool Own(Type t)
			{
				string ns = t.Namespace ?? "";
				return t.Assembly == typeof(Engine).Assembly && (ns == "" || ns.StartsWith("DrariFen") || ns.StartsWith("SSS3") || ns.StartsWith("TurboEngine") || ns.StartsWith("SolmeRix") || ns.StartsWith("com.kleberswf"));
			}

			object Reference(Component owner, Type t, string name, int depth)
			{
				UnityEngine.Object art = Placeholders.Art(t);
				if (art != null) return art;
				// the scene's own objects
				Component held = Held(t);
				if (held != null) return held;
				if (typeof(Engine).IsAssignableFrom(t) || typeof(View).IsAssignableFrom(t) || typeof(Element).IsAssignableFrom(t)
					|| typeof(DrariFen.ViewAddons.ViewAddon).IsAssignableFrom(t) || typeof(SSS3UIControl).IsAssignableFrom(t) || typeof(SSS3UIScreen).IsAssignableFrom(t))
					return null;
				if (depth >= MaxDepth) return null;
				bool prefab = name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
				Transform parent = prefab ? templates : owner.transform;
				if (t == typeof(GameObject)) return UI<RectTransform>(parent, name).gameObject;
				if (t == typeof(RectTransform) || t == typeof(Transform)) return UI<RectTransform>(parent, name);
				if (t.IsAbstract && t.IsAssignableFrom(typeof(TextMeshProUGUI))) t = typeof(TextMeshProUGUI);
				if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract) return null;
				RectTransform rect = UI<RectTransform>(parent, name);
				Component part = rect.gameObject.AddComponent(t);
				if (part == null) return null;
				if (Own(t) || t.Namespace == "TMPro" || t.Namespace == "UnityEngine.UI") Fill(part, depth + 1);
				return part;
			}

			// a component of exactly this type under the engine (date, geo, view, its pointer events and addons)
			Component Held(Type t)
			{
				if (t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(GameObject)) return null;
				if (!typeof(Component).IsAssignableFrom(t)) return null;
				foreach (Component c in scene.engine.GetComponentsInChildren(t, true))
					if (c.GetType() == t) return c;
				return null;
			}
		}
	}
}
