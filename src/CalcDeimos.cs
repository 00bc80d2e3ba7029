/*
 * Assigns fixed constants for a CalcElliptic2 body. It calls InitAxialMatrix first, with the same
 * 25.19 and -Vector3.forward arguments that CalcPhobos passes.
 */
using UnityEngine;

public class CalcDeimos : CalcElliptic2
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcDeimos()
	{
		InitAxialMatrix(25.19f, -Vector3.forward);

		radius     = 6.2f / Kepler.AU;
		radiusRelative = 0.001830961f;
		smAxis     = 23463.200f / Kepler.AU;
		axialTilt  = 0;
		orbitalPeriod = 0.0034562629f;
		rotationPeriod = 1.2624f;
		
		N0 = 24.525f;
		N1 = 0f;
		
		i0 = 1.788f;
		i1 = 0f;
		
		w0 = 260.729f;
		w1 = 0f;
		
		// a0 is smAxis in units of about 3387 km: 23463.2 / 3387 ≈ 6.93. Also 360 / 285.16187 ≈
		// 1.2624, the rotationPeriod.
		a0 = 6.9275293f;
		a1 = 0f;
		
		e0 = 2.0E-4f;
		e1 = 0f;
		
		M0 = 85.32901f;
		M1 = 285.16187f;
		
		jdPlus = 18262f;
	}

	#endregion
}
