using UnityEngine;

// Oberon, a moon of Uranus: mean orbital elements of the JPL satellite tables (epoch J2000, 2000 Jan 1.5, so jdPlus is -1.5),
// a0 in Uranus's radii (25362 km), the orbit turned by Uranus's axial tilt as CalcIo does with Jupiter's.
public class CalcOberon : CalcElliptic2
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcOberon()
	{
		InitAxialMatrix(97.77f, Vector3.right);

		radius     = 761.4f / Kepler.AU;
		radiusRelative = 0.030021292f;
		smAxis     = 583500 / Kepler.AU;
		axialTilt  = 0;
		orbitalPeriod = 0.036860339f;
		rotationPeriod = 13.463239f;
		
		N0 = 279.771f;
		N1 = 0f;
		
		i0 = 0.068f;
		i1 = 0f;
		
		w0 = 104.4f;
		w1 = 0f;
		
		a0 = 23.006861f;
		a1 = 0f;
		
		e0 = 0.0014f;
		e1 = 0f;
		
		M0 = 283.088f;
		M1 = 26.739479f;
		
		jdPlus = -1.5f;
	}
	#endregion
}
