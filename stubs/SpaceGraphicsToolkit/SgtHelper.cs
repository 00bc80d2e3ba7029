// Stand-in for Space Graphics Toolkit: SgtHelper, the seed attribute and the child objects (outers, models) that its components make.
using System.Collections.Generic;
using UnityEngine;

public sealed class SgtSeedAttribute : PropertyAttribute { }

public static class SgtHelper
{
	static readonly Stack<Random.State> states = new Stack<Random.State>();

	public static GameObject CreateGameObject(string name, int layer, Transform parent, Vector3 localPosition, Quaternion localRotation, Vector3 localScale, bool recordUndo = true)
	{
		var go = new GameObject(name);
		go.layer = layer;
		go.transform.SetParent(parent, false);
		go.transform.localPosition = localPosition;
		go.transform.localRotation = localRotation;
		go.transform.localScale = localScale;
		return go;
	}

	public static void BeginRandomSeed(int seed) { states.Push(Random.state); Random.InitState(seed); }
	public static void EndRandomSeed() { if (states.Count > 0) Random.state = states.Pop(); }

	// one child a mesh, each with a T holding it: reuses the children it made before and destroys the extra ones
	internal static void SyncChildren<T>(Component owner, string name, List<Mesh> meshes, List<T> children) where T : SgtChild
	{
		int count = meshes != null ? meshes.Count : 0;
		children.RemoveAll(c => c == null);
		while (children.Count > count) { Object.DestroyImmediate(children[children.Count - 1].gameObject); children.RemoveAt(children.Count - 1); }
		while (children.Count < count) children.Add(CreateGameObject(name, owner.gameObject.layer, owner.transform, Vector3.zero, Quaternion.identity, Vector3.one).AddComponent<T>());
		for (int i = 0; i < count; i++) children[i].Mesh = meshes[i];
	}
}

// a child object that shows one mesh of its parent component
public abstract class SgtChild : MonoBehaviour { public Mesh Mesh; }
public class SgtAtmosphereOuter : SgtChild { }
public class SgtCoronaOuter : SgtChild { }
public class SgtCloudsphereModel : SgtChild { }
public class SgtBeltModel : SgtChild { }
