/*
 * Positions a body by looking up a table of day keys (jds) and matching vectors. Between two keys
 * it interpolates linearly, and before the first key it holds the first vector. Past the last key
 * it holds the last vector, or, when enableFutureJD is set, extrapolates along the final segment.
 * FindJDKeys does the lookup by binary search and needs jds sorted ascending and the same length
 * as vectors; ValidateCalc checks the lengths at Start.
 */
using UnityEngine;

namespace DrariFen
{
	public class CalcEphemeris : Calc
	{
        public override CalcEphemeris ephemeris
        {
			get
            {
				return this;
            }
        }

		/// <summary>
		/// Parallel to vectors: index i of each array describes the same sample.
		/// </summary>
		public double[] jds;
		public Vector3[] vectors;

		public string parentBodyID;

		public MDist furthestDist = new MDist();

		public bool enableFutureJD = true;

		public double launchDateJD = double.NaN;

		public override void CalcJDPosition(double jd, MSpace position)
		{
			if (jd < jds[0])
			{
				Vector3 vector = vectors[0];
				position.SetVectorMetrics(calcMetrics, vector.x, vector.y, vector.z);
			}
			else
			{
				int key;
				int key2;
				FindJDKeys(jd, out key, out key2);
				if (key2 == -1)
				{
					Vector3 vector2 = vectors[key];
					if (this.enableFutureJD && key == jds.Length - 1)
					{
						// This equals (jd - last) / (last - previous). With keys 10 and 20 and jd
						// 25, it is 15/10 - 1 = 0.5, so the result moves half a segment beyond the
						// last vector.
						var diffFactor = (float)(jd - jds[jds.Length - 2]) / (float)(jds[jds.Length - 1] - jds[jds.Length - 2]) - 1f;
						vector2 = vectors[vectors.Length - 1] + (vectors[vectors.Length - 1] - vectors[vectors.Length - 2]) * diffFactor;
					}
					position.SetVectorMetrics(calcMetrics, vector2.x, vector2.y, vector2.z);
				}
				else
				{
					double num = jds[key];
					double num2 = jds[key2];
					Vector3 vector3 = vectors[key];
					Vector3 vector4 = vectors[key2];
					// Example: keys 10 and 20 with jd 15 give t = 0.5, the midpoint of the two
					// vectors.
					Vector3 vector5 = Vector3.Lerp(vector3, vector4, (float)((jd - num) / (num2 - num)));
					position.SetVectorMetrics(calcMetrics, vector5.x, vector5.y, vector5.z);
				}
			}
			if (overrideCalcJDPosition != null)
			{
				overrideCalcJDPosition(this, jd, position);
			}
		}

		private void FindJDKeys(double jd, out int key0, out int key1)
		{
			FindJDKeys(jds, jd, out key0, out key1);
		}

		public static void FindJDKeys(double[] jds, double jd, out int key0, out int key1)
		{
			// key1 stays -1 when jd falls exactly on a key or outside the range
			key0 = -1;
			key1 = -1;

			if (jd <= jds[0])
			{
				key0 = 0;
				return;
			}
			if (jd >= jds[jds.Length - 1])
			{
				key0 = jds.Length - 1;
				return;
			}

			key0 = 0;
			key1 = jds.Length - 1;
			// Keeps jds[key0] < jd <= jds[key1]. For example, keys {0,10,20,30} with jd 15 narrow
			// from (0,3) to (1,3) to (1,2).
			while (key1 - key0 > 1)
			{
				int mid = (key1 + key0) / 2;
				if (jd <= jds[mid])
				{
					key1 = mid;
				}
				else
				{
					key0 = mid;
				}
			}
			if (jds[key0] == jd)
			{
				key1 = -1;
				return;
			}
			else if (jds[key1] == jd)
			{
				// An exact hit on the upper key collapses to that single key, so the caller
				// returns its vector without interpolating.
				key0 = key1;
				key1 = -1;
				return;
			}
		}

		public override bool IsJDAllowed(double jd)
		{
			// jd is allowed when no launch day is set or jd is on or after it, and, unless future
			// days are enabled, jd does not go past the last key.
			return (double.IsNaN(this.launchDateJD) || jd >= this.launchDateJD) && (this.enableFutureJD || jd <= this.jds[this.jds.Length - 1]);
		}

		protected override void ValidateCalc()
		{
			if (this.jds == null || this.jds.Length < 2)
			{
				Debug.LogError("CalcEphemeris is missing jds");
			}
			if (this.vectors == null || this.vectors.Length < 2)
			{
				Debug.LogError("CalcEphemeris is missing vectors");
			}
			if (this.jds != null && this.vectors != null && this.jds.Length != this.vectors.Length)
			{
				Debug.LogError("CalcEphemeris has different length of jds and vectors");
			}
			base.ValidateCalc();
		}

		public override void CopyFrom(Calc calc)
		{
			base.CopyFrom(calc);
			if (calc.ephemeris != null)
			{
				CalcEphemeris calcEphemeris = calc.ephemeris as CalcEphemeris;
				if (calcEphemeris.jds != null)
				{
					// The existing array is reused when the lengths match. Copying element by
					// element means the source's array is never shared.
					if (this.jds == null || this.jds.Length != calcEphemeris.jds.Length)
					{
						jds = new double[calcEphemeris.jds.Length];
					}
					for (int i = 0; i < calcEphemeris.jds.Length; i++)
					{
						jds[i] = calcEphemeris.jds[i];
					}
				}
				else
				{
					jds = null;
				}
				if (calcEphemeris.vectors != null)
				{
					if (this.vectors == null || this.vectors.Length != calcEphemeris.vectors.Length)
					{
						vectors = new Vector3[calcEphemeris.vectors.Length];
					}
					for (int j = 0; j < calcEphemeris.vectors.Length; j++)
					{
						vectors[j] = calcEphemeris.vectors[j];
					}
				}
				else
				{
					vectors = null;
				}
				furthestDist.CopyFrom(calcEphemeris.furthestDist);
				parentBodyID = calcEphemeris.parentBodyID;
				enableFutureJD = calcEphemeris.enableFutureJD;
				launchDateJD = calcEphemeris.launchDateJD;
			}
		}

		public override void Clear()
		{
			base.Clear();
			jds = null;
			vectors = null;
			furthestDist.Clear();
			parentBodyID = "";
			enableFutureJD = true;
			launchDateJD = double.NaN;
		}
	}
}
