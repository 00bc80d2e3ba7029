/*
 * Loads an asset bundle for one SolarBundles.Prefab, instantiates its first GameObject under this
 * object, and shows it in place of a set of fallback objects. A view owner calls AttachToView with
 * true, again as needed until the loader reports the item ready, then calls FinalizeView to match
 * active state and layers to the parent element's view group. AttachToView with false unloads the
 * bundle, destroys the instance and shows the fallbacks again. SolarBundles maps each prefab to a
 * relative bundle path and resolves it against streaming assets, persistent data or a remote base,
 * preferring local copies.
 */
using System.Collections.Generic;
using System.IO;
using com.kleberswf.lib.core;
using TurboEngine;
using UnityEngine;

namespace DrariFen
{
	public class SolarBundleExternal : MonoBehaviour
	{
		public SolarBundles.Prefab prefab;
		[System.NonSerialized]
		public GameObject prefabInstance;
		public List<ProjectSwitcher.Project> availableProjects;
		public GameObject[] asAlternativeTo;

		public bool availableOnlyUnlocked = true;

		/// <summary>
		/// Kept between calls so the load starts once and the same owner can later unload it.
		/// </summary>
		private CacheItem<AssetBundle> cacheItem;
		private bool attached = false;
		private Element parentElement;

		#region Availability

		private bool isAvailableChecked = false;
		private bool isAvailable = false;

		public bool IsAvailable()
		{
			// The first answer is cached, including false, so later changes to the project or to
			// local files are not picked up.
			if (isAvailableChecked)
			{
				return isAvailable;
			}

			isAvailableChecked = true;

			if (availableProjects == null || !availableProjects.Contains(Singleton<ProjectSwitcher>.Instance.project))
			{
				return false;
			}

			if (availableOnlyUnlocked)
			{
				isAvailable = true;
				if (!isAvailable)
				{
					return false;
				}
			}

			// Only bundles already present locally count as available; a bundle that exists only
			// remotely makes this false.
			isAvailable = SolarBundles.CheckIfLocalFileExists(prefab);

			return isAvailable;
		}

		#endregion

		#region view methods

		public void AttachToView(Element _parentElement, bool _attach)
		{
			if (!IsAvailable())
			{
				// Returns before the parent element is stored. FinalizeView also returns early for
				// unavailable bundles, so it never reads the unset field.
				gameObject.SetActive(false);
				return;
			}

			parentElement = _parentElement;

			if (_attach)
			{
				if (prefabInstance == null)
				{
					if (cacheItem == null)
					{
						// this is passed as the owner, matching the UnloadItem calls on detach and
						// in OnDestroy.
						cacheItem = AssetBundlesLoader.Instance.LoadItem(SolarBundles.GetPathCloudOrLocal(prefab), this);
					}
					// While the bundle is still loading nothing is instantiated; a later
					// AttachToView(..., true) call creates the instance once ready is set.
					if (cacheItem != null && cacheItem.ready)
					{
						prefabInstance = AssetBundlesSource.CreateFirstGameObject(cacheItem);
						// false keeps the prefab's local transform relative to this object instead
						// of preserving its world pose.
						prefabInstance.transform.SetParent(transform, false);
						prefabInstance.name = "Instance_" + prefab.ToString();
						ResetKnownShaders();
					}

					// Fallbacks are hidden as soon as loading starts, even before the instance
					// exists.
					if (asAlternativeTo != null)
					{
						foreach (var go in asAlternativeTo)
						{
							go.SetActive(false);
						}
					}
				}
			}
			else
			{
				if (cacheItem == null)
				{
					cacheItem = AssetBundlesLoader.Instance.GetItem(SolarBundles.GetPathCloudOrLocal(prefab), this);
				}
				if (cacheItem != null)
				{
					// Releases this component's hold on the bundle; the reference is dropped right
					// after either way.
					AssetBundlesLoader.Instance.UnloadItem(SolarBundles.GetPathCloudOrLocal(prefab), this);
				}
				cacheItem = null;

				if (prefabInstance != null)
				{
					GameObject.DestroyImmediate(prefabInstance);
				}
				gameObject.SetActive(false);

				if (asAlternativeTo != null)
				{
					foreach (var go in asAlternativeTo)
					{
						go.SetActive(true);
					}
				}
			}

			// Set to true even when the instance is not yet created, which is why IsReady stays
			// false until loading finishes.
			attached = _attach;
		}

		public void FinalizeView()
		{
			if (!IsAvailable())
			{
				gameObject.SetActive(false);
				return;
			}

			// The parentElement stored by AttachToView must be non-null here. This object is
			// active exactly when that element has a view group.
			bool parentElementActive = parentElement.viewGroup != null;
			if (gameObject.activeSelf != parentElementActive)
			{
				gameObject.SetActive(parentElementActive);
			}

			if (prefabInstance != null && parentElement.viewGroup != null && prefabInstance.layer != parentElement.viewGroup.layer)
			{
				prefabInstance.layer = parentElement.viewGroup.layer;
				// Includes inactive children and this object's own transform, so every object in
				// the hierarchy ends up on the view group's layer. The check above compares only
				// the instance root's layer.
				var transforms = GetComponentsInChildren<Transform>(true);
				foreach (var transform in transforms)
				{
					transform.gameObject.layer = parentElement.viewGroup.layer;
				}
			}
		}

		private void OnDestroy()
		{
			if (cacheItem != null)
			{
				AssetBundlesLoader.Instance.UnloadItem(SolarBundles.GetPathCloudOrLocal(prefab), this);
			}
		}

		public float GetLoadedPercent()
		{
			if (prefabInstance != null)
			{
				return 1;
			}

			// Returns 1 once the instance exists, -1 when the loader has no item for this owner,
			// and otherwise the item's own progress value.
			var item = AssetBundlesLoader.Instance.GetItem(SolarBundles.GetPathCloudOrLocal(prefab), this);
			if (item == null)
			{
				return -1;
			}
			return item.GetProgress();
		}

		public bool IsLoadedAndAttached()
		{
			return (attached && prefabInstance != null);
		}

		public bool IsReady()
		{
			// True when nothing is requested, or when it is requested and already instantiated.
			return (!attached || IsLoadedAndAttached());
		}

		#endregion

		#region shaders

		public void ResetKnownShaders()
		{
			MeshRenderer[] meshRenderers = transform.GetComponentsInChildren<MeshRenderer>(true);
			foreach (var meshRenderer in meshRenderers)
			{
				foreach (var material in meshRenderer.materials)
				{
					// Looks up a shader with the same name in the running build and swaps it in
					// when found. When Shader.Find returns null the material keeps its shader.
					var shaderReplacement = Shader.Find(material.shader.name);
					if (shaderReplacement != null)
					{
						material.shader = shaderReplacement;
					}
				}
			}
		}

		#endregion
	}

	#region SolarBundles

	public static class SolarBundles
	{
		public enum Prefab
		{
			ISS,
			HST,
			CuriosityRover,
			ApolloLander,
			EarthTerrain1Foliage_250m,
			EarthTerrain1Foliage_1000m,
			MarsTerrainGaleLevel1,
			MarsTerrainGaleLevel7,
			MoonTerrainApollo11_512m,
			MoonTerrainApollo11_30km,
			SkyboxMilkyWayNASA
		}
	
		public const string Path_ISS = @"Models/iss_mac.bundle";
		public const string Path_HST = @"Models/hst_mac.bundle";
		public const string Path_CuriosityRover = @"Models/curiosityrover_mac.bundle";
		public const string Path_ApolloLander = @"Models/apollolander_mac.bundle";
		public const string Path_EarthTerrain1Foliage_250m = @"Terrains/earthterrain1foliage_250m_mac.bundle";
		public const string Path_EarthTerrain1Foliage_1000m = @"Terrains/earthterrain1foliage_1000m_mac.bundle";
		public const string Path_MarsTerrainGaleLevel1 = @"Terrains/marsterraingalelevel1_mac.bundle";
		public const string Path_MarsTerrainGaleLevel7 = @"Terrains/marsterraingalelevel7_mac.bundle";
		public const string Path_MoonTerrainApollo11_512m = @"Terrains/moonterrainapollo11_512m_mac.bundle";
		public const string Path_MoonTerrainApollo11_30km = @"Terrains/moonterrainapollo11_30km_mac.bundle";
		public const string Path_SkyboxMilkyWayNASA = @"Skybox/skyboxmilkywaynasa_mac.bundle";

		public static string GetPathLocal(Prefab prefab)
		{
			switch (prefab)
			{
				case Prefab.ISS:
					return Path_ISS;
				case Prefab.HST:
					return Path_HST;
				case Prefab.CuriosityRover:
					return Path_CuriosityRover;
				case Prefab.ApolloLander:
					return Path_ApolloLander;
				case Prefab.EarthTerrain1Foliage_250m:
					return Path_EarthTerrain1Foliage_250m;
				case Prefab.EarthTerrain1Foliage_1000m:
					return Path_EarthTerrain1Foliage_1000m;
				case Prefab.MarsTerrainGaleLevel1:
					return Path_MarsTerrainGaleLevel1;
				case Prefab.MarsTerrainGaleLevel7:
					return Path_MarsTerrainGaleLevel7;
				case Prefab.MoonTerrainApollo11_512m:
					return Path_MoonTerrainApollo11_512m;
				case Prefab.MoonTerrainApollo11_30km:
					return Path_MoonTerrainApollo11_30km;
				case Prefab.SkyboxMilkyWayNASA:
					return Path_SkyboxMilkyWayNASA;
				default:
					// Values outside the listed cases are logged and return null.
					Debug.LogError("SolarBundles Error - Trying to Get Path of Unknown Prefab[" + prefab.ToString() + "]");
					return null;
			}
		}

		private const string CloudURLBase = @"https://cdn.orbitviewer.example";
		private const string CloudURLPath = @"";
		public const string CloudURL = CloudURLBase + CloudURLPath;
		public const string HomepageURLBase = @"https://www.skyviewer.example";
		private const string HomepageURLPath = @"";
		public const string HomepageURL = HomepageURLBase + HomepageURLPath;
		private const string PostFix = @"_mac.bundle";

		public enum Source
		{
			Cloud, Homepage, StreamingAssets, PersistentData
		}
		public static string GetPath(string pathLocal, Source source)
		{
			string sourceBase = "";
			switch (source)
			{
				case Source.Cloud:
					sourceBase = CloudURL;
					break;
				case Source.Homepage:
					sourceBase = HomepageURL;
					break;
				case Source.StreamingAssets:
					sourceBase = Application.streamingAssetsPath;
					break;
				case Source.PersistentData:
					sourceBase = Application.persistentDataPath;
					break;
			}

			// An unmatched source is only logged; the path is still built from an empty base.
			if (string.IsNullOrEmpty(sourceBase))
			{
				Debug.LogError("error while trying to acquire source path for asset : pathLocal[" + pathLocal + "] source[" + source + "]");
			}

			// pathLocal must be non-empty because its first character is read. A missing leading
			// slash is added, so "Models/a.bundle" with base B becomes B + "/Models/a.bundle".
			if (pathLocal[0] != '/')
			{
				pathLocal = '/' + pathLocal;
			}
			return sourceBase + pathLocal;
		}
		public static string GetPath(Prefab prefab, Source source)
		{
			return GetPath(GetPathLocal(prefab), source);
		}
		public static string GetPathFromURL(string url, Source source)
		{
			return GetPath(GetLocalPathFromURL(url), source);
		}

		public static string GetPathCloudOrLocal(Prefab prefab)
		{
			string localPath = GetPathLocal(prefab);
			string pathStreamingAssets = GetPath(localPath, Source.StreamingAssets);
			string pathPersistentDataPath = GetPath(localPath, Source.PersistentData);
			// The order is streaming assets (checked through the BetterStreamingAssets relative
			// lookup and as a plain file), then persistent data, then the remote base. The remote
			// path is returned without checking that it exists.
			if (BetterStreamingAssets.FileExists(localPath) || File.Exists(pathStreamingAssets))
			{
				return pathStreamingAssets;
			}
			else if (File.Exists(pathPersistentDataPath))
			{
				return pathPersistentDataPath;
			}
			else
			{
				return GetPath(localPath, Source.Cloud);
			}
		}

		public static bool CheckIfLocalFileExists(Prefab prefab)
		{
			string localPath = GetPathLocal(prefab);
			return CheckIfLocalFileExistsFromLocalPath(localPath);
		}
		public static bool CheckIfLocalFileExistsFromURL(string url)
		{
			string localPath = GetLocalPathFromURL(url);
			return CheckIfLocalFileExistsFromLocalPath(localPath);
		}
		private static bool CheckIfLocalFileExistsFromLocalPath(string localPath)
		{
			// Same order as GetPathCloudOrLocal, without the remote fallback.
			if (BetterStreamingAssets.FileExists(localPath))
			{
				return true;
			}
			if (File.Exists(GetPath(localPath, Source.StreamingAssets)))
			{
				return true;
			}
			if (File.Exists(GetPath(localPath, Source.PersistentData)))
			{
				return true;
			}
			return false;
		}

		public static string GetLocalPathFromURL(string url)
		{
			string localPath = url;
			// Bases are tried in a fixed order and the first one found wins. The text after its
			// first occurrence is kept; it usually starts with a slash, which GetPath leaves as
			// is.
			if (localPath.Contains(CloudURL))
			{
				localPath = localPath.Substring(localPath.IndexOf(CloudURL) + CloudURL.Length);
			}
			else if (localPath.Contains(HomepageURL))
			{
				localPath = localPath.Substring(localPath.IndexOf(HomepageURL) + HomepageURL.Length);
			}
			else if (localPath.Contains(Application.streamingAssetsPath))
			{
				localPath = localPath.Substring(localPath.IndexOf(Application.streamingAssetsPath) + Application.streamingAssetsPath.Length);
			}
			else if (localPath.Contains(Application.persistentDataPath))
			{
				localPath = localPath.Substring(localPath.IndexOf(Application.persistentDataPath) + Application.persistentDataPath.Length);
			}
			else
			{
				// A URL that matches no base is logged and returned unchanged.
				Debug.LogError("could not retrieve local path of asset bundle from url[" + url + "]");
			}
			return localPath;
		}
	}

	#endregion
}
