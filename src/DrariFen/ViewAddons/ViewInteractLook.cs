/*
 * Runs a free-look camera. It handles wheel and pinch zoom by easing the FOV toward a target, drag
 * rotation with speed-limited catch-up and inertia after release, and automatic leveling of roll.
 * The nested LookAtControl turns the view toward an element or a set of sphere angles, either at
 * once or as a tween that can keep tracking. While a look-at is playing, UpdateViewPosition still
 * zooms but skips the manual rotation. A new press that does not start over UI cancels the
 * look-at.
 */
namespace DrariFen.ViewAddons {
	public class ViewInteractLook : ViewInteract {
		/// <summary>
		/// Turns the view target toward an element or fixed sphere angles, with an optional eased
		/// tween. Frame must be called each frame while playing.
		/// </summary>
		public class LookAtControl {
			protected enum TargetType {
				Element,
				Rotation
			}

			protected Element.TargetIncludingConstellation target = new Element.TargetIncludingConstellation();

			/// <summary>
			/// When true, playing stays on after the tween ends, so Frame keeps following a moving
			/// element.
			/// </summary>
			public bool keepLook;

			public bool playing;

			protected TargetType targetType;

			protected UnityEngine.Vector2 targetSphere;

			/// <summary>
			/// Start angles of the tween; targets are wrapped to within 180 degrees of it, so the
			/// turn takes the short way.
			/// </summary>
			protected UnityEngine.Vector2 sphereFrom;

			protected UnityEngine.Vector2 sphereNew;

			protected MSpace targetViewPosition = new MSpace();

			protected EaseOne.EaseLerp ease = new EaseOne.EaseLerp();

			protected ViewInteract interact;

			protected View view => this.interact.view;

			public void Start (ViewInteract _interact, Element.TargetIncludingConstellation _target, bool _keepLook, bool _tween) {
				this.targetType = TargetType.Element;
				this.interact = _interact;
				this.target.CopyFrom(_target);
				this.keepLook = _keepLook;
				if (!_tween) {
					// Without a tween the view snaps now; playing stays on only to keep tracking.
					this.playing = this.keepLook;
					this.ease.finished = true;
					this.sphereNew = this.FindSphere(this.view, this.target);
					this.ApplySphere(this.view, this.sphereNew);
				}
				else {
					this.Start(this.FindSphere(this.view, this.target));
				}
			}

			public void Start (ViewInteract _interact, UnityEngine.Vector2 _lookSphere, bool _tween) {
				this.targetType = TargetType.Rotation;
				this.interact = _interact;
				this.target.ClearElement();
				this.keepLook = false;
				this.targetSphere = _lookSphere;
				if (!_tween) {
					this.playing = false;
					this.ease.finished = true;
					this.sphereNew = this.targetSphere;
					this.ApplySphere(this.view, this.sphereNew);
				}
				else {
					this.Start(this.targetSphere);
				}
			}

			private void Start (UnityEngine.Vector2 _sphereNew) {
				this.playing = true;
				this.sphereFrom = this.FindSphere(this.view);
				this.sphereNew = _sphereNew;
				// Wraps the difference. Example: from 170 to -170 gives 190, the shorter 20-degree
				// turn.
				this.sphereNew = this.sphereFrom + Deg.normalize180(this.sphereNew - this.sphereFrom);
				UnityEngine.Vector2 vector = this.sphereNew - this.sphereFrom;
				if (vector.magnitude < 0.01f) {
					// A turn under 0.01 is marked finished, and the next Frame applies the target
					// and sets playing to keepLook.
					this.playing = true;
					this.ease.finished = true;
				}
				else {
					Deg.normalize180(ref vector);
					// Turns at 90 degrees per second with a floor of 0.5 s. A 180-degree turn
					// takes 2 s with a 0.5 s sine ease-out; a 30-degree turn takes 0.5 s, all of
					// it easing out.
					float duration = vector.magnitude / 90f;
					duration = UnityEngine.Mathf.Max(duration, 0.5f);
					this.ease.percentPS = 1f / duration;
					this.ease.easeIn = EaseOne.Base.Linear;
					this.ease.easeInDuration = 0f;
					this.ease.easeOut = EaseOne.Base.Sine;
					this.ease.easeOutDuration = UnityEngine.Mathf.Min(0.5f, duration);
					this.ease.Reset();
				}
			}

			public virtual void Frame () {
				if (this.playing) {
					switch (this.targetType) {
					case TargetType.Element:
						// The element target is found again each frame, so the tween follows it if
						// it moves.
						this.sphereNew = this.FindSphere(this.view, this.target);
						break;
					case TargetType.Rotation:
						this.sphereNew = this.targetSphere;
						break;
					}
					this.sphereNew = this.sphereFrom + Deg.normalize180(this.sphereNew - this.sphereFrom);
					this.ease.Frame();
					if (!this.ease.finished) {
						this.sphereNew = UnityEngine.Vector2.Lerp(this.sphereFrom, this.sphereNew, this.ease.percent);
					}
					else {
						this.playing = this.keepLook;
					}
					this.ApplySphere(this.view, this.sphereNew);
				}
			}

			public float GetTweenPercent () {
				return this.ease.percent;
			}

			public virtual UnityEngine.Vector2 FindSphere (View view) {
				return (UnityEngine.Vector2)MSpace.GetSphereFromVector(view.target.rotation);
			}

			public virtual UnityEngine.Vector2 FindSphere (View view, Element.TargetIncludingConstellation target) {
				view.target.FindElementViewPositonAndRotation(target, ref this.targetViewPosition, view.engine.date.jd);
				// Rotation facing the element's view position; it is combined with the current
				// view rotation and turned into sphere angles.
				UnityEngine.Quaternion rotation = UnityEngine.Quaternion.LookRotation(-this.targetViewPosition.vector.normalized, UnityEngine.Vector3.up);
				return (UnityEngine.Vector2)MSpace.GetSphereFromVector(view.target.rotation * rotation);
			}

			public virtual void ApplySphere (View view, UnityEngine.Vector2 lookSphere) {
				view.target.rotation = MSpace.GetSphereViewForwardRotation((UnityEngine.Vector3)lookSphere);
			}

			public void Stop () {
				this.playing = false;
				this.keepLook = false;
			}
		}

		public float fovMin = 10f;

		public float fovMax = 70f;

		/// <summary>
		/// Multiplier on zoomDelta when adding to fovRemain; doubled for non-multi-touch input.
		/// </summary>
		public float zoomStep = 1.2f;

		/// <summary>
		/// Share of the remaining FOV change applied per second, which gives an exponential
		/// approach.
		/// </summary>
		public float zoomSpeed = 10f;

		public float fovAddMaxPS = 1000f;

		/// <summary>
		/// -1 means no override, so fovAddMaxPS applies.
		/// </summary>
		protected float fovAddMaxPSOverride = -1f;

		/// <summary>
		/// FOV change still to be applied, in degrees.
		/// </summary>
		protected float fovRemain;

		public float rotationSpeed = 1f;

		/// <summary>
		/// Rotation speed in degrees per second, kept for the inertia after a drag.
		/// </summary>
		private UnityEngine.Vector2 rotationPS = UnityEngine.Vector2.zero;

		/// <summary>
		/// Drag rotation not yet applied.
		/// </summary>
		private UnityEngine.Vector2 rotationRemain = UnityEngine.Vector2.zero;

		private bool downAndRotating;

		private LookAtControl lookAt = new LookAtControl();

		public bool enablePointerEvents = true;

		public bool enablePointerEventsZoom = true;

		protected override void Reset () {
			base.Reset();
			this.fovRemain = 0f;
			this.rotationRemain = UnityEngine.Vector2.zero;
			this.rotationPS = UnityEngine.Vector2.zero;
			this.downAndRotating = false;
			this.fovAddMaxPSOverride = -1f;
			this.lookAt.Stop();
		}

		public void Stop () {
			this.fovRemain = 0f;
			this.rotationRemain = UnityEngine.Vector2.zero;
			this.rotationPS = UnityEngine.Vector2.zero;
			this.downAndRotating = false;
			this.fovAddMaxPSOverride = -1f;
			this.lookAt.Stop();
		}

		protected override void Unregister () {
			// Puts the camera back to a 60-degree FOV when this interaction is detached.
			this.view.SetCameraFOV(60f);
			base.Unregister();
		}

		public void SetManualZoomFOVFinal (float _fov, float _fovAddMaxPS = -1f) {
			// Stored as the difference from the current FOV. The update still limits the result to
			// fovMin and fovMax.
			this.fovRemain = _fov - this.view.camera.fov;
			this.fovAddMaxPSOverride = _fovAddMaxPS;
		}

		public void SetManualFOVRemain (float _fovRemain, float _fovAddMaxPSOverride = float.NaN) {
			this.fovRemain = _fovRemain;
			// NaN leaves the current override alone.
			if (!float.IsNaN(_fovAddMaxPSOverride)) {
				this.fovAddMaxPSOverride = _fovAddMaxPSOverride;
			}
		}

		public float GetFOVRemain () {
			return this.fovRemain;
		}

		protected override void UpdateViewPosition () {
			base.UpdateViewPosition();
			bool downTryLookAtElement = false;
			bool downWasOverUI = false;
			bool downChange = false;
			bool overUI = false;
			float zoomDelta = 0f;
			UnityEngine.Vector2 moveFOV = UnityEngine.Vector2.zero;
			UnityEngine.Vector2 zero = UnityEngine.Vector2.zero;
			if (this.enablePointerEvents) {
				downTryLookAtElement = this.pointerEvents.down;
				downWasOverUI = this.pointerEvents.downWasOverUI;
				downChange = this.pointerEvents.downChange;
				overUI = this.pointerEvents.overUI;
				if (this.enablePointerEventsZoom) {
					zoomDelta = this.pointerEvents.zoomDelta;
				}
				moveFOV = this.pointerEvents.moveFOV;
				UnityEngine.Vector2 position = this.pointerEvents.position;
			}
			// A fresh press that does not start over UI cancels a running look-at.
			if (this.lookAt.playing & downTryLookAtElement && !downWasOverUI && downChange) {
				this.lookAt.Stop();
			}
			float fovLimitMax = this.fovMax;
			float fovLimitMin = this.fovMin;
			float fov = this.view.camera.fov;
			float fovAdd = 0f;
			if (!overUI && !UnityEngine.Mathf.Approximately(zoomDelta, 0f)) {
				// Example: zoomDelta 1 with zoomStep 1.2 adds 2.4 degrees for mouse or single
				// touch and 1.2 for multi-touch.
				float zoomAdd = zoomDelta * this.zoomStep * ((!this.pointerEvents.IsMultiTouch()) ? 2f : 1f);
				this.fovRemain += zoomAdd;
			}
			// Limits the target FOV to fovMin..fovMax.
			if (fov + this.fovRemain > fovLimitMax) {
				this.fovRemain = fovLimitMax - fov;
			}
			else if (fov + this.fovRemain < fovLimitMin) {
				this.fovRemain = fovLimitMin - fov;
			}
			if (UnityEngine.Mathf.Abs(this.fovRemain) > 0.01f) {
				// Example: remain 20, zoomSpeed 10, deltaTime 0.02 gives a step of 4 against a cap
				// of 1000 × 0.02 = 20, so 4 is applied and 16 remains.
				float fovStep = UnityEngine.Mathf.Abs(this.fovRemain) * this.zoomSpeed * UnityEngine.Time.deltaTime;
				float fovStepMax = ((this.fovAddMaxPSOverride != -1f) ? this.fovAddMaxPSOverride : this.fovAddMaxPS) * UnityEngine.Time.deltaTime;
				if (fovStepMax < fovStep) {
					fovAdd = fovStepMax * UnityEngine.Mathf.Sign(this.fovRemain);
				}
				else {
					fovAdd = fovStep * UnityEngine.Mathf.Sign(this.fovRemain);
					// Once the step is under the cap, a one-off override is dropped.
					this.fovAddMaxPSOverride = -1f;
				}
				// Stops overshoot when zoomSpeed × deltaTime is above 1.
				if (this.fovRemain >= 0f && fovAdd > this.fovRemain) {
					fovAdd = this.fovRemain;
				}
				if (this.fovRemain < 0f && fovAdd < this.fovRemain) {
					fovAdd = this.fovRemain;
				}
				this.fovRemain -= fovAdd;
			}
			else {
				// Under 0.01 the rest is applied at once.
				fovAdd = this.fovRemain;
				this.fovRemain = 0f;
			}
			this.view.SetCameraFOV(fov + fovAdd);
			// A look-at tween owns the rotation; the zoom above still runs.
			if (this.lookAt.playing) {
				this.lookAt.Frame();
				return;
			}
			// zero holds this frame's yaw and pitch change in degrees.
			zero = UnityEngine.Vector2.zero;
			if (downChange) {
				// Rotation by drag starts only on a press not over UI and ends on release.
				this.downAndRotating = (downTryLookAtElement && !downWasOverUI);
			}
			if (this.downAndRotating) {
				if (moveFOV.magnitude > 0f) {
					this.rotationRemain += moveFOV * this.rotationSpeed;
				}
				this.rotationRemain.x = Deg.normalize180(this.rotationRemain.x);
				if (this.rotationRemain.magnitude > 0.01f) {
					// Full 1440 degrees per second at 45 or more degrees behind, slower closer in.
					// Example: 9 degrees behind at deltaTime 0.02 gives 5.76.
					float rotationStep = 1440f * UnityEngine.Time.deltaTime * UnityEngine.Mathf.Clamp01(this.rotationRemain.magnitude / 45f);
					if (rotationStep > this.rotationRemain.magnitude) {
						rotationStep = this.rotationRemain.magnitude;
					}
					zero = this.rotationRemain.normalized * rotationStep;
					this.rotationRemain -= zero;
					// Kept so the turn carries on after release.
					this.rotationPS = zero / UnityEngine.Time.deltaTime;
				}
				else {
					zero = this.rotationRemain;
					this.rotationRemain = UnityEngine.Vector2.zero;
					this.rotationPS = UnityEngine.Vector2.zero;
				}
			}
			else if (this.rotationPS.magnitude > 0f) {
				if (this.rotationPS.magnitude > 0.01f) {
					// Inertia: at 360 degrees per second and deltaTime 0.02 the speed drops by
					// 57.6 to 302.4. Below 180 the drop is proportional, a decay of 16 per second.
					float deceleration = 2880f * UnityEngine.Time.deltaTime * UnityEngine.Mathf.Clamp01(this.rotationPS.magnitude / 180f);
					float speed = this.rotationPS.magnitude - deceleration;
					if (speed < 0f) {
						speed = 0f;
					}
					this.rotationPS = this.rotationPS.normalized * speed;
					zero = this.rotationPS * UnityEngine.Time.deltaTime;
				}
				else {
					this.rotationPS = UnityEngine.Vector2.zero;
				}
				this.rotationRemain = UnityEngine.Vector2.zero;
			}
			// Yaw in x, pitch in y (positive up), roll in z.
			UnityEngine.Vector3 vector = QuaternionToXYZRotation(this.view.target.rotation);
			if (UnityEngine.Mathf.Abs(vector.z) < 0.01f) {
				vector.z = 0f;
			}
			// Writes back only when there is yaw or pitch change or roll to level.
			if (!UnityEngine.Mathf.Approximately(zero.x, 0f) || !UnityEngine.Mathf.Approximately(zero.y, 0f) || !UnityEngine.Mathf.Approximately(vector.z, 0f)) {
				vector.x -= zero.x;
				vector.y += zero.y;
				// Keeps pitch off the poles, where yaw would flip.
				vector.y = UnityEngine.Mathf.Clamp(vector.y, -89.9f, 89.9f);
				if (!UnityEngine.Mathf.Approximately(vector.z, 0f)) {
					float rollAdd = 0f - vector.z;
					// Roll returns to level at 8 times its size per second, capped at 90 degrees
					// per second. Example: 20 degrees at deltaTime 0.02 gives 3.2, capped to 1.8.
					float rollStep = UnityEngine.Mathf.Abs(rollAdd) * 8f * UnityEngine.Time.deltaTime;
					float rollStepMax = 90f * UnityEngine.Time.deltaTime;
					rollAdd = ((!(rollStep < rollStepMax)) ? rollStepMax : rollStep) * UnityEngine.Mathf.Sign(rollAdd);
					vector.z += rollAdd;
				}
				this.view.target.rotation = XYZRotationToQuaternion(vector);
			}
		}

		/// <summary>
		/// Euler angles as yaw, negated pitch and roll, each wrapped to -180..180;
		/// XYZRotationToQuaternion undoes this.
		/// </summary>
		public static UnityEngine.Vector3 QuaternionToXYZRotation (UnityEngine.Quaternion viewRotation) {
			UnityEngine.Vector3 eulerAngles = viewRotation.eulerAngles;
			return Deg.normalize180(new UnityEngine.Vector3(eulerAngles.y, 0f - eulerAngles.x, eulerAngles.z));
		}

		public static UnityEngine.Quaternion XYZRotationToQuaternion (UnityEngine.Vector3 lookRotation) {
			return UnityEngine.Quaternion.Euler(0f - lookRotation.y, lookRotation.x, lookRotation.z);
		}

		/// <summary>
		/// Clears zoom, drag and inertia so they do not fight a new look-at; the FOV override
		/// stays.
		/// </summary>
		private void LookAtReset () {
			this.fovRemain = 0f;
			this.rotationRemain = UnityEngine.Vector2.zero;
			this.rotationPS = UnityEngine.Vector2.zero;
			this.downAndRotating = false;
		}

		public void LookAt (Element.TargetIncludingConstellation target, bool keepLook, bool tween) {
			this.LookAtReset();
			this.lookAt.Start(this, target, keepLook, tween);
		}

		public void LookAtAddRotation (UnityEngine.Vector2 rotationAdd, bool tween) {
			this.LookAtReset();
			// Turns relative to the current look angles.
			this.lookAt.Start(this, this.lookAt.FindSphere(this.view) + rotationAdd, tween);
		}

		public void LookAtAddRotation (UnityEngine.Quaternion rotationAdd, bool tween) {
			this.LookAtReset();
			this.lookAt.Start(this, this.lookAt.FindSphere(this.view) + (UnityEngine.Vector2)MSpace.GetSphereFromVector(rotationAdd), tween);
		}

		public bool IsLookAtPlaying () {
			return this.lookAt.playing;
		}

		public bool IsLookAtKeepLook () {
			return this.lookAt.keepLook;
		}
	}
}
