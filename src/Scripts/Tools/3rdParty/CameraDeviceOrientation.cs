/*
 * Turns device sensor readings into a camera orientation and hands it to the required
 * CameraOrbitMotion on the same object. The sensor type is chosen once from device capabilities
 * (gyroscope first, then accelerometer, then none). OnEnable switches on the matching sensor
 * through DeviceEnabler, registering this component as the owner, and then reads one orientation
 * sample. Each sensor has its own DeviceOrientationInput subclass, created lazily and reused,
 * which fills its rotation field and can smooth it with a quaternion low-pass filter. The result
 * goes to CameraOrbitMotion.SetRotation, which applies it immediately.
 */
using Obbeno.Filters;
using com.kleberswf.lib.core;
using DeviceEnabler = DrariFen.MobileInputEnabler;
using UnityEngine;

[RequireComponent(typeof(CameraOrbitMotion))]
public class CameraDeviceOrientation : MonoBehaviour
{
	/// <summary>
	/// Device orientation input types
	/// </summary>
	public enum InputType
	{
		None,
		Accelerometer,
		Gyroscope
	};

	public class DeviceOrientationInput
	{
		public bool enableLowPass;
		public Quaternion rotation;

		/// <summary>
		/// Created on the first UpdateLowPass call and cleared by ResetLowPass, so the next sample
		/// starts a new filter.
		/// </summary>
		private LowPassFilter<Quaternion> rotationLowPass;

		public void ResetLowPass()
		{
			rotationLowPass = null;
		}

		public virtual void UpdateOrientation()
		{

		}
		public void UpdateLowPass()
		{
			// On the first sample the filter is seeded with the current rotation, and that sample
			// passes through unchanged. Later samples are appended and the filtered value replaces
			// rotation.
			if(rotationLowPass == null)
			{
				rotationLowPass = new LowPassFilter<Quaternion>(0.08f, rotation);
			}
			else
			{
				rotationLowPass.Append(rotation);
				rotation = rotationLowPass.Get();
			}
		}
	}

	public class InputAccelerometer : DeviceOrientationInput
	{
		public InputAccelerometer()
		{
			enableLowPass = true;
		}
		public override void UpdateOrientation()
		{
			// Tilt comes from the gravity vector. For a phone lying flat, acceleration is
			// (0,0,-1), giving phi = -90 and theta = 0. The pitch passed on is then 90, so the
			// camera looks straight down. Held upright, acceleration is (0,-1,0), so phi = 180 and
			// pitch = 360, which is level.
			float phiOrX= Mathf.Atan2(Input.acceleration.z, Input.acceleration.y) * 180.0f/Mathf.PI;
			float F = Mathf.Sqrt(Mathf.Pow(Input.acceleration.y,2) + Mathf.Pow(Input.acceleration.z,2));
			float thetaOrY = Mathf.Atan2(Input.acceleration.x, F)* 180.0f/Mathf.PI;

			// Yaw comes from the compass heading, pitch from the forward/back tilt shifted by 180,
			// and roll from the negated sideways tilt.
			rotation = CameraOrbitMotion.RotationToQuaternion(Input.compass.trueHeading, phiOrX+180, -thetaOrY);

			if(enableLowPass)
			{
				UpdateLowPass();
			}
		}
	}

	public class InputGyroscope : DeviceOrientationInput
	{
		/// <summary>
		/// The gyroscope variant never sets enableLowPass, so it stays false and attitude is used
		/// unfiltered.
		/// </summary>
		public override void UpdateOrientation()
		{
			rotation = Input.gyro.attitude;

			// Negating z and w converts the sensor's attitude quaternion before the 90 degree X
			// rotation re-bases it for the orbit camera.
			rotation = new Quaternion(rotation.x, rotation.y,-rotation.z, -rotation.w);

			rotation = Quaternion.Euler(90,0,0) * rotation;


			if(enableLowPass)
			{
				UpdateLowPass();
			}
		}
	}
	/// <summary>
	/// The static cache is shared by every instance. Device capabilities are queried only on the
	/// first read.
	/// </summary>
	private static bool _inputDefaultPending = true;
	private static InputType _inputDefault;
	public static InputType inputDefault
	{
		get
		{
			if (_inputDefaultPending)
			{
				_inputDefaultPending = false;
				if (SystemInfo.supportsGyroscope)
				{
					_inputDefault = InputType.Gyroscope;
				}
				else if (SystemInfo.supportsAccelerometer)
				{
					_inputDefault = InputType.Accelerometer;
				}
				else
				{
					_inputDefault = InputType.None;
				}
			}
			return _inputDefault;
		}
	}

	CameraOrbitMotion orbitMotion;
	public InputType inputType;

	public DeviceOrientationInput inputCurrent;
	InputAccelerometer inputAccelerometer;
	InputGyroscope inputGyroscope;

	private bool initDone;
	void Init()
	{
		// The guard makes Init run once. At Awake it replaces any inspector value of inputType
		// with the device default; later changes to inputType are kept.
		if (initDone) return;
		initDone = true;
		inputType = CameraDeviceOrientation.inputDefault;
		orbitMotion = this.GetComponent<CameraOrbitMotion>();
	}
	void Awake()
	{
		Init();
	}
	void OnEnable()
	{
		Init();
		switch (inputType)
		{
			case InputType.Accelerometer:
				DeviceEnabler.Instance.accelerometer.Enable(true, this);
				break;
			case InputType.Gyroscope:
				DeviceEnabler.Instance.gyro.Enable(true, this);
				break;
			default:
				DeviceEnabler.Instance.DisableAllFrom(this);
				break;
		}
		// Dropping the old filter keeps a stale pre-disable orientation from being blended into
		// the first new sample.
		if(inputCurrent != null)
		{
			inputCurrent.ResetLowPass();
		}
		UpdateRotation();
	}
	void OnDisable()
	{
		DeviceEnabler.Instance.DisableAllFrom(this);
	}
	void Update()
	{
	}
	/// <summary>
	/// Only called from OnEnable. The input object is picked by inputType, created if needed,
	/// sampled once and pushed to the orbit component. With InputType.None nothing is applied.
	/// </summary>
	void UpdateRotation()
	{
		Init();
		switch(inputType)
		{
			case InputType.Accelerometer:
				if (inputAccelerometer == null)
				{
					inputAccelerometer = new InputAccelerometer();
				}
				inputCurrent = inputAccelerometer;
				break;
			case InputType.Gyroscope:
				if (inputGyroscope == null)
				{
					inputGyroscope = new InputGyroscope();
				}
				inputCurrent = inputGyroscope;
				break;
			default:
				return;
		}
		inputCurrent.UpdateOrientation();
		orbitMotion.SetRotation(inputCurrent.rotation);
	}
}
