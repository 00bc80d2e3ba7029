/*
 * Routes per-frame VR input to one of two handlers chosen by VRUIButton.interactType: a click
 * handler driven by pointer presses and a gaze handler driven by head rotation. Both are created
 * lazily; each frame the active one runs and the other is cleared, so a type switch starts without
 * leftover state. The click handler starts movement on a short press and opens the view-select
 * menu on a one-second hold. The gaze handler opens a pointer menu when the head's x angle nears
 * 30 degrees. Both close a menu after 0.3 s away from it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using DrariFen.UI;
using DrariFen.VR.UI;

namespace DrariFen.VR {
  public class VRInteract : MonoBehaviour {
    public VREngine engine;
    private VRInteractClick interactClick;
    private VRInteractGaze interactGaze;
    private bool initDone;
    
    public void Init() {
      // initDone is set before Clear runs because Clear itself calls Init; without that order the
      // two would recurse.
      if(initDone) { return; }
      initDone = true;

      interactClick = new VRInteractClick();
      interactGaze = new VRInteractGaze();

      interactClick.Init(engine);
      interactGaze.Init(engine);

      Clear();
    }

    private void Clear() {
      Init();

      interactClick.Clear();
      interactGaze.Clear();
    }

    public void Frame() {
      Init();

      // Only one handler runs per frame, and any other interact type runs neither.
      switch(VRUIButton.interactType) {
        case VRUIButton.InteractType.Click:
          interactGaze.Clear();
          interactClick.Frame();
          break;
        case VRUIButton.InteractType.Gaze:
          interactGaze.Frame();
          interactClick.Clear();
          break;
      }
    }

    /// <summary>
    /// Disabling the component drops pending click and hold state and the gaze menu flag.
    /// </summary>
    private void OnDisable() {
      Clear();
    }
    /// <summary>
    /// Base for the two handlers; Init must set engine before Frame is called.
    /// </summary>
    public class InteractTypeControl {
      protected VREngine engine;
      
      public void Init(VREngine _engine) {
        engine = _engine;
      }
      public virtual void Frame() {}
      public virtual void Clear() {}
    }
    public class VRInteractClick : InteractTypeControl {
      #region MenuPosition [Click]
      /// <summary>
      /// -1 marks that no press has been recorded. Clear restores these values but leaves
      /// menuHideTimeStart as it is.
      /// </summary>
      private float actionHoldDownTime = -1;
      private float downChangeTime = -1;
      private float menuHideTimeStart = float.NaN;
      private bool actionClickPending;
      private bool actionHoldPending;
      /// <summary>
      /// A press held longer than 0.5 s is no longer a click, and one held over 1 s opens the menu.
      /// </summary>
      private const float ClearClickDuration = 500 * 0.001f;
      private const float ActionHoldDownDuration = 1000 * 0.001f;
      #endregion MenuPosition [Click]

      public override void Clear() {
        actionClickPending = false;
        actionHoldPending = false;
        actionHoldDownTime = -1;
        downChangeTime = -1;
      }
      
      #region MenuPosition [Click]

      private bool IsMoving() {
        // Movement counts as on while the target move speed is non-zero.
        return engine.view.addons.interactFirstPerson.moveSpeedPercentTo != 0;
      }
      private void SetMoving(bool moving) {
        // Ignored while the first-person addon is inactive.
        if(!engine.view.addons.interactFirstPerson.isActiveAndEnabled) { return; }

        if(moving) {
          engine.view.addons.interactFirstPerson.MoveStart();
        } else {
          engine.view.addons.interactFirstPerson.MoveStop(immediate: false);
        }
      }
      public override void Frame() {
        bool down = engine.view.pointerEvents.down;
        bool downChange = engine.view.pointerEvents.downChange;

        if(downChange) {
          downChangeTime = Time.time;
        }

        if(VREngine.IsVRModeOculus()) {
          if(engine.ui.screen == engine.ui.screenViewSelectVR) {
            if((downChange && down) 
            && CanvasUtils.GetPointerGameObject<VRUIButton>() == null) {
              engine.ui.ClearScreen();
            }
            if(IsMoving()) {
              SetMoving(false);
            }
          } else {
            SetMoving(down);
          }
        return;
        }
        
        // A press on the view-select menu arms neither click nor hold, and clears the screen when
        // it is not on a VRUIButton. A press while moving stops movement and arms only the hold.
        bool actionClickPendingOn = true;
        bool actionHoldPendingOn = true;

        if(downChange && down) {
          if(engine.ui.screen == engine.ui.screenViewSelectVR) {
            actionClickPendingOn = false;
            actionHoldPendingOn = false;
            if(CanvasUtils.GetPointerGameObject<VRUIButton>() == null) {
              engine.ui.ClearScreen();
            }
          }
          if(IsMoving()) {
            actionClickPendingOn = false;
            SetMoving(false);
          }
        }

        // Example: press at 10.0 s and release at 10.4 s keeps the click and starts movement. If
        // the press is still held past 10.5 s, the click is cancelled here, so the later release
        // starts nothing.
        var holdDownTime = Time.time - downChangeTime;
        if(actionClickPending && holdDownTime > ClearClickDuration) {
          actionClickPending = false;
        }
        // The hold fires only while still pressed: after a press at 10.0 s, the first frame after
        // 11.0 s opens the view-select menu facing the head's x and y angles, with roll zeroed.
        if(actionHoldPending && Time.time - actionHoldDownTime > ActionHoldDownDuration) {
          actionClickPending = false;
          actionHoldPending = false;
          
          var angles = Deg.normalize180(UnityEngine.XR.InputTracking.GetLocalRotation(UnityEngine.XR.XRNode.CenterEye).eulerAngles);
          engine.ui.SetCanvas3DRotation(new Vector3(angles.x, angles.y, 0));
          engine.SetScreenViewSelect();
        }

        // Pending flags are set after the checks above, so the press frame itself never fires. A
        // release cancels the hold and turns a still-pending click into movement.
        if(downChange) {
          if(down) {
            actionClickPending = actionClickPendingOn;
            actionHoldPending = actionHoldPendingOn;
            actionHoldDownTime = Time.time;
          } else {
            actionHoldPending = false;

            if(actionClickPending) {
              actionClickPending = false;
              SetMoving(true);
            }
          }
        }

        // Away from the menu, the first frame starts a timer and the screen closes once
        // MenuHideOnTime (0.3 s) has passed; pointing back at the menu resets the timer.
        if(engine.ui.screen == engine.ui.screenViewSelectVR) {
          var pointerRaycasts = CanvasUtils.GetPointerRaycasts();
          bool screenHit = false;
          foreach(var raycast in pointerRaycasts) {
            if(raycast.gameObject.transform == engine.ui.screenViewSelectVR.transform
            || raycast.gameObject.transform.IsChildOf(engine.ui.screenViewSelectVR.transform))
            {
              screenHit = true;
              break;
            }
          }
          if(!screenHit) {
            if(float.IsNaN(menuHideTimeStart)) {
              menuHideTimeStart = Time.time;
            } else if(Time.time > menuHideTimeStart + VRInteractGaze.MenuHideOnTime) {
              engine.ui.ClearScreen();
            }
          } else {
            menuHideTimeStart = float.NaN;
          }
        } else {
          menuHideTimeStart = float.NaN;
        }
      }
      #endregion MenuPosition [Click]
    }
    public class VRInteractGaze : InteractTypeControl {
      #region MenuPosition [Gaze]
      /// <summary>
      /// The pointer menu sits at an x angle of 30 degrees and counts as looked at within 10
      /// degrees of that and of the stored y angle.
      /// </summary>
      private const float MenuCenterAngleY = 30;
      private const float MenuCenterAngleVisibleOffset = 10;
      private float menuHideTimeStart = float.NaN;
      public const float MenuHideOnTime = 300 * 0.001f;

      private bool menuWasOpened;
      /// <summary>
      /// Holds angles.y from the moment the menu was first opened.
      /// </summary>
      private float menuOpenedAngleX;
      #endregion MenuPosition [Gaze]

      public override void Clear() {
        // Only the anchor flag is reset; menuHideTimeStart keeps its value.
        menuWasOpened = false;
      }
      public override void Frame() {
        #region MenuPosition [Gaze]
        var angles = Deg.normalize180(UnityEngine.XR.InputTracking.GetLocalRotation(UnityEngine.XR.XRNode.CenterEye).eulerAngles);
        // Menus close while a point change is pending outside the intro, or while the intro is
        // stopping.
        if((!engine.intro.isActiveAndEnabled && engine.points.pointTypePending != VRPoints.VRPointType.None) || engine.intro.IsStopping()) {
          if(engine.ui.screen == engine.ui.screenVRPointerMenu || engine.ui.screen == engine.ui.screenViewSelectVR) {
            engine.ui.ClearScreen();
          }
        }

        if(engine.ui.screen == null) {
          menuHideTimeStart = float.NaN;
          // Example: at x 35 and y 90 the menu first opens anchored at (30, 90, 0). After it
          // closes, it reopens only while y stays within 10 of 90, until looking away in x clears
          // menuWasOpened so the next look re-anchors it.
          if(Mathf.Abs(Deg.normalize180(angles.x - MenuCenterAngleY)) < MenuCenterAngleVisibleOffset) {
            if(!menuWasOpened) {
              menuWasOpened = true;
              menuOpenedAngleX = angles.y;
              engine.ui.SetCanvas3DRotation(new Vector3(MenuCenterAngleY, angles.y, 0.0f));
              engine.SetScreenVRPointerMenu();
            } else if(Mathf.Abs(Deg.normalize180(angles.y - menuOpenedAngleX)) < MenuCenterAngleVisibleOffset) {
              engine.ui.SetCanvas3DRotation(new Vector3(MenuCenterAngleY, menuOpenedAngleX, 0.0f));
              engine.SetScreenVRPointerMenu();
            }
          } else {
            if(menuWasOpened) {
              menuWasOpened = false;
            }
          }
        } else if(engine.ui.screen == engine.ui.screenVRPointerMenu) {
          // The pointer menu stays while both angles are within 10 degrees of its anchor. Looking
          // away for more than 0.3 s clears it, for example y at 105 against an anchor of 90.
          if(!(Mathf.Abs(Deg.normalize180(angles.x - MenuCenterAngleY)) < MenuCenterAngleVisibleOffset
          && Mathf.Abs(Deg.normalize180(angles.y - menuOpenedAngleX)) < MenuCenterAngleVisibleOffset))
          {
            if(float.IsNaN(menuHideTimeStart)) {
              menuHideTimeStart = Time.time;
            } else if(Time.time > menuHideTimeStart + MenuHideOnTime) {
              engine.ui.ClearScreen();
            }
          } else {
            menuHideTimeStart = float.NaN;
          }
        } else if(engine.ui.screen == engine.ui.screenViewSelectVR) {
          // Same hide timer as the click handler, based on whether any pointer raycast hits the
          // view-select screen or one of its children.
          var pointerRaycasts = CanvasUtils.GetPointerRaycasts();
          bool screenHit = false;
          foreach(var raycast in pointerRaycasts) {
            if(raycast.gameObject.transform == engine.ui.screenViewSelectVR.transform
            || raycast.gameObject.transform.IsChildOf(engine.ui.screenViewSelectVR.transform))
            {
              screenHit = true;
              break;
            }
          }
          if(!screenHit) {
            if(float.IsNaN(menuHideTimeStart)) {
              menuHideTimeStart = Time.time;
            } else if(Time.time > menuHideTimeStart + MenuHideOnTime) {
              engine.ui.ClearScreen();
            }
          } else {
            menuHideTimeStart = float.NaN;
          }
        }

        #endregion MenuPosition [Gaze]
      }
    }
  }
}
