/*
 * Limits a RectTransform's size to maxWidth and maxHeight relative to its parent, and switches a
 * set of objects off while the parent is narrower than onWidthLower. It runs on enable and every
 * frame, but recalculates only when the parent's rect size has changed since the last run. A max
 * of zero or less turns that axis off; with both off, nothing runs, including the toggling.
 */
using UnityEngine;
using TMPro;

public class UIMaxSizeFitter : MonoBehaviour {

	public float maxWidth = 0;
	public float maxHeight = 0;

	public float parentWidth = 0;
	public float parentHeight = 0;

	bool sizeDelta0Done = false;
	public Vector2 sizeDelta0;
	public Vector2 sizeDelta;

	public float onWidthLower = 0;
	public GameObject[] disableOnWidthLower;

	void OnEnable () {
		UpdateSize();
	}

	void Update () {
		UpdateSize();
	}

	void UpdateSize () {
		if (maxWidth <= 0 && maxHeight <= 0) {
			return;
		}

		RectTransform rt = GetComponent<RectTransform>();
        RectTransform rtParent = transform.parent.GetComponent<RectTransform>();

        if (parentWidth == rtParent.rect.width && parentHeight == rtParent.rect.height) {
        	return;
        }

        parentWidth = rtParent.rect.width;
        parentHeight = rtParent.rect.height;

        sizeDelta = rt.sizeDelta;

		// The first sizeDelta seen is kept as the limit for stretched layouts, so the fitter never
		// makes the element larger than its starting size.
		if (sizeDelta0Done == false) {
			sizeDelta0Done = true;
			sizeDelta0 = sizeDelta;
		}

		if (maxWidth > 0) {
			// With centre anchors, sizeDelta is the absolute size: the parent width, capped at
			// maxWidth. With stretch anchors (0 to 1), sizeDelta is an offset from the parent, so
			// a parent of 1200 with maxWidth 800 gives -400, an 800-wide element. A parent
			// narrower than maxWidth gives 0, full width. Other anchor setups leave the axis
			// unchanged.
			if (rt.anchorMin.x == 0.5f && rt.anchorMax.x == 0.5f) {
				if (parentWidth > maxWidth) {
					sizeDelta.x = maxWidth;
				} else {
					sizeDelta.x = parentWidth;
				}
			} else if (rt.anchorMin.x == 0.0f && rt.anchorMax.x == 1.0f) {
				if (parentWidth > maxWidth) {
					sizeDelta.x = maxWidth - parentWidth;
				} else {
					sizeDelta.x = 0;
				}
				if (sizeDelta.x > sizeDelta0.x) {
					sizeDelta.x = sizeDelta0.x;
				}
			}
		}

		if (maxHeight > 0) {
			if (rt.anchorMin.y == 0.5f && rt.anchorMax.y == 0.5f) {
				if (parentHeight > maxHeight) {
					sizeDelta.y = maxHeight;
				} else {
					sizeDelta.y = parentHeight;
				}
			} else if (rt.anchorMin.y == 0.0f && rt.anchorMax.y == 1.0f) {
				if (parentHeight > maxHeight) {
					sizeDelta.y = maxHeight - parentHeight;
				} else {
					sizeDelta.y = 0;
				}
				if (sizeDelta.y > sizeDelta0.y) {
					sizeDelta.y = sizeDelta0.y;
				}
			}
		}

		rt.sizeDelta = sizeDelta;

        if (disableOnWidthLower.Length != 0) {
            bool newActive = parentWidth >= onWidthLower;
            // Only the first object's state is checked before all of them are set, so the list is
            // treated as switching on and off together.
            if (disableOnWidthLower[0].activeSelf != newActive) {
                foreach (var item in disableOnWidthLower) {
                    item.SetActive(newActive);
                }
            }

		}
	}
}
