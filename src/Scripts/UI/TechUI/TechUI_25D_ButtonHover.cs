/*
 * Hover feedback for a 2.5D button. The tweened hover value pushes HoverObjects forward along
 * local Z by up to HoverZ and blends the ColorObjects images toward HoverColor. The raw hover flag
 * plays a hover sound, and clicks play a click sound.
 */
using UnityEngine;
using UnityEngine.UI;
public class TechUI_25D_ButtonHover : UI_Stats_Element_Tween
{
	public float HoverZ;
	public Color HoverColor;
	public GameObject[] HoverObjects;
	public GameObject[] ColorObjects;
	private Color ColorStart;

	protected override void Start()
	{
		base.Start();
		statsTween.over.change += UpdateStats;
		stats.over.change += TriggerSoundOver;

		if (ColorObjects.Length > 0)
		{
			// The first colour object's starting colour is the base for every colour object.
			ColorStart = ColorObjects[0].GetComponent<UnityEngine.UI.Image>().color;
		}
	}
	protected override void ClickTrigger()
	{
		base.ClickTrigger();
		com.kleberswf.lib.core.Singleton<AudioManager>.Instance.sfx.Play (AudioSFX.SoundType.ButtonClick, AudioSFX.SoundPriorityButtonClick, this);	
	}

    private void TriggerSoundOver()
    {
		if (stats.over.v)
		{
			com.kleberswf.lib.core.Singleton<AudioManager>.Instance.sfx.Play (AudioSFX.SoundType.ButtonOver, AudioSFX.SoundPriorityButtonOver, this);
		}
    }

	void UpdateStats()
	{
		float val = statsTween.over.v;
		foreach (GameObject i in HoverObjects)
		{
			RectTransform ie = i.GetComponent<RectTransform>();
			i.GetComponent<RectTransform>().localPosition = new Vector3(ie.localPosition.x, ie.localPosition.y, val * HoverZ);
		}
		foreach (GameObject oe in ColorObjects)
		{
			oe.GetComponent<UnityEngine.UI.Image>().color = Color.Lerp(ColorStart, HoverColor, val);
		}
	}
}
