/*
 * Builds half of a planet from five child objects: four outer faces and one cut face. The
 * half-sphere mesh sets used are chosen by inv. CreateSphere clears the old sphere, picks meshes
 * through CreateMesh, creates the sides, sets LOD 3 and then builds materials from the texture
 * arrays. UpdateLOD clamps LOD into range and gives each side its mesh for that level. Face names
 * and texture choices differ between the two halves.
 */
using UnityEngine;

public class SphereStructure : CubeSphere
{
	private bool effectsEnabled = true;

	/// <summary>
	/// -1 matches no layer, so the first LateUpdate always reaches UpdateLights.
	/// </summary>
	private int Layer = -1;

	public Shader shader;
	public Texture[] textureDay;
	public Texture[] textureNight;
	public Texture[] textureSpecular;
	public Texture[] textureBump;
	public Texture texturePlanetCutTest;

	public SgtAtmosphere atmosphere;
	public SgtCloudsphere cloudsphere;

	public bool inv = false;

	public override void CreateSphere()
	{
		ClearSphere();

		CreateMesh();

		// Five sides, not six. UpdateLOD and UpdateTextures index slots 0 to 4.
		Sides = new GameObject[5];

		for (var i = 0; i < 5; i++)
		{
			var side = new GameObject();

			side.transform.SetParent(transform, false);

			side.gameObject.layer = gameObject.layer;
			
			// Both halves share top, bottom and cut faces. Left and front belong to one half,
			// right and back to the other.
			if (inv == false)
			{
				switch (i)
				{
					case 0: side.name = "Side" + i + "_Top";    break;
					case 1: side.name = "Side" + i + "_Bottom"; break;
					case 2: side.name = "Side" + i + "_Left";   break;
					case 3: side.name = "Side" + i + "_Front";   break;
					case 4: side.name = "Side" + i + "_Cut";   break;
				}
			}
			else
			{
				switch (i)
				{
					case 0: side.name = "Side" + i + "_Top";    break;
					case 1: side.name = "Side" + i + "_Bottom"; break;
					case 2: side.name = "Side" + i + "_Right";   break;
					case 3: side.name = "Side" + i + "_Back";  break;
					case 4: side.name = "Side" + i + "_Cut";   break;
				}
			}

			side.AddComponent<MeshFilter>();
			side.AddComponent<MeshRenderer>();

			Sides[i] = side;
		}

		// The LOD is set before the materials are built.
		SetLOD(3);
		UpdateTextures();
	}

	public override void UpdateLOD()
	{
		if (LOD < 0) LOD = 0;

		// Clamps into 0 to MaxLOD. A request of 9 with MaxLOD 6 becomes 6.
		if (LOD > CubeSphereSource.A.MaxLOD) LOD = CubeSphereSource.A.MaxLOD;

		if (Sides == null) return;

		for (var i = 0; i < 5; i++)
		{
			// Side i takes mesh i of the chosen half set, so each set must hold at least five
			// meshes.
			Sides[i].GetComponent<MeshFilter>().sharedMesh = CubeSideMeshLODs[LOD].sides[i];
		}
	}

	private void UpdateTextures()
	{
		if (shader == null) { shader = CubeSphereSource.A.DefaultSphereShader; }

		if (Sides != null)
		{
			// Apply textures
			for (var i = 0; i < 4; i++)
			{
				// Maps side slots 0 to 3 to texture indices 0, 4, 3, 5, or 0, 4, 1, 2 when inv.
				// The non-inverted half therefore needs at least six entries in each texture
				// array.
				var index = 0;
				if (inv == false)
				{
					if (i == 0) index = 0;
					else if (i == 1) index = 4;
					else if (i == 2) index = 3;
					else if (i == 3) index = 5;
				}
				else
				{
					if (i == 0) index = 0;
					else if (i == 1) index = 4;
					else if (i == 2) index = 1;
					else if (i == 3) index = 2;
				}
				// Each outer face gets its own new material with the same tint and specular
				// settings as the full spheres.
				var materialTemp = new Material(shader);
				materialTemp.SetTexture("_MainTex", textureDay[index]);
				materialTemp.SetTexture("_Illum", textureNight[index]);
				materialTemp.SetTexture("_SpecMap", textureSpecular[index]);
				
			    var diffuse    = 150/255f;
				materialTemp.SetColor("_Color", new Color(diffuse, diffuse, diffuse));
				materialTemp.SetColor("_SpecColor", new Color(140/255f, 132/255f, 66/255f));
				materialTemp.SetFloat("_Shininess", 0.4f);
				materialTemp.SetFloat("_Divide", 0f);
				materialTemp.SetFloat("_Sharpness", 3);

				Sides[i].GetComponent<Renderer>().material = materialTemp;
			}
		}

		// Apply textures
		var materialTemp2 = new Material(CubeSphereSource.A.DefaultSphereShader);
		// The cut face uses the default shader with a single texture.
		materialTemp2.SetTexture("_MainTex", texturePlanetCutTest);
		Sides[4].GetComponent<Renderer>().material = materialTemp2;
	}

	void LateUpdate()
	{
		if (gameObject.layer != Layer)
		{
			Layer = gameObject.layer;

			UpdateLights();
		}
	}

	void UpdateLights()
	{
	}

	public void EnableEffects(bool enable)
	{
		// Returns early when the state is unchanged, so repeated calls skip UpdateLOD.
		if (effectsEnabled == enable) return;

		effectsEnabled = enable;

		UpdateLOD();
	}
	
		protected override void CreateMesh()
		{
			// inv selects which half's mesh sets both UpdateLOD and the atmosphere-style single
			// meshes draw from.
			if (inv == false)
			{
				CubeSideMeshLODs   = CubeSphereSource.A.CubeSideMeshHalf1LODs;
				CubeSingleMeshLODs = CubeSphereSource.A.CubeSingleMeshHalf1LODs;
			}
			else
			{
				CubeSideMeshLODs   = CubeSphereSource.A.CubeSideMeshHalf2LODs;
				CubeSingleMeshLODs = CubeSphereSource.A.CubeSingleMeshHalf2LODs;
			}
		}
}
