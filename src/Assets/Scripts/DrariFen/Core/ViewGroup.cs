using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR;

namespace DrariFen
{
  /// <summary>
  /// One camera that renders the elements whose near/far range fits a single depth range, plus the
  /// lights replicated into this group from light sources.
  /// </summary>
  public class ViewGroup : MonoBehaviour
  {
    public List<Element> elements = new List<Element>();

    [NonSerialized] public View view;
    [NonSerialized] public Camera camera;
    [NonSerialized] public Transform cameraHolder;
    [NonSerialized] public int layer;
    [NonSerialized] public int space;
    [NonSerialized] public MDist nearDist = new MDist();
    [NonSerialized] public MDist farDist = new MDist();

    public List<LightSource> lightSources = new List<LightSource>();
    private Stack<LightSource> lightSourcesPool = new Stack<LightSource>();

    public List<Light> lights = new List<Light>();
    private Stack<Light> lightsPool = new Stack<Light>();

    public List<Element> lightReceivers = new List<Element>();
    private List<Element> lightChildsReceivingLight = new List<Element>();

    private bool initDone;

    public class LightSource
    {
      public Element element;
      public Light light;
      public float intensityInGroup;
      public float intensityOnCamera;
      public bool checkActive;
    }

    public bool isProxy
    {
      get { return elements.Count == 1 && elements[0].proxy != null; }
    }

    public void Init(View _view, int _layer, int _cameraDepth)
    {
      // Repeat calls do nothing, so the holder, camera and event hooks are created only once per
      // group.
      if (initDone)
        return;
      initDone = true;

      view = _view;

      cameraHolder = new GameObject().transform;
      cameraHolder.gameObject.name = "CameraHolder";
      cameraHolder.transform.SetParent(transform, false);

      camera = new GameObject().AddComponent<Camera>();
      camera.gameObject.name = "Camera";
      camera.transform.SetParent(cameraHolder, false);
      // Clears only depth, so groups drawn by lower-depth cameras stay visible behind this one.
      camera.clearFlags = CameraClearFlags.Depth;
      camera.useOcclusionCulling = false;

      var events = camera.gameObject.AddComponent<ViewGroupCameraEvents>();
      events.onPreRender += OnPreRenderCamera;
      events.onPostRender += OnPostRenderCamera;

      SetLayerAndCameraDepth(_layer, _cameraDepth);
    }

    public void SetLayerAndCameraDepth(int _layer, int _cameraDepth)
    {
      layer = _layer;
      // The camera sees exactly one layer, so the layer must be between 0 and 31.
      camera.cullingMask = 1 << layer;
      camera.depth = _cameraDepth;
    }

    /// <summary>
    /// Camera, lights and pools are kept for reuse; they are only deactivated and reset.
    /// </summary>
    public void Clear()
    {
      elements.Clear();
      nearDist.Clear();
      farDist.Clear();

      cameraHolder.gameObject.SetActive(false);
      cameraHolder.transform.localPosition = Vector3.zero;
      cameraHolder.transform.localRotation = Quaternion.identity;
      cameraHolder.transform.localScale = Vector3.one;

      foreach (var lightSource in lightSources)
      {
        if (lightSource.light != null)
          lightSource.light.gameObject.SetActive(false);
      }
    }

    static MDist checkNear = new MDist();
    static MDist checkFar = new MDist();
    static MDist lightReceiverDistanceToLight = new MDist();

    public bool AddElement(Element element)
    {
      // Cleared first, so a rejected element always ends up with no group.
      element.viewGroup = null;

      //if group is proxy, don't add element
      if (isProxy)
        return false;

      //if element is proxy, the only current element group should be empty
      if (element.proxy)
      {
        // A proxy element only enters an empty group, and after that isProxy makes the group
        // refuse every other element.
        if (elements.Count > 0)
          return false;
        //add element
        element.viewGroup = this;
        elements.Add(element);
        nearDist.CopyFrom(element.viewNear);
        farDist.CopyFrom(element.viewFar);
        return true;
      }

      bool addElemToCurrentGroup = false;

      // Works on static scratch copies so the element's own viewNear and viewFar are not modified.
      checkFar.CopyFrom(element.viewFar);
      checkNear.CopyFrom(element.viewNear);

      if (float.IsInfinity(checkFar.size))
      {
        Debug.LogError("error: element far is infinity");
        return false;
      }

      // When near is zero or negative, or LogDist from near to far exceeds 4, near is reset to one
      // thousandth of far.
      if (checkNear.size <= 0 || Metrics.LogDist(checkNear, checkFar) > 4)
      {
        //this happens when dealing with objects that have very differnt orbits, such as
        //74/P Messier, because the class is not designed to cover such distances
        checkNear.CopyFrom(checkFar); //make near at the same place as far
        // For example, far 2000 gives near 2, in far's space.
        checkNear.size *= 0.001f; //a nice sweet spot between very small objects and near limit where it's not used by GPU
      }

      //if the group is empty,elements is added without second condition
      if (elements.Count == 0)
      {
        addElemToCurrentGroup = true;
        //already, so that other objects can rely on what will be final size
        nearDist.CopyFrom(checkNear);
        farDist.CopyFrom(checkFar);
      }
      else
      {
        //check real dist
        var _nearDist = nearDist;  //use - to not affect variable
        var _farDist = farDist;  //use - to not affect variable

        bool updateNear = false;
        bool updateFar = false;
        if (checkNear < _nearDist) { _nearDist = checkNear; updateNear = true; }
        if (checkFar > _farDist) { _farDist = checkFar; updateFar = true; }

        // Accepted when the element fits inside the current range, or when it widens both ends.
        if (!updateNear && !updateFar)//don't update either, both fit
          addElemToCurrentGroup = true;
        else if (updateNear == updateFar)//update both, neither fits
          addElemToCurrentGroup = true;
        else //update only one, similar distance is best
        {
          // When only one end widens, the element joins only if the new far stays under 3000 times
          // the new near. For example, near 1 with far 2500 joins; far 4000 does not.
          int distSpaces = _nearDist.space > _farDist.space ? _nearDist.space : _farDist.space;
          if (_nearDist.GetSize(distSpaces) * 3000f > _farDist.GetSize(distSpaces))
            addElemToCurrentGroup = true;
        }

        if (addElemToCurrentGroup)
        {
          nearDist.CopyFrom(_nearDist);
          farDist.CopyFrom(_farDist);
        }
      }

      if (addElemToCurrentGroup)
      {
        // Any group that gains an element is reactivated; in VR the holder also cancels the
        // center-eye rotation.
        cameraHolder.gameObject.SetActive(true);

        //undo any possible head rotation/position transform in VR
        if (XRSettings.enabled)
          cameraHolder.transform.localRotation = Quaternion.Inverse(InputTracking.GetLocalRotation(XRNode.CenterEye));

        //add element
        element.viewGroup = this;
        elements.Add(element);
      }
      return addElemToCurrentGroup;
    }

    /// <summary>
    /// Run after all AddElement calls: this fixes the group space to near's normalized space and
    /// expresses far in it.
    /// </summary>
    public void FinalizeNearFar()
    {
      nearDist.NormalizeSpace();
      this.space = nearDist.space;
      farDist.ConvertSpace(space);

      camera.nearClipPlane = nearDist.size;
      camera.farClipPlane = farDist.size;

      //compensation for feet/radial distance until topmost object
      float compensatedComponent = Mathf.Cos(Mathf.Max(view.camera.fovh, view.camera.fov) * 0.5f * Mathf.Deg2Rad); //if horizontal is the one that matters, use it, otherwise use vertical for best far/close ratio (widescreen stretching)
      camera.nearClipPlane *= compensatedComponent;
      camera.farClipPlane /= compensatedComponent;

      // For example, far 5000 caps near at 5.
      if (camera.nearClipPlane > camera.farClipPlane * 0.001f) //ensure proper far/near ratio
        camera.nearClipPlane = camera.farClipPlane * 0.001f;

      //near under 10cm? consider it 0, so that it defaults to 0.01 a few lines below
      if (!Mathf.Approximately(camera.nearClipPlane, 0) && camera.nearClipPlane < 0.1f)
      {
        // Sizes and clip planes are multiplied by 10^log10 while every space drops by log10, so
        // camera, near and far stay consistent with each other.
        int log10 = -Metrics.Log10ToInt(camera.nearClipPlane) - 1;
        float multiply = Mathf.Pow(10f, log10);

        space -= log10;
        nearDist.space -= log10;
        farDist.space -= log10;

        nearDist.size *= multiply;
        farDist.size *= multiply;

        camera.nearClipPlane *= multiply;
        camera.farClipPlane *= multiply;
      }
    }

    private void OnPreRenderCamera(Camera camera)
    {
      if (!view.engine.isActiveAndEnabled || !view.engine.autoUpdate || isProxy)
        return;

      //lights need to have shadow values set here, since they replicate, need to find out what value applies to the entire group (no individual shadow values per light)
      if (lights.Count > 0)
      {
        //find the most shadowy value possible in the group
        LightShadows mostShadowyValue = LightShadows.None;
        // Lights are shared by the whole group, so they take the strongest shadow mode any
        // light-using element asks for. This relies on the enum order None < Hard < Soft.
        foreach (var elem in elements)
        {
          if (!elem.useLight)
            continue;
          if (mostShadowyValue < elem.lightShadows)
          {
            mostShadowyValue = elem.lightShadows;
            if (mostShadowyValue == LightShadows.Soft) //can't get mode shadowy than this one
              break;
          }
        }
        //set the new shadow value to lights
        foreach (var light in lights)
          light.shadows = mostShadowyValue;
      }

      foreach (var elem in elements)
        elem.OnPreRenderCamera(camera);
    }

    private void OnPostRenderCamera(Camera camera)
    {
      if (!view.engine.isActiveAndEnabled || !view.engine.autoUpdate || isProxy)
        return;

      foreach (var elem in elements)
        elem.OnPostRenderCamera(camera);
    }

    public void SetVRScale(float vrScale)
    {
      //position is already fine, selected by calling code (based on center of masses of group + some tests)
      cameraHolder.localScale = Vector3.one * vrScale;
    }

    /// <summary>
    /// Rebuilds the receiver lists from the current elements and clears checkActive. Only sources
    /// that the ProcessLights calls mark active again survive FinalizeLights.
    /// </summary>
    public void InitLights()
    {
      lightReceivers.Clear();
      lightChildsReceivingLight.Clear();

      foreach (var elem in elements)
      {
        if (!elem.useLight)
          continue;
        lightReceivers.Add(elem);
      }

      foreach (var source in lightSources)
      {
        source.checkActive = false;
        FindLightReceivingChilds(source.element, ref lightChildsReceivingLight);
      }

    }

    //called on InitLights for each light source
    private void FindLightReceivingChilds(Element parent, ref List<Element> list)
    {
      foreach (var elem in parent.childs)
      {
        if (elem.useLight)
          list.Add(elem);
        FindLightReceivingChilds(elem, ref list);
      }
    }

    /// <summary>
    /// Called from far groups to near ones. Active sources from prevGroup are carried over with the
    /// intensity that reached its camera, and this group's own sources start at 1. Every source's
    /// intensityOnCamera is then lowered by each element's occlusion.
    /// </summary>
    public void ProcessLightsFromFarToNear(ViewGroup prevGroup = null)
    {
      if (prevGroup != null)
      {
        foreach (var source in prevGroup.lightSources)
        {
          if (!source.checkActive)
            continue;

          var _source = FindOrCreateLightSourceByElement(source.element);
          _source.intensityInGroup = source.intensityOnCamera; //keep value from far group as is to reduce flicker or new created source to act normal occlusion
          _source.intensityOnCamera = source.intensityOnCamera;
          _source.checkActive = true;
        }
      }

      //ensure lightSources in each group match as many lightSources as propagated in callback before, so we can do final group iteration for occlusion
      foreach (var elem in elements)
      {
        //find affirmative light sources
        if (elem.view == null)
          continue;
        if (!elem.isLightSource)
          continue;
        var source = FindOrCreateLightSourceByElement(elem);
        source.intensityInGroup = 1f;
        source.intensityOnCamera = 1f;
        source.checkActive = true;
      }

      //iterate in array backwards, afterwards the FRONT ViewGroup will remain with the occlusions needed
      for (int i = lightSources.Count - 1; i >= 0; i--)
      {
        var source = lightSources[i];
        var pos = source.element.viewPosition;
        foreach (var elem in elements)
        {
          //skip occlusions from the same object
          if (source.element.id == elem.id)
            continue;

          // Keeps the lowest remaining intensity; once it reaches 0 it cannot drop further, so the
          // scan stops.
          float occlusionIntensity = Mathf.Clamp01(1f - elem.CalculateLightOcclusionIntensity(pos));
          if (source.intensityOnCamera > occlusionIntensity)
            source.intensityOnCamera = occlusionIntensity;
          if (source.intensityOnCamera == 0)
            break;
        }
      }
    }

    /// <summary>
    /// prevGroup must not be null here. Only sources missing from this group are added, using
    /// intensityInGroup for both values; existing entries keep their intensities.
    /// </summary>
    public void ProcessLightsFromNearToFar(ViewGroup prevGroup = null)
    {
      //no need to process occlusion again, we just need to cascade sources
      foreach (var source in prevGroup.lightSources)
      {
        if (!source.checkActive)
          continue;
        var item = FindLightSourceByElement(source.element);
        if (item == null)
        {
          item = AddLightSouce();
          item.element = source.element;
          item.intensityInGroup = source.intensityInGroup;
          item.intensityOnCamera = source.intensityInGroup;
        }
        item.checkActive = true;
      }
    }

    /// <summary>
    /// Runs backwards so RemoveAt doesn't skip entries. Inactive sources return their light and
    /// themselves to the pools. Active ones get a pooled or new light only when the group has
    /// receivers and is not a proxy.
    /// </summary>
    public void FinalizeLights()
    {
      lights.Clear();
      var createLights = lightReceivers.Count > 0 && !isProxy;

      for (int i = lightSources.Count - 1; i >= 0; i--)
      {
        var lightSource = lightSources[i];

        if (lightSource.checkActive && createLights)
        {
          if (lightSource.light == null)
          {
            if (lightsPool.Count > 0)
              lightSource.light = lightsPool.Pop();
            else
            {
              lightSource.light = new GameObject().AddComponent<Light>();
              lightSource.light.transform.SetParent(transform);
            }
            // Matches the group camera's mask, so the light affects only this group's layer.
            lightSource.light.cullingMask = this.camera.cullingMask;
            lightSource.light.transform.SetAsLastSibling();
          }
          lightSource.light.gameObject.SetActive(true);
          lightSource.light.gameObject.name = "Light_" + lightSource.element.id;

          // Uses intensityInGroup, not intensityOnCamera.
          lightSource.light.intensity = lightSource.intensityInGroup;

          lights.Add(lightSource.light);
        }
        else
        {
          if (lightSource.light != null)
          {
            lightsPool.Push(lightSource.light);

            lightSource.light.gameObject.SetActive(false);
            lightSource.light.gameObject.name = "LightPool";

            lightSource.light = null;
          }
        }

        if (!lightSource.checkActive)
        {
          lightSource.element = null;
          lightSource.intensityInGroup = 0;
          lightSource.intensityOnCamera = 0;
          lightSourcesPool.Push(lightSource);
          lightSources.RemoveAt(i);
        }
      }

      //place active lights
      if (createLights)
      {
        foreach (var lightSource in lightSources)
        {
          // Below, useDirectional == true leads to a point light and false leads to a directional
          // one.
          var lightDir = lightSource.element.viewPosition;
          //check if we can use directional light
          bool useDirectional = lightReceivers.Count > 1;
          //if there are several light receivers, check if any is far away from being in the same direction, then node source even if big enough
          if (useDirectional)
          {
            bool similarDirection = true;
            MSpace.Distance(lightReceivers[0].viewPosition, lightDir, lightReceiverDistanceToLight);
            for (int i = 1; i < lightReceivers.Count; i++)
            {
              float otherDistSize = MSpace.Distance(lightReceivers[0].viewPosition, lightReceivers[i].viewPosition, lightReceiverDistanceToLight.space);
              // Compares the receivers' spread with the distance to the light. For example,
              // distance 100 and spread 20 give 0.866 * 20 / 100 ≈ 0.17, which exceeds 0.1.
              if (0.8660254f * otherDistSize / lightReceiverDistanceToLight.size > 0.1f)
              {
                similarDirection = false;
                break;
              }
            }
            if (similarDirection)
              useDirectional = false;
          }
          if (!useDirectional)
          {
            //check if any lightreceiver has the light source occluded by its own size, then don't allow directional
            for (int i = 0; i < lightReceivers.Count; i++)
            {
              MSpace.Distance(lightReceivers[i].viewPosition, lightDir, lightReceiverDistanceToLight);
              // A receiver closer to the light than 1000 times its own radius also selects the
              // point branch; for example, radius 1 at distance 500.
              if (lightReceiverDistanceToLight.size < lightReceivers[i].radius.GetSize(lightReceiverDistanceToLight.space) * 1000f)
              {
                useDirectional = true;
                break;
              }
            }
          }
          //place directional lights where it belongs
          if (!useDirectional)
          {
            lightSource.light.type = LightType.Directional;
            lightSource.light.transform.rotation = Quaternion.LookRotation(lightDir.vector.normalized);

            // Only rotation matters for a directional light; the light is placed one unit back
            // along its direction.
            lightSource.light.transform.position = lightSource.light.transform.rotation * Vector3.back;

            lightSource.light.transform.localScale = Vector3.one;
          }
          else
          {
            lightDir.ConvertSpace(space);

            lightSource.light.type = LightType.Point;
            lightSource.light.transform.position = -lightDir.vector;
            lightSource.light.transform.rotation = Quaternion.identity;

            // The range reaches the farthest light-using child of any source, then is multiplied
            // by 10.
            lightSource.light.range = 0;
            foreach (var elem in lightChildsReceivingLight)
            {
              float dist = Vector3.Distance(elem.viewPosition.GetVector(space), lightDir.vector);
              if (lightSource.light.range < dist)
                lightSource.light.range = dist;
            }
            lightSource.light.range *= 10f; //a test until we have distance falloff to light sources

            lightSource.light.transform.localScale = Vector3.one;
          }
        }
      }

      //occlude sources in the case it is a proxy
      if (isProxy)
      {
        // Proxy groups create no lights, but their single element still lowers each source's
        // intensityOnCamera.
        foreach (var source in lightSources)
        {
          float occlusionIntensity = Mathf.Clamp01(1f - elements[0].CalculateLightOcclusionIntensity(source.element.viewPosition));
          if (source.intensityOnCamera > occlusionIntensity)
            source.intensityOnCamera = occlusionIntensity;
        }
      }
    }

    private LightSource FindOrCreateLightSourceByElement(Element element)
    {
      var item = FindLightSourceByElement(element);
      if (item == null)
        item = AddLightSouce();
      item.element = element;
      return item;
    }

    public LightSource FindLightSourceByElement(Element element)
    {
      foreach (var i in lightSources)
      {
        // Matched by id rather than by reference. Pooled sources have a null element and are
        // skipped.
        if (i.element != null && i.element.id == element.id)
          return i;
      }
      return null;
    }

    /// <summary>
    /// A pooled instance comes back with element null, zero intensities and checkActive false, as
    /// FinalizeLights left it.
    /// </summary>
    private LightSource AddLightSouce()
    {
      LightSource item = null;
      if (lightSourcesPool.Count > 0)
        item = lightSourcesPool.Pop();
      else
        item = new LightSource();
      lightSources.Add(item);
      return item;
    }
  }
}
