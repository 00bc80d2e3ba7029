/*
 * Animated progress bar. SetPercent sets a target that is either applied at once or reached
 * through a DOTween tween. UpdatePercent turns the displayed value into flexible widths for the
 * done and pending segments, a percentage label and segment fades. While no tween runs, LateUpdate
 * can creep the bar forward with an auto increment that stays below 80 percent.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class LoaderBar : MonoBehaviour {
	public GameObject part0Done;
	public GameObject part1Act;
	public GameObject part2Pending;

	public TextMeshProUGUI topicPercent;

	public float percentFinal = 0;
	public float percentTween = 0;
	public bool enableAutoIncrement;
	public float percentAutoIncrement = 0;

	DG.Tweening.Tweener tweener;

	public float duration = 1;
	public float autoIncrementPS = 0.1f;

	//-------------------------------------
	public void SetPercent(float _percent, bool _tween = true){
		// Tweening to the current target is ignored, so repeated calls don't restart the
		// animation.
		if (_tween == true && percentFinal == _percent) {
			return;
		}

		percentFinal = _percent;
		// An immediate set still stops a running tween, even when it then returns because the bar
		// already shows that value.
		KillTweener ();

		if (_tween == false) {
			if (percentTween == percentFinal) {
				return;
			}
			percentTween = percentFinal;
			UpdatePercent ();
		} else {
			// Tweens from the displayed value, so a new target set mid-animation continues from
			// where the bar is.
			tweener = DG.Tweening.DOTween
				.To (() => percentTween, x => UpdateTweener (x), percentFinal, duration)
				.SetEase(DG.Tweening.Ease.OutSine)
				.OnComplete(KillTweener);
		}
	}

	void UpdateTweener(float _percent){
		percentTween = _percent;
		UpdatePercent ();
	}

	void KillTweener(){
		if (tweener != null) {
			tweener.Kill ();
		}
		tweener = null;
	}

	int updateCount;

	void UpdatePercent(bool resetCount = true){
		if (resetCount == true) {
			// Five passes, this call plus four LateUpdate calls with resetCount false, so the
			// alpha is recomputed from rect sizes over the following frames as the layout applies
			// the new widths.
			updateCount = 5;
		}
		if (percentTween == percentFinal && tweener != null) {
			tweener.Kill ();
			tweener = null;
		}

		// Example: percentTween 0.5 with auto increment 0.12 gives p0 0.62, so the widths are 0.62
		// and 0.38 and the label reads 62%.
		float p0 = Mathf.Clamp01 (percentTween + percentAutoIncrement);
		part0Done.GetComponent<LayoutElement>().flexibleWidth = p0;
		part2Pending.GetComponent<LayoutElement>().flexibleWidth = 1f - p0;
		topicPercent.text = (percentTween == 1 ? 100 : (int)(p0 * 100)).ToString () + "%";

		RectTransform rt0 = part0Done.GetComponent<RectTransform>();
		RectTransform rt1 = part2Pending.GetComponent<RectTransform>();
		// A segment narrower than it is tall fades proportionally: width 10 and height 20 give
		// alpha 0.5, while a segment at least as wide as it is tall is fully opaque.
		float aRatio0 = Mathf.Clamp01(rt0.rect.width / rt0.rect.height);
		float aRatio1 = Mathf.Clamp01(rt1.rect.width / rt1.rect.height);
		CanvasGroup cg0 = part0Done.GetComponent<CanvasGroup>();
		CanvasGroup cg1 = part2Pending.GetComponent<CanvasGroup>();
		cg0.alpha = aRatio0;
		cg1.alpha = aRatio1;

		updateCount--;
	}

	void LateUpdate(){
		if (enableAutoIncrement == true && autoIncrementPS > 0 && tweener == null) {
			float newAuto = percentAutoIncrement + Time.deltaTime * autoIncrementPS;
			// Example: at 0.1 per second with percentTween 0.5, growth stops after about 3
			// seconds, once the sum would reach 0.8.
			if (newAuto + percentTween < 0.8f) {
				percentAutoIncrement = newAuto;
				UpdatePercent ();
			}
		}
		if (updateCount > 0) {
			UpdatePercent (false);
		}
	}

	/// <summary>
	/// Killing here stops the tween from calling UpdateTweener on a destroyed bar.
	/// </summary>
	void OnDestroy(){
		KillTweener ();
	}
}
