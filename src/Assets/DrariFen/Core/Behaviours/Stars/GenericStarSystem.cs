/*
 * Builds and tears down star bodies for the stars of a StarsGroup. On first use, Init turns each
 * star system in the catalogue data into trees of StarNodeHierarchy nodes keyed by star ID, with
 * positions relative to the group, the tree root and the parent node. AddStar takes a pooled body
 * for each tree node, derives an elliptic orbit where the data allows, fills in missing radius and
 * orbit values across the tree and adds the bodies to the view. Stars without a tree get a single
 * body from the group's key-child data. RemoveStar returns the whole body subtree and its path
 * lines to the pools.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DrariFen.Stars {
	// Builds star bodies for the star systems of a StarsGroup, including companion stars with calculated
	// orbits, and keeps unused star bodies and path lines pooled for reuse.
	public class GenericStarSystem : MonoBehaviour {
		public StarsGroup starsGroup;
		public Body prefabStar;

		/// <summary>
		/// Parallel to starNodes and starHNodes: index i of all three lists describes the same
		/// body, so every add appends to all three and every removal removes the same index from
		/// all three. A star added without a hierarchy stores null in the other two lists.
		/// </summary>
		[System.NonSerialized]
		public List<Body>         stars           = new List<Body>();
		public List<StarsData.Node> starNodes     = new List<StarsData.Node>();
		public List<StarNodeHierarchy> starHNodes = new List<StarNodeHierarchy>();
		/// <summary>
		/// Holds only the root body of each star ID passed to AddStar; a repeated ID returns the
		/// stored body instead of building a second one.
		/// </summary>
		public Dictionary<int, Body> starIDs      = new Dictionary<int, Body>();
		
		private Stack<Body> starsPool           = new Stack<Body>();
		
		private Stack<PathLine> pathLinesPool = new Stack<PathLine>();
		
		/// <summary>
		/// One node per star in a tree built by CreateHierarchyNode: a data Base node's first
		/// (main) child shares the hNode, and its other children become child hNodes. Example: data
		/// Base{A, Base{B, C}} gives hNode A with child B, which in turn has child C.
		/// </summary>
		public class StarNodeHierarchy {
			public StarsData.Node node;
			public StarNodeHierarchy parent;
			public List<StarNodeHierarchy> childs = new List<StarNodeHierarchy>();

			/// <summary>
			/// Taken by UpdateStarNodePosition from the data node or the nearest ancestor reached
			/// through main-child links; stays -1 when none has one.
			/// </summary>
			public int starID     = -1;
			public float absMag;
			/// <summary>
			/// Offset from the parent hNode, or for a root the group key-child position; a child
			/// whose offset has zero size is dropped from the tree.
			/// </summary>
			public MSpace position             = new MSpace();
			public MSpace positionRelativeToStarsGroup = new MSpace();
			public MSpace positionRelativeToRootNode   = new MSpace();

			public Body starBody;
			
			/// <summary>
			/// Depth-first search of this subtree; the first match wins and null means not found.
			/// </summary>
			public StarNodeHierarchy FindHNode(StarsData.Node _node) {
				if (node == _node) return this;
				foreach (var child in childs) {
					var foundHNode = child.FindHNode(_node);
					if (foundHNode != null) return foundHNode; 
				}
				return null;
			}
			
			/// <summary>
			/// Matches on body id, not on reference.
			/// </summary>
			public StarNodeHierarchy FindHNode(Body _starBody) {
				if (starBody != null && starBody.id == _starBody.id) return this;
				foreach (var child in childs) {
					var foundHNode = child.FindHNode(_starBody);
					if (foundHNode != null) return foundHNode; 
				}
				return null;
			}
			
			public StarNodeHierarchy FindHNode(int _starID) {
				if (starID == _starID) return this;
				foreach (var child in childs) {
					var foundHNode = child.FindHNode(_starID);
					if (foundHNode != null) return foundHNode; 
				}
				return null;
			}
			
			public StarNodeHierarchy FindHNodeRoot() {
				if (parent != null) return parent.FindHNodeRoot();
				return this;
			}
		}

		/// <summary>
		/// Root hNodes keyed by the star ID of the data node they were built for; filled once by
		/// Init.
		/// </summary>
		private Dictionary<int, StarNodeHierarchy> hNodes = new Dictionary<int, StarNodeHierarchy>();
		private bool initDone = false;
		/// <summary>
		/// Runs on the first AddStar call, so the group's star data must be loaded by then.
		/// </summary>
		private void Init() {
			if (initDone) return;
			initDone = true;
			List<StarsData.Node> allNodesWithStarID = new List<StarsData.Node>();
			for (int i = 0; i < starsGroup.stars.data.starSystems.Count; i++) {
				var node = starsGroup.stars.data.starSystems[i];
				allNodesWithStarID.Clear();
				node.GetAllNodesWithStarID(starsGroup.stars.data, ref allNodesWithStarID);
				foreach (var nodeWithStarID in allNodesWithStarID) {
					var foundRootNode = nodeWithStarID;
					// Climbs while the node is its parent's first child, so the tree starts at the
					// highest data node for which this star is the main one. Example: star A as
					// first child of Base P, itself first child of Base Q, starts the tree at Q.
					while (foundRootNode.parent != null && foundRootNode.parent.childs.IndexOf(foundRootNode) == 0) {
						if (foundRootNode.parent.nodeType == StarsData.Node.NodeType.Star) {
							Debug.LogError("found parent node of type star - this is not allowed");
						}
						if (foundRootNode.parent.starID != -1) {
							Debug.LogError("found parent node for which this node is main and which contains starID - this is not allowed");
						}
						foundRootNode = foundRootNode.parent;
					}
					// Null means the main chain has no star with usable magnitude and radius
					// ratio, or reaches a node owned by another star ID.
					StarNodeHierarchy hNode = CreateHierarchyNode(nodeWithStarID.starID, foundRootNode);
					if (hNode == null) {
						Debug.LogError("attempting to create hNode but failed");
						continue;
					}
					UpdateStarNodePosition(hNode);
					// Dictionary.Add throws if two nodes carry the same star ID.
					hNodes.Add(nodeWithStarID.starID, hNode);
				}
			}
		}
		
		/// <summary>
		/// Returns null when the node belongs to a different star, when a Star node lacks a usable
		/// absolute magnitude or radius ratio, and for any node type other than Star or Base.
		/// </summary>
		public StarNodeHierarchy CreateHierarchyNode(int starID, StarsData.Node node) {
			if (node.starID != -1 && node.starID != starID) return null;
			StarNodeHierarchy ret = null;
			switch (node.nodeType) {
				case StarsData.Node.NodeType.Star: {
					// Catalogue magnitude first; if NaN, it is looked up from the spectral class
					// in the helper table.
					var absmag = node.GetAbsMagNearestMain(null);
					if (float.IsNaN(absmag)) {
						var specClass = node.GetSpecClass();
						if (specClass != null) {
							absmag = starsGroup.stars.data.starSpectralHelperTable.FindAbsMag(specClass);
						}
					}
					var radiusRatio = node.starData.GetRadiusRatioOriginalOrCalculated(starsGroup.stars.data);
					if (!float.IsNaN(absmag) && !float.IsNaN(radiusRatio)) {
						ret = new StarNodeHierarchy();
						ret.node = node;
						ret.absMag = absmag;
					}
					break;
				}
				case StarsData.Node.NodeType.Base: {
					// A Base node is represented by its first child; if that child yields nothing,
					// the whole Base is dropped, siblings included.
					ret = CreateHierarchyNode(starID, node.childs[0]);
					if (ret != null) {
						for (int i = 1; i < node.childs.Count; i++) {
							StarNodeHierarchy vChild = CreateHierarchyNode(starID, node.childs[i]);
							if (vChild != null) {
								ret.childs.Add(vChild);
								vChild.parent = ret;
							}
						}
					}
					break;
				}
			}
			return ret;
		}

		/// <summary>
		/// Parents are handled before their children, because a child's group position uses the
		/// root position set here.
		/// </summary>
		public void UpdateStarNodePosition(StarNodeHierarchy hNode) {
			hNode.positionRelativeToStarsGroup.Clear();
			hNode.positionRelativeToRootNode.Clear();
			hNode.position.Clear();
			StarsData.Node node;
			node = hNode.node;
			// Takes the star ID from the first node on the main-child chain upward that has one.
			while (node != null) {
				if (node.starID != -1) {
					hNode.starID = node.starID;
					break;
				}
				if (node.parent == null || node.parent.childs.IndexOf(node) != 0) break;
				node = node.parent;
			}
			if (hNode.parent == null && hNode.starID == -1) {
				Debug.LogError("root hNode should always have starID : hNode.node.name[" +
				               hNode.node.name + "] hNode.starID[" + hNode.starID + "]");
			}
			if (hNode.parent == null) {
				starsGroup.GetKeyChildPosition(hNode.starID, ref hNode.position);
				hNode.positionRelativeToStarsGroup.CopyFrom(hNode.position);
			} else {
				// positionRelativeToStarsGroup sums relative offsets up the data tree but uses the
				// root hNode's group position in place of the top data node's offset;
				// positionRelativeToRootNode sums the same offsets without the top one.
				StarNodeHierarchy topHNode = hNode;
				while (topHNode.parent != null) topHNode = topHNode.parent;
				
				node = hNode.node;
				while (node != null) {
					if (node.parent != null) {
						hNode.positionRelativeToRootNode.AddVector(node.positionRelative);
					}
					hNode.positionRelativeToStarsGroup.AddVector(node.parent == null ? topHNode.position : node.positionRelative);
					node = node.parent;
				}

				// position sums offsets only up to the data node that joins this star to its
				// parent hNode's main chain. Example: data Base P{A, B} with hNode B under hNode A
				// adds B's offset, finds P's main chain reaches A, and stops, so position equals
				// B's offset.
				node = hNode.node;
				while (node != null) {
					hNode.position.AddVector(node.positionRelative);
					if (node.parent != null && node.parent.childs.IndexOf(node) != 0) {
						if (IsNodeInMainHierarchyDownwards(node.parent, hNode.parent.node)) {
							break;
						}
					}
					node = node.parent;
				}
			}
			// Reverse loop so RemoveAt keeps the remaining indices valid; children sitting exactly
			// on their parent are removed from the tree.
			for (int i = hNode.childs.Count - 1; i >= 0; i--) {
				UpdateStarNodePosition(hNode.childs[i]);
				if (hNode.childs[i].position.size == 0.0f) {
					hNode.childs.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Follows first children only, so it tests whether nodeFind lies on node's main chain.
		/// </summary>
		private bool IsNodeInMainHierarchyDownwards(StarsData.Node node, StarsData.Node nodeFind) {
			if (node == nodeFind) return true;
			if (node.childs.Count == 0) return false;
			return IsNodeInMainHierarchyDownwards(node.childs[0], nodeFind); 
		}
		
		/// <summary>
		/// Linear search relying on the parallel lists; null if the body is not one of ours.
		/// </summary>
		public StarsData.Node GetNodeFromStarBody(Body body) {
			for (int i = 0; i < stars.Count; i++) {
				if (stars[i].id == body.id) return starNodes[i];
			}
			return null;
		}
		
		public Body GetStarBodyFromNode(StarsData.Node node) {
			for (int i = 0; i < starNodes.Count; i++) {
				if (starNodes[i] == node) return stars[i];
			}
			return null;
		}

		/// <summary>
		/// Searches each root tree in dictionary order and returns the first match.
		/// </summary>
		public StarNodeHierarchy FindHNode(StarsData.Node node) {
			foreach (var hNode in hNodes.Values) {
				StarNodeHierarchy foundHNode = hNode.FindHNode(node);
				if (foundHNode != null) return foundHNode;
			}
			return null;
		}
		
		public StarNodeHierarchy FindHNode(Body body) {
			foreach (var hNode in hNodes.Values) {
				StarNodeHierarchy foundHNode = hNode.FindHNode(body);
				if (foundHNode != null) return foundHNode;
			}
			return null;
		}
		
		public StarNodeHierarchy FindHNode(int starID) {
			foreach (var hNode in hNodes.Values) {
				StarNodeHierarchy foundHNode = hNode.FindHNode(starID);
				if (foundHNode != null) return foundHNode;
			}
			return null;
		}

		public StarNodeHierarchy FindHNodeRoot(int starID) {
			var hNode = FindHNode(starID);
			if (hNode != null) return hNode.FindHNodeRoot();
			return null;
		}
		
		public int FindHNodeRootStarID(int starID) {
			var hNodeRoot = FindHNodeRoot(starID);
			if (hNodeRoot != null) return hNodeRoot.starID;
			return -1;
		}
		
		/// <summary>
		/// Stars that have a tree get one body per hNode; others get one body built from the
		/// group's key-child position, radius and catalogue colour.
		/// </summary>
		public Body AddStar(int starID, View view) {
			if (starIDs.ContainsKey(starID)) {
				return starIDs[starID];
			}
			Init();
			Body body = null;
			StarNodeHierarchy hNode = hNodes.ContainsKey(starID) ? hNodes[starID] : null;
			if (hNode != null) {
				body = AddStar(hNode, view);
				body.SetParent(starsGroup);
				// The root body's magnitude is replaced by the catalogue value for its star ID.
				body.absMag = starsGroup.stars.data.starAbsMags[starID];
			} else { // hNode == null
				body = AddStar();
				starNodes.Add(null);
				starHNodes.Add(null);
			
				body.SetParent(starsGroup);
				body.keyElementGroup = starsGroup;
				body.keyElementKey   = starID;
				body.id   = GetStarID(starID);
				body.name = body.id;
				body.absMag = starsGroup.stars.data.starAbsMags[starID];
				// A pooled body may still carry an elliptic calc from earlier use; a lone star has
				// no orbit.
				if (body.calc.elliptic != null) body.SwitchCalc<Calc>();
				MSpace bodyPosition = body.calc.position;
				MDist  bodyRadius   = body.calc.radius;
				starsGroup.GetKeyChildPosition(starID, ref bodyPosition);
				starsGroup.GetKeyChildRadius(starID, ref bodyRadius);
				// Star ID 0 copies the prefab's calc and gets SetColorSun; other IDs get a
				// spherical radius from the group.
				if (starID == 0) {
					body.calc.CopyFrom(prefabStar.calc);
				} else {
					body.calc.radiusPolar.CopyFrom(bodyRadius);
					body.calc.radiusEqatorial.CopyFrom(bodyRadius);
					body.calc.radiusScale = Vector3.one;
				}
				body.position.CopyFrom(body.calc.position);
				body.radius.CopyFrom(body.calc.radius);

				ModelStar starModel = body.model as ModelStar;
				if (starID == 0) {
					starModel.SetColorSun();
				} else {
					starModel.SetColorFromStarData(starsGroup.stars.data.starColorIndices[starID],
					                               starsGroup.stars.data.starSpectralTypes.Get(starID));
				}
			
				if (view != null) view.elementsAll.AddElement(body);
			}
			
			starIDs.Add(starID, body);

			body.includeParentRotation = true;

			// The tree pass runs first, so radius and orbit values are final before the body
			// subtree is updated to the current date.
			if (hNode != null) AddStarFinalize(hNode);
			AddStarFinalize(body);
			
			return body;
		}
		
		// finalize radius and missing orbital parameters of the star bodies recursively through the hierarchy
		private void AddStarFinalize(StarNodeHierarchy hNode) {
			// Applies only to a direct companion, whose data node shares a data parent with its
			// parent's node. Its radius is capped at the partner's, then shrunk by the square root
			// of the mass ratio when it is the lighter star. Example: ratios 0.25 and 1.0 give a
			// factor of 0.5.
			if (hNode.parent != null && hNode.node.parent == hNode.parent.node.parent) {
				if (hNode.starBody.radius > hNode.parent.starBody.radius) {
					// avoid having radius less than partner star
					hNode.starBody.radius.CopyFrom(hNode.parent.starBody.radius);
					var massRatio1 = hNode.node.starData.massRatio;
					var massRatio2 = hNode.parent.node.starData.massRatio;
					if (!float.IsNaN(massRatio1) && massRatio1 != 0.0f &&
					    !float.IsNaN(massRatio2) && massRatio2 != 0.0f &&
					    massRatio1 < massRatio2) {
						var massRatio = Mathf.Sqrt(massRatio1 / massRatio2);
						hNode.starBody.radius.size *= massRatio;
					}
					hNode.starBody.calc.radius.CopyFrom(hNode.starBody.radius);
				}
			}

			// UpdateStarCalc always sets N1 to zero, so this search runs for every elliptic body
			// it configures.
			if (hNode.starBody.calc.elliptic != null) {
				var calcEll = hNode.starBody.calc.elliptic;
				// adding missing inclination, longitudeOfNode
				if (calcEll.i0 == 0.0f || calcEll.N0 == 0.0f || calcEll.N1 == 0.0f) {
					FindAndAddMissingOrbitalParameters(calcEll, hNode);
				}
			}
			
			// Parents are finalized before children, so a child compares against its partner's
			// already capped radius.
			foreach (var childNode in hNode.childs) AddStarFinalize(childNode);
		}

		/// <summary>
		/// Walks the whole tree through parents and children, skipping the node it came from so no
		/// edge is walked back. Each visited elliptic body fills fields of calc still zero with its
		/// own non-zero values; the walk returns true once i0, N0 and N1 are all non-zero, or false
		/// when the tree runs out.
		/// </summary>
		private bool FindAndAddMissingOrbitalParameters(CalcElliptic calc, StarNodeHierarchy hNode, StarNodeHierarchy from = null) {
			if (from != null && hNode.starBody.calc.elliptic != null) {
				var hCalcEll = hNode.starBody.calc.elliptic;
				if (calc.i0 == 0.0f && hCalcEll.i0 != 0.0f) {
					calc.i0 = hCalcEll.i0;
				}
				if (calc.N0 == 0.0f && hCalcEll.N0 != 0.0f) {
					calc.N0 = hCalcEll.N0;
				}
				if (calc.N1 == 0.0f && hCalcEll.N1 != 0.0f) {
					calc.N1 = hCalcEll.N1;
				}
				if (calc.i0 != 0.0f && calc.N0 != 0.0f && calc.N1 != 0.0f) {
					return true;
				}
			}
			// The parent side, including its other children, is searched before this node's own
			// children.
			if (hNode.parent != null && from != hNode.parent) {
				if (FindAndAddMissingOrbitalParameters(calc, hNode.parent, hNode)) return true;
			}
			foreach (var childNode in hNode.childs) {
				if (from != childNode) {
					if (FindAndAddMissingOrbitalParameters(calc, childNode, hNode)) return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Walks the element subtree; only star bodies owned here are updated, other elements are
		/// just traversed.
		/// </summary>
		private void AddStarFinalize(Element element) {
			// if the element is one of our star bodies, we update and enable it
			if (element.body != null && element.body.type == Body.BodyType.Star && stars.Contains(element.body)) {
				// we need to make the star body re-compute its RA, DEC, position etc with a dummy-reset on the
				// jd of the calc, to force the update to actually occur
				double jd = starsGroup.view != null ? starsGroup.view.engine.date.jd : element.body.calc.jd;
				// Without a view, jd is the body's own previous date, so the reset forces a
				// recompute at that same date.
				element.body.calc.jd = double.NaN;
				element.body.UpdatePositionRotationAndRadius(jd);
				
				// Only orbiting bodies take a path line, and only from the pool; none is created
				// here.
				if (element.body.calc.elliptic != null && element.body.pathLine == null && pathLinesPool.Count > 0) { // give it a pooled path line
					element.body.InitPathLine(pathLinesPool.Pop());
				}

				// must enable the body for calc and for viewing
				element.body.enablePathLine = true;
				element.UpdateViewDistanceMax();
			}
			
			for (int i = element.childs.Count - 1; i >= 0; i--) {
				AddStarFinalize(element.childs[i]);
			}
		}
		
		// add star hierarchies here, creating new star bodies recursively for the node and its children
		private Body AddStar(StarNodeHierarchy hNode, View view) {
			// first we create the element obtained from the Pooling system
			Body body = AddStar();

			// Appended right after AddStar() adds to stars, keeping the three lists on the same
			// index.
			starNodes.Add(hNode.node);
			starHNodes.Add(hNode);
			
			if (hNode.starID != -1) {
				body.keyElementGroup = starsGroup;
				body.keyElementKey   = hNode.starID;
			}
			// The name may use the parent body's id, which is why the parent's starBody is set
			// before children are built.
			body.id   = GetStarID(hNode);
			body.name = body.id;
			body.absMag = hNode.absMag;

			// the star color data provided from the library (catalogues)
			var colorIndex = hNode.node.colorIndex;
			// A NaN catalogue colour index is replaced by one derived from temperature and
			// spectral class.
			if (float.IsNaN(colorIndex)) {
				colorIndex = StarsData.ConvertTemperatureKToColorIndex(hNode.node.starData.temperatureK, hNode.node.specClass);
			}
			
			// next, we copy the position of the hierarchy node to the body
			body.position.CopyFrom(hNode.position);
			
			hNode.node.starData.GetRadiusOriginalOrCalculated(starsGroup.stars.data);
			body.radius.CopyFrom(hNode.node.starData.GetRadiusOriginalOrCalculated(starsGroup.stars.data));
			// UpdateStarCalc may switch the calc type, so radius and position are written to the
			// calc after it.
			UpdateStarCalc(body, hNode);
			body.calc.radius.CopyFrom(body.radius);

			// setup the radius scale values, corresponding with our own calculated scaling
			body.calc.radiusPolar.CopyFrom(body.radius);
			body.calc.radiusEqatorial.CopyFrom(body.radius);
			// Polar radius uses radiusScale.x and equatorial radiusScale.y; the scale vector puts
			// x on the Y axis. Example: radiusScale (0.9, 1.1) gives Vector3(1.1, 0.9, 1.1).
			body.calc.radiusPolar.size *= hNode.node.starData.radiusScale.x;
			body.calc.radiusEqatorial.size *= hNode.node.starData.radiusScale.y;
			body.calc.radiusScale = new Vector3(hNode.node.starData.radiusScale.y, hNode.node.starData.radiusScale.x, hNode.node.starData.radiusScale.y);
			
			body.calc.position.CopyFrom(body.position);
			// we need to re-calc the orbit with the correct radius values if the star body is orbital
			if (body.calc.elliptic != null && !double.IsNaN(body.calc.jd)) {
				body.calc.SetJD(body.calc.jd);
			}
			
			(body.model as ModelStar).SetColorFromStarData(colorIndex, hNode.node.specType);

			// Must be set before the child loop: children name themselves from this body's id and
			// compare radii with it in AddStarFinalize.
			hNode.starBody = body;
			
			// then if current view is set, add element, this call to AddElement will in this way also
			// update the element's (star) viewPositionSpace
			if (view != null) view.elementsAll.AddElement(body);

			foreach (var childNode in hNode.childs) {
				Body childStarBody = AddStar(childNode, view);
				// Children hang under this body, so finalizing or removing the root reaches the
				// whole tree.
				body.AddChild(childStarBody.selfTarget);
			}
			
			return body;
		}
		
		/// <summary>
		/// Shared by both AddStar paths; callers must append to starNodes and starHNodes to match
		/// the entry added to stars. The Star type is set only on fresh instances; pooled bodies
		/// keep it.
		/// </summary>
		private Body AddStar() {
			Body body = null;
			if (starsPool.Count > 0) {
				body = starsPool.Pop();
			} else {
				body = Instantiate(prefabStar, transform);
				body.type = Body.BodyType.Star;
			}
			body.calc.Clear();
			body.enableElement = true;
			body.enableDisplay = true;
			body.includeParentRotation = false;
			// Active stars move to the front of the sibling list, pooled ones to the back.
			body.transform.SetAsFirstSibling();
			stars.Add(body);
			return body;
		}

		/// <summary>
		/// Unknown IDs are ignored; the whole tree under the root body is pooled.
		/// </summary>
		public void RemoveStar(int starID, View view) {
			if (!starIDs.ContainsKey(starID)) return;
			
			RemoveStarsHierarchy(starIDs[starID], view);
			starIDs.Remove(starID);
		}

		// remove all star bodies of the hierarchy and return them to the pool, optionally removing them from the view if the view reference is not null
		// recursively here in the same call as we will always remove all children by removing their parent element 
		private void RemoveStarsHierarchy(Element element, View view) {
			// if the element is one of our star bodies, we return it to the pool
			if (element.body != null && element.body.type == Body.BodyType.Star && stars.Contains(element.body)) {
				element.body.ClearLocalizedName();
				element.body.calc.Clear();
				// the path line is detached and pooled, so that it does not survive into the next use of this body
				var curPathLine = element.body.ClearAndReturnPathLine();
				if (curPathLine != null) {
					curPathLine.gameObject.name = "PoolPathLine";
					curPathLine.transform.SetAsLastSibling();
					pathLinesPool.Push(curPathLine);
				}

				element.ClearParent();
				// turn off element at last, so that we can release all out-significant connections
				// to the non-pooled variables
				element.keyElementGroup = null;
				element.keyElementKey = -1;
				element.gameObject.SetActive(false);
				element.gameObject.name = "PoolStar";
				element.transform.SetAsLastSibling();
				// The same index is removed from all three lists, and the hNode loses its body
				// link so lookups by body no longer match it.
				int starsIndex = stars.IndexOf(element.body);
				if (starHNodes[starsIndex] != null) {
					starHNodes[starsIndex].starBody = null;
				}
				stars.RemoveAt(starsIndex);
				starNodes.RemoveAt(starsIndex);
				starHNodes.RemoveAt(starsIndex);
				starsPool.Push(element.body);
				if (view != null) view.elementsAll.RemoveElement(element.body);
			}
			
			// Reverse order stays valid if pooling a child removes it from this list.
			for (int i = element.childs.Count - 1; i >= 0; i--) {
				RemoveStarsHierarchy(element.childs[i], view);
			}
		}

		/// <summary>
		/// Gives a non-root star an elliptic orbit around its parent when a semi-major axis and a
		/// period can be found or derived; roots and stars without usable values end on a plain
		/// Calc.
		/// </summary>
		public void UpdateStarCalc(Body starBody, StarNodeHierarchy hNode) {
			if (hNode.parent == null) {
				if (starBody.calc.elliptic != null) {
					starBody.SwitchCalc<Calc>();
				}
				return;
			}
			
			float smAxis = 0.0f;
			float period = 0.0f;
			float eccentricity = 0.0f;
			float inclination = 0.0f;
			float longitudeOfNode = 0.0f;
			float argumentOfPeriastron = 0.0f;

			if (hNode.node.smAxis != null) {
				smAxis = hNode.node.smAxis.GetSizeAU();
			}
			// Falls back to the size of the offset from the parent hNode, in AU.
			if (float.IsNaN(smAxis) || smAxis == 0.0f) {
				smAxis = hNode.position.GetSizeAU();
			}

			var orbitalData = hNode.node.orbitalData;
			// A main child may use the orbit stored on its data parent.
			if (orbitalData == null || orbitalData.period == 0.0f) { // try to find in the "others" node
				if (hNode.node.parent != null && hNode.node.parent.childs.IndexOf(hNode.node) == 0) {
					orbitalData = hNode.node.parent.orbitalData;
				}
			}
			if (orbitalData != null) {
				period = orbitalData.period;
				eccentricity = orbitalData.eccentricity;
				inclination = orbitalData.inclination;
				longitudeOfNode = orbitalData.longitudeOfNode;
				argumentOfPeriastron = orbitalData.argumentOfPeriastron;
			}
			
			// we get initial values by "native" means, if the values are not valid, we use the helper tables
			// determined by the spectral class/color, if the values are valid we use these only
			var massRatio = hNode.node.GetCombinedMassRatio();
			var massRatioParent = hNode.parent.node.GetCombinedMassRatio();
			if (float.IsNaN(massRatio) || massRatio == 0.0f) {
				massRatio = starsGroup.stars.data.starSpectralHelperTable.FindMassRatio(
					hNode.node.GetColorIndexNearestMain(null), 
					hNode.node.GetAbsMagNearestMain(null), 
					hNode.node.GetSpecClassNearestMain());
			}
			if (float.IsNaN(massRatioParent) || massRatioParent == 0.0f) {
				massRatioParent = starsGroup.stars.data.starSpectralHelperTable.FindMassRatio(
					hNode.parent.node.GetColorIndexNearestMain(null), 
					hNode.parent.node.GetAbsMagNearestMain(null),  
					hNode.parent.node.GetSpecClassNearestMain());
			}
			// With both masses known, whichever of axis and period is missing is derived from the
			// other; if both are missing or both present, nothing changes.
			if (!float.IsNaN(massRatio) && massRatio > 0.0f &&
			    !float.IsNaN(massRatioParent) && massRatioParent > 0.0f) {
				bool validSemiMajorAxis = !float.IsNaN(smAxis) && smAxis > 0.0f;
				bool validObitalPeriod  = !float.IsNaN(period) && period > 0.0f;
				if (validSemiMajorAxis && !validObitalPeriod) { // calc period from smAxis
					period = CalcElliptic.CalculateOrbitalPeriodFromDistanceAUAndMass(smAxis, massRatioParent, massRatio);
				} else if (!validSemiMajorAxis && validObitalPeriod) { // calc smAxis from period
					smAxis = CalcElliptic.CalculateDistanceAUFromOrbitalPeriodAndMass(period, massRatioParent, massRatio);
				}
			}

			// Periods of 1000 or more, non-positive values or NaN leave the body without an orbit.
			if (!float.IsNaN(smAxis) && smAxis > 0.0f &&
			    !float.IsNaN(period) && period > 0.0f && period < 1000.0f) {
				if (starBody.calc.elliptic == null) starBody.SwitchCalc<CalcElliptic>();
				
				var calcEll = starBody.calc.elliptic;
				calcEll.smAxis.SetAU(smAxis);
				calcEll.orbitalPeriod = period;
				calcEll.axialMatrixEnabled = false;
				calcEll.calcMetrics = MDist.MType.AU;
				// Mean anomaly starts at 0 and advances at a rate inversely proportional to the
				// period; all other rates are zero.
				calcEll.M0 = 0;
				calcEll.M1 = 0.98674f / period;
				calcEll.a0 = smAxis;
				calcEll.a1 = 0;
				// NaN orbital values become zero; zero inclination and node are later filled from
				// other bodies in the tree by AddStarFinalize.
				calcEll.e0 = !float.IsNaN(eccentricity) ? eccentricity : 0.0f;
				calcEll.e1 = 0;
				calcEll.i0 = !float.IsNaN(inclination) ? inclination : 0.0f;
				calcEll.i1 = 0;
				calcEll.N0 = !float.IsNaN(longitudeOfNode) ? longitudeOfNode : 0.0f;
				calcEll.N1 = 0;
				calcEll.w0 = !float.IsNaN(argumentOfPeriastron) ? argumentOfPeriastron : 0.0f;
				calcEll.w1 = 0;
				calcEll.UpdateOrbitalPlane();
			} else  {
				if (starBody.calc.elliptic != null) starBody.SwitchCalc<Calc>();
			}
		}

		/// <summary>
		/// Builds a model outside the pool, coloured as in AddStar and scaled the same way as the
		/// body calc.
		/// </summary>
		public ModelStar CreateStarModel(int starID) {
			ModelStar ms = Instantiate(prefabStar.modelPlanet, transform) as ModelStar;
			if (starID == 0) {
				ms.SetColorSun();
			} else {
				ms.SetColorFromStarData(starsGroup.stars.data.starColorIndices[starID],
				                               starsGroup.stars.data.starSpectralTypes.Get(starID));
			}

			StarNodeHierarchy hNode = hNodes.ContainsKey(starID) ? hNodes[starID] : null;
			if (hNode != null) {
				ms.transform.localScale = new Vector3(hNode.node.starData.radiusScale.y, hNode.node.starData.radiusScale.x, hNode.node.starData.radiusScale.y);
			} else {
				if (starID != 0) {
					ms.transform.localScale = Vector3.one;
				} else {
					ms.transform.localScale = prefabStar.calc.radiusScale;
				}
			}
			ms.gameObject.name = GetStarID(starID);
			return ms;
		}

		/// <summary>
		/// The returned name always comes from the group's key child ID.
		/// </summary>
		private string GetStarID(int starID) {
			StarNodeHierarchy hNode = hNodes.ContainsKey(starID) ? hNodes[starID] : null;
			if (hNode != null) GetStarID(hNode);
			return starsGroup.GetKeyChildID(starID);
		}
		
		/// <summary>
		/// Order: data node name, then parent body id plus this node's index among its siblings (id
		/// X and index 1 give X_1), then the data parent's name, else UnknownStar. The second case
		/// needs the parent's starBody to exist.
		/// </summary>
		private string GetStarID(StarNodeHierarchy hNode) {
			if (!string.IsNullOrEmpty(hNode.node.name)) {
				return hNode.node.name;
			} 
			if (hNode.parent != null) {
				return hNode.parent.starBody.id + "_" + (hNode.parent.childs.IndexOf(hNode));
			}
			if (hNode.node.parent != null) {
				return hNode.node.parent.name;
			}
			Debug.LogError("could not acquire ID of star!");
			return "UnknownStar";
		}
	}
}
