using UnityEngine;

// Mimas, a moon of Saturn: mean orbital elements of the JPL satellite tables (epoch J2000, 2000 Jan 1.5, so jdPlus is -1.5),
// a0 in Saturn's radii (58232 km), the orbit turned by Saturn's axial tilt as CalcIo does with Jupiter's.
public class CalcMimas : CalcElliptic2
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcMimas()
	{
		InitAxialMatrix(26.73f, Vector3.right);

		radius     = 198.2f / Kepler.AU;
		radiusRelative = 0.0034036269f;
		smAxis     = 185539 / Kepler.AU;
		axialTilt  = 0;
		orbitalPeriod = 0.0025802108f;
		rotationPeriod = 0.942422f;
		
		N0 = 173.027f;
		N1 = 0f;
		
		i0 = 1.574f;
		i1 = 0f;
		
		w0 = 332.499f;
		w1 = 0f;
		
		a0 = 3.1862035f;
		a1 = 0f;
		
		e0 = 0.0196f;
		e1 = 0f;
		
		M0 = 14.848f;
		M1 = 381.99448f;
		
		jdPlus = -1.5f;
	}
	#endregion
}
