// Stand-in for Unity's UnityEngine: Terrain and TerrainData (a heightmap kept and sampled) and CharacterController (moves its transform); nothing is drawn or collided.
namespace UnityEngine
{
	public sealed class TerrainData : Object
	{
		int m_Resolution = 33;
		float[,] m_Heights = new float[33, 33]; // [y, x], 0..1 of size.y
		public Vector3 size { get; set; } = new Vector3(1000f, 600f, 1000f);
		public int heightmapResolution
		{
			get => m_Resolution;
			set { m_Resolution = Mathf.Clamp(value, 33, 4097); m_Heights = new float[m_Resolution, m_Resolution]; }
		}
		public int heightmapWidth => m_Resolution;
		public int heightmapHeight => m_Resolution;

		public float[,] GetHeights(int xBase, int yBase, int width, int height)
		{
			var r = new float[height, width];
			for (int y = 0; y < height; y++) for (int x = 0; x < width; x++) r[y, x] = m_Heights[yBase + y, xBase + x];
			return r;
		}

		public void SetHeights(int xBase, int yBase, float[,] heights)
		{
			for (int y = 0; y < heights.GetLength(0); y++)
				for (int x = 0; x < heights.GetLength(1); x++) m_Heights[yBase + y, xBase + x] = Mathf.Clamp01(heights[y, x]);
		}

		public float GetHeight(int x, int y) => m_Heights[Mathf.Clamp(y, 0, m_Resolution - 1), Mathf.Clamp(x, 0, m_Resolution - 1)] * size.y;

		// height in world units at x, y given from 0 to 1 across the terrain, between the four nearest samples
		public float GetInterpolatedHeight(float x, float y)
		{
			float fx = Mathf.Clamp01(x) * (m_Resolution - 1), fy = Mathf.Clamp01(y) * (m_Resolution - 1);
			int x0 = Mathf.Min((int)fx, m_Resolution - 2), y0 = Mathf.Min((int)fy, m_Resolution - 2);
			float tx = fx - x0, ty = fy - y0;
			float a = Mathf.Lerp(m_Heights[y0, x0], m_Heights[y0, x0 + 1], tx), b = Mathf.Lerp(m_Heights[y0 + 1, x0], m_Heights[y0 + 1, x0 + 1], tx);
			return Mathf.Lerp(a, b, ty) * size.y;
		}
	}

	public sealed class Terrain : Behaviour
	{
		public TerrainData terrainData;
		public static Terrain activeTerrain => FindObjectOfType<Terrain>();
		public Vector3 GetPosition() => transform.position;

		// the terrain's height under worldPosition, from the terrain's own position up
		public float SampleHeight(Vector3 worldPosition)
		{
			if (terrainData == null) return 0f;
			Vector3 local = worldPosition - transform.position, size = terrainData.size;
			return terrainData.GetInterpolatedHeight(local.x / size.x, local.z / size.z);
		}

		public void Flush() { }
	}

	[System.Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public class CharacterController : Collider
	{
		public float radius = 0.5f;
		public float height = 2f;
		public Vector3 center;
		public float slopeLimit = 45f, stepOffset = 0.3f, skinWidth = 0.08f;
		public bool isGrounded => false;
		public Vector3 velocity { get; private set; }
		public CollisionFlags collisionFlags { get; private set; }

		// moves the transform by motion; nothing is in the way here
		public CollisionFlags Move(Vector3 motion)
		{
			if (!enabled) return CollisionFlags.None;
			transform.position += motion;
			velocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
			return collisionFlags = CollisionFlags.None;
		}

		public override Bounds bounds => new Bounds(transform.TransformPoint(center), new Vector3(radius * 2f, height, radius * 2f));
	}
}
