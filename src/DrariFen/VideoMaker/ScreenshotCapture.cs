namespace DrariFen.VideoMaker
{
	using UnityEngine;

	// The screenshot component that the video maker's controls are wired to; the editions here only hold the reference.
	public class ScreenshotCapture : MonoBehaviour
	{
	}
}
