/*
 * Assigns fixed orbit constants for a CalcElliptic body with a very elongated orbit (e0 close to
 * 1) and no spin.
 */
using UnityEngine;

public class CalcHalley : CalcElliptic
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcHalley()
	{
		radius     = 100000f / Kepler.AU;
		
		smAxis     = 15.834145f;
		axialTilt  = 0;
		orbitalPeriod = 75.315895f;
		rotationPeriod = 0f;
		
		N0 = 58.420082f;
		N1 = 0f;
		
		i0 = 162.2627f;
		i1 = 0f;
		
		w0 = 111.33248f;
		w1 = 0f;
		
		a0 = 17.834145f;
		a1 = 0f;
		
		e0 = 0.967143f;
		e1 = 0f;
		
		M0 = 38.384266f;
		// 360 / 0.013086564 ≈ 27509 days, and 27509 / 365.25 ≈ 75.32, matching orbitalPeriod.
		M1 = 0.013086564f;
		
		jdPlus = 2144f;
	}

	#endregion
}
