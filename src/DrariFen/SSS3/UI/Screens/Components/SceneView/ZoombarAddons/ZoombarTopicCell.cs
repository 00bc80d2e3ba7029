/*
 * Shows one zoom bar topic label whose color follows the public sel flag. Awake and every
 * LateUpdate recolor it, and Clear resets the text, the flag and the color.
 */
using System;
using DrariFen;
using DrariFen.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DrariFen.SSS3.UI.Screens.Components.SceneView.ZoombarAddons;

public class ZoombarTopicCell : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI text;

	[SerializeField]
	private Color textColorDef;

	[SerializeField]
	private Color textColorSel;

	[NonSerialized]
	public bool sel;

	public void SetText(string _text)
	{
		text.text = _text;
	}

	public void Clear()
	{
		text.text = "";
		sel = false;
		((Graphic)text).color = textColorDef;
	}

	private void Awake()
	{
		UpdateTopic();
	}

	private void LateUpdate()
	{
		UpdateTopic();
	}

	private void UpdateTopic()
	{
		((Graphic)text).color = (sel ? textColorSel : textColorDef);
	}
}
