/*
 * Holds a body's shared orbital state and turns a Julian-day value into a position and a spin
 * rotation. Subclasses supply the position math by overriding CalcJDPosition(double, MSpace), and
 * expose themselves through the elliptic, parabolic, tle or ephemeris properties, which all return
 * null here. SetJD is the entry point: it stores jd, refreshes position only when elliptic,
 * parabolic or ephemeris is non-null, and refreshes rotation only when rotationPeriod is non-zero.
 * The convenience overloads all route through one private scratch MSpace, so calls on the same
 * instance share it.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace DrariFen
{
	public class Calc : MonoBehaviour
	{
		public MDist.MType calcMetrics = MDist.MType.AU;
		public float calcMetricsMultiply = 1f;

		public MDist radius = new MDist();
		public MDist radiusEqatorial = new MDist();
		public MDist radiusPolar = new MDist();
		public Vector3 radiusScale = Vector3.one;

		public float axialTilt;
		public Vector3 axialTiltAxis = Vector3.right;

		public double rotationPeriod;
		public double rotationStart;
		public double jdPlus;

		public MSpace position = new MSpace();
		public Quaternion rotation = Quaternion.identity;

		/// <summary>
		/// NaN marks that no day has been applied yet; ResetJD and Clear return it to this state.
		/// </summary>
		public double jd = double.NaN;

		/// <summary>
		/// Optional hook that the subclasses in this document call at the end of CalcJDPosition
		/// with the computed position, so a caller can adjust it in place.
		/// </summary>
		public Action<Calc, double, MSpace> overrideCalcJDPosition;

		private MSpace tempPosition = new MSpace();

		public virtual CalcElliptic elliptic
		{
			get
			{
				return null;
			}
		}

		public virtual CalcParabolic parabolic
		{
			get
			{
				return null;
			}
		}

		public virtual CalcTle tle
		{
			get
			{
				return null;
			}
		}

		public virtual CalcEphemeris ephemeris
		{
			get
			{
				return null;
			}
		}

		public virtual void SetJD(double jd)
		{
			this.jd = jd;
			// tle is not checked here, so a subclass that exposes only tle does not get its
			// position refreshed by SetJD.
			if (elliptic != null || parabolic != null || ephemeris != null)
			{
				CalcJDPosition(jd, position);
			}
			if (rotationPeriod != 0.0)
			{
				rotation = CalcJDRotation(jd);
			}
		}

		public void ResetJD()
		{
			jd = double.NaN;
		}

		public virtual void CalcJDPosition(double jd, MSpace position)
		{
			Debug.LogError("Requesting Empty JD Position for " + gameObject.name);
		}

		public void CalcJDPosition(double jd, ref Vector3 position, int space)
		{
			CalcJDPosition(jd, tempPosition);
			// The conversion is done on the scratch copy, so the space argument never changes the
			// stored position field.
			tempPosition.ConvertSpace(space);
			position = tempPosition.vector;
		}

		public Vector3 CalcJDPosition(double jd, int space)
		{
			CalcJDPosition(jd, tempPosition);
			tempPosition.ConvertSpace(space);
			return tempPosition.vector;
		}

		public void CalcJDPosition(double jd, ref Vector3 position)
		{
			CalcJDPosition(jd, tempPosition);
			position = tempPosition.vector;
		}

		public Vector3 CalcJDPosition(double jd)
		{
			CalcJDPosition(jd, tempPosition);
			return tempPosition.vector;
		}

		protected virtual float CalcJDRotationBase(double jd)
		{
			if (rotationPeriod == 0.0)
			{
				return 0f;
			}
			// Spin angle in degrees, negated. For example, rotationPeriod 1, rotationStart 0 and
			// jd 2.25 give 810 % 360 = 90, so the result is -90. rotationStart is added after
			// scaling, so it is an angle offset in degrees, not a day offset.
			return -(float)((360.0 * (jd / rotationPeriod) + rotationStart) % 360.0);
		}

		public virtual Quaternion CalcJDRotation(double jd)
		{
			if (rotationPeriod == 0.0)
			{
				return Quaternion.identity;
			}
			// The tilt about axialTiltAxis is multiplied on the left of the spin about the up
			// axis, so the body spins around its own tilted pole. The 270 degree term shifts where
			// the spin starts.
			return Quaternion.AngleAxis(this.axialTilt, this.axialTiltAxis) * Quaternion.AngleAxis(CalcJDRotationBase(jd) + 270f, Vector3.up);
		}

		private void Start()
		{
			// Unity calls Start once before the first frame update, so subclass validation runs at
			// that point rather than at construction.
			ValidateCalc();
		}

		protected virtual void ValidateCalc()
		{
		}
		public virtual bool IsJDAllowed(double jd)
		{
			return true;
		}

		public virtual void CopyFrom(Calc calc)
		{
			calcMetrics = calc.calcMetrics;
			calcMetricsMultiply = calc.calcMetricsMultiply;
			radius.CopyFrom(calc.radius);
			radiusEqatorial.CopyFrom(calc.radiusEqatorial);
			radiusPolar.CopyFrom(calc.radiusPolar);
			radiusScale = calc.radiusScale;
			axialTilt = calc.axialTilt;
			axialTiltAxis = calc.axialTiltAxis;
			rotationPeriod = calc.rotationPeriod;
			rotationStart = calc.rotationStart;
			jdPlus = calc.jdPlus;
			position.CopyFrom(calc.position);
			rotation = calc.rotation;
			jd = calc.jd;
			// The delegate reference is shared, not cloned, so both instances call the same hook.
			overrideCalcJDPosition = calc.overrideCalcJDPosition;
		}

		public virtual void Clear()
		{
			calcMetrics = MDist.MType.AU;
			calcMetricsMultiply = 1f;
			radius.Clear();
			radiusEqatorial.Clear();
			radiusPolar.Clear();
			radiusScale = Vector3.one;
			axialTilt = 0f;
			axialTiltAxis = Vector3.right;
			rotationPeriod = 0.0;
			rotationStart = 0.0;
			jdPlus = 0.0;
			position.Clear();
			rotation = Quaternion.identity;
			jd = double.NaN;
			overrideCalcJDPosition = null;
		}
	}
}
