// Stand-in for Unity's UnityEngine: SceneManagement (scenes built by host-registered builders), Resources and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0 }

    public struct Scene : IEquatable<Scene>
    {
        internal int m_Handle;
        internal string m_Name;
        internal int m_BuildIndex;
        public string name => m_Name ?? "";
        public bool isLoaded => m_Handle != 0 && SceneManager.IsLoaded(m_Handle);
        /// <summary>
        /// Only the active scene reports root objects here: any other loaded scene gives an empty
        /// array, whereas Unity returns the roots that belong to that scene.
        /// </summary>
        public GameObject[] GetRootGameObjects()
        {
            var list = new List<GameObject>();
            if (!isLoaded) return list.ToArray();
            bool active = SceneManager.GetActiveScene().m_Handle == m_Handle;
            foreach (var go in GameObject.s_All)
                if (go.transform.parent == null && !go.m_DontDestroyOnLoad && active) list.Add(go);
            return list.ToArray();
        }
        public bool Equals(Scene other) => m_Handle == other.m_Handle;
        public override bool Equals(object other) => other is Scene s && Equals(s);
        public override int GetHashCode() => m_Handle;
    }

    // Scenes are built in code by the host: RegisterScene(name, build) in build order (index 0, 1, ...).
    public static class SceneManager
    {
        private static readonly List<(string name, Action build)> s_Registered = new List<(string, Action)>();
        private static readonly List<Scene> s_Loaded = new List<Scene>();
        private static readonly List<Pending> s_Pending = new List<Pending>();
        private static Scene s_Active;
        private static int s_NextHandle = 1;

        private sealed class Pending
        {
            public string name;
            public int index;
            public LoadSceneMode mode;
            public AsyncOperation op;
            public int frame;
        }

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        // ---- host side ----
        public static void RegisterScene(string name, Action build)
        {
            int i = s_Registered.FindIndex(r => r.name == name);
            if (i >= 0) s_Registered[i] = (name, build);
            else s_Registered.Add((name, build));
        }
        internal static bool IsLoaded(int handle) => s_Loaded.Exists(s => s.m_Handle == handle);

        internal static void ResetState()
        {
            s_Registered.Clear();
            s_Loaded.Clear();
            s_Pending.Clear();
            s_Active = default;
        }

        private static void EnsureInitial()
        {
            if (s_Active.m_Handle != 0) return;
            string first = s_Registered.Count > 0 ? s_Registered[0].name : "Main";
            s_Active = new Scene { m_Handle = s_NextHandle++, m_Name = first, m_BuildIndex = 0 };
            s_Loaded.Add(s_Active);
        }
        public static Scene GetActiveScene() { EnsureInitial(); return s_Active; }

        private static int IndexOf(string name) => s_Registered.FindIndex(r => r.name == name || Path.GetFileNameWithoutExtension(name) == r.name);

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Queue(IndexOf(sceneName), sceneName, mode, null);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Queue(IndexOf(sceneName), sceneName, mode, new AsyncOperation());

        private static AsyncOperation Queue(int index, string label, LoadSceneMode mode, AsyncOperation op)
        {
            if (index < 0 || index >= s_Registered.Count)
            {
                Debug.LogError("Scene '" + label + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            // a synchronous load happens at the start of the next frame; an async one a frame later
            s_Pending.Add(new Pending { index = index, name = s_Registered[index].name, mode = mode, op = op, frame = Time.frameCount + (op != null ? 2 : 1) });
            return op;
        }

        internal static void ProcessPending()
        {
            foreach (var p in s_Pending.ToArray())
            {
                if (p.op != null)
                {
                    // Progress reads a fixed 0.5 until the target frame; Unity's progress rises
                    // with the actual loading. As in Unity, it then holds at 0.9 while
                    // allowSceneActivation is false.
                    if (Time.frameCount < p.frame) { p.op.SetProgress(0.5f); continue; }
                    if (!p.op.allowSceneActivation) { p.op.SetProgress(0.9f); continue; }
                }
                else if (Time.frameCount < p.frame) continue;
                s_Pending.Remove(p);
                Load(p.index, p.mode);
                p.op?.Complete();
            }
        }

        private static void Load(int index, LoadSceneMode mode)
        {
            EnsureInitial();
            var (name, build) = s_Registered[index];
            var scene = new Scene { m_Handle = s_NextHandle++, m_Name = name, m_BuildIndex = index };
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in GameObject.s_All.ToArray())
                    if (Object.IsAlive(go) && go.transform.parent == null && !go.m_DontDestroyOnLoad) Object.DestroyImmediate(go);
                s_Loaded.Clear();
                s_Loaded.Add(scene);
                s_Active = scene;
                build?.Invoke();
                sceneLoaded?.Invoke(scene, mode);
            }
            else
            {
                s_Loaded.Add(scene);
                build?.Invoke();
                sceneLoaded?.Invoke(scene, mode);
            }
        }
    }
}

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes, string name) { m_Bytes = bytes; this.name = name; }
        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }
        public override string ToString() => text;
    }

    // Reads assets from a folder of files (UNITY_RESOURCES_PATH, else src/Assets/Resources in the repo);
    // prefabs come from factories that the host registers; missing art is a blank placeholder.
    public static class Resources
    {
        private static readonly Dictionary<string, Func<GameObject>> s_Prefabs = new Dictionary<string, Func<GameObject>>();
        private static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        private static readonly string[] s_TextExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };
        private static readonly string[] s_ImageExtensions = { ".png", ".jpg", ".jpeg" };

        public static void RegisterPrefab(string path, Func<GameObject> factory) { s_Prefabs[Norm(path)] = factory; s_Cache.Remove("GameObject:" + Norm(path)); }

        // Runs build() as an asset: the objects it makes are not in the scene and get no lifecycle until instantiated.
        public static GameObject BuildPrefab(Func<GameObject> build)
        {
            bool was = GameObject.s_BuildingAsset;
            GameObject.s_BuildingAsset = true;
            try { return build(); }
            finally { GameObject.s_BuildingAsset = was; }
        }

        internal static void ResetCache() => s_Cache.Clear();

        public static string Folder
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
                if (!string.IsNullOrEmpty(p)) return p;
                string root = Application.RepoRoot;
                return root != null ? Path.Combine(root, "src", "Assets", "Resources") : Path.Combine(AppContext.BaseDirectory, "Resources");
            }
        }

        private static string Norm(string path) => (path ?? "").Replace('\\', '/').Trim('/');

        private static string FindFile(string path, string[] extensions)
        {
            string baseName = Path.Combine(Folder, Norm(path));
            foreach (var ext in extensions)
                if (File.Exists(baseName + ext)) return baseName + ext;
            if (File.Exists(baseName)) return baseName;
            return null;
        }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.Name + ":" + Norm(path);
            if (s_Cache.TryGetValue(key, out var cached) && Object.IsAlive(cached)) return cached;
            Object result = Make(Norm(path), systemTypeInstance);
            if (result != null) s_Cache[key] = result;
            return result;
        }

        private static Object Make(string path, Type type)
        {
            string shortName = Path.GetFileName(path);
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type == typeof(Object))
            {
                if (s_Prefabs.TryGetValue(path, out var factory))
                {
                    var go = BuildPrefab(factory);
                    if (go == null) return null;
                    if (type == typeof(GameObject) || type == typeof(Object)) return go;
                    return go.GetComponent(type);
                }
                if (type != typeof(Object)) return null;
            }
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                string file = FindFile(path, s_TextExtensions);
                if (file != null) return new TextAsset(File.ReadAllBytes(file), shortName);
                if (type == typeof(TextAsset)) return null;
            }
            // Asked for plain Object, a path with only an image file still gives null here, while
            // Unity returns whatever asset is at the path.
            if (type == typeof(Object)) return null;
            // For Texture, Texture2D or Sprite, a missing image gives a 1x1 blank texture here
            // rather than null as in Unity; a found image only sets the size.
            if (typeof(Texture).IsAssignableFrom(type) || type == typeof(Sprite))
            {
                var tex = new Texture2D(1, 1) { name = shortName };
                string file = FindFile(path, s_ImageExtensions);
                if (file != null) tex.LoadImage(File.ReadAllBytes(file));
                if (type == typeof(Sprite)) return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                if (type.IsAssignableFrom(typeof(Texture2D))) return tex;
            }
            // Any path gives a new Standard-shader material here, whether a file exists or not,
            // and the same goes for any concrete ScriptableObject or other type with a
            // parameterless constructor below; Unity returns null when no such asset exists.
            if (type == typeof(Material)) return new Material(Shader.Find("Standard")) { name = shortName };
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                var so = ScriptableObject.CreateInstance(type);
                so.name = shortName;
                return so;
            }
            if (!type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null && !typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
            {
                var o = (Object)Activator.CreateInstance(type);
                o.name = shortName;
                return o;
            }
            return null;
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.FindObjectsOfType<T>(true);
    }
}
