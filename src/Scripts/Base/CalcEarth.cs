/*
 * Computes Earth's position and daily spin from orbital elements that vary linearly with the day,
 * solving Kepler's equation in degrees with Newton steps. CalcJDPosition and CalcJDRotationBase
 * both overwrite the shared w, M and L fields. CalcJDPosition and CalcJDRotation both set
 * axialTilt as a value that decreases linearly with jd.
 */
using UnityEngine;

namespace DrariFen
{
	public class CalcEarth : CalcElliptic
	{
		protected override float CalcJDRotationBase(double jd)
		{
			float num = (float)jd;
			this.w = Deg.normalize(w0 + this.w1 * num);
			this.M = Deg.normalize(this.M0 + this.M1 * num);
			this.L = Deg.normalize(this.M + this.w);
			// The fractional day adds one full turn per day; a fraction of 0.25, for example, adds
			// 90 degrees to L before normalizing.
			double num2 = jd - System.Math.Floor(jd);
			return -Deg.normalize((float)((double)this.L + num2 * 360.0));
		}

		public override Quaternion CalcJDRotation(double jd)
		{
			float num = (float)jd;
			this.axialTilt = 23.4393f - 3.563E-07f * num;
			return Quaternion.AngleAxis(this.axialTilt, this.axialTiltAxis) * Quaternion.AngleAxis(this.CalcJDRotationBase(jd) + 270f, Vector3.up);
		}

		public override void CalcJDPosition(double jd, MSpace position)
		{
			float num = (float)jd;
			this.axialTilt = 23.4393f - 3.563E-07f * num;
			this.w = Deg.normalize(this.w0 + this.w1 * num);
			this.e = Deg.normalize(this.e0 + this.e1 * num);
			this.M = Deg.normalize(this.M0 + this.M1 * num);
			this.L = Deg.normalize(this.M + this.w);
			this.eq(0.001f);
			this.xx = Deg.cos(this.E) - this.e;
			this.yy = Mathf.Sqrt(1f - this.e * this.e) * Deg.sin(this.E);
			this.v = Deg.normalize(Deg.atan2(this.yy, this.xx));
			// Latitude is fixed at 0. The distance is the length of the (xx, yy) vector in the
			// orbit plane.
			position.SetLatLonMetrics(this.calcMetrics, 0f, this.calcMetricsMultiply * Deg.normalize(this.v + this.w + 180f) - 90f, this.calcMetricsMultiply * Mathf.Sqrt(this.xx * this.xx + this.yy * this.yy));
			position.UpdateFromSphere();
			if (this.overrideCalcJDPosition != null)
			{
				this.overrideCalcJDPosition(this, jd, position);
			}
		}

		private void eq(float tolerance = 0.001f)
		{
			this.eq0();
			// Repeats Newton steps until one changes E by no more than tolerance degrees. The loop
			// body is empty because eq1 does the work.
			while (this.eq1() > tolerance)
			{
			}
		}

		private void eq0()
		{
			// 57.29578 converts the radian-sized e·sin M term into degrees, giving a starting E
			// close to M when e is small.
			this.E = this.M + 57.29578f * this.e * Deg.sin(this.M) * (1f + this.e * Deg.cos(this.M));
		}

		private float eq1()
		{
			float num = this.E;
			this.E -= (num - 57.29578f * this.e * Deg.sin(num) - this.M) / (1f - this.e * Deg.cos(num));
			return Mathf.Abs(Deg.dif(this.E, num));
		}
	}
}
