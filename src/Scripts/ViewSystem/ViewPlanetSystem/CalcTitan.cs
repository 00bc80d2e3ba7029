using UnityEngine;

// Titan, a moon of Saturn: mean orbital elements of the JPL satellite tables (epoch J2000, 2000 Jan 1.5, so jdPlus is -1.5),
// a0 in Saturn's radii (58232 km), the orbit turned by Saturn's axial tilt as CalcIo does with Jupiter's.
public class CalcTitan : CalcElliptic2
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcTitan()
	{
		InitAxialMatrix(26.73f, Vector3.right);

		radius     = 2574.7f / Kepler.AU;
		radiusRelative = 0.044214521f;
		smAxis     = 1221865 / Kepler.AU;
		axialTilt  = 0;
		orbitalPeriod = 0.043656183f;
		rotationPeriod = 15.945421f;
		
		N0 = 28.06f;
		N1 = 0f;
		
		i0 = 0.306f;
		i1 = 0f;
		
		w0 = 180.532f;
		w1 = 0f;
		
		a0 = 20.982707f;
		a1 = 0f;
		
		e0 = 0.0288f;
		e1 = 0f;
		
		M0 = 163.31f;
		M1 = 22.577014f;
		
		jdPlus = -1.5f;
	}
	#endregion
}
