// Stand-in for Unity's UnityEngine: the domain reload when play mode starts, for PlayerLoop.Reset(). The engine's settings
// (Screen, XRSettings, RenderSettings, ...) get back their start values, and the scripts' statics hold no object of the last
// run: a static object reference is null, a static event has no handler of an object, a static list, stack, queue, set or dictionary of objects is empty.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class StaticState
	{
		const BindingFlags Statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// the settings of the engine, as the first frame finds them
		static readonly Type[] Settings = { typeof(Screen), typeof(RenderSettings), typeof(QualitySettings), typeof(Physics), typeof(Cursor),
			typeof(XR.XRSettings), typeof(XR.InputTracking), typeof(Shader), typeof(Texture), typeof(RenderTexture), typeof(Application),
			typeof(SceneManagement.SceneManager), typeof(EventSystems.EventSystem) };
		static readonly List<(FieldInfo field, object value)> s_Settings = new List<(FieldInfo, object)>();
		static readonly Dictionary<Type, FieldInfo[]> s_ObjectStatics = new Dictionary<Type, FieldInfo[]>();
		static Type[] s_ScriptTypes;

		// called from PlayerLoop's type initializer, before any script runs
		internal static void Record()
		{
			foreach (Type type in Settings)
				foreach (FieldInfo field in type.GetFields(Statics))
					if (!field.IsLiteral && !field.IsInitOnly && !field.Name.StartsWith("s_Next") && !field.Name.StartsWith("s_RepoRoot")
						&& (field.FieldType.IsValueType || field.FieldType == typeof(string) || field.GetValue(null) == null))
						s_Settings.Add((field, field.GetValue(null)));
		}

		// behaviours: the live scripts before Reset destroys them, whose generic base classes (ItemsListInstancer<BodyTopic>) are types too
		internal static void Restore(IEnumerable<MonoBehaviour> behaviours)
		{
			foreach (var (field, value) in s_Settings) field.SetValue(null, value);

			if (s_ScriptTypes == null)
			{
				var types = new List<Type>();
				foreach (Type t in typeof(StaticState).Assembly.GetTypes())
					if (!t.ContainsGenericParameters && !IsEngine(t)) types.Add(t);
				s_ScriptTypes = types.ToArray();
			}
			var seen = new HashSet<Type>();
			foreach (Type t in s_ScriptTypes) ClearObjects(t, seen);
			foreach (MonoBehaviour mb in behaviours)
				for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					if (t.IsGenericType && !IsEngine(t)) ClearObjects(t, seen);
		}

		static bool IsEngine(Type t) => t.Namespace != null && (t.Namespace == "UnityEngine" || t.Namespace.StartsWith("UnityEngine."));

		static void ClearObjects(Type type, HashSet<Type> seen)
		{
			if (!seen.Add(type)) return;
			if (!s_ObjectStatics.TryGetValue(type, out FieldInfo[] fields))
			{
				var list = new List<FieldInfo>();
				foreach (FieldInfo field in type.GetFields(Statics))
					if (!field.IsLiteral && (HoldsObject(field.FieldType) || typeof(Delegate).IsAssignableFrom(field.FieldType) ? !field.IsInitOnly : IsObjectCollection(field.FieldType))) list.Add(field);
				s_ObjectStatics[type] = fields = list.ToArray();
			}
			foreach (FieldInfo field in fields)
			{
				if (HoldsObject(field.FieldType)) field.SetValue(null, null);
				else if (field.GetValue(null) is Delegate handlers) field.SetValue(null, Subscriptions(handlers));
				else if (field.GetValue(null) is object collection && !(collection is Delegate)) collection.GetType().GetMethod("Clear", Type.EmptyTypes)?.Invoke(collection, null);
			}
		}

		// a static event keeps its handlers but those of objects
		static Delegate Subscriptions(Delegate handlers)
		{
			Delegate kept = null;
			foreach (Delegate handler in handlers.GetInvocationList())
				if (!(handler.Target is Object)) kept = Delegate.Combine(kept, handler);
			return kept;
		}

		static bool HoldsObject(Type t) => typeof(Object).IsAssignableFrom(t);

		static bool IsObjectCollection(Type t)
		{
			if (!t.IsGenericType || t.GetMethod("Clear", Type.EmptyTypes) == null || !typeof(IEnumerable).IsAssignableFrom(t)) return false;
			foreach (Type arg in t.GetGenericArguments())
				if (HoldsObject(arg)) return true;
			return false;
		}
	}
}
