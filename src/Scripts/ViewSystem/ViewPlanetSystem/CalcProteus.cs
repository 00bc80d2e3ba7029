using UnityEngine;

// Proteus, a moon of Neptune: mean orbital elements of the JPL satellite tables (epoch J2000, 2000 Jan 1.5, so jdPlus is -1.5),
// a0 in Neptune's radii (24622 km), the orbit turned by Neptune's axial tilt as CalcIo does with Jupiter's.
// The argument of periapsis and the mean anomaly at epoch are not in that table for Proteus: they start at 0.
public class CalcProteus : CalcElliptic2
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcProteus()
	{
		InitAxialMatrix(28.32f, Vector3.right);

		radius     = 210.0f / Kepler.AU;
		radiusRelative = 0.0085289578f;
		smAxis     = 117647 / Kepler.AU;
		axialTilt  = 0;
		orbitalPeriod = 0.003072731f;
		rotationPeriod = 1.122315f;
		
		N0 = 0.0f;
		N1 = 0f;
		
		i0 = 0.524f;
		i1 = 0f;
		
		w0 = 0.0f;
		w1 = 0f;
		
		a0 = 4.7781253f;
		a1 = 0f;
		
		e0 = 0.0005f;
		e1 = 0f;
		
		M0 = 0.0f;
		M1 = 320.76556f;
		
		jdPlus = -1.5f;
	}
	#endregion
}
