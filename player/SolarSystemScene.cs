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
			// Twelve names from layer 8 upward: i = 0 gives layer 8 "LayerSpace0", and i = 11
			// gives layer 19 "LayerSpace11".
			for (int i = 0; i < 12; i++) LayerMask.SetLayerName(8 + i, "LayerSpace" + i);
		}

		public static SolarSystemScene Build<TEngine>() where TEngine : Engine
		{
			// The layers get their names before any object of the scene is made.
			DefineLayers();
			SolarSystemScene scene = new SolarSystemScene();
			// This must come before BuildView and BuildStars, which look up the "Prefabs" object
			// by name.
			BuildPrefabs();

			// The engine stays inactive, so none of its components wakes before all the wiring
			// below is done. WakeEngineSwitcher decides when it runs.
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
			// the sky grid's sphere as large as the sky's, as the constellations' sphere lines have it
			scene.view.addons.sphereGrid.gridElement.radius.CopyFrom(scene.stars.skybox.radius);
			BuildBodies(scene);
			BuildDSOs(scene);
			scene.view.addons.schematizer.asteroidBelt = Belt(scene, "asteroidBelt", 2.2f, 3.3f);
			scene.view.addons.schematizer.kuiperBelt = Belt(scene, "kuiperBelt", 30f, 50f);

			scene.satellitesMaker = Child<SatellitesMaker>(engineGo, "SatellitesMaker");
			scene.engine.satellitesMaker = scene.satellitesMaker;
			scene.satellitesMaker.view = scene.view;
			scene.satellitesMaker.elementsHolder = scene.elements.gameObject;
			// This needs the bodies built first. If no element has the id "earth", the target is
			// made from null.
			scene.satellitesMaker.parentTarget = new Element.Target(Find(scene, "earth"));
			// the bodies' figures (BodyMetricsTable.A) that the planet menu's encyclopedia table reads
			JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("BodyMetricsTable").text, Child<BodyMetricsTable>(engineGo, "BodyMetricsTable"));

			// This throws if "earth" is not in the scene, since Find returns null.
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
			// `as` yields null for an engine of another type, so exactly one slot holds the built
			// engine. The other two are fresh, inactive and unwired.
			switcher.sss3 = scene.engine as DrariFen.SSS3.SSS3Engine ?? Inactive("SSS3Engine").AddComponent<DrariFen.SSS3.SSS3Engine>();
			switcher.vr = scene.engine as DrariFen.VR.VREngine ?? Inactive("VREngine").AddComponent<DrariFen.VR.VREngine>();
			switcher.proxyEngine = scene.engine as DrariFen.ProxyProject.ProxyProjectEngine ?? Inactive("ProxyProjectEngine").AddComponent<DrariFen.ProxyProject.ProxyProjectEngine>();
			// Activating comes last, so the switcher's Awake sees all three slots filled.
			go.SetActive(true);
			return switcher;
		}


		/// <summary>
		/// Scans every element under the holder, inactive ones too, on each call. It returns the
		/// first match in hierarchy order, or null if none has the id.
		/// </summary>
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
			// Only the templates are deactivated. The "Prefabs" root stays active, because
			// GameObject.Find does not find inactive objects.
			foreach (Transform child in go.transform) child.gameObject.SetActive(false);
		}

		static View BuildView(GameObject engineGo)
		{
			// This relies on BuildPrefabs having run; otherwise Find returns null and this line
			// throws.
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
			// its ambient at realistic sizes (the builder's choice, the grey of the intro's night sky; at schematic sizes the code's white)
			addons.autoAmbient.colorMaxRealistic = new Color(54 / 255f, 54 / 255f, 54 / 255f);
			addons.fastOptions = Child<FastOptions>(a, "FastOptions");
			addons.pathLineVisibility = Child<PathLineVisibility>(a, "PathLineVisibility");
			addons.bodyTopicsVisibility = Child<BodyTopicsVisibility>(a, "BodyTopicsVisibility");
			addons.planetStructure = Child<DrariFen.ViewAddons.PlanetStructure.PlanetStructureAddon>(a, "PlanetStructure");
			addons.bodyDrag = Child<BodyDrag>(a, "BodyDrag");
			// Runs after the last addon is added, since it is handed only the addons present at
			// this call, inactive ones included.
			new SceneBuilder(templates).HoldUnder(view.gameObject).Fill(a.GetComponentsInChildren<ViewAddon>(true));
			BuildPlanetStructure(addons.planetStructure, templates);
			return view;
		}

		// the bodies' structure layers (DrariFen.PlanetStructure, which the scene holds serialized: PlanetStructure.json) and the
		// structure model's reflection probe and its two lights
		static void BuildPlanetStructure(DrariFen.ViewAddons.PlanetStructure.PlanetStructureAddon addon, Transform templates)
		{
			DrariFen.PlanetStructure structure = new GameObject("PlanetStructure").AddComponent<DrariFen.PlanetStructure>();
			JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("PlanetStructure").text, structure);
			new SceneBuilder(templates).Fill(structure);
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
			// the star catalogue and the constellations, as the scene holds them serialized
			StarsData data = group.stars.data;
			JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("StarsData").text, data);
			group.constellations = Child<ConstellationsControl>(go, "Constellations");
			group.constellations.starsGroup = group;
			// One ConstellationsData is shared by the stars data and the constellations control.
			data.constellations = group.constellations.data = group.constellations.gameObject.AddComponent<ConstellationsData>();
			JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("ConstellationsData").text, data.constellations);
			// These links back are set after the JSON load, so the load cannot replace them.
			data.constellations.stars = data;
			foreach (Constellation constellation in data.constellations.constellations) constellation.data = data.constellations;
			data.starSpectralHelperTable = data.gameObject.AddComponent<StarSpectralClassHelperTable>();
			JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("StarSpectralClassHelperTable").text, data.starSpectralHelperTable);
			// the star bodies beside the group, not under its transform, which scales its star positions into the view group's space
			group.genericStarSystem = Child<GenericStarSystem>(holder.gameObject, "GenericStarSystem");
			group.genericStarSystem.starsGroup = group;

			// the star prefab: a body with the Sun's calc (radius, rotation) and a star model
			GameObject star = Inactive("StarPrefab");
			// The template sits inactive under Prefabs with the other templates.
			star.transform.SetParent(GameObject.Find("Prefabs").transform, false);
			Calc calc = star.AddComponent<Calc>();
			CalcSun sun = Legacy<CalcSun>();
			// The older edition keeps radii in AU; multiplying by Kepler.AU, one AU in km, gives
			// the km that MDist.CreateKm takes.
			calc.radius.CopyFrom(MDist.CreateKm(sun.radius * Kepler.AU));
			calc.axialTilt = sun.axialTilt;
			calc.rotationPeriod = sun.rotationPeriod;
			Body body = star.AddComponent<Body>();
			body.type = Body.BodyType.Star;
			body.model = body.modelPlanet = Child<ModelStar>(star, "Model");
			// the star's shader colours it by a gradient map of its temperature
			Set(body.modelPlanet, "shader", Shader.Declare("SpriteGradientMap", "_GradientMap"));
			group.genericStarSystem.prefabStar = body;
			// BuildSky must run before the lines are wired below, because it is what creates the
			// three line elements.
			BuildSky(group);
			new SceneBuilder(GameObject.Find("Prefabs").transform).HoldUnder(go).Fill(group, group.stars, group.constellations);
			// the constellations' lines are elements under the stars group, drawing its constellations
			ConstellationsControl lines = group.constellations;
			lines.asterismLinesSphere.constellations = lines.asterismLines3D.constellations = lines.boundaryLines.constellations = lines;
			lines.asterismLinesSphere.parentTarget.SetElement(group);
			lines.asterismLines3D.parentTarget.SetElement(group);
			lines.boundaryLines.parentTarget.SetElement(group);
			// the builder's choice: the lines on the sky's sphere within 1 pc of the Sun (nearer than any star), in 3D beyond
			lines.linesAsterisSwitch2DTo3DDistance = MDist.CreatePC(1f);
			return group;
		}

		// the sky of the stars group: its transform radius and the skybox, an element on the Sun (key 0) with its bundle
		// (SolarBundleExternal, which the engine hands to it as its externalBundles)
		static void BuildSky(StarsGroup group)
		{
			// the group's transform maps its star positions (StarPositionSpace, 1e16 m a unit) into its view group's space: its radius is
			// that unit, its transform radius 1 (the builder's choice: the sky's size, so the view sorts it beyond the Sun's neighbours)
			group.radius.CopyFrom(new MDist(1, StarsGroup.StarPositionSpace));
			group.originalTransformRadius = 1f;
			// the skybox in the elements holder beside the group (shown while it is attached, though near the Sun the group's stars
			// give way to it); its sphere out to where the stars start to move (Skybox.ViewDistStarsMove, 1e15 m), the builder's choice
			group.skybox = Child<DrariFen.Stars.Skybox>(group.transform.parent.gameObject, "skybox");
			group.skybox.id = "skybox";
			// Key 0 of the stars group is the Sun.
			group.skybox.parentTarget.SetElement(group, 0);
			group.skybox.radius.CopyFrom(new MDist(1, 15));
			SolarBundleExternal bundle = Child<SolarBundleExternal>(group.skybox.gameObject, "SkyboxBundle");
			bundle.prefab = SolarBundles.Prefab.SkyboxMilkyWayNASA;
			// the VR editions' bundle: SSS3's preloader fetches only its textures and banners, and nothing downloads this bundle, so
			// SSS3 at its first start holds it as unavailable (SolarBundleExternal.IsAvailable: the file on the device) and shows its stars
			bundle.availableProjects = new System.Collections.Generic.List<ProjectSwitcher.Project> { ProjectSwitcher.Project.VR, ProjectSwitcher.Project.VROrbiter };

			// the constellations' line elements beside the group too, so that they show while the skybox stands for the group's stars;
			// the lines on the sky's sphere as large as the skybox's (the builder's choice)
			ConstellationsControl lines = group.constellations;
			// Each line element gets its own Material instance.
			lines.asterismLines3D = AddElement<ConstellationAsterismLines3D>(group.transform.parent, "asterismLines3D");
			lines.asterismLinesSphere = AddElement<ConstellationAsterismLinesSphere>(group.transform.parent, "asterismLinesSphere");
			lines.asterismLinesSphere.material = new Material(Shader.Find("Blank"));
			lines.asterismLinesSphere.radius.CopyFrom(group.skybox.radius);
			lines.boundaryLines = AddElement<ConstellationBoundaryLines>(group.transform.parent, "boundaryLines");
			lines.boundaryLines.material = new Material(Shader.Find("Blank"));
			lines.boundaryLines.radius.CopyFrom(group.skybox.radius);
			lines.asterismLines3D.material = new Material(Shader.Find("Blank"));
		}

		// the older edition's Calc component, made on a temporary object to read its values
		static T Legacy<T>() where T : CalcOrbital
		{
			// AddComponent on an active object runs the component's Awake, so values set there are
			// readable. The object is then destroyed at once.
			GameObject go = new GameObject(typeof(T).Name);
			T calc = go.AddComponent<T>();
			// After this the reference compares equal to null in Unity's sense. Only its plain C#
			// fields may be read, never its gameObject or transform.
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
			// A comet gets a ModelComet and leaves modelPlanet null, which the next check relies
			// on.
			if (type == Body.BodyType.Comet) body.model = body.modelComet = Comet(body);
			else body.model = body.modelPlanet = Child<ModelPlanet>(go, "Model");
			// the model's textures are the body's (its bundles by id)
			if (body.modelPlanet != null) body.modelPlanet.id = id;
			// A parent group takes precedence over parent, and the body hangs on the group's key
			// 0.
			if (parentGroup != null) body.parentTarget.SetElement(parentGroup, 0);
			else body.parentTarget.SetElement(parent);
			return body;
		}

		// a comet's model and its parts: the head's circle, the ellipse and the tail that turn to the camera and the Sun, the
		// tail's gas and dust particles
		static ModelComet Comet(Body body)
		{
			ModelComet comet = Child<ModelComet>(body.gameObject, "Model");
			comet.cometBody = body;
			comet.cometCirc = new GameObject("cometCirc").transform;
			comet.cometEllipse = new GameObject("cometEllipse").transform;
			comet.cometTail = new GameObject("cometTail").transform;
			foreach (Transform part in new[] { comet.cometCirc, comet.cometEllipse, comet.cometTail }) part.SetParent(comet.transform, false);
			comet.particlesDust = Child<ParticleSystem>(comet.cometTail.gameObject, "particlesDust");
			// Gas comes first and dust second; the dust system is also held on its own in
			// particlesDust.
			comet.particles = new[] { Child<ParticleSystem>(comet.cometTail.gameObject, "particlesGas"), comet.particlesDust };
			return comet;
		}

		// a body on an elliptic orbit from the older edition's elements; unitKm: the size of the elements' distance unit
		// (1 AU, or the parent's radius for a moon)
		static Body Elliptic(Transform holder, string id, Body.BodyType type, CalcElliptic from, float unitKm, Element parent, ElementGroup parentGroup = null, Matrix4x4? axialMatrix = null)
		{
			Body body = AddBody<DrariFen.CalcElliptic>(holder, id, type, parent, parentGroup);
			DrariFen.CalcElliptic calc = (DrariFen.CalcElliptic)body.calc;
			CopyElements(from, calc);
			// A unitKm of 0 means AU. Otherwise a is scaled by unitKm: a = 60 with unitKm 6371
			// gives 382,260 km. A parent whose radius reads 0 km would therefore put its moon in
			// AU.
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
			// Called last, once the elements, the distance unit and the axial matrix are all in
			// place.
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

		// the mean radius, the equatorial and polar radii its radiusScaleX/Y; the tilt and turn
		static void CopyBase(CalcOrbital from, Calc calc)
		{
			// All three radii come from the one mean radius in AU. With radius 0.001 and
			// radiusScaleY 0.99, the polar radius is 0.00099 AU in km.
			calc.radius.CopyFrom(MDist.CreateKm(from.radius * Kepler.AU));
			calc.radiusEqatorial.CopyFrom(MDist.CreateKm(from.radius * from.radiusScaleX * Kepler.AU));
			calc.radiusPolar.CopyFrom(MDist.CreateKm(from.radius * from.radiusScaleY * Kepler.AU));
			// The scale repeats X on Z, so the equator is round and Y is the polar axis.
			calc.radiusScale = new Vector3(from.radiusScaleX, from.radiusScaleY, from.radiusScaleX);
			calc.axialTilt = from.axialTilt;
			calc.rotationPeriod = from.rotationPeriod;
			calc.rotationStart = from.rotationStart;
		}

		static float RadiusKm(Body body) { return body.calc.radius.GetSize(3); }

		// a moon from the older edition's elements (distances in its planet's radii), in the plane of its Calc's axial matrix
		static Body Moon(Transform holder, string id, CalcElliptic2 from, Body planet)
		{
			// This reads a private field by name. If CalcElliptic2 has no "axialMatrix", GetField
			// returns null and this line throws.
			Matrix4x4 axial = (Matrix4x4)typeof(CalcElliptic2).GetField("axialMatrix", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(from);
			return Elliptic(holder, id, Body.BodyType.Moon, from, RadiusKm(planet), planet, null, axial);
		}

		static void BuildBodies(SolarSystemScene scene)
		{
			Transform h = scene.elements;
			StarsGroup sun = scene.stars;

			// the Earth from the Sun's apparent orbit, as CalcEarth wants it: the older edition's CalcEarthOrbit (Schlyter's elements)
			// with its perihelion turned back by 180°
			Body earth = AddBody<CalcEarth>(h, "earth", Body.BodyType.Planet, null, sun);
			CalcEarth ce = (CalcEarth)earth.calc;
			CalcEarthOrbit orbit = Legacy<CalcEarthOrbit>();
			ce.w0 = orbit.w0 + 180f; ce.w1 = orbit.w1;
			ce.e0 = orbit.e0; ce.e1 = orbit.e1;
			ce.M0 = orbit.M0; ce.M1 = orbit.M1;
			ce.a0 = orbit.a0;
			ce.smAxis.CopyFrom(MDist.CreateAU(orbit.smAxis));
			ce.orbitalPeriod = orbit.orbitalPeriod;
			CopyBase(orbit, ce);

			Body mercury = Elliptic(h, "mercury", Body.BodyType.Planet, Legacy<CalcMercury>(), 0f, null, sun);
			Elliptic(h, "venus", Body.BodyType.Planet, Legacy<CalcVenus>(), 0f, null, sun);
			Body mars = Elliptic(h, "mars", Body.BodyType.Planet, Legacy<CalcMars>(), 0f, null, sun);
			Body jupiter = Elliptic(h, "jupiter", Body.BodyType.Planet, Legacy<CalcJupiter>(), 0f, null, sun);
			Body saturn = Elliptic(h, "saturn", Body.BodyType.Planet, Legacy<CalcSaturn>(), 0f, null, sun);
			Body uranus = Elliptic(h, "uranus", Body.BodyType.Planet, Legacy<CalcUranus>(), 0f, null, sun);
			Body neptune = Elliptic(h, "neptune", Body.BodyType.Planet, Legacy<CalcNeptune>(), 0f, null, sun);
			Elliptic(h, "ceres", Body.BodyType.Dwarf, Legacy<CalcCeres>(), 0f, null, sun);
			// Pluto: CalcPluto's size and rotation, its positions as CalcPluto gives them (its series' years, 1885-2099)
			Body pluto = AddBody<CalcEphemeris>(h, "pluto", Body.BodyType.Dwarf, null, sun);
			// CopyBase runs after the ephemeris load, so the size and rotation come from CalcPluto
			// whatever the JSON holds.
			JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("PlutoEphemeris").text, pluto.calc);
			CopyBase(Legacy<CalcPluto>(), pluto.calc);

			// moons: distances in their planet's radii
			Elliptic(h, "moon", Body.BodyType.Moon, Legacy<CalcMoon>(), RadiusKm(earth), earth);
			// the moons whose Calc classes the project holds, each in its planet's equator (its Calc's axial matrix)
			Moon(h, "io", Legacy<CalcIo>(), jupiter);
			Moon(h, "phobos", Legacy<CalcPhobos>(), mars);
			Moon(h, "deimos", Legacy<CalcDeimos>(), mars);
			Moon(h, "europa", Legacy<CalcEuropa>(), jupiter);
			Moon(h, "ganymede", Legacy<CalcGanymede>(), jupiter);
			Moon(h, "callisto", Legacy<CalcCallisto>(), jupiter);
			Moon(h, "mimas", Legacy<CalcMimas>(), saturn);
			Moon(h, "enceladus", Legacy<CalcEnceladus>(), saturn);
			Moon(h, "tethys", Legacy<CalcTethys>(), saturn);
			Moon(h, "dione", Legacy<CalcDione>(), saturn);
			Moon(h, "rhea", Legacy<CalcRhea>(), saturn);
			Moon(h, "titan", Legacy<CalcTitan>(), saturn);
			Moon(h, "hyperion", Legacy<CalcHyperion>(), saturn);
			Moon(h, "iapetus", Legacy<CalcIapetus>(), saturn);
			Moon(h, "miranda", Legacy<CalcMiranda>(), uranus);
			Moon(h, "ariel", Legacy<CalcAriel>(), uranus);
			Moon(h, "umbriel", Legacy<CalcUmbriel>(), uranus);
			Moon(h, "titania", Legacy<CalcTitania>(), uranus);
			Moon(h, "oberon", Legacy<CalcOberon>(), uranus);
			Moon(h, "puck", Legacy<CalcPuck>(), uranus);
			Moon(h, "triton", Legacy<CalcTriton>(), neptune);
			Moon(h, "proteus", Legacy<CalcProteus>(), neptune);

			// comets: Halley elliptic, ISON parabolic
			Elliptic(h, "halley", Body.BodyType.Comet, Legacy<CalcHalley>(), 0f, null, sun);
			Body ison = AddBody<DrariFen.CalcParabolic>(h, "ison", Body.BodyType.Comet, null, sun);
			global::CalcParabolic from = Legacy<CalcISON>();
			DrariFen.CalcParabolic cp = (DrariFen.CalcParabolic)ison.calc;
			cp.e = from.e; cp.q = from.q; cp.i = from.i; cp.N = from.N; cp.w = from.w;
			cp.tp = from.tp; cp.jd_min = from.jd_min; cp.jd_max = from.jd_max;
			cp.jdPlus = from.jdPlus;
			CopyBase(from, cp);
			// The derived values are updated only after every element has been copied.
			cp.UpdateKEQ();
			cp.UpdateJDAvailables();

			// the comets' dates, as CometDatesCreator makes them for Halley and ISON
			CometDatesTable dates = Child<CometDatesTable>(scene.engine.gameObject, "CometDatesTable");
			JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("CometDatesTable").text, dates);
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
			// RA is in hours here: 0.7124 h is 10.69°.
			Galaxy m31 = DSO<Galaxy>(scene, "m31", 0.7124f, 41.2687f, MDist.CreatePC(778000f), MDist.CreatePC(33700f));
			m31.gameObject.AddComponent<MessierObject>().messierID = 31;
			GlobularCluster m13 = DSO<GlobularCluster>(scene, "m13", 16.6949f, 36.4613f, MDist.CreatePC(6800f), MDist.CreatePC(25f));
			MessierObject messier = m13.gameObject.AddComponent<MessierObject>();
			messier.messierID = 13;
			messier.isMajor = true;
		}

		static T DSO<T>(SolarSystemScene scene, string id, float ra, float de, MDist distance, MDist radius) where T : DSO
		{
			T dso = AddElement<T>(scene.elements, id);
			dso.ra = ra;
			dso.de = de;
			MSpace position = dso.position;
			StarsData.ConvertRaDeToPosition3D(ra, de, distance, ref position);
			dso.radius.CopyFrom(radius);
			// Each limit is a new MDist, so neither shares an instance with the distance argument.
			// Equal limits fix the distance.
			dso.possibleDistanceMin = new MDist(); dso.possibleDistanceMin.CopyFrom(distance);
			dso.possibleDistanceMax = new MDist(); dso.possibleDistanceMax.CopyFrom(distance);
			dso.parentTarget.SetElement(scene.stars, 0);
			return dso;
		}

		// the Milky Way: the galaxy whose centre (Sgr A*) is at RA 266.4168, Dec -29.0078, 8178 pc from the Sun, 15330 pc
		// (50000 light years) across its disc's radius
		internal static void MilkyWay(SolarSystemScene scene)
		{
			// Dividing by 15 turns degrees into hours: 266.4168 / 15 = 17.7611 h.
			DSO<Galaxy>(scene, "milkyWay", 266.4168f / 15f, -29.0078f, MDist.CreatePC(8178f), MDist.CreatePC(15330f)); // right ascension in hours
		}

		// the scene's one stars group, its stars and constellations, where the engine's components name them
		internal static void HoldStars(SolarSystemScene scene)
		{
			// Walks every component under the engine, inactive ones too. It fills each public
			// field it declares, up to MonoBehaviour.
			foreach (MonoBehaviour behaviour in scene.engine.GetComponentsInChildren<MonoBehaviour>(true))
				for (Type type = behaviour.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
					foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
					{
						// [NonSerialized] fields are skipped, and so are fields already holding an
						// object; through Unity's comparison, a destroyed object counts as empty
						// and gets filled. Only exact field types match, not subclasses.
						if (field.IsNotSerialized || field.GetValue(behaviour) as UnityEngine.Object != null) continue;
						if (field.FieldType == typeof(StarsGroup)) field.SetValue(behaviour, scene.stars);
						else if (field.FieldType == typeof(ConstellationsControl)) field.SetValue(behaviour, scene.stars.constellations);
						else if (field.FieldType == typeof(StarsData)) field.SetValue(behaviour, scene.stars.stars.data);
					}
			scene.stars.stars.data.view = scene.view;
		}

		// an observer's place on a body (latitude and longitude in degrees)
		internal static LatLonElement LatLon(SolarSystemScene scene, string id, Element parent, float lat, float lon)
		{
			LatLonElement element = AddElement<LatLonElement>(scene.elements, id);
			element.lat = lat;
			element.lon = lon;
			element.parentTarget.SetElement(parent);
			return element;
		}

		// ---- what every edition's scene is built with ----
		// an element under its holder, its object named by its id
		internal static T AddElement<T>(Transform holder, string id) where T : Element
		{
			T element = Child<T>(holder.gameObject, id);
			element.id = id;
			return element;
		}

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
			// The layer is copied once, when the object is made. Changing the parent's layer later
			// does not carry over.
			go.layer = parent.layer;
			return go.AddComponent<T>();
		}

		// a serialized private field of a part, as the scene sets it
		internal static void Set(Component part, string field, object value)
		{
			// Searches each level of the type hierarchy, private fields of base classes included.
			// The most derived match wins, and a field found nowhere throws.
			for (Type type = part.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
				if (info != null) { info.SetValue(part, value); return; }
			}
			throw new MissingFieldException(part.GetType().Name, field);
		}

		// a child object of the UI (a RectTransform) with the component; stretched, it fills its parent (anchors at its corners)
		internal static T UI<T>(Transform parent, string name, bool stretched = false) where T : Component
		{
			GameObject go = new GameObject(name);
			RectTransform rect = go.AddComponent<RectTransform>();
			// The RectTransform is added before parenting, so the object joins its UI parent as a
			// RectTransform.
			go.transform.SetParent(parent, false);
			if (stretched)
			{
				rect.anchorMin = Vector2.zero;
				rect.anchorMax = Vector2.one;
				// With the anchors at the parent's corners, a zero sizeDelta makes the child
				// exactly the parent's size.
				rect.sizeDelta = Vector2.zero;
			}
			return go.AddComponent<T>();
		}
	}
}
