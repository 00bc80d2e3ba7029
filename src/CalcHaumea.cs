/*
 * Assigns orbit constants for a CalcElliptic body and makes its shape non-spherical through
 * radiusScaleX and radiusScaleY, measured against a mean radius.
 */
using UnityEngine;

public class CalcHaumea : CalcElliptic
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcHaumea()
	{
		// This value is the mean of the three listed values: (744.5 + 750 + 742.5) / 3.
		float regularRadius = 745.6667f;		// 744.5f, 750.f, 742.5f

		radius     = regularRadius / Kepler.AU;
		radiusRelative = 0.0008903671f;
		
		smAxis     = 43.20978f;
		axialTilt  = 0f;
		orbitalPeriod = 283.28f;
		rotationPeriod = 0.163f;
		
		// The scale factors are 869.5 / 745.6667 ≈ 1.166 and 498 / 745.6667 ≈ 0.668.
		// GetScaleVectorRadius therefore yields 869.5 km on x and z and 498 km on y, all converted
		// to AU.
		radiusScaleX = 869.5f / regularRadius;
		radiusScaleY = 498f / regularRadius;

		N0 = 122.08037f;
		N1 = 0f;

		i0 = 28.221334f;
		i1 = 0f;
		
		w0 = 239.0239f;
		w1 = 0f;
		
		a0 = 43.20978f;
		a1 = 0f;

		e0 = 0.19297756f;
		e1 = 0f;
		
		M0 = 201.87665f;
		M1 = 0.003470012f;
	}
	

	#endregion
}
