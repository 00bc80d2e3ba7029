/*
 * Holds a star catalog, index arrays of star keys and a constellation list in a singleton, and
 * supplies helpers that parse pipe-separated text lines into star and constellation records with
 * 3D positions and brightness weights. StarsList stores itself in the static A when constructed,
 * and every static accessor reads through it, so the arrays must be filled before LimitCount or
 * constellation names are used. While automatic mode is on, a display limit on star count follows
 * the Unity quality level and is rechecked every LateUpdate. Constellation display names switch
 * between Latin and I2 translations, and listeners are told through OnUpdateConstellationNames.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;
using System;
using UnityEngine.Events;
using Object = UnityEngine.Object;

public class StarsList : MonoBehaviour {

	public StarInfo[] stars;
	public int[] starKeysIndi;
	public int[] starKeysMain;
	public int[] starKeysNamed;
	public int[] starKeysNamedBayer;
	public ConstellationInfo[] constellations;

	/// <summary>
	/// Set by the constructor; the static properties below all dereference it and throw if no
	/// instance exists yet.
	/// </summary>
	public static StarsList A;

	public static ConstellationInfo[] Constellations {
		get { return (A.constellations); }
	}
	public static StarInfo[] Stars {
		get { return (A.stars); }
	}
	public static int[] StarKeysIndi {
		get { return (A.starKeysIndi); }
	}
	public static int[] StarKeysMain {
		get { return (A.starKeysMain); }
	}
	public static int[] StarKeysNamed {
		get { return (A.starKeysNamed); }
	}
	public static int[] StarKeysNamedBayer {
		get { return (A.starKeysNamedBayer); }
	}

	public static int LimitCountMin {
		get { return(1500); }
	}
	/// <summary>
	/// Created lazily at the full catalog size, then immediately passed to UpdateLimitCountAuto;
	/// _limitCount is assigned before that call, so the nested LimitCount read does not recurse.
	/// </summary>
	public static ActionValue<Int32> LimitCount {
		get {
			if (A._limitCount == null) {
				A._limitCount = new ActionValue<Int32>(A.stars.Length);
				A.UpdateLimitCountAuto();
			}
			return (A._limitCount);
		}
	}
	/// <summary>
	/// Created lazily as on, and subscribes UpdateLimitCountAuto to its change event so toggling it
	/// re-evaluates the limit.
	/// </summary>
	public static ActionValue<Boolean> LimitCountAuto {
		get {
			if (A._limitCountAuto == null) {
				A._limitCountAuto = new ActionValue<Boolean>(true);
				A._limitCountAuto.change += A.UpdateLimitCountAuto;
			}
			return (A._limitCountAuto);
		}
	}
	private ActionValue<Int32> _limitCount;
	private ActionValue<Boolean> _limitCountAuto;

	public UnityEvent OnListsUpdate = new UnityEvent();

	public StarsList () {
		A = this;
	}

	/// <summary>
	/// Quality level last applied in automatic mode; -1 means none, so the next automatic pass
	/// always writes LimitCount.
	/// </summary>
	private int qualityLevelAuto = -1;
	private void LateUpdate () {
		UpdateLimitCountAuto();
	}

	/// <summary>
	/// Skips work while the quality level is unchanged since the last pass; clearing the cached
	/// level when automatic mode is off means switching it back on reapplies the quality-based
	/// limit even if the level never changed.
	/// </summary>
	private void UpdateLimitCountAuto () {
		if (LimitCountAuto.v) {
			int qualityLevel = QualitySettings.GetQualityLevel();
			if (qualityLevelAuto == qualityLevel) {
				return;
			}
			qualityLevelAuto = qualityLevel;
			LimitCount.v = GetLimitCountFromQualityLevel();
		}
		else {
			qualityLevelAuto = -1;
		}
	}

	/// <summary>
	/// Caps the count by quality tier, never exceeding the catalog size: level 5 with 4000 stars
	/// gives 4000, level 2 with 9000 gives 3000, level 1 with 9000 gives 1500, level 0 with 900
	/// gives 900.
	/// </summary>
	public static int GetLimitCountFromQualityLevel () {
		int level = QualitySettings.GetQualityLevel();
		if (level >= 4) {
			if (Stars.Length >= 6000) {
				return(6000);
			}
			else {
				return(Stars.Length);
			}
		}
		else if (level >= 2) {
			if (Stars.Length >= 3000) {
				return(3000);
			}
			else {
				return(Stars.Length);
			}
		}
		else {
			if (Stars.Length >= LimitCountMin) {
				return(LimitCountMin);
			}
			else {
				return(Stars.Length);
			}
		}
	}

	/// <summary>
	/// Removing before adding keeps a single subscription when the component is enabled repeatedly.
	/// </summary>
	void OnEnable () {
		I2.Loc.LocalizationManager.OnLocalizeEvent -= OnLocalize;
		I2.Loc.LocalizationManager.OnLocalizeEvent += OnLocalize;
	}

	void OnDisable () {
		I2.Loc.LocalizationManager.OnLocalizeEvent -= OnLocalize;
	}

	public static bool constellationNamesInLatin = true;
	public static event Action OnUpdateConstellationNames;
	/// <summary>
	/// Does nothing when the flag is unchanged; otherwise recomputes display names and always
	/// raises the event.
	/// </summary>
	public static void SetConstellationNamesInLatin (bool _constellationNamesInLatin) {
		if (constellationNamesInLatin == _constellationNamesInLatin) {
			return;
		}
		constellationNamesInLatin = _constellationNamesInLatin;
		UpdateConstellationNames(true);
	}

	/// <summary>
	/// Language for which nameLocalized was last filled; a different current language triggers a
	/// refresh.
	/// </summary>
	public static string currentLanguageCode = "";

	private static void OnLocalize () {
		UpdateConstellationNames(false);
	}

	/// <summary>
	/// A language change refetches every translation and forces the event only when translations
	/// are being shown. nameActual is recomputed on every call; the event fires only if update is
	/// set or was forced.
	/// </summary>
	static void UpdateConstellationNames (bool update) {
		string _languageCode = I2.Loc.LocalizationManager.CurrentLanguageCode;
		if (currentLanguageCode != _languageCode) {
			currentLanguageCode = _languageCode;
			for (int i = 0; i < Constellations.Length; i++) {
				Constellations[i].nameLocalized = Constellations[i].GetNameLocalized();
			}
			if (constellationNamesInLatin == false) {
				update = true;
			}
		}

		for (int i = 0; i < Constellations.Length; i++) {
			ConstellationInfo constellation = Constellations[i];
			constellation.nameActual = (constellationNamesInLatin ? constellation.nameLatin : constellation.nameLocalized);
		}
		if (update && OnUpdateConstellationNames != null) {
			OnUpdateConstellationNames();
		}
	}

}

/// <summary>
/// One catalog star; integer ID fields hold -1 when the source column was empty.
/// </summary>
[Serializable]
public class StarInfo {
	public string Name;
	public int ID_Con, ID_Hyg, ID_Hip, ID_Bayer, ID_Bayer_Num, ID_Bayer_Num2, ID_Flam;
	public float RA, DE, VMag, AMag, AMagP;
	public string SpectralType;
	public float Dist;
	public Vector3 Pos3D, Pos3DN;
	public int key;

	/// <summary>
	/// Built on first read and cached, e.g. ID_Bayer_Num 1, ID_Bayer 2 gives "1 Gamma " followed by
	/// the constellation's genitive. An empty result is rebuilt on each read. Needs
	/// StarsList.Constellations with names loaded.
	/// </summary>
	string _NameBayer = "";
	public string NameBayer {
		get {
			if (String.IsNullOrEmpty(_NameBayer) == true && ID_Con != -1) {
				if (ID_Bayer_Num != -1 || ID_Bayer_Num2 != -1 || ID_Bayer != -1) {
					if (ID_Bayer_Num != -1) {
						_NameBayer += ID_Bayer_Num;
					}
					if (ID_Bayer != -1) {
						_NameBayer += (String.IsNullOrEmpty(_NameBayer) == false ? " " : "") + BayerDesignation.Names[ID_Bayer];
					}
					if (ID_Bayer_Num2 != -1) {
						_NameBayer += (String.IsNullOrEmpty(_NameBayer) == false ? " " : "") + ID_Bayer_Num2;
					}
					if (ID_Con != -1) {
						_NameBayer += (String.IsNullOrEmpty(_NameBayer) == false ? " " : "") + StarsList.Constellations[ID_Con].nameLatinGenitive;
					}
				}
			}
			return (_NameBayer);
		}
	}

	string _NameBayerSimple = "";
	public string NameBayerSimple {
		get {
			// Requires both a constellation and a Bayer letter; the numeric parts are left out.
			if (String.IsNullOrEmpty(_NameBayerSimple) == true && ID_Con != -1 && ID_Bayer != -1) {
				if (ID_Bayer != -1) {
					_NameBayerSimple += BayerDesignation.Names[ID_Bayer];
				}
				if (ID_Con != -1) {
					_NameBayerSimple += (String.IsNullOrEmpty(_NameBayerSimple) == false ? " " : "") + StarsList.Constellations[ID_Con].nameLatinGenitive;
				}
			}
			return (_NameBayerSimple);
		}
	}

	string _NameHip = "";
	public string NameHip {
		get {
			if (String.IsNullOrEmpty(_NameHip) == true && ID_Hip != -1) {
				_NameHip = "Hip " + ID_Hip;
			}
			return (_NameHip);
		}
	}

	/// <summary>
	/// Falls back in order: proper name, Bayer name, Hipparcos-style label, then an empty string.
	/// </summary>
	public string NameComb {
		get {
			if (String.IsNullOrEmpty(Name) == false) {
				return (Name);
			}
			else if (String.IsNullOrEmpty(NameBayer) == false) {
				return (NameBayer);
			}
			else if (String.IsNullOrEmpty(NameHip) == false) {
				return (NameHip);
			}
			else {
				return ("");
			}
		}
	}

	/// <summary>
	/// Expects 14 fields: name, seven integer IDs (ID_Con through ID_Flam, empty meaning -1), RA,
	/// DE, VMag, AMag, spectral type, distance. float.Parse uses the current culture, and a short
	/// or malformed line throws.
	/// </summary>
	public static StarInfo CreateFromLine (String Line, int key) {
		StarInfo star = new StarInfo();
		String[] Lines = Line.Split('|');
		star.key = key;
		star.Name = Lines[0];
		star.ID_Con = Lines[1] != "" ? int.Parse(Lines[1]) : -1;
		star.ID_Hyg = Lines[2] != "" ? int.Parse(Lines[2]) : -1;
		star.ID_Hip = Lines[3] != "" ? int.Parse(Lines[3]) : -1;
		star.ID_Bayer = Lines[4] != "" ? int.Parse(Lines[4]) : -1;
		star.ID_Bayer_Num = Lines[5] != "" ? int.Parse(Lines[5]) : -1;
		star.ID_Bayer_Num2 = Lines[6] != "" ? int.Parse(Lines[6]) : -1;
		star.ID_Flam = Lines[7] != "" ? int.Parse(Lines[7]) : -1;
		star.RA = float.Parse(Lines[8]);
		star.DE = float.Parse(Lines[9]);
		star.VMag = float.Parse(Lines[10]);
		star.AMag = float.Parse(Lines[11]);
		star.AMagP = CalcVMagP(star.AMag);
		star.SpectralType = Lines[12];
		star.Dist = float.Parse(Lines[13]);
		star.Pos3D = CalcPos3D(star.RA, star.DE, star.Dist);
		star.Pos3DN = star.Pos3D.normalized;
		return (star);
	}

	/// <summary>
	/// RA is in hours, converted via degrees to radians (6h → 90° → π/2); declination maps to Y,
	/// and the vector is then rotated 23.43930 degrees about the X axis.
	/// </summary>
	public static Vector3 CalcPos3D (float RA, float DE, float Dist = 1f) {
		float _DE = DE * Mathf.PI / 180;
		float _RA = RA / 24 * 360 * Mathf.PI / 180;
		return Quaternion.AngleAxis(23.43930f, Vector3.right) * new Vector3((Dist) * Mathf.Cos(_DE) * Mathf.Cos(_RA), (Dist) * Mathf.Sin(_DE), (Dist) * Mathf.Cos(_DE) * Mathf.Sin(_RA));
	}

	/// <summary>
	/// Multiplies by 2.51 for each magnitude step above -1, interpolating the fractional last step,
	/// then blends the inverse (70%) with a linear term that reaches 0 at magnitude 8 (30%).
	/// Example 0.5: 2.51 × 1.755 ≈ 4.405, inverse ≈ 0.227, linear term 0.9375, result ≈ 0.159 +
	/// 0.281 ≈ 0.44. Magnitudes at or below -1 give 1.
	/// </summary>
	public static float CalcVMagP (float VMag) {
		float VMagP = 1;
		int i;
		for (i = -1; i < VMag; i++) {
			if (i + 1 > VMag) {
				float d = VMag - (i);
				VMagP *= 1f * (1 - d) + 2.51f * (d);
				break;
			}
			VMagP *= 2.51f;
		}

		float VMagP0 = 1 / VMagP;
		float maxed = Mathf.Clamp01(-VMag / 8 + 1);
		return (VMagP0 * .7f + maxed * .3f);
	}
}

[Serializable]
public class StarDrawAngInfo {
	public float RA, DE, VMag, VMagP;
	public Vector3 Pos3D;

	/// <summary>
	/// Three fields (RA, DE, VMag); position is on the unit sphere because the default distance is
	/// used.
	/// </summary>
	public static StarDrawAngInfo CreateFromLine (String Line) {
		StarDrawAngInfo star = new StarDrawAngInfo();
		String[] Lines = Line.Split('|');
		star.RA = float.Parse(Lines[0]);
		star.DE = float.Parse(Lines[1]);
		star.VMag = float.Parse(Lines[2]);
		star.VMagP = StarInfo.CalcVMagP(star.VMag);
		star.Pos3D = StarInfo.CalcPos3D(star.RA, star.DE);
		return (star);
	}
}

[Serializable]
public class StarDrawA3DInfo {
	public float RA, DE, Dist, VMag, VMagP, AMag, AMagP;
	public Vector3 Pos3D, Pos3DN;

	/// <summary>
	/// Five fields (RA, DE, Dist, VMag, AMag); both magnitudes get a brightness weight.
	/// </summary>
	public static StarDrawA3DInfo CreateFromLine (String Line) {
		StarDrawA3DInfo star = new StarDrawA3DInfo();
		String[] Lines = Line.Split('|');
		star.RA = float.Parse(Lines[0]);
		star.DE = float.Parse(Lines[1]);
		star.Dist = float.Parse(Lines[2]);
		star.VMag = float.Parse(Lines[3]);
		star.AMag = float.Parse(Lines[4]);
		star.VMagP = StarInfo.CalcVMagP(star.VMag);
		star.AMagP = StarInfo.CalcVMagP(star.AMag);
		star.Pos3D = StarInfo.CalcPos3D(star.RA, star.DE, star.Dist);
		star.Pos3DN = star.Pos3D.normalized;
		return (star);
	}
}

[Serializable]
public class ConstellationInfo {
	public int id;
	public StarInfo[] Stars, LineStars;
	public Vector3 Center, CenterN, LineStarsCenter, LineStarsCenterN;

	public string nameLatin, nameLatinAbr, nameLatinGenitive;
	public string nameLocalized;
	public string nameActual;

	public ConstellationInfo (int _id) {
		id = _id;
	}

	/// <summary>
	/// Collects catalog stars whose ID_Con equals id and averages their positions; with no matching
	/// star, Center becomes NaN.
	/// </summary>
	public void CreateDataFromStars () {
		List<StarInfo> starsList = new List<StarInfo>();
		for (int i = 0; i < StarsList.Stars.Length; i++) {
			if (StarsList.Stars[i].ID_Con == id) {
				starsList.Add(StarsList.Stars[i]);
			}
		}
		Stars = starsList.ToArray();

		Center = Vector3.zero;
		for (int i = 0; i < Stars.Length; i++) {
			Center += Stars[i].Pos3D;
		}
		Center /= Stars.Length;
		CenterN = Center.normalized;
	}

	/// <summary>
	/// Must run after CreateDataFromStars, because each ID_Hyg is looked up in this constellation's
	/// Stars first and only then in the whole catalog. Empty fields and IDs found in neither stay
	/// null, and the centre averages only the non-null entries.
	/// </summary>
	public void CreateConstLineDataFromLine (String Line) {
		String[] Lines = Line.Split('|');
		LineStars = new StarInfo[Lines.Length];
		for (int i = 0; i < Lines.Length; i++) {
			if (Lines[i] == "") {
				LineStars[i] = null;
			}
			else {
				int id = int.Parse(Lines[i]);
				StarInfo star = null;
				for (int ii = 0; ii < Stars.Length; ii++) {
					if (id == Stars[ii].ID_Hyg) {
						star = Stars[ii];
						break;
					}
				}
				if (star == null) {
					for (int ii = 0; ii < StarsList.Stars.Length; ii++) {
						if (id == StarsList.Stars[ii].ID_Hyg) {
							star = StarsList.Stars[ii];
							break;
						}
					}
				}
				LineStars[i] = star;
			}
		}

		int count = 0;
		LineStarsCenter = Vector3.zero;
		for (int i = 0; i < LineStars.Length; i++) {
			if (LineStars[i] != null) {
				count++;
				LineStarsCenter += LineStars[i].Pos3D;
			}
		}
		LineStarsCenter /= count;
		LineStarsCenterN = LineStarsCenter.normalized;
	}

	/// <summary>
	/// Field order is abbreviation, Latin name, genitive; the first three fields must exist.
	/// </summary>
	public void CreateConstNamesFromLine (String Line) {
		String[] Lines = Line.Split('|');
		nameLatin = Lines[1];
		nameLatinAbr = Lines[0];
		nameLatinGenitive = Lines[2];
	}

	/// <summary>
	/// Key is built from id, e.g. id 5 → "objects/list/constellations/array5".
	/// </summary>
	public string GetNameLocalized () {
		return (I2.Loc.LocalizationManager.GetTranslation("objects/list/constellations/array" + id));
	}
}

/// <summary>
/// Two parallel 24-entry tables indexed by StarInfo.ID_Bayer, full and abbreviated.
/// </summary>
[Serializable]
public class BayerDesignation {
	public static String[] Names = {
		"Alpha",
		"Beta",
		"Gamma",
		"Delta",
		"Epsilon",
		"Zeta",
		"Eta",
		"Theta",
		"Iota",
		"Kappa",
		"Lambda",
		"Mu",
		"Nu",
		"Xi",
		"Omicron",
		"Pi",
		"Rho",
		"Sigma",
		"Tau",
		"Upsilon",
		"Phi",
		"Chi",
		"Psi",
		"Omega"
	};
	public static String[] NamesAbr = {
		"Alp",
		"Bet",
		"Gam",
		"Del",
		"Eps",
		"Zet",
		"Eta",
		"The",
		"Iot",
		"Kap",
		"Lam",
		"Mu",
		"Nu",
		"Xi",
		"Omi",
		"Pi",
		"Rho",
		"Sig",
		"Tau",
		"Ups",
		"Phi",
		"Chi",
		"Psi",
		"Ome"
	};
}
