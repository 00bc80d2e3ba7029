/*
 * Holds each body's layer definitions and the material presets used to draw those layers, in a
 * sphere (Sph) position and a cut position. A serialized list of BodyLayers, each with ordered
 * Layer entries and text references, is indexed by id into a dictionary on first use of bodyIDDict
 * or GetBodyLayers. Each Layer owns a Materials object with two Vars sets, one per position.
 * Creating a material picks a preset by material type and position from the singleton A, copies
 * it, then applies that position's colours and tiling. A is set by the first constructed instance,
 * so that instance must exist before any material is created.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using UnityEngine.Serialization;
using Random = System.Random;

namespace DrariFen
{

  public class PlanetStructure : MonoBehaviour
  {
    /// <summary>
    /// Set by the first constructed instance; Materials reaches the presets through it, so it must
    /// be non-null before any material is created.
    /// </summary>
    public static PlanetStructure A;
    
    public PlanetStructure()
    {
      if (A == null) A = this;
    }
    
    
    public enum TextureType
    {
      None,
      
      Rock,
      RockNormal,
      Iron,
      MetallicCut,
      Lava,
      RadianceCut,
      Ice,
      RadialCut
    }
    
    
    
    
    #region Materials
    
    public Material materialDefault;
    public Material materialIronRockSph;
    public Material materialIronMetallicSph;
    public Material materialIronMetallicCut;
    public Material materialIronMoltenSph;
    public Material materialIronGlowSph;
    public Material materialLavaLiquidSph;
    public Material materialLavaLiquidCut;
    public Material materialDirtSph;
    public Material materialDirtCut;
    public Material materialIceSph;
    public Material materialIceCut;
    public Material materialAtmosphereCut;
    public Material materialConvectiveCut;
    
    #endregion
    
    
    #region Textures
    
    public Texture2D textureRock;
    public Texture2D textureRockNormal;
    public Texture2D textureIron;
    public Texture2D textureMetallicCut;
    public Texture2D textureLava;
    public Texture2D textureRadianceCut;
    public Texture2D textureIce;
    public Texture2D textureRadialCut;
    
    #endregion
    
    
    
    
    #region Config
    
    /// <summary>
    /// Built lazily from bodyLayers by Init; read it through bodyIDDict so it is never seen before
    /// it is filled.
    /// </summary>
    private Dictionary<string, BodyLayers> _bodyIDDict;
    
    [SerializeField] private List<BodyLayers> bodyLayers = new List<BodyLayers>();
    
    /// <summary>
    /// Guards Init so the dictionary is built at most once per component.
    /// </summary>
    private bool initDone;
    
    
    [Serializable]
    public class BodyLayers
    {
      public string id;
      public List<Layer> layers;
      /// <summary>
      /// Each entry ties a localized path to a layer by layerID; the list starts empty rather than
      /// null, so callers can add to it directly.
      /// </summary>
      public List<Text> texts = new List<Text>();
      
      
      public BodyLayers(string _id, List<Layer> _layers)
      {
        id     = _id;
        layers = _layers;
      }
      
      
      [Serializable]
      public class Text
      {
        public string localizedPath;
        public int    layerID;
        
        
        public Text(string _localizedPath, int _layerID)
        {
          localizedPath = _localizedPath;
          layerID       = _layerID;
        }
      }
    }
    
    
    [Serializable]
    public class Layer
    {
      public enum Type
      {
        Atmosphere,
        Crust,
        Mantle,
        InnerMantle,
        Core,
        OuterCore,
        InnerCore,
        Photosphere,
        ConvectiveZone,
        RadiativeZone
      }


      public Type        type;
      public float       weight;
      public Materials   materials;

      public string      localizedPathTopic;
      public string      localizedPathTopicSub;
      
      
      /// <summary>
      /// The material type defaults to Color, which has no preset of its own and so resolves to
      /// materialDefault for both positions.
      /// </summary>
      public Layer(Type _type, float _weight, Materials.Type _materialType = Materials.Type.Color)
      {
        type      = _type;
        weight    = _weight;
        materials = new Materials(_materialType);
      }
      
      
      /// <summary>
      /// Returns this so calls chain, e.g. new
      /// Layer(...).SetMaterialVarsSph(...).SetMaterialVarsCut(...); omitted arguments keep their
      /// current values.
      /// </summary>
      public Layer SetMaterialVarsSph(
	      Color? colorAlbedo = null, 
	      Color? colorSpecular = null, 
	      Color? colorEmission = null, 
	      int? textureTiling = null)
      {
	      materials.sph.Set(colorAlbedo, colorSpecular, colorEmission, textureTiling);
	      
	      return this;
      }
      
      
      public Layer SetMaterialVarsCut(
	      Color? colorAlbedo = null, 
	      Color? colorSpecular = null, 
	      Color? colorEmission = null, 
	      int? textureTiling = null)
      {
	      materials.cut.Set(colorAlbedo, colorSpecular, colorEmission, textureTiling);

	      return this;
      }
    }
    
    
    [Serializable]
    public class Materials
    {
      public enum Type
      {
        Color,
        
        IronRock,
        IronMetallic,
        IronMolten,
        IronGlow,
        LavaLiquid,
        Dirt,
        Ice,
        
        Atmosphere,
        Convective
      }
      
      public Type  type;
      public Vars cut;
      public Vars sph;

      
      public enum Position
      {
        Cut,
        Sph
      }
      
      
      public Materials(Type _type)
      {
        type = _type;
        cut        = new Vars();
        sph        = new Vars();
      }
      
      
      /// <summary>
      /// Copies this type's Sph preset through the singleton, then writes the sph values onto the
      /// copy; each call returns a new Material.
      /// </summary>
      public Material CreateMaterialSph()
      {
          Material material = A.CreateMaterialWithTextures(type, Position.Sph);
          sph.Apply(material);
          return material;
      }
      
      
      public Material CreateMaterialCut()
      {
        Material material = A.CreateMaterialWithTextures(type, Position.Cut);
        cut.Apply(material);
        return material;
      }
      
      
      [Serializable]
      public class Vars
      {
        public enum Type
        {
          colorAlbedo,
        }
        
        public Color colorAlbedo;
        public Color colorSpecular;
        public Color colorEmission;
        public int textureTiling;
        
        
        /// <summary>
        /// Apply writes these values even when Set was never called, so an untouched Vars still
        /// replaces the preset's colours with white albedo, black specular and emission, and tiling
        /// 1.
        /// </summary>
        public Vars()
        {
          colorAlbedo = Color.white;
          colorSpecular = Color.black;
          colorEmission = Color.black;
          textureTiling = 1;
        }
        
        
        /// <summary>
        /// Only arguments that carry a value overwrite: Set(_textureTiling: 4) changes tiling from
        /// 1 to 4 and keeps all three colours.
        /// </summary>
        public void Set(
	        Color? _colorAlbedo = null, 
	        Color? _colorSpecular = null, 
	        Color? _colorEmission = null, 
	        int? _textureTiling = null)
        {
          if (_colorAlbedo.HasValue) colorAlbedo = _colorAlbedo.Value;
          if (_colorSpecular.HasValue) colorSpecular = _colorSpecular.Value;
          if (_colorEmission.HasValue) colorEmission = _colorEmission.Value;
          if (_textureTiling.HasValue) textureTiling = _textureTiling.Value;
        }
        
        
        public void Apply(Material material)
        {
          material.SetColor("_Color", colorAlbedo);
          material.SetColor("_SpecColor", colorSpecular);
          material.SetColor("_EmissionColor", colorEmission);

		  // The single tiling value is used on both axes: 4 gives a scale of (4,4), repeating the
		  // main texture four times across and four times down.
		  material.SetTextureScale("_MainTex", new Vector2(textureTiling, textureTiling));
        }
      }
    }
    
    
    public Dictionary<string, BodyLayers> bodyIDDict
    {
      get
      {
        Init();
        return _bodyIDDict;
      }
    }
    
    
    private void Init()
    {
      if (initDone) return;
      initDone = true;
      
      _bodyIDDict = new Dictionary<string, BodyLayers>();
      
      foreach (var bodyLayer in bodyLayers)
      {
        // Dictionary.Add throws on a duplicate or null key, so every serialized id must be set and
        // distinct.
        _bodyIDDict.Add(bodyLayer.id, bodyLayer);
      }
    }
    
    
    public static BodyLayers GetBodyLayers(string bodyID)
    {
      // An unknown id yields null rather than an exception, so callers must check the result.
      if (A.bodyIDDict.ContainsKey(bodyID)) return A.bodyIDDict[bodyID];

      return null;
    }
    
    
    #endregion
    
    
    private Material CreateMaterialWithTextures(Materials.Type type, Materials.Position position)
    {
	    // Material(Material) copies the preset's shader and properties, so later Vars.Apply
	    // changes stay on the copy and leave the shared preset untouched.
	    return new Material(GetMaterialWithTexturesPreset(type, position));
    }


    private Material GetMaterialWithTexturesPreset(Materials.Type type, Materials.Position position)
    {
      // A type with no preset for the requested position falls back to materialDefault. For
      // example, IronRock with Cut gives materialDefault, Ice with Cut gives materialIceCut, and
      // Atmosphere with Sph gives materialDefault. Color takes the default branch.
      switch (type)
      {
	      case Materials.Type.IronRock:
		      return (position == Materials.Position.Sph ? materialIronRockSph : materialDefault);
	      case Materials.Type.IronMetallic:
		      return (position == Materials.Position.Sph ? materialIronMetallicSph : materialIronMetallicCut);
	      case Materials.Type.IronMolten:
		      return (position == Materials.Position.Sph ? materialIronMoltenSph : materialDefault);
	      case Materials.Type.IronGlow:
		      return (position == Materials.Position.Sph ? materialIronGlowSph : materialDefault);
	      case Materials.Type.LavaLiquid:
		      return (position == Materials.Position.Sph ? materialLavaLiquidSph : materialLavaLiquidCut);
	      case Materials.Type.Dirt:
		      return (position == Materials.Position.Sph ? materialDirtSph : materialDirtCut);
	      case Materials.Type.Ice:
		      return (position == Materials.Position.Sph ? materialIceSph : materialIceCut);
	      case Materials.Type.Atmosphere:
		      return (position == Materials.Position.Sph ? materialDefault : materialAtmosphereCut);
	      case Materials.Type.Convective:
		      return (position == Materials.Position.Sph ? materialDefault : materialConvectiveCut);
	      
	      default:
		      return materialDefault;
      }
    }
    
    private Texture2D GetTexture(TextureType type)
    {
      // None, and any value not listed, returns null.
      switch (type)
      {
	      case TextureType.Rock:        return this.textureRock;
	      case TextureType.RockNormal:  return this.textureRockNormal;
	      case TextureType.Iron:        return this.textureIron;
	      case TextureType.MetallicCut: return this.textureMetallicCut;
	      case TextureType.Lava:        return this.textureLava;
	      case TextureType.RadianceCut: return this.textureRadianceCut;
	      case TextureType.Ice:         return this.textureIce;
	      case TextureType.RadialCut:   return this.textureRadialCut;
	      
	      default: return null;
      }
    }
  }
}
