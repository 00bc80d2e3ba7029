/*
 * Puts the viewer on Earth's surface at night and pans the view across the sky while time plays.
 * The pan starts slowly, and at seven seconds the night-sky sizes switch to schematic and a faster
 * sideways pan is added. Distant names appear at nine seconds, the screen fades to black from 12.5
 * seconds, and the step finishes at 13. ClearParams restores each setting this step changes.
 */
using UnityEngine;
using System;
using DrariFen.ViewAddons;

namespace DrariFen {
namespace SSS3 {
	
	public partial class SSS3Intro : MonoBehaviour
	{

		public class StepNightsky : IntroStep {

			int subStep;
			float subStepTime;

			public override void InitParams() {
				base.InitParams();
				subStep = 0;

                // Device orientation is off only for this step, and ClearParams turns it back on.
                options.cameraDeviceOrientation.v = false;

				// set position and base params
				view.target.includeFocusRotation = true;
				view.target.position.space = Space.Observer;
				view.target.position.vector = Vector3.up * 1.6f;
				view.target.rotation = Quaternion.identity;
				// The two turns are multiplied on the right: first a pitch of -10 degrees about x,
				// then a yaw of 60 degrees about y.
				view.target.rotation *= Quaternion.AngleAxis(-10.0f, Vector3.right);
				view.target.rotation *= Quaternion.AngleAxis(60, Vector3.up);
				view.target.focus.SetElement(viewPresets.latLon);

				date.SetDate (new DateTime (2019, 4, 01, 03, 0, 0, DateTimeKind.Utc));
				date.Play(30 * 60);

				// position near Bratislava to show Polaris
				geo.SetLocation (48.1486f, 17.1077f);


				// schema sizes of night sky
				options.schematizeSizesNightsky.ClearFixedAndHidden();
				options.schematizeSizesNightsky.v = 0;
				if(addons.schematizer.schematizeSizes != 0) {
					view.addons.schematizer.SchematizeSizes(0, false);
					view.addons.schematizer.UpdateSizesImmediately();
				}


				// schematize animation
				addons.schematizer.duration = 2;
				// Earth's light occlusion is disabled while this step runs and restored in
				// ClearParams.
				elements.bodyIDDict["earth"].enableLightOcclusion = false;



				// start view to look outside of horizon
				view.addons.autoAmbient.OverrideAmbientColor(new Color(54/255f, 54/255f, 54/255f), 1);

				// Look motion adds 3 degrees of yaw and 1.5 of pitch per second at full speed from
				// the start. Pitch is clamped at ±89.9.
				motionSlow = AddLinearSpeedMotion(Motion.MotionType.Look, new Vector2(3, 1.5f), 0);
			}

			public override void ClearParams() {
				base.ClearParams();
				addons.schematizer.duration = 0.5f;
				elements.bodyIDDict["earth"].enableLightOcclusion = true;
				view.addons.autoAmbient.ClearOverrideAmbientColor();
				options.showDistantNamesAndLines.v = false;
                options.cameraDeviceOrientation.v = true;
			}



			LinearSpeedMotion motionSlow;
			LinearSpeedMotion motionFast;

			public override void Frame() {
				base.Frame();
				// With a step length of 13 seconds and the 0.5 second finish, the fade to black
				// begins at 12.5 seconds.
				SetBlackOverlayPercentFromTime (true, 13);

				switch (subStep) {
					case 0:
					{
						if (time >= 7) {
							subStep += 1;
							subStepTime = time;
							options.schematizeSizesNightsky.v = 1.0f;

							// This adds 18 degrees of yaw per second, reached over 1 second. It is
							// summed with the slow pan because every motion appends its own delta
							// each frame.
							motionFast = AddLinearSpeedMotion(Motion.MotionType.Look, new Vector2(18, 0), 1);
						}
					}
					break;

					case 1:
					{
						if (time >= 9) {
							subStep += 1;
							subStepTime = time;
							options.showDistantNamesAndLines.v = true;
						}
					}
					break;

					case 2:
					{
						if (time >= 13) {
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
