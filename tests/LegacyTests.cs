using System;
using com.kleberswf.lib.core;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The older edition through its start (LegacyScene.Start): the preloader's scene loads the Control scene.
public class LegacyTests : SceneTest
{
	[Fact]
	public void PreloaderLoadsTheControlSceneItsCometDatesAndTheLoginOpensOnAClick()
	{
		LegacyScene.Start();
		Assert.Equal(LegacyScene.PreloaderScene, SceneManager.GetActiveScene().name);
		PlayerLoop.Frames(120);

		// the Control scene is loaded; the intro plays until the user's first key, then the heliocentric view shows,
		// under the desktop login screen (the licence is locked)
		Assert.Equal(LegacyScene.ControlScene, SceneManager.GetActiveScene().name);
		ControlSSS3 sss3 = LegacyScene.Scene.sss3;
		Assert.Same(sss3, ControlSSS3.A);
		Assert.Equal(ControlSSS3.Status.Intro, sss3.status);
		Program.Run(new System.IO.StringReader("key Escape\nframes 10\n"), Console.Out);
		Assert.Same(sss3.view_heliocentric, ViewConstruct.Current.v);
		Assert.True(sss3.view_heliocentric.gameObject.activeInHierarchy);
		Assert.False(sss3.view_nightsky.gameObject.activeInHierarchy);
		Assert.Equal(ControlSSS3.Status.Login, sss3.status);
		Assert.Equal(ControlUI.UIScreen.DesktopLoginScreen, sss3.ui.Screen.v);
		Assert.False(Singleton<UnlockDesktop>.Instance.status.unlocked);

		// the comets' dates that CometDatesCreator made, through Control.A.solarSystem
		SCSolarSystem ss = Control.A.solarSystem;
		Assert.Equal(9, ss.Comets.Length);
		CometDatesList halley = ss.CometHalley.GetComponent<CometDatesList>();
		Assert.Equal(new DateTime(1986, 2, 9), halley.GetDateOfType(CometDatesList.Date.Type.PerihelionLast).utc.Date);
		Assert.Equal(new DateTime(2012, 9, 21), ss.CometISON.GetComponent<CometDatesList>().GetDateOfType(CometDatesList.Date.Type.Discovery).utc.Date);
		// Halley's next perihelion found from its orbit: 2061 (July 28)
		Assert.Equal(2061, halley.GetDateOfType(CometDatesList.Date.Type.PerihelionNext).utc.Year);

		// a click on "Unlock" opens the login table
		GameObject login = Program.Find("UI/ScreenDesktopLogin/cntLoginTable");
		Assert.False(login.activeInHierarchy);
		Program.Click(Program.Find("UI/ScreenDesktopLogin/cntFirstSelect_btnUnlock"));
		Assert.True(login.activeInHierarchy);
		Assert.False(Program.Find("UI/ScreenDesktopLogin/cntFirstSelect").activeInHierarchy);
	}

	// from the start to the app running in the trial: the intro ended by a key, "Try it", then "Try it" again
	static ControlSSS3 StartTrial()
	{
		LegacyScene.Start();
		PlayerLoop.Frames(120);
		Program.Run(new System.IO.StringReader("key Escape\nframes 10\nclick UI/ScreenDesktopLogin/cntFirstSelect_btnTryIt\nclick UI/ScreenDesktopLogin/cntTryIt_btnTryIt\nframes 10\n"), Console.Out);
		return ControlSSS3.A;
	}

	[Fact]
	public void TheTrialRunsTheAppAndItsEndBringsTheLoginBackWithTryMore()
	{
		ControlSSS3 sss3 = StartTrial();
		UnlockDesktop unlock = Singleton<UnlockDesktop>.Instance;
		Assert.True(unlock.trial.running);
		Assert.Equal(ControlSSS3.Status.Running, sss3.status);
		Assert.Equal(ControlUI.UIScreen.Heliocentric, sss3.ui.Screen.v);
		Assert.False(unlock.status.unlocked);

		// the first trial lasts 59 s of the app's time (frames of a second here, the host's choice to keep the test short)
		PlayerLoop.deltaTime = 1f;
		try { PlayerLoop.Frames(61); } finally { PlayerLoop.deltaTime = 1f / 60f; }
		Assert.False(unlock.trial.running);
		Assert.Equal(ControlSSS3.Status.Login, sss3.status);
		Assert.Equal(ControlUI.UIScreen.DesktopLoginScreen, sss3.ui.Screen.v);
		Assert.True(Program.Find("UI/ScreenDesktopLogin/cntTryFinish").activeInHierarchy);
		Assert.True(Program.Find("UI/ScreenDesktopLogin/cntTryFinish_btnTryItMore").activeInHierarchy);

		// "try more" runs it again
		Program.Click(Program.Find("UI/ScreenDesktopLogin/cntTryFinish_btnTryItMore"));
		Assert.True(unlock.trial.running);
		Assert.Equal(2, unlock.trial.count);
		Assert.Equal(ControlSSS3.Status.Running, sss3.status);
		Assert.Equal(ControlUI.UIScreen.Heliocentric, sss3.ui.Screen.v);
	}

	[Fact]
	public void TheNightSkyFollowsThePlaceAndTheEarthsTurn()
	{
		ControlSSS3 sss3 = StartTrial();
		Program.Click(Program.Find("UI/CoreLeftPanel/ButtonView"));
		Program.Click(Program.Find("UI/ScreenViewSelect/contentBase/buttonNightsky"));
		Assert.Same(sss3.view_nightsky, ViewConstruct.Current.v);
		DateControl date = Control.A.date;
		date.Pause();
		Transform observer = sss3.view_nightsky.observerTopoRotationAndOffset.transform;
		Camera stars = Control.A.camera.Camera_Stars;

		foreach ((float lat, float lon, int hour) in new[] { (50f, 14f, 22), (-33.9f, 18.4f, 22), (-33.9f, 18.4f, 4) })
		{
			Control.A.geo.Set(lat, lon);
			date.SetDate(new DateTime(2024, 3, 1, hour, 0, 0, DateTimeKind.Utc));
			Quaternion before = stars.transform.rotation;
			PlayerLoop.Frames(2);
			Assert.NotEqual(before, stars.transform.rotation);
			// the observer stands on the Earth, its zenith at right ascension = local sidereal time, declination = latitude
			double lst = 280.46061837 + 360.98564736629 * (date.JDate - 1.5) + lon;
			Vector3 zenith = StarInfo.CalcPos3D((float)(((lst % 360) + 360) % 360 / 15), lat);
			Assert.True(Vector3.Angle(zenith, observer.up) < 0.5f);
			Assert.True(Vector3.Distance(observer.position, Control.A.solarSystem.Earth.transform.position) < 0.01f);
		}
	}
}
