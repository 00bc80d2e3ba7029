/*
 * Night sky viewpoint whose SetPoint is empty, so none of the base placement runs; its second text
 * shows the current location on one line and the current date.
 */
using UnityEngine;
using static DrariFen.Model;

//----------------------------------------------------
// VR3 -- VR ViewPoint at Earth Center.
//----------------------------------------------------
namespace DrariFen.VR {
	public class VRPointNightSky : VRPoint {
		public override void SetPoint() {
		}
		
		public override string GetText1() {
			return "Night Sky";
		}
		
		public override string GetText2() {
			return "[Current Location and Time]<br>" + GetLocationTextActLine1() + "<br>" + GetDateTextAct();
		}
	}
}
