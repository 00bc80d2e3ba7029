/*
 * Assigns orbit constants with small rate terms for a CalcElliptic body, a tilt past 90 degrees
 * and a negative spin period.
 */
using UnityEngine;

public class CalcUranus : CalcElliptic
{

	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcUranus()
	{
		radius     = 25362f / Kepler.AU;
		radiusRelative = 0.44249424f;
		smAxis     = 19.229412f;
		axialTilt  = 97.77f;
		orbitalPeriod = 84.016846f;
		// The negative period flips the spin sign in CalcJDRotation. Example at _jd = 1: 360 /
		// -0.71833 ≈ -501.16, -501.16 % 360 = -141.16, so the rotation is 141.16.
		rotationPeriod = -0.71833f;
		
		radiusScaleX = 1.0077676f;
		radiusScaleY = 0.9846621f;
		
		N0      = 74.0005f;
		N1      = 0.000013978f * 1;
		
		i0      = 0.7733f;
		i1      = 0.00000001900f;
		
		w0      = 96.6612f;
		w1      = 0.000030565f * 1;
		
		a0      = 19.18171f;
		a1      = -0.00000001550f;
		
		e0      = 0.047318f;
		e1      = 0.00000000745f;
		
		M0      = 142.5905f;
		M1      = 0.011725806f;
	}

	#endregion
}
