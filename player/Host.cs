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
		// the builder's choice: the first commit names no place for the audio and font bundles
		const string PathMusic = "Audio/Music", PathSFX = "Audio/SFX", PathFonts = "Fonts";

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
				foreach (string file in Bundles("Bodies"))
				{
					BodyBundleLoader.BodyBundleSource source = new BodyBundleLoader.BodyBundleSource("Bodies/" + Path.GetFileName(file),
						new FileInfo(file).Length, BundleLoader.BundleSource.Source.StreamingAssets);
					source.textures = new BodyBundleLoader.BodyTextures();
					loader.bundleSources.Add(source);
				}
				return go;
			});
			// the audio bundles (songs, sound effects) and the font bundles that ship in StreamingAssets, as the prefabs' lists
			Resources.RegisterPrefab("AudioBundleLoader", () =>
			{
				GameObject go = new GameObject("AudioBundleLoader");
				AudioBundleLoader loader = go.AddComponent<AudioBundleLoader>();
				foreach (string file in Bundles(PathMusic))
					loader.sourcesMusic.Add(new AudioBundleLoader.AudioBundleSource(PathMusic + "/" + Path.GetFileName(file),
						new FileInfo(file).Length, BundleLoader.BundleSource.Source.StreamingAssets));
				foreach (string file in Bundles(PathSFX))
					loader.sourcesSFX.Add(new AudioBundleLoader.AudioBundleSource(PathSFX + "/" + Path.GetFileName(file),
						new FileInfo(file).Length, BundleLoader.BundleSource.Source.StreamingAssets));
				return go;
			});
			Resources.RegisterPrefab("FontBundleLoader", () =>
			{
				GameObject go = new GameObject("FontBundleLoader");
				FontBundleLoader loader = go.AddComponent<FontBundleLoader>();
				foreach (string file in Bundles(PathFonts))
					loader.sources.Add(new FontBundleLoader.FontBundleSource(PathFonts + "/" + Path.GetFileName(file),
						new FileInfo(file).Length, BundleLoader.BundleSource.Source.StreamingAssets));
				return go;
			});
		}

		// the start of an engine edition: the host's part, the edition's scene, then the scene's EngineSwitcher wakes up and
		// activates the engine of ProjectSwitcher.project
		public static SolarSystemScene StartEngine(System.Func<SolarSystemScene> build)
		{
			Start();
			SolarSystemScene scene = build();
			SolarSystemScene.WakeEngineSwitcher(scene);
			return scene;
		}

		// the bundle files in a folder of StreamingAssets, in name order
		static string[] Bundles(string folder)
		{
			string path = Path.Combine(Application.streamingAssetsPath, folder);
			if (!Directory.Exists(path)) return new string[0];
			string[] files = Directory.GetFiles(path, "*.bundle");
			System.Array.Sort(files, System.StringComparer.Ordinal);
			return files;
		}
	}
}
