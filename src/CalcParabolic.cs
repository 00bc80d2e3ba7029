/*
 * Places a comet on a near-parabolic orbit. Subclasses set e, q, i, N, w and tp, then call
 * UpdateJDAvailables and updateKEQ. CalcJDPosition solves Barker's equation for the true anomaly,
 * corrects it by a series in (1 - e) / (1 + e), and rotates the point into place by w, i and N.
 */
using UnityEngine;
using System;

public class CalcParabolic : CalcOrbital
{
	//Time of perihelion passage(TP) - the date on which the comet is nearest to the sun

	//--------------------------------------
	//##### public vars #####
	//--------------------------------------
	
	#region "public vars"
	
	[NonSerialized]
	public float e;		// Eccentricity
	
	[NonSerialized]
	public float q;		// Perihelion distance(AU)
	
	[NonSerialized]
	public float i;		//Inclination (deg)
	
	[NonSerialized]
	public float N;		//Long. of the ascending node (deg)
	
	[NonSerialized]
	public float w;		//Argument of perihelion (deg)
	
	[NonSerialized]
	public float v;		//True Anomaly (deg)
	
	[NonSerialized]
	public float r;
	
	[NonSerialized]
	public float tp;		//TIME OF Perifocus
	
	/// <summary>
	/// k is the multiplier in keq below.
	/// </summary>
	public const float k = 0.0172021f;

	public float keq;
	
	/// <summary>
	/// These bounds clamp the dates CalcJDPosition accepts; the defaults leave the date unclamped.
	/// </summary>
	public float jd_min = float.MinValue;
	public float jd_max = float.MaxValue;

	public float jd_available_min = float.MinValue;
	public float jd_available_max = float.MaxValue;

	/// <summary>
	/// tp is stored minus this value, so dates passed to CalcJDPosition must use the same offset.
	/// </summary>
	public static float TPM = 2451543.5f;
	
	#endregion

	/// <summary>
	/// The window is tp ± 1461 days (4 × 365.25), clipped to jd_min and jd_max. Call it after tp,
	/// and any jd_max, are set.
	/// </summary>
	public void UpdateJDAvailables() {

		jd_available_min = tp - 1461f;
		jd_available_max = tp + 1461f;

		if(jd_available_min < jd_min) jd_available_min = jd_min;
		if(jd_available_max > jd_max) jd_available_max = jd_max;
	}

	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"
	
	public CalcParabolic()
	{

	}
	
	/// <summary>
	/// Call this after e and q are set, since q³ is in the denominator and a zero q would divide by
	/// zero.
	/// </summary>
	public void updateKEQ()
	{
		keq  = k * Mathf.Sqrt( (1f + e) / (q * q * q) );
	}
	
	public override Vector3 CalcJDPosition(double _jd)
	{
		// Clamping here means any date outside the bounds returns the position at the nearest
		// bound.
		if(_jd < jd_min) _jd = jd_min;
		if(_jd > jd_max) _jd = jd_max;

        // d is the number of days from perihelion; it is negative before perihelion.
        float d = (float)_jd - tp;
		
		float g, n, b, y, r1, z, m, q;
		
		// Y = sqrt(1 + W0²) always exceeds |W0|, so Y - W0 stays positive.
		float W0 = 0.75f * d * keq;
		float Y = Mathf.Sqrt(1 + (W0 * W0));
		// This is the real root of x³ + 3x = 2·W0 by Cardano's formula. Example: at d = 0, W0 = 0
		// and Y = 1, so x = 0, giving v = 0 and r = q.
		float x = cbrt(Y + W0) - cbrt(Y - W0);
		// b1 is 0 when e = 1, so the correction term inside tansh vanishes and tansh equals x. For
		// e > 1 it is negative.
		float b1 = (1f - e) / (1f + e);
		
		float x2 = x * x;
		float x4 = x2 * x2;
		
		float f1 = 2.0f/3.0f   + 2.0f/5.0f  * x2;
		float f2 = 7.0f/5.0f   + (33.0f/35.0f * x2) + (37.0f/175.0f * x4);
		float f3 = x2 * (432.0f/175.0f + (956.0f/1125.0f * x2) + (4.0f/75.0f * x4));
		
		float p = x2 / (1 + x2);
		float y2 = b1 * p * p;
		
		float tansh = x * ( 1f + ( b1 * p * ( f1 + f2*y2 + f3*y2*y2)));
		
		v = 2 * Deg.atan(tansh);
		
		// r = q(1 + t²) / (1 + b1·t²) with t = tan(v/2). With b1 = 0 this reduces to q /
		// cos²(v/2). It reads the field q, not the local q.
		r = this.q * (1f + tansh*tansh) / (1f + tansh*tansh*b1);
		v = Deg.normalize(v);
		
		float v_w = v + w;
		
		n = Deg.sin( v_w );
		g = Deg.cos( v_w );
		
		y  = Deg.sin(N);
		r1 = Deg.cos(N);
		
		z = Deg.sin(i);
		m = Deg.cos(i);
		
		// The orbit-plane point is rotated by w, i and N. The out-of-plane component goes to y, so
		// Unity's y axis is the normal of the reference plane.
		_orbital.V.x = r * ( r1 * g - y * n * m );
		_orbital.V.z = r * ( y  * g + r1 * n * m );
		
		_orbital.V.y = r * n * z;
		
		_orbital.UpdateFromRec();

		// The override changes only the returned value; _orbital.V keeps the computed position.
		if (OverridePosition != null) {

			return OverridePosition(_orbital.V, this);
		} else {

			return _orbital.V;
		}
	}
	
	/// <summary>
	/// Gives a real cube root for either sign, since Log needs a positive argument. Example:
	/// cbrt(-8) = -exp(ln 8 / 3) = -2. Zero is returned directly.
	/// </summary>
	private float cbrt(float x) {
		
		if (x > 0.0f) {
			
			return Mathf.Exp( Mathf.Log(x) / 3.0f );

		} else if (x < 0.0f) {
			
			return -1 * cbrt(-x);

		} else {
			
			return 0.0f;
		}
	}
	
	#endregion
}
