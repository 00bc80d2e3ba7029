/*
 * Assigns orbit constants with small rate terms for a CalcElliptic body, plus a tilt and a
 * flattened shape.
 */
using UnityEngine;

public class CalcSaturn : CalcElliptic
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcSaturn()
	{
		radius    = 58232f / Kepler.AU;
		// This is the radius in km over CalcSun's 696342 km: 58232 / 696342 ≈ 0.0836.
		radiusRelative = 0.08362558f;
		smAxis    = 9.582017f;
		axialTilt  = 26.73f;
		orbitalPeriod = 29.447498f;
		rotationPeriod = 0.44401f;
		
		// x and z are stretched by 1.035 and y is squashed to 0.934 in GetScaleVectorRadius.
		radiusScaleX = 1.0349636f;
		radiusScaleY = 0.93357605f;
		
		N0      = 113.6634f;
		N1      = 0.000023898f * 1;
		
		i0      = 2.4886f;
		i1      = (-0.00000010810f);
		
		w0      = 339.3939f;
		w1      = 0.0000297661f * 1;
		
		a0      = 9.55475f;
		a1      = 0.00000000f;
		
		e0      = 0.055546f;
		e1      = (-0.000000009499f);
		
		M0      = 316.967f;
		M1      = 0.03344423f;
	}

	#endregion
}
