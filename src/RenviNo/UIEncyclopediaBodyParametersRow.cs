/*
 * Shows one body parameter as a pair of localized texts, its type name and its value. The texts
 * are refilled when a different parameter is set, on enable, and on each localize event.
 */
using UnityEngine;
using TMPro;
using I2.Loc;

public class UIEncyclopediaBodyParametersRow : MonoBehaviour
{
	public TextMeshProUGUI T_ParamName;
	public TextMeshProUGUI T_ParamValue;
	public GameObject bg;

	private UIEncyclopediaBodyParameters.BodyParameter param;

	public void SetParam(UIEncyclopediaBodyParameters.BodyParameter _param)
	{
		// Passing the same reference again skips the refresh.
		if(param==_param)return;
		param = _param;
		UpdateTopic();
	}

	void OnEnable()
	{
		LocalizationManager.OnLocalizeEvent -= UpdateTopic;
		LocalizationManager.OnLocalizeEvent += UpdateTopic;
		UpdateTopic();
	}
	void OnDisable()
	{
		LocalizationManager.OnLocalizeEvent -= UpdateTopic;
	}

	void UpdateTopic()
	{
		// Until SetParam gives a parameter, the texts keep whatever they held.
		if(param==null)return;
		
		T_ParamName.text = param.GetLocalizedType();
		T_ParamValue.text = param.GetLocalizedValue();
    }
}
