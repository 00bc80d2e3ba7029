using UnityEngine;

// Triton, a moon of Neptune: mean orbital elements of the JPL satellite tables (epoch J2000, 2000 Jan 1.5, so jdPlus is -1.5),
// a0 in Neptune's radii (24622 km), the orbit turned by Neptune's axial tilt as CalcIo does with Jupiter's.
// The argument of periapsis and the mean anomaly at epoch are not in that table for Triton: they start at 0.
public class CalcTriton : CalcElliptic2
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcTriton()
	{
		InitAxialMatrix(28.32f, Vector3.right);

		radius     = 1353.4f / Kepler.AU;
		radiusRelative = 0.054967103f;
		smAxis     = 354759 / Kepler.AU;
		axialTilt  = 0;
		orbitalPeriod = 0.016089949f;
		rotationPeriod = 5.876854f;
		
		N0 = 177.608f;
		N1 = 0f;
		
		i0 = 156.865f;
		i1 = 0f;
		
		w0 = 0.0f;
		w1 = 0f;
		
		a0 = 14.408212f;
		a1 = 0f;
		
		e0 = 0f;
		e1 = 0f;
		
		M0 = 0.0f;
		M1 = 61.257265f;
		
		jdPlus = -1.5f;
	}
	#endregion
}
