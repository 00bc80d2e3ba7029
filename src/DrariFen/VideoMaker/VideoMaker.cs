/*
 * Declares a scene component that holds an engine, a screenshot capturer and a list of
 * serializable view presets. Each preset describes a focus target, centre and view offsets with
 * their space indices, a rotation, orbit, look and move animation rates, and a date text.
 * ControlBase closes the generic parameters with Engine and Preset, so VideoMaker is a plain
 * non-generic component.
 */
namespace DrariFen.VideoMaker
{
	using System.Collections.Generic;
	using UnityEngine;

	public class VideoMaker : ControlBase
	{

	}

	public class ControlBase : ControlGeneric<Engine, Preset>
	{

	}

	public class ControlGeneric<TypeEngine, TypePreset> : MonoBehaviour
		where TypeEngine : Engine
		where TypePreset : Preset, new()
	{
		public TypeEngine engine;
		public ScreenshotCapture screenshotCapture;

		public List<TypePreset> presets = new List<TypePreset>();
	}

	[System.Serializable]
	public class Preset
	{
		public string name;

		public Element.Target focus = new Element.Target();

		public Vector3 centerOffset = Vector3.zero;
		public int centerOffsetSpace = 0;

		private Element elementCenterOffset = null;
		private Transform elementCenterParent = null;

		public Vector3 viewPosition;
		public int viewPositionSpace = 0;
		public Vector3 viewRotation;

		public Vector2 animationOrbit = Vector3.zero;
		public Vector2 animationLook = Vector3.zero;
		public Vector3 animationMove = Vector3.zero;
		public int animationMoveSpace;
		public float animationSpeed = 1f;

		public string dateText;

		private Engine engine;
	}
}
