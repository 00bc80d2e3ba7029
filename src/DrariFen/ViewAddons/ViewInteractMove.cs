namespace DrariFen.ViewAddons {
	/// <summary>
	/// Moves the view from where it is to a new view target (nextView) with an ease: the view is refocused on the new focus
	/// (same camera), then the rotation turns first while the position moves along its direction and log distance.
	/// When the move ends, the view goes on with orbit interaction.
	/// </summary>
	public class ViewInteractMove : ViewInteract {
		[System.NonSerialized]
		public bool moving;

		[System.NonSerialized]
		public bool easeReached = true;

		[System.NonSerialized]
		public float rotationReachedPercent = 1f;

		[System.NonSerialized]
		public float moveLogDistanceFull;

		public View.Target prevView = new View.Target();

		public View.Target nextView = new View.Target();

		private View.Target moveFrom = new View.Target();

		private EaseOne.EaseLerp ease = new EaseOne.EaseLerp();

		private MDist radius = new MDist();

		protected override void Reset () {
			base.Reset();
			this.moving = false;
			this.easeReached = true;
			this.rotationReachedPercent = 1f;
		}

		public void Stop () {
			this.moving = false;
			this.easeReached = true;
		}

		/// <summary>
		/// Moves to the target, at the distance where its sphere fills screenSize (percent of the screen height)
		/// </summary>
		public void MoveFromCurrentToElementScreenSize (Element.Target target, float screenSize) {
			// The previous target is kept before the current one is refocused.
			this.prevView.CopyFrom(this.view.target);
			this.moveFrom.CopyFrom(this.view.target);
			// Refocusing keeps the same camera, so moveFrom shows the same picture with the new
			// focus.
			this.moveFrom.ReFocus(target);
			this.nextView.CopyFrom(this.moveFrom);

			target.GetRadius(ref this.radius);
			float distance = View.Camera.SphereDistance(this.radius.size, screenSize, this.view.camera.fov);
			UnityEngine.Vector3 direction = this.moveFrom.position.vector.normalized;
			// The position is zero when the camera sits on the new focus; it then backs off along
			// the way it looks, so it keeps its facing.
			if (direction == UnityEngine.Vector3.zero) {
				direction = -(this.moveFrom.rotation * UnityEngine.Vector3.forward);
			}
			this.nextView.position.Clear();
			this.nextView.position.AddVector(direction * distance, this.radius.space);
			this.nextView.position.NormalizeSpace();
			this.nextView.SetRotationTowardsCenter();

			this.MoveFromCurrent();
		}

		private void MoveFromCurrent () {
			// Log distance has no value at size zero, so such a move gets the shortest duration of
			// 1 s.
			this.moveLogDistanceFull = (this.moveFrom.position.size == 0f || this.nextView.position.size == 0f) ? 0f
				: UnityEngine.Mathf.Abs(Metrics.GetDeltaLogSize(this.moveFrom.position, this.nextView.position));
			// 1 s, half a second more a log step of distance, at most 6 s (own choice)
			float duration = UnityEngine.Mathf.Min(1f + this.moveLogDistanceFull * 0.5f, 6f);
			// Example: a log distance of 4 gives 1 + 2 = 3 s, so percentPS is 1/3, with 1.5 s of
			// ease in and 1.5 s of ease out.
			this.ease.percentPS = 1f / duration;
			this.ease.easeIn = EaseOne.Base.Sine;
			this.ease.easeInDuration = duration / 2f;
			this.ease.easeOut = EaseOne.Base.Sine;
			this.ease.easeOutDuration = duration / 2f;
			this.ease.Reset();
			this.moving = true;
			this.easeReached = false;
			this.rotationReachedPercent = 0f;
			this.ClearResetFlag();
			// Frames start from the refocused copy, so the focus change alone does not move the
			// picture.
			this.view.target.CopyFrom(this.moveFrom);
		}

		protected override void UpdateViewPosition () {
			base.UpdateViewPosition();
			if (!this.moving) {
				return;
			}
			this.ease.Frame();
			float percent = this.ease.finished ? 1f : this.ease.percent;
			// The rotation is done by half of the ease. A percent of 0.25 gives 0.5.
			this.rotationReachedPercent = UnityEngine.Mathf.Clamp01(percent * 2f);

			View.Target target = this.view.target;
			target.rotation = UnityEngine.Quaternion.Slerp(this.moveFrom.rotation, this.nextView.rotation, UnityEngine.Mathf.SmoothStep(0f, 1f, this.rotationReachedPercent));
			// Log size has no value at zero, so the move falls back to a plain lerp then, and at
			// the end.
			if (percent >= 1f || this.moveFrom.position.size == 0f || this.nextView.position.size == 0f) {
				target.position.Lerp(this.moveFrom.position, this.nextView.position, percent);
			}
			else {
				// Direction and log size are blended apart, so the distance changes by the same
				// ratio in each step.
				UnityEngine.Vector3 direction = UnityEngine.Vector3.Slerp(this.moveFrom.position.vector.normalized, this.nextView.position.vector.normalized, percent);
				float logSize = UnityEngine.Mathf.Lerp(this.moveFrom.position.GetLogSize(), this.nextView.position.GetLogSize(), percent);
				Metrics.SetLogSize(logSize, out float size, out int space);
				target.position.Clear();
				target.position.AddVector(direction.normalized * size, space);
			}

			if (this.ease.finished) {
				this.easeReached = true;
				this.moving = false;
				// The end target is copied exactly before orbit takes over.
				target.CopyFrom(this.nextView);
				this.view.addons.SetInteract(this.view.addons.interactOrbit);
			}
		}
	}
}
