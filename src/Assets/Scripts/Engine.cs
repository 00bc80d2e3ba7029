/*
 * Sets up and drives the app's single running engine: Activate runs InitEngine, which checks the
 * Date, Geo and View references, claims the static Instance, and wires the scene's Element
 * hierarchy (parent links, groups, external bundles) before starting the view. Each frame, Update
 * advances location, date and view in that order, but only while autoUpdate is on and this object
 * owns Instance. Date changes pass through ValidateDate, which walks the focused and selected
 * targets' parent chains for a body that rejects the Julian date. Static helpers compare current
 * network reachability against a user-chosen minimum kept in PlayerPrefs.
 */
using System.Collections.Generic;
using System.Globalization;
using System;
using UnityEngine;
using com.kleberswf.lib.core.Coroutine;
using com.kleberswf.lib.core;

namespace DrariFen {
public class Engine : MonoBehaviour {
	

	public static Engine Instance;

	[NonSerialized] public int initFrame = -1;
	
	public Transform elementsHolder;
	public GameObject[] engineSpecials;

	public Date date;
	public Geo geo;
	public View view;

	public Shader[] serializeShaders;
	
	public SatellitesMaker satellitesMaker;
	public bool autoUpdate = false;

	protected float autoUpdateTime = -1f;



	public void Activate() {
		I2LanguageCodesUpdater.UpdateLanguageCodes();
		gameObject.SetActive(true);
		enabled = true;

		if (engineSpecials != null) {
			foreach(GameObject specialGo in engineSpecials) { specialGo.SetActive(true); }
		}

		InitEngine();
	}

	public void Deactivate() {
		enabled = false;

		if (engineSpecials != null) {
			foreach(GameObject specialGo in engineSpecials) { specialGo.SetActive(false); }
		}
	}

	protected virtual void InitEngine(bool start = true) {

		Debug.Log("___Engine Init()");
		initFrame = Time.frameCount;

		if(date == null) { Debug.LogError("Date Missing!"); return; }
		if(geo == null) { Debug.LogError("Geo Missing!"); return; }
		if(view == null) { Debug.LogError("View Missing!"); return; }
		// Only the first engine to get this far becomes Instance; a later one logs and stops here,
		// and its Update then returns early because Instance is not itself.
		if(Instance != null) { Debug.LogError("Another DrariFen Instance is already running!"); return; }

		Instance = this;


		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		BetterStreamingAssets.Initialize();
		Singleton<BodyBundleLoader>.Instance.UpdateWebSourceIfLocalFileExists();
		Singleton<BodyBundleLoader>.Instance.RemoveWebSources();

		// The view stays hidden through the setup below and is shown again by StartEngine.
		view.gameObject.SetActive(false);


		// Passing true also collects Elements on inactive children, so hidden parts of the
		// hierarchy are linked as well.
		Element[] elements = elementsHolder.GetComponentsInChildren<Element>(true);
		// Validation only logs; setup goes on even with duplicate or empty ids.
		ValidateElements(elements);
		AssignElementsChilds(elements);
		AssignExternalBundles();

		// From here on the Date asks this engine before accepting a new date.
		date.validateDate = ValidateDate;
		date.SetPlayType(Date.PlayType.Actual);

		geo.InitLocation();
		Singleton<MetricSystem>.Instance.Init();

		view.InitView(this);
		
		satellitesMaker.CreateElements();


		if(!string.IsNullOrEmpty(Singleton<ProjectSwitcher>.Instance.forceSingleLanguageCode)) {
			I2.Loc.LocalizationManager.CurrentLanguageCode = Singleton<ProjectSwitcher>.Instance.forceSingleLanguageCode;
		}


		Singleton<RTLTMProSwitcher>.Instance.RegisterAuto();

		// Passing start as false leaves the view hidden so a subclass can call StartEngine later.
		if(start) {
			StartEngine();
		}
	}

	protected virtual void StartEngine() {

		Debug.Log("___Engine StartEngine()");
		view.gameObject.SetActive(true);
		view.StartView();
	}

	void ValidateElements(Element[] elements = null) {
		// Compares every pair once, so three elements sharing an id log three errors.
		for(int i = 0; i < elements.Length-1; i++) {
			for(int j = i+1; j < elements.Length; j++) {
				if(elements[i].id == elements[j].id) {
					Debug.LogError("Error - Two Elements Have Same ID : id["+elements[i].id+"] name1["+elements[i].gameObject.name+"] name2["+elements[j].gameObject.name+"]");
				}
			}
		}

		foreach(Element element in elements) {
			if(string.IsNullOrEmpty(element.id)) { Debug.LogError("Error - Element Has Empty ID : Element["+element.id+"]"); }
			if(!element.parentTarget.IsValid()) { Debug.LogError("Error - Invalid Element ParentTarget : Element["+element.id+"] element.parentTarget: "+element.parentTarget); }
		}
	}

	void AssignElementsChilds(Element[] elements) {
		foreach(Element element in elements) {
			Element.Target.Type parentType = element.parentTarget.GetTypeValue();
			// Targets of any other type, such as None, are left with no parent link.
			switch(parentType) {
				case Element.Target.Type.Element: {
					Element parentElement = element.parentTarget.GetElement();
					if(parentElement.childs.IndexOf(element) != -1){
						Debug.LogError("Error - Assigning Same Child Twice : Element["+element.id+"] Parent["+parentElement.id+"]");
					}
					// A duplicate is logged but still added, so the parent ends up holding it
					// twice.
					parentElement.childs.Add(element);
				} break;
				case Element.Target.Type.Group: {
					ElementGroup group = element.parentTarget.GetElementGroup();
					int groupKey = element.parentTarget.GetElementGroupKey();
					group.AddChildToKey(groupKey, element);
				} break;
			}
		}
	}

	void AssignExternalBundles() {
		SolarBundleExternal[] externals = elementsHolder.GetComponentsInChildren<SolarBundleExternal>(true);
		foreach(SolarBundleExternal bundInfo in externals) {
			if(bundInfo.availableProjects == null) { continue; }
			// Bundles not listed for the current project are skipped and stay unattached.
			if(!bundInfo.availableProjects.Contains(Singleton<ProjectSwitcher>.Instance.project)) { continue; }
			Element[] elementInParent = bundInfo.GetComponentsInParent<Element>(true);
			if(elementInParent == null || elementInParent.Length <= 0) { continue; }

			// GetComponentsInParent lists the object itself first, then its ancestors, so index 0
			// is the nearest Element.
			Element element = elementInParent[0];

			if(element.externalBundles == null) { element.externalBundles = new List<SolarBundleExternal>(); }
			element.externalBundles.Add(bundInfo); //List<SolarBundleExternal>
		}
	}



	protected virtual void Update() {

		if(!isActiveAndEnabled) { return; }
		if(!autoUpdate) { return; }
		if(Instance != this) { return; }

		// Stores when this frame's auto update ran.
		autoUpdateTime = Time.time;

		if(geo.updateType == Geo.UpdateType.Auto) { geo.CheckLocationAuto(); }

		date.Frame();
		view.UpdateView();
	}



	public enum NetworkReachability { None, Data, Wifi }

	public static NetworkReachability internetReachability {
		// Cast by numeric value from Unity's reachability enum: not reachable 0, carrier data 1,
		// local network 2.
		get { return (NetworkReachability)Application.internetReachability; }
	}

	static bool allowedNetworkChecked = false;
	static NetworkReachability _allowedNetwork = NetworkReachability.Wifi;

	const string PlayerPrefsAllowedNetwork = "AllowedNetworkReachability";
	public static NetworkReachability allowedNetwork {
		get {
			// Read from PlayerPrefs only on first access; after that the cached value is returned,
			// and a missing key is filled with Wifi.
			if(!allowedNetworkChecked) {
				allowedNetworkChecked = true;
				if(PlayerPrefs.HasKey(PlayerPrefsAllowedNetwork)) {
					_allowedNetwork = (NetworkReachability)PlayerPrefs.GetInt(PlayerPrefsAllowedNetwork);
				} else {
					_allowedNetwork = NetworkReachability.Wifi;
					PlayerPrefs.SetInt(PlayerPrefsAllowedNetwork, (int)_allowedNetwork);
				}
			}

			return _allowedNetwork;
		}
		set {
			_allowedNetwork = value;
			PlayerPrefs.SetInt(PlayerPrefsAllowedNetwork, (int)_allowedNetwork);
		}
	}

	public static bool CheckNetworkAllowed() {
		// Relies on the enum order None < Data < Wifi: with Wifi allowed and the device on Data, 1
		// >= 2 is false; with None allowed, any state passes.
		return (int)internetReachability >= (int)allowedNetwork;
	}



	protected virtual bool ValidateDate(DateTime dt) {
		double jd = Date.CalcJDDateFromDate(dt);

		// Any target found, in either the focus chain or the selection chain, rejects the date.
		Element.Target unavailableJDTarget = FindUnavailableJDateTarget(jd);
		if(unavailableJDTarget != null) {
			return false;
		}

		return true;
	}

	protected Element.Target FindUnavailableJDateTarget(double jd) {
		Element.Target foundUnavailableTarget = FindUnavailableJDateTargetInHierarchy(jd, view.target.focus);
		if(foundUnavailableTarget != null) { return foundUnavailableTarget; }

		foundUnavailableTarget = FindUnavailableJDateTargetInHierarchy(jd, view.pointerEvents.GetElementSel());
		if(foundUnavailableTarget != null) { return foundUnavailableTarget; }

		return null;
	}

	protected Element.Target FindUnavailableJDateTargetInHierarchy(double jd, Element.Target target) {
		// Climbs parent by parent until there is no target or a target of type None; the first
		// body whose IsJDAllowed fails returns its own target.
		while(target != null && target.GetTypeValue() != Element.Target.Type.None) {
			Element targetElement = target.GetElementOrCreatedGroupKeyElement();
			if(targetElement != null) {
				Body body = targetElement.body;
				if(body != null && !body.IsJDAllowed(jd)) { return body.selfTarget; }
			}
			target = target.GetParent();
		}
		return null;
	}
}
}
