/*
 * Fills and lays out a star information table in the UI. Each SetFrom method first wipes all
 * cached values with ClearValues. It then copies raw values (spectral type, names, magnitudes,
 * color index, temperature, radius and mass ratios, coordinates) from a catalog index, a star node
 * or a spectral class alone, and derives "Calculated" fallbacks wherever a raw value is NaN.
 * FinalizeFieldsAndRows must be called afterwards: it picks a title layout by queue position,
 * writes the texts, hides every row whose value is NaN or empty, and stripes the rows that stay
 * visible. NaN is the "unknown" marker throughout.
 */
using System;
using System.Collections.Generic;
using com.kleberswf.lib.core;
using I2.Loc;
using DrariFen;
using DrariFen.Stars;
using TMPro;
using UnityEngine;

namespace DrariFen.SSS3.UI.Screens.Components.SceneView.PlanetMenuAddons.ContentStarsEncyclopedia;

public class StarNodeTable : MonoBehaviour
{
	/// <summary>
	/// One title layout. Any of its icon and text fields may be left unassigned;
	/// FinalizeFieldsAndRows null-checks each one before writing to it.
	/// </summary>
	[Serializable]
	public class StarTableTitle
	{
		public GameObject holder;

		public StarGradientMapIcon icon;

		public TextMeshProUGUI fieldMain;

		public TextMeshProUGUI fieldMainAlt;

		public TextMeshProUGUI fieldSub;
	}

	/// <summary>
	/// One table row. The holder toggles the row's visibility, and bg is the stripe that
	/// FinalizeFieldsAndRows enables only at even positions among the visible rows.
	/// </summary>
	[Serializable]
	public class StarTableRow
	{
		public GameObject holder;

		public GameObject bg;

		public TextMeshProUGUI field;
	}

	public StarTableTitle titleWithIcon;

	public StarTableTitle titleWithoutIcon;

	public StarTableTitle titleIconOnly;

	public StarTableRow rowSpecType;

	public StarTableRow rowRadiusRatio;

	public StarTableRow rowMassRatio;

	public StarTableRow rowTemperature;

	public StarTableRow rowRA;

	public StarTableRow rowDE;

	/// <summary>
	/// Queue position stored by FinalizeFieldsAndRows(int). It starts at 0, which selects the
	/// icon-only title. Positions 0 and 1 let calculated estimates fill empty rows. A position
	/// above 0 with no names gives a numbered fallback title.
	/// </summary>
	private int starQueue;

	/// <summary>
	/// Reused list, rebuilt on every finalize in fixed display order so the stripes can alternate.
	/// </summary>
	private List<StarTableRow> visibleRows = new List<StarTableRow>();

	private string starName = "";

	private string starNameAlt = "";

	private SpectralClass.StarBaseType starBaseType;

	private SpectralClass.StarColorType starColorType;

	private string specType = "";

	private SpectralClass specClass;

	/// <summary>
	/// NaN until a SetFrom method fills it. A NaN raw value either hides its row or is replaced by
	/// its calculated counterpart.
	/// </summary>
	private float absMag = float.NaN;

	private float appMag = float.NaN;

	private float colorIndex = float.NaN;

	/// <summary>
	/// Each public "Calculated" field equals its raw value when that is known, otherwise an
	/// estimate. It can still be NaN when no estimate applies.
	/// </summary>
	[NonSerialized]
	public float colorIndexCalculated = float.NaN;

	private float radiusRatio = float.NaN;

	[NonSerialized]
	public float radiusRatioCalculated = float.NaN;

	private float massRatio = float.NaN;

	[NonSerialized]
	public float massRatioCalculated = float.NaN;

	private float temperatureK = float.NaN;

	[NonSerialized]
	public float temperatureKCalculated = float.NaN;

	private Gradient starIconGradient;

	/// <summary>
	/// Coordinates stay NaN unless SetFromNode keeps them, and a NaN hides the RA or DE row.
	/// </summary>
	private double ra = double.NaN;

	private double de = double.NaN;

	/// <summary>
	/// Resets every field that a SetFrom method writes, so values from the previous star never
	/// carry over. starQueue and the UI objects are left untouched.
	/// </summary>
	private void ClearValues()
	{
		starName = "";
		starNameAlt = "";
		starBaseType = SpectralClass.StarBaseType.None;
		starColorType = SpectralClass.StarColorType.None;
		specType = "";
		specClass = null;
		absMag = (appMag = (colorIndex = (colorIndexCalculated = float.NaN)));
		radiusRatio = (radiusRatioCalculated = float.NaN);
		massRatio = (massRatioCalculated = float.NaN);
		temperatureK = (temperatureKCalculated = float.NaN);
		starIconGradient = null;
		ra = (de = double.NaN);
	}

	/// <summary>
	/// Loads star starID from the catalog arrays. An override spectral class replaces both the
	/// catalog spectral string and its parsed form. Returns HasValidData.
	/// </summary>
	public bool SetFromData(StarsData data, int starID, SpectralClass specClassOverride = null)
	{
		ClearValues();
		if (specClassOverride != null)
		{
			specType = specClassOverride.source;
			specClass = specClassOverride;
		}
		else
		{
			specType = data.starSpectralTypes.Get(starID);
			specClass = SpectralClass.Parse(specType);
		}
		starName = data.GetStarNameCombined(starID);
		absMag = data.starAbsMags[starID];
		appMag = data.ComputeStarAppMag(starID);
		colorIndex = data.starColorIndices[starID];
		// Optional per-star values come from lookups that return false when absent. A failed
		// lookup is forced to NaN so the later checks treat it as unknown.
		if (!data.starTemperaturesK.Get(starID, out temperatureK))
		{
			temperatureK = float.NaN;
		}
		if (!data.starRadiusRatios.Get(starID, out radiusRatio))
		{
			radiusRatio = float.NaN;
		}
		if (!data.starMassRatios.Get(starID, out massRatio))
		{
			massRatio = float.NaN;
		}
		// Calculated copies start from the raw values, and only NaN gaps get an estimate, so a
		// known value is never replaced.
		colorIndexCalculated = colorIndex;
		temperatureKCalculated = temperatureK;
		radiusRatioCalculated = radiusRatio;
		massRatioCalculated = massRatio;
		if (float.IsNaN(colorIndexCalculated))
		{
			colorIndexCalculated = StarsData.ConvertTemperatureKToColorIndex(temperatureK, specClass);
		}
		// Temperature is estimated only when the data reports a precise estimate for this class
		// and raw color index; otherwise it stays NaN.
		if (float.IsNaN(temperatureKCalculated) && data.GetStarSurfaceTemperatureK_HasPreciseData(specClass, colorIndex))
		{
			temperatureKCalculated = data.GetStarSurfaceTemperatureK(specClass, colorIndex);
		}
		if (float.IsNaN(radiusRatioCalculated))
		{
			radiusRatioCalculated = data.GetStarRadiusRatio(starID);
		}
		if (float.IsNaN(massRatioCalculated))
		{
			massRatioCalculated = data.GetStarMassRatio(starID);
		}
		starBaseType = SpectralClass.GetStarBaseType(specClass);
		// The color type uses the raw color index, while the gradient uses the calculated one, so
		// the icon can still be tinted from a temperature-derived color index.
		starColorType = SpectralClass.GetStarColorType(specClass, colorIndex);
		starIconGradient = SpectralClass.GetStarGradient(colorIndexCalculated, specClass);
		return HasValidData();
	}

	/// <summary>
	/// Same derivation as SetFromData, but the values are read from a star node, which also
	/// supplies the alternate name and coordinates. A null node, a node that is not a star, or a
	/// node without starData is logged and returns false with all fields cleared.
	/// </summary>
	public bool SetFromNode(StarsData data, StarsData.Node starNode, SpectralClass specClassOverride = null)
	{
		ClearValues();
		if (starNode == null || starNode.nodeType != StarsData.Node.NodeType.Star || starNode.starData == null)
		{
			Debug.LogError("cound not set SecondaryStarTable from non-star node " + starNode);
			return false;
		}
		if (specClassOverride != null)
		{
			specType = specClassOverride.source;
			specClass = specClassOverride;
		}
		else
		{
			specType = starNode.specType;
			specClass = starNode.GetSpecClass();
		}
		starName = starNode.nameUnique;
		starNameAlt = starNode.nameQueue;
		absMag = starNode.absMag;
		// Apparent magnitude is computed from the absolute magnitude and the length of the node's
		// position.
		appMag = StarsData.ComputeApparentMagnitudeFromDistanceSpace16(absMag, starNode.GetPosition().GetSize(16));
		colorIndex = starNode.colorIndex;
		temperatureK = starNode.starData.temperatureK;
		radiusRatio = starNode.starData.radiusRatio;
		massRatio = starNode.starData.massRatio;
		colorIndexCalculated = colorIndex;
		temperatureKCalculated = temperatureK;
		radiusRatioCalculated = radiusRatio;
		massRatioCalculated = massRatio;
		if (float.IsNaN(colorIndexCalculated))
		{
			colorIndexCalculated = StarsData.ConvertTemperatureKToColorIndex(temperatureK, specClass);
		}
		if (float.IsNaN(temperatureKCalculated) && data.GetStarSurfaceTemperatureK_HasPreciseData(specClass, colorIndex))
		{
			temperatureKCalculated = data.GetStarSurfaceTemperatureK(specClass, colorIndex);
		}
		if (float.IsNaN(radiusRatioCalculated))
		{
			radiusRatioCalculated = starNode.starData.GetRadiusRatioOriginalOrCalculated(data);
		}
		if (float.IsNaN(massRatioCalculated))
		{
			massRatioCalculated = starNode.starData.GetMassRatioOriginalOrCalculated(data);
		}
		starBaseType = SpectralClass.GetStarBaseType(specClass);
		starColorType = SpectralClass.GetStarColorType(specClass, colorIndex);
		starIconGradient = SpectralClass.GetStarGradient(colorIndexCalculated, specClass);
		this.ra = starNode.ra;
		this.de = starNode.de;
		// The node's stored ra/de are kept only when they differ from what GetRaDe returns. When
		// both pairs are equal, both are set to NaN and the RA and DE rows are hidden.
		starNode.GetRaDe(out var nodeRa, out var nodeDe);
		if (this.ra == nodeRa && this.de == nodeDe)
		{
			this.ra = (this.de = double.NaN);
		}
		return HasValidData();
	}

	/// <summary>
	/// Builds the table from a spectral class alone, so there is no name, magnitude or coordinate.
	/// _specClass must not be null.
	/// </summary>
	public bool SetFromSpecClass(StarsData data, SpectralClass _specClass)
	{
		ClearValues();
		specType = _specClass.source;
		specClass = _specClass;
		starBaseType = SpectralClass.GetStarBaseType(specClass);
		starColorType = SpectralClass.GetStarColorType(specClass, float.NaN);
		if (data.GetStarSurfaceTemperatureK_HasPreciseData(specClass, float.NaN))
		{
			temperatureKCalculated = data.GetStarSurfaceTemperatureK(specClass, float.NaN);
		}
		// After ClearValues, colorIndex and absMag are NaN here, so radius and mass are estimated
		// only when the class has all classes.
		if (specClass.HasAllClasses())
		{
			radiusRatioCalculated = data.GetStarRadiusRatio(colorIndex, absMag, specClass);
			massRatioCalculated = data.GetStarMassRatio(colorIndex, absMag, specClass);
		}
		return HasValidData();
	}

	/// <summary>
	/// Returns false only when nothing identifying is set: no gradient, both names empty, base type
	/// None, empty spectral type, and NaN raw radius, raw mass, ra and de. Temperatures and
	/// calculated values do not count.
	/// </summary>
	private bool HasValidData()
	{
		if (starIconGradient == null && string.IsNullOrEmpty(starName) && string.IsNullOrEmpty(starNameAlt) && starBaseType == SpectralClass.StarBaseType.None && string.IsNullOrEmpty(specType) && float.IsNaN(radiusRatio) && float.IsNaN(massRatio) && double.IsNaN(ra))
		{
			return !double.IsNaN(de);
		}
		return true;
	}

	/// <summary>
	/// Scales x and y of the icons in the two layouts that carry one, keeping z at 1.
	/// </summary>
	public void SetStarIconScale(float scale)
	{
		Vector3 localScale = new Vector3(scale, scale, 1f);
		titleWithIcon.icon.transform.localScale = localScale;
		titleIconOnly.icon.transform.localScale = localScale;
	}

	/// <summary>
	/// Stores the queue position and then refreshes. The parameterless overload reuses the last
	/// stored position.
	/// </summary>
	public void FinalizeFieldsAndRows(int _starQueue)
	{
		starQueue = _starQueue;
		FinalizeFieldsAndRows();
	}

	public void FinalizeFieldsAndRows()
	{
		// With withIcon true, queue 0 selects titleIconOnly and any other queue selects
		// titleWithIcon.
		bool withIcon = true;
		StarTableTitle starTableTitle = null;
		starTableTitle = ((starQueue != 0) ? ((!withIcon) ? titleWithoutIcon : titleWithIcon) : (withIcon ? titleIconOnly : null));
		// Shown values start as the raw ones. For queue 0 or 1, gaps are filled from the
		// estimates. Temperature is filled only if the class has its MK class and extension.
		// Radius and mass are filled only if color index and absMag are both known, or the class
		// has all classes. At queue 2 an unknown mass stays hidden even when massRatioCalculated
		// exists.
		float shownTemperatureK = temperatureK;
		float shownRadiusRatio = radiusRatio;
		float shownMassRatio = massRatio;
		if (starQueue < 2)
		{
			if (specClass != null && specClass.HasMKClassAndExt() && float.IsNaN(shownTemperatureK))
			{
				shownTemperatureK = temperatureKCalculated;
			}
			if ((!float.IsNaN(colorIndex) && !float.IsNaN(absMag)) || (specClass != null && specClass.HasAllClasses()))
			{
				if (float.IsNaN(shownRadiusRatio))
				{
					shownRadiusRatio = radiusRatioCalculated;
				}
				if (float.IsNaN(shownMassRatio))
				{
					shownMassRatio = massRatioCalculated;
				}
			}
		}
		// Exactly the chosen title holder is active; the other two are turned off.
		titleWithIcon.holder.SetActive(starTableTitle == titleWithIcon);
		titleWithoutIcon.holder.SetActive(starTableTitle == titleWithoutIcon);
		titleIconOnly.holder.SetActive(starTableTitle == titleIconOnly);
		// Falls back to the white gradient when none was derived.
		Gradient gradient = starIconGradient ?? SpectralClass.GetStarGradient(SpectralClass.StarColorType.White);
		if (starTableTitle != null)
		{
			if (starTableTitle.icon != null)
			{
				starTableTitle.icon.SetGradient(gradient);
			}
			if (starTableTitle.fieldMain != null)
			{
				if (!string.IsNullOrEmpty(starName))
				{
					starTableTitle.fieldMain.text = starName;
					starTableTitle.fieldMain.gameObject.SetActive(value: true);
				}
				else
				{
					starTableTitle.fieldMain.gameObject.SetActive(value: false);
				}
			}
			if (starTableTitle.fieldMainAlt != null)
			{
				if (!string.IsNullOrEmpty(starNameAlt))
				{
					starTableTitle.fieldMainAlt.text = starNameAlt;
					// The alternate name is bracketed when the main name is visible, for example
					// "Alpha" and "B" give "[B]".
					if (starTableTitle.fieldMain != null && starTableTitle.fieldMain.gameObject.activeSelf)
					{
						starTableTitle.fieldMainAlt.text = "[" + starTableTitle.fieldMainAlt.text + "]";
					}
					starTableTitle.fieldMainAlt.gameObject.SetActive(value: true);
				}
				else
				{
					starTableTitle.fieldMainAlt.gameObject.SetActive(value: false);
				}
			}
			// With no names and a queue above 0, the main field shows the translated star word and
			// the number, for example queue 2 gives "<star> 2". Queue 0 gets no fallback.
			if (starTableTitle.fieldMain != null && starQueue > 0 && string.IsNullOrEmpty(starName) && string.IsNullOrEmpty(starNameAlt))
			{
				starTableTitle.fieldMain.text = LocalizationManager.GetTranslation("objects/types/star") + " " + starQueue;
				starTableTitle.fieldMain.gameObject.SetActive(value: true);
			}
			if (starTableTitle.fieldSub != null)
			{
				string starTypeName = SpectralClass.GetStarTypeName(starBaseType, starColorType);
				if (!string.IsNullOrEmpty(starTypeName))
				{
					starTableTitle.fieldSub.text = starTypeName;
					starTableTitle.fieldSub.gameObject.SetActive(value: true);
				}
				else
				{
					starTableTitle.fieldSub.gameObject.SetActive(value: false);
				}
			}
			if (!withIcon && !starTableTitle.fieldMain.gameObject.activeSelf && !starTableTitle.fieldMainAlt.gameObject.activeSelf && !starTableTitle.fieldSub.gameObject.activeSelf)
			{
				starTableTitle.holder.SetActive(value: false);
			}
		}
		if (!string.IsNullOrEmpty(specType))
		{
			rowSpecType.field.text = specType;
			rowSpecType.holder.SetActive(value: true);
		}
		else
		{
			rowSpecType.holder.SetActive(value: false);
		}
		if (!float.IsNaN(shownRadiusRatio))
		{
			rowRadiusRatio.field.text = MDist.NumToString(shownRadiusRatio) + " x " + LocalizationManager.GetTranslation("objects/list/sun");
			rowRadiusRatio.holder.SetActive(value: true);
		}
		else
		{
			rowRadiusRatio.holder.SetActive(value: false);
		}
		if (!float.IsNaN(shownMassRatio))
		{
			rowMassRatio.field.text = MDist.NumToString(shownMassRatio) + " x " + LocalizationManager.GetTranslation("objects/list/sun");
			rowMassRatio.holder.SetActive(value: true);
		}
		else
		{
			rowMassRatio.holder.SetActive(value: false);
		}
		if (!float.IsNaN(shownTemperatureK))
		{
			// Kelvin, and Fahrenheit or Celsius depending on the temperature setting, are each
			// rounded to the nearest 10. For example 5778 K shows as 5780K (5500°C), because
			// 5504.85 rounds to 5500.
			rowTemperature.field.text = MDist.NumToString(Mathf.Round(shownTemperatureK * 0.1f) * 10f) + "K (" + (Singleton<MetricSystem>.Instance.temperature.IsImperial() ? (MDist.NumToString(Mathf.Round(Metrics.Temperature.ConvertKelvinToFahrenheit(shownTemperatureK) * 0.1f) * 10f) + "°F") : (MDist.NumToString(Mathf.Round(Metrics.Temperature.ConvertKelvinToCelsius(shownTemperatureK) * 0.1f) * 10f) + "°C")) + ")";
			rowTemperature.holder.SetActive(value: true);
		}
		else
		{
			rowTemperature.holder.SetActive(value: false);
		}
		if (!double.IsNaN(ra))
		{
			rowRA.field.text = StarsData.ConvertRaToLabelsLocalizedTMPro(ra);
			rowRA.holder.SetActive(value: true);
		}
		else
		{
			rowRA.holder.SetActive(value: false);
		}
		if (!double.IsNaN(de))
		{
			rowDE.field.text = StarsData.ConvertDeToLabelsLocalizedTMPro(de);
			rowDE.holder.SetActive(value: true);
		}
		else
		{
			rowDE.holder.SetActive(value: false);
		}
		// Stripes are assigned by position among the visible rows only. If the radius row is
		// hidden, spectral type (0) gets a stripe, mass (1) does not, and temperature (2) does.
		visibleRows.Clear();
		if (rowSpecType.holder.activeSelf)
		{
			visibleRows.Add(rowSpecType);
		}
		if (rowRadiusRatio.holder.activeSelf)
		{
			visibleRows.Add(rowRadiusRatio);
		}
		if (rowMassRatio.holder.activeSelf)
		{
			visibleRows.Add(rowMassRatio);
		}
		if (rowTemperature.holder.activeSelf)
		{
			visibleRows.Add(rowTemperature);
		}
		if (rowRA.holder.activeSelf)
		{
			visibleRows.Add(rowRA);
		}
		if (rowDE.holder.activeSelf)
		{
			visibleRows.Add(rowDE);
		}
		for (int i = 0; i < visibleRows.Count; i++)
		{
			visibleRows[i].bg.SetActive(i % 2 == 0);
		}
		// The GameObject is renamed after the first visible title text. Failing that, it becomes
		// "MainStar" for queue 0 or "StarQueue" plus the number.
		string text = "";
		if (starTableTitle.fieldMain != null && starTableTitle.fieldMain.gameObject.activeSelf)
		{
			text = starTableTitle.fieldMain.text;
		}
		else if (starTableTitle.fieldMainAlt != null && starTableTitle.fieldMainAlt.gameObject.activeSelf)
		{
			text = starTableTitle.fieldMainAlt.text;
		}
		else if (starTableTitle.fieldSub != null && starTableTitle.fieldSub.gameObject.activeSelf)
		{
			text = starTableTitle.fieldSub.text;
		}
		else if (starQueue == 0)
		{
			text = "MainStar";
		}
		else
		{
			text = "StarQueue" + starQueue;
		}
		base.gameObject.name = "StarNodeTable_" + text;
	}
}
