/*
 * Holds the structure materials and records which texture base name each texture slot of each
 * material uses, then loads or releases those textures through a bundle queue. The constructor
 * stores the instance in the static A. OnEnable and OnDisable hook UpdateTexturesLoad to the
 * planet structure body's change event. It loads the "structure" bundle while a body is set and
 * the component is active, and otherwise clears the slots and unloads. LoadTexturesFinished is the
 * callback passed to the queue; it puts each bundle texture into its recorded slot.
 */
using System.Collections.Generic;
using UnityEngine;

using static BodyBundleLoader;

public class SC_PlanetStructure_Materials : MonoBehaviour
{
    public SC_PlanetStructure_Materials()
    {
        A = this;
    }

    public static SC_PlanetStructure_Materials A;
    public Material[] materials;
    public MaterialTexturesInfo[] materialTextures;

    BodyBundleQueueAuto loadQueue;
    public void LoadTextures()
    {
        if (loadQueue == null)
        {
            // The queue is built once with its callback and bundle name; later calls only call
            // Load again.
            loadQueue = new BodyBundleQueueAuto(this, LoadTexturesFinished);
            loadQueue.Add("structure");
        }
        loadQueue.Load();
    }

    [System.Serializable]
    public class MaterialTexturesInfo
    {
        public string name;
        public Material material;
        public List<TextureInfo> textureInfos = new List<TextureInfo>();

        /// <summary>
        /// Records a base name, cut from the texture's name, for each texture type that the
        /// material has a property for and a texture in.
        /// </summary>
        public MaterialTexturesInfo(Material _material)
        {
            material = _material;
            name = material.name;

            TextureInfo.Type[] types = (TextureInfo.Type[])System.Enum.GetValues(typeof(TextureInfo.Type));
            foreach(TextureInfo.Type t in types)
            {
                string name = TextureInfo.GetTypeName(t);
                if (material.HasProperty(name))
                {
                    Texture texture = material.GetTexture(name);
                    if (texture == null)
                        continue;
                    string texName = texture.name;
                    // Keeps the part before the first dot and then the part before the first
                    // underscore, so "Rock_Normal.tga" becomes "Rock". Several textures of one
                    // material can therefore share a base name.
                    texName = texName.Split('.')[0];
                    texName = texName.Split('_')[0];
                    textureInfos.Add(new TextureInfo(t, texName));
                }
            }
        }

        /// <summary>
        /// For each entry in _material, overwrites the base name of the entry with the same type;
        /// types found only in _material are not added to textureInfos.
        /// </summary>
        public void AddFromPrev(MaterialTexturesInfo _material)
        {
            List<TextureInfo> noExists = new List<TextureInfo>();
            foreach(TextureInfo nt in _material.textureInfos)
            {
                bool find = false;
                foreach(TextureInfo tf in textureInfos)
                {
                    if(tf.type == nt.type)
                    {
                        tf.baseName = nt.baseName;
                        find = true;
                        break;
                    }
                }
                if(!find)
                    noExists.Add(nt);
            }
        }

        [System.Serializable]
        public class TextureInfo
        {
            public string typeName;
            public Type type;
            public string baseName;
            public TextureInfo(Type _type, string _baseName)
            {
                type = _type;
                baseName = _baseName;
                typeName = GetTypeName(_type);
            }

            public enum Type
            {
                MainTex,
                SpecGlossMap,
                BumpMap,
                ParallaxMap,
                OcclusionMap,
                EmissionMap,
                DetailMask,
                DetailAlbedoMap,
                DetailNormalMap
            }

            /// <summary>
            /// Maps each type to the shader property name used with HasProperty, GetTexture and
            /// SetTexture; an unknown value logs an error.
            /// </summary>
            public static string GetTypeName(Type _type)
            {
                switch (_type)
                {
                    case Type.MainTex:
                        return "_MainTex";
                    case Type.SpecGlossMap:
                        return "_SpecGlossMap";
                    case Type.BumpMap:
                        return "_BumpMap";
                    case Type.ParallaxMap:
                        return "_ParallaxMap";
                    case Type.OcclusionMap:
                        return "_OcclusionMap";
                    case Type.EmissionMap:
                        return "_EmissionMap";
                    case Type.DetailMask:
                        return "_DetailMask";
                    case Type.DetailAlbedoMap:
                        return "_DetailAlbedoMap";
                    case Type.DetailNormalMap:
                        return "_DetailNormalMap";
                    default:
                        Debug.LogError("Texture type not found : " + _type);
                        return "";
                }
            }
        }
    }



    public void LoadTexturesFinished()
    {
        foreach (MaterialTexturesInfo mat in materialTextures)
        {
            foreach (MaterialTexturesInfo.TextureInfo tex in mat.textureInfos)
            {
                // Looks the texture up by base name in the "structure" bundle; a miss leaves the
                // slot's current texture in place.
                Texture tx = loadQueue.GetTex1("structure", tex.baseName);
                if (tx != null)
                    mat.material.SetTexture(tex.typeName, tx);
            }
        }
    }


    public void UnloadTextures()
    {
        foreach (MaterialTexturesInfo mat in materialTextures)
        {
            foreach (MaterialTexturesInfo.TextureInfo tex in mat.textureInfos)
            {
                // Every recorded slot is cleared before the bundle is unloaded, so the materials
                // hold no texture from it afterwards.
                mat.material.SetTexture(tex.typeName, null);
            }
        }
        if(loadQueue != null)
            loadQueue.Unload();
    }

    private void OnEnable()
    {
        // Removing the handler before adding it keeps it from being subscribed twice if OnEnable
        // runs again.
        Control.A.planetStructure.body.change -= UpdateTexturesLoad;
        Control.A.planetStructure.body.change += UpdateTexturesLoad;
        UpdateTexturesLoad();
    }

    private void OnDisable()
    {
        Control.A.planetStructure.body.change -= UpdateTexturesLoad;
        // isActiveAndEnabled reads false during OnDisable, so this call takes the unload branch.
        UpdateTexturesLoad();
    }

    private void OnDestroy()
    {
        if(loadQueue != null)
            loadQueue.Clear();
    }

    void UpdateTexturesLoad()
    {
        // Loads only while the component is active and a body is set; any other state unloads.
        if (isActiveAndEnabled && Control.A.planetStructure.body.v != null)
            LoadTextures();
        else
            UnloadTextures();
    }
}
