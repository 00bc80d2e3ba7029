// Stand-in for Unity's UnityEngine: Object.Instantiate, copying a GameObject hierarchy and what its components serialize
// (the project's classes: public or [SerializeField] fields of serializable types; the others keep their initial values).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return CloneGameObject(go, parent, worldSpace, position, rotation, out _);
            if (original is Component comp)
            {
                CloneGameObject(comp.gameObject, parent, worldSpace, position, rotation, out var map);
                return (Object)map[comp];
            }
            // a plain asset (ScriptableObject, Material, Mesh, ...)
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            var m = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            CopyFields(original, copy, m, typeof(Object));
            copy.name = original.name + "(Clone)";
            if (copy is ScriptableObject so) { ScriptableObject.s_All.Add(so); so.Wake(); }
            return copy;
        }

        private static GameObject CloneGameObject(GameObject original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation,
                                                  out Dictionary<object, object> map)
        {
            map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component src, Component dst)>();
            bool wasBuilding = GameObject.s_BuildingAsset;
            GameObject.s_BuildingAsset = false;
            GameObject root;
            try
            {
                root = CreateShells(original, map, pairs);
            }
            finally { GameObject.s_BuildingAsset = wasBuilding; }
            root.name = original.name + "(Clone)";

            foreach (var (src, dst) in pairs) CopyFields(src, dst, map, null);

            // place the root
            Transform rt = root.transform, ot = original.transform;
            if (parent != null)
            {
                rt.m_Parent = parent;
                parent.m_Children.Add(rt);
                // With a parent in world space, only the world position and rotation are carried
                // over and the local scale stays as copied. Unity instead also adjusts the scale
                // so that the world scale is kept.
                if (worldSpace && !position.HasValue)
                {
                    rt.position = ot.position;
                    rt.rotation = ot.rotation;
                }
            }
            if (position.HasValue) rt.position = position.Value;
            if (rotation.HasValue) rt.rotation = rotation.Value;

            // lifecycle: Awake and OnEnable for the active part of the copy
            if (root.activeInHierarchy) Lifecycle.Activate(root);
            return root;
        }

        private static GameObject CreateShells(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var dst = new GameObject(src.name);
            dst.m_ActiveSelf = false; // no lifecycle while building
            map[src] = dst;
            dst.layer = src.layer;
            dst.tag = src.tag;
            dst.hideFlags = src.hideFlags;
            Transform st = src.m_Transform;
            Transform dt = dst.m_Transform;
            if (st is RectTransform) dt = dt.ReplaceWith(new RectTransform());
            dt.m_LocalPosition = st.m_LocalPosition;
            dt.m_LocalRotation = st.m_LocalRotation;
            dt.m_LocalScale = st.m_LocalScale;
            map[st] = dt;
            pairs.Add((st, dt));
            foreach (var c in src.m_Components)
            {
                if (c is Transform || !Object.IsAlive(c)) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_GameObject = dst;
                dst.m_Components.Add(nc);
                if (c is Behaviour b) ((Behaviour)nc).m_Enabled = b.m_Enabled;
                map[c] = nc;
                pairs.Add((c, nc));
            }
            foreach (var child in st.m_Children)
            {
                var cgo = CreateShells(child.m_GameObject, map, pairs);
                cgo.m_Transform.m_Parent = dt;
                dt.m_Children.Add(cgo.m_Transform);
            }
            dst.m_ActiveSelf = src.m_ActiveSelf;
            return dst;
        }

        private static bool IsEngineBase(Type t)
            => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
               || t == typeof(Transform) || t == typeof(ScriptableObject) || t == typeof(object);

        private static FieldInfo[] FieldsOf(Type type)
        {
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(type, out var f)) return f;
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
                    foreach (var fi in t.GetFields(Flags))
                        if (IsCopied(fi)) list.Add(fi);
                f = list.ToArray();
                s_Fields[type] = f;
                return f;
            }
        }

        // a field that the copy takes: the stand-ins' own fields keep the settings that the engine and libraries serialize, so all
        // of them; the project's fields as Unity serializes them
        private static bool IsCopied(FieldInfo fi)
            => IsStandIn(fi.DeclaringType) ? !fi.IsLiteral && !fi.IsInitOnly : JsonUtility.IsSerializedField(fi);

        private static bool IsStandIn(Type t)
        {
            string ns = t.Namespace ?? "";
            return ns == "UnityEngine" || ns.StartsWith("UnityEngine.") || ns == "TMPro" || ns == "RTLTMPro" || ns.StartsWith("DG.")
                   || ns == "Vectrosity" || ns.StartsWith("EnhancedUI.");
        }

        private static void CopyFields(object src, object dst, Dictionary<object, object> map, Type stop)
        {
            foreach (var fi in FieldsOf(src.GetType()))
                fi.SetValue(dst, CopyValue(fi.GetValue(src), map));
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (value is Object uo) return map.TryGetValue(uo, out var m) ? m : uo;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is Delegate || t.IsPointer) return value;
            if (t.IsValueType)
            {
                // structs are copied by value; copy reference-typed members inside them too
                if (t.Namespace == "UnityEngine" || t.Namespace == "System") return value;
                object boxed = value;
                foreach (var fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!fi.FieldType.IsPrimitive && !fi.FieldType.IsEnum) fi.SetValue(boxed, CopyValue(fi.GetValue(boxed), map));
                return boxed;
            }
            if (map.TryGetValue(value, out var seen)) return seen;
            if (value is Array arr)
            {
                var copy = Array.CreateInstance(t.GetElementType(), LengthsOf(arr));
                map[value] = copy;
                if (arr.Rank == 1)
                    for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map), i);
                else Array.Copy(arr, copy, arr.Length);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                map[value] = list;
                foreach (var item in (IList)value) list.Add(CopyValue(item, map));
                return list;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                && !(value is IDictionary) && t.Namespace != "System" && (t.Namespace == null || !t.Namespace.StartsWith("System.")))
            {
                var copy = Activator.CreateInstance(t, true);
                map[value] = copy;
                for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                    foreach (var fi in bt.GetFields(Flags))
                        if (IsStandIn(bt) ? !fi.IsLiteral : JsonUtility.IsSerializedField(fi)) fi.SetValue(copy, CopyValue(fi.GetValue(value), map));
                return copy;
            }
            return value; // other reference types are shared
        }

        private static int[] LengthsOf(Array a)
        {
            var l = new int[a.Rank];
            for (int i = 0; i < a.Rank; i++) l[i] = a.GetLength(i);
            return l;
        }
    }
}
