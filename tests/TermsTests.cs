using Player;
using UnityEngine;
using Xunit;

// The language source's jobs, from the SSS3 start past the intro and the login's trial: the terms in each
// language of the source, and what the code builds from them.
public class TermsTests : SceneTest
{
	const string Screens = Sss3Scene.ScreensPath;

	/// <summary>
	/// Every click is followed by a wait, 10 frames unless a longer one is given.
	/// </summary>
	static void Click(string path, int frames = 10)
	{
		Program.Click(Program.Find(Screens + path));
		PlayerLoop.Frames(frames);
	}

	static string Texts(string path)
	{
		return Program.Print(Program.Find(Screens + path));
	}

	// a Messier object chosen in the view select's Messier list opens its menu with its names; the languages of the
	// options' list change them, and Hebrew's are shown right to left
	[Fact]
	public void MessierListOpensTheObjectsMenuAndChoosingALanguageChangesItsTextsHebrewRightToLeft()
	{
		StartSss3PastLogin();
		Assert.Contains("Distance", Texts("sceneView"));
		Click("sceneView/controls/leftPanel/buttonView");
		Click("viewSelectList/viewsList/buttonMessier");
		Click("viewSelectList/messierList/enhancedScroller/Container/rowPrefab(Clone)/buttonsParent/ButtonMessier_1", 30);
		// The menu's texts list Messier, 31 and the object's name, in that order.
		Assert.Contains("texts=[Messier | 31 | Andromeda Galaxy", Texts("sceneView/planetMenu"));
		Click("sceneView/planetMenu/buttonClose", 60);

		// the list holds the source's languages; Spanish changes the texts
		Click("sceneView/controls/leftPanel/buttonOptions", 20);
		Click("options/buttonSystemSettings", 20);
		Assert.Contains("Language: English", Texts("options/contentSystemSettings/buttonLanguageField"));
		Choose("Cell_Spanish");
		// The language cell sets I2 Localization's current language, whose code is checked here.
		Assert.Equal("es", I2.Loc.LocalizationManager.CurrentLanguageCode);
		Assert.Contains("Idioma: Spanish", Texts("options/contentSystemSettings/buttonLanguageField"));
		Assert.Contains("Galaxia de Andrómeda", PlanetMenu());

		// Hebrew: its texts, shown right to left
		Choose("Cell_Hebrew");
		Assert.Equal("he", I2.Loc.LocalizationManager.CurrentLanguageCode);
		Assert.Contains("Hebrew :הפש", Texts("options/contentSystemSettings/buttonLanguageField"));
		string menu = PlanetMenu();
		Assert.Contains("גלקסיית אנדרומדה", menu);
		// The Hebrew name is found both as written and reversed; the reversed form is what the
		// right-to-left display adds.
		Assert.Contains("הדמורדנא תייסקלג", menu);

		// back to English, left to right again
		Choose("Cell_English");
		menu = PlanetMenu();
		Assert.Contains("Andromeda Galaxy", menu);
		// With English back, the reversed form of its name is gone, so right-to-left handling has
		// stopped.
		Assert.DoesNotContain("yxalaG", menu);
	}

	// the language button of the system settings, then the language's cell in the list
	static void Choose(string cell)
	{
		Click("options/contentSystemSettings/buttonLanguage", 20);
		Click("optionsVList/contentSelectLanguage/enhancedScroller/Container/" + cell, 30);
	}

	// the Messier object's menu, opened again from the selection panel after the options, then closed for the options
	static string PlanetMenu()
	{
		// The options are closed and the menu is reopened from the selection panel so that its
		// texts are read again in the chosen language. The options are opened once more at the end
		// so that the next Choose finds them.
		Click("options/buttonOK", 20);
		Click("sceneView/controls/selPanel/button", 30);
		string texts = Texts("sceneView/planetMenu");
		Click("sceneView/planetMenu/buttonClose", 60);
		Click("sceneView/controls/leftPanel/buttonOptions", 20);
		return texts;
	}
}
