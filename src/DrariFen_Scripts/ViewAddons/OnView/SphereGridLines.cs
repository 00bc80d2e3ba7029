/*
 * Builds grid lines on a unit sphere, made of horizontal circles and vertical arcs chosen by the
 * Type setting, and turns them to match another element. FinalizeAndDraw is the per-frame entry:
 * it hides the object for None or a missing rotation element, copies that element's rotation,
 * rebuilds lines only when the type changed, and refreshes width when the type, camera tan or
 * screen height changed. Every line gets one of three material copies, which UpdateColor tints at
 * full, half and one-fifth alpha.
 */
using UnityEngine;
using DG.Tweening;

namespace DrariFen.ViewAddons.SphereGrid {
	public class SphereGridLines : SphereLines {

		public enum Type {
			None,
			NorthernHemisphereGrid,
			SouthernHemisphereGrid,
			FullSphereGrid,
			EquatorialLine
		}

		public Element rotationElement;
		public Type type;
		/// <summary>
		/// Latitudes in degrees: entry 0 is the equator, entries up to 70 bound every meridian arc,
		/// and the last, 80, is reached only by every third meridian.
		/// </summary>
		private static float[] HorizontalCirclesAnglesY = new float[] { 0, 10, 20, 30, 40, 50, 60, 70, 80 };
		private const int CircleSteps = 48;
		private const float CircleStepAngle = 360f / CircleSteps;
		/// <summary>
		/// Starts as None, the enum's first value, so the first call with any other type builds the
		/// lines.
		/// </summary>
		private Type typeLast;
		private Material material0;
		private Material material1;
		private Material material2;

		public void FinalizeAndDraw(View view) {
			if (rotationElement == null || type == Type.None) {
				gameObject.SetActive (false);
				return;
			}
			gameObject.SetActive (true);
			if (rotationElement.view != null) {
				transform.rotation = rotationElement.viewRotation;
			} else {
				Quaternion __rotation = Quaternion.identity;
				view.target.FindElementViewPositonAndRotation (rotationElement.selfTarget, ref __rotation, double.NaN);
				transform.rotation = __rotation;
			}
			// Rotation is refreshed on every call, but the rebuild and width update are skipped
			// while type, camera tan and screen height are unchanged.
			if (typeLast == type && tan == view.camera.tan && screenHeight == Screen.height)
				return;
			if (typeLast != type) {
				typeLast = type;
				ClearLines ();
				CreateLines ();
			}
			fov = view.camera.fov;
			tan = view.camera.tan;
			screenHeight = Screen.height;
			UpdateLineWidth (view);
		}

		public override void CreateLines () {
			base.CreateLines ();
			// The three tinted copies are made once from the base material and reused by later
			// rebuilds.
			if (material0 == null) {
				material0 = new Material (material);
				material1 = new Material (material);
				material2 = new Material (material);
			}
			switch (type) {
			case Type.EquatorialLine:
				AddLine_CircleHorizontal (material0, 0);
				break;
			case Type.FullSphereGrid:
			case Type.NorthernHemisphereGrid:
			case Type.SouthernHemisphereGrid:
				AddLine_CircleHorizontal (material0, 0);
				// Latitudes 30, 60 and the top one, 80, get the half-alpha material; 10, 20, 40,
				// 50 and 70 get the faint one. Each is added above, below or on both sides of the
				// equator as the type selects.
				for (int index = 1; index < HorizontalCirclesAnglesY.Length; index++) {
					int mod = index % 3;
					Material lineMaterial = (mod == 0 || index == HorizontalCirclesAnglesY.Length - 1) ? material1 : material2;
					if (type == Type.FullSphereGrid || type == Type.NorthernHemisphereGrid) {
						AddLine_CircleHorizontal (lineMaterial, HorizontalCirclesAnglesY [index]);
					}
					if (type == Type.FullSphereGrid || type == Type.SouthernHemisphereGrid) {
						AddLine_CircleHorizontal (lineMaterial, -HorizontalCirclesAnglesY [index]);
					}
				}
				// 24 meridians, one every 15 degrees; indices 0, 3, 6 and so on, every 45 degrees,
				// are brighter and also continue from 70 to 80 degrees.
				int verticalCount = 360 / 15;
				var verticalStep = 360f / verticalCount;
				for (int index = 0; index < verticalCount; ++index) {
					float angleX = verticalStep * index;
					Material lineMaterial;
					if (angleX == 0) // center
						lineMaterial = material1;
					else {
						int mod = index % 3;
						lineMaterial = (mod == 0) ? material1 : material2;
					}
					if (type == Type.FullSphereGrid || type == Type.NorthernHemisphereGrid) {
						AddLine_CircleSegmentVertical (lineMaterial, angleX, HorizontalCirclesAnglesY[0], HorizontalCirclesAnglesY[HorizontalCirclesAnglesY.Length - 2]);
					}
					if (type == Type.FullSphereGrid || type == Type.SouthernHemisphereGrid) {
						AddLine_CircleSegmentVertical (lineMaterial, angleX, HorizontalCirclesAnglesY[0], -HorizontalCirclesAnglesY[HorizontalCirclesAnglesY.Length - 2]);
					}
					if (index % 3 == 0) {
						if (type == Type.FullSphereGrid || type == Type.NorthernHemisphereGrid) {
							AddLine_CircleSegmentVertical (lineMaterial, angleX, HorizontalCirclesAnglesY [HorizontalCirclesAnglesY.Length - 2], HorizontalCirclesAnglesY[HorizontalCirclesAnglesY.Length - 1]);
						}
						if (type == Type.FullSphereGrid || type == Type.SouthernHemisphereGrid) {
							AddLine_CircleSegmentVertical (lineMaterial, angleX, -HorizontalCirclesAnglesY [HorizontalCirclesAnglesY.Length - 2], -HorizontalCirclesAnglesY[HorizontalCirclesAnglesY.Length - 1]);
						}
					}
				}
				break;
			}
			UpdateColor ();
		}

		private LineMeshObject AddLine_CircleHorizontal (Material material, float angleY) {
			LineMeshObject obj = AddLine ("GridLine_H : angleY[" + angleY + "]", material);
			// Circle at height sin(angleY) with radius |cos(angleY)|; for example 60 degrees gives
			// y 0.866 and radius 0.5, drawn as 48 points 7.5 degrees apart.
			float y = Deg.sin (angleY);
			float r = Mathf.Abs( Deg.cos (angleY) );
			for (int a = 0; a < CircleSteps; a++) {
				float fa = CircleStepAngle * a;
				obj.AddPoint(new Vector3( Deg.sin(fa) * r, y, Deg.cos(fa) * r ));
			}
			obj.Finalize (true);
			return obj;
		}

		private LineMeshObject AddLine_CircleSegmentVertical (Material material, float angleX, float angleYFrom, float angleYTo) {
			LineMeshObject obj = AddLine ("GridLine_V : angleX[" + angleX + "]", material);
			float range = angleYTo - angleYFrom;
			// Splits the arc into steps of roughly 7.5 degrees, at least one: 0 to 70 gives 9
			// steps of about 7.78 degrees (10 points), and 70 to 80 gives 1 step. A negative range
			// steps downward.
			int steps = Mathf.RoundToInt(Mathf.Abs(range) / CircleStepAngle);
			if (steps < 1)
				steps = 1;
			float scale = range / steps;
			for (int a = 0; a <= steps; ++a) {
				float angle = angleYFrom + scale * a;
				// The point is placed at the latitude in the XY plane, then turned about Y to the
				// meridian's angle.
				obj.AddPoint(Quaternion.Euler(0, angleX, 0) * new Vector3(Deg.cos(angle), Deg.sin(angle), 0));
			}
			obj.Finalize (false);
			return obj;
		}

		public override void UpdateColor () {
			Color c1 = new Color(color.r, color.g, color.b, color.a);
			Color c2 = new Color (color.r, color.g, color.b, color.a * 0.5f);
			Color c3 = new Color (color.r, color.g, color.b, color.a * 0.2f);
			material0.SetColor ("_TintColor", c1);
			material1.SetColor ("_TintColor", c2);
			material2.SetColor ("_TintColor", c3);
		}

	}

}
