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
		public static SolarSystemScene Build()
		{
			Singleton<ProjectSwitcher>.Instance.project = ProjectSwitcher.Project.ProxyProject;
			SolarSystemScene scene = SolarSystemScene.Build<ProxyProjectEngine>();
			ProxyProjectEngine engine = (ProxyProjectEngine)scene.engine;

			ProxyElement baseElement = SolarSystemScene.AddElement<ProxyElement>(scene.elements, "proxyBase");
			Element earth = SolarSystemScene.Find(scene, "earth");
			baseElement.parentTarget.SetElement(earth);
			// on the Earth's ground (its equatorial radius in km), 100 m across
			baseElement.position.SetSphereMetrics(MDist.MType.Km, 0f, 45f, earth.body.calc.radiusEqatorial.GetSize(3));
			baseElement.radius.CopyFrom(MDist.CreateKm(0.1f));
			baseElement.proxySpace = baseElement.radius.space;
			engine.baseElement = baseElement;
			scene.view.target.focus.CopyFrom(baseElement.selfTarget);
			return scene;
		}

		// the host's start of the proxy edition: the scene's EngineSwitcher wakes up and activates the engine of the project
		public static SolarSystemScene Start()
		{
			return Host.StartEngine(Build);
		}
	}
}
