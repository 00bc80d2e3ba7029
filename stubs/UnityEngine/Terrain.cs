// Stand-in for Unity's UnityEngine: Terrain and CharacterController (moves its transform); nothing is drawn or collided.
namespace UnityEngine
{
	public sealed class Terrain : Behaviour
	{
		public void Flush() { }
	}

	[System.Flags] public enum CollisionFlags { None = 0 }

	public class CharacterController : Collider
	{
		public float radius = 0.5f;
		public float height = 2f;
		public Vector3 center;
		public Vector3 velocity { get; private set; }

		// moves the transform by motion; nothing is in the way here
		public CollisionFlags Move(Vector3 motion)
		{
			if (!enabled) return CollisionFlags.None;
			transform.position += motion;
			velocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
			return CollisionFlags.None;
		}

		public override Bounds bounds => new Bounds(transform.TransformPoint(center), new Vector3(radius * 2f, height, radius * 2f));
	}
}
