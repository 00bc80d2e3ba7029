// Stand-in for Unity's UnityEngine: Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject and their lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Only HideInHierarchy and HideInInspector are defined in this stub. Unity's HideFlags also
    /// has None, DontSave and the other DontSave and NotEditable flags.
    /// </summary>
    [Flags]
    public enum HideFlags
    {
        HideInHierarchy = 1, HideInInspector = 2
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public class Object
    {
        private static int s_NextInstanceId;
        private readonly int m_InstanceId = System.Threading.Interlocked.Increment(ref s_NextInstanceId);
        private string m_Name = "";
        internal bool m_Destroyed;

        public HideFlags hideFlags { get; set; }

        public virtual string name
        {
            get => m_Name;
            set => m_Name = value ?? "";
        }

        public int GetInstanceID() => m_InstanceId;

        internal static bool IsAlive(Object o) => !ReferenceEquals(o, null) && !o.m_Destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = !IsAlive(x), yNull = !IsAlive(y);
            if (xNull && yNull) return true;
            if (xNull || yNull) return false;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object exists) => IsAlive(exists);

        public override bool Equals(object other)
        {
            if (other == null) return !IsAlive(this);
            if (other is Object o) return this == o;
            return false;
        }
        public override int GetHashCode() => m_InstanceId;
        public override string ToString() => (IsAlive(this) ? name : "null") + " (" + GetType().FullName + ")";

        // ---- destruction ----
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj)) return;
            PlayerLoop.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
        /// <summary>
        /// allowDestroyingAssets is ignored in this stub, so assets are destroyed like any other
        /// object. Unity refuses to destroy an asset unless this argument is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (!IsAlive(obj)) return;
            if (obj is GameObject go) Lifecycle.DestroyGameObject(go);
            else if (obj is Component c) Lifecycle.DestroyComponent(c);
            else
            {
                if (obj is ScriptableObject so) so.CallDestroy();
                obj.m_Destroyed = true;
                ScriptableObject.s_All.Remove(obj as ScriptableObject);
            }
        }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsAlive(go)) go.transform.root.gameObject.m_DontDestroyOnLoad = true;
        }

        // ---- instantiation ----
        public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Clone(original, parent, worldPositionStays, null, null);

        // ---- finding ----
        internal static IEnumerable<Object> AllLive(Type type, bool includeInactive)
        {
            foreach (var go in GameObject.s_All.ToArray())
            {
                if (!IsAlive(go)) continue;
                if (type.IsAssignableFrom(typeof(GameObject)))
                {
                    if (includeInactive || go.activeInHierarchy) yield return go;
                    continue;
                }
                if (!includeInactive && !go.activeInHierarchy) continue;
                foreach (var c in go.m_Components.ToArray())
                    if (IsAlive(c) && type.IsInstanceOfType(c)) yield return c;
            }
            foreach (var so in ScriptableObject.s_All.ToArray())
                if (IsAlive(so) && type.IsInstanceOfType(so)) yield return so;
        }
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T), false);
        public static Object FindObjectOfType(Type type, bool includeInactive)
        {
            foreach (var o in AllLive(type, includeInactive)) return o;
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            var list = new List<T>();
            foreach (var o in AllLive(typeof(T), includeInactive)) list.Add((T)o);
            return list.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_All = new List<GameObject>();
        internal static bool s_BuildingAsset;

        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;
        internal bool m_DontDestroyOnLoad;

        /// <summary>
        /// Any int is accepted in this stub. Unity only allows layers 0 to 31 and logs an error for
        /// any other value.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is stored here, and Component.CompareTag is a plain string comparison. In
        /// Unity, setting a tag that is not defined in the tag manager throws.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            m_IsAsset = s_BuildingAsset;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (!m_IsAsset) s_All.Add(this);
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool before = activeInHierarchy;
            m_ActiveSelf = value;
            bool after = activeInHierarchy;
            if (before == after || m_IsAsset || m_Destroyed) return;
            if (after) Lifecycle.Activate(this); else Lifecycle.Deactivate(this);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return m_Transform;
            if (componentType == typeof(RectTransform))
            {
                if (m_Transform is RectTransform rt0) return rt0;
                return m_Transform.ReplaceWith(new RectTransform());
            }
            if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError("AddComponent: cannot add " + componentType.Name);
                return null;
            }
            // A second DisallowMultipleComponent type returns null here without logging anything.
            // Unity also returns null but logs an error that such a component is already added.
            if (componentType.GetCustomAttribute<DisallowMultipleComponent>(true) != null && GetComponent(componentType) != null)
                return null;
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && !rt.IsAssignableFrom(componentType) && GetComponent(rt) == null) AddComponent(rt); // the component itself may be what it requires

            var c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is MonoBehaviour mb && !m_IsAsset && activeInHierarchy)
            {
                Lifecycle.Awaken(mb);
                if (mb.enabled && IsAlive(mb)) Lifecycle.Enable(mb);
            }
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components)
                if (IsAlive(c) && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }
        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (var c in m_Components)
                if (IsAlive(c) && c is T t) results.Add(t);
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (includeInactive || activeInHierarchy)
            {
                var c = GetComponent(type);
                if (c != null) return c;
            }
            foreach (var child in m_Transform.m_Children.ToArray())
            {
                var c = child.m_GameObject.GetComponentInChildren(type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var all = new List<Component>();
            CollectInChildren(all, includeInactive);
            return all.FindAll(type.IsInstanceOfType).ToArray();
        }
        private void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (includeInactive || activeInHierarchy)
                foreach (var c in m_Components)
                    if (IsAlive(c) && c is T t) list.Add(t);
            foreach (var child in m_Transform.m_Children.ToArray())
                child.m_GameObject.CollectInChildren(list, includeInactive);
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                var go = t.m_GameObject;
                if (!includeInactive && !go.activeInHierarchy) continue;
                var c = go.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }
        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            var list = new List<T>();
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                var go = t.m_GameObject;
                if (!includeInactive && !go.activeInHierarchy) continue;
                foreach (var c in go.m_Components) if (IsAlive(c) && c is T x) list.Add(x);
            }
            return list.ToArray();
        }

        // ---- messages ----
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var c in m_Components.ToArray())
                if (c is MonoBehaviour mb && IsAlive(mb) && Messages.Send(mb, methodName, value)) received = true;
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // ---- finding ----
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.Contains("/"))
            {
                bool rooted = name.StartsWith("/");
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                string rest = slash < 0 ? null : path.Substring(slash + 1);
                foreach (var go in s_All.ToArray())
                {
                    if (!IsAlive(go) || !go.activeInHierarchy) continue;
                    if (rooted && go.m_Transform.m_Parent != null) continue;
                    if (go.name != rootName) continue;
                    var t = rest == null ? go.m_Transform : go.m_Transform.Find(rest);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (var go in s_All.ToArray())
                if (IsAlive(go) && go.activeInHierarchy && go.name == name) return go;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.m_Transform;
        public override string name
        {
            get => m_GameObject != null ? m_GameObject.name : base.name;
            set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; }
        }
        public bool CompareTag(string tag) => m_GameObject.tag == tag;

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) => m_GameObject.GetComponentsInChildren(t, includeInactive);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
        public T[] GetComponentsInParent<T>(bool includeInactive) => m_GameObject.GetComponentsInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && IsAlive(this) && m_GameObject != null && !m_GameObject.m_IsAsset && m_GameObject.activeInHierarchy)
                {
                    if (value) { Lifecycle.Awaken(mb); Lifecycle.Enable(mb); }
                    else Lifecycle.Disable(mb);
                }
            }
        }
        public bool isActiveAndEnabled => m_Enabled && IsAlive(this) && m_GameObject != null && m_GameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_EnableCalled, m_Started, m_Registered;
        internal int m_Sequence;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!IsAlive(this) || m_GameObject == null || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (m_GameObject != null ? m_GameObject.name : "") + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) Coroutines.Stop(routine); }
    }

    public class ScriptableObject : Object
    {
        internal static readonly List<ScriptableObject> s_All = new List<ScriptableObject>();
        private bool m_Awoken;

        public ScriptableObject() { }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            s_All.Add(so);
            so.Wake();
            return so;
        }
        internal void Wake()
        {
            if (m_Awoken) return;
            m_Awoken = true;
            Messages.Call(this, "Awake");
            Messages.Call(this, "OnEnable");
        }
        internal void CallDestroy()
        {
            Messages.Call(this, "OnDisable");
            Messages.Call(this, "OnDestroy");
        }
    }

    // Looks up and calls Unity messages (Awake, Update, ...) by name on private or public methods.
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string), MethodInfo> s_NoArg = new Dictionary<(Type, string), MethodInfo>();
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo Find(Type type, string name)
        {
            lock (s_NoArg)
            {
                if (s_NoArg.TryGetValue((type, name), out var m)) return m;
                m = null;
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
                {
                    foreach (var mi in t.GetMethods(Flags))
                        if (mi.Name == name && mi.GetParameters().Length == 0 && !mi.IsGenericMethodDefinition) { m = mi; break; }
                    if (m != null) break;
                }
                s_NoArg[(type, name)] = m;
                return m;
            }
        }

        private static MethodInfo FindWithArg(Type type, string name, object arg)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (var mi in t.GetMethods(Flags))
                {
                    if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
                    var ps = mi.GetParameters();
                    if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) return mi;
                }
            return null;
        }

        // Calls a no-argument message; exceptions are logged like Unity does. Returns the method's result.
        internal static object Call(object target, string name)
        {
            var m = Find(target.GetType(), name);
            if (m == null) return null;
            return Invoke(m, target, null);
        }

        internal static object Invoke(MethodInfo m, object target, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return null;
        }

        internal static bool Send(object target, string name, object arg)
        {
            MethodInfo m = arg != null ? FindWithArg(target.GetType(), name, arg) : null;
            if (m != null) { Invoke(m, target, new[] { arg }); return true; }
            m = Find(target.GetType(), name);
            if (m != null) { Invoke(m, target, null); return true; }
            if (arg == null)
            {
                m = FindWithArg(target.GetType(), name, null);
                if (m != null) { Invoke(m, target, new object[] { null }); return true; }
            }
            return false;
        }
    }

    // Awake/OnEnable/OnDisable/OnDestroy, activation and destruction of hierarchies.
    internal static class Lifecycle
    {
        private static int s_Sequence;

        internal static void Awaken(MonoBehaviour mb)
        {
            if (mb.m_Awoken) return;
            mb.m_Awoken = true;
            if (!mb.m_Registered)
            {
                mb.m_Registered = true;
                mb.m_Sequence = ++s_Sequence;
                PlayerLoop.Register(mb);
            }
            var result = Messages.Call(mb, "Awake");
            if (result is IEnumerator e && Object.IsAlive(mb) && mb.gameObject.activeInHierarchy) Coroutines.Start(mb, e);
        }

        internal static void Enable(MonoBehaviour mb)
        {
            if (mb.m_EnableCalled || !Object.IsAlive(mb)) return;
            mb.m_EnableCalled = true;
            Messages.Call(mb, "OnEnable");
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_EnableCalled) return;
            mb.m_EnableCalled = false;
            Messages.Call(mb, "OnDisable");
        }

        // go has just become active in hierarchy.
        internal static void Activate(GameObject go)
        {
            if (!Object.IsAlive(go) || !go.activeInHierarchy) return;
            foreach (var c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && Object.IsAlive(mb))
                {
                    Awaken(mb);
                    if (mb.m_Enabled && Object.IsAlive(mb) && go.activeInHierarchy) Enable(mb);
                }
            }
            foreach (var child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf) Activate(child.m_GameObject);
        }

        // go has just become inactive in hierarchy (it and its active children were active).
        internal static void Deactivate(GameObject go)
        {
            if (!Object.IsAlive(go)) return;
            foreach (var c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && Object.IsAlive(mb))
                {
                    Disable(mb);
                    foreach (var co in mb.m_Coroutines.ToArray()) Coroutines.Stop(co);
                }
            }
            foreach (var child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf) Deactivate(child.m_GameObject);
        }

        internal static void DestroyGameObject(GameObject go)
        {
            if (!Object.IsAlive(go)) return;
            if (!go.m_IsAsset && go.activeInHierarchy) Deactivate(go);
            DestroyRecursive(go);
            var t = go.m_Transform;
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            t.m_Parent = null;
        }

        private static void DestroyRecursive(GameObject go)
        {
            if (go.m_Destroyed) return;
            foreach (var c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    foreach (var co in mb.m_Coroutines.ToArray()) Coroutines.Stop(co);
                    if (mb.m_Awoken && !mb.m_Destroyed) Messages.Call(mb, "OnDestroy");
                }
            }
            foreach (var child in go.m_Transform.m_Children.ToArray()) DestroyRecursive(child.m_GameObject);
            foreach (var c in go.m_Components) c.m_Destroyed = true;
            go.m_Destroyed = true;
            GameObject.s_All.Remove(go);
        }

        internal static void DestroyComponent(Component c)
        {
            if (c is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            if (c is MonoBehaviour mb)
            {
                Disable(mb);
                foreach (var co in mb.m_Coroutines.ToArray()) Coroutines.Stop(co);
                if (mb.m_Awoken) Messages.Call(mb, "OnDestroy");
            }
            c.m_Destroyed = true;
            c.m_GameObject?.m_Components.Remove(c);
        }
    }
}
