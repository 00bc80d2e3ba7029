/*
 * Each time the object is enabled, the next LateUpdate moves its ScrollRect to normalized position
 * 1 on each scrolling axis: the top for vertical and the right end for horizontal. An axis that
 * does not scroll keeps its value.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_ScrollRect_ScrollToTop : MonoBehaviour {
	private bool scrollPending = false;
	private void OnEnable() {
		scrollPending = true;
	}
	private void LateUpdate() {
		if(scrollPending) {
			scrollPending = false;
            ScrollRect scroll = GetComponent<ScrollRect>();
            if(scroll.horizontal && scroll.vertical) {
                scroll.normalizedPosition = Vector2.one;
            } else if(scroll.horizontal) {
                scroll.normalizedPosition = new Vector2(1, scroll.normalizedPosition.y);
            } else if(scroll.vertical) {
                scroll.normalizedPosition = new Vector2(scroll.normalizedPosition.x, 1);
            }
		}
	}
}
