/*
 * Shows an element through a local proxy setup: view-space positions are mapped into an identity
 * space scaled by radius/originalTransformRadius, and a stack of cameras and one directional light
 * are placed in that space. Work arrives through the FinalizeView_Layer, FinalizeView_Transform,
 * FinalizeLightsIncludingChilds and FinalizeActiveStatusIncludingChilds overrides.
 * UpdateProxyCameras recomputes camera pose, clip ranges and projection on each transform pass,
 * and UpdateProxyLight picks the light direction. CalculateLightOcclusionIntensity then applies
 * the light's intensity and, at most once per 0.1 seconds, reports changes to
 * OnProxyLightDirectionChange. Cameras, holders and the light are created on first need and reused
 * afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR;

namespace DrariFen
{
	public class ProxyElement : Element
	{
		public bool createProxyCameras = true;
		public bool createProxyLight = true;
		public bool dontChangeLayer;

		public float proxyLightMultiplier = 1;

		[System.NonSerialized]
		public Transform proxyCameraHolder;
		[System.NonSerialized]
		public Transform proxyCameraHolderVRInv;
		public Transform manualCameraHolder;
		public List<Camera> manualCameras;

		/// <summary>
		/// Cache of every proxy camera created so far; after UpdateProxyCameras only the first
		/// activeProxyCamerasCount are active.
		/// </summary>
		[System.NonSerialized]
		public List<Camera> proxyCameras = new List<Camera>();
		int _activeProxyCamerasCount = 0;
		public int activeProxyCamerasCount { get { return _activeProxyCamerasCount; } }

		public override ProxyElement proxy { get { return this; } }

		protected ViewGroup.LightSource lightSource;
		protected Light light;

		protected Quaternion _lightRotation;
		protected Vector3 _cameraPosition;
		protected Quaternion _cameraRotation;
		public Quaternion lightRotation { get { return _lightRotation; } }
		public Vector3 cameraPosition { get { return _cameraPosition; } }
		public Quaternion cameraRotation { get { return _cameraRotation; } }

		[UnityEngine.SerializeField]
		protected List<Light> customLights = new List<Light>();

		/// <summary>
		/// Space index passed to GetVector and GetSize in every conversion below, so all
		/// identity-space maths uses this one space.
		/// </summary>
		public int proxySpace;

		/// <summary>
		/// Set when the proxy light is created, rotated, or changes intensity or active state;
		/// CalculateLightOcclusionIntensity turns it into proxyLightDirectionPending and throttles
		/// the notification.
		/// </summary>
		bool proxyLightDirectionChanged;
		float proxyLightDirectionUpdateTime = -1;
		bool proxyLightDirectionPending;

		/// <summary>
		/// Unless dontChangeLayer is set, moves this object and every descendant, inactive ones
		/// included, to the view group's layer. Custom lights get a mask holding only the resulting
		/// layer's bit, e.g. layer 9 gives 512.
		/// </summary>
		protected override void FinalizeView_Layer()
		{
			if (!dontChangeLayer)
			{
				gameObject.layer = viewGroup.layer;

				foreach (var child in GetComponentsInChildren<Transform>(true))
				{
					child.gameObject.layer = viewGroup.layer;
				}
			}
			if (customLights != null)
			{

				int l = dontChangeLayer ? gameObject.layer : viewGroup.layer;
				int lM = 1 << l;
				foreach (var light in customLights)
				{
					light.cullingMask = lM;
				}
			}
		}

		protected override void FinalizeView_Transform()
		{
			UpdateProxyCameras();
		}

		public override void FinalizeLightsIncludingChilds()
		{
			if (view != null)
			{
				UpdateProxyLight();
			}
			base.FinalizeLightsIncludingChilds();
		}

		public override void FinalizeActiveStatusIncludingChilds()
		{
			if (view == null)
			{
				if (gameObject.activeSelf)
					gameObject.SetActive(false);
			}
			else
			{
				if (!gameObject.activeSelf)
					gameObject.SetActive(true);
			}
		}

		public Quaternion ConvertViewRotationToIdentitySpace(Quaternion objectVewRotation)
		{
			return Quaternion.Inverse(_viewRotation) * objectVewRotation;
		}

		public Vector3 ConvertViewPositionToIdentitySpace(MSpace objectViewPosition)
		{
			return ConvertViewPositionToIdentitySpace(objectViewPosition.GetVector(proxySpace));
		}

		/// <summary>
		/// Subtracts the element's view position, undoes the view rotation, divides by
		/// radius/originalTransformRadius and negates. E.g. radius 2000, originalTransformRadius 1,
		/// identity rotation, object at +4000 on z: (0,0,4000) becomes (0,0,2), then (0,0,-2).
		/// </summary>
		public Vector3 ConvertViewPositionToIdentitySpace(Vector3 objectViewPosition)
		{
			Vector3 p = objectViewPosition;
			p -= _viewPosition.GetVector(proxySpace);
			p = Quaternion.Inverse(viewRotation) * p;
			p /= (radius.GetSize(proxySpace)) * (1f / originalTransformRadius); //Divide all in the same identity scale
			p *= -1; //Point from planet to object. Object in Identity space is localized always in front of the ARCamera.
			return p;
		}

		/// <summary>
		/// Scales a distance like positions but without translation or rotation; UpdateProxyCameras
		/// uses it for near and far clip distances.
		/// </summary>
		public float ConvertViewPositionToIdentitySpace(MDist objectViewDist)
		{
			return objectViewDist.GetSize(proxySpace) / ((radius.GetSize(proxySpace)) * (1f / originalTransformRadius)); //Divide all in the same identity scale
		}


		public void ConvertIdentitySpaceToViewPosition(Vector3 objectIdentityPosition, ref MSpace objectViewPosition)
		{
			objectViewPosition.space = proxySpace;
			objectViewPosition.vector = ConvertIdentitySpaceToViewPosition(objectIdentityPosition);
		}
		/// <summary>
		/// Inverse of the Vector3 conversion above: the same steps undone in reverse order (negate,
		/// scale up, rotate, translate).
		/// </summary>
		public Vector3 ConvertIdentitySpaceToViewPosition(Vector3 objectIdentityPosition)
		{
			Vector3 p = -objectIdentityPosition;
			p *= (radius.GetSize(proxySpace)) * (1f / originalTransformRadius);
			p = viewRotation * p;
			p += _viewPosition.GetVector(proxySpace);
			return p;
		}

		void UpdateProxyCameras()
		{

			// The view origin and identity rotation, mapped into identity space, give where the
			// real camera sits relative to this element's proxy model.
			_cameraPosition = ConvertViewPositionToIdentitySpace(Vector3.zero);
			_cameraRotation = ConvertViewRotationToIdentitySpace(Quaternion.identity);


			if (manualCameraHolder != null)
			{
				manualCameraHolder.transform.position = _cameraPosition;
				manualCameraHolder.transform.rotation = _cameraRotation;
			}

			if (manualCameras != null && !dontChangeLayer)
			{
				int l = 1 << viewGroup.layer;
				foreach (var c in manualCameras)
				{
					c.cullingMask = l;
				}
			}

			// All cameras are switched off first and only those needed are re-enabled below, so
			// the early returns leave none rendering.
			for (int i = 0; i < proxyCameras.Count; i++)
				proxyCameras[i].gameObject.SetActive(false);

			if (!createProxyCameras)
				return;

			if (_cameraPosition.magnitude > 200000)
				return;

			if (proxyCameraHolder == null)
			{
				proxyCameraHolder = new GameObject().transform;
				proxyCameraHolder.gameObject.name = "ProxyCameras";
				proxyCameraHolder.SetParent(transform, false);
				proxyCameraHolder.SetAsFirstSibling();
			}
			proxyCameraHolder.transform.position = _cameraPosition;
			proxyCameraHolder.transform.rotation = _cameraRotation;

			if (XRSettings.enabled)
			{
				if (proxyCameraHolderVRInv == null)
				{
					proxyCameraHolderVRInv = new GameObject().transform;
					proxyCameraHolderVRInv.gameObject.name = "HolderVRInv";
					proxyCameraHolderVRInv.SetParent(proxyCameraHolder, false);
					proxyCameraHolderVRInv.SetAsFirstSibling();
					proxyCameraHolderVRInv.transform.localPosition = Vector3.zero;
					proxyCameraHolderVRInv.transform.localRotation = Quaternion.identity;
				}
				proxyCameraHolderVRInv.transform.localRotation = Quaternion.Inverse(InputTracking.GetLocalRotation(XRNode.CenterEye));
			}
			else if (proxyCameraHolderVRInv != null)
			{
				proxyCameraHolderVRInv.transform.localRotation = Quaternion.identity;
			}

			float dist;
			float nearDistance = ConvertViewPositionToIdentitySpace(viewNear);
			float farDistance = ConvertViewPositionToIdentitySpace(viewFar);

			// Each camera spans a 1000x range (far = near * 1000), three decades, so the count is
			// the decade span divided by 3, rounded up, minimum 1. E.g. near 0.01, far 100000: (5
			// - -2) / 3 = 2.33, so 3 cameras covering 0.01-10, 10-10000 and 10000-10000000.
			_activeProxyCamerasCount = (int)Mathf.Ceil((Mathf.Log10(farDistance) - Mathf.Log10(nearDistance)) / 3);
			if (_activeProxyCamerasCount < 1)
				_activeProxyCamerasCount = 1;
			dist = nearDistance;
			for (int i = 0; i < _activeProxyCamerasCount; i++)
			{
				Camera c;
				if (i < proxyCameras.Count)
				{
					c = proxyCameras[i];
				}
				else
				{
					c = new GameObject().AddComponent<Camera>();
					c.gameObject.name = "CameraLevel" + i;
					c.transform.SetAsLastSibling();
					c.clearFlags = CameraClearFlags.Depth;
					c.useOcclusionCulling = false;
					c.gameObject.AddComponent<ViewGroupCameraEvents>();
					proxyCameras.Add(c);
				}
				c.gameObject.SetActive(true);
				c.cullingMask = viewGroup.camera.cullingMask;
				// Depth falls by 0.01 per level from base + 0.99, so the farthest range renders
				// first and camera 0, the nearest, draws last over it; depth-only clearing keeps
				// earlier colour. E.g. base 0 gives 0.99, 0.98, 0.97.
				c.depth = viewGroup.camera.depth + 
					0.99f -
					(i * 0.01f);
				if (!XRSettings.enabled)
				{
					c.fieldOfView = view.camera.fov;
				}

				c.nearClipPlane = dist;
				c.farClipPlane = dist * 1000;
				dist = c.farClipPlane;

				Transform t = XRSettings.enabled ? proxyCameraHolderVRInv : proxyCameraHolder;
				if (c.transform.parent != t)
				{
					c.transform.SetParent(t, false);
					c.transform.SetAsLastSibling();
				}
			}

			for (int i = 0; i < proxyCameras.Count; i++)
			{
				ViewGroupCameraEvents events = proxyCameras[i].gameObject.GetComponent<ViewGroupCameraEvents>();
				// Removing before combining keeps exactly one subscription per handler however
				// often this method runs.
				events.onPreRender = (System.Action<Camera>)System.Delegate.Remove(events.onPreRender, new System.Action<Camera>(OnPreRenderCamera));
				events.onPostRender = (System.Action<Camera>)System.Delegate.Remove(events.onPostRender, new System.Action<Camera>(OnPostRenderCamera));
				events.onPreRender = (System.Action<Camera>)System.Delegate.Combine(events.onPreRender, new System.Action<Camera>(OnPreRenderCamera));
				events.onPostRender = (System.Action<Camera>)System.Delegate.Combine(events.onPostRender, new System.Action<Camera>(OnPostRenderCamera));
				proxyCameras[i].ResetProjectionMatrix();
				if (!XRSettings.enabled)
				{
					proxyCameras[i].fieldOfView = view.camera.fov;
				}
				Matrix4x4 tm = proxyCameras[i].projectionMatrix;
				// Writing the view camera's centerPoint into the x and y entries of the third
				// column shifts the projection centre off-axis, on inactive cameras too.
				tm[0, 2] = view.camera.centerPoint.x;
				tm[1, 2] = view.camera.centerPoint.y;
				proxyCameras[i].projectionMatrix = tm;
			}
		}

		protected virtual void UpdateProxyLight()
		{
			proxyLightDirectionChanged = false;
			if (!createProxyLight)
			{
				if (light != null)
				{
					light.gameObject.SetActive(false);
				}
				return;
			}

			lightSource = null;
			// Uses the first light source with positive intensityInGroup; with none, the proxy
			// light is hidden.
			for (int i = 0; i < viewGroup.lightSources.Count; i++)
			{
				if(viewGroup.lightSources[i].intensityInGroup > 0)
				{
					lightSource = viewGroup.lightSources[i];
					break;
				}
			}

			if(lightSource == null)
			{
				if (light != null)
				{
					light.gameObject.SetActive(false);
				}
				return;
			}

			Quaternion lLightRot = Quaternion.LookRotation(lightSource.element.viewPosition.vector.normalized);
			_lightRotation = ConvertViewRotationToIdentitySpace(lLightRot);

			if (light == null)
			{
				light = new GameObject().AddComponent<Light>();
				light.transform.SetParent(transform);
				light.transform.SetAsFirstSibling();
				light.gameObject.name = "ProxyLight";
				light.type = LightType.Directional;
				proxyLightDirectionChanged = true;
			}

			light.shadows = lightShadows;
			if (light.transform.rotation != _lightRotation)
			{
				light.transform.rotation = _lightRotation;
				// Places the light one unit behind along its forward axis; for a directional light
				// only the rotation affects lighting.
				light.transform.position = _lightRotation * Vector3.back;
				proxyLightDirectionChanged = true;
			}

			
			light.cullingMask = dontChangeLayer ? 1 << gameObject.layer : viewGroup.camera.cullingMask;
		}

		/// <summary>
		/// Returns 0 in this class; its work is syncing the light's intensity (intensityInGroup *
		/// proxyLightMultiplier) and active state, and throttling direction notifications.
		/// </summary>
		public override float CalculateLightOcclusionIntensity(MSpace lightViewPosition)
		{
			float ret = 0;
			float lightIntensity = lightSource == null ? 0 : lightSource.intensityInGroup * proxyLightMultiplier;
			if (light != null)
			{
				if (light.intensity != lightIntensity ||
					light.gameObject.activeSelf != lightIntensity > 0)
				{
					light.intensity = lightIntensity;
					light.gameObject.SetActive(lightIntensity > 0);
					proxyLightDirectionChanged = true;
				}
			}

			if (proxyLightDirectionChanged)
			{
				proxyLightDirectionPending = true;
			}

			// A change within 0.1 s of game time after the last notification stays pending and
			// fires on the first later call past it. E.g. last fire at 4.95, change at 5.00: fires
			// on the first call after 5.05.
			if (proxyLightDirectionPending && Time.time > proxyLightDirectionUpdateTime + 0.1f)
			{
				proxyLightDirectionPending = false;
				proxyLightDirectionUpdateTime = Time.time;
				OnProxyLightDirectionChange();
			}
			return ret;
		}

		protected virtual void OnProxyLightDirectionChange()
		{
		}
	}
}
