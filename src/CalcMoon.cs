/*
 * Adds a spin rule to a CalcElliptic body: rotation follows the orbital longitude captured during
 * the last SetJD instead of rotationPeriod.
 */
using UnityEngine;

public class CalcMoon : CalcElliptic
{
	/// <summary>
	/// Holds the longitude from the most recent position computed for the current jd. It stays 0
	/// until then.
	/// </summary>
	float orbitalLon     = 0f;

	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"
	
	public CalcMoon()
	{
		radius     = 1737.4f / Kepler.AU;
		radiusRelative = 0.27270412f;
		smAxis     = 379700f / Kepler.AU;
		axialTilt  = 1.5424f;
		orbitalPeriod = 0.07480241f;
		rotationPeriod = 27.321583f;
		radiusScaleX = 1.0004029f;
		radiusScaleY = 0.9991942f;

		N0 = 125.1228f;
		N1 = -0.05295381f;
		
		i0 = 5.1454f;
		i1 = 0;
		
		w0 = 318.0634f;
		w1 = 0.16435732f;
		
		a0 = 60.2666f;
		a1 = 0;
		
		e0 = 0.0549f;
		e1 = 0;
		
		M0 = 115.3654f;
		M1 = 13.064993f;
	}
	
	public override Vector3 CalcJDPosition(double _jd)
	{
		Vector3 pos = base.CalcJDPosition(_jd);
		// SetJD assigns jd before calling this method, so only that call updates orbitalLon.
		// Positions queried for other dates leave it unchanged.
		if(_jd == jd)
		{
			orbitalLon     = _orbital.Lon;
		}

		return pos;
	}
	
	/// <summary>
	/// This ignores _jd and rotationPeriod. SetJD calls it after CalcJDPosition, so it sees the
	/// freshly stored longitude.
	/// </summary>
	public override float CalcJDRotation(double _jd)
	{
		return -orbitalLon;
	}
	
	#endregion
}
