/*
 * Assigns fixed constants for a CalcElliptic2 body, calling InitAxialMatrix first with 3.13 and
 * Vector3.right, as the other satellites in this group do.
 */
using UnityEngine;

public class CalcGanymede : CalcElliptic2
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcGanymede()
	{
		InitAxialMatrix(3.13f, Vector3.right);

		radius     = 2631.2f / Kepler.AU;
		radiusRelative = 0.03763642f;
		smAxis     = 1070400 / Kepler.AU;
		axialTilt  = 0;
		orbitalPeriod = 0.019588228f;
		rotationPeriod = 7.1546f;
		
		N0 = 63.552f;
		N1 = 0f;
		
		i0 = 0.177f;
		i1 = 0f;
		
		w0 = 192.417f;
		w1 = 0f;
		
		// 1070400 / 69911 ≈ 15.3109 gives a0. Also 360 / 50.317608 ≈ 7.1546, which equals
		// rotationPeriod.
		a0 = 15.310895f;
		a1 = 0f;
		
		e0 = 1.3E-3f;
		e1 = 0f;
		
		M0 = 274.540f;
		M1 = 50.317608f;
		
		jdPlus = 1080f;
	}
	#endregion
}
