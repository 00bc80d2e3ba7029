/*
 * Wraps Mathf trigonometry to take and return degrees, and folds angles into ranges of 0 to 360 or
 * -180 to 180. It also provides signed angle differences and angle conversion constants.
 */
using System;
using UnityEngine;

public class Deg {
	public static float sin(float v) {
		return Mathf.Sin(v*DEG2RAD);
	}

	public static float cos(float v) {
		return Mathf.Cos(v*DEG2RAD);
	}

	public static float tan(float v) {
		return Mathf.Tan(v*DEG2RAD);
	}

	public static float asin(float v) {
		return Mathf.Asin(v)*RAD2DEG;
	}

	public static float acos(float v) {
		return Mathf.Acos(v)*RAD2DEG;
	}

	public static float atan(float v) {
		return Mathf.Atan(v)*RAD2DEG;
	}

	public static float atan2(float y, float x) {
		return Mathf.Atan2(y,x)*RAD2DEG;
	}

	/// <summary>
	/// C#'s % keeps the sign of its dividend, so negative remainders get 360 added. For example,
	/// -30 becomes 330 and 725 becomes 5.
	/// </summary>
	public static float normalize(float v) {
		float nv = ( v % 360.0f + 1.0e-18f -  1.0e-18f );
		if (nv < 0.0f) {
			return nv + 360.0f;
		}
		return nv;
	}

	public static double normalize(double v) {
		double nv = ( v % 360.0 + 1.0e-18f -  1.0e-18f );
		if (nv < 0.0) {
			return nv + 360.0;
		}
		return nv;
	}

	public static Vector3 normalize(Vector3 v) {
		v.x = normalize(v.x);
		v.y = normalize(v.y);
		v.z = normalize(v.z);

		return v;
	}

	/// <summary>
	/// This matches the double normalize above, without the added and subtracted tiny terms.
	/// </summary>
	public static double normalizeDouble(double v) {
		double nv = ( v % 360.0 );
		if (nv < 0.0) {
			return nv + 360.0;
		}
		return nv;
	}

	/// <summary>
	/// Values beyond ±180 after % are shifted by one turn: 190 becomes -170 and -190 becomes 170.
	/// </summary>
	public static float normalize180(float v) {

		float nv = v % 360.0f;
		if(nv < -180) nv += 360;
		if(nv > 180) nv-= 360;
		
		return nv;
	}

	public static void normalize180(ref float v) {

		v = v % 360.0f;
		if(v < -180) v+= 360;
		if(v > 180) v-= 360;
		
		return;
	}

		public static Vector3 normalize180(Vector3 v) {
			v.x = normalize180(v.x);
			v.y = normalize180(v.y);
			v.z = normalize180(v.z);
			
			return v;
		}
	
	public static Vector2 normalize180(Vector2 v) {
		v.x = normalize180(v.x);
		v.y = normalize180(v.y);
		
		return v;
	}
	
	public static void normalize180(ref Vector3 v) {
		normalize180(ref v.x);
		normalize180(ref v.y);
		normalize180(ref v.z);
	}
	
	public static void normalize180(ref Vector2 v) {
		normalize180(ref v.x);
		normalize180(ref v.y);
	}

		/// <summary>
		/// Returns v1 - v2 folded into the range -180 to 180. For example, dif(10, 350) = 20 and
		/// dif(350, 10) = -20.
		/// </summary>
		public static float dif(float v1, float v2) {

			float r = normalize(v1 - v2);

			return ((r < 180)? r: r - 360);
		}
	
	/// <summary>
	/// PI2 is a full turn and PIH a quarter turn in radians, all cast to float.
	/// </summary>
	public const float PI = (float) Math.PI;
	
	public const float PI2 = (float) (Math.PI * 2);
	
	public const float PIH = (float) (Math.PI / 2);
	
	public const float DEG2RAD = (float) (Math.PI / 180);

	public const float RAD2DEG = (float) (180 / Math.PI);

	public const double DEG2RADDouble = Math.PI / 180;

	public const double RAD2DEGDouble = 180 / Math.PI;
}
