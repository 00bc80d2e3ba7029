/*
 * Picks the engine for the project set on the ProjectSwitcher singleton when the scene wakes. With
 * project None nothing is touched. Otherwise SSS3 and VR are deactivated first, then one engine is
 * activated, and VR and VROrbiter share the same VR engine.
 */
using UnityEngine;
using com.kleberswf.lib.core;
using DrariFen.SSS3;
using DrariFen.VR;
using DrariFen.ProxyProject;

namespace DrariFen {
public class EngineSwitcher : MonoBehaviour {

	public SSS3Engine sss3;
	public VREngine vr;
	public ProxyProjectEngine proxyEngine;

	public void Awake() {
		
		ProjectSwitcher.Project project = Singleton<ProjectSwitcher>.Instance.project;

		if(project == ProjectSwitcher.Project.None) { return; }

		// proxyEngine is not deactivated here; a project value with no case below leaves SSS3 and
		// VR both off.
		sss3.Deactivate();
		vr.Deactivate();

		switch(project) {

			case ProjectSwitcher.Project.SSS3: {
				sss3.Activate();
			} break;

			case ProjectSwitcher.Project.VR: {
				vr.Activate();
			} break;

			case ProjectSwitcher.Project.VROrbiter: {
				vr.Activate();
			} break;
			
			case ProjectSwitcher.Project.ProxyProject: {
				proxyEngine.Activate();
			} break;
		}
	}
}
}
