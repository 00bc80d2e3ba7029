/*
 * Fills one search-result cell: SetResult picks the solar body, constellation or star named by the
 * result and writes its main name and a localized type label. Constellations and stars also show
 * their other known names. Those names are ordered by edit distance to the search text, so the
 * closest match becomes the heading and the rest form a comma-separated list. A click passes the
 * stored result to onButton.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using TMPro;
using I2.Loc;

public class ControlUI_SearchManualCell : MonoBehaviour {

	public UI_Stats_Element button;
	public TextMeshProUGUI topic;
	public TextMeshProUGUI textType;
	public TextMeshProUGUI textAltNames;

	public SearchNames.Result result;
	public Action<SearchNames.Result> onButton;
	
	void Awake() {
		button.onClick += OnClick;
	}

	void OnClick() {
		if(onButton!=null)
			onButton(result);
	}

	public void SetResult(SearchNames.Result _result, string searchName) {
		result = _result;
		switch(result.type) {
			case SearchNames.Result.Type.Body:
				SetBody(Control.A.solarSystem.Bodies[result.id], searchName);
				break;
			case SearchNames.Result.Type.Constellation:
				SetConstellation(StarsList.A.constellations[result.id], searchName);
				break;
			case SearchNames.Result.Type.Star:
				SetStar(StarsList.A.stars[result.id], searchName);
				break;
		}
		// Renames the GameObject after the shown heading.
		name = "Cell_"+topic.text;
	}

	public void SetBody(SolarBody body, string searchName) {
		topic.text = Control.A.solarSystem.GetBodyTopic(body);

		switch(body.type) {
			case SolarBody.Type.Star:
				textType.text = LocalizationManager.GetTranslation("objects/types/star");
				break;
			case SolarBody.Type.Planet:
				textType.text = LocalizationManager.GetTranslation("objects/types/planet");
				break;
			default:
				textType.text = Control.A.solarSystem.GetBodyTypeTopic(body);
				break;
		}

		// Bodies show no alternative names.
		textAltNames.gameObject.SetActive(false);
	}

	public void SetConstellation(ConstellationInfo constellation, string searchName) {
		string[] names = GetSortedCopy(SearchNames.A.constellations.names[constellation.id], searchName);
		topic.text = names[0];
		textType.text = LocalizationManager.GetTranslation("objects/types/constellation");
		textAltNames.text = "";
		// Joins every name after the first with commas, e.g. sorted names {A, B, C} give heading A
		// and the line "B, C".
		for(int i=1; i<names.Length; i++) {
			textAltNames.text += (!String.IsNullOrEmpty(textAltNames.text) ? ", " : "")+names[i];
		}
		// The alternative-name line is hidden when there is only one name.
		textAltNames.gameObject.SetActive(!String.IsNullOrEmpty(textAltNames.text));
	}

	public void SetStar(StarInfo star, string searchName) {
		string[] names = GetSortedCopy(SearchNames.A.stars.names[star.key], searchName);
		topic.text = names[0];
		textType.text = LocalizationManager.GetTranslation("objects/types/star");
		textAltNames.text = "";
		for(int i=1; i<names.Length; i++) {
			textAltNames.text += (!String.IsNullOrEmpty(textAltNames.text) ? ", " : "")+names[i];
		}
		textAltNames.gameObject.SetActive(!String.IsNullOrEmpty(textAltNames.text));
	}

	/// <summary>
	/// Returns a new array of the names sorted by ascending DistAdv to the search text, leaving the
	/// source array untouched; Array.Sort is not stable, so names at equal distance may come out in
	/// any order.
	/// </summary>
	private string[] GetSortedCopy(string[] names, string searchName) {
		NameDist[] temp = new NameDist[names.Length];
		string[] copy = new string[names.Length];
		
		for(int i=0; i<names.Length; i++) {
			temp[i].name = names[i];
			temp[i].dist = SearchNames.Levenshtein.DistAdv(searchName, names[i]);
		}
	
		Array.Sort(temp, NamesComparer);

		for(int i=0; i<names.Length; i++) {
			copy[i] = temp[i].name;
		}

		return copy;
	}

	private int NamesComparer(NameDist n1, NameDist n2) {
		if(n1.dist<n2.dist)
			return -1;
		else if(n1.dist>n2.dist)
			return 1;
		
		return 0;
	}

	private struct NameDist {
		public string name;
		public int dist;
	}
}
