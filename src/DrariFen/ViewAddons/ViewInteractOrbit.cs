namespace DrariFen.ViewAddons {
	/// <summary>
	/// Orbits the view around its focus: dragging moves the position on the sphere around the focus (looking at the center),
	/// zooming changes the distance in log steps, LookAt and RotateAccordingToTargetViewRotation turn the view to a target.
	/// </summary>
	public class ViewInteractOrbit : ViewInteract {
		public enum RotateTowardsCenter {
			DeltaOnly,
			Full
		}

		public float rotationSpeed = 1f;

		public float zoomStep = 0.1f;

		public float zoomSpeed = 10f;

		public float distLogAddMaxPS = 5f;

		protected float distLogAddMaxPSOverride = -1f;

		protected float distLogRemain;

		public MDist distMax = new MDist();

		private MDist _distFromSurface = new MDist();

		public MDist distFromSurface {
			get {
				this.view.target.GetDistFromFocusSufrace(ref this._distFromSurface);
				return this._distFromSurface;
			}
		}

		private bool downAndRotating;

		private bool linkSplit;

		private ViewInteractLook.LookAtControl lookAt = new ViewInteractLook.LookAtControl();

		private bool rotating;

		private UnityEngine.Vector2 rotateFrom;

		private UnityEngine.Vector2 rotateTo;

		private EaseOne.EaseLerp rotateEase = new EaseOne.EaseLerp();

		private MDist tempDist = new MDist();

		private static MSpace tempPosition = new MSpace();

		private static UnityEngine.Quaternion tempRotation = UnityEngine.Quaternion.identity;

		protected override void Reset () {
			base.Reset();
			this.Stop();
			this.linkSplit = false;
			// Looking at the center has no direction when the position is zero.
			if (this.view.target.position.size != 0f) {
				this.view.target.SetRotationTowardsCenter();
			}
		}

		public void Stop () {
			this.distLogRemain = 0f;
			// Any value of zero or below means no override, since only values above zero are used.
			this.distLogAddMaxPSOverride = -1f;
			this.downAndRotating = false;
			this.rotating = false;
			this.lookAt.Stop();
		}

		public void SetManualDistLogRemain (float _distLogRemain, float _distLogAddMaxPS = -1f) {
			this.distLogRemain = _distLogRemain;
			this.distLogAddMaxPSOverride = _distLogAddMaxPS;
		}

		public float GetDistLogRemain () {
			return this.distLogRemain;
		}

		protected override void UpdateViewPosition () {
			base.UpdateViewPosition();
			bool down = this.pointerEvents.down;
			bool downWasOverUI = this.pointerEvents.downWasOverUI;
			bool downChange = this.pointerEvents.downChange;
			bool overUI = this.pointerEvents.overUI;
			float zoomDelta = this.pointerEvents.zoomDelta;
			UnityEngine.Vector2 moveFOV = this.pointerEvents.moveFOV;
			// A new press outside the UI cancels look at and tween, so the drag wins.
			if (down && !downWasOverUI && downChange) {
				this.lookAt.Stop();
				this.rotating = false;
			}

			// distance
			if (!overUI && !UnityEngine.Mathf.Approximately(zoomDelta, 0f)) {
				// Zoom builds up in log steps. Each frame uses a share of what remains, which
				// slows the zoom as it nears the end.
				this.distLogRemain += zoomDelta * this.zoomStep;
			}
			float distLogAdd;
			if (UnityEngine.Mathf.Abs(this.distLogRemain) > 0.0001f) {
				float step = UnityEngine.Mathf.Abs(this.distLogRemain) * this.zoomSpeed * UnityEngine.Time.deltaTime;
				// Example: 1 remaining, zoomSpeed 10 and deltaTime 0.016 give 0.16, capped at 5 ×
				// 0.016 = 0.08.
				float stepMax = ((this.distLogAddMaxPSOverride > 0f) ? this.distLogAddMaxPSOverride : this.distLogAddMaxPS) * UnityEngine.Time.deltaTime;
				distLogAdd = UnityEngine.Mathf.Min(step, stepMax) * UnityEngine.Mathf.Sign(this.distLogRemain);
				// The step never overshoots what remains.
				if (UnityEngine.Mathf.Abs(distLogAdd) > UnityEngine.Mathf.Abs(this.distLogRemain)) {
					distLogAdd = this.distLogRemain;
				}
			}
			else {
				// Below 0.0001 the rest is taken at once, so the zoom ends.
				distLogAdd = this.distLogRemain;
			}
			this.distLogRemain -= distLogAdd;
			// A manual speed override lasts only until its zoom is used up.
			if (distLogAdd == 0f && this.distLogRemain == 0f) {
				this.distLogAddMaxPSOverride = -1f;
			}
			if (distLogAdd != 0f && this.view.target.position.size != 0f) {
				this.view.target.position.SetLogSize(this.view.target.position.GetLogSize() + distLogAdd);
				this.view.target.position.NormalizeSpace();
			}
			this.ClampDistance();

			// rotation around the focus
			if (downChange) {
				// Drag rotation is decided only when the press changes. A press that starts over
				// the UI never rotates.
				this.downAndRotating = (down && !downWasOverUI);
			}
			if (this.downAndRotating && moveFOV.magnitude > 0f) {
				this.rotating = false;
				RotateTowardsCenter rotateTowardsCenter = this.linkSplit ? RotateTowardsCenter.DeltaOnly : RotateTowardsCenter.Full;
				UnityEngine.Vector2 delta = moveFOV * this.rotationSpeed;
				AppendSpherePositionToView(this.view.target, new UnityEngine.Vector3(-delta.x, -delta.y, 0f), rotateTowardsCenter);
			}

			// tween of the position on the sphere
			if (this.rotating) {
				this.rotateEase.Frame();
				UnityEngine.Vector2 sphereNew = this.rotateEase.finished ? this.rotateTo : UnityEngine.Vector2.Lerp(this.rotateFrom, this.rotateTo, this.rotateEase.percent);
				UnityEngine.Vector2 sphereNow = this.view.target.position.sphere;
				// The delta is taken from the live position, so drags during the tween are kept.
				// normalize180 takes the short way round.
				AppendSpherePositionToView(this.view.target, Deg.normalize180(sphereNew - sphereNow), RotateTowardsCenter.Full);
				if (this.rotateEase.finished) {
					this.rotating = false;
				}
			}

			// looking at the center (the presets set only the position) unless a look at split the view from it
			if (!this.linkSplit && this.view.target.position.size != 0f) {
				this.view.target.SetRotationTowardsCenter();
			}

			if (this.lookAt.playing) {
				this.lookAt.Frame();
			}
		}

		private void ClampDistance () {
			MSpace position = this.view.target.position;
			if (position.size == 0f) {
				return;
			}
			this.view.target.focus.GetRadius(ref this.tempDist);
			if (this.tempDist.size > 0f) {
				this.tempDist.size *= 1.01f; // 1% above the surface (own choice)
				// The view stays 1% above the focus radius. Zoom still pushing inward is dropped,
				// so it does not press against the limit.
				if (position < this.tempDist) {
					position.size = this.tempDist.GetSize(position.space);
					if (this.distLogRemain < 0f) {
						this.distLogRemain = 0f;
					}
				}
			}
			// A distMax size of zero means no upper limit.
			if (this.distMax.size > 0f && position > this.distMax) {
				position.size = this.distMax.GetSize(position.space);
				if (this.distLogRemain > 0f) {
					this.distLogRemain = 0f;
				}
			}
		}

		/// <summary>
		/// Moves the view position on the sphere around the focus by deltaValue (x: longitude, y: latitude in degrees; z is left to the caller).
		/// DeltaOnly turns the view rotation by the same turn as the position, Full looks at the center.
		/// </summary>
		public static void AppendSpherePositionToView (View.Target viewTarget, UnityEngine.Vector3 deltaValue, RotateTowardsCenter rotateTowardsCenter) {
			if (viewTarget.position.size == 0f || (deltaValue.x == 0f && deltaValue.y == 0f)) {
				return;
			}
			UnityEngine.Vector3 sphere = viewTarget.position.sphere;
			// This must be read before SetSphere changes the position.
			UnityEngine.Quaternion lookOld = UnityEngine.Quaternion.LookRotation(-viewTarget.position.vector.normalized, UnityEngine.Vector3.up);
			// Latitude stays off the poles, where LookRotation with Vector3.up has no defined
			// turn.
			viewTarget.position.SetSphere(sphere.x + deltaValue.x, UnityEngine.Mathf.Clamp(sphere.y + deltaValue.y, -89.9f, 89.9f));
			switch (rotateTowardsCenter) {
			case RotateTowardsCenter.Full:
				viewTarget.SetRotationTowardsCenter();
				break;
			case RotateTowardsCenter.DeltaOnly:
				UnityEngine.Quaternion lookNew = UnityEngine.Quaternion.LookRotation(-viewTarget.position.vector.normalized, UnityEngine.Vector3.up);
				// Only the change of the look at the center is applied, so a split view keeps its
				// offset.
				viewTarget.rotation = lookNew * UnityEngine.Quaternion.Inverse(lookOld) * viewTarget.rotation;
				break;
			}
		}

		/// <summary>
		/// The rotation of a target in the space of the view target's position (the focus' space, turned by the focus rotation if included)
		/// </summary>
		public static UnityEngine.Quaternion FindTargetRotation (View.Target viewTarget, Element.Target target) {
			// The field is static and shared between calls, so it is reset before each use.
			tempRotation = UnityEngine.Quaternion.identity;
			viewTarget.focus.FindRelativePositionAndRotation(target, ref tempPosition, ref tempRotation);
			if (viewTarget.includeFocusRotation) {
				return UnityEngine.Quaternion.Inverse(viewTarget.focus.GetRotation()) * tempRotation;
			}
			return tempRotation;
		}

		/// <summary>
		/// The position sphere (x, y in degrees, z the current distance) from which the view looks along the target's rotation turned by targetViewRotation
		/// </summary>
		public static UnityEngine.Vector3 FindPositionSphereToTargetViewRotation (View.Target viewTarget, Element.Target target, UnityEngine.Quaternion targetViewRotation) {
			UnityEngine.Vector3 direction = -(FindTargetRotation(viewTarget, target) * targetViewRotation * UnityEngine.Vector3.forward);
			UnityEngine.Vector3 sphere = MSpace.GetSphereFromVector(direction);
			// z keeps the current distance. RotateToSphere uses only x and y.
			sphere.z = viewTarget.position.size;
			return sphere;
		}

		public void RotateAccordingToTargetViewRotation (Element.Target target, bool tween, UnityEngine.Quaternion addRotation, bool resetDistLogRemain = true) {
			this.lookAt.Stop();
			this.linkSplit = false;
			if (resetDistLogRemain) {
				this.distLogRemain = 0f;
			}
			this.RotateToSphere(FindPositionSphereToTargetViewRotation(this.view.target, target, addRotation), tween);
		}

		private void RotateToSphere (UnityEngine.Vector2 sphere, bool tween) {
			UnityEngine.Vector2 sphereNow = this.view.target.position.sphere;
			UnityEngine.Vector2 delta = Deg.normalize180(sphere - sphereNow);
			// Without a tween, or under 0.01°, the turn is applied at once.
			if (!tween || delta.magnitude < 0.01f) {
				this.rotating = false;
				AppendSpherePositionToView(this.view.target, delta, RotateTowardsCenter.Full);
				return;
			}
			this.rotateFrom = sphereNow;
			// rotateTo may go past ±180 so that the lerp stays continuous.
			this.rotateTo = sphereNow + delta;
			// The tween turns at 90° per second and lasts at least 0.5 s. 180° takes 2 s with 0.5
			// s of ease at each end, while 30° takes 0.5 s with 0.25 s eases.
			float duration = UnityEngine.Mathf.Max(delta.magnitude / 90f, 0.5f);
			this.rotateEase.percentPS = 1f / duration;
			this.rotateEase.easeIn = EaseOne.Base.Sine;
			this.rotateEase.easeInDuration = UnityEngine.Mathf.Min(0.5f, duration / 2f);
			this.rotateEase.easeOut = EaseOne.Base.Sine;
			this.rotateEase.easeOutDuration = UnityEngine.Mathf.Min(0.5f, duration / 2f);
			this.rotateEase.Reset();
			this.rotating = true;
		}

		/// <summary>
		/// splitLink: the view turns to look at the target and leaves the center (keepLook follows it);
		/// otherwise the position moves on the sphere so that the target is seen behind the focus.
		/// </summary>
		public void LookAt (Element.TargetIncludingConstellation target, bool keepLook, bool tween, bool splitLink) {
			this.rotating = false;
			if (splitLink) {
				this.linkSplit = true;
				this.lookAt.Start(this, target, keepLook, tween);
				return;
			}
			this.lookAt.Stop();
			this.linkSplit = false;
			this.view.target.focus.FindRelativePositionAndRotation(target, ref tempPosition);
			UnityEngine.Vector3 direction = tempPosition.vector;
			if (this.view.target.includeFocusRotation) {
				direction = UnityEngine.Quaternion.Inverse(this.view.target.focus.GetRotation()) * direction;
			}
			// A target at the focus gives no direction to turn to.
			if (direction == UnityEngine.Vector3.zero) {
				return;
			}
			// The position goes to the opposite side, so the target is seen behind the focus.
			this.RotateToSphere(MSpace.GetSphereFromVector(-direction), tween);
		}
	}
}
