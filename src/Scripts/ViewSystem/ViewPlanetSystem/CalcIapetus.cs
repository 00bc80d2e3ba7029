using UnityEngine;

// Iapetus, a moon of Saturn: mean orbital elements of the JPL satellite tables (epoch J2000, 2000 Jan 1.5, so jdPlus is -1.5),
// a0 in Saturn's radii (58232 km), the orbit turned by Saturn's axial tilt as CalcIo does with Jupiter's.
public class CalcIapetus : CalcElliptic2
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcIapetus()
	{
		InitAxialMatrix(26.73f, Vector3.right);

		radius     = 734.3f / Kepler.AU;
		radiusRelative = 0.012609905f;
		smAxis     = 3560854 / Kepler.AU;
		axialTilt  = 0;
		orbitalPeriod = 0.2171942f;
		rotationPeriod = 79.330183f;
		
		N0 = 81.105f;
		N1 = 0f;
		
		i0 = 8.298f;
		i1 = 0f;
		
		w0 = 271.606f;
		w1 = 0f;
		
		a0 = 61.149437f;
		a1 = 0f;
		
		e0 = 0.0293f;
		e1 = 0f;
		
		M0 = 201.789f;
		M1 = 4.5379953f;
		
		jdPlus = -1.5f;
	}
	#endregion
}
