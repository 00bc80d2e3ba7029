/*
 * Starts up and runs the main app scene. Register, called from Awake and again from OnEnable, is
 * guarded by status so setup runs once. It wires this object into the shared Control (selection
 * finder, canvas scaler, list of views), then RunCheck either restores state saved before a
 * restart or plays the intro. RunFirstStart routes to the desktop login or to normal running, and
 * Update handles Escape and trial expiry. RestartScene and the nested ViewSave store date, place,
 * screen, camera and per-view options on an object that outlives the scene load, so the next
 * Register can bring them back.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System;
using SpaceKit;
using com.kleberswf.lib.core;
using com.kleberswf.lib.ui;
using com.kleberswf.lib.plugins;

public class ControlSSS3 : MonoBehaviour {
	
	public enum Status { None, Loading, Intro, Login, Running }
	/// <summary>
	/// Set in the constructor, so it points at the most recently constructed instance. ViewSave
	/// reads the UI through it.
	/// </summary>
	public static ControlSSS3 A;

	public ViewHeliocentric view_heliocentric;
	public ViewNightsky view_nightsky;
	public ViewPlanetSystem view_planetSystem;
	public ViewPlanetStructure view_planetStructure;
	public ViewPlanetList view_planetList;
	public ViewStarsNear view_starsNear;

	public ControlUI ui;
	public OptionsSSS3 options;
	public ControlSSS3Intro intro;

	public ControlSSS3.Status status = ControlSSS3.Status.None;

	/// <summary>
	/// Holds the sleep timeout from before Register so Unregister can put it back.
	/// </summary>
	int sleepTimeoutArchive;

	public bool isWebGLHomepage = false;
	public Action onWebGLHomepageResult = null;

	public ControlSSS3() {
		A = this;
	}

	void Awake() {
		Register();
	}

	void OnEnable() {
		Register();
	}

	void OnDisable() {
		Unregister();
	}

	void Register() {
		// Awake and OnEnable both call this. Status leaves None on the first call, so the second
		// call returns at once and setup is not repeated.
		if(status != ControlSSS3.Status.None) return;
		status = ControlSSS3.Status.Loading;
		
		sleepTimeoutArchive = Screen.sleepTimeout;
		Screen.sleepTimeout = (int) SleepTimeout.NeverSleep;

		// Load fonts
		Singleton<FontBundleLoader>.Instance.auto.LoadCurrent();

		// Load and set audio
		Singleton<AudioManager>.Instance.InitAndLoad();
		Singleton<AudioManager>.Instance.SetEnabled ();

		// Hide cameras (scene start camera should be disabled too, but we don't know which one it is, so disable all the all the base cameras) 
		foreach(Camera camera in Control.A.camera.CamerasBase) camera.gameObject.SetActive(false);
		
		// Set find selected object action
		Control.A.sel.findObjectAction = this.FindObject;

		// Set canvas scaler
		Control.A.canvasScaler = this.ui.canvasScaler;

		// Initialize view defaults
		foreach(ViewConstruct view in Control.A.views) view.Disable();

		// The views list is refilled before RunCheck because ViewSave looks saved views up by id
		// in this list.
		Control.A.views.Clear();
		Control.A.views.Add(this.view_heliocentric);
		Control.A.views.Add(this.view_nightsky);
		Control.A.views.Add(this.view_planetSystem);
		Control.A.views.Add(this.view_planetStructure);
		Control.A.views.Add(this.view_planetList);
		Control.A.views.Add(this.view_starsNear);
		
		// Options
		this.options.ResetDefaults();

		// Texture Quality Type
		Singleton<TextureQuality>.Instance.type.checkAvailable = this.CheckAvailableTextureQuality;
		
		// Base camera UI enable
		Control.A.camera.Camera_UI.gameObject.SetActive(true);

		// Show loading txt
		this.ui.loadingTopic.ShowLocalized(this, "ui/common/starting", UILoadingTopic.PositionType.OnBottom); 

		// Status is still Loading here. RunCheck moves it to Running or Intro.
		this.RunCheck();
	}
	
	/// <summary>
	/// Runs only after a Register. The finder action is cleared only if it still equals this
	/// object's FindObject, since delegate equality compares target and method. The canvas scaler
	/// is cleared only if it is still this UI's scaler, so a value set by other code is kept.
	/// </summary>
	void Unregister() {
		if(status == ControlSSS3.Status.None) return;
		status = ControlSSS3.Status.None;
	
		// Restore screen sleeptimeout
		Screen.sleepTimeout = sleepTimeoutArchive;

		// Clear find object action
		if(Control.A.sel.findObjectAction == (new SelControl.ObjectAction(this.FindObject))) Control.A.sel.findObjectAction = null;

		// Clear canvas scaler
		if(Control.A.canvasScaler == this.ui.canvasScaler) Control.A.canvasScaler = null;
	}
	
	void RunCheck() {
		// Has save data
		if(ControlSSS3.ViewSave.HasLoadVars()) {
			// Saved data exists only after RestartScene, so this path skips the intro and goes
			// straight to Running.
			ControlSSS3.ViewSave.Load();
			this.status = ControlSSS3.Status.Running;
		}
		// Is first start, show the intro
		else {
			// Start with disabled views
			foreach(ViewConstruct view in Control.A.views) view.Disable();
			
			this.intro.gameObject.SetActive(true);
			this.status = ControlSSS3.Status.Intro;
			// The intro calls RunFirstStart when it ends. Escape during the intro ends it early
			// through TriggerEscape.
			this.intro.Run(this.RunFirstStart);
		}

		this.ui.loadingTopic.Hide (this);
	}

	/// <summary>
	/// Also used as the login screen's validate callback and after a trial starts, so it can run
	/// several times. Each run re-checks the unlock and trial state and picks Login or Running.
	/// </summary>
	void RunFirstStart() {
		// Set Solar System UI as first open screen
		if(this.ui.SavedScreenAndViews.Count == 0) this.ui.SetViewHeliocentric();

		// Show "Desktop" locked login on first load
		if(!Singleton<UnlockDesktop>.Instance.status.unlocked && !Singleton<UnlockDesktop>.Instance.trial.running) {
			// Temporally set date to 12 for login and start clock running on realtime
			Control.A.date.SetPlayType(DateControl.PlayType.Actual);
			// 12*3600 is 43200, twelve hours in seconds.
			Control.A.date.Play (12*3600);
			status = ControlSSS3.Status.Login;
			
			// Removing before adding keeps exactly one subscription even when this method runs
			// repeatedly.
			this.ui.ScreenDesktopLogin.onValidateFinish -= RunFirstStart;
			this.ui.ScreenDesktopLogin.onValidateFinish += RunFirstStart;
			this.ui.ScreenDesktopLogin.onTrialStart -= this.StartDesktopTrial;
			this.ui.ScreenDesktopLogin.onTrialStart += this.StartDesktopTrial;
			this.ui.ScreenDesktopLogin.SetCntFirst();
			this.ui.SetScreenAndView(ControlUI.UIScreen.DesktopLoginScreen, this.view_heliocentric);
		}
		// Unlocked or trial running
		else {
			// Normal
			status = ControlSSS3.Status.Running;
			Control.A.date.SetDateNow();
			Control.A.date.SetPlayType(DateControl.PlayType.Actual);
			
			// Leaving the login screen, load last screen
			if(this.ui.Screen.v == ControlUI.UIScreen.DesktopLoginScreen)
				this.ui.LoadLastScreenAndView();
			// New version pending, show update screen
			if(Singleton<DesktopVersionCheck>.Instance.status == DesktopVersionCheck.Status.FinishedVersionPending)
				this.ui.SetScreenAndView(ControlUI.UIScreen.DesktopVersionUpdate);
		}
	}

	/// <summary>
	/// Starts the trial first so RunFirstStart sees it running and takes the normal path.
	/// </summary>
	void StartDesktopTrial() {
		Singleton<UnlockDesktop>.Instance.trial.Start();
		this.RunFirstStart();
	}

	void DesktopTrialFinished() {
		Singleton<UnlockDesktop>.Instance.trial.running = false;
		status = ControlSSS3.Status.Login;
		// The flag passed is true while fewer than 3 trials have been counted.
		this.ui.ScreenDesktopLogin.SetCntTrialFinished(Singleton<UnlockDesktop>.Instance.trial.count < 3);
		this.ui.SetScreenAndView(ControlUI.UIScreen.DesktopLoginScreen);
	}

	/// <summary>
	/// Maps the option index to a Unity quality level: 0 to 0, 1 to 2, 2 to 5. Any other value also
	/// gives 0. The scene is then reloaded so the level applies.
	/// </summary>
	public void SetQuality(int quality) {
		A.ui.loadingTopic.Show (this, UILoadingTopic.PositionType.Center); 
		
		int actualQuality = 0;
		if(quality == 0) actualQuality = 0; 
		else if(quality == 1) actualQuality = 2;
		else if(quality == 2) actualQuality = 5;
		
		QualitySettings.SetQualityLevel(actualQuality, true);
		this.RestartScene();
	}
	
	public void OpenURL(string url) {
		Application.OpenURL(url);
	}

	/// <summary>
	/// The OpenHomepage and OpenOn methods only pass fixed addresses to OpenURL.
	/// </summary>
	public void OpenHomepage() {
		this.OpenURL("https://www.skyapp.example/");
	}
	
	public void OpenHomepageRegister() {
		this.OpenURL("https://www.skyapp.example/account/register");
	}

	public void OpenHomepageDesktopDownload() {
		this.OpenURL("https://www.skyapp.example/download");
	}

	public void OpenHomepageLab() {
		this.OpenURL("https://www.skyapp.example/lab");
	}
	
	public void OpenHomepageNewsletter() {
		this.OpenURL("http://skyapp.us7.list-manage2.com/subscribe?u=MAILCHIMP_USER_ID&id=MAILCHIMP_LIST_ID");
	}
	
	public void OpenContactEmail() {
		this.OpenURL("mailto:contact@skyapp.example");
	}
	
	public void OpenOnGooglePlay() {
		this.OpenURL("https://play.google.com/store/apps/details?id=com.example.skyapp");
	}
	
	public void OpenOnITunes() {
		this.OpenURL("https://itunes.apple.com/us/app/sky-app/id000000000");
	}
	
	public void OpenOnFacebook() {
		this.OpenURL("https://www.facebook.com/SkyAppModels");
	}
	
	
	/// <summary>
	/// Reports every texture quality type as available.
	/// </summary>
	public bool CheckAvailableTextureQuality(TextureQuality.Type type) {
		return true;
	}
	
	bool isEscDown = false;
	/// <summary>
	/// Acts only when the key state changes, so holding Escape triggers once, on the press and not
	/// the release. The trial check runs only while Running, so it cannot fire during the intro or
	/// the login.
	/// </summary>
	void Update() {
		bool _isEscDown = Input.GetKey(KeyCode.Escape);
		if(isEscDown != _isEscDown) {
			isEscDown = _isEscDown;
			
			bool isSskLabGoingBack = false;
			
			if(isEscDown && !isSskLabGoingBack) TriggerEscape();
		}

		if(this.status == ControlSSS3.Status.Running && Singleton<UnlockDesktop>.Instance.trial.CheckTrialFinished()) DesktopTrialFinished();
	}
	
	/// <summary>
	/// Does nothing in the Loading or Login states.
	/// </summary>
	void TriggerEscape() {
		// Corresponds to telling the user "Close SSS?" or "Exit Intro Animation"
		
		if(this.status == ControlSSS3.Status.Intro) {
			this.intro.Finish();
		} else if(this.status == ControlSSS3.Status.Running) {
			// Goes back while there is an earlier screen in the history; on the last one it offers
			// to exit.
			if(this.ui.SavedScreenAndViews.Count > 1) this.ui.LoadLastScreenAndView();
			else this.ui.ScreenPopup.ShowPreset(ControlUI_PopupScreen.Preset.ExitApp);
		}
	}

	/// <summary>
	/// Checks in a fixed priority: body, then constellation, then star. Only the first one set is
	/// found.
	/// </summary>
	void FindObject() {
		if(Control.A.sel.selBody.v != null) FindObject(Control.A.sel.selBody.v);
		else if(Control.A.sel.selConst.v != null) FindObject(Control.A.sel.selConst.v);
		else if(Control.A.sel.selStar.v != null) FindObject(Control.A.sel.selStar.v);
	}
	
	/// <summary>
	/// Dispatches on runtime type. Other types are ignored.
	/// </summary>
	void FindObject(object obj) {
		if(obj is SolarBody) FindBody(obj as SolarBody);
		else if(obj is ConstellationInfo) FindConstellation(obj as ConstellationInfo);
		else if(obj is StarInfo) FindStar(obj as StarInfo);
	}
	
	/// <summary>
	/// The selection is always set. The camera moves only in the three listed views; the near-stars
	/// view is not handled for bodies.
	/// </summary>
	void FindBody(SolarBody body) {
		// set view to nightsky, and look at the found object with easy tweener
		Control.A.solarSystem.Selection.bodySel.v = body;
		if(ViewConstruct.Current.v == this.view_nightsky) this.view_nightsky.FollowObject(body);
		else if(ViewConstruct.Current.v == this.view_heliocentric) this.view_heliocentric.FindObject(body);
		else if(ViewConstruct.Current.v == this.view_planetSystem) this.view_planetSystem.FindObject(body);
	}
	
	/// <summary>
	/// The selection is always set, but the camera moves only if the current view is one of the
	/// four listed.
	/// </summary>
	void FindConstellation(ConstellationInfo constellation) {
		// set view to sky, and look at the found object with easy tweener
		Control.A.stars.selection.constSel.v = constellation;
		if(ViewConstruct.Current.v == this.view_nightsky) this.view_nightsky.FollowObject(constellation);
		else if(ViewConstruct.Current.v == this.view_heliocentric) this.view_heliocentric.FindObject(constellation);
		else if(ViewConstruct.Current.v == this.view_planetSystem) this.view_planetSystem.FindObject(constellation);
		else if(ViewConstruct.Current.v == this.view_starsNear) this.view_starsNear.FindObject(constellation);
	}
	
	/// <summary>
	/// Same routing as for constellations, using the star selection.
	/// </summary>
	void FindStar(StarInfo star) {
		// set view to sky, and look at the found object with easy tweener
		Control.A.stars.selection.starSel.v = star;
		if(ViewConstruct.Current.v == this.view_nightsky) this.view_nightsky.FollowObject(star);
		else if(ViewConstruct.Current.v == this.view_heliocentric) this.view_heliocentric.FindObject(star);
		else if(ViewConstruct.Current.v == this.view_planetSystem) this.view_planetSystem.FindObject(star);
		else if(ViewConstruct.Current.v == this.view_starsNear) this.view_starsNear.FindObject(star);
	}
	
	/// <summary>
	/// Saves before the reload because the preloader scene later loads this scene again, and
	/// Register then reads the saved state.
	/// </summary>
	public void RestartScene() {
		A.ui.loadingTopic.Show (this, UILoadingTopic.PositionType.Center);
		
		// Save view vars
		ControlSSS3.ViewSave.Save();
		SceneManager.LoadScene("SceneSSS3Preloader");
	}

	#region View save
	/// <summary>
	/// Static helper storing view state on a MonoBehaviour kept alive across scene loads.
	/// </summary>
	static class ViewSave {
		
		// Kept across scene loads
		class SavedDataObject : MonoBehaviour {
			/// <summary>
			/// Set in the constructor, so the static stays non-null while the object lives. After a
			/// reload, Save and Load both find the surviving instance through it.
			/// </summary>
			public static SavedDataObject A;

			public SavedDataObject() {
				A = this;
			}

			ViewConstruct _view;

			public string viewID;
			/// <summary>
			/// The cached view is resolved again by id when it compares equal to null. After a
			/// reload the old view is destroyed and Unity reports destroyed objects as null, so the
			/// getter finds the new view with the same id in Control.A.views.
			/// </summary>
			public ViewConstruct view {
				get {
					if(this._view == null) this._view = Control.GetViewFromID(this.viewID);
					return this._view;
				}
				set {
					this._view = value;
					this.viewID = value.id;
				}
			}
			public ControlUI.UIScreen screen;
			public string[] custom;
			public float lat, lon;
			public double jDate;
			public DateControl.PlayType playType;
			public float playSpeed;
			public DateControl.GMTType gmtType;
			public float gmtManualOffset;
			public float uiManualScale;
			public Vector2 cameraRotation;
			public float cameraZoom;
			public List<ControlUI.UIScreenAndViewValue> savedScreenAndViews;
			public List<ViewOptions> savedViewOptions = new List<ViewOptions>();
		}
		
		/// <summary>
		/// Per-view option values, tied to the view by id so they can be matched to new view
		/// instances after a reload.
		/// </summary>
		[Serializable]
		public class ViewOptions {
			ViewConstruct _view;

			public string viewID;
			public ViewConstruct view {
				get {
					if(this._view == null) this._view = Control.GetViewFromID(this.viewID);
					return this._view;
				}
				set {
					this._view = value;
					this.viewID = value.id;
				}
			}
			public Options.ValueSerialized[] values;

			public ViewOptions(ViewConstruct _view, Options.ValueSerialized[] _values) {
				this._view = _view;
				this.viewID = _view.id;
				this.values = _values;
			}
		}
		
		/// <summary>
		/// Overwrites all fields on each call. It needs a current view, since its id and components
		/// are read.
		/// </summary>
		public static void Save() {
			SavedDataObject info = SavedDataObject.A;
			if(info == null) {
				// Created only on the first save. DontDestroyOnLoad lets it survive the LoadScene
				// in RestartScene.
				GameObject obj = new GameObject("DataSave");
				obj.transform.SetParent(obj.transform.root);
				DontDestroyOnLoad(obj);
				info = obj.AddComponent<SavedDataObject>();
			}
			
			info.lat = Control.A.geo.lat;
			info.lon = Control.A.geo.lon;
			info.jDate = Control.A.date.JDate;
			info.playType = Control.A.date.playType;
			info.playSpeed = Control.A.date.playSpeed;
			info.gmtType = Control.A.date.gmtType;
			info.gmtManualOffset = Control.A.date.gmtManualOffset;
			info.uiManualScale = Control.A.canvasScaler.manualScale.v;

			ViewConstruct view = ViewConstruct.Current.v;
			info.view = view;
			info.screen = ControlSSS3.A.ui.Screen.v;
			// Keeps the custom data of the newest history entry, or null when the history is
			// empty.
			info.custom = ControlSSS3.A.ui.SavedScreenAndViews.Count > 0 ? ControlSSS3.A.ui.SavedScreenAndViews[ControlSSS3.A.ui.SavedScreenAndViews.Count-1].custom : null;
			
			// Views without an orbit camera leave the camera fields at their previous values.
			CameraOrbitMotion orbitMotion = view.GetComponentInChildren<CameraOrbitMotion>();
			if(orbitMotion != null) {
				info.cameraRotation = orbitMotion.Rotation;
				info.cameraZoom = orbitMotion.Zoom;
			}

			// Stores the same list object, not a copy, so Load hands that list back to the UI.
			info.savedScreenAndViews = ControlSSS3.A.ui.SavedScreenAndViews;
			// Cleared first so options saved earlier are not kept twice; only views that have an
			// Options component are stored.
			info.savedViewOptions.Clear();
			foreach(ViewConstruct nextView in Control.A.views) {
				Options opts = nextView.GetComponent<Options>();
				if(opts != null) info.savedViewOptions.Add(new ViewOptions(nextView, opts.SerializeValuesToArray()));
			}
		}
		
		/// <summary>
		/// True only after a save whose view id still resolves in the current views list.
		/// </summary>
		public static bool HasLoadVars() {
			SavedDataObject info = SavedDataObject.A;
			if(info == null) return false;
			if(info.view == null) return false;
			return true;
		}
		
		/// <summary>
		/// Returns false and changes nothing if there is no saved object or its view id cannot be
		/// resolved.
		/// </summary>
		public static bool Load() {
			SavedDataObject info = SavedDataObject.A;
			if(info == null) return false;
			if(info.view == null) return false;

			Control.A.geo.Set(info.lat, info.lon, true);
			Control.A.date.SetJDate(info.jDate);
			// For any other GMT type, neither setter is called.
			if(info.gmtType == DateControl.GMTType.Auto) Control.A.date.SetGMTAuto();
			else if(info.gmtType == DateControl.GMTType.Manual) Control.A.date.SetGMTManual(info.gmtManualOffset);

			Control.A.date.playSpeed = info.playSpeed;
			Control.A.date.SetPlayType(info.playType);

			Control.A.canvasScaler.manualScale.v = info.uiManualScale;

			// The screen is set before the history list is restored, so the saved history replaces
			// whatever this call records.
			ControlSSS3.A.ui.SetScreenAndView(info.screen, info.view, info.custom);
			ControlSSS3.A.ui.SavedScreenAndViews = info.savedScreenAndViews;
			
			// Saved options whose view id no longer resolves, or whose view has no Options
			// component, are skipped.
			foreach(ViewOptions viewOptions in info.savedViewOptions) {
				if(viewOptions.view == null) continue;
				Options opts = viewOptions.view.GetComponent<Options>();
				if(opts == null) continue;
				opts.DeserializeValuesFromArray (viewOptions.values);
			}
			
			// The camera is restored last, after the screen and view are set.
			CameraOrbitMotion orbitMotion = info.view.GetComponentInChildren<CameraOrbitMotion>();
			if(orbitMotion != null) {
				orbitMotion.SetRotation(info.cameraRotation);
				orbitMotion.SetZoom(info.cameraZoom, true);
				orbitMotion.Stop(true);
			}
			
			return true;
		}
	}
	#endregion
}
