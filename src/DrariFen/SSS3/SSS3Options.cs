/*
 * Keeps the simulation's display options as named typed values, decides for each view preset which
 * options are forced to a value and hidden, and pushes the options that changed to the view's
 * addons and star groups. Init fills the `all` list, enables the addons and applies the defaults.
 * Frame is meant to run every frame: it detects preset switches, recomputes the forced values and
 * calls ApplyOptionsValues. ApplyOptionsValues touches the view only for options whose effective
 * value differs from the last applied one, then records what it applied. Options serialize as
 * "name=value" pairs joined by '|', kept in PlayerPrefs or, with target, date, addon and UI state,
 * in a holder object that survives scene loads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using System.Text;
using DrariFen.ViewAddons;
using DrariFen.ViewAddons.ScreenTopics;
using DrariFen;
using DrariFen.Stars;

namespace DrariFen.SSS3
{
	using SphereGrid = DrariFen.ViewAddons.SphereGrid;
	/// <summary>
	/// Component owned by an SSS3Engine through `engine`. Most members reach the scene through
	/// `view`, so `engine` must be assigned before Init or any other call.
	/// </summary>
	public class SSS3Options : MonoBehaviour
    {
		/// <summary>
		/// Holds one serialized session string on its own GameObject, kept alive across scene loads
		/// by DontDestroyOnLoad.
		/// </summary>
		public class SerializedOptionsObject : MonoBehaviour
        {
			/// <summary>
			/// Set only by GetOrCreate. IsLoadAvalilable and LoadAndApply read it without creating
			/// it, so before any SerializeAndSave they see it as null.
			/// </summary>
			public static SerializedOptionsObject A;
			public string data;

			public static SerializedOptionsObject GetOrCreate()
            {
				if (A == null)
                {
					// Unity's overloaded null check also treats a destroyed holder as null, so a
					// fresh object is built in that case too.
					A = new GameObject("SerializedOptions").AddComponent<SerializedOptionsObject>();
					DontDestroyOnLoad(A.gameObject);
                }

				return A;
            }
        }

		public SSS3Engine engine;

		/// <summary>
		/// Untyped base of every option. `name` is the key used when serializing, `_isFixed` marks
		/// a value forced by the current preset or state, and `valueHidden` flags the option as
		/// hidden. In the base class `changed` is always false and serializing yields an empty
		/// string.
		/// </summary>
		[Serializable]
		public class OptionsValue
		{
			[HideInInspector]
			public string name;
			[SerializeField]
			protected bool _isFixed;
			public bool valueHidden;

			public virtual bool changed
            {
                get
                {
					return false;
                }
            }

			public bool isFixed
            {
                get
                {
					return this._isFixed;
                }
            }

			public OptionsValue(string _name)
            {
				this.name = _name;
			}

			public virtual void ClearFixedAndHidden()
			{
				this._isFixed = false;
				this.valueHidden = false;
			}

			public virtual void SaveValueLast()
            {
            }

			public virtual string SerializeString()
            {
				return "";
            }

			/// <summary>
			/// Parses one "name=value" piece. A name mismatch returns false without logging, which
			/// lets DeserializeString try every option in turn. Empty input or a piece that does
			/// not split into exactly two parts is logged and rejected, so a value that contains
			/// '=' cannot be read. The method returns true after the name matches, even if
			/// DeserializeValue then fails to parse the value.
			/// </summary>
			public bool TryDeserializeString(string data)
            {
                if (string.IsNullOrEmpty(data))
                {
					Debug.LogError("SSS3Options Value TryDeserializeString Error");
					return false;
				}

                string[] split = data.Split('=');
                if (split.Length != 2)
                {
					Debug.LogError("SSS3Options Value TryDeserializeString Error");
					return false;
				}

                if (split[0] != this.name)
					return false;

				DeserializeValue(split[1]);
				return true;
			}

			/// <summary>
			/// Every concrete option type overrides this; reaching the base version means an option
			/// class without a parser.
			/// </summary>
			public virtual void DeserializeValue(string value)
            {
				Debug.LogError("SSS3Options Value DeserializeValue Error - Needs to Override");
			}
		}

		/// <summary>
		/// Generic option. `_v` is the user value, `_vFixed` is the override used while fixed,
		/// `_vLast` is the effective value at the last apply, and `_vFirst` makes the option count
		/// as changed until SaveValueLast first runs.
		/// </summary>
		[Serializable]
		public class OptionsValueGeneric<T>: OptionsValue
        {
			[SerializeField]
			T _v;
			T _vLast;

			[SerializeField]
			T _vFixed;

			bool _vFirst = true;

            public OptionsValueGeneric(string _name): base(_name)
            {
			}

			public override bool changed
			{
				get
				{
					// Compares the last applied value with the effective value, so fixing or
					// unfixing an option counts as a change. Example: showPlanets has user value
					// true and is then fixed to false; v reads false while _vLast is true, so
					// changed is true and the planets get disabled.
					return this._vFirst || !EqualityComparer<T>.Default.Equals(this._vLast, v);
				}
			}

			public T v
			{
				get
				{
					// The setter always writes the user value, even while the option is fixed. A
					// value set during a fix shows up once ClearFixedAndHidden runs.
					return !this._isFixed ? this._v : this._vFixed;
				}
				set
				{
					this._v = value;
				}
			}


            /// <summary>
            /// User value, ignoring any fix.
            /// </summary>
            public T vOrig
            {
                get
                {
					return this._v;
                }
            }

			public void SetFixed(T __v)
            {
				this._vFixed = __v;
				this._isFixed = true;
			}

			/// <summary>
			/// Forces `changed` to true until the next SaveValueLast, even when the value itself is
			/// unchanged.
			/// </summary>
			public void SetChanged()
            {
				this._vFirst = true;
			}

			public void SetFixedAndHidden(T __v)
            {
				this.SetFixed(__v);
				this.valueHidden = true;
			}

			/// <summary>
			/// Called by ApplyOptionsValues only after every option has been applied and its
			/// changed flag has been checked.
			/// </summary>
			public override void SaveValueLast()
            {
				this._vFirst = false;
				this._vLast = v;
            }

			/// <summary>
			/// Writes the user value `_v`, not the fixed one, so preset overrides are never stored.
			/// The text comes from ToString and is read back by the subclass TryParse.
			/// </summary>
			public override string SerializeString()
			{
				return name + "=" + _v.ToString();
			}
		}


		[Serializable]
		public class OptionsBool : OptionsValueGeneric<bool>
        {
			public OptionsBool(string _name) : base(_name)
			{
			}

			/// <summary>
			/// bool.TryParse accepts the "True"/"False" text that ToString produces. On failure the
			/// value stays as it was.
			/// </summary>
			public override void DeserializeValue(string valueString)
			{
				if (bool.TryParse(valueString, out bool result))
				{
					this.v = result;
					return;
				}
				Debug.LogError("SSS3Options ValueBool DeserializeValue Error");
			}
		}

        [Serializable]
        public class OptionsFloat : OptionsValueGeneric<float>
        {
			public OptionsFloat(string _name) : base(_name)
			{
			}

			/// <summary>
			/// On a parse failure the current value is kept and only an error is logged.
			/// </summary>
			public override void DeserializeValue(string valueString)
            {
                if (float.TryParse(valueString, out float result))
                {
					this.v = result;
					return;
                }
				Debug.LogError("SSS3Options ValueFloat DeserializeValue Error");
			}
		}

        [Serializable]
        public class OptionsInt : OptionsValueGeneric<int>
        {
			public OptionsInt(string _name) : base(_name)
			{
			}

			/// <summary>
			/// On a parse failure the current value is kept and only an error is logged.
			/// </summary>
			public override void DeserializeValue(string valueString)
			{
				if (int.TryParse(valueString, out int result))
				{
					v = result;
					return;
				}
				Debug.LogError("SSS3Options ValueInt DeserializeValue Error");
			}
		}

		/// <summary>
		/// When false, ApplyOptionsValues returns at once, so nothing is forced, compared or pushed
		/// to the view, including during Frame and loading.
		/// </summary>
		public bool autoUpdate = true;

		/// <summary>
		/// There is one size value per preset family plus archive copies. schematizeSizes picks
		/// between the live pair; the Load...Archived methods copy an archive into its live value.
		/// </summary>
		public OptionsFloat schematizeSizesSolarSystem = new OptionsFloat("schematizeSizesSolarSystem");
		public OptionsFloat schematizeSizesNightsky = new OptionsFloat("schematizeSizesNightsky");
		public OptionsFloat schematizeSizesSolarSystemArchive = new OptionsFloat("schematizeSizesSolarSystemArchive");
		public OptionsFloat schematizeSizesNightskyArchive = new OptionsFloat("schematizeSizesNightskyArchive");
		public OptionsBool cameraDeviceOrientation = new OptionsBool("cameraDeviceOrientation");
		public OptionsBool cameraDeviceOrientationAccelerometer = new OptionsBool("cameraDeviceOrientationAccelerometer");
		public OptionsBool cameraDeviceOrientationGyroscope = new OptionsBool("cameraDeviceOrientationGyroscope");
		public OptionsBool cameraDeviceOrientationSmooth = new OptionsBool("cameraDeviceOrientationSmooth");
		public OptionsBool draggableBodies = new OptionsBool("draggableBodies");
		public OptionsBool showPlanets = new OptionsBool("showPlanets");
		public OptionsBool showMoons = new OptionsBool("showMoons");
		public OptionsBool showDwarfs = new OptionsBool("showDwarfs");
		public OptionsBool showComets = new OptionsBool("showComets");
		public OptionsBool showSpacecrafts = new OptionsBool("showSpacecrafts");
		public OptionsBool showStars = new OptionsBool("showStars");
		public OptionsBool showStarsTopicsMain = new OptionsBool("showStarsTopicsMain");
		public OptionsBool showMessierObjects = new OptionsBool("showMessierObjects");
		public OptionsBool showMessierObjectsTopics = new OptionsBool("showMessierObjectsTopics");
		public OptionsBool showStarPositionLines = new OptionsBool("showStarPositionLines");
		public OptionsBool showConstellationLines = new OptionsBool("showConstellationLines");
		public OptionsBool showConstellationBoundaries = new OptionsBool("showConstellationBoundaries");
		public OptionsBool showConstellationAsterisms = new OptionsBool("showConstellationAsterisms");
		public OptionsBool showConstellationNames = new OptionsBool("showConstellationNames");
		public OptionsBool constellationNamesLatin = new OptionsBool("constellationNamesLatin");
		public OptionsBool showAsteroidBelt = new OptionsBool("showAsteroidBelt");
		public OptionsBool showPathLines = new OptionsBool("showPathLines");
		public OptionsBool showScaleGrid = new OptionsBool("showScaleGrid");
		public OptionsBool showGroundAndAtmosphere = new OptionsBool("showGroundAndAtmosphere");
		public OptionsBool showDistantNamesAndLines = new OptionsBool("showDistantNamesAndLines");
		public OptionsBool showAzimutalLine = new OptionsBool("showAzimutalLine");
		public OptionsBool showAzimutalGrid = new OptionsBool("showAzimutalGrid");
		public OptionsBool showEquatorialLine = new OptionsBool("showEquatorialLine");
		public OptionsBool showEquatorialGrid = new OptionsBool("showEquatorialGrid");
		public OptionsBool showEclipticLine = new OptionsBool("showEclipticLine");
		public OptionsBool showEclipticGrid = new OptionsBool("showEclipticGrid");
		public OptionsBool showGalacticLine = new OptionsBool("showGalacticLine");
		public OptionsBool showGalacticGrid = new OptionsBool("showGalacticGrid");
		public OptionsBool selectableConstellations = new OptionsBool("selectableConstellations");
		public OptionsBool selectableStars = new OptionsBool("selectableStars");
		/// <summary>
		/// starsCountAuto and starsCount are not in `all`, so they are neither serialized nor
		/// checked by ChangedAny. The star limit is handled by the stars-count methods instead.
		/// </summary>
		public OptionsBool starsCountAuto = new OptionsBool("starsCountAuto");
		public OptionsInt starsCount = new OptionsInt("starsCount");


		/// <summary>
		/// Built only by Init. Its order sets the order of serialized pairs and of the change
		/// checks.
		/// </summary>
		public List<OptionsValue> all;
		[NonSerialized]
		public bool changed = true;


		public View view
        {
            get
            {
				return engine.view;
            }
        }

		/// <summary>
		/// The preset last seen by Frame. Preset-dependent decisions read this copy, not the
		/// engine's current preset.
		/// </summary>
		private ViewPresets.Type preset;


		/// <summary>
		/// The Nightsky preset uses the night-sky value and every other preset uses the
		/// solar-system value. Because the choice follows `preset`, its result changes when Frame
		/// updates that field.
		/// </summary>
		public OptionsFloat schematizeSizes
        {
            get
            {
				if (preset != ViewPresets.Type.Nightsky)
					return schematizeSizesSolarSystem;
				return schematizeSizesNightsky;
            }
        }

		public OptionsFloat schematizeSizesArchive
		{
			get
			{
				if (preset != ViewPresets.Type.Nightsky)
					return schematizeSizesSolarSystemArchive;
				return schematizeSizesNightskyArchive;
			}
		}



		/// <summary>
		/// Makes Init run once; later calls return without rebuilding `all` or re-subscribing to
		/// the view event.
		/// </summary>
		bool initDone;

		public void Init()
        {
            if (initDone)
                return;

            initDone = true;


            all = new List<OptionsValue>() {

                schematizeSizesSolarSystem,
                schematizeSizesNightsky,
                schematizeSizesSolarSystemArchive,
                schematizeSizesNightskyArchive,
                cameraDeviceOrientation,
                cameraDeviceOrientationAccelerometer,
                cameraDeviceOrientationGyroscope,
                cameraDeviceOrientationSmooth,
                draggableBodies,
                showPlanets,
                showMoons,
                showDwarfs,
                showComets,
                showSpacecrafts,
                showStars,
				showMessierObjects,
				showStarsTopicsMain,
				showMessierObjectsTopics,
				showStarPositionLines,
                showConstellationLines,
                showConstellationNames,
                showConstellationBoundaries,
                showConstellationAsterisms,
                constellationNamesLatin,
                showAsteroidBelt,
				showPathLines,
                showScaleGrid,
                showGroundAndAtmosphere,
                showDistantNamesAndLines,
                showAzimutalLine,
                showAzimutalGrid,
                showEquatorialLine,
                showEquatorialGrid,
                showEclipticLine,
                showEclipticGrid,
                showGalacticLine,
                showGalacticGrid,
                selectableConstellations,
                selectableStars
            };


			// Starts with every addon and topic type enabled, with star and deep-sky topics at
			// StatsOnly. ApplyOptionsValues then adjusts these only for options it sees as
			// changed.
			view.addons.EnableAllAddons();
			view.addons.screenTopics.EnableAllTypes();
			view.addons.screenTopics.starTopics.enableType = ScreenTopicsAddon.EnableType.StatsOnly;
			view.addons.screenTopics.dsoTopics.enableType = ScreenTopicsAddon.EnableType.StatsOnly;


			// Applies the defaults at once without tweening, so the view starts in a known state.
			ResetDefaultValues(true);
			// Recomputes the star scaling each time the view has attached its elements during an
			// update.
			view.onUpdateView_AfterElementsAttach += AfterElementsAttach;
		}

		/// <summary>
		/// Buffers reused on each call so the per-frame code does not allocate new ones.
		/// </summary>
		private MSpace sunPosition = new MSpace();
		private MDist tempDist = new MDist();

		/// <summary>
		/// enableTerrains is set by UpdateCurrentPresetOptions. enableTerrainsPrev holds the value
		/// last pushed to the terrains, so a change in it alone triggers a terrain update.
		/// </summary>
		bool enableTerrains, enableTerrainsPrev;
		public void Frame()
        {
			if (this.preset != engine.viewPresets.current)
            {
				// `schematizeSizes` still resolves through the old preset here. Marking either
				// live size as changed is enough, because ApplyOptionsValues then pushes the new
				// preset's value. Example: SolarSystem to Nightsky marks the solar value, and the
				// Nightsky value (default 0) gets applied.
				if (preset == ViewPresets.Type.Nightsky || engine.viewPresets.current == ViewPresets.Type.Nightsky)
					schematizeSizes.SetChanged();
				this.preset = engine.viewPresets.current;
				// Runs after `preset` is updated so the preset's fixes match the new preset. It
				// clears every fix, and the ApplyOptionsValues call below restores the
				// state-driven ones.
				UpdateCurrentPresetOptions();
            }


			// Frame applies with tweening, while Init and LoadAndApply apply without it.
			ApplyOptionsValues(true);

			// Reads the effective value, which ApplyOptionsValues may have just fixed to 0 when
			// the camera is close to a schematized body.
			bool enableMoons = preset == ViewPresets.Type.SolarSystem && this.schematizeSizesSolarSystem.v > 0f;

			// Moon topics are reduced to StatsOnly only in the SolarSystem preset with schematized
			// sizes; all other cases allow full moon topics.
			view.addons.screenTopics.bodyTopics.paramsMoon.enableType = enableMoons ? ScreenTopicsAddon.EnableType.StatsOnly : ScreenTopicsAddon.EnableType.All;
		}

		/// <summary>
		/// Scales star particles from 1 to 1.4 and brightness from 1 to 1.6. Example: a percent of
		/// 0.5 gives 1.2 and 1.3.
		/// </summary>
		void AfterElementsAttach()
        {
			float starsHighlightPercent = GetStarsHighlightPercent();
			view.elementsAll.starsGroup.stars.particleScale = Mathf.Lerp(1f, 1.4f, starsHighlightPercent);
			view.elementsAll.starsGroup.stars.brightnessScale = Mathf.Lerp(1f, 1.6f, starsHighlightPercent);
		}

		/// <summary>
		/// Returns 1 in Nightsky or when the focus has no body element. Otherwise it ramps linearly
		/// from 0 at distance `dist` up to 1 at 21 × dist. Here `dist` is what
		/// View.Camera.SphereDistance returns for the focus radius and 0.02, and it is compared
		/// with the element's view position size in the radius's space.
		/// </summary>
		float GetStarsHighlightPercent()
        {
			float percent = 1f;

            if (preset == ViewPresets.Type.Nightsky)
				return percent;

			Element.Target target = view.target.focus;
			Element elem = target.GetElementOrCreatedGroupKeyElement();
			if (elem != null && elem.body != null)
            {
				target.GetRadius(ref tempDist);

				float size = 0.02f;

				float dist = View.Camera.SphereDistance(tempDist.size, size);
				// Example: dist 10 gives endDist 210. A view size of 110 then gives (110 − 10) /
				// 200 = 0.5, and anything closer than 10 clamps to 0.
				float endDist = dist + dist * 20;
				return percent * Mathf.Clamp01((elem.viewPosition.GetSize(tempDist.space) - dist) / (endDist - dist));
			}

			return percent;
        }

        /// <summary>
        /// Sets only user values; fixes are left as they are. The galactic line and grid and the
        /// accelerometer, gyroscope and smoothing camera options are not assigned here, so they
        /// keep their current values.
        /// </summary>
        public void ResetDefaultValues(bool applyImmediate = false)
        {
			schematizeSizesSolarSystem.v = 1f;
			schematizeSizesNightsky.v = 0f;

			schematizeSizesSolarSystemArchive.v = 1f;
			schematizeSizesNightskyArchive.v = 0f;

			draggableBodies.v = true;
			showPlanets.v = true;
			showMoons.v = true;
			showDwarfs.v = true;
			showComets.v = false;
			showSpacecrafts.v = false;
			showStars.v = true;
			showMessierObjects.v = false;
			showStarsTopicsMain.v = false;
			showMessierObjectsTopics.v = true;

			showStarPositionLines.v = true;
            showConstellationLines.v = true;
            showConstellationNames.v = false;
            showConstellationBoundaries.v = false;
			showConstellationAsterisms.v = true;
			// Latin constellation names are on by default only when the current localization
			// language code is "en".
			constellationNamesLatin.v = LocalizationManager.CurrentLanguageCode == "en" ? true : false;

			showAsteroidBelt.v = true;
			showPathLines.v = true;
			showScaleGrid.v = true;
			showGroundAndAtmosphere.v = true;
			showDistantNamesAndLines.v = false;
			showAzimutalLine.v = false;
			showAzimutalGrid.v = false;
			showEquatorialLine.v = false;
			showEquatorialGrid.v = false;
			showEclipticLine.v = false;
			showEclipticGrid.v = false;
			selectableConstellations.v = false;
			selectableStars.v = false;

			starsCountAuto.v = true;
			// Takes the current star limit from the stars group rather than a constant.
			starsCount.v = GetStarsCount();

			cameraDeviceOrientation.v = false;

			// Passing false leaves the new values to the next Frame, which applies them with
			// tweening.
			if (applyImmediate)
				ApplyOptionsValues(false);
		}


		/// <summary>
		/// This PlayerPrefs entry holds only the option pairs from SerializeString, not the target,
		/// date, addon or UI sections.
		/// </summary>
		private const string PlayerPrefs_SavedOptionsID = "SavedOptions";

		public bool HasPlayerPrefsValuesSaved()
        {
			return PlayerPrefs.HasKey(PlayerPrefs_SavedOptionsID);
		}

		/// <summary>
		/// Same as LoadPlayerPrefsValues but stays silent when nothing is saved.
		/// </summary>
		public void LoadPlayerPrefsValuesIfSaved()
		{
			if (PlayerPrefs.HasKey(PlayerPrefs_SavedOptionsID))
            {
				DeserializeString(PlayerPrefs.GetString(PlayerPrefs_SavedOptionsID));
            }
		}

		/// <summary>
		/// Values absent from the stored string keep their current values, because
		/// DeserializeString only assigns the names it finds.
		/// </summary>
		public void LoadPlayerPrefsValues()
        {
			if (!PlayerPrefs.HasKey(PlayerPrefs_SavedOptionsID))
            {
				Debug.LogError("error trying to load sss3 options while no options saved");
				return;
            }

			DeserializeString(PlayerPrefs.GetString(PlayerPrefs_SavedOptionsID));
		}

		public void ClearPlayerPrefsValues()
		{
			if (PlayerPrefs.HasKey(PlayerPrefs_SavedOptionsID))
			{
				PlayerPrefs.DeleteKey(PlayerPrefs_SavedOptionsID);
			}
		}

		/// <summary>
		/// Overwrites any earlier entry with the current user values; fixed overrides are not
		/// written.
		/// </summary>
		public void SavePlayerPrefsValues()
        {
			PlayerPrefs.SetString(PlayerPrefs_SavedOptionsID, SerializeString());
        }

		/// <summary>
		/// Sets the user value to 0. If the schematizer's current size differs and its previous
		/// resize has finished, it applies at once without tweening and records the value as
		/// applied, so the next ApplyOptionsValues does not start a tween. Otherwise the next apply
		/// picks up the change.
		/// </summary>
		public void DisableSchematizeSizesSolarSystem()
        {
			this.schematizeSizesSolarSystem.v = 0f;

			if (this.view.addons.schematizer.schematizeSizes != this.schematizeSizesSolarSystem.v && this.view.addons.schematizer.schematizeSizesFinished)
			{
				this.view.addons.schematizer.SchematizeSizes(this.schematizeSizesSolarSystem.v, false);
				this.view.addons.schematizer.UpdateSizesImmediately();
				this.schematizeSizesSolarSystem.SaveValueLast();
			}
		}

		/// <summary>
		/// Copies the archived solar-system size into the live value. The immediate path follows
		/// the same conditions as DisableSchematizeSizesSolarSystem.
		/// </summary>
		public void LoadSchematizeSizesSolarSystemArchived()
        {
			this.schematizeSizesSolarSystem.v = this.schematizeSizesSolarSystemArchive.v;

			if (this.view.addons.schematizer.schematizeSizes != this.schematizeSizesSolarSystemArchive.v && this.view.addons.schematizer.schematizeSizesFinished)
			{
				this.view.addons.schematizer.SchematizeSizes(this.schematizeSizesSolarSystemArchive.v, false);
				this.view.addons.schematizer.UpdateSizesImmediately();
				this.schematizeSizesSolarSystem.SaveValueLast();
			}
		}

		/// <summary>
		/// Same as the solar-system version but for the night-sky size pair.
		/// </summary>
		public void LoadSchematizeSizesNightskyArchived()
		{
			this.schematizeSizesNightsky.v = this.schematizeSizesNightskyArchive.v;

			if (this.view.addons.schematizer.schematizeSizes != this.schematizeSizesNightskyArchive.v && this.view.addons.schematizer.schematizeSizesFinished)
			{
				this.view.addons.schematizer.SchematizeSizes(this.schematizeSizesNightskyArchive.v, false);
				this.view.addons.schematizer.UpdateSizesImmediately();
				this.schematizeSizesNightsky.SaveValueLast();
			}
		}



		/// <summary>
		/// Clears every fix in `all`, then sets the preset's own fixes. The camera device
		/// orientation is fixed off and hidden in all presets. Presets not listed in the switch
		/// keep only that fix and leave enableTerrains unchanged. State-driven fixes are restored
		/// by the next ApplyOptionsValues.
		/// </summary>
		public void UpdateCurrentPresetOptions()
        {
            foreach (var option in all)
            {
				option.ClearFixedAndHidden();
			}

			// Only the Nightsky branch sets a mode id, so every other preset leaves the
			// schematizer with none.
			this.view.addons.schematizer.nightskyModeID = null;
			this.cameraDeviceOrientation.SetFixedAndHidden(false);

			switch (preset)
            {
                case ViewPresets.Type.Nightsky:
					// Nightsky hides the scale grid, allows terrains and sets the schematizer's
					// night-sky mode to "earth".
					this.showScaleGrid.SetFixedAndHidden(false);
					this.enableTerrains = true;
					this.view.addons.schematizer.nightskyModeID = "earth";
					break;

				case ViewPresets.Type.NearStars:
				case ViewPresets.Type.Galaxy:
					// Near-star and galaxy views force off the solar-system bodies, their paths
					// and the ground, and force constellation selection off.
					this.selectableConstellations.SetFixedAndHidden(false);
					this.showGroundAndAtmosphere.SetFixedAndHidden(false);
					this.showPlanets.SetFixedAndHidden(false);
					this.showDwarfs.SetFixedAndHidden(false);
					this.showMoons.SetFixedAndHidden(false);
					this.showComets.SetFixedAndHidden(false);
					this.showSpacecrafts.SetFixedAndHidden(false);
					this.showPathLines.SetFixedAndHidden(false);
					this.enableTerrains = false;
					break;

				case ViewPresets.Type.SolarSystem:
					// Solar-system presets force the ground and atmosphere on and turn terrains
					// off.
					this.showGroundAndAtmosphere.SetFixedAndHidden(true);
					this.enableTerrains = false;
					break;

				case ViewPresets.Type.PlanetOrbit:
				case ViewPresets.Type.PlanetSystem:
				case ViewPresets.Type.ObjectOnOrbit:
					this.showGroundAndAtmosphere.SetFixedAndHidden(true);
					this.enableTerrains = false;
					break;
			}
		}

		/// <summary>
		/// Stops at the first changed option in `all`. Options outside the list, such as
		/// starsCount, never count.
		/// </summary>
		bool ChangedAny()
		{
			foreach (var option in all)
			{
				if (option.changed)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Runs in four stages. It first recomputes the state-driven fixes on every call. It then
		/// returns if no option changed. Next it pushes each changed option to its addon. Finally
		/// it records all values as applied. The `tween` flag only affects the schematizer resize.
		/// </summary>
		void ApplyOptionsValues(bool tween = false)
        {
			if (!autoUpdate)
				return;

			View view = this.view;

            switch (preset)
            {
                case ViewPresets.Type.Nightsky:
					// In Nightsky the night-sky size stays user-controlled. The solar-system value
					// is left as it is, because `schematizeSizes` ignores it there.
					schematizeSizesNightsky.ClearFixedAndHidden();
					break;
                case ViewPresets.Type.SolarSystem:

					schematizeSizesSolarSystem.ClearFixedAndHidden();

					// When the user size is not above 0, and the focus element has an entry in
					// Schematizer.SchemSize and sits closer than 2.5 × its radius, the value is
					// fixed at 0 and hidden. Example: a radius of 1 at view distance 2 is below
					// 2.5, so the size control is hidden.
					if (!(schematizeSizesSolarSystem.v > 0f))
                    {
						Element elem = view.target.focus.GetElementOrCreatedGroupKeyElement();
						if (elem != null && Schematizer.SchemSize.ContainsKey(elem.id))
						{
							MDist dist = new MDist();
							dist.CopyFrom(elem.viewPosition);
							if (dist.size < elem.radius.GetSize(dist.space) * 2.5f)
							{
								schematizeSizesSolarSystem.SetFixedAndHidden(0f);
							}
						}
					}

					break;
                default:
					// All other presets show unschematized sizes, so both live sizes are fixed to
					// 0 and hidden.
					schematizeSizesNightsky.SetFixedAndHidden(0f);
					schematizeSizesSolarSystem.SetFixedAndHidden(0f);
					break;
            }


            // Star position lines are allowed only in NearStars or Galaxy while the interactive
            // move is not active; otherwise they are forced off.
            if ((preset != ViewPresets.Type.NearStars && preset != ViewPresets.Type.Galaxy) || view.addons.interactMove.moving)
				showStarPositionLines.SetFixedAndHidden(false);
			else
				showStarPositionLines.ClearFixedAndHidden();

			// Only hides the asteroid belt option; its value is not fixed, so the belts keep
			// following the user value.
			showAsteroidBelt.valueHidden = schematizeSizes.v == 0f || schematizeSizes.valueHidden;

			// Dragging is forced off by default and allowed only outside Nightsky when bodyDrag
			// finds a draggable parent, whose type is kept in draggableParentType; otherwise that
			// type is Other.
			draggableParentType = Body.BodyType.Other;
			draggableBodies.SetFixedAndHidden(false);
			if (preset != ViewPresets.Type.Nightsky)
            {
				Body draggableParent = view.addons.bodyDrag.FindFirstValidDraggableParent();

				if (draggableParent != null)
				{
					draggableParentType = draggableParent.type;
					draggableBodies.ClearFixedAndHidden();
				}
			}


			// Star topics can be set only while stars are shown, and deep-sky topics only while
			// Messier objects are shown.
			if (showStars.v)
				showStarsTopicsMain.ClearFixedAndHidden();
			else
				showStarsTopicsMain.SetFixedAndHidden(false);



			if (showMessierObjects.v)
				showMessierObjectsTopics.ClearFixedAndHidden();
			else
				showMessierObjectsTopics.SetFixedAndHidden(false);


			// Fills sunPosition with the view position of the stars group's own target. Beyond
			// ViewPresets.focusDistance_maxSolarSystem, constellation lines are forced off unless
			// distant names and lines are enabled.
			view.target.FindElementViewPositonAndRotation(view.elementsAll.starsGroup.selfTarget, ref sunPosition);
			if (sunPosition > ViewPresets.focusDistance_maxSolarSystem && !showDistantNamesAndLines.v)
				showConstellationLines.SetFixedAndHidden(false);
			else
				showConstellationLines.ClearFixedAndHidden();


			// Checked after the fixes above, so a fix that changes an effective value is enough to
			// trigger a push.
			changed = ChangedAny();

			if (!changed)
				return;

			// Each pair is made mutually exclusive before anything is pushed. The option written
			// here counts as changed and gets pushed in this same pass.
			ApplySingleValue(showConstellationAsterisms, showConstellationBoundaries);
			ApplySingleValue(showAzimutalLine, showAzimutalGrid);
			ApplySingleValue(showEquatorialLine, showEquatorialGrid);
			ApplySingleValue(showEclipticLine, showEclipticGrid);
			ApplySingleValue(showGalacticLine, showGalacticGrid);
			ApplySingleValue(selectableStars, selectableConstellations);

			// Set after the change check but before the pushes below, so this fix still reaches
			// the constellation topics in the same pass.
			if ((preset == ViewPresets.Type.NearStars || preset == ViewPresets.Type.Galaxy) && !showDistantNamesAndLines.v)
            {
				this.showConstellationNames.SetFixedAndHidden(false);
				this.constellationNamesLatin.SetFixedAndHidden(false);
			}
			else
            {
				this.showConstellationNames.ClearFixedAndHidden();
				this.constellationNamesLatin.ClearFixedAndHidden();
			}
			
			// Either live size changing sends the current preset's value, which is how the
			// SetChanged call in Frame takes effect.
			if(this.schematizeSizesSolarSystem.changed || this.schematizeSizesNightsky.changed)
				view.addons.schematizer.SchematizeSizes(schematizeSizes.v, tween);

			if (this.draggableBodies.changed)
				view.addons.bodyDrag.gameObject.SetActive(draggableBodies.v);

			// DisableType takes a disable flag, hence the negated show value; the same holds for
			// the other body types below.
			if (this.showPlanets.changed)
				view.addons.bodiesEnabler.DisableType(Body.BodyType.Planet, !showPlanets.v);
			if (this.showMoons.changed)
				view.addons.bodiesEnabler.DisableType(Body.BodyType.Moon, !showMoons.v);
			if (this.showDwarfs.changed)
				view.addons.bodiesEnabler.DisableType(Body.BodyType.Dwarf, !showDwarfs.v);
			if (this.showComets.changed)
				view.addons.bodiesEnabler.DisableType(Body.BodyType.Comet, !showComets.v);
			if (this.showSpacecrafts.changed)
				view.addons.bodiesEnabler.DisableType(Body.BodyType.Spacecraft, !showSpacecrafts.v);
			if (this.showStars.changed)
				view.elementsAll.starsGroup.stars.enableParticles = showStars.v;

			if (this.showStarsTopicsMain.changed)
				view.addons.screenTopics.starTopics.enableType = showStarsTopicsMain.v ? ScreenTopicsAddon.EnableType.All : ScreenTopicsAddon.EnableType.StatsOnly;

			if (this.showMessierObjects.changed)
				view.addons.dsoEnabler.disableMessierObjects = !showMessierObjects.v;
			if (this.showMessierObjectsTopics.changed)
				view.addons.screenTopics.dsoTopics.enableType = showMessierObjectsTopics.v ? ScreenTopicsAddon.EnableType.All : ScreenTopicsAddon.EnableType.StatsOnly;


			if (this.showStarPositionLines.changed)
				view.addons.positionLines.gameObject.SetActive(showStarPositionLines.v);

			if (this.showConstellationLines.changed)
				view.elementsAll.starsGroup.constellations.enableType = showConstellationLines.v ? ConstellationsControl.EnableType.All : ConstellationsControl.EnableType.None;

			if (this.showConstellationAsterisms.changed)
				view.elementsAll.starsGroup.constellations.enableAsterismLines = showConstellationAsterisms.v;
			if (this.showConstellationBoundaries.changed)
				view.elementsAll.starsGroup.constellations.enableBoundaryLines = showConstellationBoundaries.v;
			// Set on every pass in which any option changed, whatever the asterism and boundary
			// flags are.
			view.elementsAll.starsGroup.constellations.enableLinesAsterisSwitch2DTo3D = true;

			if (this.showConstellationNames.changed)
				view.addons.screenTopics.constellationTopics.enableType = showConstellationNames.v ? ScreenTopicsAddon.EnableType.All : ScreenTopicsAddon.EnableType.StatsOnly;
			if (this.constellationNamesLatin.changed)
				view.elementsAll.starsGroup.constellations.data.nameSource = constellationNamesLatin.v ? ConstellationsData.ConstellationNameSource.Latin : ConstellationsData.ConstellationNameSource.Localized;


			if (this.showAsteroidBelt.changed)
            {
				view.addons.schematizer.enableAsteroidBelt = showAsteroidBelt.v;
				view.addons.schematizer.enableKuiperBelt = showAsteroidBelt.v;
			}

			if (this.showPathLines.changed)
				view.addons.pathLineVisibility.allow = showPathLines.v;

			if (this.showScaleGrid.changed)
				view.addons.groundGrid.gameObject.SetActive(showScaleGrid.v);

			// Terrains are on only when the ground option and the preset both allow them. Earth's
			// atmosphere and display follow only the ground option. The dictionary must contain
			// "earth" with a ModelEarth model.
			if (this.showGroundAndAtmosphere.changed || enableTerrainsPrev != enableTerrains)
            {
				enableTerrainsPrev = enableTerrains;

                foreach (Terrain terrain in view.elementsAll.terrains)
                {
					terrain.enableElement = showGroundAndAtmosphere.v && enableTerrains;
				}

                Body earth = view.elementsAll.bodyIDDict["earth"];
                (earth.model as ModelEarth).enableAtmosphere = showGroundAndAtmosphere.v;
				earth.enableDisplay = showGroundAndAtmosphere.v;
			}

			if (this.showDistantNamesAndLines.changed)
            {
				this.view.addons.pathLineVisibility.allowDistant = showDistantNamesAndLines.v;
				this.view.addons.bodyTopicsVisibility.allowDistant = showDistantNamesAndLines.v;
			}

			// The line flag wins over the grid flag, and each sky frame uses the EquatorialLine
			// type for its single-circle mode. ApplySingleValue normally keeps only one of the two
			// set.
			if (this.showAzimutalLine.changed || this.showAzimutalGrid.changed)
			{
				SphereGrid.SphereGridLines line = this.view.addons.sphereGrid.gridElement.linesAzimutal;

				if (this.showAzimutalLine.v)
					line.type = SphereGrid.SphereGridLines.Type.EquatorialLine;
				else if (this.showAzimutalGrid.v)
					line.type = SphereGrid.SphereGridLines.Type.FullSphereGrid;
				else line.type = SphereGrid.SphereGridLines.Type.None;
			}

			if (this.showEquatorialLine.changed || this.showEquatorialGrid.changed)
			{
				SphereGrid.SphereGridLines line = this.view.addons.sphereGrid.gridElement.linesEquatorial;

				if (this.showEquatorialLine.v)
					line.type = SphereGrid.SphereGridLines.Type.EquatorialLine;
				else if (this.showEquatorialGrid.v)
					line.type = SphereGrid.SphereGridLines.Type.FullSphereGrid;
				else line.type = SphereGrid.SphereGridLines.Type.None;
			}

			if (this.showEclipticLine.changed || this.showEclipticGrid.changed)
			{
				SphereGrid.SphereGridLines line = this.view.addons.sphereGrid.gridElement.linesEcliptic;

				if (this.showEclipticLine.v)
					line.type = SphereGrid.SphereGridLines.Type.EquatorialLine;
				else if (this.showEclipticGrid.v)
					line.type = SphereGrid.SphereGridLines.Type.FullSphereGrid;
				else line.type = SphereGrid.SphereGridLines.Type.None;
			}

			if (this.showGalacticLine.changed || this.showGalacticGrid.changed)
			{
				SphereGrid.SphereGridLines line = this.view.addons.sphereGrid.gridElement.linesGalactic;

				if (this.showGalacticLine.v)
					line.type = SphereGrid.SphereGridLines.Type.EquatorialLine;
				else if (this.showGalacticGrid.v)
					line.type = SphereGrid.SphereGridLines.Type.FullSphereGrid;
				else line.type = SphereGrid.SphereGridLines.Type.None;
			}


			// Constellation picking wins over star picking if both flags end up true.
			if (this.selectableConstellations.changed || this.selectableStars.changed)
            {
				if (this.selectableConstellations.v)
					this.view.elementsAll.starsGroup.enableFindingPointerObject = StarsGroup.EnableFindingPointerObject.Constellation;
				else if (this.selectableStars.v)
					this.view.elementsAll.starsGroup.enableFindingPointerObject = StarsGroup.EnableFindingPointerObject.Star;
				else this.view.elementsAll.starsGroup.enableFindingPointerObject = StarsGroup.EnableFindingPointerObject.None;
			}

			//after all usage and changed checked
			foreach (OptionsValue optionValue in all)
            {
				// Must come after every changed check above; otherwise later checks in this pass
				// would see no change.
				optionValue.SaveValueLast();
			}

			// Passes true only in Nightsky with planets hidden, so the "earth" entry is re-enabled
			// there.
			view.addons.bodiesEnabler.ReenableIDs("earth", !showPlanets.v && preset == ViewPresets.Type.Nightsky);
			// Runs after the showDistantNamesAndLines push and overrides it, so Nightsky always
			// allows distant body topics.
			view.addons.bodyTopicsVisibility.allowDistant = preset == ViewPresets.Type.Nightsky || showDistantNamesAndLines.v;
		}

		/// <summary>
		/// Type of the draggable parent found in the last apply, or Other when dragging is not
		/// available.
		/// </summary>
		public Body.BodyType draggableParentType = Body.BodyType.Other;

        /// <summary>
        /// If the first option was just turned on, the second is cleared; otherwise, if the second
        /// was just turned on, the first is cleared. When both were turned on in the same pass, the
        /// first wins.
        /// </summary>
        private void ApplySingleValue(OptionsBool value1, OptionsBool value2)
        {
			if (value1.changed && value1.v)
				value2.v = false;
			else if (value2.changed && value2.v)
				value1.v = false;
		}

		/// <summary>
		/// Returns 1000, or the total number of star positions when fewer exist. Example: 600 stars
		/// gives 600.
		/// </summary>
		public int GetStarsCountMin()
        {
			int val = 1000;
			if (val > view.elementsAll.starsGroup.stars.data.starPositions.Count)
				val = view.elementsAll.starsGroup.stars.data.starPositions.Count;

			return val;
		}

		public int GetStarsCountMax()
        {
			return view.elementsAll.starsGroup.stars.data.starPositions.Count;
        }

		/// <summary>
		/// Returns the same value as GetStarsCountMax.
		/// </summary>
		public int GetStarsCountMaxAvailable()
		{
			int val = GetStarsCountMax();

			SSS3Engine.CheckUnlockedQuality();

			return val;
		}

		public int GetStarsCountAuto()
        {
			return GetStarsCountMaxAvailable();
        }

		public int GetStarsCount()
		{
			return view.elementsAll.starsGroup.stars.limitCount;
		}

		/// <summary>
		/// A request above the available maximum is clamped when quality is not unlocked, with an
		/// optional purchase prompt; otherwise the request is stored as given. Any limit other than
		/// the auto value turns auto off. Example: with 5000 stars, asking for 3000 sets 3000 and
		/// clears starsCountAuto.
		/// </summary>
		public void CheckAvailableAndSetStarsCount(int count, bool enableQualityScreen = true)
        {
			int countMax = GetStarsCountMaxAvailable();

			if (count > countMax && !SSS3Engine.CheckUnlockedQuality())
            {
				view.elementsAll.starsGroup.stars.limitCount = countMax;
				if (enableQualityScreen)
					engine.ui.SetPopupPurchaseQualityPrompt();
			}
			else
			{
				view.elementsAll.starsGroup.stars.limitCount = count;
			}

			if (view.elementsAll.starsGroup.stars.limitCount != GetStarsCountAuto())
				starsCountAuto.v = false;
		}

		/// <summary>
		/// In auto mode the limit follows the auto value, without the purchase prompt. In manual
		/// mode a limit above the available maximum is clamped through
		/// CheckAvailableAndSetStarsCount, again without the prompt.
		/// </summary>
		public void UpdateStarsCountFromAutoAndLimits()
        {
			int currentCount = GetStarsCount();

            if (starsCountAuto.v == true)
            {
				int countAuto = GetStarsCountAuto();
				if (currentCount != countAuto)
					CheckAvailableAndSetStarsCount(countAuto, false);
            }
            else
            {
				int countMin = GetStarsCountMin();
				int countMax = GetStarsCountMaxAvailable();
				if (currentCount < countMin)
					currentCount = countMin;
				if (currentCount > countMax)
					CheckAvailableAndSetStarsCount(countMax, false);
			}
		}

		/// <summary>
		/// Builds five sections in a fixed order: target, date, active addons, UI and options,
		/// joined by "|||". The result goes to the holder object, not PlayerPrefs, so it lasts only
		/// as long as the holder object.
		/// </summary>
		public void SerializeAndSave()
        {
			SerializedOptionsObject.GetOrCreate().data = view.target.SerializeString() + "|||" +
														   engine.date.SerializeString() + "|||" +
														   engine.view.addons.SerializeActiveAddons() + "|||" +
														   engine.ui.SerializeString() + "|||" +
														   SerializeString();
        }

		public bool IsLoadAvalilable()
        {
			return SerializedOptionsObject.A != null && !string.IsNullOrEmpty(SerializedOptionsObject.A.data);

		}

		public void LoadAndApply()
        {
            if (SerializedOptionsObject.A == null || string.IsNullOrEmpty(SerializedOptionsObject.A.data))
            {
				Debug.LogError("SSS3Options Deserialization Error");
				return;
            }

			// Exactly five sections are required, so any section that contains "|||" itself makes
			// the load fail with a logged error.
			string[] sections = SerializedOptionsObject.A.data.Split(new string[] { "|||" }, StringSplitOptions.None);
			if (sections.Length != 5)
            {
				Debug.LogError("SSS3Options Deserialization Error");
				return;
			}


			// Sections are read back in the order SerializeAndSave wrote them.
			this.view.target.DeserializeString(sections[0], this.view);
			this.engine.date.DeserializeString(sections[1]);
			this.engine.view.addons.DeserializeActiveAddons(sections[2]);
			this.engine.ui.DeserializeString(sections[3]);
			this.DeserializeString(sections[4]);

			// Fixes are recomputed for the preset last recorded by Frame, then the loaded values
			// are applied without tweening.
			this.UpdateCurrentPresetOptions();
			this.ApplyOptionsValues();
		}

		/// <summary>
		/// Produces pairs such as "schematizeSizesSolarSystem=1|schematizeSizesNightsky=0" in the
		/// order of `all`. Each pair contains at least its name and '=', so the separator check
		/// never skips an entry.
		/// </summary>
		public string SerializeString()
        {
			string str = "";
			foreach (OptionsValue value in all)
			{
				if (!string.IsNullOrEmpty(str))
					str += "|";

				str += value.SerializeString();
			}

			return str;
		}

		public void DeserializeString(string from)
        {
            if (string.IsNullOrEmpty(from))
            {
				Debug.LogError("SSS3Options ValueBool DeserializeValue Error");
				return;
			}

			// Each piece is offered to every option until one claims it. Unknown names are
			// ignored. A piece without exactly one '=' logs an error for each option it is tried
			// against.
			string[] split = from.Split('|');
			foreach (string data in split)
            {
				foreach (OptionsValue value in this.all)
                {
					if (value.TryDeserializeString(data))
                    {
						break;
                    }
                }
            }
        }
    }
}
