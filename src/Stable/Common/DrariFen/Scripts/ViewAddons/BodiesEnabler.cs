/*
 * Before a view attaches elements, sets each body's enableElement from three override lists.
 * Disabled types and IDs turn bodies off, re-enabled IDs turn them back on, and the body under the
 * pointer selection is turned on. Because these steps run in that order, a re-enabled ID beats the
 * disable lists and the selection beats both. With showLastSelBody set, the last selected body
 * stays enabled across updates until a new selection replaces it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace DrariFen.ViewAddons
{
  public class BodiesEnabler : ViewAddon
  {
    /// <summary>
    /// Overrides persist until ClearOverrides or a matching call with false.
    /// </summary>
    private List<Body.BodyType> disableTypes = new List<Body.BodyType>();
    private List<string> disableIDs = new List<string>();
    private List<string> reemnableIDs = new List<string>();
    public bool showLastSelBody = true;

    public void ClearOverrides()
    {
      disableTypes.Clear();
      disableIDs.Clear();
      reemnableIDs.Clear();
    }

    public void DisableType(Body.BodyType bodyType, bool disable)
    {
      if (disable)
      {
        // The Contains check keeps at most one entry per type.
        if (!disableTypes.Contains(bodyType))
          disableTypes.Add(bodyType);
      }
      else
      {
        if (disableTypes.Contains(bodyType))
          disableTypes.Remove(bodyType);
      }
    }

    public void DisableID(string bodyID, bool disable)
    {
      if (disable)
      {
        if (!disableIDs.Contains(bodyID))
          disableIDs.Add(bodyID);
      }
      else
      {
        if (disableIDs.Contains(bodyID))
          disableIDs.Remove(bodyID);
      }
    }
    public void ReenableIDs(string bodyID, bool reenable)
    {
      if (reenable)
      {
        if (!reemnableIDs.Contains(bodyID))
          reemnableIDs.Add(bodyID);
      }
      else
      {
        if (reemnableIDs.Contains(bodyID))
          reemnableIDs.Remove(bodyID);
      }
    }

    protected override void Register()
    {
      base.Register();
      // Removing the handler first leaves a single subscription if Register runs more than once.
      view.onUpdateView_BeforeElementsAttach -= BeforeElementsAttach;
      view.onUpdateView_BeforeElementsAttach += BeforeElementsAttach;
    }

    protected override void Unregister()
    {
      base.Unregister();
      view.onUpdateView_BeforeElementsAttach -= BeforeElementsAttach;
    }

    private void BeforeElementsAttach()
    {
      foreach (Body body in view.elementsAll.bodies)
      {
        // Every body is reset on each pass, so a body removed from both lists is enabled again on
        // the next update.
        body.enableElement = !(disableTypes.Contains(body.type) || disableIDs.Contains(body.id));
      }

      //reclaim uncustomized bodies
      if (reemnableIDs.Count > 0)
      {
        foreach (Body body in view.elementsAll.bodies)
        {
          if (reemnableIDs.Contains(body.id))
            body.enableElement = true;
        }
      }

      //show large body the pointer is selecting
      if (!showLastSelBody)
        lastSelBody = null;

      var sel = view.pointerEvents.GetElementSel();
      if (sel != null && !sel.IsEmpty()) //getting any element in the location? activate it
      {
        var elem = sel.GetElementOrCreatedGroupKeyElement();
        // A non-empty selection drops the previous body even if it resolves to no body, while an
        // empty selection keeps it.
        lastSelBody = null; //only if proper body is found
        if (elem != null)
        {
          var body = elem.body;
          if (body != null)
          {
            body.enableElement = true;
            if (showLastSelBody)
              lastSelBody = body;
          }
        }
      }

      //always allow last body selected in context
      if (showLastSelBody && lastSelBody != null)
        lastSelBody.enableElement = true;
      else //clear if not tracking anymore
        lastSelBody = null;
    }

    /// <summary>
    /// Kept between updates and tracked only while showLastSelBody is true.
    /// </summary>
    Body lastSelBody;
  }
}
