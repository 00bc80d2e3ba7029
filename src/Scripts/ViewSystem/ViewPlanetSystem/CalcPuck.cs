using UnityEngine;

// Puck, a moon of Uranus: mean orbital elements of the JPL satellite tables (epoch J2000, 2000 Jan 1.5, so jdPlus is -1.5),
// a0 in Uranus's radii (25362 km), the orbit turned by Uranus's axial tilt as CalcIo does with Jupiter's.
// The argument of periapsis and the mean anomaly at epoch are not in that table for Puck: they start at 0.
public class CalcPuck : CalcElliptic2
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcPuck()
	{
		InitAxialMatrix(97.77f, Vector3.right);

		radius     = 81.0f / Kepler.AU;
		radiusRelative = 0.0031937544f;
		smAxis     = 86004 / Kepler.AU;
		axialTilt  = 0;
		orbitalPeriod = 0.0020857851f;
		rotationPeriod = 0.761833f;
		
		N0 = 0.0f;
		N1 = 0f;
		
		i0 = 0.319f;
		i1 = 0f;
		
		w0 = 0.0f;
		w1 = 0f;
		
		a0 = 3.3910575f;
		a1 = 0f;
		
		e0 = 0.0001f;
		e1 = 0f;
		
		M0 = 0.0f;
		M1 = 472.54451f;
		
		jdPlus = -1.5f;
	}
	#endregion
}
