/*
 * Builds flat ribbon meshes for polylines whose points are given relative to this object's origin.
 * It keeps their width tied to the camera's field of view and the screen height. Callers fill
 * LineMesh objects with AddPoint and Finalize, put them in lines, and call CreateLines or set
 * linesCreatePending for the next OnEnable or LateUpdate. Creation makes one child LineObject per
 * LineMesh. When the FOV or Screen.height changes, UpdateLinesScale rewrites the vertex offsets of
 * every mesh, and ClearLines removes the children again.
 */
using UnityEngine;
using System.Collections.Generic;

public class SphereGrid : ObjectViewUpdater {
	/// <summary>
	/// Desired line width; UpdateLinesScale divides it by CameraControl.CameraQuadSizePX for the
	/// stored FOV to get the width used in mesh space.
	/// </summary>
	public float lineWidth = 1.5f;
	public Material material;
	public List<LineMesh> lines = new List<LineMesh>();
	public List<LineObject> lineObjects = new List<LineObject>();

	/// <summary>
	/// Last FOV and screen height seen; both start at 0, so the first comparison against a real
	/// camera normally schedules a rescale.
	/// </summary>
	float cameraFOV;
	float screenHeight;

	/// <summary>
	/// Both flags are consumed by OnEnable and LateUpdate; creation runs before the scale check, so
	/// new objects get the current width in the same frame.
	/// </summary>
	protected bool linesScalePending;
	protected bool linesCreatePending;

	/// <summary>
	/// DestroyImmediate also works outside play mode; the Mesh objects held by the LineMesh entries
	/// are not destroyed here, only dropped from the list.
	/// </summary>
	public virtual void ClearLines()
	{
		lines.Clear();
		for (int i = 0; i < lineObjects.Count; i++) {
			DestroyImmediate(lineObjects[i].gameObject);
		}
		lineObjects.Clear();
	}
	/// <summary>
	/// Schedules a rescale because new meshes still carry the width of 1 they were built with in
	/// CreateMesh.
	/// </summary>
	public virtual void CreateLines()
	{
		foreach (LineMesh line in lines) {
			CreateLineObject(line);
		}
		linesCreatePending = false;
		linesScalePending = true;
	}

	/// <summary>
	/// SetParent with false keeps the child's local pose, and the child takes this object's layer
	/// so it is seen by the same cameras.
	/// </summary>
	public LineObject CreateLineObject(LineMesh line)
	{
		GameObject go = new GameObject();
		LineObject comp = go.AddComponent<LineObject>();
		comp.transform.SetParent(transform, false);
		comp.gameObject.layer = gameObject.layer;
		comp.CreateLine(line, material);
		lineObjects.Add(comp);

		return comp;
	}

	public void UpdateLinesScale()
	{
		linesScalePending = false;
		// Example: lineWidth 1.5 and a quad size of 750 give 0.002, so each ribbon edge sits 0.001
		// either side of its line.
		float scale = lineWidth / CameraControl.CameraQuadSizePX(cameraFOV, 1);
		foreach (LineObject o in lineObjects) {
			o.line.UpdateLineWidth(scale);
		}
	}

	/// <summary>
	/// Repeats the LateUpdate checks so a grid enabled after a camera or screen change is correct
	/// before its first late update.
	/// </summary>
	protected virtual void OnEnable()
	{
		if (linesCreatePending) {
			CreateLines();
		}
		Camera cmr	= camera;
		if (cmr != null) {
			// A new FOV or screen height changes the pixel-to-world ratio, so widths must be
			// recomputed.
			if (cameraFOV != cmr.fieldOfView || screenHeight != Screen.height)
			{
				cameraFOV	= cmr.fieldOfView;
				screenHeight= Screen.height;
				linesScalePending	= true;
			}
		}
		if(linesScalePending)
		{
			UpdateLinesScale();
		}
	}
	protected override void LateUpdate()
	{
		base.LateUpdate();
		if (linesCreatePending) {
			CreateLines();
		}
		Camera cmr	= camera;
		if (cmr != null) {
			if (cameraFOV != cmr.fieldOfView || screenHeight != Screen.height)
			{
				cameraFOV	= cmr.fieldOfView;
				screenHeight= Screen.height;
				linesScalePending	= true;
			}
		}
		if(linesScalePending)
		{
			UpdateLinesScale();
		}
	}
	/// <summary>
	/// Children are only updated when this object's own layer actually changes.
	/// </summary>
	public void SetLayer(int layer)
	{
		if (gameObject.layer == layer) {
			return;
		}
		gameObject.layer = layer;
		foreach (LineObject o in lineObjects) {
			o.gameObject.layer = layer;
		}
	}

	#region Child Classes
	public class LineObject : MonoBehaviour
	{
		public LineMesh line;
		/// <summary>
		/// Mesh and material are assigned by reference, so later UpdateLineWidth calls on the
		/// LineMesh show in this renderer without reassigning anything.
		/// </summary>
		public void CreateLine(LineMesh _line, Material _material)
		{
			line = _line;
			name = _line.name;
			MeshFilter mf = gameObject.AddComponent<MeshFilter>();
			MeshRenderer mr = gameObject.AddComponent<MeshRenderer>();

			mf.sharedMesh = _line.mesh;
			mr.sharedMaterial = _material;
		}
	}

	[System.Serializable]
	public class LineMesh
	{
		/// <summary>
		/// One unit normal per segment, filled by CreateMesh and reused by every UpdateLineWidth
		/// call.
		/// </summary>
		List<Vector3> points;
		Vector3[] lineNormals;
		bool continuous;

		public string name;
		public Mesh mesh;

		/// <summary>
		/// Starts at 0 so the UpdateLineWidth(1) call inside CreateMesh is never skipped by the
		/// equality check.
		/// </summary>
		float lineScale = 0;

		public LineMesh(string _name)
		{
			points	= new List<Vector3>();
			name	= _name;
		}
		public void AddPoint(Vector3 point)
		{
			points.Add(point);
		}
		/// <summary>
		/// Call after all AddPoint calls; continuous adds a closing segment from the last point
		/// back to the first.
		/// </summary>
		public void Finalize(bool _continuous)
		{
			continuous	= _continuous;
			CreateMesh();
		}

		void CreateMesh()
		{
			mesh	= new Mesh();

			// Example: 5 points give 4 segments (16 vertices, 24 indices) when open and 5 when
			// continuous; one open point gives 0 segments and an empty mesh.
			int segmentsCount = continuous ? points.Count : points.Count - 1;

			int vertexCount = segmentsCount * 4;
			int indicesCount = segmentsCount * 3 * 2;


			lineNormals = new Vector3[segmentsCount];

			for (int i = 0; i < lineNormals.Length; i++) {
				if (i < points.Count - 1) {
					// The cross product of two position vectors is perpendicular to the plane
					// through the origin and both points, so offsetting along it widens the
					// segment sideways across the sphere surface.
					lineNormals[i] = Vector3.Cross(points[i], points[i + 1]).normalized;
				}
				else {
					// Only the closing segment of a continuous line reaches this branch.
					lineNormals[i] = Vector3.Cross(points[i], points[0]).normalized;
				}
			}

			Vector3[] meshPoints	= new Vector3[points.Count * 2];
			Vector3[] vertices	= new Vector3[vertexCount];
			int[] indices		= new int[indicesCount];
			Vector3[] normals	= new Vector3[vertexCount];
			Vector2[] uv		= new Vector2[vertexCount];

			for (int i = 0; i < points.Count; i++) {
				// Unit directions from the origin, used below as outward vertex normals.
				meshPoints[i]	= points[i].normalized * 1;
			}

			Vector2 uv_0_0	= new Vector2(0, 0);
			Vector2 uv_1_0	= new Vector2(1, 0);
			Vector2 uv_0_1	= new Vector2(0, 1);
			Vector2 uv_1_1	= new Vector2(1, 1);

			for(int pi = 0; pi < segmentsCount; pi++)
			{
				int vi	= pi * 4;
				int ii	= pi * 3 * 2;

				// Quad layout: vertices 0 and 1 are the plus and minus edges at the segment start,
				// 2 and 3 at its end; triangles (0,1,2) and (1,3,2).
				indices[ii + 0]	= vi + 0;
				indices[ii + 1]	= vi + 1;
				indices[ii + 2]	= vi + 2;
				indices[ii + 3]	= vi + 1;
				indices[ii + 4]	= vi + 3;
				indices[ii + 5]	= vi + 2;

				normals[vi + 0]	= meshPoints[pi];
				normals[vi + 1]	= meshPoints[pi];
				if (pi < points.Count - 1) {
					normals[vi + 2]	= meshPoints[pi + 1];
					normals[vi + 3]	= meshPoints[pi + 1];
				}
				else {
					normals[vi + 2]	= meshPoints[0];
					normals[vi + 3]	= meshPoints[0];
				}

				// u runs 0 to 1 along the segment; v is 1 on the plus edge and 0 on the minus
				// edge.
				uv[vi + 0]	= uv_0_1;
				uv[vi + 1]	= uv_0_0;
				uv[vi + 2]	= uv_1_1;
				uv[vi + 3]	= uv_1_0;
			}
			
			mesh.name	= name;
			// Marked dynamic because UpdateLineWidth rewrites the vertex array whenever the scale
			// changes.
			mesh.MarkDynamic();

			// The vertices are still all zero here; UpdateLineWidth below places them.
			mesh.vertices	= vertices;
			mesh.triangles	= indices;
			mesh.normals	= normals;
			mesh.uv			= uv;

			UpdateLineWidth();

			// Bounds are recalculated only after UpdateLineWidth, so they cover the placed
			// geometry.
			mesh.RecalculateBounds();
			mesh.RecalculateNormals();
		}

		public void UpdateLineWidth(float _lineScale = 1)
		{
			// Skipping an equal scale avoids copying and re-uploading the vertex array on calls
			// that change nothing.
			if (lineScale == _lineScale) {
				return;
			}
			lineScale	= _lineScale;
			// Half of the width goes to each side of the line.
			float lineScaleM = lineScale * 0.5f;

			Vector3[] vertices	= mesh.vertices;
			int segmentsCount = continuous ? points.Count : points.Count - 1;
			for (int pi = 0; pi < segmentsCount; pi++) {
				int vi	= pi * 4;
				vertices[vi + 0]	= points[pi]		+ lineNormals[pi] * lineScaleM;
				vertices[vi + 1]	= points[pi]		- lineNormals[pi] * lineScaleM;
				if (pi < points.Count - 1) {
					vertices[vi + 2]	= points[pi + 1]	+ lineNormals[pi] * lineScaleM;
					vertices[vi + 3]	= points[pi + 1]	- lineNormals[pi] * lineScaleM;
				}
				else {
					vertices[vi + 2]	= points[0]		+ lineNormals[pi] * lineScaleM;
					vertices[vi + 3]	= points[0]		- lineNormals[pi] * lineScaleM;
				}
			}
			mesh.vertices	= vertices;
		}
	}
	#endregion
}
