using System;
using UnityEngine;

namespace com.kleberswf.lib.core
{
	// The one instance of a component: found in the scene, else made from its [Prefab] in Resources, else on a new object.
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T _instance;

		public static T Instance
		{
			get
			{
				if (_instance != null) return _instance;
				_instance = Exact(FindObjectsOfType<T>());
				if (_instance != null) return _instance;

				PrefabAttribute prefab = (PrefabAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(PrefabAttribute));
				string name = prefab != null ? prefab.Name : typeof(T).Name;
				GameObject original = Resources.Load<GameObject>(name);
				GameObject go = original != null ? Instantiate(original) : new GameObject(name);
				go.name = name;
				_instance = Exact(go.GetComponents<T>());
				if (_instance == null) _instance = go.AddComponent<T>();
				if (prefab != null && prefab.Persistent) DontDestroyOnLoad(go);
				return _instance;
			}
		}

		// a component of T itself before one of a derived type (CalcTLEUpdaterISS beside its CalcTLEUpdater)
		private static T Exact(T[] found)
		{
			foreach (T t in found) if (t.GetType() == typeof(T)) return t;
			return found.Length > 0 ? found[0] : null;
		}
	}

	// Names the prefab that Singleton<T> makes its instance from; persistent ones outlive scene loads.
	[AttributeUsage(AttributeTargets.Class)]
	public class PrefabAttribute : Attribute
	{
		public readonly string Name;
		public readonly bool Persistent;

		public PrefabAttribute(string name, bool persistent = false)
		{
			Name = name;
			Persistent = persistent;
		}
	}
}
