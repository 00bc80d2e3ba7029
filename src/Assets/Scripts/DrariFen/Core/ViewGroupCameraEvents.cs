/*
 * Forwards the camera's OnPreRender and OnPostRender callbacks to the two delegates, passing that
 * camera; a delegate that is not set is skipped.
 */
using UnityEngine;
using System;

namespace DrariFen
{
  [RequireComponent(typeof(Camera))]
  public class ViewGroupCameraEvents : MonoBehaviour
  {
    public Action<Camera> onPreRender;
    public Action<Camera> onPostRender;

    void OnPreRender()
    {
      if (onPreRender != null)
        onPreRender(GetComponent<Camera>());
    }

    void OnPostRender()
    {
      if (onPostRender != null)
        onPostRender(GetComponent<Camera>());
    }
  }
}
