using UnityEngine;

// Hyperion, a moon of Saturn: mean orbital elements of the JPL satellite tables (epoch J2000, 2000 Jan 1.5, so jdPlus is -1.5),
// a0 in Saturn's radii (58232 km), the orbit turned by Saturn's axial tilt as CalcIo does with Jupiter's.
public class CalcHyperion : CalcElliptic2
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcHyperion()
	{
		InitAxialMatrix(26.73f, Vector3.right);

		radius     = 135.0f / Kepler.AU;
		radiusRelative = 0.002318313f;
		smAxis     = 1500933 / Kepler.AU;
		axialTilt  = 0;
		orbitalPeriod = 0.058252181f;
		rotationPeriod = 13f;
		
		N0 = 263.847f;
		N1 = 0f;
		
		i0 = 0.615f;
		i1 = 0f;
		
		w0 = 303.178f;
		w1 = 0f;
		
		a0 = 25.775055f;
		a1 = 0f;
		
		e0 = 0.0232f;
		e1 = 0f;
		
		M0 = 86.342f;
		M1 = 16.919989f;
		
		jdPlus = -1.5f;
	}
	#endregion
}
