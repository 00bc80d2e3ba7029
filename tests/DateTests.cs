using System;
using UnityEngine;
using Xunit;

public class DateTests : SceneTest
{
	[Fact]
	public void RefusedDateStopsPlayAndTheStateIsSaved()
	{
		DrariFen.Date date = Add<DrariFen.Date>();
		DateTime start = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		date.SetDate(start);

		// a date the engine refuses while playing is not set, and play stops
		date.validateDate = dt => dt < start.AddDays(1);
		date.Play(86400f);
		for (int i = 0; i < 90; i++) { PlayerLoop.Frame(); date.Frame(); }
		Assert.True(date.date < start.AddDays(1));
		Assert.Equal(DrariFen.Date.PlayType.Pause, date.playType);

		// a manual GMT offset, kept through the saved string
		date.SetGMTManual(3f);
		Assert.Equal(date.date.AddHours(3), date.dateLocal);
		DrariFen.Date copy = Add<DrariFen.Date>();
		copy.DeserializeString(date.SerializeString());
		Assert.Equal(date.date, copy.date);
		Assert.Equal(DrariFen.Date.GMTType.Manual, copy.gmtType);
	}
}
