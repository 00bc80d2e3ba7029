/*
 * Fills the zoom bar topic list in one of two modes. One mode is a column of field-of-view labels
 * whose highlighted cell follows the slider. The other is a single cell with the current distance
 * text. Each SetType method returns early when nothing relevant changed, and cells come from the
 * base list through AddItem.
 */
using com.kleberswf.lib.core;
using I2.Loc;
using DrariFen;
using DrariFen.UI;
using UnityEngine;
using UnityEngine.UI;

namespace DrariFen.SSS3.UI.Screens.Components.SceneView.ZoombarAddons;

public class ZoombarTopics : ItemsListInstancer<ZoombarTopicCell>
{
	public enum Type
	{
		None,
		FOVNumbers,
		DistanceTopic
	}

	private Type type;

	private MDist lastDist = new MDist();

	private bool lastDistImperial = false;

	private string localizedLang = "";

	private string localizedNameDistance = "";

	public float spacing
	{
		get
		{
			return ((HorizontalOrVerticalLayoutGroup)((Component)this).GetComponent<VerticalLayoutGroup>()).spacing;
		}
		set
		{
			((HorizontalOrVerticalLayoutGroup)((Component)this).GetComponent<VerticalLayoutGroup>()).spacing = value;
		}
	}

	public void SetTypeFOVNumbers(float fovMin, float fovMax)
	{
		if (type == Type.FOVNumbers)
		{
			return;
		}
		type = Type.FOVNumbers;
		ClearItems();
		// Builds about one label per 10 degrees. For example 30 to 90 gives round(6)+1 = 7 labels:
		// 30°, 40° and so on up to 90°. While FOV mode is already active, calls with a new range
		// are ignored.
		int topicCount = Mathf.RoundToInt((fovMax - fovMin) / 10f) + 1;
		for (int i = 0; i < topicCount; i++)
		{
			AddTopic(Mathf.Round(Mathf.Lerp(fovMin, fovMax, (float)i / ((float)topicCount - 1f))) + "°");
		}
	}

	public void SetTypeDistanceTopic(MDist dist)
	{
		// The cell is rebuilt only when the mode, the distance or the imperial setting changed.
		// lastDist keeps its own copy through CopyFrom, so later edits to dist are detected.
		if (type == Type.DistanceTopic && (Metrics)dist == (Metrics)lastDist && lastDistImperial == Singleton<MetricSystem>.Instance.distance.IsImperial())
		{
			return;
		}
		type = Type.DistanceTopic;
		lastDist.CopyFrom(dist);
		lastDistImperial = Singleton<MetricSystem>.Instance.distance.IsImperial();
		if (items.Count != 1)
		{
			ClearItems();
			AddItem();
		}
		dist.ToStringLabel(out var numFloat, out var scale, out var distType, true, Singleton<MetricSystem>.Instance.distance.IsImperial(), true);
		string localizedAbbr = scale.GetLocalizedAbbr();
		string numStr = "";
		// Builds the unit text: an optional scale abbreviation plus the type name, with the last
		// flag true when the number exceeds 1 or scale.space is above 0.
		string text = ((!string.IsNullOrEmpty(localizedAbbr)) ? (localizedAbbr + " ") : "") + MDist.GetTypeName(distType, true, numFloat > 1f || scale.space > 0);
		// The "distance" translation is cached and fetched again only when the language code
		// changes.
		if (localizedLang != LocalizationManager.CurrentLanguageCode)
		{
			localizedLang = LocalizationManager.CurrentLanguageCode;
			localizedNameDistance = LocalizationManager.GetTranslation("basics/distance");
		}
		// Formats the number by size. For example 3.14159 gives "3.14", 42.37 gives "42.4", 512.6
		// gives " 513", and 1234567 gives "1 234 567" once the leading spaces are trimmed.
		if (numFloat < 10f)
		{
			numStr = numFloat.ToString("0.00");
		}
		else if (numFloat < 100f)
		{
			numStr = numFloat.ToString("00.0");
		}
		else if (numFloat < 1000f)
		{
			numStr = numFloat.ToString(" ###");
		}
		else
		{
			numStr = numFloat.ToString("### ### ### ### ### ###").Trim();
		}
		items[0].SetText(localizedNameDistance + " <mspace=10>" + numStr + "</mspace> " + text);
	}

	public void UpdateSliderPercent(float percent)
	{
		if (type == Type.FOVNumbers)
		{
			// Highlights the cell nearest the slider. For example 7 cells at 0.5 gives index
			// round(3) = 3. It has no effect in distance mode.
			int selIndex = Mathf.RoundToInt(percent * (float)(items.Count - 1));
			for (int i = 0; i < items.Count; i++)
			{
				ZoombarTopicCell zoombarTopicCell = items[i];
				zoombarTopicCell.sel = i == selIndex;
			}
		}
	}

	public ZoombarTopicCell AddTopic(string text)
	{
		ZoombarTopicCell zoombarTopicCell = AddItem();
		((Object)zoombarTopicCell).name = "Topic_" + text;
		zoombarTopicCell.SetText(text);
		return zoombarTopicCell;
	}

	/// <summary>
	/// Resets every cell before the base clear, so no cell keeps its text, selection or selected
	/// color.
	/// </summary>
	public override void ClearItems()
	{
		foreach (ZoombarTopicCell item in items)
		{
			item.Clear();
		}
		base.ClearItems();
	}
}
