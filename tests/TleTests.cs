using DrariFen;
using Xunit;

public class TleTests : SceneTest
{
	// ISS (ZARYA), as CelesTrak published it for 2019 December 9
	const string IssLine1 = "1 25544U 98067A   19343.69339541  .00001764  00000-0  38792-4 0  9991";

	[Fact]
	public void TleEpochIsReadFromLineOne()
	{
		// year 19, day 343.69339541: 2019 December 9, 16:38:29.4 UT, 7283 days after 2000 Jan 0.0
		Assert.True(CalcTle.GetTLEEpochJD(IssLine1, out double jd));
		Assert.Equal(7283.69339541, jd, 6);
		Assert.False(CalcTle.GetTLEEpochJD("ISS (ZARYA)", out jd));
	}
}
