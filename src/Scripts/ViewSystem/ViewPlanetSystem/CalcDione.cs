using UnityEngine;

// Dione, a moon of Saturn: mean orbital elements of the JPL satellite tables (epoch J2000, 2000 Jan 1.5, so jdPlus is -1.5),
// a0 in Saturn's radii (58232 km), the orbit turned by Saturn's axial tilt as CalcIo does with Jupiter's.
public class CalcDione : CalcElliptic2
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcDione()
	{
		InitAxialMatrix(26.73f, Vector3.right);

		radius     = 561.4f / Kepler.AU;
		radiusRelative = 0.0096407474f;
		smAxis     = 377415 / Kepler.AU;
		axialTilt  = 0;
		orbitalPeriod = 0.0074932649f;
		rotationPeriod = 2.736915f;
		
		N0 = 290.415f;
		N1 = 0f;
		
		i0 = 0.028f;
		i1 = 0f;
		
		w0 = 284.315f;
		w1 = 0f;
		
		a0 = 6.4812303f;
		a1 = 0f;
		
		e0 = 0.0022f;
		e1 = 0f;
		
		M0 = 322.232f;
		M1 = 131.53496f;
		
		jdPlus = -1.5f;
	}
	#endregion
}
