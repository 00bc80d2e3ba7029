// The proxy project's scene: the engine's scene with ProxyProjectEngine and its base element, a proxy element standing
// on the Earth's ground; activated as EngineSwitcher does for ProjectSwitcher.Project.ProxyProject.
using com.kleberswf.lib.core;
using DrariFen;
using DrariFen.ProxyProject;
using UnityEngine;

namespace Player
{
	public static class ProxyScene
	{
		public const string BaseElementPath = "Engine/Elements/proxyBase";

		public static SolarSystemScene Build()
		{
			Singleton<ProjectSwitcher>.Instance.project = ProjectSwitcher.Project.ProxyProject;
			SolarSystemScene scene = SolarSystemScene.Build<ProxyProjectEngine>();
			ProxyProjectEngine engine = (ProxyProjectEngine)scene.engine;

			GameObject go = new GameObject("proxyBase");
			go.transform.SetParent(scene.elements, false);
			ProxyElement baseElement = go.AddComponent<ProxyElement>();
			baseElement.id = "proxyBase";
			baseElement.parentTarget.SetElement(SolarSystemScene.Find(scene, "earth"));
			// on the Earth's ground (its radius in km), 100 m across
			baseElement.position.SetSphereMetrics(MDist.MType.Km, 0f, 45f, 6378.14f);
			baseElement.radius.CopyFrom(MDist.CreateKm(0.1f));
			baseElement.proxySpace = baseElement.radius.space;
			engine.baseElement = baseElement;
			scene.view.target.focus.CopyFrom(baseElement.selfTarget);
			return scene;
		}

		// the host's start of the proxy edition: the scene's EngineSwitcher wakes up and activates the engine of the project
		public static SolarSystemScene Start()
		{
			Host.Start();
			SolarSystemScene scene = Build();
			EngineSwitcherOf(scene);
			return scene;
		}

		// the switcher holds the scene's three engines; the two that this project does not run stay inactive
		public static EngineSwitcher EngineSwitcherOf(SolarSystemScene scene)
		{
			GameObject go = new GameObject("EngineSwitcher");
			go.SetActive(false);
			EngineSwitcher switcher = go.AddComponent<EngineSwitcher>();
			switcher.sss3 = InactiveEngine<DrariFen.SSS3.SSS3Engine>("SSS3Engine");
			switcher.vr = InactiveEngine<DrariFen.VR.VREngine>("VREngine");
			switcher.proxyEngine = (ProxyProjectEngine)scene.engine;
			go.SetActive(true);
			return switcher;
		}

		static T InactiveEngine<T>(string name) where T : Engine
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			return go.AddComponent<T>();
		}
	}
}
