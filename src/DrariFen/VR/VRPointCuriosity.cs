/*
 * Viewpoint at a Mars landing site; its first text is "Curiosity Rover" and its second shows the
 * fixed landing time in UTC.
 */
using UnityEngine;
using static DrariFen.Model;
//----------------------------------------------------
// VR2 -- VR ViewPoint at Curiosity Rover Landing.
//----------------------------------------------------
namespace DrariFen.VR {
	public class VRPointCuriosity : VRPoint {
		System.DateTime landingDate = new System.DateTime(2012, 8, 6, 5, 17, 0, 0, System.DateTimeKind.Utc);
		/// <summary>
		/// Converts the landing time into jd, which base SetPoint then passes to the engine date.
		/// </summary>
		public void InitRealDate() {
			jd = Date.CalcJDDateFromDate(landingDate);
		}

		public override void SetPoint() {
			base.SetPoint();
		}
		
		public override string GetText1() {
			return "Curiosity Rover";
		}
		
		public override string GetText2() {
			return "[Site and Time of Landing]<br>Gale Crater, Mars<br>" + GetDateTextUTC(landingDate);
		}
	}
}
