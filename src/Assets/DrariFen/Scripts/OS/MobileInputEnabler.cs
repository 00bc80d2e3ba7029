using UnityEngine;
using System.Collections.Generic;
using com.kleberswf.lib.core;

namespace DrariFen
{
	[Prefab("MobileInputEnabler", true)]
	public class MobileInputEnabler : Singleton<MobileInputEnabler>
	{
		// -- local copies
		Location _location;

		Compass _compass;

		Gyro _gyro;

		Accelerometer _accelerometer;

		// -- exposure of local copies
		public Location location
		{
			get
			{
				// The enabler is created on first access. The enabled properties below read the
				// fields directly, so they never create one.
				if (_location == null)
				{
					_location = new Location();
				}

				return _location;
			}
		}

		public Compass compass
		{
			get
			{
				if (_compass == null)
				{
					_compass = new Compass();
				}

				return _compass;
			}
		}

		public Gyro gyro
		{
			get
			{
				if (_gyro == null)
				{
					_gyro = new Gyro();
				}

				return _gyro;
			}
		}

		public Accelerometer accelerometer
		{
			get
			{
				if (_accelerometer == null)
				{
					_accelerometer = new Accelerometer();
				}

				return _accelerometer;
			}
		}

		public bool enabledLocation { get { return ((_location != null) && (_location.enabled == true)); } }
		public bool enabledCompass { get { return ((_compass != null) && (_compass.enabled == true)); } }
		public bool enabledGyro { get { return ((_gyro != null) && (_gyro.enabled == true)); } }
		public bool enabledAccelerometer { get { return ((_accelerometer != null) && (_accelerometer.enabled == true)); } }




		// -- on this 'caller', disable all input enablers
		public void DisableAllFrom(object caller)
		{
			// Only enablers that already exist are touched, so this never creates one.
			if (_location != null)
			{
				_location.Enable(false, caller);
			}
			if (_compass != null)
			{
				_compass.Enable(false, caller);
			}
			if (_gyro != null)
			{
				_gyro.Enable(false, caller);
			}
			if (_accelerometer != null)
			{
				_accelerometer.Enable(false, caller);
			}
		}

		void OnEnable()
		{
			// Unsubscribing first keeps a single handler if the object is enabled more than once.
			UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
			UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
		}

		void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
		{
			if (_location != null)
			{
				_location.ClearRemovedCallers();
			}

			if (_compass != null)
			{
				_compass.ClearRemovedCallers();
			}

			if (_gyro != null)
			{
				_gyro.ClearRemovedCallers();
			}

			if (_accelerometer != null)
			{
				_accelerometer.ClearRemovedCallers();
			}
		}

		// -- BEGIN ---- input types
		// -- handles requests from different callers to enable and disable input types

		public class InputEnabler
		{
			// -- public getter is enabled, public function Enable(bool, caller)
			public bool enabled { get { return (callers.Count > 0); } }

			// -- if true, input enabled, tell UpdateEnabled to do it's thang, otherwise remove caller and update enabled 
			public void Enable(bool v, object caller)
			{
				if (true == v)
				{
					// Each caller counts once, and the input stays on until every caller that
					// enabled it has disabled it.
					if (callers.IndexOf(caller) == -1)
					{
						callers.Add(caller);
					}
				}
				else
				{
					if (callers.IndexOf(caller) != -1)
					{
						callers.Remove(caller);
					}
				}

				// This runs even when the caller list did not change.
				UpdateEnabled();
			}

			// -- override your input style
			protected virtual void UpdateEnabled()
			{
			}

			// -- on load we may need to clean up our caller list so we iterate backwards and if caller is null we remove it from the list then update enabled
			public void ClearRemovedCallers()
			{
				// The loop walks backwards so RemoveAt does not shift unvisited entries. Unity's
				// == reports destroyed objects as null, hence the cast.
				for (int i = (callers.Count - 1); i >= 0; --i)
				{
					if ((null == callers[i]) || ((callers[i] is UnityEngine.Object) && ((UnityEngine.Object)callers[i] == null)))
					{
						callers.RemoveAt(i);
					}
				}

				UpdateEnabled();
			}

			// -- local list of callers
			protected List<object> callers = new List<object>();
		}

		public class Location : InputEnabler
		{
			protected override void UpdateEnabled()
			{
				if (enabled == true)
				{
					Input.location.Start();
				}
				else
				{
					Input.location.Stop();
				}
			}
		}

		public class Compass : InputEnabler
		{
			protected override void UpdateEnabled()
			{
				// Compass registers itself as a caller of location, keeping location on while
				// compass is on.
				MobileInputEnabler.Instance.location.Enable(enabled, this);

				Input.compass.enabled = enabled;
			}
		}

		public class Gyro : InputEnabler
		{
			protected override void UpdateEnabled()
			{
				// Gyro holds compass on, which in turn holds location on.
				MobileInputEnabler.Instance.compass.Enable(enabled, this);

				Input.gyro.enabled = enabled;
			}
		}

		public class Accelerometer : InputEnabler
		{
			protected override void UpdateEnabled()
			{
				// Accelerometer sets no Input flag of its own; it only keeps compass, and through
				// it location, on.
				MobileInputEnabler.Instance.compass.Enable(enabled, this);
			}
		}

		// -- END ------ input types

	}
}
