/*
 * Test element that places itself on a sphere from right ascension and declination and draws at a
 * fixed size in screen pixels.
 */
using UnityEngine;

namespace DrariFen 
  {
  /// <summary>
  /// RA and DE Testing
  /// </summary>
  public class TestRaDeElement : Element
    {
    // Set vars
    public float ra;
    public float de;
    public float pxSize = 10f;

    public MDist distance = new MDist();

    public void UpdatePositionFromRaDe()
      {
      SetPositionFromRaDe(position, ra, de);
      // The direction is kept, but space and size come from distance.
      position.space = distance.space;
      position.size = distance.size;
      }

    public static void SetPositionFromRaDe(MSpace position, float ra, float de)
      {
      // RA hours become degrees minus 90, so 6 h gives 0; the vector is then tilted 23.4393
      // degrees about X.
      position.SetLatLonMetrics(MDist.MType.PC, de, ra / 24f * 360f - 90f, 1f);
      position.UpdateFromSphere();

      // Convert with the tilt of the earth
      position.vector = Quaternion.AngleAxis(23.4393f, Vector3.right) * position.vector;
      position.UpdateFromVector();
      }

    public override void FinalizeView()
      {
      // The scale is pxSize divided by the screen height in world units at this distance.
      float meterPerPx = CameraControl.CameraQuadSizePer(viewGroup.camera.fieldOfView, viewTransform.position.magnitude);
      float screenH = Screen.height * meterPerPx;
      _transformScale = pxSize / screenH;

      transform.localScale = Vector3.one * _transformScale;
      }
    }
  }
