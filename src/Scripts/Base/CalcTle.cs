using System;
using System.Globalization;
using UnityEngine;
using Zeptomoby.OrbitTools;

namespace DrariFen
{
	// Orbit of a satellite from its two-line elements, around the Earth's centre.
	// The elements give it in the Earth's equatorial frame (X to the equinox, Z to the north pole); here that frame is
	// turned to the project's axes (x to the equinox, y north, z along the equator, as CalcElliptic's ecliptic ones) and
	// tilted by the Earth's axial tilt about x, so the position is in the ecliptic frame of the Earth's other children
	// (CalcMoon) and the tilted Earth's equator is the satellite's. calcMetrics Km gives kilometres.
	public class CalcTle : Calc
	{
		public override CalcTle tle
		{
			get
			{
				return this;
			}
		}

		public const float EarthRadiusKm = 6371f;
		private const float Obliquity = 23.4393f;

		public MDist smAxis = new MDist();
		public float orbitalPeriod;

		public string line1, line2;

		// km above the Earth's mean radius; geocentric latitude and longitude (east positive) under the satellite
		public float altitude, latitude, longitude;

		private Orbit orbit;
		private double epochJD;

		public void SetTLE(string line1, string line2)
		{
			this.line1 = line1;
			this.line2 = line2;
			Tle elements = new Tle("", line1, line2);
			orbit = new Orbit(elements);
			GetTLEEpochJD(line1, out epochJD);
			smAxis = MDist.CreateKm((float)(orbit.SemiMajor * Orbit.EarthRadiusKm));
			orbitalPeriod = (float)(1.0 / elements.GetField(Tle.Field.MeanMotion) / 365.25);
		}

		// the epoch of line 1 (year in columns 19-20, day of the year in 21-32) as days from 2000 Jan 0.0 UT
		public static bool GetTLEEpochJD(string line1, out double jd)
		{
			jd = double.NaN;
			int year;
			double day;
			if (line1 == null || line1.Length < 32
				|| !int.TryParse(line1.Substring(18, 2), NumberStyles.None, CultureInfo.InvariantCulture, out year)
				|| !double.TryParse(line1.Substring(20, 12), NumberStyles.Float, CultureInfo.InvariantCulture, out day))
			{
				return false;
			}
			jd = Date.CalcJDDateFromDate(new DateTime(year < 57 ? 2000 + year : 1900 + year, 1, 1, 0, 0, 0, DateTimeKind.Utc)) + day - 1.0;
			return true;
		}

		// Calc.SetJD places only elliptic, parabolic and ephemeris orbits
		public override void SetJD(double jd)
		{
			base.SetJD(jd);
			CalcJDPosition(jd, position);
		}

		public override void CalcJDPosition(double jd, MSpace position)
		{
			if (orbit == null && !string.IsNullOrEmpty(line1)) SetTLE(line1, line2);
			if (orbit == null)
			{
				base.CalcJDPosition(jd, position);
				return;
			}
			Vector eq = orbit.GetPosition((jd + jdPlus - epochJD) * 1440.0).Position;
			float r = (float)Math.Sqrt(eq.X * eq.X + eq.Y * eq.Y + eq.Z * eq.Z);
			altitude = r - EarthRadiusKm;
			latitude = Deg.asin((float)(eq.Z / r));
			double gmst = 280.46061837 + 360.98564736629 * (jd + jdPlus - 1.5); // jd 1.5 is J2000.0, 2000 Jan 1 12h UT
			longitude = Deg.normalize180((float)((Math.Atan2(eq.Y, eq.X) * 180.0 / Math.PI - gmst) % 360.0));

			Vector3 vector = Quaternion.AngleAxis(Obliquity, Vector3.right) * new Vector3((float)eq.X, (float)eq.Z, (float)eq.Y) * calcMetricsMultiply;
			position.SetVectorMetrics(calcMetrics, vector.x, vector.y, vector.z);
			if (overrideCalcJDPosition != null)
			{
				overrideCalcJDPosition(this, jd, position);
			}
		}
	}
}
