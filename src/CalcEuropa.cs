/*
 * Assigns fixed constants for a CalcElliptic2 body, calling InitAxialMatrix before anything else
 * with the arguments shared by the other Jupiter-distance satellites.
 */
using UnityEngine;

public class CalcEuropa : CalcElliptic2
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcEuropa()
	{
		InitAxialMatrix(3.13f, Vector3.right);

		radius     = 1560.8f / Kepler.AU;
		radiusRelative = 0.022325529f;
		smAxis     = 671100 / Kepler.AU;
		axialTilt  = 0;
		orbitalPeriod = 0.009722656f;
		rotationPeriod = 3.5512f;
		
		N0 = 219.106f;
		N1 = 0f;
		
		i0 = 0.466f;
		i1 = 0f;
		
		w0 = 88.970f;
		w1 = 0f;
		
		// a0 is smAxis in 69911 km units: 671100 / 69911 ≈ 9.5993. Also 360 / 101.374725 ≈ 3.5512,
		// the rotationPeriod.
		a0 = 9.599348f;
		a1 = 0f;
		
		e0 = 9.4E-3f;
		e1 = 0f;
		
		M0 = 81.01601f;
		M1 = 101.374725f;
		
		jdPlus = 1080f;
	}

	#endregion
}
