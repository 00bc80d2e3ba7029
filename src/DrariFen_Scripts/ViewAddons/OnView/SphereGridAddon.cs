using UnityEngine;

namespace DrariFen.ViewAddons.SphereGrid {
	// The view addon of the sky grids: keeps the grid element (azimutal, equatorial, ecliptic and galactic lines)
	// among the view target's childs while the addon is active.
	public class SphereGridAddon : ViewAddon {

		public SphereGridElement gridElement;

		protected override void Register () {
			base.Register ();
			if (!view.target.childs.Contains (gridElement)) {
				view.target.childs.Add (gridElement);
			}
		}

		protected override void Unregister () {
			base.Unregister ();
			view.target.childs.Remove (gridElement);
			gridElement.gameObject.SetActive (false);
		}

	}

}
