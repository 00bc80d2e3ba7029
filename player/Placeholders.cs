// Blank art for what a scene's components hold and the art files would give: materials, textures, meshes and
// shaders that are left empty; and the serialized defaults of the components that the editions make themselves.
using System;
using System.Reflection;
using UnityEngine;

namespace Player
{
	public static class Placeholders
	{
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
					else if (SceneBuilder.Plain(t) && depth < 4)
					{
						value = Activator.CreateInstance(t);
						SerializedDefaults(value, depth + 1);
					}
					if (value != null) field.SetValue(owner, value);
				}
			}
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
	}
}
