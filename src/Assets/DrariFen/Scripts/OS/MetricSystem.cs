/*
 * Keeps the distance unit (km or miles) and the temperature unit (Celsius or Fahrenheit) for the
 * app, each held by a MetricType<T> subclass that supplies its own storage key, string mapping,
 * default and country list. Init loads each unit either from its PlayerPrefs entry, in Manual
 * mode, or, when nothing is saved, in Auto mode from the country code that GeoFind reports. Auto
 * lookups wait on GeoFind through its onValuesChange event and report progress through the Pending
 * and Ready status. Every setter compares old and new values first and raises onMetricType,
 * onUpdateType and onStatus only for the fields that changed, in that order.
 */
using UnityEngine;
using System;
using com.kleberswf.lib.core;

namespace DrariFen
{
	// -- a service to handle determining and monitoring unit types

	// -- Note: MetricSystem manages the distance and temperature but 
	//          a MetricType class could be written to manage Mass, Length, Time, Speed and Acceleration.

	[Prefab("MetricSystem", true)]
	public class MetricSystem : Singleton<MetricSystem>
	{
		public MetricDistance distance = new MetricDistance();
		public MetricTemperature temperature = new MetricTemperature();

		public Action onMetricType = null;
		public Action onUpdateType = null;
		public Action onStatus = null;

		private	bool		initDone = false;

		public void Init()
		{
			// Repeat calls return at once, so the saved values are read and a GeoFind lookup is
			// started at most once per instance.
			if (initDone)
				return;
			initDone = true;

			distance.LoadLastOrSetAuto();
			temperature.LoadLastOrSetAuto();
		}

		// -- BEGIN ---- Distance

		public class MetricDistance : MetricType<MetricDistance.MetricType>
		{
			// -- storage
			public const string			PlayerPrefsKey = "MetricTypeDistance";
			public const string			PlayerPrefsKey_Km = "Km";
			public const string			PlayerPrefsKey_Mi = "Mi";

			public enum MetricType
			{
				Km,
				Mi,
			};

			//Liberia	LR
			//Myanmar	MM
			//United States of America	US
			//United Kingdom of Great Britain and Northern Ireland	GB

			private static string[]		CountriesMiles = new string[] { "LR", "MM", "US", "GB" };

			public bool IsImperial()
			{
				return (_metricType == MetricType.Mi);
			}

			protected override string GetMetricTypePlayerPrefsKey()
			{
				return PlayerPrefsKey;
			}

			protected override MetricType GetMetricTypeFromString(string metricTypeString)
			{
				switch (metricTypeString)
				{
				case PlayerPrefsKey_Km: return MetricType.Km;
				case PlayerPrefsKey_Mi: return MetricType.Mi;
				// An unknown or damaged stored string falls back to Km instead of failing the
				// load.
				default: return MetricType.Km;
				}
			}

			protected override string GetStringFromMetricType(MetricType metricType)
			{
				switch (metricType)
				{
				case MetricType.Km: return PlayerPrefsKey_Km;
				case MetricType.Mi: return PlayerPrefsKey_Mi;
				default: return PlayerPrefsKey_Km;
				}
			}

			public override MetricType GetDefaultMetricType()
			{
				return (MetricType.Km);
			}

			protected override MetricType GetMetricTypeFromCountryCode(string countryCode)
			{
				// The code is upper-cased first, so "gb" becomes "GB", is found in CountriesMiles
				// and gives Mi, while "fr" is not found and gives Km.
				if (Array.IndexOf(CountriesMiles, countryCode.ToUpper()) == -1)
					return (MetricType.Km);
				else
					return (MetricType.Mi);
			}
		}

		// -- END ------ Distance


		// -- BEGIN ---- Temperature


		public class MetricTemperature : MetricType<MetricTemperature.MetricType>
		{
			// -- storage
			public const string			PlayerPrefsKey = "MetricTypeTemperature";
			public const string			PlayerPrefsKey_DegC = "DegC";
			public const string			PlayerPrefsKey_DegF = "DegF";

			public enum MetricType
			{
				DegC,
				DegF,
			};

			//Bahamas	BS
			//Palau	PW
			//Belize	BZ
			//Cayman Islands	KY
			//Caroline Islands, Federated States of Micronesia	FM
			//Marshall Islands	MH
			//United States of America	US
			//Puerto Rico	PR
			//Virgin Islands, U.S.	VI
			//Guam	GU

			private static string[]		CountriesFahrenheit = new string[] { "BS", "PW", "BZ", "KY", "FM", "MH", "US", "PR", "VI", "GU"	};

			public bool IsImperial()
			{
				return (_metricType == MetricType.DegF);
			}

			protected override string GetMetricTypePlayerPrefsKey()
			{
				return PlayerPrefsKey;
			}

			protected override MetricType GetMetricTypeFromString(string metricTypeString)
			{
				switch (metricTypeString)
				{
				case PlayerPrefsKey_DegC: return MetricType.DegC;
				case PlayerPrefsKey_DegF: return MetricType.DegF;
				default: return MetricType.DegC;
				}
			}

			protected override string GetStringFromMetricType(MetricType metricType)
			{
				switch (metricType)
				{
				case MetricType.DegC: return PlayerPrefsKey_DegC;
				case MetricType.DegF: return PlayerPrefsKey_DegF;
				default: return PlayerPrefsKey_DegC;
				}
			}

			public override MetricType GetDefaultMetricType()
			{
				return (MetricType.DegC);
			}

			protected override MetricType GetMetricTypeFromCountryCode(string countryCode)
			{
				// Same lookup as for distance: "us" is upper-cased to "US", found in
				// CountriesFahrenheit and gives DegF, while any code not in the list gives DegC.
				if (Array.IndexOf(CountriesFahrenheit, countryCode.ToUpper()) == -1)
					return (MetricType.DegC);
				else
					return (MetricType.DegF);
			}




		}

		// -- END ------ Temperature

		// -- BEGIN ---- MetricType

		public class MetricType<T>
		{
			// -- local copies
			protected T _metricType;

			protected UpdateType _updateType;
			protected Status _status;

			public Action onMetricType = null;
			public Action onUpdateType = null;
			public Action onStatus = null;

			public T metricType { get { return (_metricType); } }
			public UpdateType updateType { get { return (_updateType); } }
			public Status status { get { return (_status); } }

			/// <summary>
			/// The base virtuals only log an error and return an empty string or default(T), so a
			/// subclass that skips an override still runs, with blank keys or the first enum
			/// member.
			/// </summary>
			protected virtual string GetMetricTypePlayerPrefsKey()
			{
				Debug.LogError("GetMetricTypePlayerPrefsKey Error - missing override");

				return ("");
			}

			protected virtual T GetMetricTypeFromString(string metricTypeString)
			{
				Debug.LogError("GetMetricTypeFromString Error - missing override");

				return default(T);
			}

			protected virtual string GetStringFromMetricType(T metricType)
			{
				Debug.LogError("GetStringFromMetricType Error - missing override");

				return ("");
			}

			public virtual T GetDefaultMetricType()
			{
				Debug.LogError("GetDefaultMetricType Error - missing override");

				return default(T);
			}

			protected virtual T GetMetricTypeFromCountryCode(string countryCode)
			{
				Debug.LogError("GetMetricTypeFromCountryCode Error - missing override");
				return GetDefaultMetricType();
			}

			public void LoadLastOrSetAuto()
			{
				string playerPrefsKey = GetMetricTypePlayerPrefsKey();

				// A stored key is read as an explicit user choice, so it is restored in Manual
				// mode and no location lookup happens.
				if (true == PlayerPrefs.HasKey(playerPrefsKey))
				{
					SetMetricTypeManual(GetMetricTypeFromString(PlayerPrefs.GetString(playerPrefsKey)));
				}
				else
				{
					SetUpdateTypeAuto();
				}
			}

			public void SetUpdateTypeAuto()
			{
				// _updateType starts as Auto, the enum's first member, so a new instance takes
				// this path: it only re-checks, leaves any saved key in place and raises no
				// onUpdateType.
				if (UpdateType.Auto == _updateType)
				{
					if (Application.isPlaying == true)
					{
						CheckMetricTypeAuto();
					}

					return;
				}

				_updateType = UpdateType.Auto;

				// Leaving Manual deletes the stored choice, so the next LoadLastOrSetAuto does not
				// bring the manual unit back.
				ClearSavedMetricType();

				if (Application.isPlaying == true)
				{
					CheckMetricTypeAuto();
				}

				if (this.onUpdateType != null)
				{
					this.onUpdateType();
				}
			}

			public void SetMetricTypeManual(T __metricType)
			{
				// The changes are computed before assignment because the callbacks below must see
				// the new values already in place.
				bool changedMetricType = !_metricType.Equals(__metricType);
				bool changedUpdateType = !(_updateType == UpdateType.Manual);
				bool changedStatus = !(_status == Status.Ready);

				_metricType = __metricType;
				_updateType = UpdateType.Manual;
				_status = Status.Ready;

				if (changedMetricType == true)
				{
					if (this.onMetricType != null)
					{
						this.onMetricType();
					}
				}

				if (changedUpdateType == true)
				{
					if (this.onUpdateType != null)
					{
						this.onUpdateType();
					}
				}

				if (changedStatus == true)
				{
					if (this.onStatus != null)
					{
						this.onStatus();
					}
				}

				// Saving after every manual set means LoadLastOrSetAuto restores this value, in
				// Manual mode, on the next start.
				SaveMetricType();
			}

			void CheckMetricTypeAuto()
			{
				// Callbacks from GeoFind can come in after the user has switched to Manual, and
				// this guard stops them from overwriting that choice.
				if (_updateType != UpdateType.Auto)
				{
					return;
				}

				GeoFind geoFind = GeoFind.Instance;

				if (string.IsNullOrEmpty(geoFind.countryCodeBase) == true)
				{
					switch (geoFind.status)
					{
					case GeoFind.Status.Error:
					case GeoFind.Status.None:
						if (Status.Pending != _status)
						{
							_status = Status.Pending;
						
							if (this.onStatus != null)
							{
								this.onStatus();
							}
						}

						// Removing before adding keeps a single subscription however often the
						// lookup is retried, so a GeoFind update runs this check once per unit
						// instead of once per retry.
						geoFind.onValuesChange -= CheckMetricTypeAuto;
						geoFind.onValuesChange += CheckMetricTypeAuto;

						geoFind.Find();
						return;

					// A lookup is already running, so the code only marks Pending and waits for
					// onValuesChange to call it again.
					case GeoFind.Status.Finding:
						if (Status.Pending != _status)
						{
							_status = Status.Pending;
						
							if (this.onStatus != null)
							{
								this.onStatus();
							}
						}

						return;

					}
				}

				// Reached with an empty country code only when GeoFind's status is none of Error,
				// None or Finding, and then the default unit is used.
				T __metricType = (string.IsNullOrEmpty(geoFind.countryCodeBase) == false ?
											GetMetricTypeFromCountryCode(geoFind.countryCodeBase) : GetDefaultMetricType());

				bool changedMetricType = (_metricType.Equals(__metricType)) == false;
				bool changedStatus = (_status != Status.Ready);

				_metricType = __metricType;
				_status = Status.Ready;

				if (changedMetricType == true)
				{
					if (this.onMetricType != null)
					{
						this.onMetricType();
					}
				}

				if (changedStatus == true)
				{
					if (this.onStatus != null)
					{
						this.onStatus();
					}
				}

				// Only a real country result is saved. The key then exists, so the next
				// LoadLastOrSetAuto restores this unit in Manual mode.
				if (string.IsNullOrEmpty(geoFind.countryCodeBase) == false)
				{
					SaveMetricType();
				}
			}

			void SaveMetricType()
			{
				PlayerPrefs.SetString(GetMetricTypePlayerPrefsKey(), GetStringFromMetricType(_metricType));
			}

			void ClearSavedMetricType()
			{
				PlayerPrefs.DeleteKey(GetMetricTypePlayerPrefsKey());
			}

			/// <summary>
			/// This leaves Auto mode and Pending status but starts no lookup. A later
			/// SetUpdateTypeAuto takes the already-Auto path and calls CheckMetricTypeAuto.
			/// </summary>
			public void ClearAndResetDefaults()
			{
				ClearSavedMetricType();

				bool changedMetricType = !_metricType.Equals(GetDefaultMetricType());
				bool changedUpdateType = !(_updateType == UpdateType.Auto);
				bool changedStatus = !(_status == Status.Pending);

				_metricType = GetDefaultMetricType();
				_updateType = UpdateType.Auto;
				_status = Status.Pending;

				if (changedMetricType == true)
				{
					if (this.onMetricType != null)
					{
						this.onMetricType();
					}
				}

				if (changedUpdateType == true)
				{
					if (this.onUpdateType != null)
					{
						this.onUpdateType();
					}
				}

				if (changedStatus == true)
				{
					if (this.onStatus != null)
					{
						this.onStatus();
					}
				}
			}

			/// <summary>
			/// Pending is the first member, so every unit starts Pending until a manual set or a
			/// finished auto check marks it Ready.
			/// </summary>
			public enum Status
			{
				Pending,
				Ready,
			};

			public enum UpdateType
			{
				Auto,
				Manual,
			};
		}

		// -- END ------ MetricType
	}
}
