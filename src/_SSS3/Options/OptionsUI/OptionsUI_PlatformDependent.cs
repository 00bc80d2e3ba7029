/*
 * Once in Awake, shows the standalone-only objects and hides the mobile-only and WebGL-only ones.
 */
using UnityEngine;

public class OptionsUI_PlatformDependent : MonoBehaviour {
	public GameObject[] forMobileOnly;
	public GameObject[] forStandaloneOnly;
	public GameObject[] forWebGLOnly;

	void Awake()
	{
		foreach (GameObject go in forMobileOnly) {
			go.gameObject.SetActive(false);
		}
		foreach (GameObject go in forStandaloneOnly) {
			go.gameObject.SetActive(true);
		}
		foreach (GameObject go in forWebGLOnly) {
			go.gameObject.SetActive(false);
		}
	}
}
