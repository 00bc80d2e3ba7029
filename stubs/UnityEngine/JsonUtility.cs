// Stand-in for Unity's UnityEngine: JsonUtility (public and [SerializeField] fields, lists, arrays, nested [Serializable] types).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteObject(w, obj, 0);
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type) && !typeof(ScriptableObject).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            // A ScriptableObject type is created through CreateInstance and filled in this stub,
            // unlike Unity, which throws for it as it does for other UnityEngine.Object types and
            // needs FromJsonOverwrite on an existing instance instead.
            object obj = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : New(type);
            using var doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            ReadInto(doc.RootElement, ref obj, type);
            return obj;
        }

        // as Unity, a class without a parameterless constructor is made without running one
        private static object New(Type type) => type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            using var doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            object o = objectToOverwrite;
            ReadInto(doc.RootElement, ref o, objectToOverwrite.GetType());
        }

        // ---- fields ----
        internal static List<FieldInfo> SerializedFields(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                 && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                chain.Insert(0, t);
            var list = new List<FieldInfo>();
            foreach (var t in chain)
                foreach (var f in t.GetFields(Flags))
                    if (IsSerializedField(f)) list.Add(f);
            return list;
        }

        // a field that Unity serializes: public or [SerializeField], not [NonSerialized], static or read-only, of a serializable type
        internal static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            return IsSerializableType(f.FieldType);
        }

        private static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElementType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElementType(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsPointer) return false;
            if (t.Namespace == "UnityEngine" && t.IsValueType) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericTypeDefinition && !typeof(IDictionary).IsAssignableFrom(t);
        }
        private static bool IsElementType(Type e)
            => !e.IsArray && !(e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializableType(e);

        // ---- writing ----
        private static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            if (obj is ISerializationCallbackReceiver r) r.OnBeforeSerialize();
            w.WriteStartObject();
            if (depth < 10)
                foreach (var f in SerializedFields(obj.GetType()))
                {
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.FieldType, f.GetValue(obj), depth);
                }
            w.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter w, Type type, object v, int depth)
        {
            if (type == typeof(string)) { w.WriteStringValue((string)v ?? ""); return; }
            if (type == typeof(bool)) { w.WriteBooleanValue((bool)v); return; }
            if (type.IsEnum) { w.WriteNumberValue(Convert.ToInt64(v, CultureInfo.InvariantCulture)); return; }
            if (type == typeof(float)) { WriteFloat(w, (float)v); return; }
            if (type == typeof(double)) { double d = (double)v; if (double.IsFinite(d)) w.WriteNumberValue(d); else w.WriteRawValue(d.ToString("R", CultureInfo.InvariantCulture)); return; }
            if (type == typeof(char)) { w.WriteNumberValue((int)(char)v); return; }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                if (type == typeof(ulong)) w.WriteNumberValue((ulong)v);
                else if (type == typeof(decimal)) w.WriteNumberValue((decimal)v);
                else w.WriteNumberValue(Convert.ToInt64(v, CultureInfo.InvariantCulture));
                return;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", v is Object o && Object.IsAlive(o) ? o.GetInstanceID() : 0);
                w.WriteEndObject();
                return;
            }
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                w.WriteStartArray();
                if (v != null) foreach (var item in (IEnumerable)v) WriteValue(w, et, item, depth + 1);
                w.WriteEndArray();
                return;
            }
            if (v == null) v = Activator.CreateInstance(type, true);
            WriteObject(w, v, depth + 1);
        }

        private static void WriteFloat(Utf8JsonWriter w, float f)
        {
            if (float.IsFinite(f)) w.WriteRawValue(f.ToString("R", CultureInfo.InvariantCulture), true);
            else w.WriteRawValue(f.ToString("R", CultureInfo.InvariantCulture), true);
        }

        // ---- reading ----
        private static void ReadInto(JsonElement e, ref object obj, Type type)
        {
            if (e.ValueKind != JsonValueKind.Object) return;
            var fields = SerializedFields(type);
            foreach (var p in e.EnumerateObject())
            {
                var f = fields.Find(x => x.Name == p.Name);
                if (f == null)
                {
                    foreach (var x in fields)
                        foreach (var fs in x.GetCustomAttributes<Serialization.FormerlySerializedAsAttribute>())
                            if (fs.oldName == p.Name) f = x;
                    if (f == null) continue;
                }
                if (typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                try
                {
                    object current = f.GetValue(obj);
                    f.SetValue(obj, ReadValue(p.Value, f.FieldType, current));
                }
                catch (Exception ex) when (ex is FormatException || ex is InvalidOperationException || ex is OverflowException)
                {
                    // a value of the wrong kind is skipped, like Unity does
                }
            }
            // as Unity, a serialized list or array is never left null
            foreach (var f in fields)
                if (f.GetValue(obj) == null && (f.FieldType.IsArray || f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)))
                    f.SetValue(obj, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
            if (obj is ISerializationCallbackReceiver r) r.OnAfterDeserialize();
        }

        private static object ReadValue(JsonElement e, Type type, object current)
        {
            if (typeof(Object).IsAssignableFrom(type)) return current;
            if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : (e.ValueKind == JsonValueKind.Null ? null : e.GetRawText());
            if (type == typeof(bool)) return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0);
            if (type.IsEnum)
            {
                if (e.ValueKind == JsonValueKind.String) return Enum.Parse(type, e.GetString(), true);
                return Enum.ToObject(type, e.GetInt64());
            }
            if (type == typeof(float)) return e.ValueKind == JsonValueKind.String ? float.Parse(e.GetString(), CultureInfo.InvariantCulture) : (float)e.GetDouble();
            if (type == typeof(double)) return e.ValueKind == JsonValueKind.String ? double.Parse(e.GetString(), CultureInfo.InvariantCulture) : e.GetDouble();
            if (type == typeof(decimal)) return e.GetDecimal();
            if (type == typeof(char)) return (char)e.GetInt32();
            if (type.IsPrimitive)
            {
                if (e.ValueKind == JsonValueKind.String) return Convert.ChangeType(e.GetString(), type, CultureInfo.InvariantCulture);
                if (type == typeof(ulong)) return e.GetUInt64();
                double d = e.GetDouble();
                return Convert.ChangeType(Math.Truncate(d), type, CultureInfo.InvariantCulture);
            }
            if (type.IsArray)
            {
                if (e.ValueKind != JsonValueKind.Array) return current;
                Type et = type.GetElementType();
                var arr = Array.CreateInstance(et, e.GetArrayLength());
                int i = 0;
                foreach (var item in e.EnumerateArray()) arr.SetValue(ReadValue(item, et, null), i++);
                return arr;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                if (e.ValueKind != JsonValueKind.Array) return current;
                Type et = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in e.EnumerateArray()) list.Add(ReadValue(item, et, null));
                return list;
            }
            if (e.ValueKind != JsonValueKind.Object) return current;
            object obj = current ?? New(type);
            ReadInto(e, ref obj, type);
            return obj;
        }
    }
}
