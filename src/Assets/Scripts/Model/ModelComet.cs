/*
 * Drives a comet model each frame: it billboards the head circle toward the camera, keeps it from
 * shrinking below a fixed screen size, points the model at the Sun, and bends the tail and the
 * ellipse to the view angle. Particle playback is handled by edge detection: a change of
 * particlesPlayback, or a pending reset set on enable or by ResetForStaticView, re-simulates and
 * plays or pauses the systems on the next finalize call. FinalizeOnStaticCamera is the lighter
 * path for a fixed camera, without sizing or Sun rotation.
 */
using UnityEngine;

namespace DrariFen {
public class ModelComet : Model {

	public Transform cometCirc;
	public Transform cometEllipse;
	public Transform cometTail;

	public bool enableParticle = false;
	public ParticleSystem[] particles;
	public ParticleSystem particlesDust;
	public bool particlesPlayback = true;
	bool particlesPlaybackLast = false;

	[System.NonSerialized] public bool autoRotateToSun = true;

	public Body cometBody;

	Element.Target sunTarget = null;
	MSpace sunPosition = new MSpace();

	/// <summary>
	/// Target on-screen size of the circle, used as the numerator of the scale ratio.
	/// </summary>
	float quadScreenSizePer = 0.015f; //1.5 %

	public override ScreenObject screenObject {
		get {
			_screenObject = base.screenObject;
			// Forces the Sphere type on every read, whatever the base getter found or created.
			_screenObject.type = ScreenObject.Type.Sphere;
			return _screenObject;
		}
	}
		
	protected override void OnEnable() {
		base.OnEnable();
		// Makes the next finalize call pre-simulate the particles and reapply playback.
		resetParticlesTime = true;
	}

	protected override void OnDisable() {
		base.OnDisable();
		// Clears the last-seen playback state, so the next comparison starts from false.
		particlesPlaybackLast = false;
	}
			

	bool resetParticlesTime = true;

	public override void FinalizeOnViewGroupsReady(ViewGroup viewGroup) {

		// Playback is reapplied only on a change, except that a pending time reset forces it.
		bool particlesPlaybackChanged = particlesPlaybackLast != particlesPlayback;
		particlesPlaybackLast = particlesPlayback;
		if(resetParticlesTime) {
			resetParticlesTime = false;
			particlesPlaybackChanged = true;
			ResetParticlesTime();
		}
		if(particlesPlaybackChanged) { UpdateParticlesPlayback(); }


		//--enable/disable/size particle circ
		if(enableParticle) {
			cometCirc.gameObject.SetActive(true);
			float distanceToCamera = Vector3.Distance(transform.position, viewGroup.camera.transform.position);
			UpdateParticleSizeAndRotation(distanceToCamera, viewGroup.view.camera.fov);
		} else {
			cometCirc.gameObject.SetActive(false);
		}

		//--rotation to sun
		if(autoRotateToSun) {
			// The Sun target is built once from the stars group and reused; sunPosition is filled
			// again on each call.
			if(sunTarget == null) { sunTarget = new Element.Target(viewGroup.view.elementsAll.starsGroup, (int)SatelliteType.Sun); }
			Quaternion sunRotation = default(Quaternion);
			cometBody.FindRelativePositionAndRotationOfElement(sunTarget, ref sunPosition, ref sunRotation, null, double.NaN);
			// Multiplied onto the rotation already set this frame rather than replacing it.
			transform.rotation *= Quaternion.LookRotation(sunPosition.vector.normalized, Vector3.up);
		}

		UpdateCometVisualsFromCamera(viewGroup.camera);
	}


		
	public void UpdateParticleSizeAndRotation(float distance, float fov) {
		float quadScreenPercentageAtDistance = View.Camera.QuadScreenSizePer(distance, fov);
		float screenHeight = Screen.height;

		// With QuadScreenSizePer giving 0.005 and a local scale of 1, the scale is 0.015/0.005 =
		// 3; a result of 0.5 is clamped up to 1, so the circle only grows.
		float scaleMultiplier = quadScreenSizePer/quadScreenPercentageAtDistance;
		// Dividing by the model's own scale cancels it, so the circle's world size follows the
		// ratio alone.
		scaleMultiplier /= transform.localScale.x;
		if(scaleMultiplier < 1f) { scaleMultiplier = 1f; }
		cometCirc.transform.localScale = Vector3.one*scaleMultiplier;
	}

	public void ResetForStaticView() {
		resetParticlesTime = true;
		cometCirc.gameObject.SetActive(true);
		cometCirc.localScale = Vector3.one;
	}

	public void FinalizeOnStaticCamera(Camera camera) {

		bool particlesPlaybackChanged = particlesPlaybackLast != particlesPlayback;
		particlesPlaybackLast = particlesPlayback;
		if(resetParticlesTime) {
			resetParticlesTime = false;
			particlesPlaybackChanged = true;
			ResetParticlesTime();
		}
		if(particlesPlaybackChanged) { UpdateParticlesPlayback(); }

		UpdateCometVisualsFromCamera(camera);
	}
		
	public void UpdateCometVisualsFromCamera(Camera camera) {
		// Resetting first makes the tail's forward match the model's forward before the target
		// point is taken.
		cometTail.transform.localRotation = Quaternion.identity;

		Vector3 cometPos = cometTail.transform.position;
		Vector3 cameraPos = camera.transform.position;
		Vector3 targetPos = cometTail.transform.position+cometTail.transform.forward;
		// The normal of the plane through camera, comet and a point ahead of it becomes the tail's
		// up vector, so the tail turns its face toward the viewer.
		Vector3 cross = Vector3.Cross(cameraPos-cometPos, targetPos-cameraPos).normalized;
		cometCirc.transform.rotation = camera.transform.rotation;
		cometTail.transform.rotation = Quaternion.LookRotation(transform.forward, cross);

		float angleTo = Vector3.Angle(transform.forward, camera.transform.forward);
		float pointOnAngleT = Mathf.Abs(1f-Deg.normalize180(Vector3.Angle(transform.forward, camera.transform.forward))/90f);
		float eScaleY = cometEllipse.transform.localScale.y;
		// Blends the x scale from 1 at pointOnAngleT 0 to the ellipse's y scale at 1.
		float eScaleYAt = (eScaleY * pointOnAngleT + 1f * (1f-pointOnAngleT));
		cometEllipse.transform.localScale = new Vector3(eScaleYAt, eScaleY, eScaleY);
		cometEllipse.transform.localRotation = Quaternion.Euler(0f, angleTo, 0f);
	}

	public void UpdateParticlesPlayback() {
		particlesDust.gameObject.SetActive(particlesPlayback);
		// Dust is switched on or off and run ahead 10 seconds when shown; the other systems only
		// play or pause.
		if(particlesPlayback) { particlesDust.Simulate(10f); }

		foreach(ParticleSystem particleSys in particles) {
			if(particlesPlayback) { particleSys.Play(); } else { particleSys.Pause(); }
		}
	}

	public void ResetParticlesTime() {
		foreach(ParticleSystem particleSys in particles) {
			particleSys.Simulate(10f);
		}
	}
}
}
