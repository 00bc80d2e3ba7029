/*
 * Assigns fixed orbit, size and spin constants for a CalcElliptic body whose only non-zero rate
 * term is M1.
 */
using UnityEngine;

public class CalcMakemake : CalcElliptic
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcMakemake()
	{
		radius     = 715f / Kepler.AU;
		// This is the radius in km over CalcSun's 696342 km: 715 / 696342 ≈ 0.0010268.
		radiusRelative = 0.0010267943f;
		
		smAxis     = 45.575424f;
		axialTilt  = 0f;
		orbitalPeriod = 309.88f;
		rotationPeriod = 0.32379165f;
		
		N0 = 79.607666f;
		N1 = 0f;

		i0 = 28.997688f;
		i1 = 0f;
		
		w0 = 295.57147f;
		w1 = 0f;
		
		a0 = 45.575424f;
		a1 = 0f;

		e0 = 0.15756534f;
		e1 = 0f;
		
		M0 = 149.55511f;
		M1 = 0.003203377f;
	}
	

	#endregion
}
