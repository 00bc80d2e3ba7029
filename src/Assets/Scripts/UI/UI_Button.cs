/*
 * Button built on the stats element: the sel value swaps which content objects are shown, and the
 * statsTween over value sets the alpha of ImageOver.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Button : UI_Stats_Element_Tween {
	public Image ImageOver;
	public GameObject[] ContentDef;
	public GameObject[] ContentSel;
	// Use this for initialization
	protected override void Start () {
		base.Start();
		stats.sel.change += OnStatsSel;
		statsTween.over.change += OnStatsTween;
		statsTween.down.change += OnStatsTween;
		// Calling both handlers once here shows the starting state before any change event fires.
		OnStatsSel();
		OnStatsTween();
	}
	void OnStatsSel() {
		if(ContentDef != null && ContentDef.Length > 0) {
			for(int contentI = 0; contentI < ContentDef.Length; contentI++) {
				ContentDef[contentI].SetActive(!stats.sel.v);
			}
		}
		if(ContentSel != null && ContentSel.Length > 0) {
			for(int contentI = 0; contentI < ContentSel.Length; contentI++) {
				ContentSel[contentI].SetActive(stats.sel.v);
			}
		}
		statsTween.Stop(true);
	}
	void OnStatsTween() {
		if(ImageOver != null) {
			ImageOver.gameObject.SetActive(true);
			ImageOver.color = new Color(255,255,255, statsTween.over.v);
		}
	}
	// Update is called once per frame
	void Update () {
		
	}
}
