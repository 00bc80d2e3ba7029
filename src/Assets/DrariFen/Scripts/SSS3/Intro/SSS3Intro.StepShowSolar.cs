/*
 * Opens the intro on a schematized solar system. The camera is placed at sphere (85, 30, 5) in AU,
 * aimed at the center, with the date set to now. On the first run it waits half a second, shows
 * the welcome text and restarts the clock. It then plays the date fast and orbits, swaps the
 * welcome text for the run text, and fades to black by nine seconds. When the intro loops back,
 * firstRun is false, so the welcome stage and both texts are skipped.
 */
using UnityEngine;
using DrariFen.ViewAddons;

namespace DrariFen {
namespace SSS3 {
	
	public partial class SSS3Intro : MonoBehaviour
	{

		public class StepShowSolar : IntroStep {

			// first call stepKey variable is zero, but next calles we want bring intro in second step => pre set subStep = 1
			public bool firstRun;
			int subStep;

			public override void InitParams() {
				base.InitParams();
				subStep = 0;

				view.target.includeFocusRotation = false;
				view.target.position.SetSphereAU (85, 30, 5);
				view.target.SetRotationTowardsCenter();
				view.target.focus.SetElement(elements.starsGroup);
				options.schematizeSizesSolarSystem.ClearFixedAndHidden();
				options.schematizeSizesSolarSystem.v = 1.0f;
				// Sizes snap to fully schematic only when the schematizer is not already at 1.
				if(addons.schematizer.schematizeSizes != 1) {
					view.addons.schematizer.SchematizeSizes(1, false);
					view.addons.schematizer.UpdateSizesImmediately();
				}

                date.SetDateNow();
			}


			public override void Frame() {
				base.Frame();

				// On later loops case 0 is skipped, and time keeps counting from InitParams.
				if(subStep == 0 && !firstRun) { subStep = 1; }

				// Until subStep 2 the overlay stays fully black. After that it clears at 1/2 per
				// second and darkens again from 9 - 0.5 = 8.5 seconds.
				if(subStep >= 2) { // show black overlay ------------
					SetBlackOverlayPercentFromTime(true, 9, 2);
				} else { // hide black overlay ------------
					intro.blackOverlayPercent = 1;
				}


				switch (subStep) {
					case 0:
					{
						if (time > 0.5f) { // time delay to set values
							subStep += 1;

							ui.intro.ShowWelcomeText();

							// Resetting time and frameStart makes the later thresholds count from
							// the welcome text, and the current frame adds no delta.
							time = 0;
							frameStart = Time.frameCount;
						}
					}
					break;

					case 1:
					{
						if (time >= 1) {
							subStep += 1;

							date.Play(3600 * 24f * 20);

							// The camera orbits at 1.5 per second in y while z lowers the log size
							// by 0.015 per second, ramping up over 1 second.
							AddLinearSpeedMotion(Motion.MotionType.Orbit, new Vector3(0, 1.5f, -0.015f), 1f);
						}
					}
					break;

					case 2:
					{
						if (time >= 2) {
							subStep += 1;

							if (firstRun) {
								ui.intro.HideWelcomeText();
							}
						}
					}
					break;

					case 3:
					{
						if (time >= 3) {
							subStep += 1;

							if(firstRun) {
								ui.intro.ShowRunText();
							}
						}
					}
					break;

					case 4:
					{
						if (time >= 9) {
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
