/*
 * Drives the texture and asset-bundle loaders frame by frame with PlayerLoop, polling each
 * returned cache item's flags until it finishes. A texture URL is read from StreamingAssets when
 * the file ships there, and is otherwise fetched from a local server started on the WebData
 * folder. A local bundle yields the prefab registered for it, while a cloud bundle waits for the
 * load prompt and ReloadPending. The body test loads a body's textures again when the quality
 * setting changes.
 */
using System;
using System.IO;
using DrariFen;
using TurboEngine;
using UnityEngine;
using Xunit;

// Textures and asset bundles loaded by the project's loaders, from StreamingAssets or from the local web server.
public class LoaderTests : SceneTest
{
	private const string Textures = "https://www.skyviewer.example/resources/Textures/";

	private static string WebData => Path.Combine(Application.dataPath, "WebData");

	private static void RunUntil(Func<bool> done)
	{
		// The loop stops at the first finished check or after 300 frames; the assert below checks
		// again, so a stuck load fails the test instead of hanging it.
		for (int i = 0; i < 300 && !done(); i++) PlayerLoop.Frame();
		Assert.True(done(), "not finished in 300 frames");
	}

	[Fact]
	public void TextureInStreamingAssetsIsReadThereAndNotDownloaded()
	{
		CacheItem<Texture2D> item = TexturesLoader.Instance.LoadItem(Textures + "messier_1-64.jpg", this);
		RunUntil(() => item.ready);

		Assert.Equal(512, item.item.width);
		Assert.Equal("messier_1-64.jpg", item.item.name);
		// Nothing is written under persistentDataPath, which shows the file was read from
		// StreamingAssets.
		Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "resources/Textures/messier_1-64.jpg")));
	}

	[Fact]
	public void TexturesQueueDownloadsFromTheServerAndKeepsTheFile()
	{
		LocalServer.Start(WebData);
		var queue = new TexturesQueue(Textures + "messier_65-110.jpg");
		Assert.False(queue.IsCached());

		Assert.True(queue.LoadIfNotCached());
		RunUntil(() => queue.ready);

		Assert.Equal(100f, queue.GetProgressBasedOnCount());
		Assert.Equal(256, queue.cacheItems[0].item.height);
		Assert.True(queue.IsCached());
		// A new queue for the same URL finds the saved file, so LoadIfNotCached returns false.
		Assert.False(new TexturesQueue(Textures + "messier_65-110.jpg").LoadIfNotCached());
	}

	[Fact]
	public void MissingTextureOnTheServerIsAnHttpError()
	{
		LocalServer.Start(WebData);
		CacheItem<Texture2D> failed = null;
		TexturesLoader.Instance.onLoadError = item => failed = item;
		CacheItem<Texture2D> missing = TexturesLoader.Instance.LoadItem(Textures + "nothing-here.jpg", this);
		// The loop polls loading, not ready, because this item is expected to fail.
		RunUntil(() => !missing.loading);

		Assert.Same(missing, failed);
		Assert.True(TexturesLoader.Instance.isHttpError);
		Assert.Contains("404", TexturesLoader.Instance.error);
	}

	[Fact]
	public void LocalModelBundleMakesItsPrefabAndUnloadsWithItsLastCaller()
	{
		AssetBundle.RegisterPrefab("iss", () => new GameObject("ISS").AddComponent<BoxCollider>().gameObject);
		string path = SolarBundles.GetPathCloudOrLocal(SolarBundles.Prefab.ISS);
		Assert.StartsWith(Application.streamingAssetsPath, path);

		CacheItem<AssetBundle> item = AssetBundlesLoader.Instance.LoadItem(path, this);
		RunUntil(() => item.ready);
		GameObject model = AssetBundlesSource.CreateFirstGameObject(item);
		Assert.NotNull(model.GetComponent<BoxCollider>());

		AssetBundlesLoader.Instance.UnloadItem(path, this);
		// After its caller unloads the bundle, the cache entry is gone and the bundle object
		// compares equal to null.
		Assert.Null(AssetBundlesLoader.Instance.GetItem(path));
		Assert.True(item.item == null);
	}

	[Fact]
	public void CloudModelBundleWaitsForThePromptThenDownloads()
	{
		LocalServer.Start(WebData);
		string url = SolarBundles.GetPathCloudOrLocal(SolarBundles.Prefab.HST);
		Assert.Equal(SolarBundles.CloudURL + "/Models/hst_mac.bundle", url);

		bool allowed = false;
		AssetBundlesLoader.Instance.onLoadPrompt += () => allowed;
		CacheItem<AssetBundle> item = AssetBundlesLoader.Instance.LoadItem(url, this);
		// The prompt returns false, so after five frames the item has neither started loading nor
		// become ready.
		PlayerLoop.Frames(5);
		Assert.False(item.ready || item.loading);

		allowed = true;
		AssetBundlesLoader.Instance.ReloadPending();
		RunUntil(() => item.ready);
		Assert.Equal(new[] { "hst.prefab" }, item.item.GetAllAssetNames());
		Assert.Equal(1f, AssetBundlesLoader.Instance.GetProgress());
	}
}

public class BodyBundleTests : SceneTest
{
	[Fact]
	public void BodyTexturesFollowTheTextureQuality()
	{
		// manual quality: Mid (256) and then Min (128); Max stays locked while the quality is not bought
		Player.Host.Start();
		TextureQuality quality = com.kleberswf.lib.core.Singleton<TextureQuality>.Instance;
		quality.auto.v = false;
		quality.type.v = TextureQuality.Type.Mid;
		BodyBundleLoader.BodyBundleAuto earth = com.kleberswf.lib.core.Singleton<BodyBundleLoader>.Instance.GetBodyBundleAuto("earth");
		int loads = 0;
		// Each finished load calls back and raises loads, which the waits below count.
		earth.Load(this, () => loads++);
		for (int i = 0; i < 300 && loads == 0; i++) PlayerLoop.Frame();
		Assert.Equal(256, earth.GetTex6(BodyBundleLoader.Tex6.Type.Diffuse)[0].width);

		quality.type.v = TextureQuality.Type.Min;
		// Switching the quality to Min starts a reload, and the loop waits for loads to go from 1
		// to 2.
		for (int i = 0; i < 300 && loads == 1; i++) PlayerLoop.Frame();
		Assert.Equal(128, earth.GetTex6(BodyBundleLoader.Tex6.Type.Diffuse)[0].width);
	}
}
