/*
 * Draws a selection box and a hover box around the selected and pointed-at elements. Init builds
 * four quarter outlines once, one computed and three mirrored, and initializes both box elements.
 * Two view hooks run each update. Before attach, the selected and hovered targets are read,
 * invalid ones dropped, a hover equal to the selection cleared, and each box added to or removed
 * from the view's children. After transforms and stats, the same filtering repeats, a box whose
 * target changed is retargeted, and both boxes draw.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;
using DG.Tweening;

namespace DrariFen.ViewAddons.SelectionBox {
	public class SelectionBoxAddon : ViewAddon {

		/// <summary>
		/// Segments per quarter outline; 12 gives 13 points, 7.5 degrees apart.
		/// </summary>
		public int quadLineCount = 12;
		public Vector2 quadHexOffset = new Vector2(0.4f, 0.4f);
		/// <summary>
		/// Index of the circle point where the cornered outline bends; it must index circ and its
		/// point needs a nonzero y, so it stays below quadLineCount.
		/// </summary>
		public int quadCornerKey = 4;
		public Material material;
		public SelectionBoxElement elementSel;
		public SelectionBoxElement elementOver;
		public float lineWidthCirc = 2.5f;
		public float lineWidthHex = 1.5f;
		public float tweenDuration = 0.2f;
		[System.NonSerialized]
		public QuadPoints[] quadPoints;
		/// <summary>
		/// Reused target buffers that both hooks refill from pointer events.
		/// </summary>
		private Element.Target targetSel = new Element.Target();
		private Element.Target targetOver = new Element.Target();

		public override void Init (View _view) {
			// A second call does nothing once initDone is set, so quarters and elements are built
			// once.
			if (initDone)
				return;
			base.Init (_view);
			quadPoints = new QuadPoints[4];
			// Quarter 0 is computed; 1 mirrors it in X, 2 in Y and 3 in both, covering all four
			// quadrants.
			quadPoints [0] = new QuadPoints (quadLineCount, quadCornerKey, quadHexOffset);
			quadPoints [1] = new QuadPoints (quadPoints [0], true, false);
			quadPoints [2] = new QuadPoints (quadPoints [0], false, true);
			quadPoints [3] = new QuadPoints (quadPoints [0], true, true);
			elementSel.Init (this);
			elementOver.Init (this);
		}

		protected override void Register () {
			base.Register ();
			view.onUpdateView_BeforeElementsAttach += BeforeElementsAttach;
			view.onUpdateView_AfterElementTransformsAndStats += AfterElementTransformsAndStats;
		}

		protected override void Unregister () {
			base.Unregister ();
			view.onUpdateView_BeforeElementsAttach -= BeforeElementsAttach;
			view.onUpdateView_AfterElementTransformsAndStats -= AfterElementTransformsAndStats;
			view.target.childs.Remove (elementSel as Element);
			view.target.childs.Remove (elementOver as Element);
			elementSel.gameObject.SetActive (false);
			elementOver.gameObject.SetActive (false);
		}

		private void BeforeElementsAttach () {

			targetSel.CopyFrom (view.pointerEvents.GetElementSel ()); 
			targetOver.CopyFrom (view.pointerEvents.GetElementOver ());
			if (!PointerEvents.IsTargetValidForStats (targetSel))
				targetSel.ClearElement ();
			if (!PointerEvents.IsTargetValidForStats (targetOver))
				targetOver.ClearElement ();
			// A hover on the selected target is dropped, so only the selection box is drawn for
			// it.
			if (targetOver.EqualsCountingWithCreatedGroupChild (targetSel))
				targetOver.ClearElement ();

			if (!targetSel.IsEmpty ()) {
				elementSel.SetTarget (targetSel, 0);
				if (!view.target.childs.Contains (elementSel)) {
					view.target.childs.Add (elementSel);
				}
			} else {
				elementSel.ClearTargetAndDisable ();
				view.target.childs.Remove (elementSel);
			}

			if (!targetOver.IsEmpty ()) {
				elementOver.SetTarget (targetOver, 0);
				if (!view.target.childs.Contains (elementOver)) {
					view.target.childs.Add (elementOver);
				}
			} else {
				elementOver.ClearTargetAndDisable ();
				view.target.childs.Remove (elementOver);
			}

		}

		/// <summary>
		/// Repeats the same filtering; a box whose current target no longer matches is retargeted
		/// and takes its view from the new target's element before its lines are drawn.
		/// </summary>
		private void AfterElementTransformsAndStats () {

			targetSel.CopyFrom (view.pointerEvents.GetElementSel ());
			targetOver.CopyFrom (view.pointerEvents.GetElementOver ()); 
			if (!PointerEvents.IsTargetValidForStats (targetSel))
				targetSel.ClearElement ();
			if (!PointerEvents.IsTargetValidForStats (targetOver))
				targetOver.ClearElement ();
			if (targetOver.EqualsCountingWithCreatedGroupChild (targetSel))
				targetOver.ClearElement ();

			if (!elementSel.target.EqualsCountingWithCreatedGroupChild (targetSel)) {
				elementSel.SetTargetAndViewFromTarget (targetSel, 0);
			}
			elementSel.FinalizeLines ();

			if (!elementOver.target.EqualsCountingWithCreatedGroupChild (targetOver)) {
				elementOver.SetTargetAndViewFromTarget (targetOver, 0);
			}
			elementOver.FinalizeLines ();

		}

		/// <summary>
		/// Point pairs for one quarter: circ and hex have matching indices, so a box can blend
		/// between them point by point.
		/// </summary>
		public class QuadPoints {
			public Vector3[] circ;
			public Vector3[] hex;
			public QuadPoints (int lineCount, int cornerKey, Vector2 hexOffset) {
				int vc = lineCount + 1;
				float angleStep = 90f / lineCount;
				circ = new Vector3[vc];
				hex = new Vector3[vc];
				for (int i = 0; i < vc; ++i) {
					// Up rotated about the back axis, so points run from (0, 1) at index 0 to (1,
					// 0) at the last index.
					circ [i] = Quaternion.AngleAxis (angleStep * i, Vector3.back) * Vector3.up;
				}
				// The corner is circ[cornerKey] pushed onto y = 1; with 12 lines and key 4 that
				// point is (0.5, 0.866), the corner (0.577, 1) and hexVec (0.077, 0.134), about
				// 0.155 long. The start moves right by that length and the end moves by hexVec,
				// then every point shifts by hexOffset.
				var hex0 = circ [0];
				var hex1 = circ [cornerKey];
				var hex2 = circ [hex.Length - 1];
				hex1 *= (1f / hex1.y);
				var hexVec = hex1 - circ [cornerKey];
				hex0.x += hexVec.magnitude;
				hex2 += hexVec;
				// Points before the corner lie on the top edge; points after it lie on the edge
				// from the corner to the shifted end.
				for (int i = 0; i < vc; i++) {
					if (i == 0) {
						hex [i] = hex0;
					} else if (i < cornerKey) {
						hex [i] = Vector3.Lerp (hex0, hex1, i * 1f / cornerKey);
					} else if (i == cornerKey) {
						hex [i] = hex1;
					} else if (i > cornerKey) {
						hex [i] = Vector3.Lerp (hex1, hex2, (i - cornerKey) * 1f / (vc - 1 - cornerKey));
					}
					hex [i].x += hexOffset.x;
					hex [i].y += hexOffset.y;
				}
			}
			public QuadPoints (QuadPoints copyFrom, bool invX, bool invY) {
				circ = new Vector3[copyFrom.circ.Length];
				hex = new Vector3[copyFrom.hex.Length];
				for (int i = 0; i < copyFrom.hex.Length; i++) {
					circ [i] = new Vector3 (copyFrom.circ [i].x * (invX ? -1 : 1), copyFrom.circ [i].y * (invY ? -1 : 1), copyFrom.circ [i].z);
					hex [i] = new Vector3 (copyFrom.hex [i].x * (invX ? -1 : 1), copyFrom.hex [i].y * (invY ? -1 : 1), copyFrom.hex [i].z);
				}
			}
		}

	}

}
