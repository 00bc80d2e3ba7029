using UnityEngine;

namespace DrariFen
{
	// Near-parabolic orbit (comets) from perihelion elements: eccentricity e, perihelion distance q (AU), inclination i,
	// node N, argument of perihelion w (deg) and tp, the time of perihelion on the jd scale of the calc (jd plus jdPlus).
	// Positions are good within jd_available_min ~ jd_available_max (four years around the perihelion, within jd_min ~ jd_max).
	public class CalcParabolic : Calc
	{
		public override CalcParabolic parabolic
		{
			get
			{
				return this;
			}
		}

		public const float k = 0.0172021f; // Gaussian gravitational constant

		public float e, q, i, N, w;
		public float tp;
		public float keq;

		public float jd_min = float.MinValue;
		public float jd_max = float.MaxValue;

		public float jd_available_min = float.MinValue;
		public float jd_available_max = float.MaxValue;

		public float v, r;

		public void UpdateJDAvailables()
		{
			jd_available_min = tp - 1461f;
			jd_available_max = tp + 1461f;
			if (jd_available_min < jd_min) jd_available_min = jd_min;
			if (jd_available_max > jd_max) jd_available_max = jd_max;
		}

		// positions are given within the available dates only
		public override bool IsJDAllowed(double jd)
		{
			double d = jd + jdPlus;
			return d >= jd_available_min && d <= jd_available_max;
		}

		public void UpdateKEQ()
		{
			keq = k * Mathf.Sqrt((1f + e) / (q * q * q));
		}

		public override void CalcJDPosition(double jd, MSpace position)
		{
			float d = (float)(jd + jdPlus);
			if (d < jd_min) d = jd_min;
			if (d > jd_max) d = jd_max;
			d -= tp;
			if (keq == 0f) UpdateKEQ();

			// Barker's equation with the near-parabolic correction series
			float W0 = 0.75f * d * keq;
			float Y = Mathf.Sqrt(1f + W0 * W0);
			float x = Cbrt(Y + W0) - Cbrt(Y - W0);
			float b1 = (1f - e) / (1f + e);
			float x2 = x * x;
			float x4 = x2 * x2;
			float f1 = 2f / 3f + 2f / 5f * x2;
			float f2 = 7f / 5f + 33f / 35f * x2 + 37f / 175f * x4;
			float f3 = x2 * (432f / 175f + 956f / 1125f * x2 + 4f / 75f * x4);
			float p = x2 / (1f + x2);
			float y2 = b1 * p * p;
			float tansh = x * (1f + b1 * p * (f1 + f2 * y2 + f3 * y2 * y2));

			v = Deg.normalize(2f * Deg.atan(tansh));
			r = q * (1f + tansh * tansh) / (1f + tansh * tansh * b1);

			float sinVW = Deg.sin(v + w), cosVW = Deg.cos(v + w);
			float sinN = Deg.sin(N), cosN = Deg.cos(N);
			float sinI = Deg.sin(i), cosI = Deg.cos(i);

			// ecliptic x, z; y towards the ecliptic north
			Vector3 vector = new Vector3(
				r * (cosN * cosVW - sinN * sinVW * cosI),
				r * sinVW * sinI,
				r * (sinN * cosVW + cosN * sinVW * cosI)) * calcMetricsMultiply;
			position.SetVectorMetrics(calcMetrics, vector.x, vector.y, vector.z);
			if (overrideCalcJDPosition != null)
			{
				overrideCalcJDPosition(this, jd, position);
			}
		}

		private static float Cbrt(float x)
		{
			if (x > 0f) return Mathf.Exp(Mathf.Log(x) / 3f);
			if (x < 0f) return -Cbrt(-x);
			return 0f;
		}
	}
}
