// Stand-in for Vectrosity: VectorLine keeps its points, colours and settings; Draw3D works out the world points it would draw, nothing is rendered.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
	public enum LineType { Continuous, Discrete, Points }
	public enum Joins { Fill, Weld, None }

	public static class VectorManager
	{
		public static bool useDraw3D = false;
	}

	public class VectorLine
	{
		static Camera cam3D;
		GameObject go;
		List<Vector3> m_points3;
		List<Vector2> m_points2;
		List<Color32> colors = new List<Color32>();
		Color32 m_color;

		public string name;
		public float lineWidth;
		public LineType lineType;
		public Joins joins;
		public Material material;
		public Texture texture;
		public Transform drawTransform;
		public bool continuousTexture;
		public bool smoothColor;
		public bool active = true;
		// the points of the last Draw3D in world space (Draw: screen space), as the segments would be made of them
		public readonly List<Vector3> drawnPoints = new List<Vector3>();

		public VectorLine(string name, List<Vector3> points, float width, LineType lineType = LineType.Discrete, Joins joins = Joins.None) : this(name, width, lineType, joins) { points3 = Filled(points); }
		public VectorLine(string name, List<Vector2> points, float width, LineType lineType = LineType.Discrete, Joins joins = Joins.None) : this(name, width, lineType, joins) { points2 = Filled(points); }
		public VectorLine(string name, List<Vector3> points, Texture texture, float width, LineType lineType = LineType.Discrete, Joins joins = Joins.None) : this(name, points, width, lineType, joins) { this.texture = texture; }

		VectorLine(string name, float width, LineType lineType, Joins joins)
		{
			this.name = name; lineWidth = width; this.lineType = lineType; this.joins = joins;
			go = new GameObject(name);
			go.AddComponent<RectTransform>();
			m_color = Color.white;
		}

		// as Vectrosity: a list with a capacity and no points gets that many zero points
		static List<T> Filled<T>(List<T> points)
		{
			if (points == null) points = new List<T>();
			if (points.Count == 0 && points.Capacity > 0) points.AddRange(new T[points.Capacity]);
			return points;
		}

		public List<Vector3> points3 { get => m_points3; set => m_points3 = value; }
		public List<Vector2> points2 { get => m_points2; set => m_points2 = value; }
		public bool is2D => m_points2 != null;
		int PointCount => is2D ? m_points2.Count : m_points3 != null ? m_points3.Count : 0;
		public int segmentCount => lineType == LineType.Points ? PointCount : lineType == LineType.Discrete ? PointCount / 2 : Mathf.Max(0, PointCount - 1);

		public RectTransform rectTransform => go != null ? go.GetComponent<RectTransform>() : null;
		public int layer { get => go != null ? go.layer : 0; set { if (go != null) go.layer = value; } }

		public Color32 color { get => m_color; set => SetColor(value); }
		public void SetColor(Color32 color) { m_color = color; colors.Clear(); }
		public void SetColors(List<Color32> lineColors) { colors = new List<Color32>(lineColors); }
		// a segment's colour: its own from SetColors, else the line's
		public Color32 GetColor(int index) => index >= 0 && index < colors.Count ? colors[index] : m_color;

		public static void SetCamera3D(Camera camera) { cam3D = camera; }
		public static void SetCamera3D() { cam3D = Camera.main; }

		public void Draw3D()
		{
			drawnPoints.Clear();
			// A 2D line simply leaves drawnPoints empty here; Vectrosity logs an error when Draw3D
			// is called on a line of Vector2 points.
			if (!active || is2D || m_points3 == null) return;
			// No mesh is built, so material, texture, lineWidth, joins and colours have no effect
			// on what this stub produces; only the points are transformed.
			foreach (var p in m_points3) drawnPoints.Add(drawTransform != null ? drawTransform.localToWorldMatrix.MultiplyPoint3x4(p) : p);
		}

		public void Draw()
		{
			drawnPoints.Clear();
			if (!active) return;
			if (is2D) foreach (var p in m_points2) drawnPoints.Add(p);
			else if (m_points3 != null)
			{
				var cam = cam3D != null ? cam3D : Camera.main;
				foreach (var p in m_points3)
				{
					var w = drawTransform != null ? drawTransform.localToWorldMatrix.MultiplyPoint3x4(p) : p;
					drawnPoints.Add(cam != null ? cam.WorldToScreenPoint(w) : w);
				}
			}
		}

		public void Resize(int newCount)
		{
			if (is2D) Resize(m_points2, newCount); else Resize(m_points3 ??= new List<Vector3>(), newCount);
		}
		static void Resize<T>(List<T> list, int n)
		{
			if (list.Count > n) list.RemoveRange(n, list.Count - n);
			while (list.Count < n) list.Add(default);
		}

		// a Catmull-Rom curve through splinePoints, segments long, written into the points from index on
		public void MakeSpline(Vector3[] splinePoints, int segments = -1, int index = 0, bool loop = false)
		{
			if (segments < 0) segments = lineType == LineType.Discrete ? PointCount / 2 : PointCount - 1;
			int n = splinePoints.Length, sections = loop ? n : n - 1;
			int needed = lineType == LineType.Discrete ? segments * 2 : segments + 1;
			if (n < 2 || segments < 1) { Debug.LogError("VectorLine.MakeSpline needs at least 2 points and 1 segment"); return; }
			if (is2D || m_points3 == null || index + needed > m_points3.Count) { Debug.LogError("VectorLine.MakeSpline: the line \"" + name + "\" has too few points"); return; }
			Vector3 P(int i) => loop ? splinePoints[((i % n) + n) % n] : splinePoints[Mathf.Clamp(i, 0, n - 1)];
			Vector3 At(int i)
			{
				float t = (float)i / segments * sections;
				int s = Mathf.Min((int)t, sections - 1);
				float u = t - s, u2 = u * u, u3 = u2 * u;
				Vector3 p0 = P(s - 1), p1 = P(s), p2 = P(s + 1), p3 = P(s + 2);
				return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (3f * p1 - p0 - 3f * p2 + p3) * u3);
			}
			if (lineType == LineType.Discrete)
				for (int i = 0; i < segments; i++) { m_points3[index + i * 2] = At(i); m_points3[index + i * 2 + 1] = At(i + 1); }
			else
				for (int i = 0; i <= segments; i++) m_points3[index + i] = At(i);
		}

		public static void Destroy(ref VectorLine line)
		{
			if (line == null) return;
			if (line.go != null) Object.Destroy(line.go);
			line.go = null;
			line = null;
		}
	}
}
