/*
 * Assigns fixed orbit, size and spin constants for a CalcElliptic body, with M1 as the only
 * non-zero rate term.
 */
using UnityEngine;

public class CalcEris : CalcElliptic
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcEris()
	{
		radius     = 1163f / Kepler.AU;
		// This is the radius in km over CalcSun's 696342 km: 1163 / 696342 ≈ 0.00167.
		radiusRelative = 0.0016701564f;
		
		smAxis     = 67.738106f;
		axialTilt  = 0;
		orbitalPeriod = 560.23f;
		rotationPeriod = 1.0791667f;
		
		N0 = 35.887035f;
		N1 = 0;

		i0 = 44.154915f;
		i1 = 0;
		
		w0 = 151.55875f;
		w1 = 0;
		
		a0 = 67.738106f;
		a1 = 0;

		e0 = 0.43980214f;
		e1 = 0;
		
		M0 = 198.01932f;
		M1 = 0.001767887f;
	}
	

	#endregion
}
