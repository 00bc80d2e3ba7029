/*
 * Circular easing curves over [0,1].
 */
using UnityEngine;

public class SimpleEase01
{
	// These operate on [0,1], 0 start
	public static float easeInCirc(float val) => -1*(Mathf.Sqrt(1-val*val) - 1);
	/// <summary>
	/// --val shifts the input to val-1, so this computes sqrt(1-(val-1)^2).
	/// </summary>
	public static float easeOutCirc(float val) => Mathf.Sqrt(1-(--val)*val);
}
