/*
 * Turns a body's layer data into a stack of nested PlanetStructureLayer children and keeps them
 * aligned, lit and on the same LOD as the planet model they overlay. SetFromBody rebuilds the
 * layer list only when the body changes. It gives each layer its cumulative weight, its mesh kind
 * and the opening rotation and translation order used by its tweens, then restarts those tweens.
 * UpdateFromPlanetModel copies the planet model's transform and render layer, sets up the
 * reflection probe and two private lights, and forwards the render layer and LOD to every layer.
 * Layer objects are recycled through a pool instead of being destroyed.
 */
using System;
using System.Collections.Generic;
using static DrariFen.PlanetStructure;
using DrariFen.ViewAddons.PlanetStructure;
using UnityEngine;

namespace DrariFen.ViewAddons.PlanetStructure
{
	public class PlanetStructureModel : MonoBehaviour
	{
		List<Layer> layersData = new List<Layer>();

		public ReflectionProbe reflection;

		public Light lightFront;
		public Light lightBack;

		List<PlanetStructureLayer> layers = new List<PlanetStructureLayer>();
		Stack<PlanetStructureLayer> layersPool = new Stack<PlanetStructureLayer>();
		
		[NonSerialized] public Body bodyFrom;

		public void SetFromBody(Body _bodyFrom, BodyLayers _layersData)
		{
			// Same body: the layer data is not read again, and the existing layers just replay
			// their animations.
			if (bodyFrom == _bodyFrom)
			{
				TweenRestart();
				return;
			}

			bodyFrom = _bodyFrom;

			layersData.Clear();
			// Walks the source list backwards and drops entries whose weight is zero or below, so
			// the last source entry becomes index 0 here.
			for (int i = _layersData.layers.Count - 1; i >= 0; i--)
			{
				if (_layersData.layers[i].weight > 0)
				{
					layersData.Add(_layersData.layers[i]);
				}
			}

			ClearLayers();
			float sum = 0;
			for (int i = 0; i < layersData.Count; i++)
			{
				Layer layerData = layersData[i];
				// Running total of weights, so each layer gets its own weight plus all earlier
				// ones; weights 2, 3 and 5 give 2, 5 and 10.
				sum += layerData.weight;
				PlanetStructureLayer layer = AddLayer();
				layer.name = "Layer_" + layerData.type;
				// The first layer is a full sphere, middle layers are two half spheres and the
				// last is a single half sphere flagged as last; with only one layer, it is a full
				// sphere and is also flagged last.
				layer.SetData(this, layerData, sum, i == 0 ? PlanetStructureLayer.MeshType.SingleFullSphere : i < layersData.Count - 1 ? PlanetStructureLayer.MeshType.TwoHalfSpheres : PlanetStructureLayer.MeshType.SingleHalfSphere, i == layersData.Count - 1);
			}
			

			// moving layers
			int numOrLayersMoving = 1;
			// Excludes the first layer, counted as moving, and the final layer; five layers leave
			// three that get an opening rotation.
			int numOfLayersVisible = layers.Count - numOrLayersMoving - 1;
			float layersOpenFrom = 90f;
			float layersOpenMove = -90f;

			// With fewer than three layers, no opening rotation or translation order is assigned.
			if (numOfLayersVisible > 0)
			{
				if (numOfLayersVisible == 1)
				{
					layersOpenFrom = 45f;
					layersOpenMove = -45f;
				}

				if (Mathf.Abs(bodyFrom.calc.axialTilt) > 45f)
				{
					layersOpenFrom *= -1;
					layersOpenMove *= -1;
				}
				
				for (int l = 0; l < numOfLayersVisible; l++)
				{
					// Spreads rotations evenly from layersOpenFrom toward layersOpenFrom +
					// layersOpenMove without reaching the end; three visible layers at 90/-90 get
					// 90, 60 and 30 degrees, and the last of them gets queue 0.
					float p = l == 0 ? 0f : (float)l / numOfLayersVisible;
					layers[(numOrLayersMoving) + l].openRotationQueue = (numOfLayersVisible - 1) - l;
					layers[(numOrLayersMoving) + l].openRotationFinal = Mathf.Lerp(layersOpenFrom, layersOpenFrom + layersOpenMove, p);
				}
				for (int i = 0; i < layers.Count; i++)
				{
					// Translation order runs across all layers: the first gets Count - 1 and the
					// last gets 0.
					layers[i].openTranslationQueue = (layers.Count - 1) - i;
				}
			}
			TweenRestart();
		}

		public void UpdateFromPlanetModel(ModelPlanet modelPlanet, ViewGroup viewGroup)
		{
			// The whole structure is hidden when the planet model is inactive or no view group is
			// given, and nothing else is updated then.
			gameObject.SetActive(modelPlanet.gameObject.activeSelf && viewGroup != null);
			if (!gameObject.activeInHierarchy) return;

			transform.localPosition = modelPlanet.transform.localPosition;
			transform.localRotation = modelPlanet.transform.localRotation;
			transform.localScale = modelPlanet.transform.localScale;
			gameObject.layer = modelPlanet.gameObject.layer;
			// Includes inactive children, such as pooled layers, so every descendant renders on
			// the planet model's layer.
			Transform[] childTransforms = GetComponentsInChildren<Transform>(true);
			for (int i = 0; i < childTransforms.Length; i++)
			{
				childTransforms[i].gameObject.layer = gameObject.layer;
			}

			reflection.cullingMask = 1 << gameObject.layer;
			lightFront.gameObject.SetActive(false);
			lightBack.gameObject.SetActive(false);

			{
				Transform mainLightTransform = lightFront.transform;
				// The front light sits 5 units out on the diagonal between local X and Z and aims
				// at the centre.
				Vector3 local1 = new Vector3(1, 0, 1).normalized;
				mainLightTransform.localPosition = local1 * 5f;
				lightFront.transform.localRotation = Quaternion.LookRotation(
					-lightFront.transform.localPosition
					, Vector3.up);

				// parallel by this light
				Light overlightLight = viewGroup.lights.Count > 0 ? viewGroup.lights[0] : null; // first is closest
				// The front light is switched on and becomes the reference only when the nearest
				// group has no usable first light, or when that light points more than 70 degrees
				// away from the front light; otherwise the group's light stays the reference.
				if (overlightLight == null || !overlightLight.gameObject.activeSelf || Vector3.Angle(lightFront.transform.rotation * Vector3.forward, overlightLight.transform.rotation * Vector3.forward) > 70f)
				{
					lightFront.gameObject.SetActive(true);
					lightFront.gameObject.layer = gameObject.layer;
					lightFront.cullingMask = 1 << gameObject.layer;
					overlightLight = lightFront;
				}

				// The back light faces opposite the reference light and is placed 5 units behind
				// along its own facing, so it shines toward the centre.
				lightBack.transform.rotation = Quaternion.LookRotation(overlightLight.transform.rotation * Vector3.back, Vector3.up);
				lightBack.transform.localPosition = lightBack.transform.localRotation * Vector3.back * 5f;

				// parallel by this light
				if (overlightLight == null || !overlightLight.gameObject.activeSelf || Vector3.Angle(lightBack.transform.rotation * Vector3.forward, overlightLight.transform.rotation * Vector3.forward) > 70f)
				{
					// Facing directly away from the reference, the back light is about 180 degrees
					// off it, so this branch switches it on and limits it to this object's layer.
					lightBack.gameObject.SetActive(true);
					lightBack.gameObject.layer = gameObject.layer;
					lightBack.cullingMask = 1 << gameObject.layer;
				}
			}

			// Layers get the render layer first and then the planet model's LOD, so each keeps
			// matching the model it overlays.
			foreach (PlanetStructureLayer layer in layers)
			{
				layer.SetLayer(gameObject.layer);
			}
			foreach (PlanetStructureLayer layer in layers)
			{
				layer.SetLOD(modelPlanet.lod);
			}
		}

		PlanetStructureLayer AddLayer()
		{
			// Pooled layers are reused before new GameObjects are made; moving the layer to the
			// last sibling keeps hierarchy order equal to list order.
			PlanetStructureLayer layer = layersPool.Count > 0 ? layersPool.Pop() : CreateLayer();
			layers.Add(layer);
			layer.gameObject.SetActive(true);
			layer.transform.SetAsLastSibling();
			return layer;
		}

		PlanetStructureLayer CreateLayer()
		{
			PlanetStructureLayer layer = new GameObject().AddComponent<PlanetStructureLayer>();
			layer.transform.SetParent(transform, false);
			return layer;
		}

		void ClearLayers()
		{
			foreach (PlanetStructureLayer layer in layers)
			{
				// Pooled layers are renamed and deactivated but stay parented here, ready for
				// AddLayer.
				layer.name = "PoolLayer";
				layer.gameObject.SetActive(false);
				layersPool.Push(layer);
			}
			layers.Clear();
		}

		public void TweenRestart()
		{
			foreach (PlanetStructureLayer layer in layers)
			{
				layer.TweenRestart();
			}
		}

		public void TweenStop(bool complete)
		{
			foreach (PlanetStructureLayer layer in layers)
			{
				layer.TweenStop(complete);
			}
		}
	}
}
