using UnityEngine;
using com.kleberswf.lib.core;

// Preloads, before the scene loads, the lowest-resolution texture bundle of every body under the BundleLoader's
// preload caller: BodyBundleLoader hands those out (GetBodyBundlePreloaded) while a body's bundle of the chosen quality loads.
[Prefab("ControlSSS3AssetsPreloader", true)]
public class ControlSSS3AssetsPreloader : Singleton<ControlSSS3AssetsPreloader> {

	public bool preloadFinished;
	BundleLoader.LoaderQueue queue;

	public void Preload() {
		if(queue != null) return;

		queue = new BundleLoader.LoaderQueue(BundleLoader.Loader.PreloadID, OnPreloaded);
		foreach(BodyBundleLoader.BodyBundleSource source in Singleton<BodyBundleLoader>.Instance.bundleSources) {
			BodyBundleLoader.BodyBundleSource bundle = Singleton<BodyBundleLoader>.Instance.GetBodyBundle(source.baseName, 0, true);
			if(bundle != null) queue.Add(bundle.loader);
		}
		queue.Load();
		if(queue.IsFinished()) preloadFinished = true;
	}

	void OnPreloaded() {
		preloadFinished = true;
	}

	public float GetProgress() {
		if(queue == null) return 0;
		return queue.GetProgress();
	}
}
