/*
 * Base for a VR viewpoint component whose inspector fields describe where and when the view is
 * placed. SetPoint pushes those fields into the shared view and engine: schematized sizes, date
 * and play mode, focus element, position and rotation, and optionally a first-person character
 * controller. UnsetPoint turns that controller off again. Subclasses override the two text getters
 * and use the protected helpers to format the engine's current date or location for TextMeshPro,
 * where <br> breaks lines.
 */
using UnityEngine;
using System;
using static DrariFen.Model;
using DrariFen.Stars;
using DrariFen.ViewAddons;
using TMPro;

//----------------------------------------------------
// Base class for Viewpoints in VR App (use with VRPoints).
//----------------------------------------------------
namespace DrariFen.VR {
	public class VRPoint : MonoBehaviour {
		/// <summary>
		/// Indexed by DateTime.Month - 1, so month 1 gives "jan" and month 12 gives "dec".
		/// </summary>
		static public string[] monthNamesShort = {"jan", "feb", "mar", "apr", "may", "jun", "jul", "aug", "sep", "oct", "nov", "dec"};
		public Element.Target parentTarget;
		public Element parent {get{return parentTarget.GetElement();}}
		public Boolean useCharacterController = true;
		public float CCHeight = 1.0f;
		public float CCRadius = 1.0f;
		public float moveSpeed = 1.0f;
		public MSpace viewPosition;
		public Quaternion viewRotation;
		public Date.PlayType playType;
		public float playSpeed;
		public double jd;
		/// <summary>
		/// When true, SetPoint sets the schematizer size scale to 1, and when false to 0; SetPoint
		/// always sets distance schematizing to 0.
		/// </summary>
		public bool schematizeSizes = false; // otherwise schematizeDistances
		public int CCSpace;
		public float CCYCenterPercent;
		public bool changeAmbient = false;
		public Color ambientColor = Color.white;
		public VRPoints control;
		public VREngine engine {get {return control.engine;}}
		public View view {get {return control.engine.view;}}
		public TextMeshProUGUI[] texts1;
		public TextMeshProUGUI[] texts2;

		public virtual void SetPoint() {
			view.addons.schematizer.gameObject.SetActive(schematizeSizes);
			view.addons.schematizer.SchematizeSizes(schematizeSizes ? 1f : 0f, false);
			view.addons.schematizer.SchematizeDistances(0f, false);
			engine.date.SetJDate(jd);
			engine.date.playSpeed = playSpeed;
			engine.date.SetPlayType(playType);
			view.target.focus.SetElement(parent);
			view.target.position.CopyFrom(viewPosition);
			view.target.rotation = viewRotation;
			// Every interact addon is deactivated first, so only the first-person controller
			// below, if used, stays active.
			foreach (ViewAddon addon in view.addons.all) {
				if (addon is ViewInteract) (addon as ViewInteract).gameObject.SetActive(false);
			}
			if (useCharacterController) {
				view.addons.interactFirstPerson.gameObject.SetActive(true);
				view.addons.interactFirstPerson.enabled = true;
				view.addons.interactFirstPerson.characterSpace = CCSpace;
				view.addons.interactFirstPerson.characterHeight = CCHeight;
				view.addons.interactFirstPerson.characterRadius = CCRadius;
				view.addons.interactFirstPerson.characterYCenterPercent = CCYCenterPercent;
				view.addons.interactFirstPerson.moveSpeedMaxMSpace.size = moveSpeed;
				view.addons.interactFirstPerson.moveSpeedMaxMSpace.space = CCSpace;
				// CCSpace sets both the character space and the move speed space, and the reset
				// flag is raised only after all values are in place.
				view.addons.interactFirstPerson.SetResetFlag();
			}
			// The ambient light is changed only when requested, and UnsetPoint does not restore
			// it.
			if (changeAmbient)RenderSettings.ambientLight = ambientColor;
		}
		
		public virtual void UnsetPoint() {
			view.addons.interactFirstPerson.enabled = false;
		}
		
		public virtual string GetText1() {
			return "";
		}
		
		public virtual string GetText2() {
			return "";
		}
		
		protected string GetDateTextAct() {
			DateTime date = engine.date.date;
			DateTime dateLocal = engine.date.dateLocal;
			// Offset of local time from UTC in hours; the format prints a sign and up to two
			// decimals, so 5.5 gives "+5.5", -3 gives "-3" and 0 gives "+0".
			double diffUTC = (dateLocal - date).TotalHours;
			// Four-digit zero-padded year, short month name and two-digit day.
			string dateS = dateLocal.Year.ToString("D4") + " " + monthNamesShort[dateLocal.Month-1] + " " + dateLocal.Day.ToString("D2");
			string timeS = dateLocal.Hour.ToString("D2") + ":" + dateLocal.Minute.ToString("D2") + ":" + dateLocal.Second.ToString("D2");
			string utcS = "UTC: " + diffUTC.ToString("+0.##;-0.##;+0");
			return dateS + ", " + timeS + ", " + utcS;
		}
		
		protected string GetDateTextUTC(DateTime date) {
			string dateS = date.Year.ToString("D4") + " " + monthNamesShort[date.Month-1] + " " + date.Day.ToString("D2");
			string timeS = date.Hour.ToString("D2") + ":" + date.Minute.ToString("D2");
			string utcS = "UTC";
			return dateS + ", " + timeS + " " + utcS;
		}
		
		/// <summary>
		/// Converts decimal degrees to whole degrees, whole minutes and rounded seconds. Example:
		/// latitude 12.5 gives 12 degrees, then 0.5 * 60 = 30 minutes and 0 seconds, shown as 12°
		/// 30' 00" North; longitude -0.75 gives 0, 45 and 0 with "West". A value of zero counts as
		/// North or East.
		/// </summary>
		protected string GetLocationTextActLines2() {
			//S: 4°53'17.61" E: 89°23'11.39"
			float lat = engine.geo.lat;
			float lon = engine.geo.lon;
			int latSign = lat < 0 ? -1 : 1;
			float latA = Mathf.Abs(lat);
			int latD = Mathf.FloorToInt(latA);
			float latM = (latA - latD) * 60;
			int latM2 = Mathf.FloorToInt(latM);
			int latS = Mathf.RoundToInt((latM - latM2) * 60);
			int lonSign = lon < 0 ? -1 : 1;
			lon = Mathf.Abs(lon);
			int lonD = Mathf.FloorToInt(lon);
			lon = (lon - lonD) * 60;
			int lonM = Mathf.FloorToInt(lon);
			lon = (lon - lonM) * 60;
			int lonS = Mathf.RoundToInt(lon);
			string latS2 = "Latitude: " + latD.ToString("D2") + "° " + latM2.ToString("D2") + "' " + latS.ToString("D2") + "\" " + (latSign == 1 ? "North" : "South");
			string lonS2 = "Longitude: " + lonD.ToString("D2") + "° " + lonM.ToString("D2") + "' " + lonS.ToString("D2") + "\" " + (lonSign == 1 ? "East" : "West");
			return latS2 + "<br>" + lonS2;
		}

		/// <summary>
		/// Prints the absolute degree values with the float's default formatting and a hemisphere
		/// letter, with no split into minutes and seconds.
		/// </summary>
		protected string GetLocationTextActLine1() {
			float lat = engine.geo.lat;
			float lon = engine.geo.lon;
			int latSign = lat < 0 ? -1 : 1;
			float latA = Mathf.Abs(lat);
			int lonSign = lon < 0 ? -1 : 1;
			lon = Mathf.Abs(lon);

			string latS2 = "Lat: " + latA + "°" + (latSign == 1 ? "N" : "S");
			string lonS2 = "Lon: " + lon + "°" + (lonSign == 1 ? "E" : "W");
			return latS2 + " " + lonS2;
		}
	}
}
