/*
 * Declares an empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using com.kleberswf.lib.core;

public class ControlUI_ScreenSolarAds : MonoBehaviour {
}
