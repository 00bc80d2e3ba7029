/*
 * Shows a main line and a sub line, each as plain text or as a localization key, with the key
 * taking priority. Set stores the four strings, hides empty lines, calls Show on the hide-on-time
 * control and subscribes to language changes only when a key is present. Clear empties the texts
 * and unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

public class ControlUI_ScreenTopics : MonoBehaviour {
	public TextMeshProUGUI T_Main;
	public TextMeshProUGUI T_Sub;
	public TechUI_HideOnTime control;
	string main = "";
	string mainLocalized = "";
	string sub = "";
	string subLocalized = "";

	public void Set(string _main, string _mainLocalized, string _sub, string _subLocalized)
	{
		// When all four strings are unchanged, nothing is touched, including the control.
		if(main == _main && mainLocalized == _mainLocalized && sub == _sub && subLocalized == _subLocalized)
			return;
		
		main = _main;
		sub = _sub;
		mainLocalized = _mainLocalized;
		subLocalized = _subLocalized;
		
		T_Main.gameObject.SetActive(main != "" || mainLocalized != "");
		T_Sub.gameObject.SetActive(sub != "" || subLocalized != "");
		
		control.Show(false);
		// Removing first keeps at most one subscription.
		LocalizationManager.OnLocalizeEvent -= UpdateText;
		if(mainLocalized != "" || subLocalized != "")
			LocalizationManager.OnLocalizeEvent += UpdateText;
		
		UpdateText();
	}
	public void Clear()
	{
		main = "";
		sub = "";
		mainLocalized = "";
		subLocalized = "";
		T_Main.text = "";
		T_Sub.text = "";
		LocalizationManager.OnLocalizeEvent -= UpdateText;
	}
	
	void OnEnable()
	{
		// Shown again on enable only when plain main or sub text is set.
		if(main != "" || sub != "")
			control.Show(false);
	}
	void UpdateText()
	{
		T_Main.text = mainLocalized != "" ? LocalizationManager.GetTranslation(mainLocalized) : main;
		T_Sub.text = subLocalized != "" ? LocalizationManager.GetTranslation(subLocalized) : sub;
	}
}
