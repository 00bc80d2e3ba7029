using UnityEngine;

// Umbriel, a moon of Uranus: mean orbital elements of the JPL satellite tables (epoch J2000, 2000 Jan 1.5, so jdPlus is -1.5),
// a0 in Uranus's radii (25362 km), the orbit turned by Uranus's axial tilt as CalcIo does with Jupiter's.
public class CalcUmbriel : CalcElliptic2
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcUmbriel()
	{
		InitAxialMatrix(97.77f, Vector3.right);

		radius     = 584.7f / Kepler.AU;
		radiusRelative = 0.023054176f;
		smAxis     = 266000 / Kepler.AU;
		axialTilt  = 0;
		orbitalPeriod = 0.011346138f;
		rotationPeriod = 4.144177f;
		
		N0 = 33.485f;
		N1 = 0f;
		
		i0 = 0.128f;
		i1 = 0f;
		
		w0 = 84.709f;
		w1 = 0f;
		
		a0 = 10.488132f;
		a1 = 0f;
		
		e0 = 0.0039f;
		e1 = 0f;
		
		M0 = 12.469f;
		M1 = 86.868876f;
		
		jdPlus = -1.5f;
	}
	#endregion
}
