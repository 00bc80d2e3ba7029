/*
 * Builds latitude and longitude grid lines on a unit sphere as Vectrosity VectorLines, one
 * two-point discrete line per segment. It draws only the segments that lie ahead of the camera.
 * GetTypePoints builds the segment list for a Type once and caches it in a static dictionary.
 * CreateLines turns that list into colored lines in the same order, and UpdateOnChange walks lines
 * and points2 by shared index. SetType only records the new type; the next LateUpdate destroys the
 * old lines and creates new ones before the base update runs.
 */
using UnityEngine;
using System.Collections.Generic;
using Vectrosity;

public class SphereGridLinesManager : LinesManager {
	public new enum Type
	{
		None,
		CircleBase,

		SphereTop,
		SphereBottom,
		SphereFull,
	}

	/// <summary>
	/// One grid segment: its two endpoints, the midpoint used for the visibility test, a color
	/// index and the line name.
	/// </summary>
	public class Points2 {
		public List<Vector3> points;
		public Vector3 center;
		public int colorType;
		public string name;
		public Points2(Vector3 p0, Vector3 p1, int _colorType, string _name)
		{
			points	= new List<Vector3>(2);
			points.Add(p0);
			points.Add(p1);
			center	= Vector3.Lerp(p0, p1, 0.5f);
			colorType	= _colorType;
			name	= _name;
		}
	}
	static float radius	= 1;
	/// <summary>
	/// 48 points per circle, so neighbouring points are 7.5° apart.
	/// </summary>
	static int count360	= 48;
	/// <summary>
	/// Cache shared by all instances; the returned lists are shared as well, so callers must not
	/// change them.
	/// </summary>
	static Dictionary<Type,List<Points2>> TypePoints	= new Dictionary<Type, List<Points2>>();
	public Type type;

	public Material material;
	public Color color0;
	public Color color1;
	public Color color2;

	public List<Points2> points2;

	public float weight = 1.5f;

	bool typePending;

	public override void CreateLines()
	{
		points2	= GetTypePoints(type);

		foreach (Points2 p2 in points2) {
			// Each Points2 becomes its own line, so lines[i] matches points2[i] as UpdateOnChange
			// expects.
			VectorLine line = new VectorLine(p2.name, p2.points, weight, LineType.Discrete);
			line.joins	= Vectrosity.Joins.None;
			line.continuousTexture	= false;
			line.material	= material;
			// colorType 0 picks color0, 1 picks color1, and any other value picks color2.
			line.color	= p2.colorType == 0 ? color0 : p2.colorType == 1 ? color1 : color2;
			line.layer	= gameObject.layer;
			line.drawTransform	= transform;

			lines.Add(line);
		}
	}

	public void SetType(Type _type)
	{
		if (type == _type) {
			return;
		}
		type	= _type;
		typePending	= true;
	}

	protected override void LateUpdate()
	{
		// The rebuild happens before base.LateUpdate, so the base update already sees the new
		// lines.
		if (typePending) {
			typePending	= false;
			updatePending	= true;

			DestroyLines();

			CreateLines();
		}
		base.LateUpdate();
	}

	protected override void UpdateOnChange()
	{
		// The same camera serves as Vectrosity's 3D camera and as the viewpoint for the facing
		// test.
		Camera c	= cameraNearestClipPlane;
		VectorLine.SetCamera3D(c);
		Matrix4x4 mat	= transform.localToWorldMatrix;

		for (int i = 0; i < lines.Count; i++) {
			Points2 p2		= points2[i];
			VectorLine line	= lines[i];

			// Cosine between the camera forward and the direction to the segment midpoint in world
			// space. Above 0.4, about 66°, the segment is drawn; otherwise its line and canvas
			// object are deactivated.
			float dotAngle	= Vector3.Dot((mat.MultiplyPoint(p2.center) - c.transform.position).normalized, c.transform.forward);
			if (dotAngle > 0.4f)
			{
				// Layer, active state and canvas object are only written when they differ,
				// avoiding redundant sets on every update.
				if (line.layer != gameObject.layer) {
					line.layer = gameObject.layer;
				}
				if (!line.active) {
					line.active = true;
				}
				if (line.rectTransform != null) {
					if (!line.rectTransform.gameObject.activeSelf) {
						line.rectTransform.gameObject.SetActive(true);
					}
				}
				line.Draw3D();
			} else {
				if (line.active) {
					line.active = false;
				}
				if (line.rectTransform != null) {
					if (line.rectTransform.gameObject.activeSelf) {
						line.rectTransform.gameObject.SetActive(false);
					}
				}
			}
		}
	}

	private static List<Points2> GetTypePoints(Type type)
	{
		// Each Type is built on its first request and served from TypePoints afterwards.
		if (!TypePoints.TryGetValue(type, out List<Points2> points)) {
			switch (type) {
				case Type.None:
				{
					points = new List<Points2>();
					break;
				}
				case Type.CircleBase:
				{
					points	= CreatePointsHorizontal(0, 0);
					break;
				}

				case Type.SphereFull:
				case Type.SphereTop:
				case Type.SphereBottom:
				{
					points = new List<Points2>();
					
					// Latitudes in degrees: 0 is the equator, and the last one (80) is reached
					// only by every third meridian.
					float[] const_angles	= new float[] { 0, 10, 20, 30, 40, 50, 60, 70, 80 };

					CreatePointsHorizontal(0, 0, points);
					
					for (int i = 1; i < const_angles.Length; i++) {
						// For i from 1 to 8, latitudes 30, 60 and 80 get colorType 1 and the rest
						// get 2; the equator uses 0.
						int colorType	= (i % 3 == 0) || (i == (const_angles.Length - 1)) ? 1 : 2;
						if (type == Type.SphereFull || type == Type.SphereTop) {
							CreatePointsHorizontal( const_angles[i], colorType, points);
						}
						if (type == Type.SphereFull || type == Type.SphereBottom) {
							CreatePointsHorizontal(-const_angles[i], colorType, points);
						}
					}

					// 24 meridians 15° apart; vi divisible by 3 (every 45°) gives colorType 1.
					int vertical_count	= 360 / 15;
					float vertical_step	= 360 / vertical_count;
					for (int vi = 0; vi < vertical_count; vi++) {
						float x = vertical_step * vi;

						int colorType	= (x == 0) || (vi % 3 == 0) ? 1 : 2;
						if (type == Type.SphereFull || type == Type.SphereTop) {
							// Meridians run from the equator to 70°, giving round(70 / 7.5) = 9
							// segments each.
							CreatePointsVertical(x, const_angles[0], const_angles[const_angles.Length - 2], colorType, points);
						}
						if (type == Type.SphereFull || type == Type.SphereBottom) {
							CreatePointsVertical(x,-const_angles[0],-const_angles[const_angles.Length - 2], colorType, points);
						}

						// Every third meridian continues from 70° to 80° as a single segment,
						// since round(10 / 7.5) = 1.
						if (vi % 3 == 0) {
							if (type == Type.SphereFull || type == Type.SphereTop) {
								CreatePointsVertical(x, const_angles[const_angles.Length - 2], const_angles[const_angles.Length - 1], colorType, points);
							}
							if (type == Type.SphereFull || type == Type.SphereBottom) {
								CreatePointsVertical(x,-const_angles[const_angles.Length - 2],-const_angles[const_angles.Length - 1], colorType, points);
							}
						}
					}
					break;
				}
			}
			// Type.None caches an empty list, so it creates no lines.
			TypePoints.Add(type,points);
		}
		return points;
	}

	private static List<Points2> CreatePointsHorizontal(float angleY, int colorType, List<Points2> points = null)
	{
		float angleDeltaX	= 360.0f / count360;
		// The ring height comes from the sine of angleY and the ring radius from the absolute
		// cosine, both scaled by radius.
		float cy			= Deg.sin(angleY) * radius;
		float absCXZ		= Mathf.Abs(Deg.cos(angleY) * radius);

		Vector3[] ps		= new Vector3[count360];

		for (int xi = 0; xi < count360; xi++) {
			float angleX	= angleDeltaX * xi;

			ps[xi]	= new Vector3(
				Deg.sin(angleX) * absCXZ,
				cy,
				Deg.cos(angleX) * absCXZ
			);
		}

		// Passing a list appends to it; otherwise a new list is returned.
		if (points == null) {
			points = new List<Points2>();
		}

		// The last segment wraps from point 47 back to point 0, closing the ring with 48 segments.
		for (int xi = 0; xi < count360; xi++) {
			points.Add(new Points2(
				ps[xi],
				ps[(xi + 1 < count360) ? (xi + 1) : (0)],
				colorType,
				"GridLine_H : angleY[" + angleY + "] i[" + xi + "]"
			));
		}
		return points;
	}

	private static List<Points2> CreatePointsVertical(float angleX, float angleY0, float angleY1, int colorType, List<Points2> points = null)
	{
		float angleY	= angleY1 - angleY0;
		// Keeps roughly the 7.5° ring spacing with at least one segment; the sign of angleY
		// decides whether the arc runs up or down.
		int p_count		= Mathf.RoundToInt(Mathf.Abs(angleY) / (360.0f / count360));
		if (p_count < 1) {
			p_count = 1;
		}
		float angleDy	= angleY / p_count;

		Vector3[] ps	= new Vector3[p_count + 1];

		for (int yi = 0; yi <= p_count; yi++) {
			float angle		= angleY0 + angleDy * yi;
			// The point is placed on an arc in the XY plane, then rotated angleX degrees about Y
			// to set the meridian.
			ps[yi]		= Quaternion.Euler(0, angleX, 0) * 
				new Vector3(
					Deg.cos(angle) * radius,
					Deg.sin(angle) * radius,
					0
				);
		}

		if (points == null) {
			points = new List<Points2>();
		}

		for (int yi = 0; yi < p_count; yi++) {
			points.Add(new Points2(
				ps[yi],
				ps[yi + 1],
				colorType,
				"GridLine_V : angleX[" + angleX + "] i[" + yi + "]"
			));
		}
		return points;
	}
}
