/*
 * Draws a body's orbit or trajectory as a 3D line, fading along its length according to how far
 * each point lies from the current date. Init picks a DatePoints sampler from the body's Calc and
 * sets the bounding radius and colour. UpdateViewNearFar then refreshes the sampled positions,
 * marks which are on screen and derives the near and far depth. FinalizeView turns the visible
 * points into discrete segment pairs and gives each pair an alpha. It then draws the pairs with a
 * Vectrosity VectorLine. The nested DatePoints subclasses differ only in how they choose the dates
 * they sample and in how they order the samples.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DrariFen
{
  public class PathLine : Element
  {
    /// <summary>
    /// Init never writes materialSource; FinalizeView copies it into material once, so setting the
    /// tint on one path line does not change the shared source asset.
    /// </summary>
    public Material materialSource = null;
    private Material material = null;

    public Texture texture = null;

    /// <summary>
    /// Default tints, one per body type; Init copies one of them into color.
    /// </summary>
    public static Color colorPlanet = new Color(140f/255f, 190f/255f, 1f, 0.25f);
    public static Color colorPlanetOver = new Color(1f, 1f, 1f, 1f);

    public static Color colorDwarf = new Color(1f, 145f/255f, 0, 0.1f);

    public static Color colorComet = new Color(190f/255f, 250f/255f, 250f/255f, 0.15f);

    public static Color colorStar = new Color(0, 75f/255f, 75f/255f, 0.65f);
    public Color color = Color.white;
    public float opacity = 1;

    /// <summary>
    /// Created lazily in FinalizeView and destroyed in OnDisable; the null check in FinalizeView
    /// rebuilds it after a disable.
    /// </summary>
    private Vectrosity.VectorLine line = null;
    /// <summary>
    /// Stays null until Init runs and again after Clear; the view and draw methods dereference it
    /// without a check.
    /// </summary>
    private DatePoints datePoints;
    public DatePoints.Type datePointsType { get { return datePoints.type; } }
    public Body pathBody;

    private bool InitDone;

    private float width = 2.5f;

    /// <summary>
    /// Follows the traced body's own limit and is null when no body is attached.
    /// </summary>
    public override MDist viewDistanceMax { get { return pathBody != null ? pathBody.viewDistanceMax : null; } }

    private List<Color32> colors = new List<Color32>();

    /// <summary>
    /// Fraction of the sampled points that AttachPointsToLine uses, starting from points[0]; 1
    /// draws them all.
    /// </summary>
    public float limitLinePointsRatio = 1;

    /// <summary>
    /// Makes the next DatePoints.UpdatePoints recompute every sample instead of reusing cached
    /// ones.
    /// </summary>
    public void ResetJDPositions()
    {
      datePoints.SetRecreateFlag();
    }

    public PathLine() : base() { }

    void OnDisable()
    {
      DestroyLine();
    }

    private void DestroyLine()
    {
      Vectrosity.VectorLine.Destroy(ref line);
      line = null;
    }

    /// <summary>
    /// Runs once until Clear resets InitDone. The sampler is created first because the radius below
    /// is converted into its coordinate space.
    /// </summary>
    public void Init(Body _body, View _view)
    {
      if (InitDone) return;
      InitDone = true;

      pathBody = _body;
      datePoints = DatePoints.CreateFromCalc(pathBody.calc);

      includeParentRotation = pathBody.includeParentRotation;

      // The bounding radius comes from the furthest distance the path can reach, and each Calc
      // kind yields it differently.
      float maxDist;
      int maxDistSpace;
      if (pathBody.calc.elliptic != null)
      {
        maxDist = pathBody.calc.elliptic.smAxis.size;
        maxDistSpace = pathBody.calc.elliptic.smAxis.space;
      }
      else if (pathBody.calc.parabolic != null)
      {
        CalcParabolic curCalc = pathBody.calc.parabolic;
        MSpace mSpaceMin = new MSpace();
        MSpace mSpaceMax = new MSpace();
        curCalc.CalcJDPosition(curCalc.jd_available_min, mSpaceMin);
        curCalc.CalcJDPosition(curCalc.jd_available_max, mSpaceMax);
        // A parabolic path spans only the available date range, so the farther of the two end
        // positions bounds it.
        if (mSpaceMin > mSpaceMax)
        {
          maxDist = mSpaceMin.size;
          maxDistSpace = mSpaceMin.space;
        }
        else
        {
          maxDist = mSpaceMax.size;
          maxDistSpace = mSpaceMax.space; 
        }
      }
      else if (pathBody.calc.ephemeris != null)
      {
        maxDist = pathBody.calc.ephemeris.furthestDist.size;
        maxDistSpace = pathBody.calc.ephemeris.furthestDist.space; 
      }
      else
      {
        Debug.LogError("PathLine : wrong Calc Type");
        return;
      }
      // A 20% margin is added, so a semi-major axis of 10 units gives a radius of 12 before
      // conversion to the sampler's space.
      radius.space = maxDistSpace;
      radius.size = maxDist * 1.2f;      
      radius.ConvertSpace(datePoints.space);
      
      originalTransformRadius = radius.size;      

      // Only elliptic planets and dwarfs get the view-dependent Continuous shading; every other
      // path fades by date.
      graphicsType = GraphicsType.Directional;
      if (pathBody.calc.elliptic != null && (pathBody.type == Body.BodyType.Planet || pathBody.type == Body.BodyType.Dwarf))
      {
        graphicsType = GraphicsType.Continuous;
      }

      // Set default Color, depending on Type
      switch (pathBody.type)
      {
        case Body.BodyType.Comet:
        case Body.BodyType.Spacecraft:
          color = colorComet;
          break;
        case Body.BodyType.Dwarf:
          color = colorDwarf;
          break;
        case Body.BodyType.Star:
          color = colorStar;
          break;
        default:
          color = colorPlanet;
          break;
      }
    }

    /// <summary>
    /// Drops the sampler and reopens Init; the line object and the colours stay as they are.
    /// </summary>
    public void Clear()
    {
      if (InitDone == false) return;
      InitDone = false;

      datePoints = null;
    }

    /// <summary>
    /// The path is detached whenever its body is disabled or the view's current Julian date is
    /// outside the body's allowed range.
    /// </summary>
    public override void AttachToView(ref List<Element> __elements, ref List<Element> __lightSources, View __view, Target __from, MSpace __fromViewPosition, Quaternion __fromViewRotation, MSpace __fromPosition, Quaternion __addRotation, bool __attachAllowed, System.Action<View> __callOnViewPositionAndRotationReady = null)
    {
      if (__attachAllowed)
      {
        if (pathBody.enableElement == false ||
            pathBody.IsJDAllowed(__view.engine.date.jd) == false)
        {
          __attachAllowed = false;
        }
      }

      base.AttachToView(ref __elements, ref __lightSources, __view, __from, __fromViewPosition, __fromViewRotation, __fromPosition, __addRotation, __attachAllowed && pathBody.enableElement,
                        __callOnViewPositionAndRotationReady);
    }

    /// <summary>
    /// Refreshes the sampled points, records per point whether it falls on screen, and sets
    /// viewNear and viewFar from the depth range of the visible points. Returns false when no point
    /// is on screen.
    /// </summary>
    protected override bool UpdateViewNearFar(View view)
    {
      datePoints.UpdatePoints();

      Vector3 centerPosition = -viewPosition.GetVector(datePoints.space);

      // The orbit plane is fitted through three samples spread about a third of the way apart, and
      // FinalizeView uses it for Continuous shading.
      viewPlane.Set3Points(centerPosition + viewRotation * datePoints.points[0],
                           centerPosition + viewRotation * datePoints.points[datePoints.points.Length / 3],
                           centerPosition + viewRotation * datePoints.points[datePoints.points.Length / 3 * 2]);
      
      Vector3 centerPositionOld = -viewPosition.GetVector(datePoints.space);
      
      Vector3 point;
      // The minimum starts at +infinity so that the first visible point sets it.
      float pointsZMin = float.PositiveInfinity;
      float pointsZMax = 0;
      bool pointshasViewSpaceVisible = false;
      for (int i=0; i<datePoints.points.Length; i++)
      {         
        point = centerPositionOld + viewRotation * datePoints.points[i];
        datePoints.pointsVisible[i] = view.camera.CheckOnScreen(point);
        if (datePoints.pointsVisible[i])
        {
          pointshasViewSpaceVisible = true;
          if (pointsZMin > point.z) pointsZMin = point.z;
          if (pointsZMax < point.z) pointsZMax = point.z;
        }
      }
      if (pointshasViewSpaceVisible == false)
      {
        return false;
      }
      
      // Every hidden point next to a visible one is also marked visible, so segments that cross
      // the screen edge are still drawn. The walk starts from the last index so the first point
      // wraps to it. Because last takes the original value of cur, marks do not spread: [F,F,T,F]
      // becomes [F,T,T,T].
      int lastIndex = datePoints.pointsVisible.Length - 1;
      bool last = datePoints.pointsVisible[lastIndex];
      for (int i=0; i<datePoints.pointsVisible.Length; i++)
      {
        bool cur = datePoints.pointsVisible[i];
        if (last != cur)
        {
          if (last)
          {
            datePoints.pointsVisible[i] = true;
          }
          else
          {
            if (cur)
            {
              datePoints.pointsVisible[lastIndex] = true;
            }
          }
        }        
        lastIndex = i;
        last = cur;
      }

      // Both depths are stored in the sampler's space, the space the points were read in.
      viewFar.space = datePoints.space;
      viewFar.size = pointsZMax;

      viewNear.space = datePoints.space;
      viewNear.size = pointsZMin;

      return true;
    }

    public enum GraphicsType { Continuous, Directional }
		public GraphicsType graphicsType = GraphicsType.Continuous;

    /// <summary>
    /// The Vectrosity line is created on first use. Every frame the method reloads the points,
    /// tints and sizes the line, computes a per-segment alpha, and draws it in the view group's
    /// camera and layer.
    /// </summary>
    public override void FinalizeView()
    {      
      FinalizeView_Transform();
      
      if (line == null)
      {
        if (material == null)
          material = new Material(materialSource);

        // Discrete type: each consecutive pair in points3 is a separate segment.
        // AttachPointsToLine fills the pairs.
        line = new Vectrosity.VectorLine("OrbitalLine_" + pathBody.name, 
                                         new List<Vector3>(),
                                         width * view.lineDPIScreenScale,
                                         Vectrosity.LineType.Discrete,
                                         Vectrosity.Joins.None);
        
        line.material = material;
        line.drawTransform = transform;
      }

      datePoints.AttachPointsToLine(line, limitLinePointsRatio);

      material.SetColor("_TintColor", color);
      line.lineWidth = width * view.lineDPIScreenScale;
      line.material = material;
      line.texture = texture;

      // SetColors takes one colour per segment, that is per pair of line points, so the list is
      // resized whenever the segment count changes.
      if (colors.Count != datePoints.linePoints.Count / 2)
      {
        colors.Clear();
        colors.Capacity = datePoints.linePoints.Count / 2;
        for (int i=0; i<datePoints.linePoints.Count / 2; i++)
        {          
          colors.Add(Color.white);
        }
      }

      switch (graphicsType)
      {
        case GraphicsType.Continuous :
        {
          // Absolute cosine between the orbit plane normal and the direction from the orbit's
          // centre toward the view origin; the blend below fixes alpha at 0.6 when this is 1.
          float isSide = Mathf.Abs(Vector3.Dot(viewPlane.normal, -viewPosition.vector.normalized));
          // Unit direction, in the orbit's own frame, from the orbit's centre to the point of the
          // orbit plane nearest the view origin.
          Vector3 perihelion = Quaternion.Inverse(viewRotation) * (viewPlane.ClosestPointOnPlane(Vector3.zero) - (-viewPosition.GetVector(datePoints.space))).normalized;
          for (int i=0; i<datePoints.linePoints.Count / 2; i++)
          {
            // Maps the cosine between the segment start and that direction into 0..1: 1 when they
            // are aligned, 0.5 at right angles, 0 when opposite.
            float dot = Mathf.Clamp01(Vector3.Dot(datePoints.linePoints[i * 2].normalized, perihelion) / 2 + 0.5f);
            // Multiplied by a ramp that is 0 below 0.4 and 1 above 0.6. A value of 0.5 gives 0.5 ×
            // 0.5 = 0.25, and the next line raises it to 0.4.
            dot *= Mathf.Clamp01((dot - 0.4f) / 0.2f);
            dot = 0.2f + 0.8f * dot;
            // Blends toward a constant 0.6 by isSide. At isSide 0 the value from above passes
            // unchanged, so 0.4 becomes an alpha of opacity × 0.32.
            dot = Mathf.Clamp01(dot * 1 * (1f - isSide) + 0.6f * isSide);
            colors[i] = new Color(1f, 1f, 1f, opacity * dot * 0.8f);
          }

          // Continuous
          line.smoothColor = false;
          line.SetColors(colors);
          break;
        }
        case GraphicsType.Directional :
        {
          // Directional
          for (int i=0; i<datePoints.linePoints.Count / 2; i++)
          {            
            // The fade depends only on the date offset of the pair. Offset 0.5 gives 1 − 0.6 =
            // 0.4, then 1 − 0.6^1.5 ≈ 0.54. Any offset of 0.833 or more gives 0.
            float dot = 1f - datePoints.linePointsDateOff[i];
            dot = 1f - Mathf.Clamp01((1f - dot) * 1.2f);
            dot = 1f - Mathf.Pow(1f - dot, 1.5f);
            colors[i] = new Color(1f, 1f, 1f, opacity * dot);
          }

          line.smoothColor = false;
          line.SetColors(colors);
          break;
        }
      }

      // Camera and layer are reapplied before each draw because the view group can change between
      // frames.
      Vectrosity.VectorLine.SetCamera3D(viewGroup.camera);
      gameObject.layer = viewGroup.layer;
      if (line.layer != viewGroup.layer) line.layer = viewGroup.layer;
      line.Draw3D();
    }

    /// <summary>
    /// Returns the sample with the smallest y in the sampler's space, or false if no samples exist
    /// yet.
    /// </summary>
    public bool GetLowestPoint(ref MSpace lowestPoint)
    {
      if (datePoints == null || datePoints.points == null || datePoints.points.Length == 0) return false;

      lowestPoint.space = datePoints.space;
      lowestPoint.vector = datePoints.points[0];
      for (int i=1; i<datePoints.points.Length; i++)
      {
        if (lowestPoint.vector.y > datePoints.points[i].y)
        {
          lowestPoint.vector = datePoints.points[i];
        }
      }
      return true;
    }

    /// <summary>
    /// Samples a body's positions at chosen dates. segments caches positions at fixed dates. points
    /// is the ordered polyline built from the cache plus the current position, and pointsDateOff
    /// runs from 0 at the current date toward 1 for the oldest points.
    /// </summary>
    public class DatePoints
    {
      public enum Type { None, EllipticLinear, EllipticExponentialFromPerihelion, ParabolicExponentialFromPerihelion, Ephemeris }
      
      public Type type;
      protected Calc calc;
      double lastJD;
      
      protected bool continuous;

      /// <summary>
      /// Starts at -1 so the first UpdatePoints always sees a quality change and allocates the
      /// arrays.
      /// </summary>
      protected int qualityLevel = -1;

      public Vector3[] points;
      public bool[] pointsVisible;
      public float[] pointsDateOff;
      
      /// <summary>
      /// Continuous samplers keep two fewer segments than points, because points[0] and the last
      /// point hold the current position. Open samplers keep one fewer.
      /// </summary>
      protected Vector3[] segments;
      protected double[] segmentsJD;

      public List<Vector3> linePoints = new List<Vector3>();
      public List<float> linePointsDateOff = new List<float>();

      protected bool pendingRecreate = true;
      protected bool pendingAttach = true;
      
      protected int _space;
      public int space { get { return _space; } }
      
      public DatePoints(Calc _calc, Type _type, bool _continuous)
      {
        this.calc = _calc;
        this._space = MDist.GetDefaultTypeSpace(this.calc.calcMetrics);
        this.type = _type;
        this.continuous = _continuous;
      }
      
      /// <summary>
      /// When several Calc kinds are present, the later checks win. For comets the order is
      /// parabolic, then elliptic, then ephemeris. For other bodies it is ephemeris, then elliptic,
      /// then parabolic. With none present the method logs an error and returns null.
      /// </summary>
      public static DatePoints CreateFromCalc(Calc calc)
      {
        DatePoints.Type datePointsType = DatePoints.Type.None;
        if (calc.GetComponent<Body>().type == Body.BodyType.Comet)
        {
          if (calc.ephemeris != null)
          {
            datePointsType = DatePoints.Type.Ephemeris;
          }

          if (calc.elliptic != null)
          {
            datePointsType = DatePoints.Type.EllipticExponentialFromPerihelion;
          }
          
          if (calc.parabolic != null)
          {
            datePointsType = DatePoints.Type.ParabolicExponentialFromPerihelion;
          }
        }
        else
        {
          if (calc.parabolic != null)
          {
            datePointsType = DatePoints.Type.ParabolicExponentialFromPerihelion;
          }

          if (calc.elliptic != null)
          {
            datePointsType = DatePoints.Type.EllipticLinear;
          }
          
          if (calc.ephemeris != null)
          {
            datePointsType = DatePoints.Type.Ephemeris;
          }
        }
        
        switch (datePointsType)
        {
          case Type.EllipticLinear : return new DatePoints_EllipticLinear(calc);
          case Type.EllipticExponentialFromPerihelion : return new DatePoints_EllipticExponentialFromPerihelion(calc);
          case Type.ParabolicExponentialFromPerihelion : return new DatePoints_ParabolicExponentialFromPerihelion(calc);
          case Type.Ephemeris : return new DatePoints_Ephemeris(calc);
          default :
            Debug.LogError("Could not find Calc Type");
            break;
        }

        return null;
      }

      /// <summary>
      /// Returns true when subclasses must rebuild: after a quality change, which also resizes the
      /// arrays and forces a recreate, after the Calc's date moved, or after a recreate request.
      /// </summary>
      public virtual bool UpdatePoints()
      {
        bool hasChanged = false;
        
        int newQualityLevel = QualitySettings.GetQualityLevel();
        if (qualityLevel != newQualityLevel)
        {
          qualityLevel = newQualityLevel;
          UpdatePointsCount();
          pendingRecreate = true;        
        }
        
        if (lastJD != calc.jd)
        {
          lastJD = calc.jd;
          hasChanged = true;
        }
        
        if (pendingRecreate)
        {
          hasChanged = true;
        }
				
        if (hasChanged)
        {
          pendingAttach = true;
        }
				
				return hasChanged;
      }

      /// <summary>
      /// The mobile flag is fixed to false here, so the desktop multipliers in GetPointsCount
      /// apply.
      /// </summary>
      public void UpdatePointsCount()
      {
        bool mobile = false;
        
        int pointsCount = GetPointsCount(qualityLevel, mobile);
        // With 64 points, a continuous sampler gets 62 segments and an open one gets 63.
        int segmentCount = pointsCount - 1 + (continuous ? -1 : 0);
        
        if (pointsCount == 0 && points != null && points.Length == pointsCount && segments != null && segments.Length == segmentCount)
        {
          return;
        }
        
        if (points == null || points.Length != pointsCount)
        {
          points = new Vector3[pointsCount];
        }

        if (segments == null || segments.Length != segmentCount)
        {
          segments = new Vector3[segmentCount];          
          segmentsJD = new double[segmentCount];
        }

        if (pointsDateOff == null || pointsDateOff.Length != points.Length)
        {
          pointsDateOff = new float[points.Length];
        }

        if (pointsVisible == null || pointsVisible.Length != points.Length)
        {
          pointsVisible = new bool[points.Length];
        }
      }

      /// <summary>
      /// The base count is 64 for parabolic and ephemeris paths and 32 otherwise. It is scaled by 1
      /// up to quality 1, by 2 up to quality 3, and by 3 above that. Quality 2 on an elliptic path
      /// therefore gives 64 points.
      /// </summary>
      protected virtual int GetPointsCount(int qualityLevel, bool mobile)
      {
        int minDiv = (type == Type.ParabolicExponentialFromPerihelion || type == Type.Ephemeris) ? 64 : 32;

        if (qualityLevel <= -1)
          return 0;
        else if (qualityLevel <= 1)
          return (int)(minDiv * ((mobile) ? 1f : 1f));
        else if (qualityLevel <= 3)
          return (int)(minDiv * ((mobile) ? 1.5f : 2f));
        else
        return (int)(minDiv * ((mobile) ? 2f : 3f));
      }
      
      /// <summary>
      /// Emits a point pair for each two consecutive visible points among the first maxPoints. A
      /// hidden point breaks the chain, so no segment bridges a gap.
      /// </summary>
      public void AttachPointsToLine(Vectrosity.VectorLine line, float limitPointsRatio = 1)
      {
        linePoints.Clear();
        linePointsDateOff.Clear();

        int maxPoints = (int)(limitPointsRatio * points.Length);
        
        int lastIndex = -1;
        for (int i=0; i<maxPoints; i++)
        {
          if (pointsVisible[i])
          {
            if (lastIndex != -1)
            {
              linePoints.Add(points[lastIndex]);
              linePoints.Add(points[i]);
              // Dividing by the ratio makes the truncated line fade fully. With a ratio of 0.5 and
              // 96 points, the pair ending at point 47 gets 47/95 ÷ 0.5 ≈ 0.99.
              linePointsDateOff.Add(pointsDateOff[i] / limitPointsRatio);
            }
            lastIndex = i;
          }
          else
          {
            lastIndex = -1;
          }
        }
        
        // points3 is replaced only when the count differs; otherwise its entries are overwritten
        // in place.
        if (line.points3.Count != linePoints.Count)
        {
          line.points3 = linePoints;
        }
        else
        {
          for (int i=0; i<linePoints.Count; i++)
          {
            line.points3[i] = linePoints[i];
          }
        }
      }

      public void SetRecreateFlag()
      {
        pendingRecreate = true;
      }
    }

    /// <summary>
    /// Spaces the samples evenly over one orbital period, stepping back in time from the current
    /// date. The samples are snapped to a date grid so that most cached positions survive as time
    /// advances.
    /// </summary>
    public class DatePoints_EllipticLinear : DatePoints
    {
      int segmentZero;

      public DatePoints_EllipticLinear(Calc _calc) : base(_calc, Type.EllipticLinear, true) { }

      public override bool UpdatePoints()
      {
        if (base.UpdatePoints() == false) return false;

        // The period is scaled by 365.25. For example, 365.25 days over 30 segments gives 12.175
        // days per step.
        double segJumpDuration = calc.elliptic.orbitalPeriod * 365.25 / segments.Length;
        int newSegmentZero = (int)System.Math.Floor(calc.jd / segJumpDuration);
        
        // The number of grid steps the date moved since the last update. A recreate counts as a
        // full-length shift, so every segment is recomputed.
        int segmentZeroDiff = (pendingRecreate == false) ? newSegmentZero - segmentZero : segments.Length;
        int segmentZeroDiffAbs = System.Math.Abs(segmentZeroDiff);
        segmentZero = newSegmentZero;
        
        if (segmentZeroDiffAbs > 0)
        {
          int start = 0;
          int end = segments.Length - 1;
          // For a partial shift, the cached entries slide and only the uncovered slots are
          // recomputed. With 30 segments and a shift of +2, entries 0..27 move to 2..29 and slots
          // 0 and 1 get new dates. A negative shift slides the other way and refills the tail.
          if (segmentZeroDiffAbs < segments.Length && segmentZeroDiffAbs > 0)
          {
            if (segmentZeroDiff < 0)
            {
              for (int i=0; i<segments.Length-segmentZeroDiffAbs; i++)
              {
                segmentsJD[i] = segmentsJD[segmentZeroDiffAbs+i];
                segments[i] = segments[segmentZeroDiffAbs+i];
              }
              start = segments.Length - segmentZeroDiffAbs;
            }
            else
            {
              for (int i=segments.Length-1; i>=segmentZeroDiff; i--)
              {
                segmentsJD[i] = segmentsJD[i-segmentZeroDiff];
                segments[i] = segments[i-segmentZeroDiff];
              }
              end = segmentZeroDiff - 1;
            }
          }
          
          // Index 0 is the grid date at or before the current date, and each higher index is one
          // step earlier.
          double baseJD = segmentZero * segJumpDuration;
          for (int i=start; i<=end; i++)
          {
            segmentsJD[i] = baseJD - i * segJumpDuration;
            calc.CalcJDPosition(segmentsJD[i], ref segments[i]);
          }
        }
        
        // The polyline is the current position, then the cached samples going back in time, then
        // the current position again to close the loop.
        for (int i=0; i<segments.Length; i++)
        {
          points[i+1] = segments[i];
        }
        calc.CalcJDPosition(calc.jd, ref points[0]);
        points[points.Length-1] = points[0];
  
        // The offset is linear: 0 at the current position and 1 at the closing copy.
        for (int i=0; i<points.Length; i++)
        {
          pointsDateOff[i] = (float)i / (points.Length - 1);
        }
        
        pendingRecreate = false;

        return true;
      }
    }
    
    /// <summary>
    /// Samples one elliptic period centred on the nearest perihelion. The spacing is cubic, so
    /// samples cluster near perihelion, and the cache is rebuilt only when the date drifts more
    /// than half a period away.
    /// </summary>
    public class DatePoints_EllipticExponentialFromPerihelion : DatePoints
    {
      float perihelionJD;

      public DatePoints_EllipticExponentialFromPerihelion(Calc _calc) : base(_calc, Type.EllipticExponentialFromPerihelion, true) { }

      protected override int GetPointsCount(int qualityLevel, bool mobile)
      {
        return (int)(base.GetPointsCount(qualityLevel, mobile) * 1.5f);
      }
      
      public override bool UpdatePoints()
      {
        if (base.UpdatePoints() == false) return false;

        var periodInDays = calc.elliptic.orbitalPeriod * 365.25f;

        // Both dates are compared as floats, and perihelionJD is also stored as a float.
        if (pendingRecreate || Mathf.Abs((float)calc.jd - (float)perihelionJD) > periodInDays * 0.5f)
        {
          float newPerihelionJD = (float)Calculations.CalculateNearestPerihelion(calc, double.NaN, 20, true);
          perihelionJD = newPerihelionJD;

          float timeMax = periodInDays / 2;     // Number of days between perihelion and min (and max)
          
          // Segment mid holds the perihelion. Index mid−i lies at −halfPeriod·(i/mid)³ from it and
          // index mid+i at +halfPeriod·(i/mid)³. With 46 segments, mid is 23, and the i < mid
          // check keeps mid+i at or below 45.
          int mid = segments.Length / 2;
          segmentsJD[mid] = newPerihelionJD;
          calc.CalcJDPosition(segmentsJD[mid], ref segments[mid]);
          for (int i=1; i<=mid; i++)
          {
            float t = (float)i / mid;
            float t3 = t * t * t;

            segmentsJD[mid - i] = newPerihelionJD - timeMax * t3;
            calc.CalcJDPosition(segmentsJD[mid - i], ref segments[mid - i]);

            if (i < mid)
            {
              segmentsJD[mid + i] = newPerihelionJD + timeMax * t3;
              calc.CalcJDPosition(segmentsJD[mid + i], ref segments[mid + i]);
            }
          }
        }
        
        // The index of the segment interval holding the current date. It is -1 before the first
        // sample and the last index after the final one.
        int closestIndex = -1;
        if (calc.jd < segmentsJD[0])
        {
          closestIndex = -1;
        }
        else if (calc.jd > segmentsJD[segmentsJD.Length-1])
        {
          closestIndex = segmentsJD.Length-1;
        }
        else
        {
          for (int i=0; i<segmentsJD.Length-1; i++)
          {
            if (calc.jd >= segmentsJD[i] && calc.jd <= segmentsJD[i+1])
            {
              closestIndex = i;
              break;
            }
          }
        }
        
        // The polyline starts at the current position and walks backward through the samples. It
        // wraps from index 0 to the end and comes back to just after the current date, then closes
        // on points[0].
        int pointIndex = 0;
        calc.CalcJDPosition(calc.jd, ref points[pointIndex++]);
        for (int i=closestIndex; i>=0; i--)
        {
          points[pointIndex++] = segments[i];
        }
        for (int i=segments.Length-1; i>closestIndex; i--)
        {
          points[pointIndex++] = segments[i];
        }

        points[pointIndex] = points[0];

        for (int i=0; i<points.Length; i++)
        {
          pointsDateOff[i] = (float)i / (points.Length - 1);
        }

        pendingRecreate = false;
				
        return true;
      }
    }
    
    /// <summary>
    /// Samples an open parabolic path across its available dates. The cubic spacing is centred on
    /// perihelion, and the spans before and after perihelion can differ in length.
    /// </summary>
    public class DatePoints_ParabolicExponentialFromPerihelion : DatePoints
    {
      float perihelionJD;
      
      public DatePoints_ParabolicExponentialFromPerihelion(Calc _calc) : base(_calc, Type.ParabolicExponentialFromPerihelion, false) { }

      protected override int GetPointsCount(int qualityLevel, bool mobile)
      {
        return (int)(base.GetPointsCount(qualityLevel, mobile) * 1.5f);
      }
      
      public override bool UpdatePoints()
      {
        if (base.UpdatePoints() == false) return false;

        // The cached dates depend only on the perihelion and the available range, so they are
        // recomputed only on a recreate.
        if (pendingRecreate)
        {
          CalcParabolic c = calc.parabolic;
          perihelionJD = c.tp;
          float timeRefMin = (float)c.tp - (float)c.jd_available_min;
          float timeRefMax = (float)c.jd_available_max  - (float)c.tp;

          int mid = segments.Length / 2;
          segmentsJD[mid] = (float)perihelionJD;
          calc.CalcJDPosition(segmentsJD[mid], ref segments[mid]);
          for (int i=1; i<=mid; i++)
          {
            float t = (float)i / mid;
            float t3 = t * t * t;
            
            segmentsJD[mid - i] = (float)perihelionJD - timeRefMin * t3;
            segmentsJD[mid + i] = (float)perihelionJD + timeRefMax * t3;
            calc.CalcJDPosition(segmentsJD[mid - i], ref segments[mid - i]);
            calc.CalcJDPosition(segmentsJD[mid + i], ref segments[mid + i]);            
          }
        }
        
        int closestIndex = -1;
        if (calc.jd < segmentsJD[0])
        {
          closestIndex = -1;
        }
        else if (calc.jd > segmentsJD[segmentsJD.Length-1])
        {
          closestIndex = segmentsJD.Length-1;
        }
        else
        {
          for (int i=0; i<segmentsJD.Length-1; i++)
          {
            if (calc.jd >= segmentsJD[i] && calc.jd <= segmentsJD[i+1])
            {
              closestIndex = i;
              break;
            }
          }
        }
        
        // A NaN position means no current point can be placed. The method returns before clearing
        // pendingRecreate, so the flag keeps whatever value it had.
        Vector3 calcPoint = calc.CalcJDPosition(calc.jd);
        if (float.IsNaN(calcPoint.x)) return false;
        
        // Samples are laid out from the latest date to the earliest. The current position goes in
        // just before the sample at closestIndex, or at the end when the date precedes every
        // sample.
        int pointIndex = 0;
        for (int i=segments.Length-1; i>=0; i--)
        {
          if (closestIndex == i)
          {
            points[pointIndex++] = calcPoint;
          }
          
          points[pointIndex++] = segments[i];
        }
        if (closestIndex == -1)
        {
          points[pointIndex++] = calcPoint;
        }
        
        // dateZero marks where the fade begins. Points before it are later than the current date,
        // and the loop below keeps them at offset 1, so the Directional fade hides them. When
        // dateZero stays -1, every point stays hidden.
        int dateZero = -1;
        if (closestIndex == segments.Length - 1)
        {
          // After perihelion
          dateZero = 0;
        }
        else if (closestIndex <= 0)
        {
          // Before perihelion
          dateZero = -1;
        }
        else
        {
          // Inside available dates
          float dist = float.MaxValue;
          for (int i=0; i<points.Length; i++)
          {
            float d = Vector3.Distance(points[i], calcPoint);
            if (dist > d)
            {
              dist = d;
              dateZero = i;
            }
          }
        }
        
        // Points at dateZero or before it keep offset 1. Later points grow linearly from dateZero.
        for (int i=0; i<points.Length; i++)
        {
          pointsDateOff[i] = 1;
        }
        
        if (dateZero != -1)
        {
          for (int i=dateZero + 1; i<points.Length; i++)
          {
            pointsDateOff[i] = (float)(i - dateZero) / (points.Length - 1);
          }
        }
        
        pendingRecreate = false;
				
        return true;
      }      
    }

    /// <summary>
    /// Samples an ephemeris table backward from the current date. The look-back window is one fifth
    /// of the table's span, trimmed so it never starts before the first table date.
    /// </summary>
    public class DatePoints_Ephemeris : DatePoints
    {
      public DatePoints_Ephemeris(Calc _calc) : base(_calc, Type.Ephemeris, false) { }

      public override bool UpdatePoints()
      {
        if (base.UpdatePoints() == false) return false;

 				CalcEphemeris c = calc.ephemeris;
        
        // Ephemeris JDs have a minimum Date and a maximum Date
        double jdMax = c.jds[c.jds.Length-1];
        double jdMin = c.jds[0];
        // For a 1000-day table and a date 100 days after its start, the window would open 200 days
        // back. It is clamped to the start, which leaves a 100-day window.
        double jdtMinEphem = jdMax - jdMin;
        
        double jdToUse = calc.jd;
				double jdCheck = jdToUse - jdtMinEphem * 0.2;
				if (jdCheck < jdMin) jdCheck = jdMin;
        
				// With that 100-day window and 64 points, the samples are 1.5625 days apart.
				double jdtMinToDisplay = (jdToUse - jdCheck) / points.Length;

        for (int i=0; i<points.Length; i++)
        {
          points[i] = calc.CalcJDPosition(calc.jd - jdtMinToDisplay * i);
          pointsDateOff[i] = (float)i / points.Length;
          // Cubing the offset keeps recent points nearly opaque and fades older ones faster. At
          // i/n = 0.5 the offset is 0.125.
          pointsDateOff[i] = pointsDateOff[i] * pointsDateOff[i] * pointsDateOff[i];
        }

        pendingRecreate = false;
				
        return true;
			}
    }
  }

}
