/*
 * Assigns orbit constants with small rate terms for a CalcElliptic body that keeps the default
 * uniform scale.
 */
using UnityEngine;

public class CalcVenus : CalcElliptic
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcVenus()
	{
		radius     = 6051.8f / Kepler.AU;
		radiusRelative = 0.105586566f;
		smAxis     = 0.723327f;
		// A tilt near 180 degrees turns the body almost upside down, so its positive spin appears
		// reversed.
		axialTilt  = 177.3f;
		orbitalPeriod = 0.61519724f;
		rotationPeriod = 243.018f;

		N0      = 76.6799f;
		N1      = 0.000024659f * 1;
		
		i0      = 3.3946f;
		i1      = 0.00000002750f;
		
		w0      = 54.8910f;
		w1      = 0.0000138374f * 1;
		
		a0      = 0.723330f;
		a1      = 0.0000000000f;
		
		e0      = 0.006773f;
		e1      = -0.000000001302f;
		
		M0      = 48.0052f;
		M1      = 1.6021302f;
	}


	#endregion
}
