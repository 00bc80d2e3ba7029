using UnityEngine;
using UnityEngine.UI;

// The picture of one SolarBody in a RawImage: the older edition's form of DrariFen.UI.RenderBodyImage (which shows an
// engine Element). A camera of its own looks at the body's model from the front and draws into a render texture that
// the image shows; scale is the body's share of the picture. In a namespace of its own, as a global class of this name
// would hide DrariFen.UI.RenderBodyImage from the new edition's files that import DrariFen.UI.
namespace SolarBodyRendering
{
	[RequireComponent(typeof(RawImage))]
	public class RenderBodyImage : MonoBehaviour
	{
		public float scale = 1.0f;
		public int resolution = 256;

		private SolarBody body;
		private Camera renderCamera;
		private RenderTexture renderTexture;

		public void SetBody(SolarBody _body)
		{
			body = _body;
		}

		public void ClearBody()
		{
			body = null;
		}

		protected virtual void OnDisable()
		{
			if (renderTexture != null) Destroy(renderTexture);
			renderTexture = null;
		}

		private void OnDestroy()
		{
			if (renderCamera != null) Destroy(renderCamera.gameObject);
		}

		private void LateUpdate()
		{
			RawImage image = GetComponent<RawImage>();
			Transform model = body == null ? null : (body.Model != null ? body.Model : body.transform);

			image.enabled = model != null;
			if (model == null) return;

			if (renderTexture == null) renderTexture = new RenderTexture(resolution, resolution, 16);
			if (renderCamera == null)
			{
				renderCamera = new GameObject(name + " Camera").AddComponent<Camera>();
				renderCamera.enabled = false;
				renderCamera.clearFlags = CameraClearFlags.SolidColor;
				renderCamera.backgroundColor = Color.clear;
			}
			image.texture = renderTexture;

			// the body's radius fills the picture's half height times scale
			float radius = Mathf.Max(model.lossyScale.x, Mathf.Max(model.lossyScale.y, model.lossyScale.z)) * 0.5f;
			float distance = radius / (Mathf.Tan(renderCamera.fieldOfView * 0.5f * Mathf.Deg2Rad) * Mathf.Max(scale, 0.0001f));
			renderCamera.transform.position = model.position - Vector3.forward * distance;
			renderCamera.transform.rotation = Quaternion.identity;
			renderCamera.nearClipPlane = Mathf.Max(distance - radius * 2, distance * 0.01f);
			renderCamera.farClipPlane = distance + radius * 2;
			renderCamera.targetTexture = renderTexture;
			renderCamera.Render();
		}
	}
}
