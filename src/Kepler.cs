/*
 * Shared constants: AU is kilometres per astronomical unit, which every Calc class divides into
 * kilometre radii. The rest are day and year spans in seconds and milliseconds.
 */
using UnityEngine;

public class Kepler {
	//Number of kilometers in an astronomical unit
	public static float AU = 149597871f;
	public static float AUM = 92955807f;
	public static float PC2AU = 206265f;
	public static float PC2LY = 3.261564f;
	public static float J2K_DAYS = 10956f;
	/// <summary>
	/// Static fields initialize top to bottom, so these must stay below the fields they read. J2K_S
	/// = 10956 × 86400 = 946,598,400.
	/// </summary>
	public static float J2K_S = J2K_DAYS * 3600f * 24f;
	public static float J2K_MS = J2K_S * 1000f;
	public static float DAY_S = 3600f * 24f;
	public static float DAY_MS = 1000f * 3600f * 24f;
	public static float YEAR_S = DAY_S * 365.25f;
	public static float YEAR_MS = DAY_MS * 365.25f;
}
