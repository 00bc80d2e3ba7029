// Stands in for Zeptomoby OrbitTools' Orbit, Eci and Vector: two-body motion from the TLE's mean elements (no SGP4 perturbations).
using System;

namespace Zeptomoby.OrbitTools
{
	public class Orbit
	{
		public const double EarthRadiusKm = 6378.135; // WGS-72, the TLE's Earth radius
		private const double Mu = 398600.8; // WGS-72, km^3/s^2

		private readonly double i, raan, e, w, m0, n; // radians, n in radians a minute

		// the semi-major axis in Earth radii, from the mean motion by Kepler's third law
		public double SemiMajor { get; }

		public Orbit(Tle tle)
		{
			const double rad = Math.PI / 180.0;
			i = tle.GetField(Tle.Field.Inclination) * rad;
			raan = tle.GetField(Tle.Field.Raan) * rad;
			e = tle.GetField(Tle.Field.Eccentricity);
			w = tle.GetField(Tle.Field.ArgPerigee) * rad;
			m0 = tle.GetField(Tle.Field.MeanAnomaly) * rad;
			n = tle.GetField(Tle.Field.MeanMotion) * 2.0 * Math.PI / 1440.0;
			double nSec = n / 60.0;
			SemiMajor = Math.Pow(Mu / (nSec * nSec), 1.0 / 3.0) / EarthRadiusKm;
		}

		// km in the Earth-centred equatorial frame of the elements: X to the equinox, Z to the north pole
		public Eci GetPosition(double minutesPastEpoch)
		{
			double a = SemiMajor * EarthRadiusKm;
			double M = m0 + n * minutesPastEpoch;
			double E = M;
			for (int k = 0; k < 50; k++)
			{
				double dE = (E - e * Math.Sin(E) - M) / (1.0 - e * Math.Cos(E));
				E -= dE;
				if (Math.Abs(dE) < 1e-12) break;
			}
			double x = a * (Math.Cos(E) - e), y = a * Math.Sqrt(1.0 - e * e) * Math.Sin(E);
			// from the orbit's plane (x to the perigee) by the argument of perigee, inclination and node
			double cw = Math.Cos(w), sw = Math.Sin(w), ci = Math.Cos(i), si = Math.Sin(i), cO = Math.Cos(raan), sO = Math.Sin(raan);
			double px = cw * x - sw * y, py = sw * x + cw * y;
			return new Eci(new Vector(cO * px - sO * ci * py, sO * px + cO * ci * py, si * py));
		}
	}

	public class Eci
	{
		public Vector Position { get; }

		public Eci(Vector position)
		{
			Position = position;
		}
	}

	public class Vector
	{
		public double X { get; }
		public double Y { get; }
		public double Z { get; }

		public Vector(double x, double y, double z)
		{
			X = x; Y = y; Z = z;
		}
	}
}
