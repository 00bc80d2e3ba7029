using UnityEngine;

// Ariel, a moon of Uranus: mean orbital elements of the JPL satellite tables (epoch J2000, 2000 Jan 1.5, so jdPlus is -1.5),
// a0 in Uranus's radii (25362 km), the orbit turned by Uranus's axial tilt as CalcIo does with Jupiter's.
public class CalcAriel : CalcElliptic2
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcAriel()
	{
		InitAxialMatrix(97.77f, Vector3.right);

		radius     = 578.9f / Kepler.AU;
		radiusRelative = 0.022825487f;
		smAxis     = 190900 / Kepler.AU;
		axialTilt  = 0;
		orbitalPeriod = 0.0069004216f;
		rotationPeriod = 2.520379f;
		
		N0 = 22.394f;
		N1 = 0f;
		
		i0 = 0.041f;
		i1 = 0f;
		
		w0 = 115.349f;
		w1 = 0f;
		
		a0 = 7.5270089f;
		a1 = 0f;
		
		e0 = 0.0012f;
		e1 = 0f;
		
		M0 = 39.481f;
		M1 = 142.83566f;
		
		jdPlus = -1.5f;
	}
	#endregion
}
