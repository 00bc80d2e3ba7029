/*
 * Assigns fixed constants for a CalcElliptic2 body, calling InitAxialMatrix first with the
 * arguments the other 3.13-tilt satellites use.
 */
using UnityEngine;

public class CalcIo : CalcElliptic2
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcIo()
	{
		InitAxialMatrix(3.13f, Vector3.right);

		radius     = 1821.5f / Kepler.AU;
		radiusRelative = 0.026054556f;
		smAxis     = 421800 / Kepler.AU;
		axialTilt  = 0;
		orbitalPeriod = 0.0048435316f;
		rotationPeriod = 1.7691f;
		
		N0 = 43.977f;
		N1 = 0f;
		
		i0 = 0.036f;
		i1 = 0f;
		
		w0 = 84.129f;
		w1 = 0f;
		
		// 421800 / 69911 ≈ 6.0334 gives a0, and 1821.5 / 69911 gives radiusRelative. Also 360 /
		// 203.48895 ≈ 1.7691, which is rotationPeriod.
		a0 = 6.0333853f;
		a1 = 0f;
		
		e0 = 4.1E-3f;
		e1 = 0f;
		
		M0 = 132.021f;
		M1 = 203.48895f;
		
		jdPlus = 1080f;
	}
	#endregion
}
