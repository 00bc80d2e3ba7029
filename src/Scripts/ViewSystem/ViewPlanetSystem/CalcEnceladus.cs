using UnityEngine;

// Enceladus, a moon of Saturn: mean orbital elements of the JPL satellite tables (epoch J2000, 2000 Jan 1.5, so jdPlus is -1.5),
// a0 in Saturn's radii (58232 km), the orbit turned by Saturn's axial tilt as CalcIo does with Jupiter's.
public class CalcEnceladus : CalcElliptic2
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcEnceladus()
	{
		InitAxialMatrix(26.73f, Vector3.right);

		radius     = 252.1f / Kepler.AU;
		radiusRelative = 0.0043292348f;
		smAxis     = 238042 / Kepler.AU;
		axialTilt  = 0;
		orbitalPeriod = 0.0037514524f;
		rotationPeriod = 1.370218f;
		
		N0 = 342.507f;
		N1 = 0f;
		
		i0 = 0.003f;
		i1 = 0f;
		
		w0 = 0.076f;
		w1 = 0f;
		
		a0 = 4.0878211f;
		a1 = 0f;
		
		e0 = 0f;
		e1 = 0f;
		
		M0 = 199.686f;
		M1 = 262.73192f;
		
		jdPlus = -1.5f;
	}
	#endregion
}
