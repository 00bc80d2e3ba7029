/*
 * Drives a staged preload with the Step values. Start resets the loader bar and, if loadOnStart is
 * set, calls LoadData, which waits for the version check before starting the asset preloader.
 * LateUpdate then polls the asset preload and the async scene load.
 */
using UnityEngine;
using com.kleberswf.lib.core;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ControlPreloader : MonoBehaviour {

	public enum Step { None, LoadingStart, LoadingData, LoadingAssets, LoadingScene, Loaded }

	public string sceneName;
	AsyncOperation sceneAO;

	public LoaderBar loaderBar;
	public bool loadOnStart;
	public Step step = Step.None;

	void Start() {
		step = Step.LoadingStart;
		QualitySettings.GetQualityLevel();
		this.loaderBar.SetPercent(0, false);
		this.loaderBar.enableAutoIncrement = true;
		if(this.loadOnStart) LoadData();
	}

	public void LoadData() {
		step = Step.LoadingData;
		// While the version check has not run, LoadData passes itself as the callback, so it runs
		// again after the check and only then moves on to the unlock init and the assets.
		if(Singleton<DesktopVersionCheck>.Instance.status == DesktopVersionCheck.Status.None) {
			Singleton<DesktopVersionCheck>.Instance.LoadVersionFromWeb(LoadData);
		} else {
			Singleton<UnlockDesktop>.Instance.Init();
			LoadAssets();
		}
	}
	
	public void LoadAssets() {
		step = Step.LoadingAssets;
		Singleton<BundleLoader>.Instance.loadQueueManage = BundleLoader.LoadQueueManage.LoadNewOnFrame;
		Singleton<ControlSSS3AssetsPreloader>.Instance.Preload();
	}

	public void LoadScene() {
		step = Step.LoadingScene;
		Singleton<GeoLocationCheck>.Instance.Find();
		sceneAO = SceneManager.LoadSceneAsync(this.sceneName);
		// Activation is held back so the scene loads in the background until LateUpdate finds it
		// ready.
		sceneAO.allowSceneActivation = false;
	}
	
	void LateUpdate() {
		if(step != Step.LoadingAssets && step != Step.LoadingScene) return;

		float percentAssets = 0;
		float percentScene = 0;

		if(step == Step.LoadingAssets) {
			if(Singleton<ControlSSS3AssetsPreloader>.Instance.preloadFinished) LoadScene();
			else percentAssets = Singleton<ControlSSS3AssetsPreloader>.Instance.GetProgress (); 
		}
		
		if(step == Step.LoadingScene) {
			percentAssets = 1;
			// With activation held back, Unity stops async progress at 0.9, so 0.9 counts as fully
			// loaded.
			if(sceneAO.isDone || sceneAO.progress >= 0.9f) {
				step = Step.Loaded;
				percentScene = 1;
				Singleton<BundleLoader>.Instance.loadQueueManage = BundleLoader.LoadQueueManage.LoadNewOnFinishPrevious;
				sceneAO.allowSceneActivation = true;
			}
			else percentScene = Mathf.Clamp01(sceneAO.progress / 0.9f);
		}
		
		// Each phase fills half the bar. Assets at 0.6 give 0.3; during the scene load assets
		// count as 1, so scene progress 0.45 (0.5 after dividing by 0.9) gives 0.75.
		this.loaderBar.SetPercent(percentAssets*0.5f + percentScene*0.5f, true);
	}
}
