/*
 * Viewpoint that reports the ISS altitude, read from the CalcTle component of the view element
 * with id "iss".
 */
using static DrariFen.Model;
using UnityEngine;

//----------------------------------------------------
// VR2 -- VR ViewPoint at ISS.
//----------------------------------------------------
namespace DrariFen.VR {
	public class VRPointISS : VRPoint {
		private CalcTle _calcISS;
		public CalcTle calcISS {
			get {
				// Cached after the first successful search; if no element matches, the value stays
				// null and the search repeats on each access.
				if (_calcISS == null) {
					foreach (Element e in view.elements) {
						if (e.id == "iss") {
							_calcISS = e.GetComponent<CalcTle>();
							break;
						}
					}
				}
				return _calcISS;
			}
		}
		public override void SetPoint() {
			base.SetPoint();
		}
		
		public override string GetText1() {
			return "ISS";
		}
		
		public override string GetText2() {
			// Rounds to one decimal: 408.27 * 10 = 4082.7, which rounds to 4083 and becomes 408.3.
			float alt = Mathf.Round(calcISS.altitude * 10) / 10f;
			return "[Current Position and Time]<br>" + alt + "Km above Earth<br>" + GetDateTextAct();
		}
	}
}
