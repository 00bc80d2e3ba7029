/*
 * Runs a looping, scripted VR intro that flies the camera through a series of scenes by moving one
 * shared view target. VRIntro builds the step objects and wires each step's onFinish back to
 * NextStep, so a finished step hands control to the next one and the last step wraps to the first.
 * The intro is driven by calls to its public Frame method. Each step sets up the scene in
 * InitParams, undoes scene-wide changes in ClearParams, and in Frame advances its Motion objects
 * and a subStep counter keyed to elapsed time or camera distance. Motions write deltas into
 * engine.view.target, and VRIntro layers the headset rotation on top and handles the fade to black
 * when a stop is requested.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR;
using DrariFen;
using DrariFen.ViewAddons;

namespace DrariFen.VR
{
	using ScreenTopics = DrariFen.ViewAddons.ScreenTopics;
	/// <summary>
	/// Init must run before SetActiveAndBegin or Frame, because the steps and engine are only
	/// assigned there.
	/// </summary>
	public class VRIntro : MonoBehaviour
	{
		public View view { get { return engine.view; } }
		public VRPoints points { get { return engine.points; } }
		public VROptions options { get { return engine.options; } }

		VREngine engine;

		/// <summary>
		/// running makes repeated begin and stop calls no-ops; stopping is true while the fade-out
		/// requested by SetStopTween is in progress.
		/// </summary>
		bool running;
		bool stopping;
		Action onStopFinish;

		[System.NonSerialized] public StepShowSolar stepShowSolar;
		[System.NonSerialized] public StepNightsky stepNightsky;
		[System.NonSerialized] public StepEarthOrbit stepEarthOrbit;
		[System.NonSerialized] public StepEarthToGalaxy stepEarthToGalaxy;
		[System.NonSerialized] public StepGalaxyToSaturn stepGalaxyToSaturn;

		[System.NonSerialized] public List<IntroStep> steps;

		/// <summary>
		/// Index into steps of the active step; -1 means no step is active.
		/// </summary>
		int stepKey = -1;

		/// <summary>
		/// The device rotation added to view.target.rotation on the last frame is removed again at
		/// the start of the next Frame. The yaw stored at reset is subtracted, so the headset
		/// heading at reset counts as straight ahead.
		/// </summary>
		Quaternion viewRotationAppendFromDevice = Quaternion.identity;
		float deviceRotationYOnReset = 0f;

		bool initDone = false;


		public void Init(VREngine _engine)
		{
			if (initDone)
				return;

			initDone = true;

			engine = _engine;

			stepShowSolar = new StepShowSolar();
			stepNightsky = new StepNightsky();
			stepEarthOrbit = new StepEarthOrbit();
			stepEarthToGalaxy = new StepEarthToGalaxy();
			stepGalaxyToSaturn = new StepGalaxyToSaturn();

			// The order of this list is the playback order; NextStep walks through it and wraps
			// from the last entry back to stepShowSolar.
			steps = new List<IntroStep> {
				stepShowSolar,
				stepEarthOrbit,
				stepEarthToGalaxy,
				stepGalaxyToSaturn
			};
			
			foreach(IntroStep step in steps)
			{
				step.intro = this;
				step.engine = engine;
				// Every step reports completion only through onFinish, which is what advances the
				// sequence.
				step.onFinish = NextStep;
			}
		}


		//Přechod na novou scénu - setup
		public void SetActiveAndBegin()
		{
			// Clearing the stop state before the running check cancels a pending fade-out, even
			// when the intro is already running.
			stopping = false;
			onStopFinish = null;
			if (running)
				return;

			running = true;
			gameObject.SetActive(true);
			stepShowSolar.firstRun = true;

			// No ClearParams is needed here, since stepKey is -1 while the intro is stopped.
			SetStepKey(0);
		}

		public void UnsetActiveAndStop()
		{
			stopping = false;
			onStopFinish = null;
			if (!running)
				return;

			running = false;

			// Lets the active step restore what it changed, such as ambient light, before the
			// intro is hidden.
			if (stepKey >= 0 && stepKey < steps.Count)
				steps[stepKey].ClearParams();

			stepKey = -1;
			gameObject.SetActive(false);
			stepKey = -1;

			// Returns shared engine state to normal use: default options, the actual date and the
			// saved or automatic location.
			engine.options.ResetDefaultValues();

			engine.date.SetPlayType(Date.PlayType.Actual);
			engine.geo.LoadLastOrSetAuto();
		}

		public void NextStep()
		{
			if (stepKey >= 0 && stepKey < steps.Count)
				steps[stepKey].ClearParams();

			// Example: with four steps, finishing index 3 gives 4, which wraps to 0. Returning to
			// 0 resets options and clears stepShowSolar.firstRun.
			stepKey++;

			if (stepKey >= steps.Count)
				stepKey = 0;

			if (stepKey == 0)
			{
				engine.options.ResetDefaultValues();
				stepShowSolar.firstRun = false;
			}

			steps[stepKey].InitParams();
		}

		/// <summary>
		/// Unlike NextStep, this neither calls ClearParams on the current step nor range-checks
		/// key, so a key outside steps throws from the list indexer.
		/// </summary>
		public void SetStepKey(int key)
		{
			stepKey = key;

			if (stepKey == 0)
				engine.options.ResetDefaultValues();
			
			steps[stepKey].InitParams();
		}

		public bool IsStopping()
		{
			return stopping;
		}

		/// <summary>
		/// Only marks the stop; Frame performs the fade and then the actual stop.
		/// </summary>
		public void SetStopTween(Action _onStopFinish)
		{
			stopping = true;

			onStopFinish = _onStopFinish;
		}

		public void UpdateEyeScaleFromDistance()
		{
			// The eye scale follows the camera distance: it uses the same space and the target
			// size times a fixed factor.
			engine.eyesScale.space = view.target.position.space;
			engine.eyesScale.size = view.target.position.size * 0.1336918f;
		}

		/// <summary>
		/// First strips last frame's headset rotation, so the step's motions read and change only
		/// the scripted rotation. Without this, device rotation would pile up every frame. The
		/// current device rotation is then appended again.
		/// </summary>
		public void Frame()
		{
			//append old device rotation
			view.target.rotation = view.target.rotation * Quaternion.Inverse(viewRotationAppendFromDevice);

			//steps
			if (stepKey >= 0 && stepKey < steps.Count)
				steps[stepKey].Frame();

			//append device rotation
			viewRotationAppendFromDevice = Quaternion.Inverse(Quaternion.AngleAxis(deviceRotationYOnReset, Vector3.up)) * GetDeviceRotation();
			// Stored so the next Frame can undo exactly this amount.
			view.target.rotation = view.target.rotation * viewRotationAppendFromDevice;

			UpdateEyeScaleFromDistance();

			if (stopping)
			{
				// Passes deltaTime / 0.5 each frame, so from clear the fade takes about 0.5 s at
				// any frame rate. Only at exactly full opacity does the intro stop and run the
				// callback.
				engine.ui.uiBlackScreen.AddBlackOpacity(Time.deltaTime / IntroStep.BlackOverlayShowDuration);
				if (engine.ui.uiBlackScreen.GetBlackOpacity() == 1f)
				{
					var tempAction = onStopFinish; //set before UnsetActiveAndStop, bcs UnsetActiveAndStop sets onStopFinish = null;
					UnsetActiveAndStop();
					tempAction?.Invoke();
				}
			}
		}

		public void SetFirstStepAndPause()
		{
			engine.options.ResetDefaultValues();
			steps[0].InitParams(); //this does not clear current step !

			engine.date.SetPlayType(Date.PlayType.Actual); //take date
		}

		/// <summary>
		/// Returns identity when XR is disabled, so Frame then adds no head rotation.
		/// </summary>
		Quaternion GetDeviceRotation()
		{
			Quaternion rotation = Quaternion.identity;
			if (XRSettings.enabled)
				rotation = InputTracking.GetLocalRotation(XRNode.CenterEye);
			return rotation;
		}
			
		/// <summary>
		/// Called from StepShowSolar.InitParams, so every loop re-centres the heading on where the
		/// headset faces at that moment. Only yaw is kept; pitch and roll still follow the device.
		/// </summary>
		protected void ResetDeviceRotation()
		{
			viewRotationAppendFromDevice = Quaternion.identity;
			deviceRotationYOnReset = Deg.normalize180(GetDeviceRotation().eulerAngles.y);
		}

		/// <summary>
		/// Base for one scene of the intro. InitParams must run before Frame, because it drops the
		/// previous run's motions and restarts timeStart, which every subclass measures elapsed
		/// time from.
		/// </summary>
		public class IntroStep
		{
			public VREngine engine;
			public VRIntro intro;

			public Action onFinish;

			protected View view { get { return engine.view; } }
			protected Date date { get { return engine.date; } }
			protected Geo geo { get { return engine.geo; } }
			protected VRPoints points { get { return engine.points; } }
			protected ViewAddonsList addons { get { return engine.view.addons; } }
			protected View.ElementsCategorized elements { get { return engine.view.elementsAll; } }

			/// <summary>
			/// All motions added by the step run every Frame until the next InitParams clears the
			/// list, including motions stopped to zero speed.
			/// </summary>
			List<Motion> motions = new List<Motion>();

			protected float timeStart = -1f;

			public const float BlackOverlayShowDuration = 0.5f;

			public virtual void InitParams()
			{
				motions.Clear();

				timeStart = Time.time;
			}
			public virtual void ClearParams()
			{

			}

			public virtual void Frame()
			{
				foreach (Motion motion in motions)
					motion.Frame();
			}

			/// <summary>
			/// Starts a motion on the shared view target and registers it so base Frame advances
			/// it. The returned object lets the step stop or restart the motion later.
			/// </summary>
			protected LinearSpeedMotion AddLinearSpeedMotion(Motion.MotionType motionType, Vector3 linearSpeedFinal, float durationToFullSpeed)
			{
				LinearSpeedMotion motion = new LinearSpeedMotion();
				motion.Start(view.target, motionType, linearSpeedFinal, durationToFullSpeed);

				motions.Add(motion);

				return motion;
			}
			protected DeltaValueMotion AddDeltaValueMotion(
				Motion.MotionType motionType, 
				Vector3 deltaValue,
				EaseOne.Base easeIn,
				EaseOne.Base easeOut,

				float easeInDuration, 
				float easeOutDuration,
				Vector3 deltaValuePS
			)
			{
				DeltaValueMotion motion = new DeltaValueMotion();
				motion.Start(
					view.target, 
					motionType, 
					deltaValue, 

					easeIn, 
					easeOut, 

					easeInDuration, 
					easeOutDuration,
					deltaValuePS
				);
				
				motions.Add(motion);

				return motion;
			}

			public void SetBlackOverlayPercentFromTime(
				bool blackOnFinish = false, 
				float stepDuration = 0f, 
				float durationStart = BlackOverlayShowDuration, 
				float durationFinish = BlackOverlayShowDuration, 
				float freezeBlackDurationOnStart = 0.1f)
			{
				// Despite its name, this is the time elapsed since InitParams.
				float remainingTime = Time.time - timeStart;

				// Example with StepShowSolar's arguments (true, 9, 2, 0.5, 0.5): black is held for
				// 0.5 s, reduced at a rate of 1/2 per second until 8.5 s, then added over the last
				// 0.5 s of the 9 s step.
				if (blackOnFinish == false || remainingTime < stepDuration - durationFinish)
				{
					// Fading in is skipped while the intro is stopping, so it does not work
					// against VRIntro's fade-out.
					if (remainingTime > freezeBlackDurationOnStart && intro.stopping == false)
						engine.ui.uiBlackScreen.ReduceBlackOpacity(Mathf.Clamp01(Time.deltaTime / durationStart));
				}
				else if (blackOnFinish)
				{
					engine.ui.uiBlackScreen.AddBlackOpacity(Mathf.Clamp01(Time.deltaTime / durationFinish));
				}
			}

			public class Motion
			{
				/// <summary>
				/// Orbit moves the camera around its focus, with x and y going to
				/// AppendSpherePositionToView and z to the log distance; Look turns the camera in
				/// place.
				/// </summary>
				public enum MotionType
				{
					Orbit,
					Look
				}

				protected MotionType motionType;
				protected View.Target viewTarget;

				protected virtual void Init(View.Target _viewTarget, MotionType _motionType)
				{
					viewTarget = _viewTarget;
					motionType = _motionType;
				}

				public virtual void Start()
				{

				}

				public virtual void Stop()
				{

				}

				public virtual void Frame()
				{

				}

				protected void AppendDeltaValueToViewTarget(Vector3 deltaValue)
				{
					switch (motionType)
					{
						case MotionType.Orbit:
							ViewInteractOrbit.AppendSpherePositionToView(viewTarget, deltaValue, ViewInteractOrbit.RotateTowardsCenter.DeltaOnly);
							if (deltaValue.z != 0f)
							{
								viewTarget.position.GetLogSize();
								// z is added to the log of the distance, so equal z steps scale
								// the distance by equal factors. NormalizeSpace runs after the
								// size change.
								viewTarget.position.SetLogSize(viewTarget.position.GetLogSize() + deltaValue.z);
								viewTarget.position.NormalizeSpace();
							}
							break;
						case MotionType.Look:
							Vector3 sphere = MSpace.GetSphereFromVector(viewTarget.rotation);
							sphere.x += deltaValue.x;
							sphere.y += deltaValue.y;
							// Pitch is clamped just short of ±90°, so the view never reaches
							// straight up or down.
							sphere.y = Mathf.Clamp(sphere.y, -89.9f, 89.9f);
							sphere.z = 0f;
							viewTarget.rotation = MSpace.GetSphereViewForwardRotation(sphere);
							break;
					}				
				}
			}

			/// <summary>
			/// Moves the target at a constant per-second speed whose magnitude ramps linearly
			/// between 0 and linearSpeedFinal.
			/// </summary>
			public class LinearSpeedMotion : Motion
			{
				Vector3 linearSpeedFinal;
				Vector3 linearSpeedAct;
				float durationToFullSpeed;
				float speedPercent;
				float speedPercentFinal;

				public Vector3 GetSpeedAct()
				{
					return linearSpeedAct;
				}

				public void Start(View.Target _viewTarget, MotionType _motionType, Vector3 _linearSpeedFinal, float _durationToFullSpeed)
				{
					Init(_viewTarget, _motionType);

					linearSpeedFinal = _linearSpeedFinal;
					durationToFullSpeed = _durationToFullSpeed;
					speedPercentFinal = 1f;

					// A zero ramp time jumps straight to full speed, which also keeps Frame from
					// dividing by zero.
					if (_durationToFullSpeed == 0f)
						TweenFinish();
				}

				public void Stop(float _durationToFullStop)
				{
					speedPercentFinal = 0f;
					durationToFullSpeed = _durationToFullStop;

					if (_durationToFullStop == 0f)
						TweenFinish();
				}

				/// <summary>
				/// The parameterless Start and Stop only change the goal and reuse the last ramp
				/// duration, for example the 1 s given at creation.
				/// </summary>
				public override void Start()
				{
					speedPercentFinal = 1f;
				}

				public override void Stop()
				{
					speedPercentFinal = 0f;
				}

				public void TweenFinish()
				{
					speedPercent = speedPercentFinal;
					linearSpeedAct = speedPercent * linearSpeedFinal;
				}

				public override void Frame()
				{
					// A zero final speed makes the motion inert.
					if (linearSpeedFinal.sqrMagnitude == 0f)
						return;

					//Tween speed
					if (speedPercent != speedPercentFinal)
					{
						// Example: with a 6 s ramp at 60 fps, speedPercent moves 1/360 per frame
						// and reaches full after 6 s. Clamp01 absorbs the overshoot on the last
						// frame.
						float timeFrac = Time.deltaTime / durationToFullSpeed;
						speedPercent += Mathf.Sign(speedPercentFinal - speedPercent) * timeFrac;
						speedPercent = Mathf.Clamp01(speedPercent);
						linearSpeedAct = linearSpeedFinal * speedPercent;
					}

					if (speedPercent == 0f)
						return;

					AppendDeltaValueToViewTarget(linearSpeedAct * Time.deltaTime);
				}
			}

			/// <summary>
			/// Moves the target by a fixed total deltaValue. Each axis eases its own percent, and
			/// each frame applies the change in percent times the axis delta.
			/// </summary>
			public class DeltaValueMotion : Motion
			{
				Vector3 deltaValue;

				//TweenXYZ
				EaseOne.EaseLerp percentLerpX = new EaseOne.EaseLerp();
				EaseOne.EaseLerp percentLerpY = new EaseOne.EaseLerp();
				EaseOne.EaseLerp percentLerpZ = new EaseOne.EaseLerp();

				bool started = false;

				/// <summary>
				/// Axes with no movement are marked finished in Start, so a zero delta on every
				/// axis finishes at once.
				/// </summary>
				public bool finished
				{
					get
					{
						return 
							(percentLerpX == null || percentLerpX.finished) && 
							(percentLerpY == null || percentLerpY.finished) && 
							(percentLerpZ == null || percentLerpZ.finished);
					}
				}


				public void Start(
					View.Target _viewTarget, 
					MotionType _motionType, 
					Vector3 _deltaValue, 

					EaseOne.Base _easeIn,
					EaseOne.Base _easeOut,

					float _easeInDuration, 
					float _easeOutDuration,
					Vector3 _deltaValuePS
				)
				{
					Init(_viewTarget, _motionType);

					deltaValue = _deltaValue;

					//initial values
					percentLerpX.easeIn = _easeIn;
					percentLerpX.easeOut = _easeOut;

					percentLerpX.easeInDuration = _easeInDuration;
					percentLerpX.easeOutDuration = _easeOutDuration;

					// Y and Z copy X's easing settings before each axis gets its own rate.
					percentLerpY.CopyFrom(percentLerpX);
					percentLerpZ.CopyFrom(percentLerpX);

					//init delta value as percentage of change
					if (Mathf.Approximately(_deltaValuePS.x, 0f) == false && Mathf.Approximately(_deltaValue.x, 0f) == false)
					{
						// Converts the requested per-second speed into a share of the axis delta
						// per second. Example: delta 90 at speed 30 gives 0.333, about 3 s at full
						// speed. Abs keeps the rate positive for negative deltas.
						percentLerpX.percentPS = Mathf.Abs(_deltaValuePS.x / _deltaValue.x);
						percentLerpX.Reset();
					}
					else
					{
						// Zero speed or zero delta means this axis never moves.
						percentLerpX.finished = true;
					}

					if (Mathf.Approximately(_deltaValuePS.y, 0f) == false && Mathf.Approximately(_deltaValue.y, 0f) == false)
					{
						percentLerpY.percentPS = Mathf.Abs(_deltaValuePS.y / _deltaValue.y);
						percentLerpY.Reset();
					}
					else
					{
						percentLerpY.finished = true;
					}

					if (Mathf.Approximately(_deltaValuePS.z, 0f) == false && Mathf.Approximately(_deltaValue.z, 0f) == false)
					{
						percentLerpZ.percentPS = Mathf.Abs(_deltaValuePS.z / _deltaValue.z);
						percentLerpZ.Reset();
					}
					else
					{
						percentLerpZ.finished = true;
					}

					started = true;
				}

				public override void Start()
				{
					started = true;
				}

				public override void Stop()
				{
					started = false;
				}

				public override void Frame()
				{
					if (started == false)
						return;

					Vector3 deltaValueFrame = Vector3.zero;

					if (percentLerpX.finished == false)
					{
						float lastPercent = percentLerpX.percent;
						percentLerpX.Frame();
						// Only the change since the last frame is applied, so other motions acting
						// on the target in between are added to rather than overwritten.
						deltaValueFrame.x = (percentLerpX.percent - lastPercent) * deltaValue.x;
					}

					if (percentLerpY.finished == false)
					{
						float lastPercent = percentLerpY.percent;
						percentLerpY.Frame();
						deltaValueFrame.y = (percentLerpY.percent - lastPercent) * deltaValue.y;
					}

					if (percentLerpZ.finished == false)
					{
						float lastPercent = percentLerpZ.percent;
						percentLerpZ.Frame();
						deltaValueFrame.z = (percentLerpZ.percent - lastPercent) * deltaValue.z;
					}
					
					AppendDeltaValueToViewTarget(deltaValueFrame);
				}
			}
		}

		/// <summary>
		/// Opening scene: orbits the solar system from far out while the date plays, then fades to
		/// black and finishes at 9 s.
		/// </summary>
		public class StepShowSolar : IntroStep
		{
			public bool firstRun;

			int subStep = 0;

			public override void InitParams()
			{
				base.InitParams();
				subStep = 0;
				points.SetPointParams(VRPoints.VRPointType.SolarSystem);

				view.addons.ClearInteracts();
				view.addons.groundGrid.gameObject.SetActive(true);

				view.target.includeFocusRotation = false;

				view.target.position.SetSphereAU(85f, 30f, 5f);
				view.target.SetRotationTowardsCenter(); //cam rotates to focus
				
				view.target.focus.SetElement(elements.starsGroup, 0); //cam focuses to not "distant" element

				intro.ResetDeviceRotation();

				if (addons.schematizer.schematizeSizes != 1f)
				{
					view.addons.schematizer.SchematizeSizes(1f, false);
					view.addons.schematizer.UpdateSizesImmediately();
				}

				date.SetDateNow();
				date.Play(20 * 24 * 3600);

				// Orbits 1.5 on y per second and shrinks the log distance by 0.015 per second,
				// reaching that speed over 1 s.
				AddLinearSpeedMotion(Motion.MotionType.Orbit, new Vector3(0f, 1.5f, -0.015f), 1f);
			}
			public override void Frame()
			{
				base.Frame();
				float time = Time.time - timeStart;

				SetBlackOverlayPercentFromTime(true, 9f, 2f, 0.5f, 0.5f);

				switch (subStep)
				{
					// The when guard fires once, because subStep moves past 0 inside it.
					case 0 when time >= 9f:
						subStep++;
						onFinish();
						break;
				}
			}
		}


		/// <summary>
		/// Night sky seen from the ground: a slow pan, then at 7 s sizes are schematized and a fast
		/// pan starts, and at 13 s the step finishes after a fade to black in the last 0.5 s.
		/// </summary>
		public class StepNightsky : IntroStep
		{
			Color archiveAmbient;
			/// <summary>
			/// Ambient light is captured only on the first InitParams, so later loops restore the
			/// scene's own value rather than the one this step set.
			/// </summary>
			bool archiveAmbientDone = false;

			int subStep = 0;
			float subStepTime;

			LinearSpeedMotion motionSlow;
			LinearSpeedMotion motionFast;

			public override void InitParams()
			{
				base.InitParams();
				subStep = 0;
				points.SetPointParams(VRPoints.VRPointType.Nightsky);

				view.addons.ClearInteracts();

				view.target.includeFocusRotation = true;

				//position
				view.target.position.space = 0;
				view.target.position.vector = new Vector3(0f, 1.6f, 0f);

				view.target.rotation = Quaternion.identity;
				view.target.rotation *= Quaternion.AngleAxis(-10f, Vector3.right); //head tilt animation
				view.target.rotation *= Quaternion.AngleAxis(60f, Vector3.up);

				view.target.focus.SetElement(points.latlon); //without alt !!!
				
				date.SetDate(new DateTime(2019, 4, 1, 3, 0, 0, DateTimeKind.Utc));
				date.Play(30 * 60); 

				geo.SetLocation(48.1486f, 17.1077f, false);

				if (addons.schematizer.schematizeSizes != 0f)
				{
					view.addons.schematizer.SchematizeSizes(0f, false);
					view.addons.schematizer.UpdateSizesImmediately();
				}

				addons.schematizer.duration = 2f;
				// Turned back on in ClearParams.
				elements.bodyIDDict["earth"].enableLightOcclusion = false;

				if (archiveAmbientDone == false)
				{
					archiveAmbientDone = true;
					archiveAmbient = RenderSettings.ambientLight;
				}
				RenderSettings.ambientLight = new Color(0.21176471f, 0.21176471f, 0.21176471f);

				// The Vector2 widens to a Vector3 with z 0. A zero ramp gives the full 3 and 1.5
				// per second at once.
				motionSlow = AddLinearSpeedMotion(Motion.MotionType.Look, new Vector2(3f, 1.5f), 0f);
			}
			public override void ClearParams()
			{
				base.ClearParams();
				addons.schematizer.duration = 0.5f;
				elements.bodyIDDict["earth"].enableLightOcclusion = true;

				if (archiveAmbientDone)
					RenderSettings.ambientLight = archiveAmbient;
			}
			public override void Frame()
			{
				base.Frame();
				float time = Time.time - timeStart;

				SetBlackOverlayPercentFromTime(true, 13f);

				switch (subStep)
				{
					case 0 when time >= 7f:
						subStep++;
						subStepTime = time;

						view.addons.schematizer.SchematizeSizes(1f, true);

						motionFast = AddLinearSpeedMotion(Motion.MotionType.Look, new Vector2(24f, 0f), 1f);
						break;
					case 1 when time >= 9f:
						subStep++;
						subStepTime = time;
						break;
					case 2 when time >= 13f:
						subStep++;
						subStepTime = time;
						onFinish();
						break;
				}
			}
		}

		/// <summary>
		/// Earth close-up: a slow orbit, a faster orbit added at 5 s, and at 9 s a hand-off to an
		/// eased move over the north pole. The step finishes when that move is done.
		/// </summary>
		public class StepEarthOrbit : IntroStep
		{
			int subStep = 0;
			float subStepTime;

			LinearSpeedMotion motionFast;
			LinearSpeedMotion motionSlow;

			DeltaValueMotion motionEarthNorthPole;

			Color archiveAmbient;
			bool archiveAmbientDone = false;

			public override void InitParams()
			{
				base.InitParams();
				subStep = 0;
				points.SetPointParams(VRPoints.VRPointType.SolarSystem);

				view.addons.ClearInteracts();

				if (addons.schematizer.schematizeSizes != 0f)
				{
					view.addons.schematizer.SchematizeSizes(0f, false);
					view.addons.schematizer.UpdateSizesImmediately();
				}

				addons.positionLines.gameObject.SetActive(true);

				Body earth = elements.bodyIDDict["earth"];

				view.target.focus.SetElement(earth);
				view.target.includeFocusRotation = false;

				view.target.position.space = earth.radius.space;
				view.target.position.size = earth.radius.size * 2.5f;

				view.target.position.SetSphere(150f, 10f, view.target.position.sphere.z);

				view.target.SetRotationTowardsCenter(); //cam rotates to focus	

				date.Pause();
				date.SetDate(new DateTime(2018, 6, 22, 9, 0, 0, DateTimeKind.Utc));

				if (archiveAmbientDone == false)
				{
					archiveAmbientDone = true;
					archiveAmbient = RenderSettings.ambientLight;
				}
				// Starts in black; Frame lerps back to the archived ambient between 5 s and 9 s.
				RenderSettings.ambientLight = Color.black;
				
				float speed = 0.16f;
				// (-45, 4.5, 0) * 0.16 gives (-7.2, 0.72, 0) per second, at full speed at once.
				motionSlow = AddLinearSpeedMotion(Motion.MotionType.Orbit, new Vector3(-45f, 4.5f, 0f) * speed, 0f);
			}

			public override void ClearParams()
			{
				base.ClearParams();
				
				if (archiveAmbientDone)
					RenderSettings.ambientLight = archiveAmbient;
			}


			public override void Frame()
			{
				base.Frame();
				float time = Time.time - timeStart;

				SetBlackOverlayPercentFromTime(false, 0f, 0.5f, 0.5f, 0.1f);

				// Example: at 7 s the percent is (7 - 5) / 4 = 0.5, halfway from black.
				float tempPercent = Mathf.Clamp01((time - 5f) / 4f);
				RenderSettings.ambientLight = Color.Lerp(Color.black, archiveAmbient, tempPercent);


				switch (subStep)
				{
					case 0 when time >= 5f:
						subStep++;
						subStepTime = time;

						motionFast = AddLinearSpeedMotion(Motion.MotionType.Orbit, new Vector2(-81f, 24f), 6f);
						break;
					case 1 when time >= 9f:
						subStep++;
						subStepTime = time;

						// Example: at 9 s the fast motion is 4 s into its 6 s ramp, about (-54,
						// 16), so the sum is about (-61.2, 16.7). Passing this sum as the eased
						// move's speed keeps the camera speed continuous while both linear motions
						// stop at once.
						Vector3 speedAct = motionSlow.GetSpeedAct() + motionFast.GetSpeedAct();

						Vector3 posSphere = view.target.position.sphere;
						// Aims at sphere angles 180 and 89.9. z minus itself is 0, so the distance
						// is left unchanged.
						Vector3 deltaToNorthPoleNormalized = Deg.normalize180(new Vector3(180f, 89.9f, posSphere.z) - posSphere);
						motionSlow.Stop(0f);
						motionFast.Stop(0f);

						// A 0 s linear ease-in starts at full speed, and a 2 s sine ease-out slows
						// the camera onto the pole.
						motionEarthNorthPole = AddDeltaValueMotion(Motion.MotionType.Orbit, deltaToNorthPoleNormalized, EaseOne.Base.Linear, EaseOne.Base.Sine, 0f, 2f, speedAct);
						break;
					case 2 when motionEarthNorthPole.finished:
						subStep++;
						subStepTime = time;
						onFinish();

						break;
				}
			}
		}

		/// <summary>
		/// Continues from the camera left by the previous step and zooms out in stages. At each
		/// threshold the fast zoom pauses for 3 s and resumes. Past the LY threshold the camera
		/// also turns toward the galaxy, and near the galaxy both zooms ramp down over 3 s before
		/// the step finishes.
		/// </summary>
		public class StepEarthToGalaxy : IntroStep
		{
			int subStep = 0;
			float subStepTime;

			LinearSpeedMotion motionZoomOutFast;
			LinearSpeedMotion motionZoomOutSlow;

			DeltaValueMotion motionToGalaxyRotation;

			MDist tempDist = new MDist();

			public override void InitParams()
			{
				base.InitParams();
				subStep = 0;

				addons.positionLines.gameObject.SetActive(false);

				view.elementsAll.starsGroup.stars.enableParticles = true;
				view.elementsAll.starsGroup.stars.limitCount = 10000;
				elements.milkyWay.enableElement = true;

				view.addons.groundGrid.gameObject.SetActive(true);
			}

			public override void Frame()
			{
				base.Frame();
				float time = Time.time - timeStart;

				SetBlackOverlayPercentFromTime(false, 0f, 0.5f, 0.5f, 0.1f);

				//zoom out

				const float saveTripleDotsPlanetMovementEffect = 0.5f;
				// The pause thresholds are halved by saveTripleDotsPlanetMovementEffect (0.5), so
				// the first one is 0.75 AU. The 1000 LY check is not scaled.
				const float delayFinalZoom = 3f;


				switch (subStep)
				{
					case 0 when time >= 1f:
					{
						subStep++;
						subStepTime = time;

						// Two zooms in log distance at 0.6 and 0.06 per second. The fast one
						// pauses at thresholds, while the slow one keeps the camera drifting
						// outward during the pauses.
						motionZoomOutFast = AddLinearSpeedMotion(Motion.MotionType.Orbit, new Vector3(0f, 0f, 0.59999996f), 1f);
						motionZoomOutSlow = AddLinearSpeedMotion(Motion.MotionType.Orbit, new Vector3(0f, 0f, 0.060000002f), 1f);
						break;
					}
					case 1:
					{
						tempDist.SetSizeMetrics(MDist.MType.AU, 1.5f * saveTripleDotsPlanetMovementEffect);
						if (view.target.position > tempDist)
						{
							subStep++;
							subStepTime = time;

							// The parameterless Stop ramps down over the 1 s given at creation.
							motionZoomOutFast.Stop();
						}
						break;
					}
					case 2 when time >= subStepTime + delayFinalZoom:
					{
						subStep++;
						subStepTime = time;

						motionZoomOutFast.Start();
						break;
					}
					case 3:
					{
						tempDist.SetSizeMetrics(MDist.MType.AU, 60 * saveTripleDotsPlanetMovementEffect);
						if (view.target.position > tempDist)
						{
							subStep++;
							subStepTime = time;

							motionZoomOutFast.Stop();
						}
						break;
					}
					case 4 when time >= subStepTime + delayFinalZoom:
					{
						subStep++;
						subStepTime = time;

						motionZoomOutFast.Start();
						break;
					}
					case 5:
					{
						tempDist.SetSizeMetrics(MDist.MType.LY, 8 * saveTripleDotsPlanetMovementEffect);
						if (view.target.position > tempDist)
						{
							subStep++;
							subStepTime = time;

							motionZoomOutFast.Stop();
						}
						break;
					}
					case 6 when time >= subStepTime + delayFinalZoom:
					{
						subStep++;
						subStepTime = time;

						motionZoomOutFast.Start();

						Vector3 posSphere = view.target.position.sphere;
						Vector3 deltaToGalaxy = Deg.normalize180((Vector3)ViewInteractOrbit.FindPositionSphereToTargetViewRotation(view.target, elements.milkyWay.selfTarget, Quaternion.AngleAxis(89.9f, Vector3.right)) - posSphere);
						// Only the angles turn; the distance is left to the zoom motions.
						deltaToGalaxy.z = 0f;
						motionToGalaxyRotation = AddDeltaValueMotion(Motion.MotionType.Orbit, deltaToGalaxy, EaseOne.Base.Sine, EaseOne.Base.Sine, 2f, 2f, Vector3.one * 30f);

						break;
					}
					case 7:
					{
						tempDist.SetSizeMetrics(MDist.MType.LY, 1000);
						if (view.target.position > tempDist)
						{
							subStep++;
							subStepTime = time;
	
							addons.positionLines.gameObject.SetActive(false);
							view.addons.groundGrid.gameObject.SetActive(false);
						}
						break;
					}


					//galaxy
					case 8:
					{
						// The threshold is 0.3 * 0.5 = 0.15 of the Milky Way radius.
						tempDist.CopyFrom(view.elementsAll.milkyWay.radius);
						tempDist.size *= 0.3f * saveTripleDotsPlanetMovementEffect;
						if (view.target.position > tempDist)
						{
							subStep++;
							subStepTime = time;

							motionZoomOutFast.Stop(3f);
							motionZoomOutSlow.Stop(3f);
						}
						break;
					}
					case 9 when time >= subStepTime + 3f:
					{
						subStep++;
						subStepTime = time;
						onFinish();

						break;
					}
				}
			}

			public override void ClearParams()
			{
				base.ClearParams();
			}
		}

		/// <summary>
		/// Closing scene: zooms from galactic distance in to Saturn, turns to a fixed viewing
		/// angle, pauses at 120 AU, then plays time. Near Saturn it fades to black and finishes,
		/// which wraps the loop.
		/// </summary>
		public class StepGalaxyToSaturn : IntroStep
		{
			int subStep = 0;
			float subStepTime;

			LinearSpeedMotion motionZoomInFast;
			LinearSpeedMotion motionZoomInSlow;

			DeltaValueMotion motionSaturnSystem;

			MDist tempDist = new MDist();

			public override void InitParams()
			{
				base.InitParams();
				subStep = 0;

				view.addons.screenTopics.starTopics.enableType = ScreenTopics.ScreenTopicsAddon.EnableType.None;

				Body saturn = elements.bodyIDDict["saturn"];

				view.target.focus.SetElement(saturn);
				view.target.includeFocusRotation = false;

				view.elementsAll.starsGroup.stars.enableParticles = true;
				view.elementsAll.starsGroup.stars.limitCount = 10000;

				date.Pause();
				date.SetDateNow();
			}

			public override void Frame()
			{
				base.Frame();
				float time = Time.time - timeStart;

				switch (subStep)
				{
					case 0 when time >= 1f:
					{
						subStep++;
						subStepTime = time;

						// Moves the log distance by -1.5 and -0.024 per second, each reaching full
						// speed over 6 s.
						motionZoomInFast = AddLinearSpeedMotion(Motion.MotionType.Orbit, new Vector3(0f, 0f, -1.5f), 6f);
						motionZoomInSlow = AddLinearSpeedMotion(Motion.MotionType.Orbit, new Vector3(0f, 0f, -1.5f * 0.016f), 6f);

						break;
					}
					case 1:
					{
						tempDist.SetSizeMetrics(MDist.MType.LY, 1000);
						if (view.target.position < tempDist)
						{
							subStep++;
							subStepTime = time;

							view.addons.groundGrid.gameObject.SetActive(true);
							Vector3 posSphere = view.target.position.sphere;
							Vector3 deltaToSaturnSystem = Deg.normalize180(new Vector3(-95f, 30f, posSphere.z) - posSphere);
							deltaToSaturnSystem.z = 0f;

							motionSaturnSystem = AddDeltaValueMotion(Motion.MotionType.Orbit, deltaToSaturnSystem, EaseOne.Base.Sine, EaseOne.Base.Sine, 2f, 2f, Vector3.one * 30f);
						}
						break;
					}
					case 2:
					{
						tempDist.SetSizeMetrics(MDist.MType.AU, 120);
						if (view.target.position < tempDist)
						{
							subStep++;
							subStepTime = time;

							// The fast zoom ramps down over 1 s; the slow one keeps moving inward
							// during the 3 s pause.
							motionZoomInFast.Stop(1f);
						}
						break;
					}
					case 3 when time >= subStepTime + 3f:
					{
						subStep++;
						subStepTime = time;

						motionZoomInFast.Start();

						date.Play(2 * 3600);
						break;
					}
					case 4:
					{
						tempDist.SetSizeMetrics(MDist.MType.Km, 8000000);
						// Set on every frame of this sub-step, not once.
						view.addons.screenTopics.bodyTopics.enableType = ScreenTopics.ScreenTopicsAddon.EnableType.All;
						view.addons.screenTopics.bodyTopics.paramsMoon.enableType = ScreenTopics.ScreenTopicsAddon.EnableType.All;
						if (view.target.position < tempDist)
						{
							subStep++;
							subStepTime = time;

							motionZoomInFast.Stop(1f);
						}
						break;
					}
					case 5:
					{
						float remainingTime = time - subStepTime;
						// stepDuration is measured from the step start, so subStepTime + 8 puts
						// the 0.5 s fade at the end of this sub-step. Example: subStepTime 40
						// fades to full black between 47.5 s and 48 s.
						SetBlackOverlayPercentFromTime(true, subStepTime + 8f);

						if (remainingTime >= 8f)
						{
							subStep++;
							subStepTime = time;
							// Finishing the last step makes NextStep wrap back to stepShowSolar
							// with options reset.
							onFinish();
						}
						break;
					}
				}
			}
		}
	}
}
