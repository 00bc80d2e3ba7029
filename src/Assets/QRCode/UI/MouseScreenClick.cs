/*
 * Turns mouse button 0 or any touch, polled every frame, into click and double-click callbacks. A
 * click fires on release when the pointer stayed within 2% of screen height of where it was
 * pressed. That click arms a double-click, which fires on the next press if it comes within 0.5 s
 * of the release and near its position; that press then leaves no click pending for its own
 * release.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;

namespace DrariFen.VR {
  public class MouseScreenClick : MonoBehaviour {
    public static MouseScreenClick A;
    
    private bool mouseDown = false;
    private Vector2 mouseDownChangePos;
    private float mouseDownChangeTime;
    private bool mouseClickPending;
    private bool mouseDoubleClickPending;
    public Action onClick;
    public Action onDoubleClick;
    
    /// <summary>
    /// The first constructed instance becomes the shared A, and later instances leave it unchanged.
    /// </summary>
    public MouseScreenClick() : base() {
      if(A == null) {
        A = this;
      }
    }

    void OnEnable() {
      // Resetting to up means a button already held when the component is enabled is seen as a
      // fresh press.
      mouseDown = false;
    }

    void Update() {    
      bool down = Input.touchCount > 0 || Input.GetMouseButton(0);
      bool downChange = down != mouseDown;

      Vector2 pos = Input.mousePosition;
      float time = Time.time;

      // For example, a 1080 px tall screen allows 21.6 px of drift.
      float maxDist = Screen.height * 0.02f; //px
      
      if(mouseClickPending && Vector2.Distance(mouseDownChangePos, pos) > maxDist) {
        mouseClickPending = false;
      }
      
      if((mouseDoubleClickPending && Vector2.Distance(mouseDownChangePos, pos) > maxDist)
      || time > mouseDownChangeTime + 0.5f)
      {
        mouseDoubleClickPending = false;
      }
      
      // Both flags are read before the state below changes, so a press still sees the double-click
      // armed by the previous release.
      bool doClick = mouseClickPending && downChange;
      bool doDoubleClick = mouseDoubleClickPending && downChange;

      if(downChange) {
        mouseDown = down;
        mouseDownChangePos = pos;
        mouseDownChangeTime = time;

        mouseClickPending = down;
        if(down) {
          mouseDoubleClickPending = false;
        }
      }

      if(doClick) {
        mouseClickPending = false;

        mouseDoubleClickPending = true;

        if(onClick != null) {
          onClick();
        }
      }
      if(doDoubleClick) {
        mouseClickPending = false;
        mouseDoubleClickPending = false;

        if(onDoubleClick != null) {
          onDoubleClick();
        }
      }
    }
  }
}
