/*
 * Viewpoint at a lunar landing site; its first text is "Apollo11 Lander" and its second shows the
 * fixed landing time in UTC.
 */
using UnityEngine;
using static DrariFen.Model;
//----------------------------------------------------
// VR2 -- VR ViewPoint at Apollo11 Lunar Landing.
//----------------------------------------------------
namespace DrariFen.VR {
	public class VRPointApollo11 : VRPoint {
		System.DateTime landingDate = new System.DateTime(1969, 7, 20, 20, 18, 0, 0, System.DateTimeKind.Utc);
		public override void SetPoint() {
			base.SetPoint();
		}

		/// <summary>
		/// Stores the landing time as the Julian date that base SetPoint applies, so call it before
		/// SetPoint.
		/// </summary>
		public void InitRealDate() {
			jd = Date.CalcJDDateFromDate(landingDate);
		}
		
		public override string GetText1() {
			return "Apollo11 Lander";
		}
		
		public override string GetText2() {
			return "[Site and Time of Landing]<br>Mare Tranquilitatis, Moon<br>" + GetDateTextUTC(landingDate);
		}
	}
}
