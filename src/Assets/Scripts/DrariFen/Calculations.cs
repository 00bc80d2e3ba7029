/*
 * Finds a nearest distance minimum in time and a mean orbital distance by sampling positions from
 * a Calc at chosen day values. Both methods write into the same four static MSpace buffers, so
 * each call overwrites the samples left by any earlier call. The minimum search steps from a start
 * day toward shrinking distance and halves its step whenever the next sample is farther away. The
 * mean distance averages two samples taken half a period apart.
 */
using UnityEngine;

namespace DrariFen {
	public class Calculations {

		static MSpace pos_act = new MSpace ();
		static MSpace pos_prev = new MSpace ();
		static MSpace pos_next = new MSpace ();
		static MSpace pos_new = new MSpace ();

		public static double CalculateNearestPerihelion (Calc calc, double jd = double.NaN, int precisionLoops = 20,
		                                                 bool breakOnJDMin = true)
		{
			// Parabolic calcs return their stored tp directly, with no search.
			if (calc.parabolic != null) {
				return calc.parabolic.tp;
			} else if (calc.elliptic == null) {
				Debug.LogError ("error: wrong calc type");
				return double.NaN;
			}

			if (calc.elliptic.orbitalPeriod == 0f) {
				Debug.LogError ("error: orbital period is zero");
				return double.NaN;
			}

			// Falls back first to calc.jd, then to 0.
			if (double.IsNaN (jd))
				jd = calc.jd;
			if (double.IsNaN (jd))
				jd = 0;

			// Period is in years, e.g. 1 gives 365.25 days, a first step of 36.525 days and dJD of
			// about 0.0365.
			float orbitalPeriodInDays = calc.elliptic.orbitalPeriod * 365.25f;

			//interval start values
			float intervalJD = orbitalPeriodInDays * 0.1f;
			float DeltaJD = 0f;

			//numerical differentiation step (should be smaller than the interval)
			float dJD = intervalJD * 0.001f;

			//get init values
			calc.CalcJDPosition (jd, pos_act);
			calc.CalcJDPosition (jd + DeltaJD - dJD, pos_prev);
			calc.CalcJDPosition (jd + DeltaJD + dJD, pos_next);
			// If distance grows forward in time, the search steps backward (-1), otherwise
			// forward.
			float orientation = (pos_prev.size < pos_next.size) ? -1 : 1;
			calc.CalcJDPosition (jd + DeltaJD + orientation * intervalJD, pos_new);
			for (int i = 0; i < precisionLoops; i++) {
				// A farther sample means the step overshot, so it is halved; with breakOnJDMin the
				// search stops once the step falls below dJD.
				if (pos_act.size < pos_new.size) {
					intervalJD *= 0.5f;
					if (breakOnJDMin && intervalJD < dJD)
						break;
				} else {
					//proceed to the new position
					DeltaJD += orientation * intervalJD;
					calc.CalcJDPosition (jd + DeltaJD, pos_act);
					calc.CalcJDPosition (jd + DeltaJD - dJD, pos_prev);
					calc.CalcJDPosition (jd + DeltaJD + dJD, pos_next);
					orientation = (pos_prev.size < pos_next.size) ? -1 : 1;
				}
				calc.CalcJDPosition (jd + DeltaJD + orientation * intervalJD, pos_new);
			}

			double newJd = jd + DeltaJD;
			int offset = 0;
			if (Mathf.Abs (DeltaJD) > orbitalPeriodInDays * 0.5f) {
				offset = Mathf.RoundToInt (DeltaJD / orbitalPeriodInDays);
				jd = jd - offset * orbitalPeriodInDays;
			}
			return newJd;
		}

		public static void CalculateMeanOrbitalDistance (Calc calc, ref MDist dist, double jd = double.NaN)
		{
			if (calc.elliptic == null) {
				Debug.LogError ("error: wrong calc type");
				return;
			}

			if (calc.elliptic.orbitalPeriod == 0f) {
				Debug.LogError ("error: orbital period is zero");
				return;
			}

			if (double.IsNaN (jd))
				jd = calc.jd;
			if (double.IsNaN (jd))
				jd = 0;

			if (double.IsNaN (jd)) {
				Debug.LogError ("error: jd is NaN");
				return;
			}

			float orbitalPeriodInDays = calc.elliptic.orbitalPeriod * 365.25f;

			// The override is cleared for the two samples and restored afterward.
			var overrideCalcJDPosition = calc.overrideCalcJDPosition;
			calc.overrideCalcJDPosition = null;
			calc.CalcJDPosition (jd, pos_act);
			calc.CalcJDPosition (jd + orbitalPeriodInDays * 0.5f, pos_next); //180 deg rotation
			calc.overrideCalcJDPosition = overrideCalcJDPosition;

			dist.space = pos_act.space;
			// Averages the current distance and the distance half a period later, the second
			// measured in the first sample's space.
			dist.size = (pos_act.size + pos_next.GetSize (pos_act.space)) / 2f;
		}

	}
}
