/*
 * Labels the scene overlay with the name and type of the body shown in the planet-system view, and
 * forwards back, options and find clicks to public actions. OnEnable subscribes to body changes
 * and localization events, unsubscribing first so a handler is never added twice, and refreshes
 * the labels at once. OnDisable removes both subscriptions.
 */
using System;
using TMPro;
using UnityEngine;

public class ControlUI_PlanetViewScene : MonoBehaviour
{
	public UI_Stats_Element ButtonBack;

	public UI_Stats_Element ButtonOptions;

	public UI_Stats_Element ButtonFind;

	public TextMeshProUGUI T_BodyTopic;

	public TextMeshProUGUI T_BodyType;

	public Action OnButtonBack;

	public Action OnButtonOptions;

	public Action OnButtonFind;

	[NonSerialized]
	public SolarBody Body;

	private void Awake()
	{
		ButtonBack.onClick += delegate
		{
			if (OnButtonBack != null)
			{
				OnButtonBack();
			}
		};
		ButtonOptions.onClick += delegate
		{
			if (OnButtonOptions != null)
			{
				OnButtonOptions();
			}
		};
		ButtonFind.onClick += delegate
		{
			if (OnButtonFind != null)
			{
				OnButtonFind();
			}
		};
	}

	private void OnEnable()
	{
		ControlSSS3.A.view_planetSystem.body.change -= OnPlanetViewBodyChange;
		ControlSSS3.A.view_planetSystem.body.change += OnPlanetViewBodyChange;
		I2.Loc.LocalizationManager.OnLocalizeEvent -= UpdateTopic;
		I2.Loc.LocalizationManager.OnLocalizeEvent += UpdateTopic;
		OnPlanetViewBodyChange();
	}

	private void OnDisable()
	{
		ControlSSS3.A.view_planetSystem.body.change -= OnPlanetViewBodyChange;
		I2.Loc.LocalizationManager.OnLocalizeEvent -= UpdateTopic;
	}

	private void OnPlanetViewBodyChange()
	{
		Body = ControlSSS3.A.view_planetSystem.body.v;
		UpdateTopic();
	}

	/// <summary>
	/// Also runs on each localization event, so the texts follow the current language.
	/// </summary>
	private void UpdateTopic()
	{
		T_BodyTopic.text = Control.A.solarSystem.GetBodyTopic(Body);
		T_BodyType.text = Control.A.solarSystem.GetBodyTypeTopic(Body);
	}
}
