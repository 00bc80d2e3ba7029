/*
 * Starts the host, asks the TLE updater to load the ISS data, runs frames until the callback
 * fires, then checks which element set the ISS component returns for dates inside and before its
 * range.
 */
using com.kleberswf.lib.core;
using DrariFen;
using UnityEngine;
using Xunit;

public class TleUpdaterTests : SceneTest
{
	[Fact]
	public void UpdaterFetchesTheTLEsAndKeepsTheISSByDate()
	{
		Player.Host.Start();
		CalcTLEUpdater updater = Singleton<CalcTLEUpdater>.Instance;
		bool loaded = false;
		Assert.False(updater.CheckIfLoadFinishedAndLoadIfNot("iss", () => loaded = true));
		// Waits at most ten frames, so a callback that never runs leaves loaded false and fails
		// the next assert.
		for (int i = 0; i < 10 && !loaded; i++) PlayerLoop.Frame();
		Assert.True(loaded);

		DrariFen.CalcTLEUpdaterISS iss = updater.GetComponent<DrariFen.CalcTLEUpdaterISS>();
		string line1, line2;
		Assert.True(iss.Get(JD(2019, 12, 10), out line1, out line2));
		Assert.StartsWith("1 25544U 98067A   19343", line1);
		Assert.True(iss.Get(JD(2015, 6, 1), out line1, out line2));
		Assert.StartsWith("1 25544U 98067A   14020", line1);
		Assert.False(iss.Get(JD(2010, 1, 1), out line1, out line2));
		// kept for the next start
		Assert.True(PlayerPrefs.HasKey("TLEDataISS"));
	}
}
