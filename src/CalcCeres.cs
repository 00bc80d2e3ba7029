/*
 * Assigns fixed orbit, size and spin constants for a CalcElliptic body, with M1 as its only
 * non-zero rate term.
 */
using UnityEngine;

public class CalcCeres : CalcElliptic
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcCeres()
	{
		radius     = 487f / Kepler.AU;
		// This is the radius in km over CalcSun's 696342 km: 487 / 696342 ≈ 0.000699369.
		radiusRelative = 0.000699369f;
		
		smAxis     = 2.7664943f;
		axialTilt  = 3f;
		orbitalPeriod = 4.60397f;
		rotationPeriod = 0.3781f;
		
		N0 = 80.49437f;
		N1 = 0;

		i0 = 10.583359f;
		i1 = 0;
		
		w0 = 73.92277f;
		w1 = 0;
		
		a0 = 2.7664943f;
		a1 = 0;

		e0 = 0.0783751f;
		e1 = 0;
		
		M0 = 6.0696406f;
		M1 = 0.21419503f;
	}
	

	#endregion
}
