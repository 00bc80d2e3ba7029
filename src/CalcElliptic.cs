using UnityEngine;

// Elliptic orbit from mean elements and their daily rates: X = X0 + X1 * d, d days from 2000 Jan 0.0 UT
// (jd plus jdPlus). Distances come in units of the semi-major axis a0 (AU, or the parent's radii for a moon).
public class CalcElliptic : CalcOrbital
{
	public float N0, N1;	// Long. of the ascending node (deg)
	public float i0, i1;	// Inclination (deg)
	public float w0, w1;	// Argument of perihelion (deg)
	public float a0, a1;	// Semi-major axis
	public float e0, e1;	// Eccentricity
	public float M0, M1;	// Mean anomaly (deg)

	public override Vector3 CalcJDPosition(double _jd)
	{
		float d = (float)(_jd + jdPlus);

		float N = Deg.normalize(N0 + N1 * d);
		float i = i0 + i1 * d;
		float w = Deg.normalize(w0 + w1 * d);
		float a = a0 + a1 * d;
		float e = e0 + e1 * d;
		float M = Deg.normalize(M0 + M1 * d);

		float E = EccentricAnomaly(M, e);

		float xv = a * (Deg.cos(E) - e);
		float yv = a * Mathf.Sqrt(1f - e * e) * Deg.sin(E);
		float v = Deg.atan2(yv, xv);
		float r = Mathf.Sqrt(xv * xv + yv * yv);

		float sinN = Deg.sin(N), cosN = Deg.cos(N);
		float sinVW = Deg.sin(v + w), cosVW = Deg.cos(v + w);
		float cosI = Deg.cos(i);

		_orbital.V = ToParent(new Vector3(
			r * (cosN * cosVW - sinN * sinVW * cosI),
			r * sinVW * Deg.sin(i),
			r * (sinN * cosVW + cosN * sinVW * cosI)));
		_orbital.UpdateFromRec();

		if (OverridePosition != null) {
			return OverridePosition(_orbital.V, this);
		} else {
			return _orbital.V;
		}
	}

	// Kepler's equation M = E - e sin E solved for E by Newton's method (degrees)
	public static float EccentricAnomaly(float M, float e)
	{
		float E = M + Mathf.Rad2Deg * e * Deg.sin(M) * (1f + e * Deg.cos(M));
		for (int k = 0; k < 50; k++)
		{
			float dE = (E - Mathf.Rad2Deg * e * Deg.sin(E) - M) / (1f - e * Deg.cos(E));
			E -= dE;
			if (Mathf.Abs(dE) < 0.0001f) break;
		}
		return E;
	}

	protected virtual Vector3 ToParent(Vector3 _v)
	{
		return _v;
	}
}
