/*
 * Represents one body in the simulation as a Unity component driven by a Calc component, which
 * supplies its position, rotation and radius for a Julian date. AttachToView refreshes that state
 * when the date is allowed and decides whether the body may attach, given its maximum view
 * distance. It then picks a DisplayType, and FinalizeView uses it to place and scale the model
 * and/or particle in view-group space and to score pointer hits. Names and type names come from I2
 * LocalizationManager keys built from the type and id, falling back to the id. Geometry helpers
 * treat the planet model's local space as a unit sphere to find horizon edges, ground points,
 * point hiding and light occlusion.
 */
using UnityEngine;
using I2.Loc;
using System;
using System.Collections.Generic;

using SpectralClass = DrariFen.Stars.SpectralClass;

namespace DrariFen
{

/// <summary>
/// A Calc is required because the calc property fetches it with GetComponent, and SwitchCalc swaps
/// it for another Calc subclass.
/// </summary>
[RequireComponent(typeof(Calc))]
public class Body : Element {

  public enum BodyType { Planet, Moon, Dwarf, Star, Comet, Spacecraft, Other };
  /// <summary>
  /// The type selects localization keys, whether the body is a light source or uses light, how its
  /// maximum view distance is derived, and which particle prefab is used.
  /// </summary>
  public BodyType type;
  /// <summary>
  /// The radius that _visibleRadius was last built from; visibleRadius recomputes only when _radius
  /// no longer equals it.
  /// </summary>
  MDist _visibleRadiusDerivedFrom = new MDist();
  MDist _visibleRadius = new MDist();

  public enum DisplayType { None, Particle, Model, ModelAndParticle };
  /// <summary>
  /// Set by AttachToView and read by FinalizeView, useLight, the light occlusion and edge tests, so
  /// before the first attach it holds the enum default, None.
  /// </summary>
  DisplayType _displayType;
  public DisplayType displayType { get { return _displayType; } }

  public bool enableDisplay = true;
  public bool enableModel = true;
  public bool enableParticle = true;
  public bool enableLightOcclusion = true;
  
  /// <summary>
  /// Filled lazily by the calc property and replaced by SwitchCalc.
  /// </summary>
  Calc _calc;
  public Model model;
  public ModelPlanet modelPlanet;
  public ModelComet modelComet;
  /// <summary>
  /// Created on first use in FinalizeView as a child of this transform, then only shown or hidden.
  /// </summary>
  ModelParticle particle;
  /// <summary>
  /// Either created by InitPathLine or handed in from outside; ClearAndReturnPathLine detaches it
  /// without destroying it.
  /// </summary>
  [NonSerialized] public PathLine pathLine;

  // absolute magnitude (used to brighten star sprites)
  [NonSerialized] public float absMag = float.NaN;

  // pathline
  public bool enablePathLine = true;

  // localized name
  string localizedName = "";
  /// <summary>
  /// GetLocalizedName rebuilds the cached name whenever the current language code differs from this
  /// value; ClearLocalizedName resets both fields.
  /// </summary>
  string localizedLang = "";

  #region Structure Based Parameters

  /// <summary>
  /// Returns itself, so code holding a plain Element can reach the Body through this property.
  /// </summary>
  public override Body body { get { return this; } }

  public override bool isLightSource { get { return type == BodyType.Star; } }
  /// <summary>
  /// Reads model.transform, so model must be assigned before this is used.
  /// </summary>
  public override Transform viewTransform { get { return model.transform; } }

  // visible radius - (_visibleRadius considers atmosphere and rings)
  public override MDist visibleRadius {
    // The space is copied from _radius unchanged and only the size is enlarged. Example: radius
    // size 1, ring OuterRadius 2.5, atmosphere OuterRadius 1.1 gives max(1, 2.5) = 2.5, then
    // max(2.5, 1.1) = 2.5.
    get {
      if (_visibleRadiusDerivedFrom != _radius) {
        _visibleRadiusDerivedFrom.CopyFrom(_radius);
        _visibleRadius.CopyFrom(_radius);

        if (modelPlanet != null)
        {
          var ring = modelPlanet.GetRing();
          var atmosphere = modelPlanet.GetAtmosphere();
          // Captured before either adjustment, so the ring and atmosphere factors both scale the
          // bare radius rather than each other's result.
          float size = _visibleRadius.size;
          if (ring != null)
          {
            _visibleRadius.size = Mathf.Max(_visibleRadius.size, size * ring.OuterRadius);
          }
          if (atmosphere != null)
          {
            _visibleRadius.size = Mathf.Max(_visibleRadius.size, size * atmosphere.OuterRadius);
          }
        }
      }
      return _visibleRadius;
    }
  }

  public override bool useLight {
    // Recomputed on every read and stored in _useLight: true only for a planet, moon, dwarf or
    // spacecraft whose display includes the model.
    get {
      _useLight = 
        ((type == BodyType.Planet || type == BodyType.Moon || type == BodyType.Dwarf || type == BodyType.Spacecraft)
        && (_displayType == DisplayType.Model || _displayType == DisplayType.ModelAndParticle));
      return _useLight;
    }
  }

  public Calc calc {
    get {
      if (_calc == null) {
        _calc = GetComponent<Calc>();
      }
      return _calc;
    }
  }

  /// <summary>
  /// The new component is added before the old one is destroyed, so the object always has a Calc in
  /// between. DestroyImmediate removes the old one at once, so later GetComponent&lt;Calc&gt; calls
  /// find only the new one.
  /// </summary>
  public Calc SwitchCalc<T>() where T: Calc {
    {
      var og = gameObject.GetComponent<Calc>();
      var newCalc = gameObject.AddComponent<T>() as Calc;
      newCalc.CopyFrom(og);
      GameObject.DestroyImmediate(og);
      _calc = newCalc;
    }
    // A NaN jd means no date was ever set; otherwise the new Calc recomputes its state for the
    // same date the old one held.
    if (!double.IsNaN(_calc.jd)) _calc.SetJD(_calc.jd);
    return _calc;
  }

  public void ClearLocalizedName() {
    localizedName = "";
    localizedLang = "";
  }
  /// <summary>
  /// Sources are tried in order: the key element group's child name, then the translation key from
  /// GetLocalizedPath, then the id. An empty result also falls back to the id. Example: a Moon with
  /// id "phobos" whose parent body has id "mars" is looked up under
  /// "objects/list/planets/mars/phobos".
  /// </summary>
  public string GetLocalizedName() {
    if (localizedLang != LocalizationManager.CurrentLanguageCode) {
      localizedLang = LocalizationManager.CurrentLanguageCode;
      if (keyElementGroup != null)
      {
        localizedName = keyElementGroup.GetKeyChildName(keyElementKey);
      }
      else if (!string.IsNullOrEmpty(GetLocalizedPath(this)))
      {
        localizedName = LocalizationManager.GetTranslation(GetLocalizedPath(this), true, 0, true, false, null, null, true);
      }
      else
      {
        localizedName = id;
      }
      if (string.IsNullOrEmpty(localizedName)) {
        localizedName = id;
      }
    }
    return localizedName;
  }

  public string GetLocalizedTypeName()
  {
    return GetLocalizedTypeName(this);
  }
  
  /// <summary>
  /// Prefers the full spacecraft name unless preferredAbbr is set, falls back to the other form,
  /// and returns the id when neither key has a translation.
  /// </summary>
  public string GetSpacecraftLocalizedName(bool preferredAbbr = false)
  {
    string LocalizedName = GetSpacecraftLocalizedPath(this, preferredAbbr);
    if (string.IsNullOrEmpty(LocalizedName))
    {
      return id;
    }
    return LocalizationManager.GetTranslation(LocalizedName, true, 0, true, false, null, null, true);
  }

  /// <summary>
  /// Stars return null here because their names come from the key element group in
  /// GetLocalizedName. Other also returns null, so such bodies show their id.
  /// </summary>
  static string GetLocalizedPath(Body body) {
    switch(body.type) {
    case BodyType.Planet: return "objects/list/planets/" + body.id;
    case BodyType.Dwarf: return "objects/list/dwarfPlanets/" + body.id;
    case BodyType.Comet: return "objects/list/comets/" + body.id;
    case BodyType.Moon:
      // Moon keys nest under the parent body's id, so parentTarget must resolve to a Body.
      return "objects/list/planets/" + body.parentTarget.GetBody().id + "/" + body.id;
    case BodyType.Star: return null; // has keyelementgroup
    case BodyType.Spacecraft: return GetSpacecraftLocalizedPath(body, true);
    case BodyType.Other: return null;
    default:
      Debug.LogError("localized path not found for body");
      return null;
    }
  }

  /// <summary>
  /// Returns null for non-spacecraft, and also when neither the preferred nor the other form has a
  /// translation.
  /// </summary>
  static string GetSpacecraftLocalizedPath(Body spacecraft, bool preferredAbbr = false) {
    string path = preferredAbbr ? GetSpacecraftLocalizedPathAbbr(spacecraft) : GetSpacecraftLocalizedPathFull(spacecraft);
    if (path == null) path = !preferredAbbr ? GetSpacecraftLocalizedPathAbbr(spacecraft) : GetSpacecraftLocalizedPathFull(spacecraft);
    return path;
  }

  /// <summary>
  /// The path is returned only if TryGetTranslation finds it, which lets callers fall back instead
  /// of showing a missing key.
  /// </summary>
  static string GetSpacecraftLocalizedPathAbbr(Body spacecraft) {
    if (spacecraft.type != BodyType.Spacecraft) return null;
    string val;
    string path = "objects/list/spacecrafts/"+spacecraft.id+"_abbr";
    if (LocalizationManager.TryGetTranslation(path, out val)) return path;
    return null;
  }

  static string GetSpacecraftLocalizedPathFull(Body spacecraft) {
    if (spacecraft.type != BodyType.Spacecraft) return null;
    string val;
    string path = "objects/list/spacecrafts/"+spacecraft.id;
    if (LocalizationManager.TryGetTranslation(path, out val)) return path;
    return null;
  }

  /// <summary>
  /// Falls back to the id when the type has no key or its translation is empty.
  /// </summary>
  public static string GetLocalizedTypeName(Body body) {
    string path = GetLocalizedTypePath(body);
    if (!string.IsNullOrEmpty(path)) {
      string result = LocalizationManager.GetTranslation(path, true, 0, true, false, null, null, true);
      if (!string.IsNullOrEmpty(result)) {
        return result;
      }
    }
    return body.id;
  }

  /// <summary>
  /// Uses the finer planet classification from GetLocalizedTypePathAlt. The sun gets "" as its
  /// path, so the translation is skipped and the spectral-class yellow dwarf name is returned
  /// instead.
  /// </summary>
  public static string GetLocalizedTypeNameAlt(Body body) {
    string path = GetLocalizedTypePathAlt(body);
    if (!string.IsNullOrEmpty(path)) {
      string result = LocalizationManager.GetTranslation(path);
      if (!string.IsNullOrEmpty(result)) {
        return result;
      }
    }
    if (body.id == "sun")
      return SpectralClass.GetStarTypeName(SpectralClass.StarBaseType.Dwarf, SpectralClass.StarColorType.Yellow);
    return body.id;
  }

  static string GetLocalizedTypePath(Body body) {
    switch(body.type) {
    case BodyType.Planet:
      return "objects/types/planet";
    case BodyType.Star:
      return "objects/types/star";
    case BodyType.Moon:
      // Unlike GetLocalizedPath, the moon key here uses the parent element's id with a "_moonName"
      // suffix, so it works even when the parent is not a Body.
      return "objects/list/planets/"+body.parentTarget.GetElement().id+"_moonName";
    case BodyType.Dwarf:
      return "objects/types/dwarfPlanet";
    case BodyType.Comet:
      return "objects/types/comet";
    case BodyType.Spacecraft:
      return "objects/types/spacecraft";
    default:
      return null;
    }
  }

  static string GetLocalizedTypePathAlt(Body body) {
    switch(body.type) {
    // Only the eight named ids get a subtype key; any other planet id gets the generic planet key.
    case BodyType.Planet:
      if (body.id == "mercury" || body.id == "venus" || body.id == "earth" || body.id == "mars")
        return "objects/types/planetTypes/terrestrialPlanet";
      else if (body.id == "jupiter" || body.id == "saturn")
        return "objects/types/planetTypes/gasGiant";
      else if (body.id == "uranus" || body.id == "neptune")
        return "objects/types/planetTypes/iceGiant";
      else
        return "objects/types/planet";
    case BodyType.Star:
      if (body.id == "sun") return "";
      else return GetLocalizedTypePath(body);
    case BodyType.Moon:
    case BodyType.Dwarf:
    case BodyType.Comet:
    case BodyType.Spacecraft:
      return GetLocalizedTypePath(body);
    default:
      return null;
    }
  }

  #endregion

  #region ICalculate & IViewElement Implements

  /// <summary>
  /// Chooses a reference distance per body type and turns its size into a distance with
  /// View.Camera.SphereDistance. The result is then raised to at least Element's radius-based
  /// maximum and normalized.
  /// </summary>
  public static void CalculateViewDistanceMax(Body body, ref MDist viewDistanceMax) {

    switch (body.type)
    {
      // A star whose parent element is a Body uses its own distance from that parent. A star in a
      // key element group asks the group. Any other star uses its radius.
      case BodyType.Star:
        bool found = false;
        if (body.parentTarget.GetTypeValue() == Target.Type.Element)
        {
          if (body.parentTarget.GetElement().body != null)
          {
            viewDistanceMax.space = body.position.space;
            viewDistanceMax.size = View.Camera.SphereDistance(body.position.size, 0.001f);
            found = true;
          }
          else if (body.keyElementGroup != null)
          {
            body.keyElementGroup.GetKeyChildViewDistanceMax(body.keyElementKey, ref viewDistanceMax);
            found = true;
          }
        }
        if (!found)
        {
          viewDistanceMax.space = body.radius.space;
          viewDistanceMax.size = View.Camera.SphereDistance(body.radius.size, 0.01f);
        }
        break;
      case BodyType.Planet:
      case BodyType.Moon:
      case BodyType.Dwarf:
      case BodyType.Comet:
      case BodyType.Spacecraft:
      case BodyType.Other:
        // Orbiting types prefer the elliptic semi-major axis, then the parabolic position at the
        // earliest available date, then the furthest ephemeris distance, and only then fall back
        // to position and radius.
        if (body.calc.elliptic != null)
        {
          if ( Mathf.Approximately(body.calc.elliptic.smAxis.size, 0.0f) )
            Debug.LogError("Cannot Find View Distance Max - No SM Axis found for ID["+body.id+"]");
          
          viewDistanceMax.space = body.calc.elliptic.smAxis.space;
          viewDistanceMax.size = View.Camera.SphereDistance(body.calc.elliptic.smAxis.size, 0.1f);
        }
        else if (body.calc.parabolic != null)
        {
          if (Mathf.Approximately(body.calc.parabolic.jd_available_min, float.MinValue))
            Debug.LogError("Cannot Find View Distance Max - Min Available JD Not Updated for ID["+body.id+"]");
          
          // Writes into the static tempSpace, so the parabolic result is valid only until the next
          // user of that scratch value.
          body.calc.parabolic.CalcJDPosition(body.calc.parabolic.jd_available_min, tempSpace);
          viewDistanceMax.space = tempSpace.space;
          viewDistanceMax.size = View.Camera.SphereDistance(tempSpace.size, 0.01f);
        }
        else if (body.calc.ephemeris != null)
        {
          viewDistanceMax.CopyFrom(body.calc.ephemeris.furthestDist);
          viewDistanceMax.size = View.Camera.SphereDistance(viewDistanceMax.size, 0.1f);
        }
        else
        {
          // Both values are compared in the larger of their two spaces. Example: position 50 and
          // radius 2 gives 50 > 20, so the position is used; position 15 and radius 2 gives 15 <=
          // 20, so the radius is used.
          int maxSpace = body.position > body.radius ? body.position.space : body.radius.space;
          if (body.position.GetSize(maxSpace) > body.radius.GetSize(maxSpace) * 10)
          {
            viewDistanceMax.space = body.position.space;
            viewDistanceMax.size = View.Camera.SphereDistance(body.position.size, 0.1f);
          }
          else
          {
            viewDistanceMax.space = body.radius.space;
            viewDistanceMax.size = View.Camera.SphereDistance(body.radius.size, 0.01f);
          }
        }
        break;
    }

    // Keeps the result from ever being smaller than the distance Element derives from the radius
    // alone.
    Element.CalculateViewDistanceMax(body.radius, ref tempDist);
    if (viewDistanceMax < tempDist)
    {
      viewDistanceMax.CopyFrom(tempDist);
    }
    viewDistanceMax.NormalizeSpace();
  }

  // tempSpace & tempDist
  static MDist tempDist = new MDist();
  /// <summary>
  /// Scratch values shared by every Body and by all calls that use them, so each use overwrites the
  /// previous contents.
  /// </summary>
  static MSpace tempSpace = new MSpace();

  public override void UpdateViewDistanceMax() {
    // Writes straight into the cached _viewDistanceMax field that AttachToView later compares
    // against.
    CalculateViewDistanceMax(this, ref _viewDistanceMax);
  }

  /// <summary>
  /// Beyond the base rule, the body stays in near/far handling while SphereScreenSizePer for its
  /// radius at its view distance exceeds 0.01.
  /// </summary>
  protected override bool UpdateViewNearFar(View view) {
    if (base.UpdateViewNearFar(view))
      return true;

    // too small -> optimization - Body may become too small and shouldn't be displayed any further
    if (view.camera.SphereScreenSizePer(viewPosition.size, radius.GetSize(viewPosition.space)) > 0.01f)
      return true;

    return false;
  }

  /// <summary>
  /// A NaN date changes nothing. The calc is advanced only when the date differs and is allowed.
  /// Otherwise the previous position, rotation and radius stay in place, and the base update still
  /// runs.
  /// </summary>
  public override void UpdatePositionRotationAndRadius(double jd) {

    if (double.IsNaN(jd)) return;

    if (calc != null) {
      if (calc.jd != jd) {
        if (IsJDAllowed(jd))
        {
          calc.SetJD(jd);

          // Following allow alteration and simulation of trajectory and rotation, but also can cause a discrepancy between
          // displayed calculated position/rotation and position used as parent pivot, if you use the code in nonstandard way
          _position.CopyFrom(calc.position);
          _rotation = calc.rotation;
          _radius.CopyFrom(calc.radius);
        }
      }
    }
    
    base.UpdatePositionRotationAndRadius(jd);
  }

  #endregion

  #region IViewable Implementation

  /// <summary>
  /// A path line is only wanted when it is enabled, the element is enabled and the calc has an
  /// elliptic, parabolic or ephemeris source. Otherwise an existing path line is disabled but kept.
  /// </summary>
  public override void BeforeAttachToViewIncludingChilds(View view) {
    if (enablePathLine && enableElement && (calc.elliptic != null || calc.parabolic != null || calc.ephemeris != null)) {
      InitPathLine();
      pathLine.enableElement = true;
    } else if (pathLine != null) {
      pathLine.enableElement = false;
    }

    base.BeforeAttachToViewIncludingChilds(view);
  }

  /// <summary>
  /// Returns without change when a path line already exists. Otherwise it uses the supplied one, or
  /// instantiates the prefab beside this body under the same parent, and starts it inactive and
  /// parented to this body's parent target.
  /// </summary>
  public void InitPathLine(PathLine _pathLine = null) {

    if (pathLine != null) {
      if (_pathLine != null) {
          Debug.LogError("calling InitPathLine() with external pathLine, while body already has a pathLine");
      }
      return;
    }

    pathLine = _pathLine;
    if (pathLine == null) {      
      pathLine = Instantiate(Prefabs.A.pathLine, transform.parent);
    }
    pathLine.gameObject.SetActive(false);
    pathLine.name = name + "_PathLine";
    pathLine.id = id + "_pathLine";
    pathLine.Init(this, view);
    pathLine.SetParent(parentTarget);
  }

  /// <summary>
  /// Clears and deactivates the path line and hands it back, so a caller can later pass it to
  /// InitPathLine on another body.
  /// </summary>
  public PathLine ClearAndReturnPathLine() {
    if (pathLine == null) return null;
    pathLine.Clear();
    pathLine.ClearParent();
    pathLine.gameObject.SetActive(false);
    var returnPathLine = pathLine; // do not destroy it
    pathLine = null;
    return returnPathLine;
  }

  public bool IsJDAllowed(double jd) {
    return calc.IsJDAllowed(jd);
  }

  /// <summary>
  /// Attachment is refused when the view's date is outside the calc's range. It is also refused
  /// when attaching from the parent and the parent's view position is beyond viewDistanceMax. The
  /// base class performs the attach, and the display type is chosen only if a view was actually
  /// set.
  /// </summary>
  public override void AttachToView(
    ref List<Element> __elements, ref List<Element> __lightSources,
      View __view, Target __from, 
      MSpace __fromViewPosition, Quaternion __fromViewRotation,
      MSpace __fromPosition, Quaternion __addRotation,
      bool __attachAllowed, Action<View> __callOnViewPositionAndRotationReady = null) {
    
    if (!IsJDAllowed(__view.engine.date.jd))
    {
      __attachAllowed = false;
      if (__from == null)
      {
        // Body is the focus of a view target, but the view JD is outside the Body's allowed date range
        Debug.LogError("Error - Body Which is Focus of ViewTarget has Invalid JD");
      }
    }
    
    // A viewDistanceMax of zero skips the distance check. The position is refreshed first, when a
    // listener exists, so the comparison uses the current date.
    if (__from == parentTarget && viewDistanceMax.size != 0)
    {
      if (onUpdatePositionRotationAndRadius != null)
      {
        UpdatePositionRotationAndRadius(__view.engine.date.jd);
      }
      if (parentTarget.GetElementOrCreatedGroupKeyElement().viewPosition > viewDistanceMax)
      {
        __attachAllowed = false;
      }
    }
    
    base.AttachToView(ref __elements, ref __lightSources, __view, __from, __fromViewPosition, __fromViewRotation, __fromPosition, __addRotation, __attachAllowed, __callOnViewPositionAndRotationReady);
    // A null view means the base class did not attach this body, so no display is chosen.
    if (view == null) return;

    if (model != null) {
      // SetMSpace runs before the visibility test below reads screenObject.visible.
      model.screenObject.SetMSpace(view.camera.fov, radius, viewPosition);
    }

    // Result table: enableDisplay off gives None; a visible, enabled model gives ModelAndParticle
    // or Model depending on enableParticle; otherwise enableParticle alone gives Particle;
    // anything else leaves None.
    _displayType = DisplayType.None;
    if (enableDisplay) {
      if (model != null && model.screenObject.visible && enableModel) {
        _displayType = enableParticle ? DisplayType.ModelAndParticle : DisplayType.Model;
      } else if (enableParticle) {
        _displayType = DisplayType.Particle;
      }
    }
  }

  /// <summary>
  /// With a date given, a date outside the calc's range returns false; otherwise the body is moved
  /// to that date before the base search runs.
  /// </summary>
  public override bool FindRelativePositionAndRotationOfElement(Target __target, ref MSpace __position, ref Quaternion __rotation, Target __from = null, double __jd = double.NaN) {
    if (!double.IsNaN(__jd)) {
      if (!calc.IsJDAllowed(__jd))
        return false;
      UpdatePositionRotationAndRadius(__jd);
    }
    return base.FindRelativePositionAndRotationOfElement(__target, ref __position, ref __rotation, __from, __jd);
  }

  /// <summary>
  /// The model and particle are placed at the negated view position in the view group's space.
  /// Example for the model scale: radius 3 in group space with originalTransformRadius 1.5 gives
  /// _transformScale 2, which is then multiplied per axis by calc.radiusScale.
  /// </summary>
  public override void FinalizeView() {
    gameObject.layer = viewGroup.layer;
    _transformPosition = -viewPosition.GetVector(viewGroup.space);

    if (_displayType == DisplayType.Model || _displayType == DisplayType.ModelAndParticle) {
      model.transform.localPosition = _transformPosition;
      _transformScale = radius.GetSize(viewGroup.space) * (1f / originalTransformRadius);
      model.transform.localRotation = viewRotation;
      model.transform.localScale = calc.radiusScale * _transformScale;
      model.SetLayer(viewGroup.layer);
      model.gameObject.SetActive(true);
      if (modelComet != null) {
        modelComet.cometBody = this;
        // Links the comet model back to this body and clears its own particle flag.
        modelComet.enableParticle = false;
      }
      model.FinalizeOnViewGroupsReady(viewGroup);
    } else {
      if (model != null)
        model.gameObject.SetActive(false);
    }

    if (_displayType == DisplayType.Particle || _displayType == DisplayType.ModelAndParticle) {
      // The particle is placed only when the view position is not exactly zero; otherwise it is
      // hidden.
      if (_viewPosition.vector.x != 0f || viewPosition.vector.y != 0f || viewPosition.vector.z != 0f) {
        if (particle == null) {
          ModelParticle prefab = Prefabs.A.particle;
          if (type == BodyType.Comet)
            prefab = Prefabs.A.particleComet;
          particle = Instantiate(prefab, transform);
          particle.name = "Particle";
        }
        // A known absolute magnitude switches the particle to the Grid4x4 texture.
        if (!float.IsNaN(absMag)) {
          particle.magnitude.absMag = absMag;
          particle.textureType = ModelParticle.TextureType.Grid4x4;
        }

        particle.scale = 1f;

        // A catalogued star blends its own magnitude into the catalog magnitude over the last 0.5
        // log units before the stars clip distance. Example: a clip log size of 10 starts the
        // blend at 9.5; a view log size of 9.75 gives t = 0.5, halfway between the two.
        if (type == BodyType.Star && keyElementGroup is Stars.StarsGroup && keyElementKey != -1) {
          var starsGroup = keyElementGroup as Stars.StarsGroup;
          float starAbsMag = starsGroup.stars.data.starAbsMags[keyElementKey];
          if (absMag != starAbsMag && !float.IsNaN(absMag) && !float.IsNaN(starAbsMag)) {
            float logClipDistanceMaxDist = Stars.StarsControl.ClipDistanceSpaceZ.GetLogSize();
            float blendLogDist = (logClipDistanceMaxDist - 0.5f);
            float t = Mathf.Clamp01((viewPosition.GetLogSize() - blendLogDist) / (logClipDistanceMaxDist - blendLogDist));
            particle.magnitude.absMag = Mathf.Lerp(absMag, starAbsMag, t);
          } else if (!float.IsNaN(absMag)) {
            particle.magnitude.absMag = absMag;
          } else if (!float.IsNaN(starAbsMag)) {
            particle.magnitude.absMag = starAbsMag;
          }

          particle.scale = starsGroup.stars.particleScale;
        }
        particle.transform.localPosition = _transformPosition;
        particle.transform.rotation = viewGroup.camera.transform.rotation;
        particle.gameObject.layer = viewGroup.layer;
        particle.gameObject.SetActive(true);

        // Bodies outside a key group fade the particle over the last 0.5 log units before
        // viewDistanceMax. Example: a max log size of 6 and a position log size of 5.8 give (5.8 -
        // 5.5) / 0.5 = 0.6, so t = 0.4 and the scale drops to 40 percent.
        if (viewDistanceMax.size > 0f && keyElementGroup == null) {
          var logViewDistanceMax = viewDistanceMax.GetLogSize();
          var blendLogDist = (logViewDistanceMax - 0.5f);
          var logPosition = viewPosition.GetLogSize();
          var t = 1f - Mathf.Clamp01((logPosition - blendLogDist) / (logViewDistanceMax - blendLogDist));
          particle.scale *= t;
        }

        if (type == BodyType.Star) {
          particle.magnitude.FinalizeTransform(view, viewPosition, viewGroup.space);
        } else {
          particle.FinalizeTransform(view);
        }
      } else {
        if (particle != null)
          particle.gameObject.SetActive(false);

      }
    } else {
      if (particle != null)
        particle.gameObject.SetActive(false);
    }

    // Scores a pointer hit between 0 and 1. A pointer inside the planet's screen disk scores 1.
    // Outside it, the score falls linearly to 0 at hitScreenPercent of the screen height. Example:
    // hitScreenPercent 0.05 and a distance of 0.02 give 0.6. A model-only body without modelPlanet
    // never scores.
    if (view.pointerEvents.listeningElements) {
      if (CheckOnScreen(view, viewPosition, radius)) {
        Vector2 point = view.pointerEvents.position;
        Vector3 ray = view.pointerEvents.positionRay;
        float perc = 0f;
        Vector2 center = viewGroup.camera.WorldToScreenPoint(_transformPosition);
        if (modelPlanet != null && (_displayType == DisplayType.Model || _displayType == DisplayType.ModelAndParticle)) {

                Vector3 pointOnEdge;
                // The disk edge is the tangent point nearest the pointer ray, projected to the
                // screen, so the center-to-edge distance is measured in the pointer's direction.
                if (GetNearestPointOnEdgeFromRay(ray, out pointOnEdge)) {
                  Vector2 pointOnScreenEdge = viewGroup.camera.WorldToScreenPoint(pointOnEdge);
                  if (Vector3.Distance(center, point) < Vector3.Distance(center, pointOnScreenEdge)) {
                    perc = 1f;
                  } else {
                    float dist = Vector3.Distance(point, pointOnScreenEdge) / Screen.height;
                    if (dist <= view.hitScreenPercent) {
                      perc = 1f -  dist / view.hitScreenPercent;
                    }
                  }
                }
        }
        else if (_displayType == DisplayType.Particle || _displayType == DisplayType.ModelAndParticle) {
          float dist = Vector3.Distance(center, point) / Screen.height;
          if (dist <= view.hitScreenPercent) {
            perc = 1f - dist / view.hitScreenPercent;
          }
        }

        if (perc > 0f) view.pointerEvents.ProcessElementHit(this, perc);

      }
    }

    // Runs at the end of every FinalizeView, whatever the display type.
    FinalizeView_ExternalBundles();
  }

#endregion
  
  #region Simulation View Calculations

  /// <summary>
  /// Scales the radius by how far the unit direction toward the view target reaches after per-axis
  /// radiusScale. Example: radiusScale (1, 0.9, 1) with the target straight along local y gives a
  /// factor of 0.9.
  /// </summary>
  public void CalculateViewRadiusFromViewTarget(View.Target viewTarget, out float radiusSize, out int radiusSpace) {
    Vector3 position;
    int positionSpace;
    Quaternion rotation;
    View.Target.FindElementViewPositonAndRotation(viewTarget, selfTarget, out position, out positionSpace, out rotation);

    Vector3 vectorFromViewTargetByOwnRotation = Quaternion.Inverse(rotation) * -position.normalized;
    Vector3 vectorFromViewTargetForScaledEllipsoid = 
      new Vector3(vectorFromViewTargetByOwnRotation.x * calc.radiusScale.x, vectorFromViewTargetByOwnRotation.y * calc.radiusScale.y, vectorFromViewTargetByOwnRotation.z * calc.radiusScale.z);
    float radiusCorrectionScale = vectorFromViewTargetForScaledEllipsoid.magnitude / vectorFromViewTargetByOwnRotation.magnitude;
    
    radiusSize = radius.size * radiusCorrectionScale;
    radiusSpace = radius.space;
  }
  
  /// <summary>
  /// Returns the center distance minus the radius, corrected by radiusScale along the viewing
  /// direction. If the distance's normalized space and the radius's differ by three or more, the
  /// bare center distance is returned.
  /// </summary>
  public void CalculateViewDistanceFromRadius(View.Target viewTarget, out float distanceSize, out int distanceSpace) {
    Vector3 position;
    int positionSpace;
    Quaternion rotation;
    View.Target.FindElementViewPositonAndRotation(viewTarget, selfTarget, out position, out positionSpace, out rotation);
    
    Metrics.NormalizeSpace(ref position, ref positionSpace);

    distanceSize = position.magnitude;
    distanceSpace = positionSpace;
    
    if (Math.Abs(distanceSpace - radius.GetNormalizedSpace()) >= 3) return;
    
    Vector3 vectorFromViewTargetByOwnRotation = Quaternion.Inverse(rotation) * -position.normalized;
    Vector3 vectorFromViewTargetForScaledEllipsoid = 
      new Vector3(vectorFromViewTargetByOwnRotation.x * calc.radiusScale.x, vectorFromViewTargetByOwnRotation.y * calc.radiusScale.y, vectorFromViewTargetByOwnRotation.z * calc.radiusScale.z);
    float radiusCorrectionScale = vectorFromViewTargetForScaledEllipsoid.magnitude / vectorFromViewTargetByOwnRotation.magnitude;
    
    distanceSize -= radius.GetSize(distanceSpace) * radiusCorrectionScale;
  }

  public void CalculateViewDistanceFromRadius(View.Target viewTarget, ref MDist distance) {
    float size;
    int space;
    CalculateViewDistanceFromRadius(viewTarget, out size, out space);
    distance.size = size;
    distance.space = space;
  }

  /// <summary>
  /// Converts the result into the requested space with Metrics.ConvertSize.
  /// </summary>
  public float CalculateViewDistanceFromRadius(View.Target viewTarget, int space) {
    float size;
    int viewSpace;
    CalculateViewDistanceFromRadius(viewTarget, out size, out viewSpace);
    return Metrics.ConvertSize(size, viewSpace, space);
  }

  /// <summary>
  /// Returns 0 when disabled, for non-planets, when the model is not shown, when the body is
  /// farther than the light, or when it is too small on screen. Between 0.005 and 0.02 of the
  /// screen it ramps in: 0.0125 gives (0.0125 - 0.005) / 0.015 = 0.5.
  /// </summary>
  public override float CalculateLightOcclusionIntensity(MSpace lightViewPosition) {
    if (!enableLightOcclusion) return 0.0f;

    // is not a planet
    if (modelPlanet == null) return 0.0f;
    // is not visble
    if (_displayType != DisplayType.Model && _displayType != DisplayType.ModelAndParticle) return 0.0f;

    // is behind
    if (viewPosition > lightViewPosition) return 0.0f;
    
    // too small
    var lodPercent = View.Camera.SphereScreenSizePer(viewPosition.size, radius.GetSize(viewPosition.space), view != null ? view.camera.fov : 60f);
    var fadeOutLODPercent = 0.005f;
    var fadeInLODPercent = fadeOutLODPercent * 4f;
    if (lodPercent < fadeOutLODPercent) return 0.0f;
    float lodIntensity = lodPercent < fadeInLODPercent ? Mathf.Clamp01((lodPercent - fadeOutLODPercent) / (fadeInLODPercent - fadeOutLODPercent)) : 1.0f;
    

    // In the planet model's local space the surface is taken as radius 1, and the world origin,
    // which is the viewpoint since bodies sit at their negated view position, maps to vectorSelf.
    Matrix4x4 matrixAtmo = modelPlanet.transform.worldToLocalMatrix;
    Vector3 vectorSelf = matrixAtmo.MultiplyPoint(Vector3.zero);
    float distSelf = vectorSelf.magnitude;
    // A viewpoint inside the unit sphere is fully occluded and returns 1, while one within 0.001
    // of the surface is snapped onto it so the asin below stays defined.
    if (distSelf < 1f) {
      if (distSelf > 0.999f) {
        distSelf = 1f;
      }
      else return 1f;
    }

    Vector3 vectorLight = -lightViewPosition.vector.normalized;
    Vector3 vectorLightLocal = matrixAtmo.MultiplyPoint(modelPlanet.transform.position + vectorLight);

    // Angle of the horizon below the center direction. Example: distSelf 2 gives asin(0.5) = 30
    // degrees.
    float horizonStart = Mathf.Asin(1f / distSelf) * Mathf.Rad2Deg;
    float angle = Vector3.Angle(-vectorSelf, vectorLightLocal) - horizonStart;

    float scatteringAngle = 1f;
    float scatteringAngleOffset = -0.35f;

    float relativeDist = distSelf - 1f;
    var flatLand = 0.1f;
    SgtAtmosphere atmosphere = modelPlanet.GetAtmosphere();
    // With ground scattering near the surface, the ramp widens and shifts. t = (1 - relativeDist /
    // 0.1) squared, so a relativeDist of 0.05 gives 0.25.
    if (atmosphere != null && atmosphere.GroundScattering && relativeDist < flatLand) {
      float t = 1f - relativeDist / flatLand;
      t *= t;

        scatteringAngle = Mathf.Lerp(scatteringAngle, 20f, t);
        scatteringAngleOffset = Mathf.Lerp(scatteringAngleOffset, -10f, t);
    }
    

    // With the defaults the light's angle past the horizon maps to intensity 0 at -0.35 degrees or
    // less and 1 at 0.65 degrees or more. The result is the complement of intensity, scaled by the
    // screen-size fade.
    float intensity = Mathf.Clamp01((angle - scatteringAngleOffset) / scatteringAngle);

    return (1.0f - intensity) * lodIntensity;
  }

  /// <summary>
  /// Works in the model's local space, where the planet is a unit sphere. At distance d the horizon
  /// circle's center lies 1/d from the planet center and its radius is sqrt(d²-1)/d. Example: d = 2
  /// gives 0.5 and about 0.866. The ray is intersected with the horizon plane and pushed out onto
  /// that circle.
  /// </summary>
  public bool GetNearestPointOnEdgeFromRay(Vector3 ray, out Vector3 pointOnEdge) {
    pointOnEdge = Vector3.zero;

    // is not a planet
    if (modelPlanet == null) return false;
    // is not visble
    if (_displayType != DisplayType.Model && _displayType != DisplayType.ModelAndParticle) return false;

    Matrix4x4 matrixAtmo = modelPlanet.transform.worldToLocalMatrix;
    Vector3 objectPos = matrixAtmo.MultiplyPoint(Vector3.zero);
    Vector3 direction = matrixAtmo.MultiplyPoint(modelPlanet.transform.position + ray).normalized;
    float distance = objectPos.magnitude;

    // too close, cannot calculate
    if (distance <= 1.005f) return false;

    float oppositeSide = Mathf.Sqrt(distance * distance - 1f  );
    float distanceToOpposite = oppositeSide*oppositeSide/distance;
    Vector3 pointInDepth = objectPos - objectPos.normalized * distanceToOpposite;
    float distanceFromInDepthToInit = Vector3.Dot(pointInDepth - objectPos, objectPos);
    float directionDotObject = Vector3.Dot(direction, objectPos);
    if (directionDotObject == 0f) return false;
    float distanceFromInitToEdgeLocalRadius = distanceFromInDepthToInit / directionDotObject;
    Vector3 pointOnLocalRadius = objectPos + direction * distanceFromInitToEdgeLocalRadius;

    float distanceFromOppositeToEdge = 1f / distance * oppositeSide;

    Vector3 realpointInDepth = pointInDepth + (pointOnLocalRadius - pointInDepth).normalized * distanceFromOppositeToEdge;
    pointOnEdge = modelPlanet.transform.localToWorldMatrix.MultiplyPoint(realpointInDepth);
    return true;
  }

  /// <summary>
  /// Builds the body's transform from the given view position, rotation and radius times
  /// radiusScale instead of the model transform, so it needs no displayed model.
  /// </summary>
  public bool GetNearestPointOnEdgeFromRay(MSpace viewPosition, Quaternion viewRotation, Vector3 ray, out Vector3 pointOnEdge) {
    pointOnEdge = Vector3.zero;

    // is not a planet
    if (modelPlanet == null) return false;

    Vector3 t = -viewPosition.vector;
    Quaternion r = viewRotation;
    Vector3 s = radius.GetSize(viewPosition.space) * calc.radiusScale;
    Matrix4x4 matrix = Matrix4x4.TRS(t, r, s);
    Matrix4x4 matrixAtmo = matrix.inverse;
    Vector3 objectPos = matrixAtmo.MultiplyPoint(Vector3.zero);
    Vector3 direction = matrixAtmo.MultiplyPoint(t + ray).normalized;
    float distance = objectPos.magnitude;

    // too close, cannot calculate
    if (distance <= 1.005f) return false;

    float oppositeSide = Mathf.Sqrt(distance * distance - 1f);
    float distanceToOpposite = oppositeSide * oppositeSide / distance;

    Vector3 pointInDepth = objectPos - objectPos.normalized * distanceToOpposite;

    // assume pointInDepth is origin of ray one and position is origin of ray two
    float distanceFromInDepthToInit = Vector3.Dot(pointInDepth - objectPos, objectPos);

    float directionDotObject = Vector3.Dot(direction, objectPos);
    if (directionDotObject == 0f) return false;
    float distanceFromInitToEdgeLocalRadius = distanceFromInDepthToInit / directionDotObject;
    Vector3 pointOnLocalRadius = objectPos + direction * distanceFromInitToEdgeLocalRadius;

    float distanceFromOppositeToEdge = 1f / distance * oppositeSide;

    Vector3 realpointInDepth = pointInDepth + (pointOnLocalRadius - pointInDepth).normalized * distanceFromOppositeToEdge;
    pointOnEdge = matrix.MultiplyPoint(realpointInDepth);
    return true;
  }

  /// <summary>
  /// Divides each vector by its z to put them on one projection plane, then returns how far the ray
  /// is from the center relative to the edge, minus 1. So -0.5 is halfway inside the disk, 0 is on
  /// the edge and 0.5 is as far outside again. It returns NaN when no edge point exists.
  /// </summary>
  public float CalculateEdgeDistancePercentFromRay(Vector3 ray) {
    Vector3 pointOnEdge;
    if (!GetNearestPointOnEdgeFromRay(ray, out pointOnEdge)) return float.NaN;

    ray *= 1f / ray.z;
    pointOnEdge *= 1f / pointOnEdge.z;

    Vector3 target = modelPlanet.transform.position * (1f / modelPlanet.transform.position.z);

    return Vector3.Distance(target, ray) / Vector3.Distance(target, pointOnEdge) - 1f;
  }

  /// <summary>
  /// Same measure as the ray-only overload, taking the body's center from the negated view position
  /// instead of the model transform.
  /// </summary>
  public float CalculateEdgeDistancePercentFromRay(MSpace viewPosition, Quaternion viewRotation, Vector3 ray, out Vector3 pointOnEdge) {
    if (!GetNearestPointOnEdgeFromRay(viewPosition, viewRotation, ray, out pointOnEdge)) return float.NaN;

    Vector3 origin = -viewPosition.vector;

    ray *= 1f / ray.z;
    Vector3 projectedPointOnEdge = pointOnEdge * (1f / pointOnEdge.z);
    origin *= 1f / origin.z;

    return Vector3.Distance(origin, ray) / Vector3.Distance(origin, projectedPointOnEdge) - 1f;
  }

  /// <summary>
  /// Maps the viewpoint into unit-sphere space, takes the surface point on the line toward it, and
  /// maps that back, giving the vector from the viewpoint to the ground below. For a zero position
  /// or radius, or a Metrics.LogDist magnitude above 4, the view position itself is returned.
  /// </summary>
  public void CalculateViewPositionOnGround(MSpace selfViewPosition, Quaternion selfViewRotation, out Vector3 positionOnGround, out int positionOnGroundSpace) {
    if (selfViewPosition.size == 0f || radius.size == 0f || Mathf.Abs(Metrics.LogDist(selfViewPosition, radius)) > 4 /* Do not use too big and too small spaces */) {
      positionOnGround = selfViewPosition.vector;
      positionOnGroundSpace = selfViewPosition.space;
      return;
    }

    Vector3 t = -selfViewPosition.vector;
    Quaternion r = selfViewRotation;
    Vector3 s = radius.GetSize(selfViewPosition.space) * calc.radiusScale;
    Matrix4x4 matrix = Matrix4x4.TRS(t, r, s);
    Matrix4x4 matrixAtmo = matrix.inverse;
    Vector3 objectPos = matrixAtmo.MultiplyPoint(Vector3.zero);

    Vector3 direction = objectPos.normalized;

    Vector3 groundPos = matrix.MultiplyPoint(direction);


    positionOnGround = groundPos;
    positionOnGroundSpace = selfViewPosition.space;
  }

  /// <summary>
  /// The length of the ground vector is the viewpoint's height above the ellipsoid surface, except
  /// in the guarded cases, where it is the distance to the center.
  /// </summary>
  public void CalculateDistanceFromGround(MSpace selfViewPosition, Quaternion selfViewRotation, out float distanceFromGround, out int distanceFromGroundSpace) {
    Vector3 vector;
    int space;
    CalculateViewPositionOnGround(selfViewPosition, selfViewRotation, out vector, out space);
    distanceFromGround = vector.magnitude;
    distanceFromGroundSpace = space;
  }

  public void CalculateDistanceFromGround(MSpace selfViewPosition, Quaternion selfViewRotation, ref MDist distanceFromGround) {
    Vector3 vector;
    int space;
    CalculateViewPositionOnGround(selfViewPosition, selfViewRotation, out vector, out space);
    distanceFromGround.size = vector.magnitude;
    distanceFromGround.space = space;
  }
  
  /// <summary>
  /// Tests whether a point is hidden by the body from the viewpoint. It works in the larger of the
  /// two spaces and reuses the unit-sphere horizon construction from the edge helpers.
  /// </summary>
  public bool IsPointNearer(MSpace selfViewPosition, Quaternion selfViewRotation, MSpace pointViewPosition) {

    int space = selfViewPosition.space > pointViewPosition.space ? selfViewPosition.space : pointViewPosition.space;
    Vector3 selfViewVector = selfViewPosition.GetVector(space);
    Vector3 pointViewVector = pointViewPosition.GetVector(space);
    float selfRadius = radius.GetSize(space);
    
    float selfDist = -selfViewVector.z;
    float pointDist = -pointViewVector.z;
    
    if (selfDist <= 0 || pointDist <= 0)
    {
      selfDist = Mathf.Abs(selfDist);
      pointDist = Mathf.Abs(pointDist);
    }

    // simple comparison on distance
    if (pointViewVector.sqrMagnitude > selfViewVector.sqrMagnitude) return false;

    // too small
    if (selfRadius * 10000f < selfDist) return pointViewVector.sqrMagnitude < selfViewVector.sqrMagnitude;

    // The largest axis scale gives a sphere that encloses the ellipsoid, so a point nearer than
    // its front surface is certainly in front.
    float maxRadiusScale = Mathf.Max(new float[] {calc.radiusScale.x, calc.radiusScale.y, calc.radiusScale.z});

    if (pointViewVector.magnitude < selfViewVector.magnitude - selfRadius * maxRadiusScale) return true;

    // before horizon
    Vector3 t = -selfViewVector;
    Quaternion r = selfViewRotation;
    Vector3 s = selfRadius * calc.radiusScale;
    Matrix4x4 matrix = Matrix4x4.TRS(t, r, s);
    Matrix4x4 matrixAtmo = matrix.inverse;
    Vector3 objectPositionNorm = matrixAtmo.MultiplyPoint(Vector3.zero);
    Vector3 pointPositionNorm = matrixAtmo.MultiplyPoint(-pointViewVector);

    // object in
    if (objectPositionNorm.sqrMagnitude < 1f) {
      return pointPositionNorm.sqrMagnitude < 1f;
    } else if (pointPositionNorm.sqrMagnitude < 1f) {// object out & point in
      return false;
    } else {// object out & point out

      // calculate depth of hiding of point behind horizon
      float mag = objectPositionNorm.magnitude;
      // Example: mag = 2 gives df = sqrt(3) and dist = 3/2 = 1.5, which is compared with the
      // point's distance from the center in unit-sphere space.
      float df = Mathf.Sqrt(mag * mag - 1f  );
      float dist = df*df/mag;
      return pointPositionNorm.sqrMagnitude < dist*dist;
    }
  }
  #endregion
  
  #region Kepler Model lowest orbit point
  /// <summary>
  /// Uses the path line's lowest point when it has one. Otherwise it samples the elliptic orbit at
  /// 24 dates spread over one orbital period, converted from years with 365.25 days, and keeps the
  /// sample with the smallest y. Example: a period of 1 gives steps of 15.21875 days.
  /// </summary>
  public bool FindLowestOrbitPoint(ref MSpace lowestPoint, double jd) {

    // use pathline if it is available
    if (pathLine != null && pathLine.GetLowestPoint(ref lowestPoint))  return true;
    
    // or calculate from scratch
    if (calc.elliptic == null) {
      Debug.LogError("CalculateLowestOrbitPoint currently works only for bodies with calc.elliptic");
      return false;
    }

    int steps = 24;
    double deltaTime = calc.elliptic.orbitalPeriod * 365.25 / steps;
    
    Vector3 position = Vector3.zero;
    calc.CalcJDPosition(jd, ref position);
    jd += deltaTime;
    
    // The samples are in the calc's default space, so lowestPoint is given that space before any
    // vector is stored.
    lowestPoint.space = MDist.GetDefaultTypeSpace(calc.calcMetrics);
    lowestPoint.vector = position;
    
    for (int i = 1; i < steps; i++) {
      calc.CalcJDPosition(jd, ref position);

      if (lowestPoint.vector.y > position.y) {
        lowestPoint.vector = position;
      }
      jd += deltaTime;
    }
    return true;
  }

  /// <summary>
  /// Returns the lowest of the child moons' lowest points, comparing y in lowestPoint's space. Each
  /// moon's result goes through the shared static tempSpace.
  /// </summary>
  public bool FindLowestOrbitPointOfChildMoons(ref MSpace lowestPoint, double jd) {
    bool found = false;
    foreach (var child in childs) {
      if (child.body != null && child.body.type == BodyType.Moon && child.body.FindLowestOrbitPoint(ref tempSpace, jd)) {
        if (!found) {
          found = true;
          lowestPoint.CopyFrom(tempSpace);
        } else {
          if (lowestPoint.vector.y > tempSpace.GetVector(lowestPoint.space).y)
            lowestPoint.CopyFrom(tempSpace);
        }
      }
    }

    return found;
  }

  /// <summary>
  /// Takes the largest semi-major axis among child moons that have an elliptic orbit, and returns
  /// false if there are none.
  /// </summary>
  public bool FindLargestSMAxisOfChildMoons(ref MDist largestSMAxis) {
    bool found = false;
    foreach (var child in childs) {
      if (child.body != null && child.body.type == BodyType.Moon && child.body.calc.elliptic != null) {
        if (!found) {
          found = true;
          largestSMAxis.CopyFrom(child.body.calc.elliptic.smAxis);
        } else {
          if (largestSMAxis < child.body.calc.elliptic.smAxis)
            largestSMAxis.CopyFrom(child.body.calc.elliptic.smAxis);
        }
      }
    }

    return found;
  }
  #endregion
}
}
