/*
 * Fills each comet's CometDatesList component with notable dates: first a fixed set of
 * hand-entered events, then perihelion dates computed from each comet's orbit. CreateDates clears
 * the existing lists, adds the fixed entries and then calls CreatePerihelionDates. That method
 * only fills perihelion types that are still missing, so a hand-entered perihelion takes
 * precedence over a computed one. Both CreateDate overloads end in the DateTime version, which
 * attaches a CometDatesList the first time a comet needs one; the Julian-date overload converts
 * through DateControl first.
 */
using System;
using UnityEngine;

/*
 * Dates must be in UTC.
 */
public class CometDatesCreator : MonoBehaviour {

	/// <summary>
	/// Adds the CometDatesList component on first use so callers never need to check for it.
	/// Entries are appended without deduplication, so two calls with the same type give two
	/// entries.
	/// </summary>
	void CreateDate(SolarBody comet, CometDatesList.Date.Type type, DateTime utc) {
		var dates = comet.gameObject.GetComponent<CometDatesList>();

		if (dates == null) {
			dates = comet.gameObject.AddComponent<CometDatesList>();
		}

        dates.dates.Add(new CometDatesList.Date(type, utc));
	}

	/// <summary>
	/// Converts the Julian date to a DateTime through DateControl and stores it like any other
	/// date.
	/// </summary>
	void CreateDate(SolarBody comet, CometDatesList.Date.Type type, double jd) {
		CreateDate(comet, type, DateControl.CalcDateFromJDDate(jd));
	}

	/// <summary>
	/// Empties the lists in place rather than removing the components, so comets that already had
	/// dates keep an empty CometDatesList.
	/// </summary>
	public void ClearDates() {
		foreach (var comet in Control.A.solarSystem.Comets) {
			var dates = comet.gameObject.GetComponent<CometDatesList>();

			if (dates != null) {
				dates.dates.Clear();
			}
		}
	}

	public void CreateDates() {
		// Clearing first stops repeated calls from piling up duplicates, because CreateDate only
		// appends.
		ClearDates();

		// C/2012 S1 (ISON)
		CreateDate(Control.A.solarSystem.CometISON, 
			CometDatesList.Date.Type.Discovery, 
			new DateTime(2012, 09, 21, 0, 0, 0, DateTimeKind.Utc));

		// AddDays with a fraction sets the time of day; for example, 0.5 would give noon UTC.
		CreateDate(Control.A.solarSystem.CometISON, 
			CometDatesList.Date.Type.Perihelion, 
			new DateTime(2013, 11, 28, 0, 0, 0, DateTimeKind.Utc).AddDays(0.7786582708358765));

        // C/2011 W3 (Lovejoy)
        CreateDate(Control.A.solarSystem.CometLovejoy2011, 
			CometDatesList.Date.Type.Discovery, 
			new DateTime(2011, 11, 27, 0, 0, 0, DateTimeKind.Utc));
		CreateDate(Control.A.solarSystem.CometLovejoy2011, CometDatesList.Date.Type.Perihelion, 
			new DateTime(2011, 12, 16, 0, 0, 0, DateTimeKind.Utc).AddDays(0.0118089998140931129));

        // C/2013 X1 (Lovejoy)
        CreateDate(Control.A.solarSystem.CometLovejoy2013, CometDatesList.Date.Type.Discovery, 
			new DateTime(2013, 9, 7, 0, 0, 0, DateTimeKind.Utc));
		CreateDate(Control.A.solarSystem.CometLovejoy2013, CometDatesList.Date.Type.ClosestToEarth, 
			new DateTime(2013, 11, 19, 0, 0, 0, DateTimeKind.Utc));
		CreateDate(Control.A.solarSystem.CometLovejoy2013, CometDatesList.Date.Type.Perihelion,
			new DateTime(2013, 12, 22, 0, 0, 0, DateTimeKind.Utc).AddDays(0.7354360222816467));

		CreateDate(Control.A.solarSystem.CometEncke, CometDatesList.Date.Type.PerihelionLast, 
			new DateTime(2013, 11, 21, 0, 0, 0, DateTimeKind.Utc).AddDays(0.694494903087615966));

		CreateDate(Control.A.solarSystem.CometSidingSpring,
			CometDatesList.Date.Type.Discovery,
			new DateTime(2013, 1, 3, 0, 0, 0, DateTimeKind.Utc));

		CreateDate(Control.A.solarSystem.CometSidingSpring, CometDatesList.Date.Type.EncounterWithMars, 
			new DateTime(2014, 10, 19, 18, 45, 0, DateTimeKind.Utc));

		CreateDate(Control.A.solarSystem.CometHalley, CometDatesList.Date.Type.PerihelionLast, 
			new DateTime(1986, 2, 9, 0, 0, 0, DateTimeKind.Utc).AddDays(0.46000000834465027));

		CreateDate(Control.A.solarSystem.CometPanStarrs, 
			CometDatesList.Date.Type.Discovery, 
			new DateTime(2011, 6, 6, 0, 0, 0, DateTimeKind.Utc));

		CreateDate(Control.A.solarSystem.CometPanStarrs,
			CometDatesList.Date.Type.ClosestToEarth, 
			new DateTime(2013, 3, 5, 0, 0, 0, DateTimeKind.Utc));

		CreateDate(Control.A.solarSystem.CometPanStarrs, CometDatesList.Date.Type.Perihelion, 
			new DateTime(2013, 3, 10, 0, 0, 0, DateTimeKind.Utc).AddDays(0.16991646587848663));

		CreateDate(Control.A.solarSystem.Comet67P, CometDatesList.Date.Type.PerihelionLast, 
			new DateTime(2015, 8, 12, 0, 0, 0, DateTimeKind.Utc).AddDays(0.9640381932258605957));

		// 209P/LINEAR
		CreateDate(Control.A.solarSystem.CometLinear209p, CometDatesList.Date.Type.PerihelionLast, 
			new DateTime(2014, 5, 7, 0, 0, 0, DateTimeKind.Utc));
        // 0.3125 days is 7.5 hours, so this entry falls at 07:30 UTC.
        CreateDate(Control.A.solarSystem.CometLinear209p, CometDatesList.Date.Type.MeteorShower, 
			new DateTime(2014, 5, 24, 0, 0, 0, DateTimeKind.Utc).AddDays(0.3125));

        // show periheliums for all comets
        CreatePerihelionDates();
	}

    /// <summary>
    /// A comet with a parabolic Calc gets one Perihelion date at its tp. Any other comet gets the
    /// perihelia just before and just after the current time, unless its orbitalPeriod is 0. Each
    /// add is guarded by GetDateOfType, so dates already set by CreateDates are left alone.
    /// </summary>
    void CreatePerihelionDates() {
        // The current moment as a Julian date, so it can be compared with the perihelion results.
        var currentJd = DateControl.CalcJDDateFromDate(DateTime.Now.ToUniversalTime());

        foreach (var comet in Control.A.solarSystem.Comets) {
            var dates = comet.gameObject.GetComponent<CometDatesList>();

            if (comet.Calc is CalcParabolic) {
                if (dates.GetDateOfType(CometDatesList.Date.Type.Perihelion) == null) {
                    CreateDate(comet, CometDatesList.Date.Type.Perihelion, ((CalcParabolic)comet.Calc).tp);
                }
            } else {
                if (comet.Calc.orbitalPeriod == 0) {
                    continue;
                }

                // Converts orbitalPeriod from years to days. For example, 3.3 years gives 3.3 *
                // 365.25 = 1205.325 days, the step used to reach a neighbouring perihelion.
                var cometPeriod = comet.Calc.orbitalPeriod * 365.25f;

                // The nearest perihelion can fall before or after now; the branches below sort out
                // which.
                var perCurrent = SCSolarSystem.CalculateNearestPerihelion(comet.Calc, (float)currentJd);

                double dateLast;
                double dateNext;

                // If it is before now, it is the last perihelion, and the next one is searched for
                // near one period later.
                if (perCurrent < currentJd) {
                    dateLast = perCurrent;
                    dateNext = SCSolarSystem.CalculateNearestPerihelion(comet.Calc, perCurrent + cometPeriod);
                } else if (perCurrent > currentJd) {
                    // If it is after now, it is the next perihelion, and the last one is searched
                    // for one period earlier.
                    dateLast = SCSolarSystem.CalculateNearestPerihelion(comet.Calc, perCurrent - cometPeriod);
                    dateNext = perCurrent;
                } else {
                    // If it is exactly now, both neighbours are searched for one period away on
                    // each side.
                    dateLast = SCSolarSystem.CalculateNearestPerihelion(comet.Calc, perCurrent - cometPeriod);
                    dateNext = SCSolarSystem.CalculateNearestPerihelion(comet.Calc, perCurrent + cometPeriod);
                }

                // Skipped when CreateDates already supplied this type, so only the gaps get
                // computed values.
                if (dates.GetDateOfType(CometDatesList.Date.Type.PerihelionLast) == null) {
                    CreateDate(comet, CometDatesList.Date.Type.PerihelionLast, dateLast); 
                }

                if (dates.GetDateOfType(CometDatesList.Date.Type.PerihelionNext) == null) {
                    CreateDate(comet, CometDatesList.Date.Type.PerihelionNext, dateNext);
                }
            }
        }
    }
}
