/*
 * Lets a view walk in first person. MoveStart and MoveStop set a target for a signed speed
 * fraction, and UpdateViewPositionFinish eases the fraction toward it every frame. The speed is
 * either a fixed distance or a share of the height above the nearest body. A CharacterController
 * placed at the camera does the moving and handles collisions, snapping to terrain and falling
 * onto it on terrain proxies, with a small head bob. The controller's movement is then written
 * back into the view target's position. Focus changes, unready bundles and Reset set resetY, so
 * the next update re-snaps to the ground and clears the bob.
 */
namespace DrariFen.ViewAddons {
	public class ViewInteractFirstPerson : ViewInteract {
		/// <summary>
		/// Chooses how the top speed is worked out: a fixed MDist, or a share of the nearest body's
		/// distance from its surface.
		/// </summary>
		public enum MoveSpeedMaxType {
			MSpace,
			RelativeToBody
		}

		[System.NonSerialized]
		public float moveSpeedPercent;
	
		[System.NonSerialized]
		public float moveSpeedPercentTo;
	
		public UnityEngine.CharacterController characterController;
	
		/// <summary>
		/// Written straight to the controller's center.y, so it is an offset in the controller's
		/// local units.
		/// </summary>
		public float characterYCenterPercent;
	
		public int characterSpace;
	
		/// <summary>
		/// When set, the next update runs even without movement and snaps the controller down onto
		/// terrain.
		/// </summary>
		private bool resetY;
	
		/// <summary>
		/// Vertical bob offset added to the camera last frame; it is subtracted before the
		/// controller is placed so the bob does not pile up.
		/// </summary>
		private UnityEngine.Vector3 cameraDeltaBob;
	
		public ViewInteractFirstPerson.MoveSpeedMaxType moveSpeedMaxType;
	
		private Body nearestBody;

		private MDist moveSpeed = new MDist();

		public MDist moveSpeedMaxMSpace = new MDist(1f, 0);

		public float moveSpeedMaxRelativeToPlanetSurface = 0.1f;

		public float moveSpeedMaxRelativeToPlanetSurfaceWeight = 1f;

		public float moveDurationStart = 0.3f;

		public float moveDurationStop = 0.1f;

		public float characterHeight = 1.6f;

		public float characterRadius = 0.4f;

		private Element.Target lastFocus = new Element.Target();

		private MDist nearestBodyDistFromSurface = new MDist();

		private MDist nearestBodyDistFromSurfaceCheck = new MDist();

		private MSpace nearestBodyViewPosition = new MSpace();

		private UnityEngine.Quaternion nearestBodyViewRotation = UnityEngine.Quaternion.identity;
	
		protected override void Reset () {
			base.Reset();
			moveSpeed.size = 0;
			moveSpeedPercent = 0;
			moveSpeedPercentTo = 0;
			nearestBody = null;
			resetY = true;
			lastFocus.ClearElement();
			cameraDeltaBob = UnityEngine.Vector3.zero;
		}
	
		protected override void Register () {
			base.Register();
			// Removing before adding keeps the handler from being subscribed twice.
			view.onUpdateView_Finish -= this.UpdateViewPositionFinish;
			view.onUpdateView_Finish += this.UpdateViewPositionFinish;
		}
	
		protected override void Unregister () {
			base.Unregister();
			view.onUpdateView_Finish -= this.UpdateViewPositionFinish;
			// Removes the SphereCollider that UpdateNearestBody added to the current body's planet
			// model.
			if ((UnityEngine.Object)this.nearestBody != (UnityEngine.Object)null && (UnityEngine.Object)this.nearestBody.modelPlanet != (UnityEngine.Object)null) {
				UnityEngine.SphereCollider component = this.nearestBody.modelPlanet.GetComponent<UnityEngine.SphereCollider>();
				if ((UnityEngine.Object)component != (UnityEngine.Object)null) {
					UnityEngine.Object.Destroy(component);
				}
			}
		}
	
		public void MoveStart (bool immediate = false, bool forward = true) {
			// Only the target is set; UpdateViewPositionFinish ramps toward it unless immediate is
			// true.
			this.moveSpeedPercentTo = ((!forward) ? -1 : 1);
			if (immediate) {
				this.moveSpeedPercent = this.moveSpeedPercentTo;
			}
		}
	
		public void MoveStop (bool immediate = false) {
			this.moveSpeedPercentTo = 0;
			if (immediate) {
				this.moveSpeedPercent = this.moveSpeedPercentTo;
			}
		}
	
		protected override void UpdateViewPosition () {
			base.UpdateViewPosition();
		}
	
		protected override void OnDisable () {
			// Zeroes the speed at once so the view does not carry on moving when re-enabled.
			this.MoveStop(immediate: true);
			base.OnDisable();
		}
	
		/// <summary>
		/// Runs after the view has updated, from onUpdateView_Finish.
		/// </summary>
		private void UpdateViewPositionFinish () {
			base.UpdateViewPosition();
			if (!this.view.CheckElementBundlesReady()) {
				// Flag the ground snap for the first frame the bundles are ready.
				this.resetY = true;
				this.cameraDeltaBob = UnityEngine.Vector3.zero;
				return;
			}
			if (this.moveSpeedPercent != 0 || this.moveSpeedPercent != this.moveSpeedPercentTo) {
				// Ramp step per frame. With moveDurationStart 0.3 and deltaTime 0.03 the step is
				// 0.1, so full speed comes after ten frames; stopping over 0.1 s goes 1, 0.7, 0.4,
				// 0.1, 0.
				float step = UnityEngine.Time.deltaTime / ((this.moveSpeedPercentTo != 0) ? this.moveDurationStart : this.moveDurationStop);
				if (this.moveSpeedPercentTo == 0) {
					// Shrinks the magnitude and keeps the sign, so braking from reverse stops at 0
					// and never crosses into forward.
					this.moveSpeedPercent = UnityEngine.Mathf.Clamp01(UnityEngine.Mathf.Abs(this.moveSpeedPercent) - step) * UnityEngine.Mathf.Sign(this.moveSpeedPercent);
				}
				else {
					this.moveSpeedPercent = UnityEngine.Mathf.Clamp(this.moveSpeedPercent + step * UnityEngine.Mathf.Sign(this.moveSpeedPercentTo), -1, 1);
				}
				// Cleared first, so the frame the fraction reaches 0 also leaves a zero speed, and
				// later frames return early.
				this.moveSpeed.size = 0;
				if (this.moveSpeedPercent != 0) {
					this.UpdateNearestBody();
					switch (this.moveSpeedMaxType) {
					case ViewInteractFirstPerson.MoveSpeedMaxType.MSpace:
						this.moveSpeed.CopyFrom(this.moveSpeedMaxMSpace);
						break;
					case ViewInteractFirstPerson.MoveSpeedMaxType.RelativeToBody:
						this.moveSpeed.space = this.nearestBodyDistFromSurface.space;
						this.moveSpeed.size = this.nearestBodyDistFromSurface.size * this.moveSpeedMaxRelativeToPlanetSurface;
						// A weight below 1 blends between the fixed speed and the surface-relative
						// speed.
						if (this.moveSpeedMaxRelativeToPlanetSurfaceWeight < 1f) {
							this.moveSpeed.Lerp(this.moveSpeedMaxMSpace, this.moveSpeed, this.moveSpeedMaxRelativeToPlanetSurfaceWeight);
						}
						break;
					}
				}
			}
			if (!this.lastFocus.EqualsCountingWithCreatedGroupChild(this.view.target.focus)) {
				this.lastFocus.CopyFrom(this.view.target.focus);
				this.resetY = true;
				this.cameraDeltaBob = UnityEngine.Vector3.zero;
			}
			// Nothing to move and no snap pending.
			if (UnityEngine.Mathf.Approximately(this.moveSpeed.size, 0) && !this.resetY) {
				return;
			}
			ViewGroup viewGroup = this.view.target.focus.GetViewGroup();
			ProxyElement proxyElement = null;
			Terrain terrain = null;
			// When the first group is a proxy, the camera pose and space come from its first
			// element, and a Terrain proxy turns on ground snapping and falling.
			if (this.view.groups[0].isProxy) {
				viewGroup = this.view.groups[0];
				proxyElement = viewGroup.elements[0].proxy;
				if (proxyElement is Terrain) {
					terrain = (proxyElement as Terrain);
				}
			}
			UnityEngine.Vector3 position = viewGroup.camera.transform.position;
			UnityEngine.Quaternion rotation = viewGroup.camera.transform.rotation;
			int space = viewGroup.space;
			if (proxyElement != null) {
				position = proxyElement.cameraPosition;
				rotation = proxyElement.cameraRotation;
				space = proxyElement.proxySpace;
			}
			UnityEngine.Vector3 direction = rotation * UnityEngine.Vector3.forward;
			// Speed converted into the group's space, times the frame time and the signed
			// fraction; negative for backward.
			float moveDistance = Metrics.ConvertSize(this.moveSpeed, space) * UnityEngine.Time.deltaTime * this.moveSpeedPercent;
			if (UnityEngine.Mathf.Approximately(moveDistance, 0) && !this.resetY) {
				return;
			}
			this.characterController.transform.position = position - this.cameraDeltaBob;
			// Character size is given in characterSpace and converted so the capsule matches the
			// scale of the group being walked in.
			this.characterController.radius = Metrics.ConvertSize(this.characterRadius, this.characterSpace, space);
			this.characterController.height = Metrics.ConvertSize(this.characterHeight, this.characterSpace, space);
			this.characterController.center = UnityEngine.Vector3.up * this.characterYCenterPercent;
			this.characterController.gameObject.layer = viewGroup.layer;
			// The group's layer now collides only with itself, so the controller hits only
			// geometry of this group. This changes the global physics layer matrix.
			for (int i = 0; i < 32; i++) {
				UnityEngine.Physics.IgnoreLayerCollision(viewGroup.layer, i, i != viewGroup.layer);
			}
			UnityEngine.Vector3 positionBefore = this.characterController.transform.position;
			float distanceToTerrain = float.NaN;
			if ((UnityEngine.Object)terrain != (UnityEngine.Object)null) {
				distanceToTerrain = this.GetCharacterControllerDistanceToTerrain();
			}
			// The ground snap runs once per request, before the forward move.
			if (this.resetY) {
				this.resetY = false;
				if ((UnityEngine.Object)terrain != (UnityEngine.Object)null && !float.IsNaN(distanceToTerrain)) {
					this.characterController.Move(UnityEngine.Vector3.down * distanceToTerrain);
					// The proxy camera holder is moved by the same drop.
					proxyElement.proxyCameraHolder.transform.position = UnityEngine.Vector3.down * distanceToTerrain;
					// Makes physics see the teleported transforms before the next Move.
					UnityEngine.Physics.SyncTransforms();
				}
			}
			if (moveDistance != 0) {
				this.characterController.Move(direction * moveDistance);
			}
			if ((UnityEngine.Object)terrain != (UnityEngine.Object)null && !float.IsNaN(distanceToTerrain)) {
				// Constant downward push, like gravity. With height 1.6 and deltaTime 0.02 it asks
				// for 0.32 per frame, and the controller stops on the ground.
				this.characterController.Move(UnityEngine.Vector3.down * UnityEngine.Time.deltaTime * this.characterController.height * 10f);
			}
			UnityEngine.Vector3 positionAfter = this.characterController.transform.position;
			// Bob only while moving on terrain that the ray found.
			if ((UnityEngine.Object)terrain != (UnityEngine.Object)null && !float.IsNaN(distanceToTerrain) && UnityEngine.Mathf.Abs(this.moveSpeedPercent) > 0.0001f) {
				float speedAbs = UnityEngine.Mathf.Abs(this.moveSpeedPercent);
				// Share of the requested distance actually travelled; cubing it makes the bob fade
				// quickly when walking into obstacles.
				float moveRatio = (positionAfter - positionBefore).magnitude / moveDistance;
				// One bob cycle per second, at most 0.035 units at full speed.
				float bob = speedAbs * moveRatio * moveRatio * moveRatio * UnityEngine.Mathf.Sin(UnityEngine.Time.time * 2f * (float)System.Math.PI);
				this.cameraDeltaBob = UnityEngine.Vector3.up * (35f / 1000f * bob);
				positionAfter += this.cameraDeltaBob;
			}
			if (positionBefore != positionAfter) {
				if ((UnityEngine.Object)proxyElement != (UnityEngine.Object)null) {
					// Proxy path: the controller's position becomes a view offset in the target's
					// space, rotated out of the proxy's view rotation, and subtracted from the
					// target position.
					UnityEngine.Vector3 viewOffset = proxyElement.ConvertIdentitySpaceToViewPosition(positionAfter);
					viewOffset = MSpace.ConvertVector(viewOffset, proxyElement.proxySpace, this.view.target.position.space);
					viewOffset = UnityEngine.Quaternion.Inverse(proxyElement.viewRotation) * viewOffset;
					this.view.target.position.vector -= viewOffset;
				}
				else {
					// Plain path: the controller's displacement is rotated by the view rotation
					// and added in the group's space.
					UnityEngine.Vector3 vector = positionAfter - positionBefore;
					this.view.target.position.AddVector(this.view.target.rotation * vector, space);
				}
			}
		}
	
		/// <summary>
		/// Returns how far the controller must drop onto the geometry below it on its own layer, or
		/// NaN when nothing is hit.
		/// </summary>
		private float GetCharacterControllerDistanceToTerrain () {
			// Disabled so the ray does not hit the controller's own collider.
			this.characterController.enabled = false;
			float rayOffset = 100f;
			UnityEngine.RaycastHit raycastHit = default(UnityEngine.RaycastHit);
			if (UnityEngine.Physics.Raycast(this.characterController.transform.position + rayOffset * UnityEngine.Vector3.up, UnityEngine.Vector3.down, out raycastHit, float.PositiveInfinity, 1 << this.characterController.gameObject.layer, UnityEngine.QueryTriggerInteraction.Ignore)) {
				// Ray starts 100 above, so that offset is removed. Example: hit at 105, center.y
				// 0.5 and height 1.6 give 105 - 100 + 0.8 = 5.8.
				float result = raycastHit.distance - rayOffset - (0f - this.characterController.center.y) * this.characterController.height;
				this.characterController.enabled = true;
				return result;
			}
			this.characterController.enabled = true;
			return float.NaN;
		}
	
		/// <summary>
		/// Picks the body whose ground is closest to the view and keeps a radius-1 SphereCollider
		/// on that body's planet model.
		/// </summary>
		private void UpdateNearestBody () {
			Body body = null;
			foreach (Element element in this.view.elements) {
				if ((UnityEngine.Object)element.body != (UnityEngine.Object)null) {
					this.nearestBodyViewPosition = element.viewPosition;
					this.nearestBodyViewRotation = element.viewRotation;
					element.body.CalculateDistanceFromGround(this.nearestBodyViewPosition, this.nearestBodyViewRotation, ref this.nearestBodyDistFromSurfaceCheck);
					// The first element with a body is always taken, and later ones replace it
					// only when closer.
					if ((UnityEngine.Object)body == (UnityEngine.Object)null || this.nearestBodyDistFromSurface > this.nearestBodyDistFromSurfaceCheck) {
						body = element.body;
						this.nearestBodyDistFromSurface.CopyFrom(this.nearestBodyDistFromSurfaceCheck);
					}
				}
			}
			if ((UnityEngine.Object)this.nearestBody != (UnityEngine.Object)null) {
				// The current body is checked again at its own position, since it may not be among
				// view.elements.
				this.view.target.FindElementViewPositonAndRotation(this.nearestBody.selfTarget, ref this.nearestBodyViewPosition, ref this.nearestBodyViewRotation, double.NaN);
				this.nearestBody.CalculateDistanceFromGround(this.nearestBodyViewPosition, this.nearestBodyViewRotation, ref this.nearestBodyDistFromSurfaceCheck);
				if (this.nearestBodyDistFromSurface > this.nearestBodyDistFromSurfaceCheck) {
					body = this.nearestBody;
					this.nearestBodyDistFromSurface.CopyFrom(this.nearestBodyDistFromSurfaceCheck);
				}
			}
			if ((UnityEngine.Object)this.nearestBody != (UnityEngine.Object)body) {
				if ((UnityEngine.Object)this.nearestBody != (UnityEngine.Object)null && (UnityEngine.Object)this.nearestBody.modelPlanet != (UnityEngine.Object)null) {
					UnityEngine.SphereCollider component = this.nearestBody.modelPlanet.GetComponent<UnityEngine.SphereCollider>();
					if ((UnityEngine.Object)component != (UnityEngine.Object)null) {
						// Destroyed at once, so the old body's collider is gone before the new one
						// is added in the same frame.
						UnityEngine.Object.DestroyImmediate(component);
					}
				}
				this.nearestBody = body;
				if ((UnityEngine.Object)this.nearestBody != (UnityEngine.Object)null && (UnityEngine.Object)this.nearestBody.modelPlanet != (UnityEngine.Object)null && (UnityEngine.Object)this.nearestBody.modelPlanet.GetComponent<UnityEngine.SphereCollider>() == (UnityEngine.Object)null) {
					this.nearestBody.modelPlanet.gameObject.AddComponent<UnityEngine.SphereCollider>().radius = 1f;
				}
			}
		}
	}
}
