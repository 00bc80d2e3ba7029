// Stand-in for Unity's UnityEngine: AssetBundle (a folder of files or a zip of them), its load requests, and Caching.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    // Assets are read as Resources reads its folder: images are Texture2D (blank pixels, real size), .prefab files are
    // GameObjects from the factory the host registers under that name (else an empty object), .wav files AudioClips (the
    // length from the header), .ttf/.otf files Fonts, other files TextAssets. An image whose import settings (its .meta file
    // beside it, as Unity keeps them) say "textureShape: 2" is a Cubemap (a 2:1 image in the latitude-longitude layout).
    public class AssetBundle : Object
    {
        private static readonly Dictionary<string, Func<GameObject>> s_Prefabs = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
        private static readonly string[] s_ImageExtensions = { ".png", ".jpg", ".jpeg", ".tga" };

        private readonly SortedDictionary<string, byte[]> m_Files = new SortedDictionary<string, byte[]>(StringComparer.Ordinal);
        private readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();

        public static void RegisterPrefab(string assetName, Func<GameObject> factory) => s_Prefabs[assetName] = factory;

        public static AssetBundle LoadFromFile(string path)
        {
            if (Directory.Exists(path))
            {
                var bundle = new AssetBundle { name = Path.GetFileName(path) };
                foreach (var f in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
                    bundle.m_Files[Path.GetRelativePath(path, f).Replace('\\', '/').ToLowerInvariant()] = File.ReadAllBytes(f);
                return bundle;
            }
            if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            var b = LoadFromMemory(File.ReadAllBytes(path));
            if (b != null) b.name = Path.GetFileName(path);
            return b;
        }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            try
            {
                using var zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read);
                var bundle = new AssetBundle { name = "bundle" };
                foreach (var e in zip.Entries)
                {
                    if (e.FullName.EndsWith("/")) continue;
                    using var s = e.Open();
                    var m = new MemoryStream();
                    s.CopyTo(m);
                    bundle.m_Files[e.FullName.ToLowerInvariant()] = m.ToArray();
                }
                return bundle;
            }
            catch (Exception e) when (e is InvalidDataException || e is ArgumentException)
            {
                Debug.LogError("Failed to decompress data for the AssetBundle 'Memory'.");
                return null;
            }
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => new AssetBundleCreateRequest(() => LoadFromFile(path));

        public string[] GetAllAssetNames() => new List<string>(m_Files.Keys).FindAll(k => !k.EndsWith(".meta")).ToArray();

        public Object[] LoadAllAssets()
        {
            var list = new List<Object>();
            foreach (var key in GetAllAssetNames()) list.Add(Load(key));
            return list.ToArray();
        }
        public AssetBundleRequest LoadAllAssetsAsync() => new AssetBundleRequest(LoadAllAssets);

        private Object Load(string key)
        {
            if (m_Loaded.TryGetValue(key, out var done) && IsAlive(done)) return done;
            string ext = Path.GetExtension(key);
            string assetName = Path.GetFileNameWithoutExtension(key);
            Object o;
            if (Array.IndexOf(s_ImageExtensions, ext) >= 0)
            {
                var tex = new Texture2D(1, 1);
                tex.LoadImage(m_Files[key]);
                o = tex;
                if (m_Files.TryGetValue(key + ".meta", out var meta) && System.Text.Encoding.UTF8.GetString(meta).Contains("textureShape: 2"))
                    o = new Cubemap(tex.width == 2 * tex.height ? tex.width / 4 : tex.height, TextureFormat.RGBA32, false);
            }
            else if (ext == ".prefab")
                o = Resources.BuildPrefab(s_Prefabs.TryGetValue(assetName, out var factory) ? factory : () => new GameObject(assetName));
            else if (ext == ".wav" && AudioClip.FromWav(m_Files[key], assetName) is AudioClip clip)
                o = clip;
            else if (ext == ".ttf" || ext == ".otf")
                o = new Font(assetName);
            else
                o = new TextAsset(m_Files[key], assetName);
            o.name = assetName;
            m_Loaded[key] = o;
            return o;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (var o in m_Loaded.Values) if (IsAlive(o)) DestroyImmediate(o, true);
            m_Loaded.Clear();
            m_Files.Clear();
            DestroyImmediate(this);
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; private set; }
        internal AssetBundleCreateRequest(Func<AssetBundle> load) { NextFrame.Do(() => { assetBundle = load(); Complete(); }); }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        private Object[] m_Assets = new Object[0];
        public Object[] allAssets => m_Assets;
        internal AssetBundleRequest(Func<Object[]> load) { NextFrame.Do(() => { m_Assets = load(); Complete(); }); }
    }

    // Bundles here are not kept in a download cache: it is always ready and clearing it has nothing to drop.
    public static class Caching
    {
        public static bool ready => true;
        public static bool ClearCache() => true;
    }
}
