/*
 * Flies the camera in a close orbit around Earth and ends with it looking down over Earth's north
 * pole. A slow orbital drift runs from the start, and a faster orbit is added at five seconds. At
 * nine seconds both speeds are handed to one eased move toward the pole, and the step finishes
 * when that move ends. Frame advances subStep against the step's elapsed time. InitParams must run
 * first because it resets subStep and creates motionSlow, which case 1 reads.
 */
using UnityEngine;
using System;
using DrariFen.ViewAddons;

namespace DrariFen {
namespace SSS3 {
	
public partial class SSS3Intro : MonoBehaviour
{

	public class StepEarthOrbit : IntroStep {

		int subStep;
		float subStepTime;

		public override void InitParams() {
			base.InitParams();
			subStep = 0;

			// schema of solar system
			options.schematizeSizesSolarSystem.ClearFixedAndHidden();
			options.schematizeSizesSolarSystem.v = 0;
			// Sizes snap back to true scale only when the schematizer is not already at 0, so no
			// resize animation plays at the start.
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
			// The camera distance is 2.5 Earth radii, measured in the same space as the radius.
			view.target.position.size = earth.radius.size * 2.5f;
			view.target.position.SetSphere(150.0f, 10.0f, view.target.position.sphere.z);
			view.target.SetRotationTowardsCenter();

			// date from reference simulation
			date.Pause();
			date.SetDate(new DateTime(2018, 6, 22, 9, 0, 0, DateTimeKind.Utc));



			// Starting motion ---------------------------
			float spdPS = 0.16f; // screen percent / second
			// A zero ramp duration makes the motion start at full speed. For example, its x speed
			// is -45 * 0.16 = -7.2 per second.
			motionSlow = AddLinearSpeedMotion(Motion.MotionType.Orbit, new Vector3(-45, 4.5f, 0) * spdPS, 0);
		}

		public override void ClearParams() {
			base.ClearParams();
			view.addons.autoAmbient.ClearOverrideAmbientColor();
		}





		LinearSpeedMotion motionSlow;
		LinearSpeedMotion motionFast;
		DeltaValueMotion motionEarthNorthPole;

		public override void Frame() {
			base.Frame();

			SetBlackOverlayPercentFromTime();
			// For example, at time 7 this is (7-5)/4 = 0.5. It is 0 before time 5 and 1 after time
			// 9.
			float orbitPercent = Mathf.Clamp01((time-5)/4);

			// from left: dark space and bright earth
			// to right: bright earth
			view.addons.autoAmbient.OverrideAmbientColor (Color.black, 1-orbitPercent);
			

			switch (subStep) {
				case 0:
				{
					if (time >= 5) {
						subStep += 1;
						subStepTime = time;

						// This motion ramps up over 6 seconds, so at the switch at time 9 it is
						// only partly up to speed, and case 1 reads that partial speed.
						motionFast = AddLinearSpeedMotion(Motion.MotionType.Orbit, new Vector2(-81, 24), 6f);
					}
				}
				break;

				case 1:
				{
					if (time >= 9) {
						subStep += 1;
						subStepTime = time;

						// end speed
						Vector3 finalSpeed = motionSlow.GetSpeedAct() + motionFast.GetSpeedAct();

						// The target keeps the current distance z and puts latitude at 89.9, just
						// short of the pole.
						Vector3 targSphere = new Vector3 (180, 89.9f, view.target.position.sphere.z);
						// Normalizing to ±180 makes the orbit take the shorter way round; a
						// difference of 270 becomes -90.
						Vector3 deltaValue = Deg.normalize180 (targSphere - view.target.position.sphere);

						// Both linear motions stop at once, so their speed is carried over by the
						// delta motion instead of being added on top of it.
						motionSlow.Stop(0);
						motionFast.Stop(0);

						// The combined speed sets a per-axis rate. The linear ease-in lasts 0
						// seconds, so the move starts at that speed and then eases out with a sine
						// over 2 seconds.
						motionEarthNorthPole = AddDeltaValueMotion(Motion.MotionType.Orbit, deltaValue,
							EaseOne.Base.Linear, EaseOne.Base.Sine, 0, 2, finalSpeed);
					}
				}
				break;

				// NorthPole
				case 2:
				// onFinish is the intro's NextStep, which clears this step and initializes the
				// next one.
				if(motionEarthNorthPole.finished) {
					subStep += 1;
					subStepTime = time;

					onFinish();
				}
				break;
			}
		}
	}

}

}
}
