/*
 * Holds a star catalogue as parallel per-star lists indexed by star ID, sparse ID-keyed lists of
 * optional values, and a tree of Node objects that describes multi-star systems. Name, type,
 * temperature, radius and mass queries check explicit data first, then fall back to estimates from
 * spectral class, color index and absolute magnitude through the helper table or closed formulas.
 * Static helpers convert RA/Dec to ecliptic-rotated 3D vectors and back, format angle labels,
 * precess coordinates and apply magnitude formulas. Unity serialization turns the node tree into
 * one delimited string in OnBeforeSerialize and rebuilds it in OnAfterDeserialize. Init then
 * resolves node star IDs from HIP IDs, and the star-ID lookup dictionaries are built lazily on
 * first use.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace DrariFen.Stars
{
	using SeriDataNode = StarsData.Node;

	/// <summary>
	/// Runs in edit mode as well as play mode and implements ISerializationCallbackReceiver,
	/// because the node tree is not stored as a Unity-serialized list but as the
	/// starSystemsSerialized string. Star ID 0 is special-cased as the Sun by the name,
	/// temperature, radius, mass and magnitude getters, and is skipped as a nearest-star candidate.
	/// </summary>
	[ExecuteInEditMode]
	public class StarsData : MonoBehaviour, ISerializationCallbackReceiver
	{
		//
		// CSV Data, Auto Generated From DataEditor Elements, and Exported via CSVController scripts
		//
		[HideInInspector] public List<Vector3>	starPositions = new List<Vector3>();
		/// <summary>
		/// Parallel to starPositions: element i of every per-star list below belongs to star ID i.
		/// The getters index these lists directly, so an ID outside their common length throws.
		/// </summary>
		[HideInInspector] public List<float>	starAbsMags = new List<float>();
		/// <summary>
		/// Maps star ID to HIP number. Reverse lookups use IndexOf, so they are linear and return
		/// -1 for a HIP number not in the catalogue. GetStarNode treats a stored -1 as a star with
		/// no HIP entry.
		/// </summary>
		[HideInInspector] public List<int>		starHIPIDs = new List<int>();
		/// <summary>
		/// Entries may be NaN. The ColorIndex sort moves those stars to the end, and the
		/// temperature conversions return NaN for them.
		/// </summary>
		[HideInInspector] public List<float>	starColorIndices = new List<float>();

		//
		// Stars Nodes Tree
		//
		public List<Node> starSystems = new List<Node>();

		//
		// CSV Data (Editable), Not Auto Generated
		//
		public List<int> primaryStarIDs = new List<int>();

		//
		// CSV Data (Editable), Not Auto Generated
		//
		[HideInInspector] public IDStringList			starNames = new IDStringList();
		/// <summary>
		/// Sparse lists keyed by star ID. IDList.Get does a linear search and reports false when a
		/// star has no entry, so most stars can be absent.
		/// </summary>
		[HideInInspector] public IDIntList				starIDsHD = new IDIntList();
		[HideInInspector] public IDIntList				starIDsHR = new IDIntList();	
		[HideInInspector] public IDBFList				starBFDesignations = new IDBFList();
		/// <summary>
		/// Not sparse like its neighbours: Get indexes starSpecTypeKeys directly by star ID, so it
		/// needs one key per catalogue star, with -1 meaning no spectral type.
		/// </summary>
		[HideInInspector] public IDSpecTypeDictionary	starSpectralTypes = new IDSpecTypeDictionary();
		/// <summary>
		/// Explicit temperatures override the color-index and helper-table estimate in
		/// GetStarSurfaceTemperatureK.
		/// </summary>
		public IDFloatList								starTemperaturesK = new IDFloatList();
		/// <summary>
		/// When a star has no entry here, GetStarRadiusRatio and GetStarMassRatio estimate the
		/// value from color index, absolute magnitude and spectral class.
		/// </summary>
		[HideInInspector] public IDFloatList			starRadiusRatios = new IDFloatList();
		[HideInInspector] public IDFloatList			starMassRatios = new IDFloatList();

		//
		// Calculated Extra Data, Not Serialized
		//
		[HideInInspector] public int nearestStarID = -1;
		/// <summary>
		/// Both IDs stay -1 until UpdateNearestAndFurthestStar finds a candidate.
		/// </summary>
		[HideInInspector] public int furthestStarID = -1;
		/// <summary>
		/// Lengths of the chosen starPositions vectors, in the same units as those vectors. They
		/// are 0 while no star was found.
		/// </summary>
		[HideInInspector] public float nearestStarDistM16;
		[HideInInspector] public float furthestStarDistM16;

		//
		// To Reduce Inspector Lag, Nodes Are Being Serialized Continously On Editor Events So Inspector Lag Issue Persits But Not Consistent
		//
		#pragma warning disable IDE0044
		[SerializeField]
		[HideInInspector] private string starSystemsSerialized = "";
		#pragma warning restore IDE0044

		// Use This Instead Auto Generated Material References
		public View view;

		// Constellations Data Reference
		public ConstellationsData constellations;

		/// <summary>
		/// Fallback source for temperature, radius, mass and color index when catalogue or node
		/// data is missing.
		/// </summary>
		public StarSpectralClassHelperTable starSpectralHelperTable;

		/// <summary>
		/// Not marked for serialization, so it starts false on every new instance. Init runs its
		/// body only on the first call per instance.
		/// </summary>
		private bool initDone = false;
		public void Init()
		{
			if( initDone )
				return;
			initDone = true;
			// Node.Init refuses non-root nodes, and each entry of starSystems is a root after
			// OnAfterDeserialize.
			foreach( Node starSystem in starSystems )
				starSystem.Init( this );
		}

		/// <summary>
		/// Resolves a display name in priority order: ID 0 gives the localized Sun name, an
		/// out-of-range ID logs an error and returns empty, then a custom entry in starNames, then
		/// a Bayer/Flamsteed designation, then "HIP " with the star's HIP number. For example, a
		/// star with no name or designation and HIP number 1234 yields "HIP 1234".
		/// </summary>
		public string GetStarNameCombined( int starID, bool bfAbbr = true )
		{
			if( starID == 0 )
				return I2.Loc.LocalizationManager.GetTranslation( "objects/list/sun" );
			// starHIPIDs.Count is used as the catalogue size for the range check.
			if( starID < 0 || starID >= starHIPIDs.Count )
			{
				Debug.LogError( "error starID out of range : id[" + starID + "]" );
				return "";
			}
			if( starNames.Get( starID, out string starName ) )
				return starName;
			// bfAbbr is passed for both abbreviation flags, so the designation is either fully
			// abbreviated or not at all.
			if( starBFDesignations.Get( starID, out BayerFlamsteedDesignation bfDesig ) )
				return bfDesig.GetCombinedName( bfAbbr, bfAbbr );
			return "HIP " + starHIPIDs[ starID ];
		}
		/// <summary>
		/// Prefers the name of the whole system the star belongs to, and uses the star's own name
		/// only when the star is in no system or the system yields an empty name.
		/// </summary>
		public string GetStarSystemNameCombined( int starID, bool bfAbbr = true )
		{
			SeriDataNode starSystem = GetStarSystem( starID );
			if( starSystem != null )
			{
				// Node.GetSystemNameCombined asks its ancestors first, so in practice the root of
				// the tree decides the name.
				string systemName = starSystem.GetSystemNameCombined( this, bfAbbr );
				if( !string.IsNullOrEmpty( systemName ) )
					return systemName;
			}
			return GetStarNameCombined( starID, bfAbbr );
		}

		// Custom Function Evaluation for STAR_NAME_BASED_ON_DISTANCE
		private static string starTypeNameBase_localizedLang = "";
		/// <summary>
		/// Static cache shared by all instances. The translation is fetched again only when the
		/// language code differs from the one it was fetched for.
		/// </summary>
		private static string starTypeNameBase = "";
		public static string GetStarTypeNameBase()
		{
			if( starTypeNameBase_localizedLang != I2.Loc.LocalizationManager.CurrentLanguageCode )
			{
				starTypeNameBase_localizedLang = I2.Loc.LocalizationManager.CurrentLanguageCode;
				starTypeNameBase = I2.Loc.LocalizationManager.GetTranslation( "objects/types/star" );
			}
			return starTypeNameBase;
		}
		/// <summary>
		/// Uses the type name from SpectralClass when it gives one, otherwise the generic localized
		/// word for a star.
		/// </summary>
		public string GetStarTypeName( SpectralClass specClass, float colorIndex )
		{
			string starTypeName = SpectralClass.GetStarTypeName( specClass, colorIndex );
			if( !string.IsNullOrEmpty( starTypeName ) )
				return starTypeName;
			return GetStarTypeNameBase();
		}
		public string GetStarTypeName( string specType, float colorIndex )
		{
			return GetStarTypeName( SpectralClass.Parse( specType ), colorIndex );
		}
		/// <summary>
		/// starColorIndices[starID] throws for an ID outside the catalogue, and
		/// starSpectralTypes.Get gives an empty string when the star has no spectral type.
		/// </summary>
		public string GetStarTypeName( int starID )
		{
			return GetStarTypeName( starSpectralTypes.Get( starID ), starColorIndices[ starID ] );
		}
		public string GetStarTypeName( Body starBody )
		{
			// I know its a little bit ugly atm but ill need to improvise with pre-loaded body.component assignments that need to be made in inspector
			if( starBody.keyElementGroup == view.elementsAll.starsGroup )
				return GetStarTypeName( starBody.keyElementKey );

			// Bodies that are not keyed children of the stars group are matched to a tree node,
			// and that node's parsed spectral class and color index give the type name.
			SeriDataNode node = view.elementsAll.starsGroup.genericStarSystem.GetNodeFromStarBody( starBody );
			if( node != null )
			{
				string starTypeName = GetStarTypeName( node.GetSpecClass(), node.colorIndex );
				if( !string.IsNullOrEmpty( starTypeName ) )
					return starTypeName;
			}
			return GetStarTypeNameBase();
		}
		/// <summary>
		/// Static version for callers that hold only a Body. It finds the owning StarsGroup through
		/// the target parent chain and delegates to that group's data. When no such group is found,
		/// it returns the generic star word.
		/// </summary>
		public static string GetStarTypeNameStatic( Body starBody )
		{
			// I know its a little bit ugly atm but ill need to improvise with pre-loaded body.component assignments that need to be made in inspector
			Element.Target elementTarget = starBody.selfTarget;
			// The climb stops at the first Element-type target, even one that is not a StarsGroup.
			// In that case the check below fails and the generic word is returned.
			while( elementTarget != null && !elementTarget.IsEmpty() && !( elementTarget.GetTypeValue() == Element.Target.Type.Element || ( elementTarget.GetElement() is StarsGroup ) ) )
				elementTarget = elementTarget.GetParent(); // climb the parent tree until a binded element or starsgroup is found
			if( elementTarget != null && !elementTarget.IsEmpty() && elementTarget.GetTypeValue() == Element.Target.Type.Element && ( elementTarget.GetElement() is StarsGroup ) )
				return ( elementTarget.GetElement() as StarsGroup ).stars.data.GetStarTypeName( starBody );
			return GetStarTypeNameBase();
		}

		/// <summary>
		/// Static scratch lists reused to avoid allocating on each call. They are shared by all
		/// instances, and their contents are valid only until the next call that clears them.
		/// </summary>
		private static List<SeriDataNode> starNodesCheck = new List<SeriDataNode>();
		private static List<int> tempStarIDs = new List<int>();
		/// <summary>
		/// Counts stars either in the whole system or in the primary chain above the star's node.
		/// Each Star node counts once. A node whose spectral class reports a valid binary while its
		/// subtree holds fewer than two Star nodes counts twice, because the companion is not
		/// modelled as its own node. For example, one such node alone gives 2.
		/// </summary>
		public int GetStarsCount( int starID, bool countInWholeSystem )
		{
			starNodesCheck.Clear();
			if( countInWholeSystem )
				GetAllStarNodesInStarSystem( starID, ref starNodesCheck );
			else
			{
				// GetStarNode returns null for stars without a tree node, which leaves the list
				// empty and leads to the lookup-table branch below.
				SeriDataNode starNodePtr = GetStarNode( starID );
				if( starNodePtr != null )
				{
					// move node ptr to original node caller
					while( starNodePtr.parent != null && starNodePtr.parent.childs.IndexOf( starNodePtr ) == 0 )
						starNodePtr = starNodePtr.parent;
					// Collects Star-type nodes of the subtree, including the top node itself if it
					// is a Star.
					starNodePtr.GetAllStarNodes( ref starNodesCheck );
				}
			}
			int count = 0;
			if( starNodesCheck != null && starNodesCheck.Count > 0 ) // star count should be more than 0 in this context
			{
				for( int i = 0; i < starNodesCheck.Count; i++ )
				{
					count++;
					SpectralClass specClass = starNodesCheck[ i ].GetSpecClass();
					if( specClass != null && specClass.HasValidBinary() && starNodesCheck[ i ].GetStarsNodesCount() < 2 )
						count += 1;
				}
			}
			else // this means that the star is headless and not existent in data (but there is 1 star in lookup table)
			{
				count += 1; // add 1 star for not the node
				// With no node data, only the catalogue spectral type can reveal a binary, so the
				// result is 1 or 2.
				SpectralClass specClass = SpectralClass.Parse( starSpectralTypes.Get( starID ) );
				if( specClass != null && specClass.HasValidBinary() )
					count += 1;
			}
			return count;
		}
		/// <summary>
		/// Uses the screen-size-aware naming when the star has a hierarchy entry in the generic
		/// star system, otherwise the plain catalogue name.
		/// </summary>
		public string GetStarNameCombinedBasedOnDistance( int starID )
		{
			GenericStarSystem.StarNodeHierarchy hNode = view.elementsAll.starsGroup.genericStarSystem.FindHNode( starID );
			if( hNode != null )
				return GetStarNameCombinedBasedOnDistance( hNode );
			return GetStarNameCombined( starID );
		}
		/// <summary>
		/// A body that is not a star logs an error but is still processed. The final fallback is
		/// the body's own id string.
		/// </summary>
		public string GetStarNameCombinedBasedOnDistance( Body body )
		{
			if( body.type != Body.BodyType.Star )
				Debug.LogError( "trying to get star name of body that is not type star" );
			GenericStarSystem.StarNodeHierarchy hNode = view.elementsAll.starsGroup.genericStarSystem.FindHNode( body );
			if( hNode != null )
				return GetStarNameCombinedBasedOnDistance( hNode );
			// extra check for primary stars since hnode does not contain primary star
			if( body.parentTarget.GetTypeValue() == Element.Target.Type.Element && body.parentTarget.GetElement() == view.elementsAll.starsGroup )
			{
				// Primary stars are direct keyed children of the stars group, and their key is the
				// star ID.
				int starID = view.elementsAll.starsGroup.GetKeyOfKeyChild( body );
				if( starID != -1 )
					return GetStarNameCombined( starID );
			}
			return body.id;
		}
		/// <summary>
		/// Chooses between a star's own name and a system or pair name depending on what is
		/// visible. If a companion looks large enough on screen (size times quadScreenSize above
		/// 0.15), or is selected or hovered, the star can be told apart and the pair or star name
		/// is used. If nothing around it stands out, the star and its companions read as one point,
		/// so the enclosing system name is preferred.
		/// </summary>
		public string GetStarNameCombinedBasedOnDistance( GenericStarSystem.StarNodeHierarchy hNode )
		{
			if( hNode.starBody == null ) // stars group does not include binary star nodes in its hierarchy (1 RA and 1 DE per star node)
			{
				// Without a body, a catalogued star uses its own name and an uncatalogued node
				// falls back to the root node's name.
				if( hNode.starID != -1 )
					return GetStarNameCombined( hNode.starID );
				else
					return hNode.node.GetRootNode().name;
			}
			else if( hNode.node.parent != null && hNode.node.parent.childs.IndexOf( hNode.node ) == 0 ) // can be primary star since its always first index
			{
				// Set once any companion passes the visibility test. It decides between the
				// pair/system name and the top-of-chain name below.
				bool childsChecked = false;
				// Scale factor from the body's view size. It is multiplied by each companion's
				// size in the body's view space and compared against 0.15.
				float quadScreenSize = view.camera.QuadScreenSizePer( hNode.starBody.viewPosition.size );
				// With no hierarchy children there are no companions to compare, so the star's own
				// name is used unless it is uncatalogued and its parent node has a name.
				if( hNode.childs.Count == 0 )
				{
					if( hNode.starID != -1 || string.IsNullOrEmpty( hNode.node.parent.name ) )
						return GetStarNameCombined( hNode.starID );
					else
						return hNode.node.parent.name;
				}
				else
				{
					// Only displayed companion bodies take part in the test. Hidden ones are
					// ignored.
					foreach( GenericStarSystem.StarNodeHierarchy childHNode in hNode.childs )
					{
						if( childHNode.starBody != null && childHNode.starBody.enableDisplay )
						{
							if( ( childHNode.starBody.position.GetSize( hNode.starBody.viewPosition.space ) * quadScreenSize > 0.15f ) || childHNode.starBody.selfTarget == view.pointerEvents.GetElementSel() || childHNode.starBody.selfTarget == view.pointerEvents.GetElementOver() )
							{
								// check if that child is in binary pair
								bool isInBinaryPair = false;
								// The companion counts as part of this star's pair when walking up
								// from its node reaches this node's parent, meaning both share
								// that parent.
								SeriDataNode parent = childHNode.node.parent;
								while( parent != null )
								{
									if( parent == hNode.node.parent )
									{
										isInBinaryPair = true;
										break;
									}
									parent = parent.parent;
								}
								// A visible companion in the same pair makes this node's own name
								// (such as a pair letter) the most specific label.
								if( isInBinaryPair && !string.IsNullOrEmpty( hNode.node.name ) )
									return hNode.node.name;
								childsChecked = true;
							}
						}
					}
					// Companions are visible but not in a named pair, so the parent's name labels
					// the group.
					if( childsChecked && !string.IsNullOrEmpty( hNode.node.parent.name ) )
						return hNode.node.parent.name;
					if( !childsChecked ) // check child child for giants with small sized giant starbodies close to each other
					{
						// Climbs while the node is a first child, reaching the top of the primary
						// chain, which is the largest group this star heads.
						SeriDataNode parentTop = hNode.node;
						while( parentTop.parent != null && parentTop.parent.childs.IndexOf( parentTop ) == 0 )
							parentTop = parentTop.parent;
						// Scratch list shared across calls. It is cleared here because
						// GetAllStarIDs only appends.
						tempStarIDs.Clear();
						parentTop.GetAllStarIDs( ref tempStarIDs, this );
						foreach( int tempStarID in tempStarIDs )
						{
							if( tempStarID != hNode.starID )
							{
								// Only stars with a created key child element can be tested, so
								// stars without one never mark childsChecked.
								Element tempElement = view.elementsAll.starsGroup.GetCreatedKeyChild( tempStarID );
								if( tempElement != null )
								{
									// Same visibility test as for hierarchy children, applied to
									// other catalogued stars of the group.
									if( ( tempElement.position.GetSize( hNode.starBody.viewPosition.space ) * quadScreenSize > 0.15f ) || tempElement.selfTarget == view.pointerEvents.GetElementSel() || tempElement.selfTarget == view.pointerEvents.GetElementOver() )
									{
										childsChecked = true;
										break;
									}
								}
							}
						}
						// No other star stands out, so the whole group is labelled by the top
						// node's name when it has one.
						if( !childsChecked && !string.IsNullOrEmpty( parentTop.name ) )
							return parentTop.name;
					}
				}
				// Visible companions but no usable group name: fall back to the catalogue name,
				// then to the parent's name.
				if( hNode.starID != -1 )
					return GetStarNameCombined( hNode.starID );
				else if( !string.IsNullOrEmpty( hNode.node.parent.name ) )
					return hNode.node.parent.name;
			}
			// Reached for non-primary nodes and for unresolved primary cases. The node's own name
			// is the last resort for uncatalogued nodes.
			if( hNode.starID != -1 )
				return GetStarNameCombined( hNode.starID );
			return hNode.node.name;
		}

		//
		// GetStarSurfaceTemperatureK brute-forces data if SurfaceTemperatureK value not found from csv file
		//
		public float GetStarSurfaceTemperatureK( int starID )
		{
			// Order: fixed Sun value, explicit CSV temperature, then an estimate from the parsed
			// spectral type and catalogue color index.
			if( starID == 0 )
				return 5778f; // sun
			else if( starTemperaturesK.Get( starID, out float value ) )
				return value;
			return GetStarSurfaceTemperatureK( SpectralClass.Parse( starSpectralTypes.Get( starID ) ), starColorIndices[ starID ] );
		}
		/// <summary>
		/// The color-index polynomial is used when both a class and a color index exist. Otherwise
		/// that conversion returns NaN and the helper table is asked instead.
		/// </summary>
		public float GetStarSurfaceTemperatureK( SpectralClass specClass, float colorIndex )
		{
			float value = ConvertColorIndexToTemperatureK( colorIndex, specClass );
			if( !float.IsNaN( value ) )
				return value;

			return starSpectralHelperTable.FindTemperatureK( specClass, colorIndex );
		}
		public bool GetStarSurfaceTemperatureK_HasPreciseData( SpectralClass specClass, float colorIndex )
		{
			// True when there is a color index plus a Yerkes class, or when the class has both MK
			// class and extension. Otherwise the temperature getters rely on coarser table
			// lookups.
			if( specClass != null && ( (!float.IsNaN( colorIndex ) && specClass.HasYerkesClass()) || specClass.HasMKClassAndExt() ) )
				return true;
			return false;
		}

		/// <summary>
		/// Order: Sun is 1, then an explicit CSV ratio, then an estimate from catalogue color
		/// index, absolute magnitude and spectral class.
		/// </summary>
		public float GetStarRadiusRatio( int starID )
		{
			if( starID == 0 )
				return 1.0f; // sun
			else if( starRadiusRatios.Get( starID, out float value ) )
				return value;
			return GetStarRadiusRatio( starColorIndices[ starID ], starAbsMags[ starID ], SpectralClass.Parse( starSpectralTypes.Get( starID ) ) );
		}
		/// <summary>
		/// Returns a radius as size plus space pair. The Sun uses its own literal 696.342 in space
		/// 6 instead of going through ComputeStarRadius, which multiplies by 695.7. It returns
		/// false when the ratio is NaN or not positive.
		/// </summary>
		public bool GetStarRadius( int starID, out float radius, out int space )
		{
			if( starID == 0 )
			{
				radius = 696.342f;
				space = 6;
				return true;
			}
			return ComputeStarRadius( GetStarRadiusRatio( starID ), out radius, out space );
		}
		public float GetStarRadiusRatio( float colorIndex, float absMag, SpectralClass specClass )
		{
			// The helper table comes first. When it returns NaN, the radius is derived from
			// estimated temperature and absolute magnitude by ComputeStarRadiusRatio.
			float value = starSpectralHelperTable.FindRadiusRatio( colorIndex, absMag, specClass );
			if( !float.IsNaN( value ) )
				return value;
			return ComputeStarRadiusRatio( GetStarSurfaceTemperatureK( specClass, colorIndex ), absMag );
		}

		/// <summary>
		/// Same order as the radius ratio, but with no formula fallback, so a NaN from the helper
		/// table is returned as is.
		/// </summary>
		public float GetStarMassRatio( int starID )
		{
			if( starID == 0 )
				return 1.0f; // sun
			else if( starMassRatios.Get( starID, out float value ) )
				return value;
			return GetStarMassRatio( starColorIndices[ starID ], starAbsMags[ starID ], SpectralClass.Parse( starSpectralTypes.Get( starID ) ) );
		}
		public float GetStarMassRatio( float colorIndex, float absMag, SpectralClass specClass )
		{
			// NaN from the table passes straight through to callers.
			return starSpectralHelperTable.FindMassRatio( colorIndex, absMag, specClass );
		}

		/// <summary>
		/// Apparent magnitude from absolute magnitude and the length of the star's position vector,
		/// which is treated as a distance in space-16 units.
		/// </summary>
		public float ComputeStarAppMag( int starID )
		{
			if( starID == 0 )
				return -26.742094f; // sun
			return ComputeApparentMagnitudeFromDistanceSpace16( starAbsMags[ starID ], starPositions[ starID ].magnitude );
		}

		/// <summary>
		/// Lazily built map from star ID to the root node of its system. It is built on the first
		/// call and not rebuilt afterwards, so later changes to starSystems are not reflected.
		/// Dictionary.Add throws if a star ID occurs in two different systems.
		/// </summary>
		Dictionary<int, Node> starSystemsStarIDDict = null;
		public Node GetStarSystem( int starID )
		{
			if( starSystemsStarIDDict == null )
			{
				starSystemsStarIDDict = new Dictionary<int, Node>();
				List<int> hipIDs = new List<int>();
				for( int i = 0; i < starSystems.Count; i++ )
				{
					hipIDs.Clear();
					// GetAllHIPIDs removes duplicates, so a HIP number repeated inside one system
					// is added only once.
					starSystems[ i ].GetAllHIPIDs( ref hipIDs );
					for( int k = 0; k < hipIDs.Count; k++ )
					{
						int _starID = starHIPIDs.IndexOf( hipIDs[ k ] );
						if( _starID != -1 )
							starSystemsStarIDDict.Add( _starID, starSystems[ i ] );
					}
				}
			}
			if( starSystemsStarIDDict.ContainsKey( starID ) )
				return starSystemsStarIDDict[ starID ];
			return null;
		}

		/// <summary>
		/// Lazily built map from star ID to the Star node found by descending first children from
		/// the node carrying that HIP number. Like the system map, it is never rebuilt once
		/// created.
		/// </summary>
		Dictionary<int, Node> starNodesStarIDDict = null;
		public SeriDataNode GetStarNode( int starID )
		{
			// Rejects IDs outside the catalogue and stars stored with HIP -1 before the dictionary
			// is touched.
			if( starID < 0 || starID >= starHIPIDs.Count || starHIPIDs[ starID ] == -1 )
				return null;
			if( starNodesStarIDDict == null )
			{
				starNodesStarIDDict = new Dictionary<int, SeriDataNode>();
				List<SeriDataNode> nodesWithHIPID = new List<SeriDataNode>();
				for( int i = 0; i < starSystems.Count; i++ )
				{
					nodesWithHIPID.Clear();
					starSystems[ i ].GetAllNodesWithHIPID( ref nodesWithHIPID );
					for( int k = 0; k < nodesWithHIPID.Count; k++ )
					{
						int hipID = nodesWithHIPID[ k ].HIPID;
						int _starID = starHIPIDs.IndexOf( hipID );
						if( _starID != -1 )
						{
							// Follows only first children, so a Base node resolves to the primary
							// star beneath it. A null result is still stored after the error is
							// logged.
							SeriDataNode starNode = nodesWithHIPID[ k ].GetFirstMainStarNodeDownwards();
							if( starNode == null )
								Debug.LogError( "could not find star node for hip id [" + hipID + "]" );
							// Two nodes with the same catalogued HIP number make Add throw for the
							// duplicate star ID.
							starNodesStarIDDict.Add( _starID, starNode );
						}
					}
				}
			}
			if( starNodesStarIDDict.ContainsKey( starID ) )
				return starNodesStarIDDict[ starID ];
			return null;
		}
		public void GetAllStarNodesInStarSystem( int starID, ref List<SeriDataNode> starNodes )
		{
			SeriDataNode starSystem = GetStarSystem( starID );
			if( starSystem != null )
				starSystem.GetAllStarNodes( ref starNodes );
		}
		/// <summary>
		/// Appends to starIDs without clearing it. Stars in no system add nothing.
		/// </summary>
		public void GetAllStarIDsInStarSystem( int starID, ref List<int> starIDs )
		{
			SeriDataNode starSystem = GetStarSystem( starID );
			if( starSystem != null )
				starSystem.GetAllStarIDs( ref starIDs, this );
		}
		/// <summary>
		/// Returns the first catalogued star in depth-first order within the system, or the input
		/// ID itself when the star belongs to no system.
		/// </summary>
		public int GetFirstStarIDInStarSystem( int starID )
		{
			SeriDataNode node = GetStarSystem( starID );
			if( node == null )
				return starID;
			node = node.GetRootNode();
			return node.GetFirstStarID( this );
		}

		//
		// GetStarGradient, Returns Star Gradient Color By Parsing Star Integer ID
		//
		public Gradient GetStarGradient( int starID )
		{
			// Combines the catalogue color index and the spectral type string. An ID outside the
			// catalogue throws at the list index.
			return SpectralClass.GetStarGradient( starColorIndices[ starID ], starSpectralTypes.Get( starID ) );
		}

		//
		// SortStarsList, Sorts A Provided List Containing Star IDs
		//
		public enum SortType
		{
			/// <summary>
			/// AbsMag and AppMag sort by magnitude value, so ascending order puts the brightest
			/// stars first.
			/// </summary>
			AbsMag,
			AppMag,
			Distance,
			ColorIndex,
		}
		/// <summary>
		/// Sorts in place and ascending by the chosen key. AppMag recomputes both magnitudes in
		/// every comparison.
		/// </summary>
		public void SortStarsList( List<int> starIDs, SortType sortType )
		{
			starIDs.Sort( ( int s1, int s2 ) => { return CompareStars( s1, s2, sortType ); } );
		}
		/// <summary>
		/// return 1 if starID1>SartID2 and 0 if equal and -1 if starID1 < starID2
		/// </summary>
		private int CompareStars( int starID1, int starID2, SortType sortType )
		{
			// Both keys stay 0 for an unhandled sort type, so such stars compare equal.
			float a = 0;
			float b = 0;
			switch( sortType )
			{
			case SortType.AbsMag	: { a = starAbsMags[ starID1 ];													b = starAbsMags[ starID2 ];														break; }
			case SortType.AppMag	: { a = ComputeApparentMagnitudeFromDistanceSpace16( starAbsMags[ starID1 ], starPositions[ starID1 ].magnitude );	b = ComputeApparentMagnitudeFromDistanceSpace16( starAbsMags[ starID2 ], starPositions[ starID2 ].magnitude );	break; }
			// Squared lengths keep the same order as the lengths and skip a square root in each
			// comparison.
			case SortType.Distance	: { a = starPositions[ starID1 ].sqrMagnitude;									b = starPositions[ starID2 ].sqrMagnitude;										break; }
			case SortType.ColorIndex: { a = starColorIndices[ starID1 ];											b = starColorIndices[ starID2 ];												break; }
			}
			// NaN keys go last only for ColorIndex. With other sort types a NaN compares neither
			// equal nor greater.
			if( sortType == SortType.ColorIndex )
			{
				// nan or invalid goes to last
				if( float.IsNaN( a ) )
					return 1; // return positive if a nan and b not nan
				else if( float.IsNaN( b ) )
					return -1; // return negative if b nan and a not nan
			}
			if( a == b )
				return 0;
			// Ascending order: the smaller key sorts first.
			return a > b ? 1 : -1;
		}

		/// <summary>
		/// Tilt between the equatorial and ecliptic planes as a rotation about the X axis. The
		/// second quaternion uses the negated axis and so undoes the first.
		/// </summary>
		static Quaternion EquatorialToEclipticPlaneRotation = Quaternion.AngleAxis( 23.4393f, new Vector3( 1, 0, 0 ) );
		static Quaternion EclipticToEquatorialPlaneRotation = Quaternion.AngleAxis( 23.4393f, new Vector3( -1, 0, 0 ) );

		/// <summary>
		/// Turns RA in hours and Dec in degrees into a unit direction. RA is mapped so that 0h
		/// gives +X and 6h gives +Z (x = -(ra·15 − 90)), Dec lifts toward +Y, and the result is
		/// tilted into the ecliptic frame.
		/// </summary>
		public static Vector3 ConvertRaDeToPosition3D( float ra, float de )
		{
			float x = - ( ( ra / 24.0f ) * 360.0f - 90.0f );
			float y = de;
			float sin1 = Deg.sin( x );
			float cos1 = Deg.cos( x );
			float sin2 = Deg.sin( y );
			float cos2 = Deg.cos( y );
			Vector3 vector = new Vector3(
				cos2 * sin1,
				sin2,
				cos2 * cos1
			);
			vector = EquatorialToEclipticPlaneRotation * vector;
			return vector;
		}
		/// <summary>
		/// Double-precision path that casts to float only at the end.
		/// </summary>
		public static Vector3 ConvertRaDeToPosition3D( double ra, double de )
		{
			double x, y, z;
			ConvertRaDeToPosition3D( ra, de, out x, out y, out z );
			return new Vector3( (float)x, (float)y, (float)z );
		}
		// no premade vector3 conversion cause, size lost may occur with vector3
		public static void ConvertRaDeToPosition3D( double ra, double de, MDist distance, ref MSpace position ) // maybe implement this as an function inside MSpace class
		{
			// Scales the unit direction by the distance in the space NormalizeSpace settles on,
			// then writes both vector and space into the caller's MSpace.
			double x, y, z;
			ConvertRaDeToPosition3D( ra, de, out x, out y, out z );
			double size = distance.size;
			int space = distance.space;
			// Size and space are adjusted together, so the product below stays in the same units
			// as the stored space.
			Metrics.NormalizeSpace( ref size, ref space );

			position.SetVector( (float)( x * size ), (float)( y * size ), (float)( z * size ) );
			position.space = space;
		}
		public static Vector3 ConvertRaDeToPosition3D( Vector2 raDe )
		{
			return ConvertRaDeToPosition3D( raDe.x, raDe.y );
		}
		/// <summary>
		/// Double-precision twin of the float overload. The ecliptic tilt is applied with an
		/// explicit rotation instead of the quaternion.
		/// </summary>
		public static void ConvertRaDeToPosition3D( double ra, double de, out double posX, out double posY, out double posZ )
		{
			double x = - ( ( ra / 24.0 ) * 360.0 - 90.0 ) * Math.PI / 180.0;
			double y = de * Math.PI / 180.0;
			double sin1 = Math.Sin( x );
			double cos1 = Math.Cos( x );
			double sin2 = Math.Sin( y );
			double cos2 = Math.Cos( y );
			double vectorUnrotatedX = cos2 * sin1;
			double vectorUnrotatedY = sin2;
			double vectorUnrotatedZ = cos2 * cos1;
			double radian = 23.4393 * Math.PI / 180.0;
			// The names are swapped: sinR holds the cosine and cosR the sine. With them, posY =
			// y·cos − z·sin and posZ = y·sin + z·cos, the same X-axis rotation as
			// EquatorialToEclipticPlaneRotation.
			double sinR = Math.Cos( radian );
			double cosR = Math.Sin( radian );
			posX = vectorUnrotatedX;
			posY = vectorUnrotatedY * sinR - vectorUnrotatedZ * cosR;
			posZ = vectorUnrotatedY * cosR + vectorUnrotatedZ * sinR;
		}
		/// <summary>
		/// Inverse of ConvertRaDeToPosition3D: it removes the ecliptic tilt, takes the azimuth of X
		/// over Z and the elevation above the XZ plane, then maps the azimuth back to hours. For
		/// example, a direction along +Z gives x = 0 and RA = 90/360·24 = 6h.
		/// </summary>
		public static Vector2 ConvertPosition3DToRaDe( Vector3 position ) // measured in parsecs, could be improved by forcing size to not be calculated for nothing
		{
			position = EclipticToEquatorialPlaneRotation * position;

			float px = position.x * position.x;
			float pz = position.z * position.z;
			// Elevation uses the horizontal length sqrt(x²+z²), so the input does not have to be
			// unit length.
			float x = Deg.normalize( Mathf.Atan2( position.x, position.z ) * ( 180.0f / Mathf.PI ) );
			float y = ( Mathf.Atan2( position.y, Mathf.Sqrt( px + pz ) ) ) * ( 180.0f / Mathf.PI );

			float r1 = ( ( -x + 90.0f ) / 360.0f ) * 24.0f;
			float d1 = y;
			// Wraps RA into the range [0, 24).
			if( r1 < 0.0f )
				r1 += 24.0f;
			if( r1 >= 24.0f )
				r1 -= 24.0f;
			return new Vector2( r1, d1 );
		}
		/// <summary>
		/// Same conversion with double trigonometry, although the input components are still float.
		/// </summary>
		public static void ConvertPosition3DToRaDe( Vector3 position, out double ra, out double de ) // measured in parsecs, could be improved by forcing size to not be calculated for nothing
		{
			position = EclipticToEquatorialPlaneRotation * position;

			double px = position.x * position.x;
			double pz = position.z * position.z;
			double x = Deg.normalize( Math.Atan2( position.x, position.z ) * ( 180.0 / Math.PI ) );
			double y = ( Math.Atan2( position.y, Math.Sqrt( px + pz ) ) ) * ( 180.0 / Math.PI );

			double r1 = ( ( -x + 90.0 ) / 360.0 ) * 24.0;
			double d1 = y;
			if( r1 < 0.0 ) r1 += 24.0;
			if( r1 >= 24.0 ) r1 -= 24.0;
			ra = r1;
			de = d1;
		}

		//
		// conversion and relative space between two ra de positions
		//
		public static void ComputeRelativePosition3DBetweenTwoRaDePositions( double _raTo, double _deTo, double _raFrom, double _deFrom, MDist _distTo, MDist _distFrom, out Vector3 relativeVector, out int relativeSpace )
		{
			// get xyz vector to positions
			double xTo, yTo, zTo;
			// Unit directions of both points in the ecliptic frame.
			ConvertRaDeToPosition3D( _raTo, _deTo, out xTo, out yTo, out zTo );
			double xFrom, yFrom, zFrom;
			ConvertRaDeToPosition3D( _raFrom, _deFrom, out xFrom, out yFrom, out zFrom );
			// this method assumes that the distances are already normalized and in parsecs to avoid extra allocations inside method and improve performance

			// compute relative spaces and space
			int relativeSpace_from = _distTo.GetNormalizedSpace();
			// Names are crossed: relativeSpace_from comes from _distTo and relativeSpace_to from
			// _distFrom. Only their average is used. Integer division truncates, so spaces 16 and
			// 13 give 14.
			int relativeSpace_to = _distFrom.GetNormalizedSpace();
			int relativeSpace_average = ( relativeSpace_from + relativeSpace_to ) / 2;
			// Both distances are expressed in the shared average space, so the scaled vectors can
			// be subtracted directly.
			double sizeTo = _distTo.GetSize( relativeSpace_average );
			double sizeTo2 = _distFrom.GetSize( relativeSpace_average );

			// compute relative vector
			double relativeX = xTo * sizeTo - xFrom * sizeTo2;
			double relativeY = yTo * sizeTo - yFrom * sizeTo2;
			double relativeZ = zTo * sizeTo - zFrom * sizeTo2;
			double relativeDistance = Math.Sqrt( relativeX * relativeX + relativeY * relativeY + relativeZ * relativeZ );

			// cant simplify this exactly yet since there is still singularities occuring
			double newSize = relativeDistance;
			int newSpace = relativeSpace_average;
			// The length is renormalized into a fitting space, and the unit direction is scaled by
			// the new size. When the two points coincide the length is 0 and the components become
			// NaN.
			Metrics.NormalizeSpace( ref newSize, ref newSpace );
			relativeX = ( ( relativeX / relativeDistance ) * newSize );
			relativeY = ( ( relativeY / relativeDistance ) * newSize );
			relativeZ = ( ( relativeZ / relativeDistance ) * newSize );
			relativeVector = new Vector3( (float)relativeX, (float)relativeY, (float)relativeZ );
			relativeSpace = newSpace;
		}
		public static void ComputeRelativePosition3DBetweenTwoRaDePositions( double _raTo, double _deTo, double _raFrom, double _deFrom, MDist _distTo, MDist _distFrom, ref MSpace relativePosition ) // maybe implement this as an function inside MSpace class
		{
			Vector3 vector;
			int space;
			ComputeRelativePosition3DBetweenTwoRaDePositions( _raTo, _deTo, _raFrom, _deFrom, _distTo, _distFrom, out vector, out space );
			// Copies the float vector and its space into the caller's MSpace.
			relativePosition.vector = vector;
			relativePosition.space = space;
		}

		// Angle Conversions

		public static void ConvertAngleToVars( double ra, out float raSg, out int raHo, out int raMi, out double raSe )
		{
			// Splits an angle into sign, whole units, minutes and seconds of its absolute value.
			// For example, -1.5125 gives sign -1, 1, 30 and 45 (0.5125·60 = 30.75, then 0.75·60 =
			// 45). A zero angle gives sign 0, which the labels treat as positive.
			double hour = ra;
			raSg = Math.Sign( hour );
			hour = Math.Abs( hour );
			raHo = (int)hour;
			hour -= (double)raHo;
			hour *= 60.0;
			raMi = (int)hour;
			hour -= (double)raMi;
			hour *= 60.0;
			raSe = hour;
		}
		public static void ConvertRaDeToLabels( double ra, double de, out string raLabel, out string deLabel )
		{
			float raSg; int raHo; int raMi; double raSe;
			float deSg; int deHo; int deMi; double deSe;
			ConvertAngleToVars( ra, out raSg, out raHo, out raMi, out raSe );
			ConvertAngleToVars( de, out deSg, out deHo, out deMi, out deSe );
			// Seconds are rounded to the nearest quarter. For example, 12.3 becomes round(49.2)/4
			// = 12.25.
			raLabel = ( raSg >= 0 ? "" : "-" ) + raHo + "h " + raMi + "m " + ( Math.Round( raSe * 4.0 ) / 4.0 ) + "s";
			deLabel = ( deSg >= 0 ? "" : "-" ) + deHo + "° " + deMi + "′ " + ( Math.Round( deSe * 4.0 ) / 4.0 ) + "″";
		}

		//
		// Localization Related Sponge
		//
		private static string localizedLang = "";
		/// <summary>
		/// Static cache of localized unit words, refreshed only when the language code changes.
		/// Only their first characters are used in the labels.
		/// </summary>
		private static string localizedTextHour = "";
		private static string localizedTextMin = "";
		private static string localizedTextSec = "";
		private static void UpdateLocalizedLang()
		{
			if( localizedLang != I2.Loc.LocalizationManager.CurrentLanguageCode )
			{
				localizedLang = I2.Loc.LocalizationManager.CurrentLanguageCode;
				localizedTextHour = I2.Loc.LocalizationManager.GetTranslation( "basics/time/hour" );
				localizedTextMin = I2.Loc.LocalizationManager.GetTranslation( "basics/time/minute" );
				localizedTextSec = I2.Loc.LocalizationManager.GetTranslation( "basics/time/second" );
			}
		}
		public static string ConvertRaToLabelsLocalizedTMPro( double ra )
		{
			// Must run first so the cached unit words match the current language. An empty
			// translation would make the [0] index below throw.
			UpdateLocalizedLang();

			float raSg; int raHo; int raMi; double raSe;
			ConvertAngleToVars( ra, out raSg, out raHo, out raMi, out raSe );
			// TextMeshPro rich text: <nobr> keeps the label on one line, and the unit initials are
			// bold superscripts. D2 pads hours and minutes to two digits, and "00.00" gives
			// seconds two decimals.
			return "<nobr>" + ( raSg >= 0 ? "" : "-" ) +
				raHo.ToString( "D2" ) + "<sup><b>" + localizedTextHour[ 0 ] + "</b></sup> " +
				raMi.ToString( "D2" ) + "<sup><b>" + localizedTextMin[ 0 ] + "</b></sup> " +
				raSe.ToString( "00.00" ) + "<sup><b>" + localizedTextSec[ 0 ] + "</b></sup></nobr>";
		}
		public static string ConvertDeToLabelsLocalizedTMPro( double de )
		{
			UpdateLocalizedLang();

			float deSg; int deHo; int deMi; double deSe;
			ConvertAngleToVars( de, out deSg, out deHo, out deMi, out deSe );
			// Declination always carries an explicit + or -, and marks degrees with a bold
			// superscript O.
			return "<nobr>" + ( deSg >= 0 ? "+" : "-" ) +
				deHo.ToString( "D2" ) + "<sup><b>O</b></sup> " +
				deMi.ToString( "D2" ) + "<b>′</b> " + deSe.ToString( "00.00" ) + "<b>″</b></nobr>";
		}
		/// <summary>
		/// Joins both labels with a comma.
		/// </summary>
		public static string ConvertRaDeToLabels( double ra, double de )
		{
			string raLabel; string deLabel;
			ConvertRaDeToLabels( ra, de, out raLabel, out deLabel );
			return raLabel + ", " + deLabel;
		}

		//
		// Precession
		//

		public static void Precess( float ra1, float dec1, float epoch1, float epoch2, out float ra2, out float dec2 )
		{
			// Expects RA and Dec in radians and epochs in years. It rotates the unit direction by
			// the three angles z, theta and zeta, which are polynomials in elapsed time, and
			// converts back to radians.
			float degree = Mathf.Deg2Rad;

			// One arcsecond in radians: the angle polynomials below are in arcseconds.
			float secToRadi = degree / 3600;
			float[] position = new float[] { 0, 0, 0 }; float[] result;

			float cosineDec = Mathf.Cos( dec1 );
			// Unit vector with X toward RA 0 and Z toward the pole.
			position = new float[] { cosineDec * Mathf.Cos( ra1 ), cosineDec * Mathf.Sin( ra1 ), Mathf.Sin( dec1 ) };

			// t is the span between epochs in thousands of years (2000 to 2050 gives 0.05). t2 is
			// the start epoch's offset from 1900 in the same units.
			float t = 0.001f * ( epoch2 - epoch1 );
			float t2 = 0.001f * ( epoch1 - 1900 );
			float z = secToRadi * t * ( 23042.53f + t2 * ( 139.75f + 0.06f * t2 ) + t * ( 30.23f - 0.27f * t2 + 18f * t ) );
			float theta = secToRadi * t * t * ( 79.27f + 0.66f * t2 + 0.32f * t ) + z;
			float zeta = secToRadi * t * ( 20046.85f - t2 * ( 85.33f + 0.37f * t2 ) + t * ( -42.67f - 0.37f * t2 - 41.8f * t ) );

			float sinz = Mathf.Sin( z );
			float sintheta = Mathf.Sin( theta );
			float sinzeta = Mathf.Sin( zeta );

			float cosz = Mathf.Cos( z );
			float costheta = Mathf.Cos( theta );
			float coszeta = Mathf.Cos( zeta );

			// Rows of the combined rotation. Each result component below is the dot product of one
			// row with the position.
			float[,] rotation = new float[3, 3];

			rotation[ 0, 0 ] = cosz * costheta * coszeta - sinz * sinzeta;
			rotation[ 0, 1 ] = -cosz * sintheta -  sinz * costheta * coszeta;
			rotation[ 0, 2 ] = -costheta * sinzeta;
			rotation[ 1, 0 ] = sinz * costheta + cosz * sintheta * coszeta;
			rotation[ 1, 1 ] = cosz * costheta -  sinz * sintheta * coszeta;
			rotation[ 1, 2 ] = -sintheta * sinzeta;
			rotation[ 2, 0 ] = cosz * sinzeta;
			rotation[ 2, 1 ] = -sinz * sinzeta;
			rotation[ 2, 2 ] = coszeta;

			result = new float[] { 0, 0, 0 };

			for (int i = 0; i < 3; i++)
			{
				result[i] = rotation[ i, 0 ] * position[ 0 ] + rotation[ i, 1 ] * position[ 1 ] + rotation[ i, 2 ] * position[ 2 ];
			}

			// Atan2 returns values in (-π, π], so negative RA is moved into [0, 2π). Dec comes
			// from the Z component of the still-unit vector.
			ra2 = Mathf.Atan2( result[ 1 ], result[ 0 ] );
			if (ra2 < 0) ra2 = ra2 + 2 * Mathf.PI;
			dec2 = Mathf.Asin( result[ 2 ] );
		}
		/// <summary>
		/// Degree-based wrapper: RA hours become radians (6h → π/2), Dec degrees become radians,
		/// and the results are converted back to hours and degrees.
		/// </summary>
		public static void PrecessHrDeg( float ra1, float de1, float epoch1, float epoch2, out float ra2, out float de2 )
		{
			Precess( ( ra1 / 24.0f ) * 360.0f * ( Mathf.PI / 180.0f ), de1 * Mathf.PI / 180.0f, epoch1, epoch2, out ra2, out de2 );
			ra2 = ra2 * ( 24.0f / ( 2.0f * Mathf.PI ) );
			de2 = de2 * ( 180.0f / Mathf.PI );
		}
		public static Vector2 PrecessHrDeg( Vector2 raDe, float epoch1, float epoch2 )
		{
			float ra2, de2;
			PrecessHrDeg( raDe.x, raDe.y, epoch1, epoch2, out ra2, out de2 );
			return new Vector2( ra2, de2 );
		}

		//
		// Star Luminocity, Distance etc. Formula Computations
		//

		public static float ComputeAbsoluteMagnitudeFromDistancePC( float apparentMagnitude, float distancePC )
		{
			// Distance modulus M = m − 5·log10(d) + 5. For example, m = 0 at 10 pc gives M = 0.
			return apparentMagnitude - 5.0f * Mathf.Log10( distancePC ) + 5;
		}
		public static float ComputeAbsoluteMagnitudeFromDistanceSpace16( float apparentMagnitude, float distanceSpace16 )
		{
			// Dividing by 3.0856776 turns the space-16 distance into parsecs, as the matching PC
			// overload shows.
			return apparentMagnitude - 5.0f * Mathf.Log10( distanceSpace16 / 3.0856776f ) + 5;
		}
		public static float ComputeApparentMagnitudeFromDistancePC( float absoluteMagnitude, float distancePC )
		{
			return absoluteMagnitude + 5.0f * Mathf.Log10( distancePC ) - 5;
		}
		public static float ComputeApparentMagnitudeFromDistanceSpace16( float absoluteMagnitude, float distanceSpace16 )
		{
			return absoluteMagnitude + 5.0f * Mathf.Log10( distanceSpace16 / 3.0856776f ) - 5;
		}
		public static float ComputeDistancePCFromApparentMagnitude( float absoluteMagnitude, float apparentMagnitude )
		{
			// Inverse of the distance modulus: d = 10^((m − M + 5)/5). For example, m − M = 5
			// gives 100 pc.
			return Mathf.Pow( 10.0f, ( apparentMagnitude - absoluteMagnitude + 5.0f ) / 5.0f );
		}
		public static float ComputeDistanceSpace16FromApparentMagnitude( float absoluteMagnitude, float apparentMagnitude )
		{
			return Mathf.Pow( 10.0f, ( apparentMagnitude - absoluteMagnitude + 5.0f ) / 5.0f ) * 3.0856776f;
		}
		// this function may have small inaccuracies but should be speed optimized anyway no allocations
		public static float ComputeStarRadiusRatio( float surfaceTemperatureK, float absMag )
		{
			if( float.IsNaN( surfaceTemperatureK ) || float.IsNaN( absMag ) )
				return float.NaN;
			return Mathf.Pow( 5780.0f / surfaceTemperatureK, 2.0f ) * Mathf.Pow( Mathf.Pow( 2.512f, 4.83f - absMag ), 1.0f / 2.0f );
		}
		/// <summary>
		/// Multiplies the ratio by 695.7 in space 6 and normalizes. Despite its name, diameter
		/// holds this radius value. NaN, zero or negative ratios return false with radius NaN and
		/// space 0.
		/// </summary>
		public static bool ComputeStarRadius( float radiusRatio, out float radius, out int space )
		{
			radius = float.NaN;
			space = 0;

			if( float.IsNaN( radiusRatio ) || radiusRatio <= 0.0f )
				return false;

			double diameter = radiusRatio * ( 695.7d );
			int space2 = 6;
			Metrics.NormalizeSpace( ref diameter, ref space2 );
			radius = (float)diameter; space = space2;
			return true;
		}
		/// <summary>
		/// MDist wrapper. On failure it clears the target instead of leaving old values in it.
		/// </summary>
		public static bool ComputeStarRadius( float radiusRatio, ref MDist radius )
		{
			float radius2; int space;
			bool success = ComputeStarRadius( radiusRatio, out radius2, out space );
			if( !success )
			{
				radius.Clear();
				return false;
			}
			radius.size = radius2; radius.space = space;
			return true;
		}
		/// <summary>
		/// Physical width subtended by an angle at a distance: tan(angle)·distance in the
		/// distance's space, then normalized. For example, 1 arcsecond is about 4.848e-6 times the
		/// distance.
		/// </summary>
		public static void ComputeSizeFromAngleSecAndDistance( float _angleSec, MDist distance, out float size, out int space )
		{
			double angleDegree = _angleSec / 3600.0;
			double angleRadian = ( angleDegree ) * Math.PI / 180.0;
			double width1Meter = ( Math.Tan( angleRadian ) * distance.size );
			int space2 = distance.space;
			Metrics.NormalizeSpace( ref width1Meter, ref space2 );
			size = (float)width1Meter; space = space2;
		}
		public static void ComputeSizeFromAngleSecAndDistance( float _angleSec, MDist distance, ref MDist size )
		{
			float size1; int space1;
			ComputeSizeFromAngleSecAndDistance( _angleSec, distance, out size1, out space1 );
			size.size = size1; size.space = space1;
		}
		/// <summary>
		/// Luminosity relative to the Sun: 10^(-0.4·(M − 4.83)). For example, M = -0.17 gives 100.
		/// </summary>
		public static float ComputeStarLuminosityRelativeFromAbsoluteMagnitude( float absMag )
		{
			return Mathf.Pow( 10.0f, ( -0.4f * ( absMag - 4.83f ) ) );
		}

		// - CONVERSIONS - //
		//
		// star data delegates and converters
		//
		public static float ConvertColorIndexToTemperatureK( float colorIndex, SpectralClass specClass )
		{
			if( specClass == null || float.IsNaN( colorIndex ) )
				return float.NaN;
			Equation equation = ConvertColorIndexToTemperatureK_GetEquation( specClass.yerkesClass );
			if( equation == null )
				return float.NaN;
			return equation( colorIndex );
		}
		/// <summary>
		/// No closed-form inverse exists, so the color index is found by numeric search: start 0.5,
		/// step 0.5, stop within 10 K or after 50 iterations.
		/// </summary>
		public static float ConvertTemperatureKToColorIndex( float temperatureK, SpectralClass specClass )
		{
			if( specClass == null || float.IsNaN( temperatureK ) )
				return float.NaN;
			Equation equation = ConvertColorIndexToTemperatureK_GetEquation( specClass.yerkesClass );
			if( equation == null )
				return float.NaN;
			return IterateValueToLinearEquationResult( equation, temperatureK, 0.5f, 0.5f, 10, 50 );
		}

		private delegate float Equation( float n );
		private static Equation ConvertColorIndexToTemperatureK_GetEquation( SpectralClass.YerkesClass yerkerClass )
		{
			// Main Sequence Stars and Giants Stars
			if( yerkerClass == SpectralClass.YerkesClass.V || yerkerClass == SpectralClass.YerkesClass.IV || yerkerClass == SpectralClass.YerkesClass.III || yerkerClass == SpectralClass.YerkesClass.II || yerkerClass == SpectralClass.YerkesClass.VII || yerkerClass == SpectralClass.YerkesClass.VI )
				return new Equation( ConvertColorIndexToTemperatureK_MainSequenceStarsAndGiants );
			// Super Giant Stars
			if( yerkerClass == SpectralClass.YerkesClass.Ia || yerkerClass == SpectralClass.YerkesClass.Iab || yerkerClass == SpectralClass.YerkesClass.Ib || yerkerClass == SpectralClass.YerkesClass.I )
				return new Equation( ConvertColorIndexToTemperatureK_SuperGiants );
			// Special Subtypes With Both Super And Main Data Types Not Researched Yet
			return new Equation( ConvertColorIndexToTemperatureK_MainSequenceStarsAndGiants );
		}
		/// <summary>
		/// log10 of temperature as a seventh-degree polynomial of color index. For example, index 0
		/// gives 10^3.979 ≈ 9530 K.
		/// </summary>
		private static float ConvertColorIndexToTemperatureK_MainSequenceStarsAndGiants( float colorIndex ) { return Mathf.Pow( 10.0f, ( 3.979145f + ( -0.65449923f*colorIndex ) + ( 1.74069f*Mathf.Pow( colorIndex, 2.0f ) ) + ( -4.608815f*Mathf.Pow( colorIndex, 3.0f ) ) + ( 6.7925997f*Mathf.Pow( colorIndex, 4.0f ) ) + ( -5.3969097f*Mathf.Pow( colorIndex, 5.0f ) ) + ( 2.1929703f*Mathf.Pow( colorIndex, 6.0f ) ) + ( -0.35949573f*Mathf.Pow( colorIndex, 7.0f ) ) ) ); }
		/// <summary>
		/// Fifth-degree curve for supergiants. For example, index 0 gives 10^4.0126 ≈ 10290 K.
		/// </summary>
		private static float ConvertColorIndexToTemperatureK_SuperGiants( float colorIndex )                   { return Mathf.Pow( 10.0f, ( 4.01256f + ( -1.0550431f*colorIndex ) + ( 2.1333945f*Mathf.Pow( colorIndex, 2.0f ) ) + ( -2.4597697f*Mathf.Pow( colorIndex, 3.0f ) ) + ( 1.3494239f*Mathf.Pow( colorIndex, 4.0f ) ) + ( -0.28394258f*Mathf.Pow( colorIndex, 5.0f ) ) ) ); }
		/// <summary>
		/// Searches for an input whose output lies within accuracy of findResult, assuming the
		/// curve is monotonic near valueStart. deltaGradient records whether the curve rises there,
		/// and searchGradient then points toward the target. When the iterations run out, it
		/// returns the best input found so far.
		/// </summary>
		private static float IterateValueToLinearEquationResult( Equation equation, float findResult, float valueStart, float stepStart, float accuracy, int maxIterations )
		{
			float valuePtr = valueStart;
			float result = equation( valuePtr );
			float delta = Mathf.Abs( result - findResult );
			if( delta < accuracy ) return valuePtr;
			float deltaGradient = ( ( equation( valuePtr + stepStart ) > result ) ? 1.0f : -1.0f );
			float searchGradient = ( ( result < findResult ) ? 1.0f : -1.0f ) * deltaGradient;
			float valueStep = stepStart;
			for( int i = 0; i < maxIterations; i++ )
			{
				float valueSol = valuePtr + valueStep * searchGradient;
				float resultSol = equation( valueSol );
				float deltaSol = Mathf.Abs( resultSol - findResult );
				if( deltaSol < accuracy ) return valueSol;
				// The trial is still on the same side of the target, so it is accepted. The step
				// doubles when the trial closed less than half of the remaining gap.
				if( ( ( resultSol < findResult ) ? 1.0f : -1.0f ) * deltaGradient == searchGradient ) // get closer
				{
					if( deltaSol > delta * 0.5f )
						valueStep *= 2.0f; // big step / dig
					valuePtr = valueSol;
					result = resultSol;
					delta = deltaSol;
				}
				else // iterate and get closer
				{
					// The trial overshot, so the step halves. If the overshoot still lands closer,
					// the search moves there and reverses direction.
					valueStep *= 0.5f;
					if( deltaSol < delta )
					{
						valuePtr = valueSol;
						result = resultSol;
						delta = deltaSol;
						searchGradient *= -1.0f;
					}
				}
			}
			return valuePtr;
		}

		//
		// serialization of tree nodes and unity serialization wide strings
		//
		public void OnBeforeSerialize() // this could be optimized away by displaying serialized version as inspector label (maybe)
		{
			// Flattens all root trees into one string joined by DelimeterNode. idNext runs across
			// every tree so each node gets a unique id, and each node records its parent's id. For
			// example, a root with two children gives ids 0, 1 and 2, with parents -1, 0 and 0.
			starSystemsSerialized = "";
			int idNext = 0;
			if( starSystems.Count > 0 )
			{
				starSystemsSerialized = starSystems[ 0 ].SerializeStringIncludingChilds( ref idNext );
				for( int i = 1; i < starSystems.Count; i++ )
				{
					starSystemsSerialized += SeriDataNode.DelimeterNode + starSystems[ i ].SerializeStringIncludingChilds( ref idNext );
				}
			}
		}
		public void OnAfterDeserialize()
		{
			// Sets the default culture for threads to invariant. The float.Parse calls here and
			// the float-to-string concatenations in serialization both depend on the active
			// culture's decimal separator.
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
			// RemoveEmptyEntries makes an empty string produce no nodes, which leaves starSystems
			// empty.
			string[] starSerialized = starSystemsSerialized.Split( new string[] { SeriDataNode.DelimeterNode }, StringSplitOptions.RemoveEmptyEntries );
			List<SeriDataNode> nodes = new List<SeriDataNode>();
			for( int i = 0; i < starSerialized.Length; i++ )
			{
				nodes.Add( SeriDataNode.DeserializeString( starSerialized[ i ] ) );
			}
			// The tree is replaced wholesale. The lazily built star-ID dictionaries are not reset
			// here.
			starSystems.Clear();
			for( int i = 0; i < nodes.Count; i++ )
			{
				// Parent links are rebuilt by a linear scan over all nodes. Nodes whose parent id
				// is not found are logged and left out of the tree.
				int nodeParentID = nodes[ i ].serializedIDParent;
				if( nodeParentID == -1 )
				{
					starSystems.Add( nodes[ i ] );
				}
				else
				{
					bool findResult = false;
					for( int k = 0; k < nodes.Count; k++ )
					{
						if( k != i && nodeParentID == nodes[ k ].serializedID )
						{
							nodes[ i ].parent = nodes[ k ];
							nodes[ k ].childs.Add( nodes[ i ] );
							findResult = true;
						}
					}
					if( !findResult )
						Debug.LogError( "Node Deserialization Error : Could Not Find Serialized Parent ID[" + nodeParentID + "]" );
				}
			}
		}

		//
		// Star Nodes
		//
		public class Node
		{
			/// <summary>
			/// Not assigned anywhere in this class; nodes receive StarsData as a method argument
			/// instead.
			/// </summary>
			public StarsData starsData;
			public enum NodeType
			{
				/// <summary>
				/// Star nodes are individual stars. Base nodes group child nodes, and the first
				/// child is treated as the primary branch throughout.
				/// </summary>
				Star, // static node
				Base // subbody of multiple stars
			};
			/// <summary>
			/// Holds ids read from the last deserialization. Serialization assigns fresh ids from
			/// idNext and does not write them back here.
			/// </summary>
			public int serializedID = -1;
			public int serializedIDParent = -1; // -1 : no parent
			public NodeType nodeType = NodeType.Base;
			public Node parent;
			public List<Node> childs = new List<Node>();
			public string nameUnique = ""; // these are for manual naming
			public string nameQueue = ""; // these are for automatic generated pair letters (for multiple star systems for example)
			/// <summary>
			/// A manual name takes precedence over the generated pair letter.
			/// </summary>
			public string name => string.IsNullOrEmpty( nameUnique ) ? nameQueue : nameUnique;
			public int HIPID = -1;
			/// <summary>
			/// Resolved from HIPID by InitStarIDs. It stays -1 when the HIP number is absent from
			/// the catalogue.
			/// </summary>
			public int starID = -1;
			public string specType = "";
			/// <summary>
			/// Filled lazily by GetSpecClass or GetSpecClassNearestMain.
			/// </summary>
			public SpectralClass specClass; // if specType == null, then this value is still null
			public float absMag = float.NaN;
			public float colorIndex = float.NaN;
			/// <summary>
			/// Cache of the helper-table color index used when no node in the chain has one.
			/// </summary>
			public float colorIndexCalculated = float.NaN;
			public MSpace position; // absolute space using only one 16 space int
			public MSpace positionRelative;
			public double ra = double.NaN;
			public double de = double.NaN;
			public MDist smAxis;
			public StarData starData;
			public OrbitalData orbitalData;
			//
			// Node Serialization
			//
			public const string DelimeterNode = "<NODE>";
			public const string DelimeterBlock = "<BLOCK>";
			public const string DelimeterVariable = "<VAR>";
			/// <summary>
			/// Writes 14 &lt;VAR&gt;-separated node fields, then the star block and orbit block
			/// after &lt;BLOCK&gt;. Descendants follow in pre-order, each preceded by &lt;NODE&gt;.
			/// NaN floats are written as "NaN" and parse back as NaN.
			/// </summary>
			public string SerializeStringIncludingChilds( ref int idNext, int idParent = -1 )
			{
				int curr = idNext;
				// get node block
				string node = curr + DelimeterVariable +
					idParent + DelimeterVariable +
					( nodeType == SeriDataNode.NodeType.Base ? "0" : "1" ) + DelimeterVariable +
					nameUnique + DelimeterVariable +
					nameQueue + DelimeterVariable +
					HIPID + DelimeterVariable +
					starID + DelimeterVariable +
					specType + DelimeterVariable +
					absMag + DelimeterVariable +
					colorIndex + DelimeterVariable +
					ra + DelimeterVariable +
					de + DelimeterVariable +
					( position != null ? position.SerializeString() : "" ) + DelimeterVariable +
					( positionRelative != null ? positionRelative.SerializeString() : "" );
				// Null sub-objects become empty blocks, which DeserializeString reads as absent.
				string star = starData != null ? starData.SerializeString() : "";
				string orbit = orbitalData != null ? orbitalData.SerializeString() : "";
				// get node block
				string blocks = node + DelimeterBlock + star + DelimeterBlock + orbit;
				// next id
				idNext++;
				// get child nodes
				for( int i = 0; i < childs.Count; i++ )
					blocks += DelimeterNode + childs[ i ].SerializeStringIncludingChilds( ref idNext, curr );
				return blocks;
			}
			/// <summary>
			/// Rebuilds one node without parent links. Wrong block or field counts are logged, but
			/// parsing still continues.
			/// </summary>
			public static SeriDataNode DeserializeString( string source )
			{
				string[] blocks = source.Split( new string[] { DelimeterBlock }, StringSplitOptions.None );
				string[] node = blocks[ 0 ].Split( new string[] { DelimeterVariable }, StringSplitOptions.None );
				if( blocks.Length != 3 )
					Debug.LogError( "StarNode Deserialization Error : Block Count Must Be 3 : Current[" + blocks.Length + "]" );
				if( node.Length != 14 )
					Debug.LogError( "StarNode Deserialization Error : Vars Count Must Be 14 : Current[" + node.Length + "]" );
				SeriDataNode star = new SeriDataNode();
				star.serializedID = int.Parse( node[ 0 ] );
				star.serializedIDParent = int.Parse( node[ 1 ] );
				// "0" gives Base, and any other value gives Star.
				star.nodeType = ( node[ 2 ] == "0" ? SeriDataNode.NodeType.Base : SeriDataNode.NodeType.Star );
				star.nameUnique = node[ 3 ];
				star.nameQueue = node[ 4 ];
				star.HIPID = int.Parse( node[ 5 ] );
				star.starID = int.Parse( node[ 6 ] );
				star.specType = node[ 7 ];
				star.absMag = float.Parse( node[ 8 ] );
				star.colorIndex = float.Parse( node[ 9 ] );
				// RA and Dec are parsed through float before being stored as double.
				star.ra = float.Parse( node[ 10 ] );
				star.de = float.Parse( node[ 11 ] );
				// An MSpace is created even for empty text, so position is non-null afterwards.
				// GetPosition tests its size instead.
				star.position = new MSpace();
				if( !string.IsNullOrEmpty( node[ 12 ] ) )
					star.position.DeserializeString( node[ 12 ] );
				star.positionRelative = new MSpace();
				if( !string.IsNullOrEmpty( node[ 13 ] ) )
					star.positionRelative.DeserializeString( node[ 13 ] );
				// deserialize star and orbital data
				if( !string.IsNullOrEmpty( blocks[ 1 ] ) )
				{
					star.starData = new StarData();
					star.starData.DeserializeString( blocks[ 1 ] );
					// Back-references let StarData and OrbitalData reach the node's neighbours for
					// their estimates.
					star.starData.parent = star;
				}
				if( !string.IsNullOrEmpty( blocks[ 2 ] ) )
				{
					star.orbitalData = new OrbitalData();
					star.orbitalData.DeserializeString( blocks[ 2 ] );
					star.orbitalData.parent = star;
				}
				// done
				return star;
			}
			//
			// data get and tools
			//
			public string GetSystemNameCombined( StarsData data, bool bfAbbr = true )
			{
				// Recurses to the parent first, so the root answers first. The root returns its
				// name, or else the designation of the first HIP number anywhere in its tree. This
				// node's own values matter only when that chain comes back empty.
				string systemName;
				if( parent != null )
				{
					systemName = parent.GetSystemNameCombined( data, bfAbbr );
					if( !string.IsNullOrEmpty( systemName ) )
						return systemName;
				}
				systemName = name;
				if( !string.IsNullOrEmpty( systemName ) )
					return systemName;
				int _hipID = GetFirstHIPID();
				if( _hipID != -1 )
				{
					// Linear lookup. A HIP number not in the catalogue skips the designation and
					// yields an empty result.
					int _starID = data.starHIPIDs.IndexOf( _hipID );
					if( _starID != -1 )
					{
						if( data.starBFDesignations.Get( _starID, out BayerFlamsteedDesignation bfDesig ) )
							return bfDesig.GetCombinedName( bfAbbr, bfAbbr );
						return "HIP " + data.starHIPIDs[ _starID ];
					}
				}
				return "";
			}
			//
			void InitStarIDs( StarsData starsData )
			{
				// Each node resolves its ID once per instance. Later changes to starHIPIDs are not
				// picked up.
				if( starIDsInitDone )
					return;
				starIDsInitDone = true;
				if( HIPID != -1 )
					starID = starsData.starHIPIDs.IndexOf( HIPID );
				foreach( Node child in childs )
					child.InitStarIDs( starsData );
			}
			bool starIDsInitDone = false;
			public void Init( StarsData starsData )
			{
				if( parent != null )
				{
					// Only a root may start initialization. A child returns after logging an
					// error.
					Debug.LogError( "init should be called only on root node" );
					return;
				}
				InitStarIDs( starsData );
			}
			void InitHierarchy( Node _parent = null )
			{
				parent = _parent;
				if( starData != null )
					starData.parent = this;
				if( orbitalData != null )
					orbitalData.parent = this;
			}
			/// <summary>
			/// Parses lazily and caches. An empty specType leaves the result null.
			/// </summary>
			public SpectralClass GetSpecClass()
			{
				if( specClass == null && !string.IsNullOrEmpty( specType ) )
					specClass = SpectralClass.Parse( specType );
				return specClass;
			}
			public Node GetRootNode()
			{
				if( parent != null )
					return parent.GetRootNode();
				return this;
			}
			/// <summary>
			/// The collectors append in pre-order without clearing the list, so callers must clear
			/// it between uses.
			/// </summary>
			public void GetAllNodes( ref List<Node> nodes )
			{
				nodes.Add( this );
				foreach( Node child in childs )
					child.GetAllNodes( ref nodes );
			}
			public List<Node> GetAllNodes()
			{
				List<Node> nodes = new List<Node>();
				GetAllNodes( ref nodes );
				return nodes;
			}
			/// <summary>
			/// Only Star-type nodes are collected, which leaves Base grouping nodes out.
			/// </summary>
			public void GetAllStarNodes( ref List<Node> starNodes )
			{
				if( nodeType == NodeType.Star )
					starNodes.Add( this );
				foreach( Node child in childs )
					child.GetAllStarNodes( ref starNodes );
			}
			public List<Node> GetAllStarNodes()
			{
				List<Node> starNodes = new List<Node>();
				GetAllStarNodes( ref starNodes );
				return starNodes;
			}
			public void GetAllNodesWithHIPID( ref List<Node> nodesWithHIPID )
			{
				if( HIPID != -1 )
					nodesWithHIPID.Add( this );
				foreach( Node child in childs )
					child.GetAllNodesWithHIPID( ref nodesWithHIPID );
			}
			public List<Node> GetAllNodesWithHIPID()
			{
				List<Node> nodesWithHIPID = new List<Node>();
				GetAllNodesWithHIPID( ref nodesWithHIPID );
				return nodesWithHIPID;
			}
			/// <summary>
			/// Keeps nodes whose HIP number exists in the catalogue, found with a linear IndexOf
			/// for each node.
			/// </summary>
			public void GetAllNodesWithStarID( StarsData starsData, ref List<Node> nodesWithStarID )
			{
				if( HIPID != -1 && starsData.starHIPIDs.IndexOf( HIPID ) != -1 )
					nodesWithStarID.Add( this );
				foreach( Node child in childs )
					child.GetAllNodesWithStarID( starsData, ref nodesWithStarID );
			}
			public List<Node> GetAllNodesWithStarID( StarsData starsData )
			{
				List<Node> nodesWithStarID = new List<Node>();
				GetAllNodesWithStarID( starsData, ref nodesWithStarID );
				return nodesWithStarID;
			}
			/// <summary>
			/// Follows only first children. A Base chain that ends without a Star yields null.
			/// </summary>
			public Node GetFirstMainStarNodeDownwards()
			{
				if( nodeType == NodeType.Star ) return this;
				if( childs.Count > 0 ) return childs[ 0 ].GetFirstMainStarNodeDownwards();
				return null;
			}
			public int GetNodesCount()
			{
				int count = 1;
				foreach( Node child in childs )
					count += child.GetNodesCount();
				return count;
			}
			/// <summary>
			/// Counts Star nodes in the subtree, including this node.
			/// </summary>
			public int GetStarsNodesCount()
			{
				int count = 0;
				if( nodeType == NodeType.Star )
					count++;
				foreach( Node child in childs )
					count += child.GetStarsNodesCount();
				return count;
			}
			/// <summary>
			/// Depth-first, returning the first match. Passing -1 matches the first node without a
			/// HIP number.
			/// </summary>
			public Node FindNodeHIPID( int _HIPID )
			{
				if( HIPID == _HIPID )
					return this;
				foreach( Node child in childs )
				{
					Node node = child.FindNodeHIPID( _HIPID );
					if( node != null )
						return node;
				}
				return null;
			}
			/// <summary>
			/// After appending, it removes every later duplicate in the whole list from the back.
			/// This runs at each recursion level, so entries already in the list before the call
			/// are deduplicated too.
			/// </summary>
			public void GetAllHIPIDs( ref List<int> list )
			{
				if( HIPID != -1 )
					list.Add( HIPID );
				foreach( Node child in childs )
					child.GetAllHIPIDs( ref list );
				for( int i = list.Count - 1; i >= 0; i-- )
				{
					if( list.IndexOf( list[ i ] ) != i )
						list.RemoveAt( i );
				}
			}
			public int GetFirstHIPID()
			{
				if( HIPID != -1 )
					return HIPID;
				foreach( Node child in childs )
				{
					int _HIPID = child.GetFirstHIPID();
					if( _HIPID != -1 )
						return _HIPID;
				}
				return -1;
			}
			public void GetAllStarIDs( ref List<int> list, StarsData starsData )
			{
				// Resolves IDs lazily so callers need not call Init first. Uncatalogued nodes add
				// nothing.
				InitStarIDs( starsData );
				if( starID != -1 )
					list.Add( starID );
				foreach( Node child in childs )
					child.GetAllStarIDs( ref list, starsData );
			}
			public int GetFirstStarID( StarsData starsData )
			{
				// Depth-first: the node's own ID wins over its children's.
				InitStarIDs( starsData );
				if( starID != -1 )
					return starID;
				foreach( Node child in childs )
				{
					int _starID = child.GetFirstStarID( starsData );
					if( _starID != -1 )
						return _starID;
				}
				return -1;
			}
			/// <summary>
			/// True when every link up to the root goes through a first child, which marks the
			/// primary star path.
			/// </summary>
			public bool IsPrimaryBranch()
			{
				if( parent == null )
					return true;
				if( parent.childs[ 0 ] == this )
					return parent.IsPrimaryBranch();
				return false;
			}
			/// <summary>
			/// Walks the tree as a graph from this node: own non-zero position first, then the
			/// parent side, then each child. It never goes back along the edge it arrived by, so
			/// the first positioned node reachable is returned. Only the outermost call logs a
			/// failure.
			/// </summary>
			public MSpace GetPosition( Node from = null )
			{
				// check if first index posiitons
				if( position != null && position.size != 0.0f )
					return position;
				MSpace space = null;
				// check top
				if( parent != null && from != parent )
				{
					space = parent.GetPosition( this );
					if( space != null )
						return space;
				}
				// check bottom
				foreach( Node child in childs )
				{
					if( child != from )
					{
						space = child.GetPosition( this );
						if( space != null )
							return space;
					}
				}
				// wasnt found so return null
				if( from == null )
					Debug.LogError( "position could not be found for node [" +name+ "] hip["+HIPID+"]" );
				return null;
			}
			/// <summary>
			/// Same neighbour walk as GetPosition, looking for a node with both RA and Dec set. A
			/// failure is logged as a plain message, not an error.
			/// </summary>
			public bool GetRaDe( out double _ra, out double _de, Node from = null )
			{
				_ra = double.NaN;
				_de = double.NaN;
				if( !double.IsNaN( ra ) && !double.IsNaN( de ) )
				{
					_ra = this.ra;
					_de = this.de;
					return true;
				}
				if( parent != null && parent != from )
				{
					if( parent.GetRaDe( out _ra, out _de, this ) )
						return true;
				}
				foreach( Node child in childs )
				{
					if( child != from )
					{
						if( child.GetRaDe( out _ra, out _de, this ) )
							return true;
					}
				}
				if( from == null )
					Debug.Log( "ra de could not be be found for node [" + name + "] hip[" + HIPID + "]" );
				return false;
			}
			/// <summary>
			/// Searches only along first-child links. It goes up only when this node is its
			/// parent's first child and down only into the first child, so a secondary star never
			/// inherits the primary's magnitude.
			/// </summary>
			public float GetAbsMagNearestMain( Node from = null )
			{
				if( !float.IsNaN( absMag ) )
					return absMag;
				float value = float.NaN;
				// check parent first
				if( parent != null && parent != from )
				{
					if( parent.childs.IndexOf( this ) == 0 )
					{
						value = parent.GetAbsMagNearestMain( this );
						if( !float.IsNaN( value ) )
							return value;
					}
				}
				// check childs second
				if( childs.Count > 0 && childs[ 0 ] != from )
				{
					value = childs[ 0 ].GetAbsMagNearestMain( this );
					if( !float.IsNaN( value ) )
						return value;
				}
				// return
				return float.NaN;
			}
			/// <summary>
			/// Apparent magnitude from the nearest position, expressed in space 16, and the nearest
			/// absolute magnitude along the primary chain. Either missing gives NaN.
			/// </summary>
			public float GetAppMagNearestMain()
			{
				MSpace position = GetPosition();
				if( position == null )
					return float.NaN;
				float absMag = GetAbsMagNearestMain();
				if( float.IsNaN( absMag ) )
					return float.NaN;
				return DrariFen.Stars.StarsData.ComputeApparentMagnitudeFromDistanceSpace16( absMag, position.GetSize( 16 ) );
			}
			/// <summary>
			/// Same first-child-only search as GetAbsMagNearestMain. Returns an empty string when
			/// nothing is found.
			/// </summary>
			public string GetSpecTypeNearestMain( Node from = null )
			{
				if( !string.IsNullOrEmpty( specType ) )
					return specType;
				string value = "";
				// check parent first
				if( parent != null && parent != from )
				{
					if( parent.childs.IndexOf( this ) == 0 )
					{
						value = parent.GetSpecTypeNearestMain( this );
						if( !string.IsNullOrEmpty( value ) )
							return value;
					}
				}
				// check childs second
				if( childs.Count > 0 && childs[ 0 ] != from )
				{
					value = childs[ 0 ].GetSpecTypeNearestMain( this );
					if( !string.IsNullOrEmpty( value ) )
						return value;
				}
				// return
				return "";
			}
			/// <summary>
			/// Caches the parsed result in specClass even when the type came from a neighbour, so
			/// GetSpecClass afterwards returns that neighbour's class.
			/// </summary>
			public SpectralClass GetSpecClassNearestMain()
			{
				if( specClass != null )
					return specClass;
				string specType = GetSpecTypeNearestMain();
				if( string.IsNullOrEmpty( specType ) )
					return null;
				specClass = SpectralClass.Parse( specType );
				return specClass;
			}
			/// <summary>
			/// Upward steps take the nearest value, but the downward step uses
			/// GetColorIndexBrightestMain, which takes the smallest value along the child's chain.
			/// </summary>
			public float GetColorIndexNearestMain( Node from = null )
			{
				if( !float.IsNaN( colorIndex ) )
					return colorIndex;
				float value;
				// check parent first
				if( parent != null && parent != from )
				{
					if( parent.childs.IndexOf( this ) == 0 )
					{
						value = parent.GetColorIndexNearestMain( this );
						if( !float.IsNaN( value ) )
							return value;
					}
				}
				// check childs second
				if( childs.Count > 0 && childs[ 0 ] != from )
				{
					value = childs[ 0 ].GetColorIndexBrightestMain( this );
					if( !float.IsNaN( value ) )
						return value;
				}
				// return
				return float.NaN;
			}
			/// <summary>
			/// Visits the primary chain through first-child links in both directions and keeps the
			/// smallest non-NaN color index, including this node's own.
			/// </summary>
			public float GetColorIndexBrightestMain( Node from = null )
			{
				float returnValue = colorIndex;
				// check parent first
				if( parent != null && parent != from )
				{
					if( parent.childs.IndexOf( this ) == 0 )
					{
						float value = parent.GetColorIndexBrightestMain( this );
						if( !float.IsNaN( value ) )
						{
							if( float.IsNaN( returnValue ) || returnValue > value )
								returnValue = value;
						}
					}
				}
				// check childs second
				if( childs.Count > 0 && childs[ 0 ] != from )
				{
					float value = childs[ 0 ].GetColorIndexBrightestMain( this );
					if( !float.IsNaN( value ) )
					{
						if( float.IsNaN( returnValue ) || returnValue > value )
							returnValue = value;
					}
				}
				// return
				return returnValue;
			}
			/// <summary>
			/// Keeps the smallest absolute magnitude along the primary chain, which is the
			/// brightest star because lower magnitudes are brighter.
			/// </summary>
			public float GetAbsMagBrightestMain( Node from = null )
			{
				float returnValue = absMag;
				// check parent first
				if( parent != null && parent != from )
				{
					if( parent.childs.IndexOf( this ) == 0 )
					{
						float value = parent.GetAbsMagBrightestMain( this );
						if( !float.IsNaN( value ) )
						{
							if( float.IsNaN( returnValue ) || returnValue > value )
								returnValue = value;
						}
					}
				}
				// check childs second
				if( childs.Count > 0 && childs[ 0 ] != from )
				{
					float value = childs[ 0 ].GetAbsMagBrightestMain( this );
					if( !float.IsNaN( value ) )
					{
						if( float.IsNaN( returnValue ) || returnValue > value )
							returnValue = value;
					}
				}
				// return
				return returnValue;
			}
			/// <summary>
			/// Like GetAppMagNearestMain, but with the brightest absolute magnitude of the primary
			/// chain.
			/// </summary>
			public float GetAppMagBrightestMain()
			{
				MSpace position = GetPosition();
				if( position == null )
					return float.NaN;
				float absMag = GetAbsMagBrightestMain();
				if( float.IsNaN( absMag ) )
					return float.NaN;
				return DrariFen.Stars.StarsData.ComputeApparentMagnitudeFromDistanceSpace16( absMag, position.GetSize( 16 ) );
			}
			/// <summary>
			/// Order: brightest known color index on the chain, cached estimate, then a
			/// helper-table value from the nearest spectral class. The result is cached only when a
			/// class was found.
			/// </summary>
			public float GetColorIndexOriginalOrCalculated( StarsData data )
			{
				float colorIndex = GetColorIndexBrightestMain( null );
				if( !float.IsNaN( colorIndex ) )
					return colorIndex;
				if( !float.IsNaN( colorIndexCalculated ) )
					return colorIndexCalculated;
				SpectralClass specClass = GetSpecClassNearestMain();
				if( specClass != null )
					colorIndexCalculated = data.starSpectralHelperTable.FindColorIndex( specClass );
				return colorIndexCalculated;
			}
			/// <summary>
			/// Finds the primary star that this node orbits. The private overload climbs while it
			/// arrives from a first child and descends through first children once it arrives from
			/// a later child. A node on the primary branch all the way to the root gets null.
			/// </summary>
			public Node FindParentStarNode()
			{
				if( parent != null )
					return parent.FindParentStarNode( this );
				return null;
			}
			private Node FindParentStarNode( Node from )
			{
				// Arriving from the parent means descending: a Star answers, a Base passes the
				// search to its first child.
				if( from == parent )
				{
					if( nodeType == NodeType.Star )
						return this;
					else
					{
						if( childs.Count == 0 )
							Debug.LogError( "error - node of type base should not be without childs" );
						return childs[ 0 ].FindParentStarNode( this );
					}
				}
				else
				{
					if( nodeType == NodeType.Star )
						Debug.LogError( "error - star node cannot have parent of type star node" );
					// Arriving from the first child means this level's primary is the caller's own
					// branch, so the search continues upward. Arriving from a later child means
					// this level's first child holds the primary.
					if( childs.IndexOf( from ) == 0 )
					{
						if( parent != null )
							return parent.FindParentStarNode( this );
						return null;
					}
					else
					{
						// For example, root [A, B]: B asks the root, the root sees index 1 and
						// descends into A, and A returns itself.
						return childs[ 0 ].FindParentStarNode( this );
					}
				}
			}
			/// <summary>
			/// A Star gives its explicit positive mass ratio, or else 0. A Base sums its children,
			/// so children [1.1, 0.9] give 2.0. Children under a Star node are not added.
			/// </summary>
			public float GetCombinedMassRatio()
			{
				switch( nodeType )
				{
				case NodeType.Star:
					{
						if( starData != null && !float.IsNaN( starData.massRatio ) && starData.massRatio > 0.0f )
							return starData.massRatio;
						break;
					}
				case NodeType.Base: // assumes this is a sub-star system node
					{
						float massRatio = 0.0f;
						foreach( Node child in childs )
							massRatio += child.GetCombinedMassRatio();
						return massRatio;
					}
				}
				return 0.0f;
			}
			public bool HasValidDisplayParameters( StarsData data )
			{
				if( nodeType == Node.NodeType.Star && starData != null )
				{
					// Secondary stars need a non-zero relative position before they can be
					// displayed. Primary-branch stars are exempt.
					if( IsPrimaryBranch() || ( positionRelative != null && positionRelative.vector.sqrMagnitude > 0.0f ) )	// skip invalid display data
					{
						if( !float.IsNaN( GetColorIndexOriginalOrCalculated( data ) ) )	// skip invalid display data
						{
							return starData.HasValidDisplayParameters( data ); // skip invalid intensity data
						}
					}
				}
				return false;
			}
			public override string ToString()
			{
				if( !string.IsNullOrEmpty( name ) )
					return "NodeName[" + name + "]";
				else if( HIPID != -1 )
					return "NodeHIPID[" + HIPID + "]";
				else if( parent != null )
				{
					int index = parent.childs.IndexOf( this );
					if( index != -1 )
						return "NodeIndex[" + index + "]OfParent" + parent.ToString();
				}
				// Reached only for an unnamed node without a HIP number that has no parent.
				Debug.LogError( "cound not define node ToString()" );
				return "";
			}
			public class StarData
			{
				[NonSerialized] public Node parent;
				public float radiusRatio = float.NaN;
				public float massRatio = float.NaN;
				public MDist radius; // can be not specified in which case radiusRatio is used instead, or invalid radius, it will be still taken into System.StarsData class Star Spectral lookup table
				/// <summary>
				/// Cached estimates excluded from serialization. They are filled on first request
				/// and reused after that.
				/// </summary>
				[NonSerialized] public float radiusRatioCalculated = float.NaN;
				[NonSerialized] public float massRatioCalculated = float.NaN;
				[NonSerialized] public MDist radiusCalculated;
				/// <summary>
				/// Defaults to (1, 1) and is stored in the star block.
				/// </summary>
				public Vector2 radiusScale = new Vector2( 1.0f, 1.0f );
				public float temperatureK = float.NaN;
				[NonSerialized] public float temperatureKCalculated = float.NaN;
				/// <summary>
				/// Order: explicit temperature, cached estimate, then a helper-table lookup using
				/// the node chain's spectral class and brightest color index. Requires parent to be
				/// set.
				/// </summary>
				public float GetSurfaceTemperatureKOriginalOrCalculated( StarsData data )
				{
					if( !float.IsNaN( temperatureK ) )
						return temperatureK;
					if( !float.IsNaN( temperatureKCalculated ) )
						return temperatureKCalculated;
					temperatureKCalculated = data.starSpectralHelperTable.FindTemperatureK( parent.GetSpecClassNearestMain(), parent.GetColorIndexBrightestMain());
					return temperatureKCalculated;
				}
				public float GetRadiusRatioOriginalOrCalculated( StarsData data )
				{
					if( !float.IsNaN( radiusRatio ) )
						return radiusRatio;
					if( !float.IsNaN( radiusRatioCalculated ) )
						return radiusRatioCalculated;
					// Inputs come from the node chain, and the estimate uses the helper table
					// first, then the temperature formula.
					float absMag = parent.GetAbsMagNearestMain();
					float colorIndex = parent.GetColorIndexOriginalOrCalculated( data );
					SpectralClass specClass = parent.GetSpecClassNearestMain();
					radiusRatioCalculated = data.GetStarRadiusRatio( colorIndex, absMag, specClass );
					return radiusRatioCalculated;
				}
				/// <summary>
				/// Order: explicit positive radius, then a radius built from the explicit ratio,
				/// then the cached computed radius, then a newly computed one. The explicit-ratio
				/// branch writes into radius itself, which is a serialized field, so the next call
				/// returns it directly.
				/// </summary>
				public MDist GetRadiusOriginalOrCalculated( StarsData data )
				{
					if( radius != null && radius.size > 0.0f )
						return radius;
					if( !float.IsNaN( radiusRatio ) )
					{
						if( radius == null )
							radius = new MDist();
						ComputeStarRadius( radiusRatio, ref radius );
						return radius;
					}
					if( radiusCalculated != null && radiusCalculated.size > 0.0f )
						return radiusCalculated;
					if( float.IsNaN( radiusRatioCalculated ) )
						radiusRatioCalculated = GetRadiusRatioOriginalOrCalculated( data );
					// When no ratio can be estimated, this returns the previous radiusCalculated,
					// which may be null.
					if( !float.IsNaN( radiusRatioCalculated ) )
					{
						radiusCalculated = new MDist();
						ComputeStarRadius( radiusRatioCalculated, ref radiusCalculated );
					}
					return radiusCalculated;
				}
				/// <summary>
				/// Same order as the radius ratio. There is no formula fallback, so a table miss
				/// caches NaN.
				/// </summary>
				public float GetMassRatioOriginalOrCalculated( StarsData data )
				{
					if( !float.IsNaN( massRatio ) )
						return massRatio;
					if( !float.IsNaN( massRatioCalculated ) )
						return massRatioCalculated;
					float absMag = parent.GetAbsMagNearestMain();
					float colorIndex = parent.GetColorIndexOriginalOrCalculated( data );
					SpectralClass specClass = parent.GetSpecClassNearestMain();
					massRatioCalculated = data.GetStarMassRatio( colorIndex, absMag, specClass );
					return massRatioCalculated;
				}
				public bool HasValidDisplayParameters( StarsData data )
				{
					return !float.IsNaN( GetRadiusRatioOriginalOrCalculated( data ) );
				}
				public string SerializeString()
				{
					// Six fields. The radius is left empty when there is none.
					return radiusRatio + DelimeterVariable +
						massRatio + DelimeterVariable +
						( radius != null ? radius.SerializeString() : "") + DelimeterVariable +
						radiusScale.x + DelimeterVariable +
						radiusScale.y + DelimeterVariable +
						temperatureK;
				}
				public void DeserializeString( string source )
				{
					string[] vars = source.Split( new string[] { DelimeterVariable }, StringSplitOptions.None );
					// Any count other than six leaves every field at its current value.
					if( vars.Length != 6 )
					{
						Debug.LogError( "StarData Deserialization Error" );
						return;
					}
					radiusRatio = float.Parse( vars[ 0 ] );
					massRatio = float.Parse( vars[ 1 ] );
					if( !string.IsNullOrEmpty( vars[ 2 ] ) )
					{
						radius = new MDist();
						radius.DeserializeString( vars[ 2 ] );
					}
					radiusScale = new Vector2( float.Parse( vars[ 3 ] ), float.Parse( vars[ 4 ] ) );
					temperatureK = float.Parse( vars[ 5 ] );
				}
			}
			public class OrbitalData
			{
				[NonSerialized] public Node parent;
				public float period;
				public float smAxisAngleSec;
				public MDist smAxis;
				public float eccentricity;
				public float inclination; // in plane i
				public float longitudeOfNode; // big Omega
				public float periastronYear; // t0 or Tp
				public float argumentOfPeriastron; // small omega
				public string SerializeString()
				{
					// Eight fields. smAxis is left empty when there is none.
					return period + DelimeterVariable +
						smAxisAngleSec + DelimeterVariable +
						( smAxis != null ? smAxis.SerializeString() : "" ) + DelimeterVariable +
						eccentricity + DelimeterVariable +
						inclination + DelimeterVariable +
						longitudeOfNode + DelimeterVariable +
						periastronYear + DelimeterVariable +
						argumentOfPeriastron;
				}
				public void DeserializeString( string source )
				{
					// Any count other than eight leaves every field at its current value.
					string[] vars = source.Split( new string[] { DelimeterVariable }, StringSplitOptions.None );
					if( vars.Length != 8 )
					{
						Debug.LogError( "OrbitalData Deserialization Error" );
						return;
					}
					period = float.Parse( vars[ 0 ] );
					smAxisAngleSec = float.Parse( vars[ 1 ] );
					if( !string.IsNullOrEmpty( vars[ 2 ] ) )
					{
						smAxis = new MDist();
						smAxis.DeserializeString( vars[ 2 ] );
					}
					eccentricity = float.Parse( vars[ 3 ] );
					inclination = float.Parse( vars[ 4 ] );
					longitudeOfNode = float.Parse( vars[ 5 ] );
					periastronYear = float.Parse( vars[ 6 ] );
					argumentOfPeriastron = float.Parse( vars[ 7 ] );
				}
			}
		}

		/// <summary>
		/// Compares squared lengths and takes the square root only for the final distances. Index 0
		/// is excluded from the nearest search but not from the furthest one. Strict comparisons
		/// keep the lowest index on ties, and an empty list leaves both IDs at -1.
		/// </summary>
		public void UpdateNearestAndFurthestStar()
		{
			nearestStarID = -1;
			furthestStarID = -1;
			nearestStarDistM16 = 0.0f;
			furthestStarDistM16 = 0.0f;
			float nearestDist = float.MaxValue;
			float furthestDist = 0.0f;
			for( int i = 0; i < starPositions.Count; i++ )
			{
				if( i > 0 )
				{
					if( nearestDist > starPositions[ i ].sqrMagnitude )
					{
						nearestDist = starPositions[ i ].sqrMagnitude;
						nearestStarID = i;
					}
				}
				if( furthestDist < starPositions[ i ].sqrMagnitude )
				{
					furthestDist = starPositions[ i ].sqrMagnitude;
					furthestStarID = i;
				}
			}
			if( nearestStarID != -1 )
				nearestStarDistM16 = Mathf.Sqrt( nearestDist );
			if( furthestStarID != -1 )
				furthestStarDistM16 = Mathf.Sqrt( furthestDist );
		}

		//
		// IDlists
		//
		[Serializable]
		public class IDList<T>
		{
			/// <summary>
			/// Parallel lists: values[i] belongs to ids[i]. Get searches linearly, the first
			/// duplicate id wins, and a miss yields default(T) and false.
			/// </summary>
			[HideInInspector] public List<int> ids = new List<int>();
			[HideInInspector] public List<T> values = new List<T>();
			public bool Get( int id, out T value )
			{
				int index = ids.IndexOf( id );
				if( index == -1 )
				{
					value = default( T );
					return false;
				}
				value = values[ index ];
				return true;
			}
		}
		[Serializable] public class IDStringList : IDList<string>						{}
		[Serializable] public class IDIntList : IDList<int>								{}
		[Serializable] public class IDFloatList : IDList<float>							{}
		/// <summary>
		/// A concrete non-generic subclass for each value type, since Unity does not serialize open
		/// generic fields.
		/// </summary>
		[Serializable] public class IDBFList : IDList<BayerFlamsteedDesignation>		{} // because of unity serialization limitation
		[Serializable] public class IDSpecTypeDictionary
		{
			/// <summary>
			/// specTypes holds each distinct type string, and starSpecTypeKeys holds one index into
			/// it per star ID, or -1.
			/// </summary>
			[HideInInspector] public List<string> specTypes = new List<string>();
			[HideInInspector] public List<int> starSpecTypeKeys = new List<int>();
			public string Get( int id )
			{
				// Indexes by star ID directly, so an ID outside the list throws instead of
				// returning empty.
				int specTypeKey = starSpecTypeKeys[ id ];
				if( specTypeKey == -1 )
					return string.Empty;
				return specTypes[ specTypeKey ];
			}
		}

		//
		// Manual Stars Builder, DEPRECATED
		//
		[Serializable] public class ManualStarsBuilder
		{
		}
	}
}
