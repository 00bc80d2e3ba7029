/*
 * Builds and maintains the child mesh objects that render one planet-structure layer, either as a
 * full cube-sphere or as a half cube-sphere with a cut face. CreateMesh picks a set of per-LOD
 * cube-side meshes from CubeSphereSource.A. It then spawns one child GameObject per side with a
 * MeshFilter and MeshRenderer, assigns materials, and calls SetLOD, which swaps the shared meshes
 * on those children. OnDisable and OnDestroy destroy the children, and OnEnable rebuilds them from
 * the remembered layer and mesh type, so the children exist only while the component is enabled.
 */
using System;
using static DrariFen.PlanetStructure;
using DG.Tweening;
using UnityEngine;

namespace DrariFen.ViewAddons.PlanetStructure
{
	public class PlanetStructureLayerModel : MonoBehaviour
	{
		public enum MeshType
		{
			None,
			SingleSphere,
			HalfSphereA,
			HalfSphereB
		}

		[NonSerialized] public PlanetStructureLayer layer;

		/// <summary>
		/// Keeps its last value after ClearMesh, which lets OnEnable rebuild the same kind of mesh;
		/// None means CreateMesh has never run.
		/// </summary>
		MeshType meshType;
		bool meshCreated;

		GameObject[] sides;

		CubeMeshSides[] meshLodSides;

		/// <summary>
		/// Current index into meshLodSides; it starts at -1, and SetLOD clamps its argument to 0 or
		/// above, so the first SetLOD call always counts as a change.
		/// </summary>
		int lod = -1;

		protected virtual void OnEnable()
		{
			if (layer != null && meshType != MeshType.None)
			{
				CreateMesh(layer, meshType);
			}
		}

		protected virtual void OnDisable()
		{
			ClearMesh();
		}

		protected virtual void OnDestroy()
		{
			ClearMesh();
		}

		public void CreateMesh(PlanetStructureLayer _layer, MeshType _meshType)
		{
			this.layer = _layer;
			// A repeat call with the same mesh type keeps the existing children and only rebinds
			// the layer; a different type tears everything down and rebuilds.
			if (meshCreated && meshType == _meshType) return;
			ClearMesh();
			meshType = _meshType;
			meshCreated = true;
			Material matSph;
			Material matCut;
			switch (meshType)
			{
				case MeshType.SingleSphere:
				{
					meshLodSides = CubeSphereSource.A.CubeSideMeshLODsNormalSame;
					break;
				}
				case MeshType.HalfSphereA:
				{
					meshLodSides = CubeSphereSource.A.CubeSideMeshHalf1LODs;
					break;
				}
				case MeshType.HalfSphereB:
				{
					meshLodSides = CubeSphereSource.A.CubeSideMeshHalf1LODs;
					break;
				}
			}
			
			// The child count follows the side count of the LOD 0 entry; the naming below covers
			// six sides for the full sphere and five for the half spheres.
			sides = new GameObject[meshLodSides[0].sides.Length];
			matSph = this.layer.layerData.materials.CreateMaterialSph();
			matCut = this.layer.layerData.materials.CreateMaterialCut();
			for (int n = 0; n < sides.Length; n++)
			{
				GameObject so = new GameObject();
				so.transform.SetParent(transform, false);
				so.gameObject.layer = gameObject.layer;
				switch (meshType)
				{
					case MeshType.SingleSphere:
						switch (n)
						{
							case 0: so.name = "Side" + n + "_Top"; break;
							case 1: so.name = "Side" + n + "_Left"; break;
							case 2: so.name = "Side" + n + "_Front"; break;
							case 3: so.name = "Side" + n + "_Right"; break;
							case 4: so.name = "Side" + n + "_Bottom"; break;
							case 5: so.name = "Side" + n + "_Back"; break;
						}
						break;
					case MeshType.HalfSphereA:
					case MeshType.HalfSphereB:
						switch (n)
						{
							case 0: so.name = "Side" + (meshType == MeshType.HalfSphereA ? "A" : "B") + n + "_Top"; break;
							case 1: so.name = "Side" + (meshType == MeshType.HalfSphereA ? "A" : "B") + n + "_Bottom"; break;
							case 2: so.name = "Side" + (meshType == MeshType.HalfSphereA ? "A" : "B") + n + "_" + (meshType == MeshType.HalfSphereB ? "Left" : "Right"); break;
							case 3: so.name = "Side" + (meshType == MeshType.HalfSphereA ? "A" : "B") + n + "_" + (meshType == MeshType.HalfSphereB ? "Front" : "Back"); break;
							case 4: so.name = "Side" + (meshType == MeshType.HalfSphereA ? "A" : "B") + n + "_Cut"; break;
						}
						break;
				}
				so.AddComponent<MeshFilter>();
				so.AddComponent<MeshRenderer>();
				Renderer r = so.GetComponent<Renderer>();
				// On half spheres, side index 4 is the flat cut face and gets the cut material
				// before any ground-layer choice is considered.
				if ((meshType == MeshType.HalfSphereA || meshType == MeshType.HalfSphereB) && n == 4)
				{
					r.sharedMaterial = matCut;
				}
				else if (this.layer.groundLayer)
				{
					// For the ground layer, sides reuse the planet model's own materials through a
					// fixed mapping: side 0 to material 0, 1 to 4, 2 to 3 and 3 to 5.
					int mp = -1;
					if (n == 0) mp = 0;
					else if (n == 1) mp = 4;
					else if (n == 2) mp = 3;
					else if (n == 3) mp = 5;
					r.sharedMaterial = this.layer.structureModel.bodyFrom.modelPlanet.materials[mp];
					r.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
				}
				else
				{
					r.sharedMaterial = matSph;
				}
				sides[n] = so;
			}
			// ClearMesh has reset lod to 0, so whenever the clamped value is above 0 this counts
			// as a change and assigns meshes to the new children.
			SetLOD(3);
		}

		void ClearMesh()
		{
			meshCreated = false;
			if (sides != null)
			{
				for (int n = 0; n < sides.Length; n++)
				{
					if (sides[n] != null)
					{
						DestroyImmediate(sides[n]);
					}
					sides[n] = null;
				}
			}
			sides = null;
			// -2 clamps to 0; with sides already null, this only resets the stored lod and assigns
			// no meshes.
			SetLOD(-2);
		}

		public void SetLOD(int _lod)
		{
			if (_lod < 0) _lod = 0;
			if (_lod > CubeSphereSource.A.MaxLOD) _lod = CubeSphereSource.A.MaxLOD;
			// Meshes are swapped only when the clamped LOD actually changes, so repeated calls
			// with the same value do nothing.
			if (lod != _lod)
			{
				lod = _lod;
				UpdateLOD();
			}
		}

		void UpdateLOD()
		{
			if (lod < 0) lod = 0;
			if (lod > CubeSphereSource.A.MaxLOD) lod = CubeSphereSource.A.MaxLOD;
			if (sides != null)
			{
				// Loops over the side count of the chosen LOD entry and uses the same index into
				// sides.
				for (int n = 0; n < meshLodSides[lod].sides.Length; n++)
				{
					if (sides[n] != null)
					{
						sides[n].GetComponent<MeshFilter>().sharedMesh = meshLodSides[lod].sides[n];
					}
				}
			}
		}

		public void SetLayer(int layer)
		{
			gameObject.layer = layer;
			if (sides != null)
			{
				for (int n = 0; n < sides.Length; n++)
				{
					if (sides[n] != null)
					{
						sides[n].layer = layer;
					}
				}
			}
		}
	}
}
