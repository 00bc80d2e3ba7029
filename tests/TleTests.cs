using DrariFen;
using UnityEngine;
using Xunit;

public class TleTests : SceneTest
{
	// ISS (ZARYA), as CelesTrak published it for 2019 December 9
	const string IssLine1 = "1 25544U 98067A   19343.69339541  .00001764  00000-0  38792-4 0  9991";
	const string IssLine2 = "2 25544  51.6439 211.2001 0007417  17.6667  85.6398 15.50103472202482";

	[Fact]
	public void IssCirclesAtItsHeightInItsPeriodInclinedToTheEquator()
	{
		// 15.501 revolutions a day: 92.9 minutes, about 6795 km from the Earth's centre, 51.64 degrees to the equator
		CalcTle iss = Add<CalcTle>();
		iss.calcMetrics = MDist.MType.Km;
		iss.SetTLE(IssLine1, IssLine2);
		double jd = 7283.7;
		iss.SetJD(jd);
		Vector3 first = iss.position.vector;
		Assert.Equal(3, iss.position.space);
		Assert.InRange(iss.altitude, 400f, 430f);
		Assert.InRange(first.magnitude - 6371f, 400f, 430f);

		double period = iss.orbitalPeriod * 365.25;
		Assert.InRange(period * 1440.0, 92.5, 93.2);
		Assert.InRange(Vector3.Angle(first, iss.CalcJDPosition(jd + period)), 0f, 0.5f);
		Assert.InRange(Vector3.Angle(first, iss.CalcJDPosition(jd + period / 2)), 179f, 180f);

		Vector3 pole = Quaternion.AngleAxis(23.4393f, Vector3.right) * Vector3.up;
		Vector3 normal = Vector3.Cross(iss.CalcJDPosition(jd + period / 4), first); // x, y, z are left-handed
		Assert.InRange(Vector3.Angle(normal, pole), 51.5f, 51.8f);
		Assert.InRange(Mathf.Abs(iss.latitude), 0f, 51.7f);
	}

	[Fact]
	public void TleEpochIsReadFromLineOne()
	{
		// year 19, day 343.69339541: 2019 December 9, 16:38:29.4 UT, 7283 days after 2000 Jan 0.0
		Assert.True(CalcTle.GetTLEEpochJD(IssLine1, out double jd));
		Assert.Equal(7283.69339541, jd, 6);
		Assert.False(CalcTle.GetTLEEpochJD("ISS (ZARYA)", out jd));
	}
}
