/*
 * Assigns fixed orbit constants for a CalcElliptic body, with M1 as the only non-zero rate term
 * and no spin.
 */
using UnityEngine;

public class CalcLinear209p : CalcElliptic
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcLinear209p()
	{
		radius     = 0.5f / Kepler.AU;
		
		smAxis     = 2.9379148f;
		axialTilt  = 0;
		orbitalPeriod = 5.0870357f;
		rotationPeriod = 0f;
		
		N0 = 62.8246f;
		N1 = 0f;
		
		i0 = 21.243406f;
		i1 = 0f;
		
		w0 = 152.39346f;
		w1 = 0f;
		
		a0 = 2.9611235f;
		a1 = 0f;
		
		e0 = 0.6726046f;
		e1 = 0f;
		
		M0 = 3.4189696f;
		// 360 / 0.19342798 ≈ 1861 days, and 1861 / 365.25 ≈ 5.10, close to orbitalPeriod.
		M1 = 0.19342798f;
		
		jdPlus = -5258f;
	}

	#endregion
}
