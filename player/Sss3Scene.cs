// The SSS3 edition's scene: the engine's scene with SSS3Engine, its view presets (with the geo's lat/lon element on the
// Earth), options and intro, and the SSS3 canvas (SSS3UIControl and its screens, each screen's buttons, texts and
// parts as child objects named after their fields); activated as EngineSwitcher does for ProjectSwitcher.Project.SSS3.
// The canvas is one of the engine's specials: the engine's activation switches it on.
using System;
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
			Wiring plain = new Wiring { scene = scene };
			foreach (MonoBehaviour behaviour in engineGo.GetComponentsInChildren<MonoBehaviour>(true)) plain.Plain(behaviour);
			return scene;
		}

		// the host's start of the SSS3 edition: the scene's EngineSwitcher wakes up and activates SSS3Engine
		public static SolarSystemScene Start()
		{
			Host.Start();
			SolarSystemScene scene = Build();
			SolarSystemScene.WakeEngineSwitcher(scene);
			return scene;
		}

		// the canvas (inactive until the engine activates it): the control, its canvas utils and scaler, a screen a child
		static SSS3UIControl BuildCanvas(SolarSystemScene scene, SSS3Engine engine)
		{
			GameObject canvas = new GameObject("Canvas");
			canvas.SetActive(false);
			canvas.AddComponent<RectTransform>();
			Canvas canvasComponent = canvas.AddComponent<Canvas>();
			canvasComponent.renderMode = RenderMode.ScreenSpaceCamera;
			canvasComponent.worldCamera = Child<Camera>(canvas, "UICamera");
			CanvasUtils utils = canvas.AddComponent<CanvasUtils>();
			utils.canvasScaler = canvas.AddComponent<CanvasUtils_Scaler>();
			SSS3UIControl ui = canvas.AddComponent<SSS3UIControl>();
			ui.engine = engine;
			ui.canvasUtils = utils;
			ui.canvasOffset = UIChild(canvas.transform, "canvasOffset");

			GameObject templates = new GameObject("UITemplates");
			templates.SetActive(false);
			Wiring wiring = new Wiring { scene = scene, ui = ui, templates = templates.transform };
			foreach (FieldInfo field in typeof(SSS3UIControl).GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (!typeof(SSS3UIScreen).IsAssignableFrom(field.FieldType)) continue;
				RectTransform rect = UIChild(ui.canvasOffset, field.Name);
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

			// the scene's one stars group, its stars and constellations, where the addons' parts name them
			foreach (MonoBehaviour behaviour in scene.engine.GetComponentsInChildren<MonoBehaviour>(true))
				for (Type type = behaviour.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
					foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
					{
						if (field.IsNotSerialized || field.GetValue(behaviour) as UnityEngine.Object != null) continue;
						if (field.FieldType == typeof(StarsGroup)) field.SetValue(behaviour, scene.stars);
						else if (field.FieldType == typeof(ConstellationsControl)) field.SetValue(behaviour, scene.stars.constellations);
						else if (field.FieldType == typeof(StarsData)) field.SetValue(behaviour, scene.stars.stars.data);
					}
			scene.stars.stars.data.view = scene.view;
		}

		// a part of the star catalogue that the scene's StarsData holds: the brightest stars, so that the night sky has stars
		// in every direction (the group attaches to the view where stars are on screen). HIP number, right ascension and
		// declination (degrees, J2000), distance (pc), absolute magnitude, B-V colour index; Hipparcos figures, rounded.
		static readonly float[,] Brightest =
		{
			{ 32349, 101.287f, -16.716f, 2.64f, 1.42f, 0.00f },    // Sirius
			{ 30438, 95.988f, -52.696f, 95f, -5.53f, 0.15f },      // Canopus
			{ 69673, 213.915f, 19.182f, 11.26f, -0.30f, 1.23f },   // Arcturus
			{ 71683, 219.902f, -60.834f, 1.34f, 4.38f, 0.71f },    // Alpha Centauri A
			{ 91262, 279.235f, 38.784f, 7.68f, 0.58f, 0.00f },     // Vega
			{ 24608, 79.172f, 45.998f, 13.1f, -0.48f, 0.80f },     // Capella
			{ 24436, 78.634f, -8.202f, 264f, -7.84f, -0.03f },     // Rigel
			{ 37279, 114.825f, 5.225f, 3.51f, 2.66f, 0.42f },      // Procyon
			{ 7588, 24.429f, -57.237f, 42.8f, -2.77f, -0.16f },    // Achernar
			{ 27989, 88.793f, 7.407f, 168f, -5.85f, 1.85f },       // Betelgeuse
			{ 68702, 210.956f, -60.373f, 120f, -5.42f, -0.23f },   // Hadar
			{ 97649, 297.696f, 8.868f, 5.13f, 2.21f, 0.22f },      // Altair
			{ 60718, 186.650f, -63.099f, 99f, -4.19f, -0.24f },    // Acrux
			{ 21421, 68.980f, 16.509f, 20.0f, -0.63f, 1.54f },     // Aldebaran
			{ 80763, 247.352f, -26.432f, 170f, -5.28f, 1.83f },    // Antares
			{ 65474, 201.298f, -11.161f, 77f, -3.55f, -0.23f },    // Spica
			{ 37826, 116.329f, 28.026f, 10.4f, 1.08f, 1.00f },     // Pollux
			{ 113368, 344.413f, -29.622f, 7.70f, 1.72f, 0.09f },   // Fomalhaut
			{ 102098, 310.358f, 45.280f, 802f, -8.4f, 0.09f },     // Deneb
			{ 62434, 191.930f, -59.689f, 86f, -3.92f, -0.24f },    // Mimosa
			{ 49669, 152.093f, 11.967f, 24.3f, -0.52f, -0.11f },   // Regulus
			{ 33579, 104.656f, -28.972f, 124f, -4.10f, -0.21f },   // Adhara
			{ 36850, 113.650f, 31.888f, 15.6f, 0.59f, 0.03f },     // Castor
			{ 85927, 263.402f, -37.104f, 175f, -5.05f, -0.22f },   // Shaula
			{ 25336, 81.283f, 6.350f, 77f, -2.78f, -0.22f },       // Bellatrix
			{ 25428, 81.573f, 28.608f, 41f, -1.37f, -0.13f },      // Elnath
			{ 26311, 84.053f, -1.202f, 600f, -6.4f, -0.18f },      // Alnilam
			{ 109268, 332.058f, -46.961f, 31f, -0.73f, -0.07f },   // Alnair
			{ 62956, 193.507f, 55.960f, 25.3f, -0.21f, -0.02f },   // Alioth
			{ 54061, 165.932f, 61.751f, 37.7f, -1.10f, 1.07f },    // Dubhe
			{ 15863, 51.081f, 49.861f, 155f, -5.1f, 0.48f },       // Mirfak
			{ 11767, 37.955f, 89.264f, 133f, -3.6f, 0.60f },       // Polaris
			{ 46390, 141.897f, -8.659f, 55f, -1.69f, 1.44f },      // Alphard
			{ 9884, 31.793f, 23.462f, 20.2f, 0.48f, 1.15f },       // Hamal
			{ 3419, 10.897f, -17.987f, 29.5f, -0.30f, 1.02f },     // Diphda
			{ 92855, 283.816f, -26.297f, 69f, -2.14f, -0.13f },    // Nunki
			{ 68933, 211.671f, -36.370f, 18f, 0.70f, 1.01f },      // Menkent
			{ 677, 2.097f, 29.090f, 29.8f, -0.30f, -0.11f },       // Alpheratz
			{ 5447, 17.433f, 35.621f, 61f, -1.86f, 1.58f },        // Mirach
			{ 72607, 222.676f, 74.156f, 40f, -0.87f, 1.47f },      // Kochab
			{ 86032, 263.734f, 12.560f, 14.9f, 1.30f, 0.16f },     // Rasalhague
			{ 14576, 47.042f, 40.956f, 28f, -0.07f, -0.05f },      // Algol
			{ 57632, 177.265f, 14.572f, 11f, 1.92f, 0.09f },       // Denebola
			{ 100751, 306.412f, -56.735f, 54.7f, -1.81f, -0.20f }, // Peacock
			{ 113963, 346.190f, 15.205f, 40f, -0.67f, -0.04f },    // Markab
			{ 2081, 6.571f, -42.306f, 25.9f, 0.52f, 1.09f },       // Ankaa
			{ 3179, 10.127f, 56.537f, 70f, -1.99f, 1.17f },        // Schedar
			{ 87833, 269.152f, 51.489f, 47f, -1.04f, 1.52f },      // Eltanin
			{ 105199, 319.645f, 62.586f, 15f, 1.58f, 0.22f },      // Alderamin
			{ 107315, 326.046f, 9.875f, 211f, -4.19f, 1.52f },     // Enif
			{ 100453, 305.557f, 40.257f, 560f, -6.1f, 0.67f },     // Sadr
		};

		static void BrightStars(StarsData data)
		{
			MSpace position = new MSpace();
			for (int i = 0; i < Brightest.GetLength(0); i++)
			{
				StarsData.ConvertRaDeToPosition3D(Brightest[i, 1] / 15f, Brightest[i, 2], MDist.CreatePC(Brightest[i, 3]), ref position);
				data.starPositions.Add(position.GetVector(StarsGroup.StarPositionSpace));
				data.starAbsMags.Add(Brightest[i, 4]);
				data.starHIPIDs.Add((int)Brightest[i, 0]);
				data.starColorIndices.Add(Brightest[i, 5]);
			}
		}

		// the Milky Way: the galaxy whose centre (Sgr A*) is at RA 266.4168, Dec -29.0078, 8178 pc from the Sun, 15330 pc
		// (50000 light years) across its disc's radius
		static Galaxy MilkyWay(SolarSystemScene scene)
		{
			GameObject go = new GameObject("milkyWay");
			go.transform.SetParent(scene.elements, false);
			Galaxy galaxy = go.AddComponent<Galaxy>();
			galaxy.id = "milkyWay";
			galaxy.ra = 266.4168f;
			galaxy.de = -29.0078f;
			MDist distance = MDist.CreatePC(8178f);
			MSpace position = galaxy.position;
			StarsData.ConvertRaDeToPosition3D(galaxy.ra / 15f, galaxy.de, distance, ref position); // right ascension in hours
			galaxy.radius.CopyFrom(MDist.CreatePC(15330f));
			galaxy.possibleDistanceMin = new MDist(); galaxy.possibleDistanceMin.CopyFrom(distance);
			galaxy.possibleDistanceMax = new MDist(); galaxy.possibleDistanceMax.CopyFrom(distance);
			galaxy.parentTarget.SetElement(scene.stars, 0);
			return galaxy;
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

		static T Child<T>(GameObject parent, string name) where T : Component
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			return go.AddComponent<T>();
		}

		static RectTransform UIChild(Transform parent, string name)
		{
			GameObject go = new GameObject(name);
			RectTransform rect = go.AddComponent<RectTransform>();
			rect.SetParent(parent, false);
			return rect;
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
						if (!Serialized(field)) continue;
						object value = field.GetValue(component);
						object made = Make(component, field.FieldType, field.Name, value, depth);
						if (made != null) field.SetValue(component, made);
					}
			}

			// only the values that are no objects: serialized classes, arrays, lists and strings
			public void Plain(Component component)
			{
				for (Type type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
					foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (!Serialized(field) || typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType)) continue;
						object made = Make(component, field.FieldType, field.Name, field.GetValue(component), 0);
						if (made != null) field.SetValue(component, made);
					}
			}

			static bool Serialized(FieldInfo field)
			{
				if (field.IsStatic || field.IsInitOnly) return false;
				return field.IsPublic ? !field.IsNotSerialized : field.GetCustomAttribute<SerializeField>() != null;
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
					if (!Serialized(field) || typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType)) continue;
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
				// art
				if (t == typeof(Material)) return new Material(Shader.Find("Blank"));
				if (t == typeof(Shader)) return Shader.Find("Blank");
				if (t == typeof(Texture2D) || t == typeof(Texture)) return new Texture2D(4, 4);
				if (t == typeof(Mesh)) return new Mesh();
				if (t == typeof(Sprite)) return Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
				// the scene's own objects
				Component held = Held(t);
				if (held != null) return held;
				if (typeof(Engine).IsAssignableFrom(t) || typeof(View).IsAssignableFrom(t) || typeof(Element).IsAssignableFrom(t)
					|| typeof(DrariFen.ViewAddons.ViewAddon).IsAssignableFrom(t) || typeof(SSS3UIControl).IsAssignableFrom(t) || typeof(SSS3UIScreen).IsAssignableFrom(t))
					return null;
				if (depth >= MaxDepth) return null;
				bool prefab = name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
				Transform parent = prefab ? templates : owner.transform;
				if (t == typeof(GameObject)) return UIChild(parent, name).gameObject;
				if (t == typeof(RectTransform) || t == typeof(Transform)) return UIChild(parent, name);
				if (t.IsAbstract && t.IsAssignableFrom(typeof(TextMeshProUGUI))) t = typeof(TextMeshProUGUI);
				if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract) return null;
				RectTransform rect = UIChild(parent, name);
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
