/*
 * A view element that outlines one target with four lines, blending between a rounded outline and
 * a cornered one. The addon calls Init once, then SetTarget before attach, and
 * SetTargetAndViewFromTarget plus FinalizeLines after transforms. FinalizeLines moves hexPercent
 * toward 0 while the pointer is over the target and toward 1 otherwise, sizes the outline to the
 * target's on-screen radius or a model's silhouette, draws the lines, and places a matching screen
 * topic beside the box. ClearTargetAndDisable and OnDisable hide the lines.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;
using DG.Tweening;

namespace DrariFen.ViewAddons.SelectionBox {
	public class SelectionBoxElement : Element {

		public Element.Target target = new Element.Target();
		private SelectionBoxAddon addon;
		private Material material;
		private VectorLine[] lines;
		[System.NonSerialized]
		public float hexPercent = 0;
		/// <summary>
		/// Drawing transform for all four lines; its position and scale set where the outline sits
		/// and how large it is.
		/// </summary>
		private Transform pointsHolder;
		private bool initDone;

		public void Init (SelectionBoxAddon _selection) {
			if (initDone)
				return;
			initDone = true;
			addon = _selection;
			material = new Material (addon.material);
			pointsHolder = new GameObject ("points").transform;
			pointsHolder.SetParent (transform, false);
			lines = new VectorLine[4];
			for (int i = 0; i < 4; ++i) {
				VectorLine line = new VectorLine ("SelLine_" + id + "_" + i, new List<Vector3> (addon.quadLineCount + 1), addon.lineWidthCirc, LineType.Continuous, Joins.Fill);
				line.drawTransform = pointsHolder;
				line.continuousTexture = true;
				line.joins = Joins.Fill;
				line.material = material;
				line.texture = material.mainTexture;
				lines [i] = line;
			}
		}

		public override void AttachAsViewChild (ref List<Element> __elements, ref List<Element> __lightSources, View __view) {
			enableElement = false;
			if (!target.IsEmpty ()) {
				enableElement = true;
				AcquirePositionAndRotationFromTarget (__view);
			}
			base.AttachAsViewChild (ref __elements, ref __lightSources, __view);
		}

		/// <summary>
		/// Only a different target is copied, converted to its group where possible and given the
		/// new hexPercent; the same target keeps its current blend.
		/// </summary>
		public void SetTarget (Element.Target _target, float _hexPercentOnChange) {
			if (!target.EqualsCountingWithCreatedGroupChild (_target)) {
				target.CopyFrom (_target);
				target.ConvertElementToElementGroupIfPossible ();
				hexPercent = _hexPercentOnChange;
			}
		}

		public void SetTargetAndViewFromTarget (
			Element.Target _target,
			float _hexPercent
		) {
			// View and group are cleared first, so they stay null when the target is empty or its
			// element has no view, and FinalizeLines then disables the box.
			if (!target.EqualsCountingWithCreatedGroupChild (_target)) {
				view = null;
				viewGroup = null;
				target.CopyFrom (_target);
				target.ConvertElementToElementGroupIfPossible ();
				hexPercent = _hexPercent;
				if (!target.IsEmpty ()) {
					Element element = target.GetElementOrElementGroup ();
					view = element.view;
					viewGroup = element.viewGroup;
					if (view != null) {
						AcquirePositionAndRotationFromTarget (view);
						// The acquired pose is copied into the view fields and finalized now, so
						// the box is placed in the frame its target changes.
						_viewPosition.CopyFrom (_position);
						_viewRotation = _rotation;
						FinalizeView ();
					}
				}
			}
		}

		private void AcquirePositionAndRotationFromTarget (View __view) {
			if (target.IsEmpty ())
				return;
			__view.target.FindElementViewPositonAndRotation (target, ref _position, ref _rotation, double.NaN);
			target.GetRadius (ref _radius);
		}

		public void FinalizeLines () {
			if (view == null) {
				ClearTargetAndDisable ();
				return;
			}
			// prepare for drawing
			float hexPercentTarget = addon.view.pointerEvents.GetElementOver().EqualsCountingWithCreatedGroupChild(target) ? 0 : 1;
			if (hexPercent != hexPercentTarget) {
				// Steps by deltaTime over tweenDuration per frame and clamps to 0..1; with 0.2
				// seconds at 60 frames per second that is about 0.083 per frame, around 12 frames
				// end to end.
				hexPercent = Mathf.Clamp01(hexPercent + (hexPercentTarget > hexPercent ? 1 : -1) * (Time.deltaTime / addon.tweenDuration));
			}
			/// if its model, then use share of model radius
			bool isModel = false;
			// Only a plain element target whose body has a model planet and a Model or
			// ModelAndParticle display counts as a model.
			if (target.GetTypeValue () == Element.Target.Type.Element) {
				Element element = target.GetElement ();
				if (element.body != null) {
					Body body = element.body;
					isModel = body.modelPlanet != null && (body.displayType == Body.DisplayType.Model || body.displayType == Body.DisplayType.ModelAndParticle);
				}
			}
			/// prepare data
			float lineWidth = Mathf.Lerp (addon.lineWidthCirc, addon.lineWidthHex, hexPercent) * view.lineDPIScreenScale;
			float distance = Mathf.Abs (transform.position.magnitude);
			float size = target.GetRadius (viewGroup.space);
			// World size of the hit area at this distance, plus half the line width in world
			// units, where pixels over screen height times tan times distance gives meters.
			float minSizeOnScreenWithHitArea = (view.hitScreenPercent * view.camera.tan) * distance;
			float lineWidthMeterSize = (lineWidth / Screen.height * view.camera.tan) * distance;
			minSizeOnScreenWithHitArea += lineWidthMeterSize * 0.5f;
			if (isModel && transform.localScale.x > minSizeOnScreenWithHitArea) {
				/// get pos on mesh radius
				Vector3 v3 = transform.worldToLocalMatrix.MultiplyPoint3x4 (Vector3.zero);
				float distanceToSun = v3.magnitude;
				float u = Mathf.Sqrt (distanceToSun * distanceToSun - 1);
				float s_u = u * u / distanceToSun;
				float s = distanceToSun - s_u;
				float hypLength = Mathf.Sqrt (u * u - s_u * s_u);
				Vector3 vPlanetPos = v3.normalized * s;
				/// draw quad on capsule edge
				float scale = hypLength;
				float lineWidthMeterSizeFix = (lineWidth / Screen.height * view.camera.tan) * s_u;
				scale += lineWidthMeterSizeFix * 0.5f;
				pointsHolder.transform.localPosition = vPlanetPos;
				pointsHolder.transform.localScale = Vector3.one * scale;
			} else {
				/// updateSelBox
				transform.localScale = Vector3.one;
				transform.localRotation = Quaternion.identity;
				if (minSizeOnScreenWithHitArea < size && PointerEvents.IsDistanceValidForStats(distance, size)) {
					minSizeOnScreenWithHitArea = size;
				}
				/// draw quad on sphere edge
				pointsHolder.transform.localPosition =  Vector3.zero;
				pointsHolder.transform.localScale = Vector3.one * minSizeOnScreenWithHitArea;
			}
			// Blends from facing the camera toward the holder to facing back along world Z, at
			// most 70 percent at full hexPercent; a holder at the origin uses identity.
			pointsHolder.transform.rotation = Quaternion.Lerp(
				pointsHolder.transform.position == Vector3.zero ? Quaternion.identity : Quaternion.LookRotation(-pointsHolder.transform.position.normalized, Vector3.up),
				Quaternion.LookRotation(Vector3.back, Vector3.up),
				hexPercent * .7f
			);
			/// draw lines
			VectorLine.SetCamera3D(viewGroup.camera);
			for (int i = 0; i < 4; ++i) {
				SelectionBoxAddon.QuadPoints points = addon.quadPoints [i];
				VectorLine line = lines [i];
				for (int p = 0; p < points.circ.Length; ++p) {
					line.points3 [p] = Vector3.Lerp (points.circ [p], points.hex [p], hexPercent);
				}
				line.lineWidth = lineWidth;
				if (!line.active)
					line.active = true;
				if (line.rectTransform != null && !line.rectTransform.gameObject.activeSelf)
					line.rectTransform.gameObject.SetActive(true);
				if (line.layer != gameObject.layer)
					line.layer = gameObject.layer;
				line.Draw3D();
			}
			/// finally, topic
			DrariFen.ViewAddons.ScreenTopics.ElementTopic topic = addon.view.addons.screenTopics.GetTopicFromTarget (target);
			if (topic != null) {
				// init topic if must
				if (!topic.gameObject.activeSelf) {
					topic.gameObject.SetActive(true);
					topic.targetPosition = pointsHolder.transform.position;
					topic.targetDistance = topic.targetPosition.magnitude;
					topic.targetRadius = size;
					topic.UpdatePositionAndScaleFromTarget ();
				}
				// onSelBoxPosAndScaleDone
				Vector3 selPos = pointsHolder.transform.position;
				// The topic's offset from its target is scaled by the box distance over the
				// topic's recorded distance, grown by quadHexOffset.y as the box turns cornered,
				// and pushed out by one line width.
				float selScaleRatio = selPos.magnitude / topic.targetDistance;
				Vector3 distfromTopicToSelection = topic.transform.position - topic.targetPosition;
				distfromTopicToSelection *= selScaleRatio;
				distfromTopicToSelection *= Mathf.Lerp (1, 1 + addon.quadHexOffset.y, hexPercent);
				distfromTopicToSelection += distfromTopicToSelection.normalized * lineWidthMeterSize;
				topic.transform.localScale *= selScaleRatio;
				topic.transform.position = selPos + distfromTopicToSelection;
				topic.gameObject.layer = gameObject.layer;
			}
		}

		protected override void FinalizeView_Transform () {
			base.FinalizeView_Transform ();
			if (target.GetTypeValue () == Element.Target.Type.Element) {
				Element element = target.GetElement ();
				if (element.body != null) {
					// Scale grows by the body's radiusScale for element targets with a body.
					viewTransform.localScale = _transformScale * element.body.calc.radiusScale;
				}
			}
		}

		protected override void FinalizeView_Layer() {
			gameObject.layer = viewGroup.layer;
		}

		public void ClearTargetAndDisable () {
			target.ClearElement ();
			enableElement = false;
			view = null;
			viewGroup = null;
			gameObject.SetActive (false);
			DisableLines ();
		}

		/// <summary>
		/// Resetting hexPercent makes the next shown box start from the rounded outline.
		/// </summary>
		private void OnDisable () {
			DisableLines ();
			hexPercent = 0;
		}

		private void DisableLines () {
			if (lines != null) {
				foreach (VectorLine line in lines) {
					if (line.active)
						line.active = false;
					if (line.rectTransform != null && line.rectTransform.gameObject.activeSelf)
						line.rectTransform.gameObject.SetActive(false);
				}
			}
		}

	}

}
