/*
 * Tracks one pointer (mouse, touch, or the centre of the XR eye texture) each frame and turns raw
 * Unity input into press state, drag deltas in pixels and view angles, zoom steps, and hover,
 * press, click and selection targets. A caller runs UpdateEvents with the current View first.
 * While listeningElements is true it reports hits through ProcessElementHit, and then it calls
 * FinalizeElementHits, which turns the strongest hit into the over, down, click and selection
 * targets and counts double and triple clicks. Focus and pause callbacks stop processing until a
 * fresh press. Raycast blocking is kept per caller so several owners can suppress presses
 * independently.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DrariFen.Stars;
using DrariFen.UI;
using DrariFen.VR;

namespace DrariFen
{
  public class PointerEvents : MonoBehaviour
  {
    /// <summary>
    /// When set, FinalizeElementHits picks one of the four textures below by press and hover state;
    /// otherwise it restores the system cursor on every call.
    /// </summary>
    public bool useCustomCursorTexture;
    public Vector2 cursorHotspot;
    public Texture2D cursorTextureDefault;
    public Texture2D cursorTextureOver;
    public Texture2D cursorTextureDown;
    public Texture2D cursorTextureDownOver;

    [NonSerialized] private View view;

    [NonSerialized] public Vector2 position;
    [NonSerialized] private Vector2 positionLast;
    [NonSerialized] public Vector2 positionDown;

    [NonSerialized] public Vector2 positionAngle;
    [NonSerialized] private Vector2 positionAngleLast;

    [NonSerialized] public bool enablePointerElements = true;
    [NonSerialized] public bool listeningElements;
    /// <summary>
    /// Best hit reported so far this frame, with its weighted strength in hitElementPercent;
    /// UpdateEvents resets both after over3D has read the previous frame's hit.
    /// </summary>
    [NonSerialized]
    public Element.Target hitElement = new Element.Target();
    [NonSerialized] public float hitElementPercent;

    /// <summary>
    /// Over follows the hit, or stays on the pressed target while held. Down is the target at press
    /// time. Sel persists until replaced or cleared. Click is non-empty only on the frame a click
    /// completes. ClickLast remembers the last clicked target so a multi-click sequence can be
    /// matched.
    /// </summary>
    private Element.Target elementOver = new Element.Target();
    private Element.Target elementDown = new Element.Target();
    private Element.Target elementSel = new Element.Target();
    private Element.Target elementClick = new Element.Target();
    public  Element.Target elementFocus = new Element.Target();
    private Element.Target elementClickLast = new Element.Target();

    /// <summary>
    /// Becomes true as soon as any touch appears, and returns to false only when no touches remain
    /// and the mouse is clicked or scrolled.
    /// </summary>
    private bool isMultiTouch;

    /// <summary>
    /// Stays -1 until the first completed click; clickCount counts completed clicks in the current
    /// sequence.
    /// </summary>
    private float clickTime = -1f;
    private bool clickPending;
    [NonSerialized] public int clickCount;
    [NonSerialized] public bool doubleClick;
    [NonSerialized] public bool tripleClick;

    [NonSerialized] public Vector3 positionRay;
    [NonSerialized] public bool down;
    [NonSerialized] public bool downChange;
    [NonSerialized] public int downCount;
    /// <summary>
    /// Set once two or more fingers are down and held until every finger lifts, so the last finger
    /// of a pinch never counts as a single-finger press.
    /// </summary>
    private bool downClearOnMultipleTouches;
    
    public Vector2 move;
    public Vector2 moveFOV;
    [NonSerialized] public float zoomDelta;

    public bool overUI;
    public bool over3D;
    public bool downWasOverUI;
    public bool downWasOver3D;

    private bool hasFocus = true;
    private bool hasFocusChange = true;

    private List<object> blockRaycastCallers = new List<object>();


    public Element.Target GetElementOver()
    {
      return elementOver.GetTargetOrCreatedGroupKeyTarget();
    }

    public Element.Target GetElementDown()
    {
      return elementDown.GetTargetOrCreatedGroupKeyTarget();
    }

    public Element.Target GetElementSel()
    {
      return elementSel.GetTargetOrCreatedGroupKeyTarget();
    }

    public Element.Target GetElementClick()
    {
      return elementClick.GetTargetOrCreatedGroupKeyTarget();
    }

    public void Deselect()
    {
      elementSel.ClearElement();
    }

    public bool IsMultiTouch()
    {
      return isMultiTouch;
    }

    /// <summary>
    /// Duplicates are ignored, so one RemoveBlockRaycast from a caller lifts that caller's block no
    /// matter how often it added it.
    /// </summary>
    public void AddBlockRaycast(object caller)
    {
      if (!blockRaycastCallers.Contains(caller))
      {
        blockRaycastCallers.Add(caller);
      }
    }

    public void BlockRaycast(bool block, object caller)
    {
      if (block)
      {
        AddBlockRaycast(caller);
      }
      else
      {
        RemoveBlockRaycast(caller);
      }
    }

    public void RemoveBlockRaycast(object caller)
    {
      if (blockRaycastCallers.Contains(caller))
      {
        blockRaycastCallers.Remove(caller);
      }
    }

    /// <summary>
    /// Must run once per frame before any ProcessElementHit calls, because it clears the previous
    /// hit and decides whether hits are wanted this frame.
    /// </summary>
    public void UpdateEvents(View _view)
    {
      view = _view;

      listeningElements = false;

      overUI = false;

      if (!isMultiTouch && Input.touchCount > 0)
      {
        isMultiTouch = true;
      }
      else if (isMultiTouch && Input.touchCount == 0)
      {
        if (Input.GetMouseButtonDown(0) || Input.GetAxis("Mouse ScrollWheel") != 0f)
        {
          isMultiTouch = false;
        }
      }

      // While unfocused, only a mouse press or a touch that has just begun restores focus;
      // otherwise hover and press targets are cleared and nothing else is updated.
      if (!hasFocus)
      {
        bool newHasFocus = false;
        if (isMultiTouch)
        {
          if (Input.touchCount > 0)
          {
            var touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began)
            {
              newHasFocus = true;
            }
          }
        }
        else
        {
          if (Input.GetMouseButtonDown(0))
          {
            newHasFocus = true;
          }
        }
        if (newHasFocus)
        {
          hasFocus = true;
          hasFocusChange = true;
        }
        else
        {
          elementOver.ClearElement();
          elementDown.ClearElement();
          return;
        }
      }

      // over3D reads the hit from the previous frame's hit pass, because hitElement is cleared
      // just below.
      overUI = CanvasUtils.IsPointerOverGameObject(isMultiTouch);
      over3D = !hitElement.IsEmpty();

      positionLast = position;
      positionAngleLast = positionAngle;
      hitElement.ClearElement();
      hitElementPercent = 0f;

      position = GetPointerPosition();

      float screenWidth = CanvasUtils_Scaler.ScreenWidth;
      float screenHeight = CanvasUtils_Scaler.ScreenHeight;

      // In Oculus VR mode down, downChange and downCount are not changed here and keep their
      // previous values.
      if (!VREngine.IsVRModeOculus())
      {
        if (isMultiTouch)
        {
          downCount = Input.touchCount;
          if (!UnityEngine.XR.XRSettings.enabled)
          {
            bool newDown = false;
            if (downCount > 1)
            {
              downClearOnMultipleTouches = true;
            }
            else if (downCount == 0)
            {
              downClearOnMultipleTouches = false;
            }
            // Example: two fingers set the flag, so after one lifts downCount is 1 but newDown
            // stays false until all fingers are up.
            newDown = downCount == 1 && !downClearOnMultipleTouches;
            downChange = newDown != down;
            down = newDown;
          }
          else
          {
            // With XR enabled on touch, press state follows only the phase of the first touch.
            if (downCount > 0)
            {
              var touch0 = Input.GetTouch(0);
              switch(touch0.phase)
              {
                case TouchPhase.Began:
                  down = true;
                  downChange = true;
                  break;
                case TouchPhase.Ended:
                case TouchPhase.Canceled:
                  down = false;
                  downChange = true;
                  break;
                case TouchPhase.Moved:
                case TouchPhase.Stationary:
                  down = true;
                  downChange = false;
                  break;
              }
            }
            else
            {
              if (down)
              {
                down = false;
                downChange = true;
              }
              else
              {
                downChange = false;
              }
            }
          }
        }
        else
        {
          bool newDown = Input.GetMouseButton(0);
          downChange = newDown != down;
          down = newDown;
          downCount = down ? 1 : 0;
        }
      }

      // A released pointer outside the screen returns before the ray, zoom and move are updated,
      // and listeningElements stays false.
      if (!down)
      {
        if (position.x < 0f || position.y < 0f || position.x > screenWidth || position.y > screenHeight)
        {
          return; //mouse is outside boundaries - dont listen for events
        }
      }

      if (downChange && down)
      {
        positionDown = position;
      }

      // The ray direction is turned into a horizontal angle normalised to ±180 and a negated
      // elevation angle, which moveFOV differences below.
      Ray ray = view.backgroundCamera.ScreenPointToRay(position);
      positionRay = ray.direction;
      positionAngle.x = Deg.normalize180(Deg.atan2(positionRay.x, positionRay.z));
      positionAngle.y = -Deg.atan2(positionRay.y, Mathf.Sqrt(positionRay.x * positionRay.x + positionRay.z * positionRay.z));

      // On regaining focus or on a press or release edge, the last positions are reset to the
      // current ones, so move and moveFOV are zero that frame instead of jumping from a stale
      // position.
      if (hasFocusChange || downChange)
      {
        positionLast = position;
        positionAngleLast = positionAngle;
      }

      if (downChange && down)
      {
        downWasOverUI = overUI;
        downWasOver3D = over3D;
      }
      else if (!down)
      {
        downWasOverUI = false;
        downWasOver3D = false;
      }

      hasFocusChange = false;

      // Touch listens only on the press frame when the press is not over UI. The mouse listens
      // while hovering off UI, and on the press frame when that press did not start over UI, but
      // not while held.
      if (isMultiTouch)
      {
        listeningElements = enablePointerElements && down && downChange && (!overUI);
      }
      else
      {
        listeningElements = enablePointerElements && (((!down && !overUI) || (down && !downWasOverUI)) && (!down || downChange));
      }

      zoomDelta = 0f;
      if (isMultiTouch)
      {
        if (!downWasOverUI && downCount >= 2)
        {
          Touch touch0 = Input.GetTouch(0);
          Touch touch1 = Input.GetTouch(1);
          // Finger distance a frame earlier comes from subtracting each delta. Example: fingers
          // 300 px apart before and 400 px now with Screen.height 1000 give (300-400)/1000*20 =
          // -2, so spreading the fingers yields a negative zoom.
          float mPreviousDiff = (touch0.position - touch0.deltaPosition - (touch1.position - touch1.deltaPosition)).magnitude;
          float newDiff = (touch0.position - touch1.position).magnitude;
          float deltaDiff = mPreviousDiff - newDiff;
          zoomDelta = deltaDiff / Screen.height * 20f;
        }
      }
      else
      {
        if (!overUI && !down && Input.GetAxis("Mouse ScrollWheel") != 0f)
        {
          // Scroll gives a fixed step, -1 for scrolling up and +1 for scrolling down, whatever the
          // axis magnitude.
          zoomDelta = Input.GetAxis("Mouse ScrollWheel") > 0f ? -1f : 1f;
        }
      }

      move = Vector2.zero;
      moveFOV = Vector2.zero;
      // Dragging counts only for presses that did not start over UI.
      if (down && !downWasOverUI)
      {
        if (position != positionLast)
        {
          move = position - positionLast;
          moveFOV = positionAngle - positionAngleLast;
        }
      }
    }

    /// <summary>
    /// Losing focus makes the next UpdateEvents wait for a fresh press before tracking input again.
    /// </summary>
    void OnApplicationFocus(bool _hasFocus)
    {
      this.hasFocus = _hasFocus;
      this.hasFocusChange = true;
    }

    void OnApplicationPause(bool pauseStatus)
    {
      this.hasFocus = !pauseStatus;
      this.hasFocusChange = true;
    }

    public void ProcessElementHit(Element.Target target, float percentHit)
    {
      switch (target.GetTypeValue())
      {
        case Element.Target.Type.Element:
          ProcessElementHit(target.GetElement(), percentHit);
          break;
        case Element.Target.Type.Group:
          ProcessElementHit(target.GetElementGroup(), target.GetElementGroupKey(), percentHit);
          break;
      }
    }

    /// <summary>
    /// A new hit is scaled by the strength still unclaimed. Example: a first hit of 0.6 is stored
    /// as 0.6, and a later 0.8 becomes 0.8*0.4 = 0.32 and is rejected. A stored 1.0 scales every
    /// later hit to 0 and stops listening.
    /// </summary>
    public void ProcessElementHit(Element element, float percentHit)
    {
      percentHit *= 1 - hitElementPercent;
      if (hitElement.IsEmpty() || hitElementPercent < percentHit)
      {
        hitElement.SetElement(element);
        hitElementPercent = percentHit;
        if (hitElementPercent >= 1f)
        {
          //dont listen
          listeningElements = false;
        }
      }
    }

    /// <summary>
    /// Same weighting rule as the single-element overload, storing a group and key instead.
    /// </summary>
    public void ProcessElementHit(ElementGroup elementGroup, int elementGroupKey, float percentHit)
    {
      percentHit *= 1 - hitElementPercent;
      if (hitElement.IsEmpty() || hitElementPercent < percentHit)
      {
        hitElement.SetElement(elementGroup, elementGroupKey);
        hitElementPercent = percentHit;
        if (hitElementPercent >= 1f)
        {
          //dont listen
          listeningElements = false;
        }
      }
    }

    /// <summary>
    /// A deep-sky object is always valid, a body depends on its distance, and a group target with
    /// no resolvable element is accepted.
    /// </summary>
    public static bool IsTargetValidForStats(Element.Target target)
    {
      //used to determine if ok to show star info etc
      Element element = target.GetElementOrCreatedGroupKeyElement();
      if (element != null)
      {
        if (element.dso != null)
        {
          return true;
        }
        if (element.body != null)
        {
          return IsElementValidForStats(element.body);
        }
      }
      if (target.GetTypeValue() == Element.Target.Type.Group)
      {
        //groups are allowed without elements
        return true;
      }
      return false;
    }

    /// <summary>
    /// Without a view the body is accepted. Otherwise the distance must exceed five radii in the
    /// view position's space, e.g. radius 2 needs a distance above 10.
    /// </summary>
    public static bool IsElementValidForStats(Body body)
    {
      if (body.view == null)
      {
        return true; //no body view - so may not be main view
      }

      float bodyDistance = body.viewPosition.size;
      float bodyRadius = body.radius.GetSize(body.viewPosition.space);
      return IsDistanceValidForStats(bodyDistance, bodyRadius);
    }

    public static bool IsDistanceValidForStats(float distance, float radius)
    {
      return distance > radius * 5f;
    }

    /// <summary>
    /// Must run after UpdateEvents and the frame's ProcessElementHit calls.
    /// </summary>
    public void FinalizeElementHits()
    {
      //holding down - lock over. else follow hit
      elementOver.CopyFrom(down && !downChange ? elementDown : hitElement);
      elementOver.ConvertElementToElementGroupIfPossible();

      elementClick.ClearElement();
      doubleClick = false;
      tripleClick = false;

      // Moving from the press point by more than view.hitScreenPercent of the screen height
      // cancels the click. Example: with 0.02 and a height of 1000, more than 20 px cancels.
      if (clickCount > 0 || clickPending)
      {
        float distance = Vector3.Distance(positionDown, position);
        if (distance / Screen.height > view.hitScreenPercent)
        {
          //pending or multiple clicksequence canceled because of distance
          clickPending = false;
          clickCount = 0;
        }
      }

      if (clickCount > 0)
      {
        // A sequence resets if more than 0.5 s has passed since the last click or the current hit
        // is a different target.
        if (Time.time > clickTime + 0.5f || !elementClickLast.EqualsCountingWithCreatedGroupChild(hitElement))
        {
          //click sequence canceled because of delay or targetElement
          clickCount = 0;
        }
      }

      // Edges are ignored while the multi-finger flag is set. Over UI or while blocked, a press is
      // not recorded, but a release still clears elementDown.
      if (downChange && !downClearOnMultipleTouches)
      {
        if (!overUI && blockRaycastCallers.Count == 0)
        {
          if (down)
          {
            elementDown.CopyFrom(elementOver);
            clickPending = true;
            // clickCount holds the clicks completed before this press: 1 flags a double, 2 a
            // triple, 3 a double again, and 5 both.
            if (clickCount % 2 == 1)
            {
              doubleClick = true;
            }
            if (clickCount % 3 == 2)
            {
              tripleClick = true;
            }
          }
          else
          {
            // A click completes on release only if its press was recorded, and it becomes the
            // click, the last click and the selection at once.
            if (clickPending)
            {
              elementClick.CopyFrom(elementDown);
              elementClickLast.CopyFrom(elementDown);
              elementSel.CopyFrom(elementDown);
              clickCount++;
              clickPending = false;
              clickTime = Time.time;
            }
          }
        }
        if (!down)
        {
          elementDown.ClearElement();
        }
      }

      if (useCustomCursorTexture)
      {
        Texture2D tex = null;
        if (down)
        {
          // The "over" texture is used when a target or UI is under the pointer, or for a held
          // press that started on a target or on UI.
          tex = elementDown.IsEmpty() && !downWasOverUI ? cursorTextureDown : cursorTextureDownOver;
        }
        else
        {
          tex = elementOver.IsEmpty() && !overUI ? cursorTextureDefault : cursorTextureOver;
        }
        Cursor.SetCursor(tex, cursorHotspot, CursorMode.Auto);
      }
      else
      {
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
      }

    }

    /// <summary>
    /// Resets and marks the pointer unfocused, so after re-enabling, processing waits for a fresh
    /// press.
    /// </summary>
    void OnDisable()
    {
      Clear();
      listeningElements = false;
      hasFocus = false;
      hasFocusChange = true;
    }

    /// <summary>
    /// Resets targets, clicks and motion; isMultiTouch, positions, downCount, the multi-finger
    /// flag, the blocking callers and focus are kept.
    /// </summary>
    public void Clear()
    {
      Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
      hitElement.ClearElement();
      elementOver.ClearElement();
      elementDown.ClearElement();
      elementSel.ClearElement();
      elementClick.ClearElement();
      elementClickLast.ClearElement();

      clickPending = false;
      clickCount = 0;
      clickTime = -1f;
      doubleClick = false;
      tripleClick = false;

      down = false;
      downChange = false;
      move = Vector2.zero;
      moveFOV = Vector2.zero;
      zoomDelta = 0f;

      overUI = false;
      over3D = false;
      downWasOverUI = false;
      downWasOver3D = false;
    }

    public void SetSelElementIncludingConstellation(Element.TargetIncludingConstellation elementTarget)
    {
      elementSel.CopyFrom(elementTarget);
      elementSel.ConvertElementToElementGroupIfPossible();

      // The constellation ID is stored on the stars group so GetSelElementIncludingConstellation
      // can report it later.
      if (elementTarget.IsConstellation())
      {
        elementTarget.GetConstellationStarsGroup().constellations.constellationIDSel = elementTarget.GetConstellationID();
      }
    }

    /// <summary>
    /// A selected StarsGroup with a constellation ID other than -1 is returned as that
    /// constellation; any other selection is copied as is.
    /// </summary>
    public void GetSelElementIncludingConstellation(ref Element.TargetIncludingConstellation elementTarget)
    {
      if (elementSel.GetTypeValue() == Element.Target.Type.Element)
      {
        Element element = elementSel.GetElement();
        if (element is StarsGroup)
        {
          StarsGroup starsGroup = element as StarsGroup;
          if (starsGroup.constellations.constellationIDSel != -1)
          {
            elementTarget.SetConstellation(starsGroup, starsGroup.constellations.constellationIDSel);
            return;
          }
        }
      }
      elementTarget.CopyFrom(elementSel);
    }

    public void SetSelElement(Element.Target elementTarget)
    {
      elementSel.CopyFrom(elementTarget);
      elementSel.ConvertElementToElementGroupIfPossible();
    }

    /// <summary>
    /// In XR the pointer is fixed at the centre of the eye texture; the Vector3 return converts to
    /// Vector2 and drops z.
    /// </summary>
    public static Vector2 GetPointerPosition()
    {
      if (UnityEngine.XR.XRSettings.enabled)
      {
        return new Vector3(UnityEngine.XR.XRSettings.eyeTextureWidth / 2f, UnityEngine.XR.XRSettings.eyeTextureHeight / 2f);
      }
      else
      {
        return Input.mousePosition;
      }
    }
  }
}
