// The engine's scene, built in code as the Unity scene holds it: the engine with its date, geo and view (its
// background camera, pointer events and one child object a view addon), the prefabs, and under the elements holder
// the stars group (the Sun is its key 0), the planets, moons, a dwarf planet, comets and deep-space objects, each
// with its orbit's Calc. Orbit elements come from the older edition's Calc classes (src/Calc*.cs).
using System;
using System.Reflection;
using DrariFen;
using DrariFen.DeepSpace;
using DrariFen.Stars;
using DrariFen.ViewAddons;
using UnityEngine;

namespace Player
{
	public class SolarSystemScene
	{
		public Engine engine;
		public View view;
		public Date date;
		public Geo geo;
		public Transform elements;
		public StarsGroup stars;
		public SatellitesMaker satellitesMaker;

		// the layers the project names (its TagManager): LayerSpace0..11 at the user layers 8..19
		public static void DefineLayers()
		{
			for (int i = 0; i < 12; i++) LayerMask.SetLayerName(8 + i, "LayerSpace" + i);
		}

		public static SolarSystemScene Build<TEngine>() where TEngine : Engine
		{
			DefineLayers();
			SolarSystemScene scene = new SolarSystemScene();
			BuildPrefabs();

			GameObject engineGo = Inactive("Engine");
			scene.engine = engineGo.AddComponent<TEngine>();
			scene.engine.autoUpdate = true;
			scene.date = Child<Date>(engineGo, "Date");
			scene.geo = Child<Geo>(engineGo, "Geo");
			scene.engine.date = scene.date;
			scene.engine.geo = scene.geo;
			scene.view = BuildView(engineGo);
			scene.view.engine = scene.engine;
			scene.engine.view = scene.view;

			scene.elements = new GameObject("Elements").transform;
			scene.elements.SetParent(engineGo.transform, false);
			scene.engine.elementsHolder = scene.elements;
			scene.stars = BuildStars(scene.elements);
			BuildBodies(scene);
			BuildDSOs(scene);
			scene.view.addons.schematizer.asteroidBelt = Belt(scene, "asteroidBelt", 2.2f, 3.3f);
			scene.view.addons.schematizer.kuiperBelt = Belt(scene, "kuiperBelt", 30f, 50f);

			scene.satellitesMaker = Child<SatellitesMaker>(engineGo, "SatellitesMaker");
			scene.engine.satellitesMaker = scene.satellitesMaker;
			scene.satellitesMaker.view = scene.view;
			scene.satellitesMaker.elementsHolder = scene.elements.gameObject;
			scene.satellitesMaker.parentTarget = new Element.Target(Find(scene, "earth"));

			scene.view.target.focus.CopyFrom(Find(scene, "earth").selfTarget);

			// the scene's event system, which tells the view's pointer whether it is over the UI
			new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
			return scene;
		}

		// the scene's EngineSwitcher holds its three engines: the built one in its slot, the two that the project does not run
		// inactive; it wakes up (Awake) and activates the engine of ProjectSwitcher.project
		public static EngineSwitcher WakeEngineSwitcher(SolarSystemScene scene)
		{
			GameObject go = Inactive("EngineSwitcher");
			EngineSwitcher switcher = go.AddComponent<EngineSwitcher>();
			switcher.sss3 = scene.engine as DrariFen.SSS3.SSS3Engine ?? Inactive("SSS3Engine").AddComponent<DrariFen.SSS3.SSS3Engine>();
			switcher.vr = scene.engine as DrariFen.VR.VREngine ?? Inactive("VREngine").AddComponent<DrariFen.VR.VREngine>();
			switcher.proxyEngine = scene.engine as DrariFen.ProxyProject.ProxyProjectEngine ?? Inactive("ProxyProjectEngine").AddComponent<DrariFen.ProxyProject.ProxyProjectEngine>();
			go.SetActive(true);
			return switcher;
		}


		public static Element Find(SolarSystemScene scene, string id)
		{
			foreach (Element element in scene.elements.GetComponentsInChildren<Element>(true))
				if (element.id == id) return element;
			return null;
		}

		// the scene's Prefabs object: templates that bodies instantiate (path lines, particles, the star)
		static void BuildPrefabs()
		{
			GameObject go = new GameObject("Prefabs");
			Prefabs prefabs = go.AddComponent<Prefabs>();
			Prefabs.A = prefabs;
			prefabs.pathLine = Child<PathLine>(go, "PathLine");
			prefabs.particle = Child<ModelParticle>(go, "Particle");
			prefabs.particleComet = Child<ModelParticle>(go, "ParticleComet");
			foreach (Transform child in go.transform) child.gameObject.SetActive(false);
		}

		static View BuildView(GameObject engineGo)
		{
			Transform templates = GameObject.Find("Prefabs").transform;
			View view = Child<View>(engineGo, "View");
			view.pointerEvents = view.gameObject.AddComponent<PointerEvents>();
			view.backgroundCamera = Child<Camera>(view.gameObject, "BackgroundCamera");
			view.backgroundCamera.fieldOfView = 60f;

			ViewAddonsList addons = Child<ViewAddonsList>(view.gameObject, "Addons");
			addons.view = view;
			view.addons = addons;
			GameObject a = addons.gameObject;
			addons.interactLook = Child<ViewInteractLook>(a, "InteractLook");
			addons.interactOrbit = Child<ViewInteractOrbit>(a, "InteractOrbit");
			addons.interactFirstPerson = Child<ViewInteractFirstPerson>(a, "InteractFirstPerson");
			addons.interactFirstPerson.characterController = Child<CharacterController>(addons.interactFirstPerson.gameObject, "Character");
			addons.interactMove = Child<ViewInteractMove>(a, "InteractMove");
			addons.bodiesEnabler = Child<BodiesEnabler>(a, "BodiesEnabler");
			addons.dsoEnabler = Child<DSOEnabler>(a, "DSOEnabler");
			addons.schematizer = Child<Schematizer>(a, "Schematizer");
			addons.sphereGrid = Child<DrariFen.ViewAddons.SphereGrid.SphereGridAddon>(a, "SphereGrid");
			addons.groundGrid = Child<DrariFen.ViewAddons.GroundGrid.GroundGridAddon>(a, "GroundGrid");
			addons.positionLines = Child<DrariFen.ViewAddons.PositionLines.PositionLinesAddon>(a, "PositionLines");
			addons.screenTopics = Child<DrariFen.ViewAddons.ScreenTopics.ScreenTopicsAddon>(a, "ScreenTopics");
			addons.selectionBox = Child<DrariFen.ViewAddons.SelectionBox.SelectionBoxAddon>(a, "SelectionBox");
			addons.searchPointer = Child<DrariFen.ViewAddons.SearchPointer.SearchPointerAddon>(a, "SearchPointer");
			addons.lensFlares = Child<DrariFen.ViewAddons.LensFlares.LensFlaresAddon>(a, "LensFlares");
			addons.autoAmbient = Child<AutoAmbient>(a, "AutoAmbient");
			addons.fastOptions = Child<FastOptions>(a, "FastOptions");
			addons.pathLineVisibility = Child<PathLineVisibility>(a, "PathLineVisibility");
			addons.bodyTopicsVisibility = Child<BodyTopicsVisibility>(a, "BodyTopicsVisibility");
			addons.planetStructure = Child<DrariFen.ViewAddons.PlanetStructure.PlanetStructureAddon>(a, "PlanetStructure");
			addons.bodyDrag = Child<BodyDrag>(a, "BodyDrag");
			foreach (ViewAddon addon in a.GetComponentsInChildren<ViewAddon>(true)) Placeholders.Fill(addon, templates, view.transform);
			BuildPlanetStructure(addons.planetStructure, templates);
			return view;
		}

		// the bodies' structure layers (DrariFen.PlanetStructure, which the scene holds serialized: PlanetStructure.json) and the
		// structure model's reflection probe and its two lights
		static void BuildPlanetStructure(DrariFen.ViewAddons.PlanetStructure.PlanetStructureAddon addon, Transform templates)
		{
			DrariFen.PlanetStructure structure = new GameObject("PlanetStructure").AddComponent<DrariFen.PlanetStructure>();
			JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("PlanetStructure").text, structure);
			Placeholders.Fill(structure, templates);
			GameObject model = addon.modelStructure.gameObject;
			addon.modelStructure.reflection = Child<ReflectionProbe>(model, "Reflection");
			addon.modelStructure.lightFront = Child<Light>(model, "LightFront");
			addon.modelStructure.lightBack = Child<Light>(model, "LightBack");
		}

		// the stars group: the Sun is its star 0, made by the generic star system from its star prefab
		static StarsGroup BuildStars(Transform holder)
		{
			GameObject go = new GameObject("Stars");
			go.transform.SetParent(holder, false);
			StarsGroup group = go.AddComponent<StarsGroup>();
			group.id = "stars";
			group.stars = Child<StarsControl>(go, "StarsControl");
			group.stars.starsGroup = group;
			group.stars.data = group.stars.gameObject.AddComponent<StarsData>();
			StarsData data = group.stars.data;
			data.starPositions.Add(Vector3.zero);
			data.starAbsMags.Add(4.83f);
			data.starHIPIDs.Add(0);
			data.starColorIndices.Add(0.65f);
			group.constellations = Child<ConstellationsControl>(go, "Constellations");
			data.constellations = group.constellations.data = group.constellations.gameObject.AddComponent<ConstellationsData>();
			data.constellations.stars = data;
			for (int i = 0; i < data.constellations.constellations.Length; i++)
				data.constellations.constellations[i] = new Constellation { id = i, data = data.constellations };
			data.starSpectralHelperTable = data.gameObject.AddComponent<StarSpectralClassHelperTable>();
			JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("StarSpectralClassHelperTable").text, data.starSpectralHelperTable);
			BuildSky(group);
			Placeholders.Fill(group, GameObject.Find("Prefabs").transform, go.transform);
			Placeholders.Fill(group.stars, GameObject.Find("Prefabs").transform, go.transform);
			Placeholders.Fill(group.constellations, GameObject.Find("Prefabs").transform, go.transform);
			group.genericStarSystem = Child<GenericStarSystem>(go, "GenericStarSystem");
			group.genericStarSystem.starsGroup = group;

			// the star prefab: a body with the Sun's calc (radius, rotation) and a star model
			GameObject star = Inactive("StarPrefab");
			star.transform.SetParent(GameObject.Find("Prefabs").transform, false);
			Calc calc = star.AddComponent<Calc>();
			CalcSun sun = Legacy<CalcSun>();
			calc.radius.CopyFrom(MDist.CreateKm(sun.radius * Kepler.AU));
			calc.axialTilt = sun.axialTilt;
			calc.rotationPeriod = sun.rotationPeriod;
			Body body = star.AddComponent<Body>();
			body.type = Body.BodyType.Star;
			body.model = body.modelPlanet = Child<ModelStar>(star, "Model");
			// the star's shader colours it by a gradient map of its temperature
			typeof(ModelPlanet).GetField("shader", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
				.SetValue(body.modelPlanet, Shader.Declare("SpriteGradientMap", "_GradientMap"));
			group.genericStarSystem.prefabStar = body;
			return group;
		}

		// the sky of the stars group, elements on the Sun (key 0): the skybox with its bundle (SolarBundleExternal, which the
		// engine hands to it as its externalBundles) and the constellations' lines, asterisms in 3D and on the sphere and the
		// boundaries, each of the group's ConstellationsControl
		static void BuildSky(StarsGroup group)
		{
			// the group's transform maps its star positions (StarPositionSpace, 1e16 m a unit) into its view group's space: its transform
			// radius is 1e-16 of its radius, 1 m (the builder's choice: a size the camera never meets when the group is the view's focus)
			group.radius.CopyFrom(new MDist(1, 0));
			group.originalTransformRadius = 1e-16f;
			group.skybox = SkyElement<DrariFen.Stars.Skybox>(group, "skybox");
			// the skybox's sphere: out to where the stars start to move (Skybox.ViewDistStarsMove, 1e15 m), the builder's choice
			group.skybox.radius.CopyFrom(new MDist(1, 15));
			SolarBundleExternal bundle = Child<SolarBundleExternal>(group.skybox.gameObject, "SkyboxBundle");
			bundle.prefab = SolarBundles.Prefab.SkyboxMilkyWayNASA;
			bundle.availableProjects = new System.Collections.Generic.List<ProjectSwitcher.Project> { ProjectSwitcher.Project.SSS3, ProjectSwitcher.Project.VR, ProjectSwitcher.Project.VROrbiter };

			ConstellationsControl constellations = group.constellations;
			constellations.starsGroup = group;
			// the sphere lines near the Sun, the 3D lines from where the stars start to move (1e15 m), the builder's choice
			constellations.linesAsterisSwitch2DTo3DDistance.CopyFrom(new MDist(1, 15));
			constellations.asterismLines3D = SkyElement<ConstellationAsterismLines3D>(group, "asterismLines3D");
			constellations.asterismLines3D.constellations = constellations;
			constellations.asterismLines3D.material = new Material(Shader.Find("Blank"));
			constellations.asterismLinesSphere = SkyElement<ConstellationAsterismLinesSphere>(group, "asterismLinesSphere");
			constellations.asterismLinesSphere.constellations = constellations;
			constellations.asterismLinesSphere.material = new Material(Shader.Find("Blank"));
			// the sphere lines are drawn on the sky's sphere, as large as the skybox's (the builder's choice)
			constellations.asterismLinesSphere.radius.CopyFrom(group.skybox.radius);
			constellations.boundaryLines = SkyElement<ConstellationBoundaryLines>(group, "boundaryLines");
			constellations.boundaryLines.constellations = constellations;
			constellations.boundaryLines.material = new Material(Shader.Find("Blank"));
			constellations.boundaryLines.radius.CopyFrom(group.skybox.radius);
		}

		// an element on the Sun, in the elements holder beside the group (shown while it is attached, whether the group's stars
		// are or not: near the Sun the skybox stands for them)
		static T SkyElement<T>(StarsGroup group, string id) where T : Element
		{
			T element = Child<T>(group.transform.parent.gameObject, id);
			element.id = id;
			element.parentTarget.SetElement(group, 0);
			return element;
		}

		// the older edition's Calc component, made on a temporary object to read its values
		static T Legacy<T>() where T : CalcOrbital
		{
			GameObject go = new GameObject(typeof(T).Name);
			T calc = go.AddComponent<T>();
			UnityEngine.Object.DestroyImmediate(go);
			return calc;
		}

		static Body AddBody<TCalc>(Transform holder, string id, Body.BodyType type, Element parent, ElementGroup parentGroup = null) where TCalc : Calc
		{
			GameObject go = new GameObject(id);
			go.transform.SetParent(holder, false);
			go.AddComponent<TCalc>();
			Body body = go.AddComponent<Body>();
			body.id = id;
			body.type = type;
			if (type == Body.BodyType.Comet) body.model = body.modelComet = Child<ModelComet>(go, "Model");
			else body.model = body.modelPlanet = Child<ModelPlanet>(go, "Model");
			if (parentGroup != null) body.parentTarget.SetElement(parentGroup, 0);
			else body.parentTarget.SetElement(parent);
			return body;
		}

		// a body on an elliptic orbit from the older edition's elements; unitKm: the size of the elements' distance unit
		// (1 AU, or the parent's radius for a moon)
		static Body Elliptic(Transform holder, string id, Body.BodyType type, CalcElliptic from, float unitKm, Element parent, ElementGroup parentGroup = null, Matrix4x4? axialMatrix = null)
		{
			Body body = AddBody<DrariFen.CalcElliptic>(holder, id, type, parent, parentGroup);
			DrariFen.CalcElliptic calc = (DrariFen.CalcElliptic)body.calc;
			CopyElements(from, calc);
			if (unitKm == 0f)
			{
				calc.calcMetrics = MDist.MType.AU;
				calc.calcMetricsMultiply = 1f;
			}
			else
			{
				calc.calcMetrics = MDist.MType.Km;
				calc.calcMetricsMultiply = unitKm;
			}
			if (axialMatrix.HasValue)
			{
				calc.axialMatrixEnabled = true;
				calc.axialMatrix = axialMatrix.Value;
			}
			calc.UpdateOrbitalPlane();
			return body;
		}

		static void CopyElements(CalcElliptic from, DrariFen.CalcElliptic calc)
		{
			calc.N0 = from.N0; calc.N1 = from.N1;
			calc.i0 = from.i0; calc.i1 = from.i1;
			calc.w0 = from.w0; calc.w1 = from.w1;
			calc.a0 = from.a0; calc.a1 = from.a1;
			calc.e0 = from.e0; calc.e1 = from.e1;
			calc.M0 = from.M0; calc.M1 = from.M1;
			calc.jdPlus = from.jdPlus;
			CopyBase(from, calc);
			calc.smAxis.CopyFrom(MDist.CreateAU(from.smAxis));
			calc.orbitalPeriod = from.orbitalPeriod;
		}

		static void CopyBase(CalcOrbital from, Calc calc)
		{
			calc.radius.CopyFrom(MDist.CreateKm(from.radius * Kepler.AU));
			calc.radiusEqatorial.CopyFrom(calc.radius);
			calc.radiusPolar.CopyFrom(calc.radius);
			calc.radiusScale = new Vector3(from.radiusScaleX, from.radiusScaleY, from.radiusScaleX);
			calc.axialTilt = from.axialTilt;
			calc.rotationPeriod = from.rotationPeriod;
			calc.rotationStart = from.rotationStart;
		}

		static float RadiusKm(Body body) { return body.calc.radius.GetSize(3); }

		static void BuildBodies(SolarSystemScene scene)
		{
			Transform h = scene.elements;
			StarsGroup sun = scene.stars;

			// the Earth from the Sun's apparent orbit (Schlyter's elements of the Sun, as CalcEarth wants them)
			Body earth = AddBody<CalcEarth>(h, "earth", Body.BodyType.Planet, null, sun);
			CalcEarth ce = (CalcEarth)earth.calc;
			ce.w0 = 282.9404f; ce.w1 = 4.70935E-5f;
			ce.e0 = 0.016709f; ce.e1 = -1.151E-9f;
			ce.M0 = 356.0470f; ce.M1 = 0.9856002585f;
			ce.a0 = 1f;
			ce.smAxis.CopyFrom(MDist.CreateAU(1.00000261f));
			ce.orbitalPeriod = 1.0000174f;
			ce.radius.CopyFrom(MDist.CreateKm(6378.14f));
			ce.rotationPeriod = 1.0;

			// Mercury, Mars and Jupiter: the older edition has no Calc class for them; Schlyter's elements
			// ("How to compute planetary positions", the source of CalcVenus' and the others' values)
			Body mercury = Elliptic(h, "mercury", Body.BodyType.Planet, Schlyter(48.3313f, 3.24587E-5f, 7.0047f, 5.00E-8f, 29.1241f, 1.01444E-5f, 0.387098f, 0.205635f, 5.59E-10f, 168.6562f, 4.0923344368f, 2439.7f, 0.034f, 58.646f, 0.2408467f), 0f, null, sun);
			Elliptic(h, "venus", Body.BodyType.Planet, Legacy<CalcVenus>(), 0f, null, sun);
			Body mars = Elliptic(h, "mars", Body.BodyType.Planet, Schlyter(49.5574f, 2.11081E-5f, 1.8497f, -1.78E-8f, 286.5016f, 2.92961E-5f, 1.523688f, 0.093405f, 2.516E-9f, 18.6021f, 0.5240207766f, 3389.5f, 25.19f, 1.02596f, 1.8808476f), 0f, null, sun);
			Body jupiter = Elliptic(h, "jupiter", Body.BodyType.Planet, Schlyter(100.4542f, 2.76854E-5f, 1.3030f, -1.557E-7f, 273.8777f, 1.64505E-5f, 5.20256f, 0.048498f, 4.469E-9f, 19.8950f, 0.0830853001f, 69911f, 3.13f, 0.41354f, 11.862615f), 0f, null, sun);
			Elliptic(h, "saturn", Body.BodyType.Planet, Legacy<CalcSaturn>(), 0f, null, sun);
			Elliptic(h, "uranus", Body.BodyType.Planet, Legacy<CalcUranus>(), 0f, null, sun);
			Elliptic(h, "neptune", Body.BodyType.Planet, Legacy<CalcNeptune>(), 0f, null, sun);
			Elliptic(h, "ceres", Body.BodyType.Dwarf, Legacy<CalcCeres>(), 0f, null, sun);

			// moons: distances in their planet's radii
			Elliptic(h, "moon", Body.BodyType.Moon, Legacy<CalcMoon>(), RadiusKm(earth), earth);
			Elliptic(h, "io", Body.BodyType.Moon, Legacy<CalcIo>(), RadiusKm(jupiter), jupiter, null, Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(3.13f, Vector3.right), Vector3.one));
			Elliptic(h, "phobos", Body.BodyType.Moon, Legacy<CalcPhobos>(), RadiusKm(mars), mars, null, Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(25.19f, -Vector3.forward), Vector3.one));

			// comets: Halley elliptic, ISON parabolic
			Elliptic(h, "halley", Body.BodyType.Comet, Legacy<CalcHalley>(), 0f, null, sun);
			Body ison = AddBody<DrariFen.CalcParabolic>(h, "ison", Body.BodyType.Comet, null, sun);
			global::CalcParabolic from = Legacy<CalcISON>();
			DrariFen.CalcParabolic cp = (DrariFen.CalcParabolic)ison.calc;
			cp.e = from.e; cp.q = from.q; cp.i = from.i; cp.N = from.N; cp.w = from.w;
			cp.tp = (float)from.tp; cp.jd_min = (float)from.jd_min; cp.jd_max = (float)from.jd_max;
			cp.jdPlus = from.jdPlus;
			CopyBase(from, cp);
			cp.UpdateKEQ();
			cp.UpdateJDAvailables();
		}

		// an older-edition elliptic calc holding the given elements (rates a day), for the planets it has no class of
		static CalcElliptic Schlyter(float N0, float N1, float i0, float i1, float w0, float w1, float a0, float e0, float e1, float M0, float M1, float radiusKm, float axialTilt, float rotationPeriod, float orbitalPeriod)
		{
			CalcElliptic c = Legacy<CalcElliptic>();
			c.N0 = N0; c.N1 = N1; c.i0 = i0; c.i1 = i1; c.w0 = w0; c.w1 = w1; c.a0 = a0;
			c.e0 = e0; c.e1 = e1; c.M0 = M0; c.M1 = M1;
			c.radius = radiusKm / Kepler.AU; c.smAxis = a0; c.axialTilt = axialTilt;
			c.rotationPeriod = rotationPeriod; c.orbitalPeriod = orbitalPeriod;
			return c;
		}

		// an asteroid belt around the Sun (radii in AU): its element over the belt that Space Graphics Toolkit draws
		static SchematicAsteroidField Belt(SolarSystemScene scene, string id, float innerAU, float outerAU)
		{
			GameObject go = new GameObject(id);
			go.transform.SetParent(scene.elements, false);
			SgtSimpleBelt sgt = go.AddComponent<SgtSimpleBelt>();
			SchematicAsteroidField belt = go.AddComponent<SchematicAsteroidField>();
			belt.id = id;
			belt.sgtBelt = sgt;
			belt.radiusRealisticInner.CopyFrom(MDist.CreateAU(innerAU));
			belt.radiusRealisticOuter.CopyFrom(MDist.CreateAU(outerAU));
			belt.radiusSchematicInner.CopyFrom(belt.radiusRealisticInner);
			belt.radiusSchematicOuter.CopyFrom(belt.radiusRealisticOuter);
			belt.radius.CopyFrom(belt.radiusRealisticOuter);
			belt.parentTarget.SetElement(scene.stars, 0);
			return belt;
		}

		// deep-space objects by right ascension, declination and distance from the Sun
		static void BuildDSOs(SolarSystemScene scene)
		{
			Galaxy m31 = DSO<Galaxy>(scene, "m31", 0.7124f, 41.2687f, MDist.CreatePC(778000f), MDist.CreatePC(33700f));
			m31.gameObject.AddComponent<MessierObject>().messierID = 31;
			GlobularCluster m13 = DSO<GlobularCluster>(scene, "m13", 16.6949f, 36.4613f, MDist.CreatePC(6800f), MDist.CreatePC(25f));
			MessierObject messier = m13.gameObject.AddComponent<MessierObject>();
			messier.messierID = 13;
			messier.isMajor = true;
		}

		static T DSO<T>(SolarSystemScene scene, string id, float ra, float de, MDist distance, MDist radius) where T : DSO
		{
			GameObject go = new GameObject(id);
			go.transform.SetParent(scene.elements, false);
			T dso = go.AddComponent<T>();
			dso.id = id;
			dso.ra = ra;
			dso.de = de;
			MSpace position = dso.position;
			StarsData.ConvertRaDeToPosition3D(ra, de, distance, ref position);
			dso.radius.CopyFrom(radius);
			dso.possibleDistanceMin = new MDist(); dso.possibleDistanceMin.CopyFrom(distance);
			dso.possibleDistanceMax = new MDist(); dso.possibleDistanceMax.CopyFrom(distance);
			dso.parentTarget.SetElement(scene.stars, 0);
			return dso;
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

		internal static void BrightStars(StarsData data)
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
		internal static void MilkyWay(SolarSystemScene scene)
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
		}

		// the scene's one stars group, its stars and constellations, where the engine's components name them
		internal static void HoldStars(SolarSystemScene scene)
		{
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

		// ---- what every edition's scene is built with ----
		// an object that stays inactive until the scene wakes it
		internal static GameObject Inactive(string name)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			return go;
		}

		// a child object with the component, on its parent's layer
		internal static T Child<T>(GameObject parent, string name) where T : Component
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			go.layer = parent.layer;
			return go.AddComponent<T>();
		}

		// a child object of the UI (a RectTransform) with the component
		internal static T UI<T>(Transform parent, string name) where T : Component
		{
			GameObject go = new GameObject(name);
			go.AddComponent<RectTransform>();
			go.transform.SetParent(parent, false);
			return go.AddComponent<T>();
		}
	}
}
