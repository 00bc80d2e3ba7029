// Stands in for Zeptomoby OrbitTools' Tle: the two-line element set, its fields parsed from the fixed columns.
using System;
using System.Globalization;

namespace Zeptomoby.OrbitTools
{
	public class Tle
	{
		public enum Field { EpochYear, EpochDay, Inclination, Raan, Eccentricity, ArgPerigee, MeanAnomaly, MeanMotion }

		private readonly double[] fields = new double[8];

		public Tle(string name, string line1, string line2)
		{
			int year = (int)Parse(line1, 19, 2);
			fields[(int)Field.EpochYear] = year < 57 ? 2000 + year : 1900 + year;
			fields[(int)Field.EpochDay] = Parse(line1, 21, 12);
			fields[(int)Field.Inclination] = Parse(line2, 9, 8);
			fields[(int)Field.Raan] = Parse(line2, 18, 8);
			fields[(int)Field.Eccentricity] = Parse(line2, 27, 7) * 1e-7; // the decimal point is implied
			fields[(int)Field.ArgPerigee] = Parse(line2, 35, 8);
			fields[(int)Field.MeanAnomaly] = Parse(line2, 44, 8);
			fields[(int)Field.MeanMotion] = Parse(line2, 53, 11);
		}

		// degrees, revolutions a day, the epoch's year and day of the year (1.0 = Jan 1 0h UT)
		public double GetField(Field field)
		{
			return fields[(int)field];
		}

		// column numbers count from 1, as the format gives them
		private static double Parse(string line, int column, int length)
		{
			return double.Parse(line.Substring(column - 1, length).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
		}
	}
}
