/*
 * Drives an SgtSimpleBelt from the engine date and a blend between realistic and schematic
 * layouts. The first update records the date, zeroes the belt Age and caches the inner/outer
 * radius ratios for both layouts. Each later update adds the clamped elapsed time to Age and lerps
 * the element radius and the belt inner radius by schematizeDistances. UpdateViewNearFar samples
 * the inner and outer rings to find the near and far depths, and the finalize methods copy the
 * layer, lights, scale and colour into the belt.
 */
using UnityEngine;
using System;

namespace DrariFen
{
  [RequireComponent(typeof(SgtBelt))]
  public class SchematicAsteroidField : Element
  {
    public SgtSimpleBelt sgtBelt;

    /// <summary>
    /// Elapsed time between two updates is clamped to plus or minus this span, so a large date jump
    /// moves Age by at most this amount.
    /// </summary>
    private static TimeSpan dateDeltaMax = new TimeSpan(365, 5, 48, 46, 80); //max time leeway before clamping
    private DateTime dateLast;

    public override Shape shape
    {
      get { return Shape.Plane; }
    }

    public float schematizeSizes = 1;
    /// <summary>
    /// Blend weight for radii and ratios: 0 uses the realistic values and 1 the schematic ones.
    /// </summary>
    public float schematizeDistances = 1;

    /// <summary>
    /// Drives the shader _Color from black at 0 to white at 1.
    /// </summary>
    public float opacity = 1;

    public MDist radiusRealisticOuter = new MDist();
    public MDist radiusRealisticInner = new MDist();
    /// <summary>
    /// These are not serialized, so they must be set at runtime before the first
    /// UpdatePositionRotationAndRadius, which reads them only once.
    /// </summary>
    [NonSerialized] public MDist radiusSchematicOuter = new MDist();
    [NonSerialized] public MDist radiusSchematicInner = new MDist();

    /// <summary>
    /// Divisor that turns elapsed hours into Age units.
    /// </summary>
    private const float hoursInYear = 8765.8125f;
    private bool initDone;
    /// <summary>
    /// Cached once as inner/outer in the outer radius space; for example, inner 2 and outer 5 gives
    /// 0.4.
    /// </summary>
    private float radiusInnerAspectRealistic;
    private float radiusInnerAspectSchematic;

    /// <summary>
    /// Returns false if neither ring has a sampled point on screen. Otherwise near is the smaller
    /// of the two rings' near depths and far is the larger far depth, in the coarser of the two
    /// spaces.
    /// </summary>
    protected override bool UpdateViewNearFar(View view)
    {
      //we need the space used to render, from the viewGroup
      int space = viewPosition.space > this.radius.space ? viewPosition.space : this.radius.space;

      //convert to that space so we can use the radius in functions
      Vector3 pos = viewPosition.GetVector(space);
      float radius = this.radius.GetSize(space);

      //camera aligned circle
      float radiusInnerAspect = Mathf.Lerp(radiusInnerAspectRealistic, radiusInnerAspectSchematic, schematizeDistances);
      float radiusOuter = radius;
      // For example, an outer radius of 10 with a blended ratio of 0.4 gives an inner ring of 4.
      float radiusInner = radiusOuter * radiusInnerAspect;
      innerPoints.UpdateViewNearFar(view, radiusInner, pos, viewRotation);
      outerPoints.UpdateViewNearFar(view, radiusOuter, pos, viewRotation);

      bool onScreen = innerPoints.onScreen || outerPoints.onScreen;
      if (!onScreen)
      {
        return false;
      }

      viewNear.space = space;
      viewFar.space = space;
      viewNear.size = Mathf.Min(innerPoints.nearDist, outerPoints.nearDist);
      viewFar.size = Mathf.Max(innerPoints.farDist, outerPoints.farDist);

      return onScreen;
    }

    private CircPoints innerPoints = new CircPoints();
    private CircPoints outerPoints = new CircPoints();

    /// <summary>
    /// Samples 128 directions around the Y axis. They are built lazily on the first call and shared
    /// statically by every instance.
    /// </summary>
    private class CircPoints
    {
      static Vector3[] points;
      public bool onScreen;
      public float nearDist;
      public float farDist;
      public void UpdateViewNearFar(View view, float viewRadius, Vector3 viewPosition, Quaternion viewRotation)
      {
        //prepare pre-calculated points
        if (points == null)
        {
          int length = 128;
          points = new Vector3[length];
          float angle = 360f / length;
          for (int i = 0; i < length; i++)
            points[i] = Quaternion.AngleAxis(angle * i, Vector3.up) * Vector3.forward;
        }

        //start calculations
        onScreen = false;
        // These start values let the first on-screen point set both depths; if no point is visible
        // they stay unchanged and onScreen stays false.
        nearDist = float.MaxValue;
        farDist = 0;

        for (int i = 0; i < points.Length; i++)
        {
          // The ring point is rotated by viewRotation and shifted by the negated viewPosition, and
          // its z is used as the depth.
          Vector3 viewPoint = -viewPosition + viewRotation * (viewRadius * points[i]);
          if (view.camera.CheckOnScreen(viewPoint))
          {
            onScreen = true;
            if (nearDist > viewPoint.z)
              nearDist = viewPoint.z;
            if (farDist < viewPoint.z)
              farDist = viewPoint.z;
          }
        }
      }
    }

    public override void UpdatePositionRotationAndRadius(View __view)
    {
      //add an age, calculate from dates to prevent time overflow (disallow dates back and forth, or do it smoothly otherwise)
      if (!initDone)
      {
        initDone = true;
        // Only the date is recorded here, so Age starts from zero at whatever date the engine
        // holds.
        dateLast = __view.engine.date.date;
        sgtBelt.Age = 0;

        // Computed once, so later edits to the radius fields do not change these ratios.
        radiusInnerAspectRealistic = radiusRealisticInner.GetSize(radiusRealisticOuter.space) / radiusRealisticOuter.size;
        radiusInnerAspectSchematic = radiusSchematicInner.GetSize(radiusSchematicOuter.space) / radiusSchematicOuter.size;
      }
      else
      {
        TimeSpan timeDelta = __view.engine.date.date - dateLast;
        dateLast = __view.engine.date.date;

        if (timeDelta > dateDeltaMax || timeDelta < -dateDeltaMax)
        {
          // For example, a jump two years back is clamped to -dateDeltaMax.
          timeDelta = timeDelta < default(TimeSpan) ? -dateDeltaMax : dateDeltaMax;
        }

        // A date moving backwards makes Age decrease.
        sgtBelt.Age += (float)timeDelta.TotalHours / hoursInYear;
      }

      //let element update its radius if different, through MDist lerp
      radius.Lerp(radiusRealisticOuter, radiusSchematicOuter, schematizeDistances);

      // Scales the belt's current OuterRadius by the blended ratio rather than using the MDist
      // values directly.
      float innerRadius = sgtBelt.OuterRadius * Mathf.Lerp(radiusInnerAspectRealistic, radiusInnerAspectSchematic, schematizeDistances);
      // Meshes are rebuilt only when the value actually changes.
      if (sgtBelt.InnerRadius != innerRadius)
      {
        sgtBelt.InnerRadius = innerRadius;
        sgtBelt.UpdateMeshesAndModels();
      }

      //keep at the end
      base.UpdatePositionRotationAndRadius(__view);
    }

    protected override void FinalizeView_Layer()
    {
      gameObject.layer = this.viewGroup.layer;
      // Each belt model goes on the group layer so that group's camera, whose culling mask holds
      // only that layer, draws it.
      foreach (var model in sgtBelt.Models)
        model.gameObject.layer = this.viewGroup.layer;

      //let the light be automatically assigned
      sgtBelt.Lights = this.viewGroup.lights;
    }

    protected override void FinalizeView_Transform()
    {
      // Called first, so _Scale uses the _transformScale value available after the base step.
      base.FinalizeView_Transform();

      //set scale
      sgtBelt.Material.SetFloat("_Scale", schematizeSizes * _transformScale);

      //set color
      sgtBelt.Material.SetColor("_Color", Color.Lerp(Color.black, Color.white, opacity));
    }

  }
}
