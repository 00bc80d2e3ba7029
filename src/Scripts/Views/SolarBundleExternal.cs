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

		private CacheItem<AssetBundle> cacheItem;
		private bool attached = false;
		private Element parentElement;

		#region Availability

		private bool isAvailableChecked = false;
		private bool isAvailable = false;

		public bool IsAvailable()
		{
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

			isAvailable = SolarBundles.CheckIfLocalFileExists(prefab);

			return isAvailable;
		}

		#endregion

		#region view methods

		public void AttachToView(Element _parentElement, bool _attach)
		{
			if (!IsAvailable())
			{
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
						cacheItem = AssetBundlesLoader.Instance.LoadItem(SolarBundles.GetPathCloudOrLocal(prefab), this);
					}
					if (cacheItem != null && cacheItem.ready)
					{
						prefabInstance = AssetBundlesSource.CreateFirstGameObject(cacheItem);
						prefabInstance.transform.SetParent(transform, false);
						prefabInstance.name = "Instance_" + prefab.ToString();
						ResetKnownShaders();
					}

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

			attached = _attach;
		}

		public void FinalizeView()
		{
			if (!IsAvailable())
			{
				gameObject.SetActive(false);
				return;
			}

			bool parentElementActive = parentElement.viewGroup != null;
			if (gameObject.activeSelf != parentElementActive)
			{
				gameObject.SetActive(parentElementActive);
			}

			if (prefabInstance != null && parentElement.viewGroup != null && prefabInstance.layer != parentElement.viewGroup.layer)
			{
				prefabInstance.layer = parentElement.viewGroup.layer;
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
}
