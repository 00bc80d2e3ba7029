// The host's part that every edition shares: a local server for what the code asks for over the network, and the
// prefabs that the project's Resources folders would hold, wired as the prefabs would be.
using System.IO;
using UnityEngine;

namespace Player
{
	public static class Host
	{
		// the TLE list that CalcTLEUpdater's prefab downloads (the address its comment names), served by LocalServer
		public const string TLEUrl = "http://www.celestrak.com/NORAD/elements/active.txt";

		public static void Start()
		{
			LocalServer.Start(Path.Combine(Application.dataPath, "WebData"));
			Resources.RegisterPrefab("CalcTLEUpdater", () =>
			{
				GameObject go = new GameObject("CalcTLEUpdater");
				// CalcTLEUpdater requires its ISS updater beside it: both read the same list
				go.AddComponent<DrariFen.CalcTLEUpdater>().downloadFromUrl = TLEUrl;
				go.GetComponent<DrariFen.CalcTLEUpdaterISS>().downloadFromUrl = TLEUrl;
				return go;
			});
			// the body texture bundles that ship in StreamingAssets, by file name (platform_body_resolution.bundle);
			// as the prefab's serialized list, each with its texture lists made
			Resources.RegisterPrefab("BodyBundleLoader", () =>
			{
				GameObject go = new GameObject("BodyBundleLoader");
				BodyBundleLoader loader = go.AddComponent<BodyBundleLoader>();
				foreach (string file in Directory.GetFiles(Path.Combine(Application.streamingAssetsPath, "Bodies"), "*.bundle"))
				{
					BodyBundleLoader.BodyBundleSource source = new BodyBundleLoader.BodyBundleSource("Bodies/" + Path.GetFileName(file),
						new FileInfo(file).Length, BundleLoader.BundleSource.Source.StreamingAssets);
					source.textures = new BodyBundleLoader.BodyTextures();
					loader.bundleSources.Add(source);
				}
				return go;
			});
		}
	}
}
