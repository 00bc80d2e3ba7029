/*
 * Slides and fades a set of UI objects between a shown pose and a hidden pose, and can hide them a
 * set time after they are fully shown. Show and Hide set status either straight to Show or Hide or
 * to a Tween2 state. UpdateStatus then either snaps showPercent to 1 or 0 or starts a tween on it,
 * and UpdateShowPercent pushes each value to the objects. TweenComplete moves a Tween2 state to
 * its end state. The game object stays active only while it is not fully hidden and SetActive
 * allows it.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TechUI_HideOnTime : MonoBehaviour {
	public enum Status {Hide, Show, Tween2Hide, Tween2Show};
	[NonSerialized]
	public Status status = Status.Hide;
	public float DurationShow = 0.2f;
	public float DurationHide = 0.2f;

	public GameObject[] HidePositionObjects;
	public GameObject[] HideColorObjects;
	Vector3[] HidePositionStart;
	Color[] HideColorStart;
	/// <summary>
	/// These are the HideColorStart colours with alpha 0, the fully hidden end of each colour lerp.
	/// </summary>
	Color[] HideColorFinish;
	public Vector3 HideVector;
	public float HideOnTime;
	/// <summary>
	/// -1 means the Show period has not started counting yet; LateUpdate stamps it on the first
	/// frame it sees Show.
	/// </summary>
	float showTime = -1;
	public bool autoHide = true;
	/// <summary>
	/// 1 is fully shown and 0 is fully hidden.
	/// </summary>
	float showPercent;
	Tweener t;
	public float localPositionY = -1;
	bool initDone;
	
	void Awake() {
	}
	/// <summary>
	/// This has to run while the objects are in their shown pose, because every later position and
	/// colour is worked out from these start values.
	/// </summary>
	void Init() {
		if(initDone) { return; }
		initDone = true;
		HideColorStart = new Color[HideColorObjects.Length];
		HideColorFinish = new Color[HideColorObjects.Length];
		for(int objI = 0; objI < HideColorObjects.Length; objI++) {
			HideColorStart[objI] = GetObjectColor(HideColorObjects[objI]);
			HideColorFinish[objI] = HideColorStart[objI];
			HideColorFinish[objI].a = 0;
		}
		HidePositionStart = new Vector3[HidePositionObjects.Length];
		for(int objI = 0; objI < HidePositionObjects.Length; objI++) {
			HidePositionStart[objI] = HidePositionObjects[objI].transform.localPosition;
		}
		UpdateShowPercent();
	}
	/// <summary>
	/// Snapping to shown first makes the recapture read unshifted positions and full colours, not
	/// hidden ones.
	/// </summary>
	public void Recreate() {
		Show(true);
		initDone = false;
		Init();
		Hide(true);
	}
	void LateUpdate() {
		Init();
		if(autoHide && status == Status.Show) {
			// For example, with HideOnTime 2 and the first Show frame at time 10, Hide begins on
			// the first frame after time 12.
			if(showTime == -1) { showTime = Time.time; }
			if(Time.time > showTime + HideOnTime)
			{
				Hide();
			}
		} else
		{
			showTime = -1;
		}
	}
	public void Show(bool immediate = false) {
		showTime = -1;
		// An immediate call can jump from a Tween2 state straight to its end state, while a
		// non-immediate call ignores a state already reached or under way.
		if(immediate && status == Status.Show) { return; }
		if(!immediate) {
			if(status == Status.Show || status == Status.Tween2Show) { return; }
		}
		status = immediate?Status.Show:Status.Tween2Show;
		UpdateStatus();
	}
	public void Hide(bool immediate = false) {
		if(immediate && status == Status.Hide) { return; }
		if(!immediate) {
			if(status == Status.Hide || status == Status.Tween2Hide) { return; }
		}
		status = immediate?Status.Hide:Status.Tween2Hide;
		UpdateStatus();
	}
	void OnEnable() {
		UpdateStatus();
	}
	void OnDisable() {
	}
	void UpdateStatus() {
		// The old tween is killed first so it cannot keep writing showPercent against the new one.
		if(t != null) { t.Kill(); }
		t = null;
		switch(status) {
		case Status.Show:
			showPercent = 1;
			UpdateShowPercent();
			break;
		case Status.Hide:
			showPercent = 0;
			UpdateShowPercent();
			break;
		case Status.Tween2Hide:
		case Status.Tween2Show:
		
			float targetPercent = 0;
			float duration = 0;
			if(status == Status.Tween2Hide) {
				targetPercent = 0;
				duration = DurationHide;
			} else
			{
				targetPercent = 1;
				duration = DurationShow;
			}
			// The tween starts from the current showPercent, so reversing midway carries on from
			// there but still takes the full duration.
			t = DOTween.To(()=> showPercent, val => {showPercent = val; UpdateShowPercent();}, targetPercent, duration)
					.SetEase(Ease.OutSine)
					.OnComplete(TweenComplete);
			break;
		}
		UpdateActive();
	}
	void TweenComplete() {
		if(status == Status.Tween2Hide) {
			status = Status.Hide;
		} else if(status == Status.Tween2Show) {
			status = Status.Show;
		}
		UpdateStatus();
	}
	void UpdateShowPercent() {
		if(!initDone) { return; }
		for(int posObjI = 0; posObjI < HidePositionObjects.Length; posObjI++) {
			// The offset grows as showPercent falls. With a HideVector of (0,-100,0) and
			// showPercent 0.25, the object sits 75 units below its start.
			HidePositionObjects[posObjI].transform.localPosition = Vector3.Lerp(HidePositionStart[posObjI], HidePositionStart[posObjI] + HideVector, 1-showPercent);
		}
		for(int colorObjI = 0; colorObjI < HideColorObjects.Length; colorObjI++) {
			SetObjectColor(HideColorObjects[colorObjI], Color.Lerp(HideColorStart[colorObjI], HideColorFinish[colorObjI], 1-showPercent));
		}
	}
	/// <summary>
	/// Image is checked before TextMeshProUGUI. An object with neither reports black, and
	/// SetObjectColor leaves it unchanged.
	/// </summary>
	public static Color GetObjectColor(GameObject Object) {
		Image image = Object.GetComponent<Image>();
		if(image != null) {
			return image.color;
		}
		TextMeshProUGUI text = Object.GetComponent<TextMeshProUGUI>();
		if(text != null) {
			return text.color;
		}
		return Color.black;
	}
	public static void SetObjectColor(GameObject Object, Color color) {
		Image image = Object.GetComponent<Image>();
		if(image != null) {
			image.color = color;
			return;
		}
		TextMeshProUGUI text = Object.GetComponent<TextMeshProUGUI>();
		if(text != null) {
			text.color = color;
			return;
		}
	}
	bool isActive = true;
	public void SetActive(bool active) {
		if(active == isActive) { return; }
		isActive = active;
		UpdateActive();
	}
	void UpdateActive() {
		// Hide is the only status that deactivates the object, and LateUpdate stops with it, so
		// the auto-hide timer runs only while the object is visible.
		this.gameObject.SetActive(isActive && (status == Status.Show || status == Status.Tween2Show || status == Status.Tween2Hide));
	}
}
