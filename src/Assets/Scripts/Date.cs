using System;

namespace DrariFen
{
	// The time that the engine plays. jd counts days from 2000 Jan 0.0 UT (1999-12-31 00:00), as the orbits' elements do.
	public class Date
	{
		public static DateTime EpochStart = DateTime.SpecifyKind(new DateTime(1970, 1, 1, 0, 0, 0), DateTimeKind.Utc);

		public static double CalcJDDateFromDate(DateTime date)
		{
			return (date - EpochStart).TotalDays - Kepler.J2K_DAYS;
		}

		public static DateTime CalcDateFromJDDate(double jd)
		{
			return EpochStart.AddDays(jd + Kepler.J2K_DAYS);
		}

		public static double JDNow()
		{
			return CalcJDDateFromDate(DateTime.UtcNow);
		}
	}
}
