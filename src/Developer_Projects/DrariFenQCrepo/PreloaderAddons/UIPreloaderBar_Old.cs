/*
 * Older bar that splits a left and a right rect at the shown fraction and prints it as a
 * whole-number percent. It keeps three values: the real target, a tweened value and an
 * auto-increment value. The tween and the creep only change fields. Every LateUpdate then draws,
 * showing the larger of the tweened and auto values when auto-increment is on, or else only the
 * tweened value.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using UnityEngine.UI;

namespace DrariFen.PreloaderAddons {

	public class UIPreloaderBar_Old : MonoBehaviour {

		public RectTransform rectLeft;
		public RectTransform rectRight;
		public TextMeshProUGUI fieldPercent;

		public float tweenDuration = 1;
		public float autoIncrementPS = 0.05f;

		private float percentReal;
		private float percentTween;
		private float percentAutoIncrement;

		public bool enableAutoIncement;
		public bool pauseAutoIncement;

		private Tweener tweener;

		public void SetPercent(float percent, bool tween) {
		
			if (percentReal == percent) return;
			percentReal = percent;

			DestroyTweener();

			if (!tween) {
				percentTween = percent;
				// A jump also moves the auto value, so the Max in the drawing step cannot keep
				// showing an older, higher creep.
				percentAutoIncrement = percent;
			}
			else {

				// A target below the creeping value gets no tween, and the display stays at the
				// auto value through the Max in UpdateLoaderPercent.
				if (enableAutoIncement && percentReal < percentAutoIncrement) return;

				tweener = DOTween.To(
					() => percentTween,
					value => { percentTween = value; },
					percentReal, tweenDuration
				).SetEase(Ease.Linear).OnComplete(DestroyTweener);
			}
		}

		private void AutoIncrementFrame() {

			if (!enableAutoIncement || tweener != null || autoIncrementPS <= 0 || pauseAutoIncement) return;
			if (percentAutoIncrement >= 0.8) return;

			percentAutoIncrement += Time.deltaTime * autoIncrementPS;
		}

		private void LateUpdate() {

			if (percentTween == percentReal) 
				DestroyTweener();
			
			AutoIncrementFrame();
			UpdateLoaderPercent();
		}

		private void UpdateLoaderPercent() {
		
			// Example: a tweened value of 0.3 and an auto value of 0.45 draw at 0.45.
			float percent = enableAutoIncement ? Mathf.Max(percentTween, percentAutoIncrement) : percentTween;

			rectLeft.anchorMin = new Vector2(0, rectLeft.anchorMin.y);
			rectLeft.anchorMax = new Vector2(percent, rectLeft.anchorMax.y);

			rectRight.anchorMin = new Vector2(percent, rectLeft.anchorMin.y);
			rectRight.anchorMax = new Vector2(1, rectLeft.anchorMax.y);

			// Floor keeps the text from rounding up, so 0.999 shows "99%" and only a full 1 shows
			// "100%".
			fieldPercent.text = Mathf.Floor(percent * 100) + "%";
		}

		private void DestroyTweener() {
			if (tweener != null) tweener.Kill(); tweener = null;
		}


		/// <summary>
		/// Kills a live tween so it stops writing into this component's fields after it is
		/// destroyed.
		/// </summary>
		private void OnDestroy() {
			DestroyTweener();
		}
	}
}
