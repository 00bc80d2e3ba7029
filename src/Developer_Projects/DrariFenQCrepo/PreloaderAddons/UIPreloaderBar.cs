/*
 * Drives a progress bar by moving the right anchor of progressRect to a displayed fraction.
 * SetPercent either jumps there or starts a linear DOTween tween from the current display value.
 * With auto-increment on, the display creeps upward on frames with no tween running and stops at
 * 0.8, and a tweened target at or below the display value is ignored. LateUpdate kills a tween
 * that has reached its target and then runs the creep step.
 */
using UnityEngine;
using DG.Tweening;

namespace DrariFen.PreloaderAddons {

	public class UIPreloaderBar : MonoBehaviour {

		public RectTransform progressRect;
		public float tweenDuration = 1;
		public float autoIncrementPS = 0.05f;

		private float percent;
		private float percentDisplay;

		public bool enableAutoIncement;
		public bool pauseAutoIncement;

		private Tweener tweener;

		public void SetPercent(float _percent, bool _tween) {

			// An unchanged target returns early, so a running tween is not restarted from scratch.
			if (percent == _percent) return;
			percent = _percent;

			DestroyTweener();

			if (!_tween) {
				percentDisplay = percent;
				UpdateProgress();
			}
			else {
				if (enableAutoIncement) {

					if (percent > percentDisplay) {
						tweener = DOTween.To(
							() => percentDisplay,
							value => { percentDisplay = value; UpdateProgress(); },
							percent, tweenDuration
						).SetEase(Ease.Linear).OnComplete(DestroyTweener);
					}
				}
				else {
					tweener = DOTween.To(
						() => percentDisplay, 
						value => { percentDisplay = value; UpdateProgress(); },
						percent, tweenDuration
					).SetEase(Ease.Linear).OnComplete(DestroyTweener);
				}
			}
		}

		private void LateUpdate() {
		
			if (percent == percentDisplay)
				DestroyTweener();

			AutoIncrementFrame();
		}

		private void AutoIncrementFrame() {

			if (!enableAutoIncement || tweener != null || autoIncrementPS <= 0 || pauseAutoIncement) return;
			// Caps the creep at 0.8. At the default 0.05 per second, going from 0 to 0.8 takes 16
			// seconds.
			if (percentDisplay >= 0.8) return;

			percentDisplay += Time.deltaTime * autoIncrementPS;
			UpdateProgress();
		}

		private void UpdateProgress() {

			// Pins the left edge to 0, so percentDisplay works as the filled width as a 0..1
			// fraction of the parent.
			progressRect.anchorMin = new Vector2(0, progressRect.anchorMin.y);
			progressRect.anchorMax = new Vector2(percentDisplay, progressRect.anchorMax.y);
		}

		private void DestroyTweener() {
			if (tweener != null) tweener.Kill(); tweener = null;
		}
	}
}
