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
}
