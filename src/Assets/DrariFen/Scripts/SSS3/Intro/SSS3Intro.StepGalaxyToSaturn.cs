/*
 * Zooms the camera back in from galactic distance to Saturn. InitParams sets only the focus, so
 * the camera keeps the distance left by the previous step, now measured around Saturn. A fast and
 * a slow inward zoom start at one second. Crossing 1000 light-years turns the orbit toward a fixed
 * viewpoint. The fast zoom pauses at 120 AU, after which the date starts playing. It stops again
 * at 8 million km, and the step fades to black over the final seconds before finishing.
 */
using UnityEngine;
using DrariFen.ViewAddons;

namespace DrariFen {
namespace SSS3 {
	
	public partial class SSS3Intro : MonoBehaviour
	{

		public class StepGalaxyToSaturn : IntroStep {

			MDist tempDist = new MDist();
			int subStep;
			float subStepTime;

			public override void InitParams() {
				base.InitParams();
				subStep = 0;

				// schema size, schema sizes of solar system
				options.schematizeSizesSolarSystem.ClearFixedAndHidden();
				options.schematizeSizesSolarSystem.v = 0;
				if(addons.schematizer.schematizeSizes != 0) {
					view.addons.schematizer.SchematizeSizes(0, false);
					view.addons.schematizer.UpdateSizesImmediately();
				}
				options.showConstellationLines.v = false;

				// set position and base params
				Body saturn = elements.bodyIDDict["saturn"];
				view.target.focus.SetElement(saturn);
				view.target.includeFocusRotation = false;

				// date from reference simulation
				date.Pause();
				date.SetDateNow();
			}


			LinearSpeedMotion motionZoomInFast;
			LinearSpeedMotion motionZoomInSlow;
			DeltaValueMotion motionSaturnSystem;

			public override void Frame() {
				base.Frame();

				switch (subStep) {
					case 0:
					{
						if(time >= 1) {
							subStep += 1;
							subStepTime = time;

							// speed in Metrics!
							motionZoomInFast = AddLinearSpeedMotion(Motion.MotionType.Orbit, new Vector3 (0, 0, -0.75f * 2.0f), 6f);
							// The fast zoom removes 1.5 from the log size per second and the slow
							// one 0.024. Both ramp to full speed over 6 seconds.
							motionZoomInSlow = AddLinearSpeedMotion(Motion.MotionType.Orbit, new Vector3 (0, 0,  -1.2f / 50f), 6f);
						}
					}
					break;

					case 1:
					{
						tempDist.SetSizeMetrics(MDist.MType.LY, 1000); 
						// The comparison uses < here because the camera is moving inward.
						if(view.target.position < tempDist) {
							subStep += 1;
							subStepTime = time;

							options.showScaleGrid.v = true;

							// The orbit turns toward (-95, 30) at the current distance, and z is
							// zeroed so the zooms alone change the distance.
							Vector3 targSphere = new Vector3 (-95, 30, view.target.position.sphere.z);
							Vector3 curSphere = view.target.position.sphere;
							Vector3 deltaValue = Deg.normalize180(targSphere - curSphere);
							deltaValue.z = 0;

							motionSaturnSystem = AddDeltaValueMotion(Motion.MotionType.Orbit, deltaValue, 
									EaseOne.Base.Sine, EaseOne.Base.Sine, 2, 2, Vector3.one*30);
						}
					}
					break;

					case 2:
					{
						tempDist.SetSizeMetrics(MDist.MType.AU, 120f); 
						if(view.target.position < tempDist) {
							subStep += 1;
							subStepTime = time;

							// The fast zoom ramps down over 1 second, while the slow one keeps
							// approaching.
							motionZoomInFast.Stop(1);
						}
					}
					break;

					case 3:
					{
						// The parameterless Start keeps the duration of 1 set by Stop(1), so the
						// fast zoom regains full speed in 1 second.
						if(time >= subStepTime + 3) {
							subStep += 1;
							motionZoomInFast.Start();

							// The date, paused in InitParams, starts playing with an argument of
							// 7200.
							date.Play(3600 * 2f);
						}
					}
					break;

					case 4:
					{
						tempDist.SetSizeMetrics(MDist.MType.Km, 8e6f); 
						if(view.target.position < tempDist) {
							subStep += 1;
							subStepTime = time;

							motionZoomInFast.Stop(1);
						}
					}
					break;

					case 5:
					{
						var delta = time - subStepTime;
						// The overlay darkens during the last 0.5 seconds before subStepTime + 8,
						// that is, from delta 7.5 onward.
						SetBlackOverlayPercentFromTime(true, subStepTime + 8);
						if(delta >= 8) {
							subStep += 1;
							subStepTime = time;

							onFinish();
						}
					}
					break;
				}
			}
		}

	}

}
}
