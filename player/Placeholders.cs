// Blank art for what a scene's components hold and the art files would give: materials, textures, meshes and
// shaders that are left empty, and component prefabs (fields named ...Prefab) as inactive template objects.
using System;
using System.Reflection;
using UnityEngine;

namespace Player
{
	public static class Placeholders
	{
		// parts: the component's own parts (a field of a project component type, as BodyTopics on ScreenTopicsAddon)
		// are child objects of it, filled the same way; a part that the scene already holds under root is that one
		public static void Fill(Component component, Transform templates, Transform root = null, int depth = 0)
		{
			for (Type type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Serialized(field) || field.GetValue(component) as UnityEngine.Object != null) continue;
					object blank = Blank(field, templates);
					if (blank == null && root != null && depth < 3) blank = Part(component, field, templates, root, depth);
					if (blank == null && field.FieldType == typeof(GameObject) && field.Name.StartsWith("quad"))
					{
						GameObject quad = new GameObject(field.Name);
						quad.transform.SetParent(component.transform, false);
						blank = Quad(quad);
					}
					if (blank != null) field.SetValue(component, blank);
				}
			}
		}

		// what Unity's deserialization gives a scene's components: a serialized field of a [Serializable] class, an array or a
		// list is never null (an instance with its defaults, an empty array or list); for the components under root
		public static void SerializedDefaults(GameObject root)
		{
			foreach (MonoBehaviour component in root.GetComponentsInChildren<MonoBehaviour>(true))
				if (component.GetType().Assembly == typeof(DrariFen.View).Assembly) SerializedDefaults(component, 0);
		}

		static void SerializedDefaults(object owner, int depth)
		{
			for (Type type = owner.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Serialized(field) || field.GetValue(owner) != null) continue;
					Type t = field.FieldType;
					object value = null;
					if (t.IsArray && t.GetArrayRank() == 1) value = Array.CreateInstance(t.GetElementType(), 0);
					else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>)) value = Activator.CreateInstance(t);
					else if (t.IsClass && !t.IsAbstract && t != typeof(string) && !typeof(UnityEngine.Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
						&& (t.IsSerializable || typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(t)) && t.GetConstructor(Type.EmptyTypes) != null && depth < 4)
					{
						value = Activator.CreateInstance(t);
						SerializedDefaults(value, depth + 1);
					}
					if (value != null) field.SetValue(owner, value);
				}
			}
		}

		static object Part(Component owner, FieldInfo field, Transform templates, Transform root, int depth)
		{
			Type t = field.FieldType;
			if (!typeof(MonoBehaviour).IsAssignableFrom(t) || t.Assembly != typeof(DrariFen.View).Assembly || t.IsAbstract) return null;
			if (t == typeof(DrariFen.Element) || typeof(DrariFen.Body).IsAssignableFrom(t) || typeof(DrariFen.SchematicAsteroidField).IsAssignableFrom(t) || typeof(DrariFen.DeepSpace.DSO).IsAssignableFrom(t) || typeof(DrariFen.ElementGroup).IsAssignableFrom(t)
				|| typeof(DrariFen.ProxyElement).IsAssignableFrom(t) || typeof(DrariFen.View).IsAssignableFrom(t) || typeof(DrariFen.Engine).IsAssignableFrom(t)) return null;
			if (t.Namespace == null || !(t.Namespace.StartsWith("DrariFen") || t.Namespace == "TMPro")) return null;
			foreach (Component held in root.GetComponentsInChildren(t, true))
				if (typeof(DrariFen.ViewAddons.ViewAddon).IsAssignableFrom(t) || held.name == field.Name) return held;
			GameObject go = new GameObject(field.Name);
			go.transform.SetParent(owner.transform, false);
			Component part = go.AddComponent(t);
			if (part is DrariFen.Element) ((DrariFen.Element)part).id = root.name + "_" + field.Name;
			Fill(part, templates, root, depth + 1);
			return part;
		}

		// a field that Unity's serializer writes: public and not [NonSerialized], or private with [SerializeField]
		public static bool Serialized(FieldInfo field)
		{
			if (field.IsStatic || field.IsInitOnly) return false;
			return field.IsPublic ? !field.IsNotSerialized : field.GetCustomAttribute<SerializeField>() != null;
		}

		// blank art for a field of an art type (null: not art)
		public static UnityEngine.Object Art(Type t)
		{
			if (t == typeof(Material)) return new Material(Shader.Find("Blank"));
			if (t == typeof(Shader)) return Shader.Find("Blank");
			if (t == typeof(Texture2D) || t == typeof(Texture)) return new Texture2D(4, 4);
			if (t == typeof(Mesh)) return new Mesh();
			if (t == typeof(Sprite)) return Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
			return null;
		}

		// a quad a component draws with: the object with a blank mesh and material
		public static GameObject Quad(GameObject go)
		{
			go.AddComponent<MeshFilter>().sharedMesh = new Mesh();
			go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Blank"));
			return go;
		}

		static object Blank(FieldInfo field, Transform templates)
		{
			Type t = field.FieldType;
			UnityEngine.Object art = Art(t);
			if (art != null) return art;
			if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && field.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0)
			{
				GameObject go = new GameObject(field.Name);
				go.SetActive(false);
				go.transform.SetParent(templates, false);
				if (t == typeof(Transform)) return go.transform;
				// a topic prefab is a text: its component reads the TextMeshPro beside it
				if (typeof(DrariFen.ViewAddons.ScreenTopics.ElementTopic).IsAssignableFrom(t)) go.AddComponent<TMPro.TextMeshPro>();
				Component prefab = go.AddComponent(t);
				Fill(prefab, templates, go.transform, 1);
				return prefab;
			}
			return null;
		}
	}
}
