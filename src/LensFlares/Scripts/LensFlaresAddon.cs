/*
 * Keeps a pool of LensFlare instances in step with the light sources of the nearest non-proxy view
 * group and feeds the visible ones to a ProFlareBatch. AfterLightsReady, hooked to the view
 * update, assigns one flare per lit source, retires surplus flares, finalizes the rest and
 * switches the batch camera. LateUpdate refreshes the active flares on frames where that hook did
 * not run. Both check and set updateFrame, so flares are finalized at most once per frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.XR;
using UnityEngine.EventSystems;
using DrariFen.Stars;

namespace DrariFen.ViewAddons.LensFlares
{
	public class LensFlaresAddon : ViewAddon
	{
		public LensFlare flarePrefab;
		public Transform flareHolderMain;
		public Transform flareHolderOculus;
		public ProFlareBatch flareBatchMain;
		public ProFlareBatch flareBatchOculus;

		[System.NonSerialized] public ProFlareBatch flareBatch;
		
		public float flareScale = 1.0f;
		public float flareOpacity = 1.0f;

		public bool enableUIOcclusion = true;
		public const float UIOcclusionWeight = 0.65f;

		List<LensFlare> flares = new List<LensFlare>();

		/// <summary>
		/// Reference scale that each flare uses to convert positions and radii into eye units.
		/// </summary>
		public MDist eyesScale = new MDist(1, View.Space.Unit);

		public const float FlareScaleBaseVRMult = 0.6f;

		/// <summary>
		/// Flares at indices below this count are in use; the rest of the list acts as the pool.
		/// </summary>
		int activeFlaresCount;
		int updateFrame = -1;

		protected override void Register()
		{
			base.Register();

			// Force main flare batch for panorama
			flareBatch = flareBatchMain;

			flareHolderMain.gameObject.SetActive(true);
			if (flareBatchOculus != null)
				flareBatchOculus.gameObject.SetActive(false);

			// Removing the handler before adding it keeps a repeated Register from subscribing
			// twice.
			view.onUpdateView_AfterLightsReady -= AfterLightsReady;
			view.onUpdateView_AfterLightsReady += AfterLightsReady;
		}

		protected override void Unregister()
		{
			base.Unregister();

			view.onUpdateView_AfterLightsReady -= AfterLightsReady;
			ClearFlares();
		}

		void LateUpdate()
		{
			int frameCount = Time.frameCount;
			if (updateFrame != frameCount)
			{
				updateFrame = frameCount;

				for (int i = 0; i < activeFlaresCount; i++)
				{
					flares[i].FinalizeFlare();
				}
			}
		}

		void AfterLightsReady()
		{
			int frameCount = Time.frameCount;
			if (updateFrame == frameCount) return;
			updateFrame = frameCount;

			if (view.groups.Count == 0)
			{
				ClearFlares();
				return;
			}

			ViewGroup viewGroup = null;
			// Proxy groups are skipped; if every group is a proxy, the flares are left as they
			// were.
			for (int g = 0; g < view.groupsSortedByDistance.Count; g++)
			{
				if (!view.groupsSortedByDistance[g].isProxy)
				{
					viewGroup = view.groupsSortedByDistance[g];
					break;
				}
			}
			if (viewGroup == null) return;

			int activeCount = 0;
			foreach (ViewGroup.LightSource lightSource in viewGroup.lightSources)
			{
				float lightIntensity = lightSource.intensityOnCamera;

				// When a proxy group is nearer, intensity comes from the nearest group's matching
				// source where one exists, while the chosen group's own intensity still decides
				// whether a flare is shown.
				if (viewGroup != view.groupsSortedByDistance[0])
				{
					ViewGroup.LightSource sourceFirst = view.groupsSortedByDistance[0].FindLightSourceByElement(lightSource.element);
					if (sourceFirst != null)
					{
						lightIntensity = sourceFirst.intensityOnCamera;
					}
				}

				if (lightSource != null && lightSource.intensityOnCamera > 0 && lightSource.element != null)
				{
					LensFlare flare = null;
					// Flares are reused by index, so the list only grows; a new flare is parented
					// here and given a reference back to this addon.
					if (flares.Count > activeCount)
					{
						flare = flares[activeCount];
					}
					else
					{
						flare = Instantiate(flarePrefab, transform);
						flare.transform.SetAsLastSibling();
						flare.control = this;
						flares.Add(flare);
					}

					flare.name = "Flare_" + lightSource.element.id;
					flare.lightSource = lightSource;
					flare.viewGroupNearest = viewGroup;
					flare.lightIntensity = lightIntensity;

					activeCount++;
				}
			}

			// Flares used last time but not now return to the pool and are removed from the batch.
			for (int i = activeCount; i < activeFlaresCount; i++)
			{
				LensFlare flare = flares[i];
				flare.name = "FlarePool";
				flare.gameObject.SetActive(false);
				flare.lightSource = null;
				flareBatch.RemoveFlare(flares[i].flare);
			}

			activeFlaresCount = activeCount;

			bool hasAnyActiveFlares = false;

			for (int i = 0; i < activeFlaresCount; i++)
			{
				flares[i].FinalizeFlare();
				// FinalizeFlare deactivates flares with no scale or intensity, so only active ones
				// are added to the batch.
				if (flares[i].gameObject.activeSelf)
				{
					flareBatch.AddFlare(flares[i].flare);
					hasAnyActiveFlares = true;
				}
			}

			flareBatch.gameObject.SetActive(hasAnyActiveFlares);
			// In XR, the batch's parent follows the centre-eye rotation; otherwise it stays
			// unrotated.
			flareBatch.transform.parent.rotation = XRSettings.enabled ? InputTracking.GetLocalRotation(XRNode.CenterEye) : Quaternion.identity;

			Camera gameCamera = viewGroup.camera;
			// The batch is switched to the chosen group's camera only when it has something to
			// draw and the camera has changed.
			if (hasAnyActiveFlares && flareBatch.GameCamera != gameCamera) flareBatch.SwitchCamera(gameCamera);
		}

		void ClearFlares()
		{
			// Applies the same release steps as the surplus loop in AfterLightsReady to every
			// active flare.
			for (int i = 0; i < activeFlaresCount; i++)
			{
				LensFlare flare = flares[i];
				flare.name = "FlarePool";
				flare.gameObject.SetActive(false);
				flare.lightSource = null;
				flareBatch.RemoveFlare(flares[i].flare);
			}

			if (flareBatch != null && flareBatch.gameObject != null)
			{
				flareBatch.gameObject.SetActive(false);
			}

			activeFlaresCount = 0;
		}
	}
}
