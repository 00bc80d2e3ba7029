/*
 * Declares an empty MonoBehaviour component with no members.
 */
using UnityEngine;
using com.kleberswf.lib.core;
using HeavyDutyInspector;
using TMPro;
using DrariFen.VR.UI;

namespace DrariFen.VR {
  public class VREngineSerializationAddon : MonoBehaviour {
  }
}
