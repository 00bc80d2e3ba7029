/*
 * Runs the intro as a looping sequence of five steps that share one engine. Init gives each step
 * back-references and sets NextStep as its onFinish. SetActiveAndBegin shows the intro screen
 * behind a black overlay and starts step 0. Frame must be called every frame: it drives the
 * current step, and a finished step triggers NextStep, which wraps back to the first. SetStopTween
 * fades to black over half a second, then stops the intro and runs a callback. IntroStep provides
 * step timing, the overlay helper and the camera motions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static EaseOne;
using DrariFen.ViewAddons;
using DrariFen.SSS3.UI;

namespace DrariFen {
namespace SSS3 {

public partial class SSS3Intro : MonoBehaviour {

	SSS3Engine engine;
	/// <summary>
	/// running guards SetActiveAndBegin and UnsetActiveAndStop against repeated calls.
	/// </summary>
	bool running;
	/// <summary>
	/// While stopping is true, Frame darkens the overlay and the steps stop clearing it.
	/// </summary>
	bool stopping;
	Action onStopFinish;

	[NonSerialized] public StepShowSolar        stepShowSolar;
	[NonSerialized] public StepNightsky         stepNightsky;
	[NonSerialized] public StepEarthOrbit       stepEarthOrbit;
	[NonSerialized] public StepEarthToGalaxy    stepEarthToGalaxy;
	[NonSerialized] public StepGalaxyToSaturn   stepGalaxyToSaturn;

	[NonSerialized] public List<IntroStep> steps;

	bool initDone;



	public View view { get { return engine.view; } }
	public SSS3Options options { get { return engine.options; } }


	/// <summary>
	/// The setter clamps to 0..1 and sets lens flare opacity to the inverse, so a value of 0.25
	/// gives flares at 0.75.
	/// </summary>
	public float blackOverlayPercent {
		get { return engine.ui.intro.blackOverlayPercent; }
		set {
			value = Mathf.Clamp01(value);
			view.addons.lensFlares.flareOpacity = 1 - value;
			engine.ui.intro.blackOverlayPercent = value;
		}
	}



	public void Init(SSS3Engine _engine) {
		// Only the first call does anything; later calls are ignored even if they pass another
		// engine.
		if(initDone) return;
		initDone = true;

		engine = _engine;

		engine.ui.intro.intro = this;

		stepShowSolar		= new StepShowSolar();
		stepNightsky		= new StepNightsky();
		stepEarthOrbit		= new StepEarthOrbit();
		stepEarthToGalaxy	= new StepEarthToGalaxy();
		stepGalaxyToSaturn	= new StepGalaxyToSaturn();

		steps = new List<IntroStep> () {
			stepShowSolar,
			stepNightsky,
			stepEarthOrbit,
			stepEarthToGalaxy,
			stepGalaxyToSaturn
		};

		foreach (var step in steps) {
			step.intro			= this;
			step.engine			= engine;
			// Each step ends itself by calling onFinish, which advances the sequence.
			step.onFinish		= NextStep;
		}
	}


	// ---------------- manage ------------------


	public void SetActiveAndBegin() {
		// Any pending stop fade is cancelled even when the intro is already running.
		stopping = false;
		onStopFinish = null;
		if(running) return;
		running = true;

		blackOverlayPercent = 1;
		engine.ui.SetScreen(engine.ui.intro);

		view.addons.ClearInteracts();
		view.addons.lensFlares.enableUIOcclusion = false;
		view.addons.lensFlares.flareOpacity = 0;

		gameObject.SetActive(true);

		// firstRun is true only for the first pass, and NextStep clears it when the sequence
		// wraps.
		stepShowSolar.firstRun = true;
		SetStepKey(0);
	}

	public void UnsetActiveAndStop() {
		stopping = false;
		onStopFinish = null;
		// When not running, this only hides the object.
		if(!running) { gameObject.SetActive(false); return; }
		running = false;

		// The range check is needed because stepKey is -1 while no step is active.
		if(stepKey >= 0 && stepKey < steps.Count) {
			steps[stepKey].ClearParams();
		}
		stepKey = -1;

		gameObject.SetActive(false);

		// reset to default values
		engine.date.SetPlayType(Date.PlayType.Actual);
		// Date play type, location, view preset and options are returned to their defaults after
		// the intro.
		engine.geo.LoadLastOrSetAuto();
		engine.viewPresets.SetPreset(ViewPresets.Type.SolarSystem);
		engine.options.ResetDefaultValues(true);

		view.addons.lensFlares.enableUIOcclusion = true;
		view.addons.lensFlares.flareOpacity = 1;
	}

	public void NextStep() {

		if(stepKey >= 0 && stepKey < steps.Count) {
			steps[stepKey].ClearParams();
		}

		// After the last step the sequence wraps back to 0.
		stepKey += 1;
		if (stepKey >= steps.Count) {
			stepKey = 0;
		}

		// Each loop restart resets the options and marks later StepShowSolar runs as repeats.
		if(stepKey == 0) {
			engine.options.ResetDefaultValues(true);
			stepShowSolar.firstRun = false;
		}

		steps[stepKey].InitParams();
	}

	/// <summary>
	/// key must be a valid index into steps, and the previous step is not cleared here.
	/// </summary>
	public void SetStepKey(int key) {
		stepKey = key;

		if(stepKey == 0) {
			engine.options.ResetDefaultValues(true);
		}

		steps[stepKey].InitParams();
	}

	/// <summary>
	/// This does not stop anything immediately; Frame performs the fade and then the stop.
	/// </summary>
	public void SetStopTween(Action _onStopFinish) {
		stopping = true;
		onStopFinish = _onStopFinish;
	}



	/// <summary>
	/// A value of -1 means no step is active.
	/// </summary>
	int stepKey = -1;

	public void Frame() {

		if(stepKey >= 0 && stepKey < steps.Count) {
			steps[stepKey].Frame();
		}
			

		if (stopping) {

			// The overlay gains 2 per second, so it goes from clear to black in 0.5 seconds. The
			// check reads the clamped value back.
			blackOverlayPercent += Time.deltaTime / 0.5f; // black overlay
			if(engine.ui.intro.blackOverlayPercent >= 1) {
				
				// The callback is saved before UnsetActiveAndStop clears onStopFinish.
				var act = onStopFinish;
				UnsetActiveAndStop();
				if(act != null) act();

			}
		}

	}






	public class IntroStep {

		public SSS3Engine engine;
		public SSS3Intro intro;
		public Action onFinish;



		public const float BlackOverlayShowDuration = 0.5f;
		/// <summary>
		/// time is -1 until InitParams runs and again after ClearParams.
		/// </summary>
		protected float time = -1;
		protected int frameStart = -1;

		protected View view { get { return engine.view; } }
		protected SSS3Options options { get { return engine.options; } }
		protected Date date { get { return engine.date; } }
		protected Geo geo { get { return engine.geo; } }
		protected ViewAddonsList addons { get { return engine.view.addons; } }
		protected View.ElementsCategorized elements { get { return engine.view.elementsAll; } }
		protected ViewPresets viewPresets { get { return engine.viewPresets; } }

		protected SSS3UIControl ui { get { return engine.ui; } }






		/// <summary>
		/// Clearing this list in InitParams means motions from an earlier run of the step are no
		/// longer driven.
		/// </summary>
		List<Motion> motions = new List<Motion>();


		public virtual void InitParams() {
			frameStart = Time.frameCount;
			time = 0;
			motions.Clear();
		}

		public virtual void ClearParams() {
			time = -1;
			frameStart = -1;
		}


		public virtual void Frame() {
			// Time does not advance in the frame where InitParams ran, so counting starts on the
			// next frame.
			if(Time.frameCount > frameStart) {
				time += Time.deltaTime;
			}
			// Every motion gets Frame each time, and stopped ones return early on their own.
			foreach (var motion in motions) { motion.Frame(); }
		}

		protected LinearSpeedMotion AddLinearSpeedMotion(Motion.MotionType motionType, Vector3 linearSpeedFinal, float durationToFullSpeed) {
			LinearSpeedMotion motion = new LinearSpeedMotion ();
			motion.Start (view.target, motionType, linearSpeedFinal, durationToFullSpeed);
			motions.Add(motion);
			return motion;
		}

		protected DeltaValueMotion AddDeltaValueMotion(Motion.MotionType motionType, Vector3 deltaValue, EaseOne.Base easeIn, EaseOne.Base easeOut, float easeInDuration, float easeOutDuration, Vector3 deltaValuePS) {
			DeltaValueMotion motion = new DeltaValueMotion ();
			motion.Start (view.target, motionType, deltaValue, easeIn, easeOut, easeInDuration, easeOutDuration, deltaValuePS);
			motions.Add(motion);
			return motion;
		}


		// ------------ black overlay ------------

		public void SetBlackOverlayPercentFromTime(bool blackOnFinish = false, float stepDuration = 0, float durationStart = BlackOverlayShowDuration, float durationFinish = BlackOverlayShowDuration) {
			// With blackOnFinish set, the overlay darkens during the last durationFinish seconds
			// before stepDuration. Otherwise, after 0.1 seconds it clears at 1/durationStart per
			// second unless the intro is stopping. For example, stepDuration 13 darkens from 12.5
			// at 2 per second.
			var start = 0.1f;
			if(blackOnFinish && time >= stepDuration - durationFinish) {
				intro.blackOverlayPercent += Time.deltaTime / durationFinish;
			} else if(time > start && !intro.stopping) {
				intro.blackOverlayPercent -= Time.deltaTime / durationStart;
			}
		}




		// ----------------- motions -------------------

		public class Motion {

			/// <summary>
			/// Orbit moves the camera around its focus, with z changing the log distance. Look
			/// turns the view direction only.
			/// </summary>
			public enum MotionType {
				Orbit, Look,
			}

			protected MotionType motionType;
			protected View.Target viewTarget;

			protected virtual void Init(View.Target _viewTarget, MotionType _motionType) {
				viewTarget = _viewTarget;
				motionType = _motionType;
			}

			public virtual void Start() {}
			public virtual void Stop() {}
			public virtual void Frame() {

			}

			protected void AppendDeltaValueToViewTarget(Vector3 deltaValue) {
				switch (motionType) {
					case MotionType.Orbit:
					// For Orbit, x and y go through ViewInteractOrbit. A nonzero z is added to the
					// log size, and then the space is normalized.
					ViewInteractOrbit.AppendSpherePositionToView(viewTarget, deltaValue, ViewInteractOrbit.RotateTowardsCenter.DeltaOnly);
					if(deltaValue.z != 0) {
						viewTarget.position.GetLogSize();
						viewTarget.position.SetLogSize (viewTarget.position.GetLogSize () + deltaValue.z);
						viewTarget.position.NormalizeSpace ();
					}
					break;

					case MotionType.Look:
					// For Look, the rotation becomes sphere angles, x and y are added, pitch is
					// clamped to ±89.9, and roll is zeroed.
					Vector3 s = MSpace.GetSphereFromVector(viewTarget.rotation);
					s.x += deltaValue.x;
					s.y += deltaValue.y;
					s.y = Mathf.Clamp(s.y,-89.9f, 89.9f);
					s.z = 0f;
					viewTarget.rotation = MSpace.GetSphereViewForwardRotation(s);
					break;
				}
			}

		}

		public class LinearSpeedMotion : Motion {

			Vector3 linearSpeedFinal;
			Vector3 linearSpeedAct;
			float durationToFullSpeed;
			float speedPercent;
			/// <summary>
			/// The current speed is speedPercent times linearSpeedFinal, and speedPercent moves
			/// linearly toward speedPercentFinal, which is either 0 or 1.
			/// </summary>
			float speedPercentFinal;

			public Vector3 GetSpeedAct() { return linearSpeedAct; }


			public void Start (View.Target _viewTarget, MotionType _motionType, Vector3 _linearSpeedFinal, float _durationToFullSpeed) {
				Init (_viewTarget, _motionType);

				linearSpeedFinal = _linearSpeedFinal;
				durationToFullSpeed = _durationToFullSpeed;

				speedPercentFinal = 1;
				// A zero duration snaps straight to full speed.
				if(_durationToFullSpeed == 0)
					TweenFinish();
			}

			public void Stop(float _durationToFullStop) {
				speedPercentFinal = 0;
				// This overwrites durationToFullSpeed, so a later parameterless Start ramps up
				// over the same duration.
				durationToFullSpeed = _durationToFullStop;

				if(_durationToFullStop == 0)
					TweenFinish();
			}

			public override void Start() {
				speedPercentFinal = 1;
			}

			public override void Stop() {
				speedPercentFinal = 0;
			}

			public void TweenFinish() {
				speedPercent = speedPercentFinal;
				linearSpeedAct = speedPercent * linearSpeedFinal;
			}

			public override void Frame() {
				// With zero speed the motion does nothing.
				if (linearSpeedFinal.sqrMagnitude == 0) {
					return;
				}

				if (speedPercent != speedPercentFinal) {
					// For example, with a 6 second duration and a 0.02 second frame, the percent
					// moves by 0.02/6 per frame.
					float dir = Time.deltaTime/durationToFullSpeed;
					speedPercent += Mathf.Sign (speedPercentFinal - speedPercent) * dir;
					speedPercent = Mathf.Clamp01 (speedPercent);
					linearSpeedAct = linearSpeedFinal * speedPercent;
				}

				if (speedPercent == 0) {
					return;
				}

				// Each frame appends speed multiplied by the frame time.
				AppendDeltaValueToViewTarget (linearSpeedAct * Time.deltaTime);
			}
		}

	    public class DeltaValueMotion : Motion {

			Vector3 deltaValue;
			bool started;

			EaseLerp percentLerpX = new EaseLerp();
			EaseLerp percentLerpY = new EaseLerp();
			EaseLerp percentLerpZ = new EaseLerp();

			/// <summary>
			/// Axes without a lerp, or whose lerp has finished, count as done.
			/// </summary>
			public bool finished {
				get { 
					return 
					(percentLerpX == null || percentLerpX.finished) &&
					(percentLerpY == null || percentLerpY.finished) &&
					(percentLerpZ == null || percentLerpZ.finished);
				}
			}

			public void Start (View.Target _viewTarget, MotionType _motionType, Vector3 _deltaValue, 
				EaseOne.Base _easeIn, EaseOne.Base _easeOut, float _easeInDuration, float _easeOutDuration, Vector3 _deltaValuePS) {

				Init (_viewTarget, _motionType);

				deltaValue = _deltaValue;

				percentLerpX.easeIn = _easeIn;
				percentLerpX.easeOut = _easeOut;
				percentLerpX.easeInDuration = _easeInDuration;
				percentLerpX.easeOutDuration = _easeOutDuration;

				percentLerpY.CopyFrom(percentLerpX);
				percentLerpZ.CopyFrom(percentLerpX);

				// The rate is the absolute rate divided by the delta. For example, 30 per second
				// over a delta of 90 gives 1/3 per second. An axis with zero rate or zero delta is
				// marked finished and never moves.
				if(!Mathf.Approximately(_deltaValuePS.x, 0) && !Mathf.Approximately(_deltaValue.x, 0)) { 
					percentLerpX.percentPS = Mathf.Abs(_deltaValuePS.x / _deltaValue.x); percentLerpX.Reset(); }
				else
					percentLerpX.finished = true;

				if(!Mathf.Approximately(_deltaValuePS.y, 0) && !Mathf.Approximately(_deltaValue.y, 0)) { 
					percentLerpY.percentPS = Mathf.Abs(_deltaValuePS.y / _deltaValue.y); percentLerpY.Reset(); }
				else
					percentLerpY.finished = true;

				if(!Mathf.Approximately(_deltaValuePS.z, 0) && !Mathf.Approximately(_deltaValue.z, 0)) { 
					percentLerpZ.percentPS = Mathf.Abs(_deltaValuePS.z / _deltaValue.z); percentLerpZ.Reset(); }
				else
					percentLerpZ.finished = true;

				started = true;
			}

			public override void Start() {
				started = true;
			}

			public override void Stop() {
				started = false;
			}

			public override void Frame() {
				if (!started) return;
				Vector3 d = Vector3.zero;
				// Only the change in percent since the last frame is applied, multiplied by the
				// axis delta. The steps add up to the percent's total change times deltaValue.
				if (!percentLerpX.finished) { float prev = percentLerpX.percent; percentLerpX.Frame (); d.x = (percentLerpX.percent - prev) * deltaValue.x; }
				if (!percentLerpY.finished) { float prev = percentLerpY.percent; percentLerpY.Frame (); d.y = (percentLerpY.percent - prev) * deltaValue.y; }
				if (!percentLerpZ.finished) { float prev = percentLerpZ.percent; percentLerpZ.Frame (); d.z = (percentLerpZ.percent - prev) * deltaValue.z; }
				AppendDeltaValueToViewTarget (d);
			}
		}


	}

}

}
}
