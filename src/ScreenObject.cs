/*
 * Caches an object's on-screen size and visibility, computed either from its transform and a
 * Camera (SetTransformSpace) or from MDist radius and distance (SetMSpace). The setters only
 * compare their inputs with the cached ones and raise pending flags. The screenSizePer,
 * screenSizePX and visible getters recompute lazily: screen size first checks visibility, and
 * visibility first refreshes the maximum distance. An object counts as visible while its distance
 * is within the distance at which it would shrink to minPX pixels, and an invisible one reports
 * size 0.
 */
using UnityEngine;

namespace DrariFen
{
	
	public class ScreenObject : MonoBehaviour
	{

		public Type type = Type.QuadParticle;

		public float screenSizePer
		{
			get
			{
				UpdateScreenSize();
				return _screenSizePer;
			}
		}

		public float screenSizePX
		{
			get
			{
				UpdateScreenSize();
				return _screenSizePX;
			}
		}

		public bool visible
		{
			get
			{
				UpdateVisible();
				return _visible;
			}
		}

		float cameraFOV = 60;
		MDist mRadius = new MDist(1,0);
		MDist mDistance = new MDist(1,0);
		MDist mDistanceMax = new MDist();
		public void SetMSpace(float _cameraFOV, MDist _mRadius, MDist _mDistance, float _minPX = 0.1f)
		{
			bool typeIsOK = typeSpace == TypeSpace.MSpace;
			bool cameraFOVisOK = Mathf.Approximately(cameraFOV, _cameraFOV);
			bool radiusIsOK = ((Metrics)mRadius) == (Metrics)_mRadius;
			bool distanceIsOK = ((Metrics)mDistance) == (Metrics)_mDistance;
			bool minPXIsOK = Mathf.Approximately(minPX, _minPX);
			bool straightFollowerOK = Mathf.Approximately(screenHeight, Screen.height);



			if (!typeIsOK || !cameraFOVisOK || !radiusIsOK || !distanceIsOK || !minPXIsOK || !straightFollowerOK)
			{
				visiblePending = true;
				// Only a distance change leaves the maximum distance alone, since it depends on
				// field of view, radius, minPX and screen height but not on distance.
				if (!typeIsOK || !cameraFOVisOK || !radiusIsOK || !minPXIsOK || !straightFollowerOK)
				{
					minPX = _minPX;
					distanceMaxPending = true;
				}
			}

			// With nothing pending and the size inputs unchanged, the cached size is kept; if only
			// the screen height moved, pixels are rescaled from the fraction, e.g. 0.1 at 1080
			// then 720 gives 108 then 72 px. A minPX change alone has still marked visibility
			// pending above.
			if (!screenSizePending && typeIsOK && cameraFOVisOK && radiusIsOK && distanceIsOK)
			{
				if (!straightFollowerOK)
				{
					screenHeight = Screen.height;
					_screenSizePX = _screenSizePer * screenHeight;
				}
				return;
			}

			typeSpace = TypeSpace.MSpace;
			cameraFOV = _cameraFOV;
			mRadius.CopyFrom(_mRadius);
			mDistance.CopyFrom(_mDistance);
			screenHeight = Screen.height;

			screenSizePending = true;

		}

		float transformRadius = -1;
		float transformDistance = -1;
		float transformDistanceMax = -1;
		float minPX = -1;
		public void SetTransformSpace(Camera _camera, float _originalTransformRadius = 1, float _minPX = 0.1f)
		{
			// Original radius times the largest lossyScale axis, so non-uniform scaling uses the
			// biggest extent.
			float transformRadius = _originalTransformRadius * Mathf.Max(transform.lossyScale.x, transform.lossyScale.y, transform.lossyScale.z);
			float transformDistance = Vector3.Distance(transform.position, _camera.transform.position);
			bool typeIsOK = typeSpace == TypeSpace.TransformSpace;
			bool cameraFOVisOK = Mathf.Approximately(cameraFOV, _camera.fieldOfView);
			bool radiusIsOK = Mathf.Approximately(this.transformRadius, transformRadius );
			bool distanceIsOK = Mathf.Approximately(this.transformDistance, transformDistance);
			bool minPXIsOK = Mathf.Approximately(minPX, _minPX);
			bool straightFollowerOK = Mathf.Approximately(screenHeight, Screen.height);


			if (!typeIsOK || !cameraFOVisOK || !radiusIsOK || !distanceIsOK || !minPXIsOK || !straightFollowerOK)
			{
				visiblePending = true;
				if (!typeIsOK || !cameraFOVisOK || !radiusIsOK || !minPXIsOK || !straightFollowerOK)
				{
					minPX = _minPX;
					distanceMaxPending = true;
				}
			}

			if (!screenSizePending && typeIsOK && cameraFOVisOK && radiusIsOK && distanceIsOK)
			{
				if (!straightFollowerOK)
				{
					screenHeight = Screen.height;
					_screenSizePX = _screenSizePer * screenHeight;
				}
				return;
			}

			typeSpace = TypeSpace.TransformSpace;
			cameraFOV = _camera.fieldOfView;
			this.transformRadius = transformRadius;
			this.transformDistance = transformDistance;
			if (this.transformDistance < 0.00001f)
				this.transformDistance = 0.00001f;
			screenHeight = Screen.height;

			screenSizePending = true;
		}
			
		bool screenSizePending = false;
		bool distanceMaxPending = false;
		bool visiblePending = false;

		float _screenSizePer = -1;
		float _screenSizePX = -1;

		void UpdateScreenSize()
		{
			if (!screenSizePending)
				return;
			screenSizePending = false;
			// Reading visible runs UpdateVisible, so an object beyond its maximum distance reports
			// size 0 without the camera maths.
			if (!visible)
			{
				_screenSizePer = 0;
				_screenSizePX = 0;
				return;
			}
			switch (typeSpace)
			{
				case TypeSpace.TransformSpace:
					switch (type)
					{
						case Type.Sphere:
							_screenSizePer = CameraControl.CameraSphereSizePer(cameraFOV, transformDistance, transformRadius);
							break;
						case Type.QuadParticle:
							// A quad's size is its diameter times the screen fraction one unit
							// covers at that distance.
							_screenSizePer = (transformRadius * 2) * CameraControl.CameraQuadSizePer(cameraFOV, transformDistance);
							break;
					}
					break;
				case TypeSpace.MSpace:
					// Distance is normalized and the radius converted into that same space so the
					// two sizes are comparable.
					mDistance.NormalizeSpace();
					mRadius.ConvertSpace(mDistance.space);
					switch (type)
					{
						case Type.Sphere:
							_screenSizePer = CameraControl.CameraSphereSizePer(cameraFOV, mDistance.size, mRadius.size);
							break;
						case Type.QuadParticle:
							_screenSizePer = (mRadius.size * 2) * CameraControl.CameraQuadSizePer(cameraFOV, mDistance.size);
							break;
					}
					break;
				default:
					break;
			}

			_screenSizePX = _screenSizePer * screenHeight;
		}

		public void UpdateDistanceMax()
		{
			if (!distanceMaxPending)
				return;
			distanceMaxPending = false;
			// minPX as a fraction of screen height, e.g. 0.1 px on a 1000 px screen is 0.0001.
			float vMin = minPX / screenHeight;
			switch (typeSpace)
			{
				case TypeSpace.TransformSpace:
					switch (type)
					{
						case Type.Sphere:
							transformDistanceMax = CameraControl.CameraSphereDistance(cameraFOV, transformRadius, vMin);
							break;
						case Type.QuadParticle:
							transformDistanceMax = CameraControl.CameraQuadDistance(cameraFOV, vMin) * transformRadius;
							break;
					}
					break;
				case TypeSpace.MSpace:
					mRadius.NormalizeSpace();
					// mDistanceMax takes the radius's normalized space; UpdateVisible compares it
					// through Metrics.
					mDistanceMax.space = mRadius.space;
					switch (type)
					{
						case Type.Sphere:
							mDistanceMax.size = CameraControl.CameraSphereDistance(cameraFOV, mRadius.size, vMin);
							break;
						case Type.QuadParticle:
							mDistanceMax.size = CameraControl.CameraQuadDistance(cameraFOV, vMin) * mRadius.size;
							break;
					}
					break;
				default:
					break;
			}
		}

		bool _visible = true;

		public void UpdateVisible()
		{
			if (!visiblePending)
				return;
			visiblePending = false;

			UpdateDistanceMax();
			switch (typeSpace)
			{
				case TypeSpace.TransformSpace:
					_visible = transformDistance <= transformDistanceMax;
					break;
				case TypeSpace.MSpace:
					_visible = (Metrics)mDistance <= (Metrics)mDistanceMax;
					break;
				default:
					break;
			}
		}

		TypeSpace typeSpace = TypeSpace.None;
		float screenHeight = -1;

		/// <summary>
		/// Copies every cached value and pending flag except screenHeight.
		/// </summary>
		public void CopyFrom(ScreenObject from)
		{
			type = from.type;
			typeSpace = from.typeSpace;
			cameraFOV = from.cameraFOV;
			mRadius.CopyFrom(from.mRadius);
			mDistance.CopyFrom(from.mDistance);
			mDistanceMax.CopyFrom(from.mDistanceMax);
			transformRadius = from.transformRadius;
			transformDistance = from.transformDistance;
			transformDistanceMax = from.transformDistanceMax;
			_screenSizePer = from._screenSizePer;
			_screenSizePX = from._screenSizePX;
			minPX = from.minPX;
			_visible = from._visible;
			screenSizePending = from.screenSizePending;
			distanceMaxPending = from.distanceMaxPending;
			visiblePending = from.visiblePending;
		}

		public enum Type
		{
			Sphere,
			QuadParticle,
		}

		enum TypeSpace
		{
			None,
			TransformSpace,
			MSpace
		}
	}
}
