using UnityEngine;

// Miranda, a moon of Uranus: mean orbital elements of the JPL satellite tables (epoch J2000, 2000 Jan 1.5, so jdPlus is -1.5),
// a0 in Uranus's radii (25362 km), the orbit turned by Uranus's axial tilt as CalcIo does with Jupiter's.
public class CalcMiranda : CalcElliptic2
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcMiranda()
	{
		InitAxialMatrix(97.77f, Vector3.right);

		radius     = 235.8f / Kepler.AU;
		radiusRelative = 0.009297374f;
		smAxis     = 129900 / Kepler.AU;
		axialTilt  = 0;
		orbitalPeriod = 0.0038698946f;
		rotationPeriod = 1.413479f;
		
		N0 = 326.438f;
		N1 = 0f;
		
		i0 = 4.338f;
		i1 = 0f;
		
		w0 = 68.312f;
		w1 = 0f;
		
		a0 = 5.1218358f;
		a1 = 0f;
		
		e0 = 0.0013f;
		e1 = 0f;
		
		M0 = 311.33f;
		M1 = 254.69073f;
		
		jdPlus = -1.5f;
	}
	#endregion
}
