/*
 * Assigns fixed orbit and size constants for a CalcElliptic body. Every term ending in 1 is zero
 * except M1, and 360 / 0.15291457 ≈ 2354 days, about the 6.448 orbitalPeriod in 365.25-day years.
 */
using UnityEngine;

public class Calc67P : CalcElliptic
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public Calc67P()
	{
		radius     = 2f / Kepler.AU;
		
		smAxis     = 3.4634063f;
		axialTilt  = 0;
		orbitalPeriod = 6.448f;
		rotationPeriod = 0f;
		
		N0 = 50.160065f;
		N1 = 0f;

		i0 = 7.0418324f;
		i1 = 0f;
		
		w0 = 12.7635355f;
		w1 = 0f;
		
		a0 = 3.4634063f;
		a1 = 0f;

		e0 = 0.64113164f;
		e1 = 0f;
		
		M0 = 268.10385f;
		M1 = 0.15291457f;

		jdPlus = -5102f;
	}

	#endregion
}
