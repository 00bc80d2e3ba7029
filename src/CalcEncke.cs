/*
 * Assigns fixed orbit constants for a CalcElliptic body whose only non-zero rate term is M1. No
 * radiusRelative is set.
 */
using UnityEngine;

public class CalcEncke : CalcElliptic
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcEncke()
	{
		radius     = 4.8f / Kepler.AU;
		
		smAxis     = 2.2147298f;
		axialTilt  = 0;
		orbitalPeriod = 3.2960162f;
		rotationPeriod = 0f;
		
		N0 = 334.57346f;
		N1 = 0f;
		
		i0 = 11.778945f;
		i1 = 0f;
		
		w0 = 186.53535f;
		w1 = 0f;
		
		a0 = 2.2147298f;
		a1 = 0f;

		e0 = 0.84823155f;
		e1 = 0f;

		M0 = 348.728f;
		// 360 / 0.29903564 ≈ 1203.9 days, and 1203.9 / 365.25 ≈ 3.296, matching orbitalPeriod.
		M1 = 0.29903564f;
		
		jdPlus = -5036f;
	}
	
	#endregion
}
