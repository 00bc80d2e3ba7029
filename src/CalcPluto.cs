/*
 * Positions this body with a periodic series instead of orbital elements. CalcJDPosition evaluates
 * longitude, latitude and distance as sums of sines and cosines of two angles that grow linearly
 * with the date. It then converts them through _orbital and passes the result through the optional
 * override.
 */
using UnityEngine;

public class CalcPluto : CalcOrbital
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcPluto()
	{
		radius     = 1187f / Kepler.AU;
		radiusRelative = 0.0017046222f;
		smAxis     = 39.264f;
		axialTilt  = 119.591f;
		orbitalPeriod = 247.68f;
		rotationPeriod = 6.3872f;
	}

	public override Vector3 CalcJDPosition(double _jd) {

		// The date is cast to float, so the series uses single precision.
		float d = (float) _jd;

		// Both angles are in degrees and advance linearly with d. At d = 0, SJ = 50.03 and PJ =
		// 238.95, and higher terms use multiples of PJ.
		float SJ = 50.03f + 0.033459652f * d;
		float PJ = 238.95f + 0.003968789f * d;

		_orbital.Lon = 238.9508f + 0.00400703f * d
			- 19.799f * Deg.sin(PJ) + 19.848f * Deg.cos(PJ) 
			+ 0.897f * Deg.sin(2 * PJ) - 4.956f * Deg.cos(2 * PJ)
			+ 0.610f * Deg.sin(3 * PJ) + 1.211f * Deg.cos(3 * PJ)
			- 0.341f * Deg.sin(4 * PJ) - 0.190f * Deg.cos(4 * PJ)
			+ 0.128f * Deg.sin(5 * PJ) - 0.034f * Deg.cos(5 * PJ)
			- 0.038f * Deg.sin(6 * PJ) + 0.031f * Deg.cos(6 * PJ)
			+ 0.020f * Deg.sin(SJ - PJ) - 0.010f * Deg.cos(SJ - PJ);

		_orbital.Lat = -3.9082f
			- 5.453f * Deg.sin(PJ)
			- 14.975f * Deg.cos(PJ)
			+ 3.527f * Deg.sin(2 * PJ)
			+ 1.673f * Deg.cos(2 * PJ)
			- 1.051f * Deg.sin(3 * PJ)
			+ 0.328f * Deg.cos(3 * PJ)
			+ 0.179f * Deg.sin(4 * PJ)
			- 0.292f * Deg.cos(4 * PJ)
			+ 0.019f * Deg.sin(5 * PJ)
			+ 0.100f * Deg.cos(5 * PJ)
			- 0.031f * Deg.sin(6 * PJ)
			- 0.026f * Deg.cos(6 * PJ)
			+ 0.011f * Deg.cos(SJ - PJ);

		// At d = 0 this gives R ≈ 40.72 - 5.72 - 3.56 - 1.04 + 0.01 - 0.01 - 0.14 ≈ 30.26.
		_orbital.R = 40.72f + 6.68f * Deg.sin(PJ) + 6.90f * Deg.cos(PJ)
			- 1.18f * Deg.sin(2 * PJ) - 0.03f * Deg.cos(2 * PJ) + 0.15f * Deg.sin(3 * PJ)
			- 0.14f * Deg.cos(3 * PJ);

		// Lon, Lat and R must all be assigned before this call, since V is read right after it.
		_orbital.UpdateFromSph();

		if (OverridePosition != null) {
			
			return OverridePosition(_orbital.V, this);
		} else {
			
			return _orbital.V;
		}
	}
	
	#endregion
}
