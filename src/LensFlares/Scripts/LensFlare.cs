/*
 * Places, sizes and tints one ProFlare lens flare for a single light source each frame.
 * FinalizeFlare, driven by LensFlaresAddon, reads the light's element and clamps its position into
 * the flare camera's clip range. It derives a scale from distance, light radius and a fade toward
 * the element's clip distance. It derives an intensity from the addon's opacity, the light
 * intensity and how long the light has been under UI. A flare whose scale or intensity comes out
 * zero or below is deactivated. CheckOverUI raycasts the event system at the light's screen point.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.XR;
using UnityEngine.EventSystems;
using DrariFen.Stars;

namespace DrariFen.ViewAddons.LensFlares
{
	[RequireComponent(typeof(ProFlare))]
	public class LensFlare : MonoBehaviour
	{
		/// <summary>
		/// Set by the addon when it instantiates the flare; it supplies settings, the flare batch
		/// and the eye scale.
		/// </summary>
		[System.NonSerialized] public LensFlaresAddon control;

		[System.NonSerialized] public ViewGroup.LightSource lightSource;
		[System.NonSerialized] public ViewGroup viewGroupNearest;
		[System.NonSerialized] public float lightIntensity;

		ProFlare _flare;
		public ProFlare flare
		{
			get
			{
				if (_flare == null)
				{
					_flare = GetComponent<ProFlare>();
				}
				return _flare;
			}
		}

		public float flareIntensity { get; private set; }

		/// <summary>
		/// A 0 to 1 ramp that rises while the light is behind UI and falls while it is not.
		/// </summary>
		float uiOcclusionPercent;
		
		PointerEventData screenPointer;
		List<RaycastResult> screenCasts;

		public void FinalizeFlare()
		{
			Element element = lightSource.element;

            Element target = element.parentTarget.GetElementOrElementGroup();

			var flare = this.flare;

			// Checking if UI is overlapping this position
			if (control.enableUIOcclusion)
            {
				bool overUI = CheckOverUI();
				// Ramps up over 0.2 s when over UI and down twice as fast, over 0.1 s, when clear.
				uiOcclusionPercent = Mathf.Clamp01(uiOcclusionPercent + Time.deltaTime / (overUI ? 0.2f : 0.1f) * (overUI ? 1 : -1));
            }
            else
            {
				uiOcclusionPercent = 0f;
			}

			// Flare base scale is for Unity's Camera, we have to recalculate it for Oculus Quad method
			float flareScaleBase = 1;
			if (XRSettings.enabled)
            {
				flareScaleBase *= LensFlaresAddon.FlareScaleBaseVRMult;
			}
			// Light intensity enters both this scale and the opacity computed below.
			flareScaleBase *= lightIntensity;

			var positionForFlare = -element.viewPosition.GetVector(element.viewGroup.space);
			var distanceForFlare = positionForFlare.magnitude;
			var lightRadius = element.radius.GetSize(element.viewGroup.space);

			float farClipWidthSpace = control.flareBatch.FlareCamera.farClipPlane * 0.99f;
			float nearClipWidthSpace = control.flareBatch.FlareCamera.nearClipPlane * 1.01f;

			// Calculate real position from eye position for scaling
			Vector3 localForScalePos = -element.viewPosition.GetVector(control.eyesScale.space) * (1f / control.eyesScale.size);

			float localForScaleDist = localForScalePos.magnitude;
			// Positions beyond 99% of the far clip or within 101% of the near clip are pulled onto
			// that limit along the group-space direction, and the radius shrinks by the same ratio
			// so the apparent size stays the same; otherwise the eye-scaled position and radius
			// are used directly.
			if (localForScaleDist > farClipWidthSpace)
			{
				float scalePosToFarClipLimit = farClipWidthSpace / distanceForFlare;
				positionForFlare = positionForFlare * scalePosToFarClipLimit;
				lightRadius *= scalePosToFarClipLimit;
				distanceForFlare = farClipWidthSpace;
			}
			else if (localForScaleDist < nearClipWidthSpace)
			{
				float scalePosToNearClipLimit = nearClipWidthSpace / distanceForFlare;
				positionForFlare = positionForFlare * scalePosToNearClipLimit;
				lightRadius *= scalePosToNearClipLimit;
				distanceForFlare = nearClipWidthSpace;
			}
			else
			{
				positionForFlare = localForScalePos;
				lightRadius = element.radius.GetSize(control.eyesScale.space) * (1f / control.eyesScale.size);
				distanceForFlare = localForScaleDist;
			}


			// Scale grows in proportion to distance, relative to the QuadDistance reference, so
			// the flare does not shrink on screen as the light gets farther away.
			float flareScaleByCam = distanceForFlare / View.Camera.QuadDistance(1f, 60f);
			float dist40 = View.Camera.QuadDistance(1f, 60f);
			float dist40SizeMult = dist40 * lightRadius;
			// Log10 of distance over reference distance times radius; the close multiplier is 1 at
			// that distance and 0.5 at ten times it.
			float distLogDist40 = Mathf.Log10(distanceForFlare) - Mathf.Log10(dist40SizeMult);
			float flareScaleCloseMult = 1 / (1 + distLogDist40);
			// The element's own maximum view distance is used when it is positive and nearer than
			// the stars' clip distance.
			clipDistance.CopyFrom(element.viewDistanceMax.size > 0 && element.viewDistanceMax < StarsControl.ClipDistanceSpaceZ ? element.viewDistanceMax : StarsControl.ClipDistanceSpaceZ);

			// fade near clip
			var fadeNearClip = element.viewPosition.GetLogSize();
			var fadeFarClip = clipDistance.GetLogSize();
			var fadeFrom = fadeFarClip - 4f;
			// Fades the scale over the last 4 log units before the clip distance: an element 2
			// units below it gets 0.5, and one at or past it gets 0.
			float flareScaleFarClipMult = 1f - Mathf.Clamp01((fadeNearClip - fadeFrom) / (fadeFarClip - fadeFrom));

			var flareScale = control.flareScale * flareScaleBase * flareScaleByCam * flareScaleCloseMult * flareScaleFarClipMult;
			// Full UI occlusion cuts intensity to 35%, since UIOcclusionWeight is 0.65.
			flareIntensity = control.flareOpacity * lightIntensity * Mathf.Lerp(1f, 1f - LensFlaresAddon.UIOcclusionWeight, uiOcclusionPercent);

			// The addon checks activeSelf after this call to decide whether to add the flare to
			// its batch.
			if (flareScale <= 0 || flareIntensity <= 0)
            {
				// Skip this flare
				gameObject.SetActive(false);
				return;
			}

			// Setup flare position and scale
			transform.position = positionForFlare;
			transform.localScale = flareScale * Vector3.one;
			gameObject.layer = viewGroupNearest.layer;
			gameObject.SetActive(true);

			// Tint flare reacting on intensity
			Color tint = flare.GlobalTintColor;

			// Change tint color if it's star	
			if (lightSource.element.body != null && lightSource.element.body.type == Body.BodyType.Star && lightSource.element.body.modelPlanet is ModelStar)
            {
				tint = (lightSource.element.body.modelPlanet as ModelStar).colorFlare;
			}

			// Alpha is rebuilt from intensity each frame, so the tint alpha never builds up across
			// calls.
			flare.GlobalTintColor = new Color(tint.r, tint.g, tint.b, 0.7f * flareIntensity);
		}

		bool CheckOverUI()
        {
			if (screenPointer == null)
			{
				screenPointer = new PointerEventData(EventSystem.current);
			}

			if (screenCasts == null)
			{
				screenCasts = new List<RaycastResult>();
			}

			// Projects the negated transform position through the group's camera; a hit from any
			// raycaster counts as UI overlap.
			screenPointer.position = lightSource.element.viewGroup.camera.WorldToScreenPoint(-lightSource.element.transformPosition);
			EventSystem.current.RaycastAll(screenPointer, screenCasts);
			return screenCasts.Count > 0;
		}

		private MDist clipDistance = new MDist();
	}
}
