/*
 * Assigns fixed constants for a CalcElliptic2 body, calling InitAxialMatrix first with the
 * arguments CalcDeimos also uses.
 */
using UnityEngine;

public class CalcPhobos : CalcElliptic2
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcPhobos()
	{
		InitAxialMatrix(25.19f, -Vector3.forward);

		radius     = 11f / Kepler.AU;
		radiusRelative = 0.0032484792f;
		smAxis     = 9377.200f / Kepler.AU;
		axialTilt  = 0;
		orbitalPeriod = 0.0008731006f;
		rotationPeriod = 0.3189f;
		
		N0 = 207.784f;
		N1 = 0f;
		
		i0 = 1.075f;
		i1 = 0f;
		
		w0 = 150.057f;
		w1 = 0f;
		
		// 9377.2 / 2.7688856 ≈ 3387, the same divisor as Deimos. Also 360 / 1128.8447 ≈ 0.3189,
		// the rotationPeriod.
		a0 = 2.7688856f;
		a1 = 0f;
		
		e0 = 1.51E-2f;
		e1 = 0f;
		
		M0 = 91.059f;
		M1 = 1128.8447f;
		
		jdPlus = 18262f;
	}
	#endregion
}
