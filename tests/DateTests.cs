using System;
using UnityEngine;
using Xunit;

public class DateTests : SceneTest
{
	[Fact]
	public void DatePlaysPausesAndRefusesWhatIsNotAllowed()
	{
		DrariFen.Date date = Add<DrariFen.Date>();
		DateTime start = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		date.SetPlayType(DrariFen.Date.PlayType.Pause);
		date.SetDate(start);
		Assert.Equal(JD(2024, 1, 1), date.jd, 6);

		// a day a second, for 60 frames of 1/60 s
		date.Play(86400f);
		for (int i = 0; i < 60; i++) { PlayerLoop.Frame(); date.Frame(); }
		DateTime played = date.date;
		Assert.InRange((played - start.AddDays(1)).TotalSeconds, -1, 1);

		date.Pause();
		for (int i = 0; i < 10; i++) { PlayerLoop.Frame(); date.Frame(); }
		Assert.Equal(played, date.date);

		// a date the engine refuses is not set, and play stops
		date.validateDate = dt => dt < start.AddDays(2);
		date.Play(86400f);
		for (int i = 0; i < 90; i++) { PlayerLoop.Frame(); date.Frame(); }
		Assert.True(date.date < start.AddDays(2));
		Assert.Equal(DrariFen.Date.PlayType.Pause, date.playType);

		date.SetGMTManual(3f);
		Assert.Equal(date.date.AddHours(3), date.dateLocal);
		DrariFen.Date copy = Add<DrariFen.Date>();
		copy.DeserializeString(date.SerializeString());
		Assert.Equal(date.date, copy.date);
		Assert.Equal(DrariFen.Date.GMTType.Manual, copy.gmtType);
	}
}
