/*
 * Shows a rendered body in a RawImage by asking the shared RenderBodyStage to render into a render
 * texture every frame. LateUpdate watches for a change of target. On a change it releases the old
 * target and gets a new texture and material for the new one. An empty target hides the image and
 * destroys the texture. Render adapts scale and offsets to the parent's aspect according to the
 * fit mode and passes them on with the display settings.
 */
using UnityEngine;
using UnityEngine.UI;
using static DrariFen.Element;

namespace DrariFen.UI
{
	// === rendering data body to raw image via texture2d ===
	[RequireComponent(typeof(RawImage))]
	[RequireComponent(typeof(RectTransform))]
	[RequireComponent(typeof(AspectRatioFitter))]

	public class RenderBodyImage : MonoBehaviour
	{
		public enum FitMaskType {
			None,
			Horizontal,		//contain in horizontal
			Vertical,		//contain in vertical
			Contain,		//always contained within image
			Envelope		//always covers image 
		}

		public FitMaskType fit;
		public float scale = 1.0f;
		public float offsetX;
		public float offsetY;
		public int resolution = 256;
		public float scaleToMaxRings;
		public bool transparent = true;
		public Color backgroundColor = Color.black;

		public RenderBodyStage.MotionType motionType = RenderBodyStage.MotionType.ViewRotation;

		public Element.Target target = new Element.Target();
		private Element.Target targetLast = new Element.Target();
		private float axisRotationAdd;

		private RenderTexture renderTexture;
		
		/// <summary>
		/// Releases this component's registration for the target so the stage stops holding it
		/// while the image is disabled.
		/// </summary>
		protected virtual void OnDisable() {
		
			if (target != null)
				RenderBodyStage.Instance.ClearTarget(target, this);
		}

		private void LateUpdate() {
		
			RawImage image = GetComponent<RawImage>();

			//check for target change
			if (!target.EqualsCountingWithCreatedGroupChild(targetLast)) {

				if (!targetLast.IsEmpty())
					RenderBodyStage.Instance.ClearTarget(targetLast, this);

				targetLast.CopyFrom(target);
				renderTexture = RenderBodyStage.Instance.CreateRenderTextureForTarget(target, resolution);
				image.texture = renderTexture;
				image.material = RenderBodyStage.Instance.GetRenderMaterialForTarget(target);
			}

			//check state
			image.enabled = !target.IsEmpty();
			if (!image.enabled) {
				// The texture is destroyed while the target is empty. A later target change makes
				// a new texture.
				if (renderTexture != null) Destroy(renderTexture);
				renderTexture = null;
				return;
			}

			//render
			Render();
		}

		private void Render() {

			//crop mask
			RectTransform parent = transform.parent.GetComponent<RectTransform>();
			float parentWidth = parent.rect.width;
			float parentHeight = parent.rect.height;
			// A parent with zero size, as during layout, skips rendering this frame to avoid
			// dividing by zero height.
			if (parentWidth <= 0 || parentHeight <= 0) return;

			//recompute scale
			float parentRatio = parentWidth / parentHeight;
			float scaleOut = scale;
			float offsetXOut = offsetX;
			float offsetYOut = offsetY;

			switch (fit) {
				case FitMaskType.Contain:
					{
						// Contain example: a 400x200 parent (ratio 2) halves the scale and offsetY
						// and keeps offsetX. A 200x400 parent halves the scale and offsetX.
						scaleOut = (parentRatio > 1 ? 1 / parentRatio : parentRatio) * scale;
						offsetXOut = parentRatio < 1 ? offsetX * parentRatio : offsetX;
						offsetYOut = parentRatio > 1 ? offsetY / parentRatio : offsetY;
					}
					break;
				case FitMaskType.Envelope:
					{
						// Envelope example: a 400x200 parent doubles the scale and offsetX. A
						// 200x400 parent doubles the scale and offsetY.
						scaleOut = (parentRatio < 1 ? 1 / parentRatio : parentRatio) * scale;
						offsetXOut = parentRatio > 1 ? offsetX * parentRatio : offsetX;
						offsetYOut = parentRatio < 1 ? offsetY / parentRatio : offsetY;
					}
					break;
				case FitMaskType.Vertical:
					{
						// Vertical only changes anything when the parent is wider than tall.
						// Horizontal below only changes anything when it is taller than wide.
						if (parentRatio > 1) {
							scaleOut = (1 / parentRatio) * scale;
							offsetYOut = offsetY / parentRatio;
						}
					}
					break;
				case FitMaskType.Horizontal:
					{
						if (parentRatio < 1) {
							scaleOut = parentRatio * scale;
							offsetXOut = offsetX * parentRatio;
						}
					}
					break;
			}

			//axis rotation addon
			if (motionType == RenderBodyStage.MotionType.AxisRotation) {
				// The axis angle grows by 25 per second and is never wrapped.
				axisRotationAdd += Time.deltaTime * 25;
			}

			//do render
			RenderBodyStage.Instance.Render(this, target, renderTexture, scaleOut, offsetXOut, offsetYOut, scaleToMaxRings, transparent, backgroundColor, motionType, axisRotationAdd);
		}
	}
}
