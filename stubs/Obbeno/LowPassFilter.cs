// Stand-in for Obbeno.Filters (the low-pass filter that CameraDeviceOrientation smooths the device rotation with):
// each appended sample moves the kept value toward it by the filter factor (exponential smoothing).
using System;
using UnityEngine;

namespace Obbeno.Filters
{
	public class LowPassFilter<T>
	{
		private readonly float factor;
		private T value;

		public LowPassFilter(float factor, T initial)
		{
			this.factor = Mathf.Clamp01(factor);
			value = initial;
		}

		public void Append(T sample)
		{
			object v = value, s = sample;
			if (v is Quaternion q) value = (T)(object)Quaternion.Slerp(q, (Quaternion)s, factor);
			else if (v is Vector3 v3) value = (T)(object)Vector3.Lerp(v3, (Vector3)s, factor);
			else if (v is Vector2 v2) value = (T)(object)Vector2.Lerp(v2, (Vector2)s, factor);
			else if (v is float f) value = (T)(object)Mathf.Lerp(f, (float)s, factor);
			else if (v is double d) value = (T)(object)(d + (((double)s) - d) * factor);
			else throw new NotSupportedException("LowPassFilter of " + typeof(T));
		}

		public T Get()
		{
			return value;
		}
	}
}
