using UnityEngine;

// Tethys, a moon of Saturn: mean orbital elements of the JPL satellite tables (epoch J2000, 2000 Jan 1.5, so jdPlus is -1.5),
// a0 in Saturn's radii (58232 km), the orbit turned by Saturn's axial tilt as CalcIo does with Jupiter's.
public class CalcTethys : CalcElliptic2
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcTethys()
	{
		InitAxialMatrix(26.73f, Vector3.right);

		radius     = 531.0f / Kepler.AU;
		radiusRelative = 0.0091186976f;
		smAxis     = 294672 / Kepler.AU;
		axialTilt  = 0;
		orbitalPeriod = 0.0051685202f;
		rotationPeriod = 1.887802f;
		
		N0 = 259.842f;
		N1 = 0f;
		
		i0 = 1.091f;
		i1 = 0f;
		
		w0 = 45.202f;
		w1 = 0f;
		
		a0 = 5.0603105f;
		a1 = 0f;
		
		e0 = 0.0001f;
		e1 = 0f;
		
		M0 = 243.367f;
		M1 = 190.69797f;
		
		jdPlus = -1.5f;
	}
	#endregion
}
