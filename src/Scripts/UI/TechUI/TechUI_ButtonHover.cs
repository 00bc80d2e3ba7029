/*
 * Colours a UI button for hover and selection. Start records each listed object's starting Image
 * or TextMeshPro colour. UpdateStats then blends hover objects toward HoverColor by the tweened or
 * raw hover value, and selection objects toward SelColor by the selection flag. With exactly one
 * colour and no objects listed, the button's own Image is used. Hovering plays a sound, and clicks
 * play a click sound.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TechUI_ButtonHover : UI_Stats_Element_Tween
{
	public bool tween = true;
	public Color[] HoverColor;
	public GameObject[] HoverColorObjects;
	protected Color[] HoverColorStart;

	public Color[] SelColor;
	public GameObject[] SelColorObjects;
	protected Color[] SelColorStart;

	public bool sel;

	void LateUpdate()
	{
		sel = stats.sel.v;
	}

	protected override void Start()
	{
		base.Start();
		if (HoverColorObjects == null || HoverColorObjects.Length == 0)
		{
			// It auto-fills only when exactly one colour is given, because colours pair with
			// objects by index.
			if (GetComponent<Image>() != null && HoverColor != null && HoverColor.Length == 1)
			{
				HoverColorObjects = new GameObject[] { this.gameObject };
			}
		}
		if (SelColorObjects == null || SelColorObjects.Length == 0)
        {
			if (GetComponent<Image>() != null && SelColor != null && SelColor.Length == 1)
            {
				SelColorObjects = new GameObject[] { this.gameObject };
			}
        }

		if (tween)
		{
			statsTween.over.change += UpdateStats;
		}
		else
		{
			stats.over.change += UpdateStats;
		}
		HoverColorStart = new Color[HoverColorObjects.Length];
		for (int i = 0; i < HoverColorObjects.Length; i++)
		{
			HoverColorStart[i] = GetObjectColor(HoverColorObjects[i]);
		}

		// Selection changes always update at once, without a tween.
		stats.sel.change += UpdateStats;
		SelColorStart = new Color[SelColorObjects.Length];
		for (int i = 0; i < SelColorObjects.Length; i++)
		{
			SelColorStart[i] = GetObjectColor(SelColorObjects[i]);
		}

		stats.over.change += TriggerSoundOver;
		// Applies colours immediately so the button shows its current state from the start.
		UpdateStats();
	}

	protected override void ClickTrigger()
	{
		base.ClickTrigger();
		com.kleberswf.lib.core.Singleton<AudioManager>.Instance.sfx.Play(AudioSFX.SoundType.ButtonClick, AudioSFX.SoundPriorityButtonClick, this);
	}

	private void TriggerSoundOver()
	{
		if (stats.over.v)
		{
			com.kleberswf.lib.core.Singleton<AudioManager>.Instance.sfx.Play(AudioSFX.SoundType.ButtonOver, AudioSFX.SoundPriorityButtonOver, this);
		}
	}

	protected void UpdateStats()
	{
		// Hover color
		for (int i = 0; i < HoverColorObjects.Length; i++)
		{
			SetObjectColor(
				HoverColorObjects[i],
				Color.Lerp(
					i < HoverColorStart.Length ? HoverColorStart[i] : HoverColorStart[0],
					HoverColor[i],
					tween ? statsTween.over.v : (stats.over.v ? 1 : 0)
					)
			);
		}

		// Sel color
		for (int i = 0; i < SelColorObjects.Length; i++)
		{
			// An object in both lists keeps its hover colour while unselected, so clearing
			// selection doesn't overwrite the hover tint. Objects only in the selection list
			// return to their start colour.
			if (stats.sel.v || System.Array.IndexOf(HoverColorObjects, SelColorObjects[i]) == -1)
			{
				SetObjectColor(
					SelColorObjects[i]
					, Color.Lerp(
						i < SelColorStart.Length ? SelColorStart[i] : SelColorStart[0]
						, SelColor[i]
						, stats.sel.v ? 1 : 0)
					);
			}
		}
	}

	/// <summary>
	/// An Image takes precedence over TextMeshProUGUI, and an object with neither reads as black.
	/// </summary>
	public static Color GetObjectColor(GameObject Object)
	{
		Image img = Object.GetComponent<Image>();
		if (img != null)
		{
			return img.color;
		}
		TextMeshProUGUI t = Object.GetComponent<TextMeshProUGUI>();
		if (t != null)
		{
			return t.color;
		}
		return Color.black;
	}

	/// <summary>
	/// An object with neither component is left unchanged.
	/// </summary>
	public static void SetObjectColor(GameObject Object, Color color)
	{
		Image img = Object.GetComponent<Image>();
		if (img != null)
		{
			img.color = color;
			return;
		}
		TextMeshProUGUI t = Object.GetComponent<TextMeshProUGUI>();
		if (t != null)
		{
			t.color = color;
			return;
		}
	}
}
