using UnityEngine;

// Rhea, a moon of Saturn: mean orbital elements of the JPL satellite tables (epoch J2000, 2000 Jan 1.5, so jdPlus is -1.5),
// a0 in Saturn's radii (58232 km), the orbit turned by Saturn's axial tilt as CalcIo does with Jupiter's.
public class CalcRhea : CalcElliptic2
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcRhea()
	{
		InitAxialMatrix(26.73f, Vector3.right);

		radius     = 763.5f / Kepler.AU;
		radiusRelative = 0.013111348f;
		smAxis     = 527068 / Kepler.AU;
		axialTilt  = 0;
		orbitalPeriod = 0.012368241f;
		rotationPeriod = 4.5175f;
		
		N0 = 351.042f;
		N1 = 0f;
		
		i0 = 0.333f;
		i1 = 0f;
		
		w0 = 241.619f;
		w1 = 0f;
		
		a0 = 9.0511746f;
		a1 = 0f;
		
		e0 = 0.0002f;
		e1 = 0f;
		
		M0 = 179.781f;
		M1 = 79.690094f;
		
		jdPlus = -1.5f;
	}
	#endregion
}
