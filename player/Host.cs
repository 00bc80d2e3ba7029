// The host's part that every edition shares: a local server for what the code asks for over the network, and the
// prefabs that the project's Resources folders would hold, wired as the prefabs would be.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Player
{
	public static class Host
	{
		// the TLE list that CalcTLEUpdater's prefab downloads (the address its comment names), served by LocalServer
		public const string TLEUrl = "http://www.celestrak.com/NORAD/elements/active.txt";
		// the builder's choice: no code names a place for the audio and font bundles
		const string PathMusic = "Audio/Music", PathSFX = "Audio/SFX", PathFonts = "Fonts";

		public static void Start()
		{
			// The server comes up before the prefabs are registered, so the TLE list at TLEUrl can
			// already be fetched once a CalcTLEUpdater is made.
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
				go.AddComponent<BodyBundleLoader>().bundleSources.AddRange(Bundles("Bodies",
					(path, size, source) => new BodyBundleLoader.BodyBundleSource(path, size, source) { textures = new BodyBundleLoader.BodyTextures() }));
				return go;
			});
			// the audio bundles (songs, sound effects) and the font bundles that ship in StreamingAssets, as the prefabs' lists
			Resources.RegisterPrefab("AudioBundleLoader", () =>
			{
				GameObject go = new GameObject("AudioBundleLoader");
				AudioBundleLoader loader = go.AddComponent<AudioBundleLoader>();
				loader.sourcesMusic.AddRange(Bundles(PathMusic, (path, size, source) => new AudioBundleLoader.AudioBundleSource(path, size, source)));
				loader.sourcesSFX.AddRange(Bundles(PathSFX, (path, size, source) => new AudioBundleLoader.AudioBundleSource(path, size, source)));
				return go;
			});
			Resources.RegisterPrefab("FontBundleLoader", () =>
			{
				GameObject go = new GameObject("FontBundleLoader");
				go.AddComponent<FontBundleLoader>().sources.AddRange(Bundles(PathFonts, (path, size, source) => new FontBundleLoader.FontBundleSource(path, size, source)));
				return go;
			});
		}

		// the start of an engine edition: the host's part, the edition's scene, then the scene's EngineSwitcher wakes up and
		// activates the engine of ProjectSwitcher.project
		public static SolarSystemScene StartEngine(System.Func<SolarSystemScene> build)
		{
			// Order matters: the host's part, then the scene, and only then the switcher, whose
			// waking activates an engine that expects the scene to be complete.
			Start();
			SolarSystemScene scene = build();
			SolarSystemScene.WakeEngineSwitcher(scene);
			return scene;
		}

		// the bundle files in a folder of StreamingAssets, in name order, as the sources of a loader's list (their path there and size)
		static List<T> Bundles<T>(string folder, System.Func<string, long, BundleLoader.BundleSource.Source, T> source)
		{
			List<T> sources = new List<T>();
			string path = Path.Combine(Application.streamingAssetsPath, folder);
			// A folder absent from StreamingAssets gives an empty list, not an error, so that
			// loader starts with no sources.
			if (!Directory.Exists(path)) return sources;
			string[] files = Directory.GetFiles(path, "*.bundle");
			// Directory.GetFiles promises no order. Ordinal sorting makes the list the same on
			// every machine and culture, for example "B.bundle" before "a.bundle".
			System.Array.Sort(files, System.StringComparer.Ordinal);
			foreach (string file in files)
				sources.Add(source(folder + "/" + Path.GetFileName(file), new FileInfo(file).Length, BundleLoader.BundleSource.Source.StreamingAssets));
			return sources;
		}
	}
}
