/*
 * Zooms the camera out from above Earth's north pole, through the solar system, to the scale of
 * the Milky Way. A fast and a slow zoom run together. At each distance threshold the fast zoom
 * stops, and it restarts after a pause. Past 6 light-years the orbit turns toward the galaxy's
 * orientation, and the zoom continues. Both zooms coast to a stop near the galaxy's size before
 * the step finishes. InitParams starts the camera at the sphere where StepEarthOrbit ends.
 */
using UnityEngine;
using System;
using DrariFen.ViewAddons;

namespace DrariFen {
namespace SSS3 {
	
	public partial class SSS3Intro : MonoBehaviour
	{

		public class StepEarthToGalaxy : IntroStep {

			/// <summary>
			/// This distance is reused for each threshold comparison in Frame.
			/// </summary>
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
				Body earth = elements.bodyIDDict["earth"];
				view.target.focus.SetElement(earth);
				view.target.includeFocusRotation = false;
				view.target.position.space = earth.radius.space;
				view.target.position.size = earth.radius.size * 2.5f;
				// This is the same sphere that StepEarthOrbit's pole move targets, so the two
				// steps join without a jump.
				view.target.position.SetSphere(180, 89.9f, view.target.position.sphere.z);

				// date from reference simulation
				date.Pause();
				date.SetDate(new System.DateTime(2018, 6, 22, 9, 0, 0, DateTimeKind.Utc));
			}





			LinearSpeedMotion motionZoomOutFast;
			LinearSpeedMotion motionZoomOutSlow;
			DeltaValueMotion motionToGalaxyRotation;

			public override void Frame() {
				base.Frame();

				SetBlackOverlayPercentFromTime();
				// sizeMul halves each threshold. For example, the first stop comes at 1.5 * 0.5 =
				// 0.75 AU.
				float sizeMul = 0.5f;

				float subStepPause = 3;

				switch (subStep) {
					case 0:
					{
						if(time >= 1) {
							subStep += 1;
							subStepTime = time;

							// For Orbit motions, z is added to the position's log size each
							// second. The fast zoom adds 0.6 and the slow one 0.06, and each
							// reaches full speed in 1 second.
							motionZoomOutFast = AddLinearSpeedMotion(Motion.MotionType.Orbit, new Vector3 (0, 0, 60.0f) * 0.01f, 1);
							motionZoomOutSlow = AddLinearSpeedMotion(Motion.MotionType.Orbit, new Vector3 (0, 0, 6.0f) * 0.01f, 1);
						}
					}
					break;

					case 1:
					{
						tempDist.SetSizeMetrics(MDist.MType.AU, 1.5f * sizeMul); 
						// MDist's > operator compares the camera distance with the threshold.
						if(view.target.position > tempDist) {
							subStep += 1;
							subStepTime = time;
							// The parameterless Stop ramps the fast zoom down over its 1 second
							// duration, and the slow zoom keeps going during the pause.
							motionZoomOutFast.Stop();
						}
					}
					break;

					case 2:
					{
						// The 3 second pause counts from the moment the threshold was crossed.
						if (time >= subStepTime + subStepPause) {
	                        subStep += 1;
	                        subStepTime = time;
							motionZoomOutFast.Start();
						}
					}
					break;

					case 3:
					{
						tempDist.SetSizeMetrics(MDist.MType.AU, 60f * sizeMul); 
						if(view.target.position > tempDist) {
							subStep += 1;
							subStepTime = time;
							motionZoomOutFast.Stop();
						}
					}
					break;

					case 4:
					{
						if (time >= subStepTime + subStepPause) {
	                        subStep += 1;
	                        subStepTime = time;
							motionZoomOutFast.Start();
						}
					}
					break;

					case 5:
					{
						tempDist.SetSizeMetrics(MDist.MType.LY, 12 * sizeMul); 
						if(view.target.position > tempDist) {
							subStep += 1;
							subStepTime = time;
							motionZoomOutFast.Stop();
						}
					}
					break;

					case 6:
					{
						// This pause is half as long, 1.5 seconds.
						if (time >= subStepTime + subStepPause/2) {
	                        subStep += 1;
	                        subStepTime = time;

							// Only x and y of the target sphere are used, because z is zeroed
							// below and the distance is left to the zoom motions.
							Vector3 targSphere = ViewInteractOrbit.FindPositionSphereToTargetViewRotation(view.target, 
								elements.milkyWay.selfTarget, Quaternion.AngleAxis(89.9f, Vector3.right));
							Vector3 curSphere = view.target.position.sphere;
							Vector3 deltaValue = Deg.normalize180(targSphere - curSphere);
							deltaValue.z = 0;

							// The turn eases in and out with a sine over 2 seconds each, at 30 per
							// second on each axis.
							motionToGalaxyRotation = AddDeltaValueMotion(Motion.MotionType.Orbit, deltaValue, 
	                            EaseOne.Base.Sine, EaseOne.Base.Sine, 2, 2, Vector3.one*30);
						}
					}
					break;

					case 7:
					{
						// The fast zoom resumes 1.5 seconds in, which can be while the turn is
						// still running.
						if (time >= subStepTime + subStepPause/2) {
	                        subStep += 1;
	                        subStepTime = time;
							motionZoomOutFast.Start();
						}
					}
					break;

					case 8:
					{
						tempDist.SetSizeMetrics(MDist.MType.LY, 1000); 
						if(view.target.position > tempDist) {
							subStep += 1;
							subStepTime = time;
							// Star position lines and the scale grid are switched off past 1000
							// light-years.
							options.showStarPositionLines.v = false;
							options.showScaleGrid.v = false;
						}
					}
					break;

					case 9:
					{
						tempDist.CopyFrom(view.elementsAll.milkyWay.radius);
						// The threshold is 0.3 * 0.5 = 0.15 of the galaxy's radius.
						tempDist.size *= 0.3f * sizeMul;
						if(view.target.position > tempDist) {
							subStep += 1;
							subStepTime = time;
							// Both zooms ramp to zero over 3 seconds, the same length as the final
							// pause.
							motionZoomOutFast.Stop(subStepPause);
							motionZoomOutSlow.Stop(subStepPause);
						}
					}
					break;

					case 10:
					{
						if (time >= subStepTime + subStepPause) {
	                        subStep += 1;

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
