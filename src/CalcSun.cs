/*
 * Sets only constants; the inherited CalcJDPosition keeps the body at the origin, and
 * radiusRelative of 1 makes it the reference size.
 */
using UnityEngine;

public class CalcSun : CalcOrbital
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcSun() {

		radius     = 696342f / Kepler.AU;
		radiusRelative = 1f;
		smAxis     = 1.0000026f;
		axialTilt  = 7.25f;
		orbitalPeriod = 1.0000174f;
		rotationPeriod = 25.05f;
	}
	
	#endregion
}
