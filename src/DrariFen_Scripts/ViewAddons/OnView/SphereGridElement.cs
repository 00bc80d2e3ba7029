/*
 * Groups four sphere-grid line sets into one view element that is on only while some set is in
 * use. Before attaching, the element is enabled if any set's type is not None; on each position
 * update it stays enabled only while some set's GameObject is active. When the view finalizes,
 * each set is rotated and redrawn before the base transform step, and every set is moved to the
 * view group's layer.
 */
using UnityEngine;
using DG.Tweening;

namespace DrariFen.ViewAddons.SphereGrid {
	public class SphereGridElement : Element {

		public SphereGridLines linesAzimutal;
		public SphereGridLines linesEquatorial;
		public SphereGridLines linesEcliptic;
		public SphereGridLines linesGalactic;

		public override void BeforeAttachToViewIncludingChilds (View view) {
			enableElement = 
				linesAzimutal.type != SphereGridLines.Type.None ||
				linesEquatorial.type != SphereGridLines.Type.None || 
				linesEcliptic.type != SphereGridLines.Type.None ||
				linesGalactic.type != SphereGridLines.Type.None 
				;
			base.BeforeAttachToViewIncludingChilds (view);
		}

		public override void UpdatePositionRotationAndRadius (View __view) {
			enabled =
				linesAzimutal.isActiveAndEnabled ||
				linesEquatorial.isActiveAndEnabled ||
				linesEcliptic.isActiveAndEnabled ||
				linesGalactic.isActiveAndEnabled
				;
			base.UpdatePositionRotationAndRadius (__view);
		}
			
		protected override void FinalizeView_Transform() {
			linesAzimutal.FinalizeAndDraw (view);
			linesEquatorial.FinalizeAndDraw (view);
			linesEcliptic.FinalizeAndDraw (view);
			linesGalactic.FinalizeAndDraw (view);
			base.FinalizeView_Transform ();
		}

		protected override void FinalizeView_Layer() {
			gameObject.layer = viewGroup.layer;
			linesAzimutal.SetLayer (viewGroup.layer);
			linesEquatorial.SetLayer (viewGroup.layer);
			linesEcliptic.SetLayer (viewGroup.layer);
			linesGalactic.SetLayer (viewGroup.layer);
		}

	}

}
