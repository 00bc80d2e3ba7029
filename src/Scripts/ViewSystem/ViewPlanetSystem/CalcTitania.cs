using UnityEngine;

// Titania, a moon of Uranus: mean orbital elements of the JPL satellite tables (epoch J2000, 2000 Jan 1.5, so jdPlus is -1.5),
// a0 in Uranus's radii (25362 km), the orbit turned by Uranus's axial tilt as CalcIo does with Jupiter's.
public class CalcTitania : CalcElliptic2
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcTitania()
	{
		InitAxialMatrix(97.77f, Vector3.right);

		radius     = 788.9f / Kepler.AU;
		radiusRelative = 0.031105591f;
		smAxis     = 436300 / Kepler.AU;
		axialTilt  = 0;
		orbitalPeriod = 0.023835379f;
		rotationPeriod = 8.705872f;
		
		N0 = 99.771f;
		N1 = 0f;
		
		i0 = 0.079f;
		i1 = 0f;
		
		w0 = 284.4f;
		w1 = 0f;
		
		a0 = 17.202902f;
		a1 = 0f;
		
		e0 = 0.0011f;
		e1 = 0f;
		
		M0 = 24.614f;
		M1 = 41.351401f;
		
		jdPlus = -1.5f;
	}
	#endregion
}
