using UnityEngine;

/// <summary>
/// Empty component. Its Start and Update do nothing.
/// </summary>
public class ControlUI_Zoombar_Button : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
