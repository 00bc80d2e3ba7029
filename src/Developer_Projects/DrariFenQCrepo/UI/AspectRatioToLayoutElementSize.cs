/*
 * Mirrors AspectRatioFitter's modes, but writes the result into a LayoutElement's min or preferred
 * size instead of resizing the RectTransform, so a layout group does the sizing. Every LateUpdate,
 * in edit mode too, it reads the parent's rect and computes width, height or both from
 * aspectRatio. It then writes only the sides the mode computed, with NaN marking a side left
 * alone.
 */
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0067
#pragma warning disable 0109

namespace DrariFen.UI
{
	[RequireComponent(typeof(LayoutElement))]
	[RequireComponent(typeof(RectTransform))]
	[ExecuteInEditMode]
	public class AspectRatioToLayoutElementSize : MonoBehaviour
	{

		public AspectRatioFitter.AspectMode aspectMode;
		public float aspectRatio;
		public LayoutElementSizeType layoutElementSizeType;

		private void LateUpdate()
		{
			UpdateLayoutElementSize();
		}

		public void UpdateLayoutElementSize()
		{
			if (aspectMode == AspectRatioFitter.AspectMode.None) return;

			// Needs a parent with a RectTransform; the parent's size is the reference for every
			// mode.
			Rect _rect = transform.parent.GetComponent<RectTransform>().rect;
			float _sizeWidth = float.NaN;
			float _sizeHeight = float.NaN;

			switch (aspectMode)
			{
				case AspectRatioFitter.AspectMode.WidthControlsHeight:
					{
						// aspectRatio is width over height: a 600-wide parent with ratio 1.5 gives
						// height 400.
						_sizeHeight = _rect.width / aspectRatio;
					}
					break;
				case AspectRatioFitter.AspectMode.HeightControlsWidth:
					{
						_sizeWidth = _rect.height * aspectRatio;
					}
					break;
				case AspectRatioFitter.AspectMode.FitInParent:
					{
						float _maskRatio = _rect.width / _rect.height;

						// Fit example: a parent of 800x400 (ratio 2) with aspectRatio 1 is wider
						// than wanted, so the size is 400x400, bounded by the height.
						if (_maskRatio > aspectRatio)
						{
							_sizeWidth = _rect.height * aspectRatio;
							_sizeHeight = _rect.height;
						}
						else
						{
							_sizeWidth = _rect.width;
							_sizeHeight = _rect.width / aspectRatio;
						}
					}
					break;
				case AspectRatioFitter.AspectMode.EnvelopeParent:
					{
						float _maskRatio = _rect.width / _rect.height;

						// Envelope example: the same 800x400 parent with aspectRatio 1 gives
						// 800x800, bounded by the width, so the element covers the parent.
						if (_maskRatio > aspectRatio)
						{
							_sizeWidth = _rect.width;
							_sizeHeight = _rect.width / aspectRatio;
						}
						else
						{
							_sizeWidth = _rect.height * aspectRatio;
							_sizeHeight = _rect.height;
						}
					}
					break;
			}

			LayoutElement _layoutElement = GetComponent<LayoutElement>();

			switch (layoutElementSizeType) {
				case LayoutElementSizeType.Min:
					// The NaN checks leave the uncomputed side as set in the inspector, such as
					// the width in WidthControlsHeight mode.
					if (!float.IsNaN(_sizeWidth))
						_layoutElement.minWidth = _sizeWidth;
					if (!float.IsNaN(_sizeHeight))
						_layoutElement.minHeight = _sizeHeight;
					break;

				case LayoutElementSizeType.Preferred:
					if (!float.IsNaN(_sizeWidth))
						_layoutElement.preferredWidth = _sizeWidth;
					if (!float.IsNaN(_sizeHeight))
						_layoutElement.preferredHeight = _sizeHeight;
					break;
			}
		}


		/* TYPES */

		public enum LayoutElementSizeType {
			Min,
			Preferred
		}
	}
}
