using System;
using System.IO;
using DrariFen;
using DrariFen.Stars;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Every test starts from an empty scene at frame 0, with its own PlayerPrefs folder.
public abstract class SceneTest : IDisposable
{
	// what the test's run logged
	protected readonly StringWriter log = new StringWriter();

	/// <summary>
	/// The tests share process-wide state (PlayerLoop, Debug.Writer, this environment variable),
	/// which is why the assembly turns off xUnit's parallel runs.
	/// </summary>
	protected SceneTest()
	{
		// A fresh folder named by a new GUID ("N": 32 hex digits, no dashes) for each test, so
		// PlayerPrefs saved by one test are never read by another.
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "program-tests-" + Guid.NewGuid().ToString("N")));
		PlayerLoop.Reset();
		Debug.Writer = log;
	}

	// the SSS3 edition from its start (the preloader, then the engine's scene): the intro closed by its closer, the app's
	// own trial started from the login
	protected static DrariFen.SSS3.SSS3Engine StartSss3PastLogin()
	{
		string screens = Player.Sss3Scene.ScreensPath;
		Player.Sss3Scene.Start();
		PlayerLoop.Frames(150);
		Player.Program.Click(Player.Program.Find(screens + "intro/backgroundCloser"));
		PlayerLoop.Frames(10);
		Player.Program.Click(Player.Program.Find(screens + "desktopLogin/contentFirstSelect/buttonTryIt"));
		// The two "Try it" buttons are clicked with no frame between them.
		Player.Program.Click(Player.Program.Find(screens + "desktopLogin/contentTryStart/buttonTryIt"));
		PlayerLoop.Frames(30);
		return (DrariFen.SSS3.SSS3Engine)Player.Sss3Scene.Current.engine;
	}

	// the first of the bodies that the view shows (they stand where today's date puts them) where no UI covers it, clicked
	// at its screen point: its id
	protected static string ClickABody(params string[] ids)
	{
		foreach (string id in ids)
		{
			// Ids are tried in the order given; the first that passes every check is clicked, so
			// callers list the bodies they prefer first.
			GameObject model = Player.Program.Find("Engine/Elements/" + id + "/Model");
			Vector2 point = Player.Program.ScreenPoint(model);
			// Skipped when hidden or when its screen point falls outside the screen.
			if (!model.activeInHierarchy || !new Rect(0, 0, Screen.width, Screen.height).Contains(point)) continue;
			// The pointer is moved first because IsPointerOverGameObject tests where the pointer
			// is; a UI element there would take the click instead of the body.
			Input.mousePosition = point;
			if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()) continue;
			Player.Program.Click(point);
			PlayerLoop.Frames(10);
			return id;
		}
		// Assert.Fail throws, so the return below is never reached.
		Assert.Fail("no body on the screen");
		return null;
	}

	// the search's result cell that shows this text, clicked
	protected static void ClickSearchCell(string input, string text)
	{
		// Array.Find gives null when no cell matches; the click then fails with a
		// NullReferenceException rather than a plain assertion.
		Transform cell = System.Array.Find(Player.Program.Find(input).GetComponentsInChildren<Transform>(), t => t.name == "SearchCell(Clone)" && Player.Program.Print(t.gameObject).Contains(text));
		Player.Program.Click(cell.gameObject);
	}

	public void Dispose()
	{
		// Undoes the constructor's global changes; the environment variable stays set until the
		// next test overwrites it.
		Debug.Writer = null;
		PlayerLoop.Reset();
	}

	protected static T Add<T>() where T : Component
	{
		// The GameObject is named after the component type.
		return new GameObject(typeof(T).Name).AddComponent<T>();
	}

	protected static double JD(int year, int month, int day, int hour = 0, int minute = 0)
	{
		// Dates are taken as UTC, so the local time zone never shifts the Julian date.
		return DrariFen.Date.CalcJDDateFromDate(new DateTime(year, month, day, hour, minute, 0, DateTimeKind.Utc));
	}

	protected static float Lon(Vector3 v)
	{
		// The angle in the x-z plane, measured from x towards z.
		return Deg.normalize(Deg.atan2(v.z, v.x));
	}
}

public class OrbitTests : SceneTest
{
	[Fact]
	public void EarthIsWhereTheSunIsSeenFrom()
	{
		// 1990 April 19 0h UT: the Sun at ecliptic longitude 28.6869, 1.004323 AU away (Schlyter's worked example); the Earth
		// as the older edition's scene holds it (its orbit's point in AU, before a view scales it)
		Player.LegacyScene.Start();
		PlayerLoop.Frames(120);
		CalcOrbital earth = Control.A.solarSystem.Earth.Calc;
		earth.CalcJDPosition(JD(1990, 4, 19));
		Vector3 au = earth._orbital.V;
		Assert.Equal(1.004323f, au.magnitude, 3);
		// The Sun seen from the Earth at 28.6869° puts the Earth, seen from the Sun, 180° round:
		// 208.6869°.
		Assert.InRange(Deg.dif(Lon(au), 28.6869f + 180f), -0.05f, 0.05f);
	}

	[Fact]
	public void MoonIsOppositeTheSunAtFullMoon()
	{
		// full moon of 2024 January 25, 17:54 UT: the Sun at longitude 305.2, so the Moon near 125.2, about 60 Earth radii away
		CalcMoon moon = Add<CalcMoon>();
		moon.SetJD(JD(2024, 1, 25, 17, 54));
		Vector3 position = moon.transform.localPosition;
		// The Sun at 305.2° minus 180° gives the full Moon's 125.2°.
		Assert.InRange(Deg.dif(Lon(position), 125.2f), -3f, 3f);
		Assert.InRange(position.magnitude, 56.9f, 63.6f);
		Assert.Equal(-moon._orbital.Lon, moon.rotation, 3);
	}

	[Fact]
	public void IoCirclesJupiterInItsPeriodInJupitersEquator()
	{
		// Io: 421,800 km (6.03 Jupiter radii), 1.769138 days, in the plane of Jupiter's equator, tilted 3.13 degrees
		CalcIo io = Add<CalcIo>();
		Vector3 first = io.CalcJDPosition(JD(2020, 1, 1));
		// One period on, Io must be back where it was, under 0.5° apart.
		Vector3 after = io.CalcJDPosition(JD(2020, 1, 1) + 1.769138);
		Assert.InRange(first.magnitude, 6.0f, 6.06f);
		Assert.InRange(Vector3.Angle(first, after), 0f, 0.5f);
		Vector3 pole = Quaternion.AngleAxis(3.13f, Vector3.right) * Vector3.up;
		// Io lies in the tilted equator to within 0.1°: its direction's dot with the pole is at
		// most sin 0.1°.
		Assert.InRange(Mathf.Abs(Vector3.Dot(first.normalized, pole)), 0f, Deg.sin(0.1f));
	}

	[Fact]
	public void PlutoWasNearestTheSunIn1989()
	{
		// Pluto's perihelion, 1989 September 5, at 29.66 AU
		CalcPluto pluto = Add<CalcPluto>();
		Assert.Equal(29.66f, pluto.CalcJDPosition(JD(1989, 9, 5)).magnitude, 1);
	}

	[Fact]
	public void CometsReachTheirPerihelionDistances()
	{
		// Halley, elliptic: perihelion 1986 February 9 at 0.587 AU; ISON, parabolic: 2013 November 28.78 at 0.0125 AU
		CalcHalley halley = Add<CalcHalley>();
		Assert.InRange(halley.CalcJDPosition(JD(1986, 2, 9)).magnitude, 0.575f, 0.6f);
		// 38 years is half Halley's 76-year period, so it is near the far end of its orbit, 30 to
		// 35.5 AU.
		Assert.InRange(halley.CalcJDPosition(JD(1986, 2, 9) + 365.25 * 38).magnitude, 30f, 35.5f);

		CalcISON ison = Add<CalcISON>();
		// 18:41 UT is about 0.778 of the day, the .78 of the perihelion date.
		Assert.InRange(ison.CalcJDPosition(JD(2013, 11, 28, 18, 41)).magnitude, 0.012f, 0.013f);
		Assert.InRange(ison.CalcJDPosition(JD(2013, 10, 1)).magnitude, 1.3f, 1.7f);
		// the parabolic orbit is not followed past its last date
		Assert.Equal(ison.CalcJDPosition(ison.jd_max), ison.CalcJDPosition(ison.jd_max + 100));
	}
}

public class MetricTests : SceneTest
{
	[Fact]
	public void DistanceUnitIsChosenAndKept()
	{
		MetricSystem metrics = MetricSystem.Instance;
		metrics.Init();
		Assert.False(metrics.distance.IsImperial());
		// Set by hand, which also stores the unit's name under PlayerPrefsKey.
		metrics.distance.SetMetricTypeManual(MetricSystem.MetricDistance.MetricType.Mi);
		Assert.True(metrics.distance.IsImperial());
		Assert.Equal("Mi", PlayerPrefs.GetString(MetricSystem.MetricDistance.PlayerPrefsKey));

		// A new instance has only PlayerPrefs to go by, so this proves the choice is kept.
		MetricSystem.MetricDistance reloaded = new MetricSystem.MetricDistance();
		reloaded.LoadLastOrSetAuto();
		Assert.True(reloaded.IsImperial());
	}

	[Fact]
	public void DistanceIsShownInEachUnit()
	{
		Assert.Equal("1.5 AU", MDist.CreateAU(1.5f).ToStringLabel());
		Assert.Equal("384 400 kilometers", MDist.CreateKm(384400f).ToStringLabel(MDist.NameType.Longest));
		// 384,400 km / 1.609344 = 238,855 mi; thousands are split by a space.
		Assert.Equal("238 855 mi", MDist.CreateKm(384400f).ToStringLabel(MDist.NameType.Shortest, true));
		// 1.3 at scale 16 (10^16 m, as scale 3 gives km) over 3.0857 × 10^16 m a parsec is 0.421
		// pc.
		Assert.Equal("0.421 pc", MDist.ToStringLabel(1.3f, 16, MDist.MType.PC));
	}

	[Fact]
	public void TemperatureIsShownInEachUnit()
	{
		Metrics.Temperature boiling = new Metrics.Temperature(100f, Metrics.Temperature.MType.Celsius);
		Assert.Equal(212f, boiling.GetSize(Metrics.Temperature.MType.Fahrenheit), 3);
		Assert.Equal(373.15f, boiling.GetSize(Metrics.Temperature.MType.Kelvin), 3);
		Metrics.Temperature sun = new Metrics.Temperature(5772f, Metrics.Temperature.MType.Kelvin);
		// (5772 − 273.15) × 1.8 + 32 = 9929.9 °F.
		Assert.InRange(sun.GetSize(Metrics.Temperature.MType.Fahrenheit), 9929f, 9932f);
	}
}

public class SpaceTests : SceneTest
{
	[Fact]
	public void DistancesCarryBetweenScales()
	{
		// 1 AU is 149,597,870.7 km.
		Assert.InRange(MDist.CreateAU(1f).GetSize(3), 149597000f, 149598000f);
		// 1 pc is about 206,265 AU.
		Assert.InRange(MDist.CreatePC(1f).GetSizeAU(), 206255f, 206275f);
		// 1 ly is about 63,241 AU.
		Assert.True(MDist.CreateLY(1f) > MDist.CreateAU(60000f));
	}

	[Fact]
	public void PositionsCarryBetweenSpaces()
	{
		MSpace earth = new MSpace();
		earth.SetVectorAU(1f, 0f, 0f);
		MSpace moon = new MSpace();
		moon.SetVectorMetrics(MDist.MType.Km, 149597870f + 384400f, 0f, 0f);
		// The Moon sits 384,400 km beyond the Earth on the same axis, so only that gap remains.
		Assert.InRange(MSpace.Distance(earth, moon, 3), 384300f, 384500f);
		Assert.InRange(earth.GetVector(3).x, 149597000f, 149598000f);
		float lat, lon;
		moon.GetLatLon(out lat, out lon);
		// On the x axis, so latitude 0.
		Assert.Equal(0f, lat, 3);
	}
}

public class StarTests : SceneTest
{
	static StarSpectralClassHelperTable Table()
	{
		StarSpectralClassHelperTable table = Add<StarSpectralClassHelperTable>();
		// FromJsonOverwrite fills the component's serialized fields from the resource's JSON.
		JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("StarSpectralClassHelperTable").text, table);
		return table;
	}

	[Fact]
	public void SpectralClassGivesTemperatureColourAndText()
	{
		SpectralClass sun = SpectralClass.Parse("G2V");
		Assert.Equal(SpectralClass.MKClass.G, sun.mkClass);
		Assert.Equal(2f, sun.mkClassExt);
		Assert.Equal(SpectralClass.YerkesClass.V, sun.yerkesClass);
		Assert.Equal(5770f, Table().FindTemperatureK(sun), 0);
		Assert.Equal("Yellow Dwarf", SpectralClass.GetStarTypeName(sun, float.NaN));
		Assert.Equal("Red Supergiant", SpectralClass.GetStarTypeName(SpectralClass.Parse("M1-M2Ia-Iab"), float.NaN));
		Assert.Equal("Main sequence star", SpectralClass.GetStarTypeName(SpectralClass.Parse("A0V"), float.NaN));

		Color yellow = SpectralClass.GetStarGradient(0.65f, sun).Evaluate(0f);
		Color blue = SpectralClass.GetStarGradient(-0.3f, "B0V").Evaluate(0f);
		Assert.True(yellow.r > yellow.b);
		Assert.True(blue.b > blue.r);
	}

	[Fact]
	public void TableFillsWhatTheClassLeavesOut()
	{
		StarSpectralClassHelperTable table = Table();
		// between the rows of G0V and G2V, the nearest row below G5V, and from the colour index alone
		Assert.Equal(5845f, table.FindTemperatureK(SpectralClass.Parse("G1V")), 0);
		Assert.Equal(5770f, table.FindTemperatureK(SpectralClass.Parse("G5V")), 0);
		Assert.Equal(3850f, table.FindTemperatureK(null, 1.4f), 0);
		// A class with no row in the table gives NaN, not an exception.
		Assert.True(float.IsNaN(table.FindTemperatureK(SpectralClass.Parse("DA2"))));
	}

	[Fact]
	public void DesignationNamesTheStar()
	{
		// Betelgeuse: 58 Orionis, Alpha Orionis
		Assert.Equal("58 Alp Ori", BayerFlamsteedDesignation.GetCombinedName(58, 0, -1, 59, true, true));
		Assert.Equal("58 Alpha Orionis", BayerFlamsteedDesignation.GetCombinedName(58, 0, -1, 59, false, false));
		// -1 for both of the first two numbers gives an empty name, and so does constellation 88.
		Assert.Equal("", BayerFlamsteedDesignation.GetCombinedName(-1, -1, -1, 59, true, true));
		Assert.Equal("", BayerFlamsteedDesignation.GetCombinedName(58, 0, -1, 88, true, true));
	}
}
