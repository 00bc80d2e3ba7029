/*
 * View selection screen. Init binds each button to start a VR point or the intro view. LateUpdate
 * highlights the button of the current or pending point and rewrites the ISS labels from a live
 * position calculation every frame.
 */
using UnityEngine;
using TMPro;

namespace DrariFen.VR.UI.Screens {

	/// <summary>
	/// Screen to select a view (360, 360º or VR custom point of view)
	/// </summary>

	public class VRUIScreen_ViewSelect : VRUIScreen {

		//===================================== Screen content ==============

		public DrariFen.UI.UIButton buttonApollo11, buttonCuriosityRover, buttonISS, buttonSolarSystem, buttonNightSky, buttonIntro;
		private DrariFen.UI.UIButton[] buttons;

		public TextMeshProUGUI fieldISS1, fieldISS2;

		//===================================== Init ======================

		public override void Init(VRUIControl _ui) {
			base.Init(_ui);

			//Buttons
			
			buttonApollo11.onClick += () => ui.engine.StartView_VRPoint(VRPoints.VRPointType.MoonApollo11);
			buttonCuriosityRover.onClick += () => ui.engine.StartView_VRPoint(VRPoints.VRPointType.MarsCuriosity);
			buttonISS.onClick += () => ui.engine.StartView_VRPoint(VRPoints.VRPointType.ISS);
			buttonSolarSystem.onClick += () => ui.engine.StartView_VRPoint(VRPoints.VRPointType.SolarSystem);
			buttonNightSky.onClick += () => ui.engine.StartView_VRPoint(VRPoints.VRPointType.Nightsky);
			buttonIntro.onClick += () => ui.engine.StartView_Intro();

			buttons = new DrariFen.UI.UIButton[] {buttonISS, buttonCuriosityRover, buttonApollo11, buttonSolarSystem, buttonNightSky, buttonIntro};
		}
		
		//===================================== Update =====================================================

		private CalcTle calcISS;
		private VRPoints.VRPointType selType;

		protected override void LateUpdate() {
			base.LateUpdate();
			// ui stays null until Init runs, so updates wait for it.
			if (ui != null) {
				UpdateButtonsSel();
				UpdateButtonTexts();
			}

		}

		//"Buttons" sel

		private void UpdateButtonsSel() {
			var curPointType = ui.engine.points.pointType;
			// A pending point takes priority over the current one, so the highlight moves as soon
			// as a switch is requested.
			if (ui.engine.points.pointTypePending != VRPoints.VRPointType.None) curPointType = ui.engine.points.pointTypePending;
			// Selection flags are rewritten only when the chosen point type changes.
			if (selType == curPointType) return;
			selType = curPointType;
			buttonISS.sel.v = selType == VRPoints.VRPointType.ISS;
			buttonCuriosityRover.sel.v = selType == VRPoints.VRPointType.MarsCuriosity;
			buttonApollo11.sel.v = selType == VRPoints.VRPointType.MoonApollo11;
			buttonSolarSystem.sel.v = selType == VRPoints.VRPointType.SolarSystem;
			buttonNightSky.sel.v = selType == VRPoints.VRPointType.Nightsky;
			// The intro button is never highlighted here.
			buttonIntro.sel.v = false;
		}

		//"Buttons" texts

		public void UpdateButtonTexts() {
			// Looked up once from the "iss" body entry and cached; the dictionary must contain
			// that key.
			if (calcISS == null) calcISS = ui.engine.view.elementsAll.bodyIDDict["iss"].calc.tle;
			// Recomputed at the current Julian date on every update.
			calcISS.SetJD(Date.JDNow());
			// Altitude is rounded to one decimal, so 408.26 shows as 408.3km above Earth. Latitude
			// and longitude use their absolute values with N/S or E/W, so a latitude of -51.64
			// shows as Lat 51.6 S with a superscript o.
			fieldISS1.text =
					(Mathf.Round(calcISS.altitude * 10) / 10.0f).ToString() + "km above Earth";
			fieldISS2.text =
					"Lat " + (Mathf.Round(Mathf.Abs(calcISS.latitude) * 10) / 10.0f).ToString("###.0").Trim() +
					"<sup>o</sup> " + (calcISS.latitude >= 0 ? "N" : "S") + ", "
					+
					"Lon " + (Mathf.Round(Mathf.Abs(calcISS.longitude) * 10) / 10.0f).ToString("###.0").Trim() +
					"<sup>o</sup> " + (calcISS.longitude >= 0 ? "E" : "W");
		}

	}
}
