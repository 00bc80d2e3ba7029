using UnityEngine;

namespace DrariFen
{
	// Elliptic orbit from mean elements and their daily rates: X = X0 + X1 * d, d days from 2000 Jan 0.0 UT (jd plus jdPlus).
	public class CalcElliptic : Calc
	{
		public override CalcElliptic elliptic
		{
			get
			{
				return this;
			}
		}

		public MDist smAxis = new MDist();
		public float orbitalPeriod;

		public float N0, N1;
		public float i0, i1;
		public float w0, w1;
		public float a0, a1;
		public float e0, e1;
		public float M0, M1;

		public float N, i, w, a, e, M, L, E, v, xx, yy;

		public bool axialMatrixEnabled;
		public Matrix4x4 axialMatrix = Matrix4x4.identity;

		private bool orbitalPlaneFixed;
		private Quaternion orbitalPlane = Quaternion.identity;

		// the plane of the orbit turned from the ecliptic: node, inclination, perihelion
		private static Quaternion GetOrbitalPlane(float N, float i, float w)
		{
			return Quaternion.AngleAxis(-N, Vector3.up) * Quaternion.AngleAxis(-i, Vector3.right) * Quaternion.AngleAxis(-w, Vector3.up);
		}

		// elements without rates keep one plane: it is worked out here once they are set
		public void UpdateOrbitalPlane()
		{
			orbitalPlaneFixed = N1 == 0f && i1 == 0f && w1 == 0f;
			orbitalPlane = GetOrbitalPlane(N0, i0, w0);
		}

		public override void CalcJDPosition(double jd, MSpace position)
		{
			float d = (float)(jd + jdPlus);
			N = Deg.normalize(N0 + N1 * d);
			i = i0 + i1 * d;
			w = Deg.normalize(w0 + w1 * d);
			a = a0 + a1 * d;
			e = e0 + e1 * d;
			M = Deg.normalize(M0 + M1 * d);
			L = Deg.normalize(M + w);

			E = global::CalcElliptic.EccentricAnomaly(M, e);
			xx = a * (Deg.cos(E) - e);
			yy = a * Mathf.Sqrt(1f - e * e) * Deg.sin(E);
			v = Deg.normalize(Deg.atan2(yy, xx));

			// in the orbit's plane x points to the perihelion and z along the motion
			Vector3 vector = (orbitalPlaneFixed ? orbitalPlane : GetOrbitalPlane(N, i, w)) * new Vector3(xx, 0f, yy) * calcMetricsMultiply;
			if (axialMatrixEnabled)
			{
				vector = axialMatrix.MultiplyVector(vector);
			}
			position.SetVectorMetrics(calcMetrics, vector.x, vector.y, vector.z);
			if (overrideCalcJDPosition != null)
			{
				overrideCalcJDPosition(this, jd, position);
			}
		}

		// Kepler's third law: years, AU and solar masses
		public static float CalculateOrbitalPeriodFromDistanceAUAndMass(float smAxisAU, float massRatioParent, float massRatio)
		{
			return Mathf.Sqrt(smAxisAU * smAxisAU * smAxisAU / (massRatioParent + massRatio));
		}

		public static float CalculateDistanceAUFromOrbitalPeriodAndMass(float period, float massRatioParent, float massRatio)
		{
			return Mathf.Pow(period * period * (massRatioParent + massRatio), 1f / 3f);
		}
	}
}
