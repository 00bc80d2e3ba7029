/*
 * Draws the orbit or trajectory of a body as a Vectrosity spline and gives each segment its own
 * alpha. The nested date-point helper samples positions from the CalcOrbital component at chosen
 * JD values. Non-comets get evenly spaced samples, comets get samples packed cubically around
 * perihelion, and the samples are ordered so the path starts at the body. A date change only sets
 * a flag; LateUpdate then picks a sample quality from the Unity quality level, rebuilds the
 * samples and raises updatePending. UpdateOnChange then turns segment positions or
 * distance-along-path values into per-segment alpha. UpdateOnChange reads Line directly, so it
 * relies on CreateLines having created it.
 */
using UnityEngine;
using System.Collections.Generic;
using Vectrosity;
public class OrbitalLine : LinesManager
{
    private CalcOrbital _calc = null;
    public CalcOrbital calc
    {
        get
        {
            // The lookup runs on first access and is cached; if the object has no CalcOrbital the
            // field stays null and the lookup repeats on every access.
            if (_calc == null) _calc = GetComponent<CalcOrbital>();
            return _calc;
        }
    }
    public Material M_Line;
    VectorLine Line;
    public Color LineColor;
    /// <summary>
    /// Line width used by CreateLines until SetWeight replaces it.
    /// </summary>
    private float Weight = 2.5f;
    public class ColorSet { public Color def, over, sel; 
        public ColorSet(Color _def, Color _over, Color _sel) {
            def = _def; over = _over; sel = _sel;
        }
        public Color Get(bool _over, bool _sel)
        {
            // Hover takes priority over selection, so Get(true, true) returns over; def is
            // returned only when neither flag is set.
            return _over ? over : _sel ? sel : def;
        }
    };
    public static ColorSet LineColorPlanets = new ColorSet(
        new Color(0.31372549f, 0.39215687f, 1f, 0.35f),
        new Color(1f, 1f, 1f, 1f),
        new Color(0f, 1f, 0.96078431f, 1f)
        );
    public static ColorSet LineColorDwarfs = new ColorSet(
        new Color(1f, 0.31372549f, 0f, 0.4f),
        new Color(1f, 1f, 1f, 1f),
        new Color(1f, 0.627451f, 0.31372549f, 1f)
        );
    public static ColorSet LineColorComets = new ColorSet(
        new Color(0.31372549f, 1f, 0.54901963f, 0.2f),
        new Color(1f, 1f, 1f, 1f),
        new Color(0.31372549f, 1f, 0.54901963f, 0.6f)
        );
    /// <summary>
    /// Holds the sampled path: points feeds the spline, pointsSegments and pointsSegmentsJD are
    /// cached samples and their JD values, and segmentsDrawOrbitalDistancePercent holds one 0..1
    /// value per drawn segment that UpdateOnChange uses for fading.
    /// </summary>
    [System.Serializable]
    public class OrbitalLineDatePoints
    {
        public enum Quality
        {
            none,
            low,
            med,
            high
        }
        public enum Type
        {
            EllipticLinear, EllipticExponentialFromPerihelion,
            ParabolicExponentialFromPerihelion
        }
        public Type type;
        public int pointsCount;
        public int pointsCountDraw;
        public int segmentsCount;
        public Vector3[] points;
        public Vector3[] pointsSegments;
        public float[] pointsSegmentsJD;
        public float[] segmentsDrawOrbitalDistancePercent;
        public CalcOrbital calc;
        VectorLine line;
        /// <summary>
        /// JD of the perihelion the comet samples were built around; null forces a full resample.
        /// </summary>
        float? perihelionJD;
        public Quality quality;
        /// <summary>
        /// Segment bucket index from the last linear update; null means no valid cached samples, so
        /// the next update recomputes all of them.
        /// </summary>
        int? elliticLinearSegmentZero;
        public void Set(CalcOrbital _calc, VectorLine _line, Quality _quality)
        {
            // Reconfigures only when calc, line or quality differ, clearing both caches so the
            // next sampling starts from scratch; UpdatePoints runs on every call either way.
            if (calc != _calc || line != _line || quality != _quality)
            {
                calc = _calc;
                // Non-comets always sample linearly; comets with a positive period use the
                // elliptic perihelion layout, and comets with zero or negative period use the
                // parabolic one.
                type = Type.EllipticLinear;
                if (calc.GetComponent<SolarBody>().type == SolarBody.Type.Comet)
                {
                    if (calc.orbitalPeriod > 0)
                        type = Type.EllipticExponentialFromPerihelion;
                    else
                        type = Type.ParabolicExponentialFromPerihelion;
                }
                elliticLinearSegmentZero = null;
                perihelionJD = null;
                line = _line;
                quality = _quality;
                UpdatePointsCount();
            }
            UpdatePoints();
        }
        /// <summary>
        /// Base count times a quality factor, for example EllipticLinear at med on desktop is 32 *
        /// 2 = 64, and a comet at high is 48 * 3 = 144.
        /// </summary>
        int GetPointsCount(Type _type, Quality _quality, bool isMobile)
        {
            int c = 0;
            switch (_type)
            {
                case Type.EllipticLinear: c = 32; break;
                case Type.EllipticExponentialFromPerihelion: c = 48; break;
                case Type.ParabolicExponentialFromPerihelion: c = 48; break;
            }
            switch (_quality)
            {
                case Quality.none: c = 0; break;
                case Quality.low: c = (int)(c * (isMobile ? 1f : 1f)); break;
                case Quality.med: c = (int)(c * (isMobile ? 1.5f : 2f)); break;
                case Quality.high: c = (int)(c * (isMobile ? 2f : 3f)); break;
            }
            return c;
        }
        public void UpdatePointsCount()
        {
            // Fixed to false, so only the desktop multipliers take effect.
            bool isMobile = false;
            int pc = GetPointsCount(type, quality, isMobile);
            // Elliptic layouts place the body at both the first and last point around the samples,
            // so samples = points - 2 (32 gives 30); the parabolic layout inserts the body once,
            // so samples = points - 1 (48 gives 47).
            int sc = pc - 2 + ((type == Type.EllipticLinear || type == Type.EllipticExponentialFromPerihelion) ? 0 : 1);
            // Returns early only when the count stays at zero; arrays below are reallocated only
            // on a length change, so cached samples survive an unchanged count.
            if (pc == 0 && pc == pointsCount && sc == segmentsCount) return;
            pointsCount = pc;
            pointsCountDraw = pc;
            segmentsCount = sc;
            if (points.Length != pointsCount) points = new Vector3[pointsCount];
            if (pointsSegments.Length != segmentsCount)
            {
                pointsSegments = new Vector3[segmentsCount];
                pointsSegmentsJD = new float[segmentsCount];
            }
            // One percentage per drawn segment, i.e. between each pair of consecutive points.
            if (segmentsDrawOrbitalDistancePercent.Length != (pointsCountDraw - 1))
            {
                segmentsDrawOrbitalDistancePercent = new float[pointsCountDraw - 1];
            }
            // Keeps the VectorLine point count equal to the number of path points.
            if (line != null) line.Resize(pointsCountDraw);
        }
        void UpdatePoints()
        {
            // Quality none leaves the arrays and line untouched.
            if (pointsCount == 0) return;
            switch (type)
            {
                case Type.EllipticLinear: UpdatePointsEllipticLinear(); break;
                case Type.EllipticExponentialFromPerihelion: UpdatePointsEllipticExponentialFromPerihelion(); break;
                case Type.ParabolicExponentialFromPerihelion: UpdatePointsParabolicExponentialFromPerihelion(); break;
            }
        }
        void UpdatePointsEllipticLinear()
        {
            // orbitalPeriod is treated as years here; delta is the JD width of one sample bucket.
            float orbitalPeriodInDays = calc.orbitalPeriod * 365.25f;
            float delta = orbitalPeriodInDays / segmentsCount;
            // Example: a 1-year period and 30 segments give delta 12.175; jd 100 falls in bucket
            // 8.
            int currentSegment = Mathf.FloorToInt(((float)calc.jd) / delta);
            int directionSegment = segmentsCount;
            // Starting at segmentsCount sends a first update past the partial-reuse branch into a
            // full recompute.
            if (elliticLinearSegmentZero != null) directionSegment = currentSegment - elliticLinearSegmentZero.Value;
            int absDirectionSegment = Mathf.Abs(directionSegment);
            elliticLinearSegmentZero = currentSegment;
            if (absDirectionSegment > 0)
            {
                int fromI = 0;
                int toI = segmentsCount - 1;
                // When the bucket moved by less than a full orbit, cached samples are shifted and
                // only the vacated slots are recomputed.
                if (absDirectionSegment < segmentsCount && absDirectionSegment > 0)
                {
                    if (directionSegment < 0)
                    {
                        // Date moved back: entries shift toward index 0 and the tail from
                        // segmentsCount - abs onward is refilled.
                        for (int i = 0; i < segmentsCount - absDirectionSegment; i++)
                        {
                            pointsSegmentsJD[i] = pointsSegmentsJD[absDirectionSegment + i];
                            pointsSegments[i] = pointsSegments[absDirectionSegment + i];
                        }
                        fromI = segmentsCount - absDirectionSegment;
                    }
                    else
                    {
                        // Date moved forward: entries shift toward the end, iterating downward so
                        // no source is overwritten before it is read, and indices 0..direction-1
                        // are refilled.
                        for (int i = segmentsCount - 1; i >= directionSegment; i--)
                        {
                            pointsSegmentsJD[i] = pointsSegmentsJD[i - directionSegment];
                            pointsSegments[i] = pointsSegments[i - directionSegment];
                        }
                        toI = directionSegment - 1;
                    }
                }
                // Sample i sits i buckets behind the start of the current bucket; in the example
                // bucket 8 gives 97.4 - 12.175 * i, and moving to bucket 9 recomputes only index 0
                // at 109.575.
                float dt = ((float)elliticLinearSegmentZero.Value) * delta;
                for (int i = fromI; i <= toI; i++)
                {
                    pointsSegmentsJD[i] = dt - ((float)i) * delta;
                    pointsSegments[i] = (Vector3)calc.CalcJDPosition(pointsSegmentsJD[i]);
                }
            }
            for (int p = 0; p < pointsSegments.Length; p++)
            {
                points[p + 1] = pointsSegments[p];
            }
            // The body's exact position opens and closes the loop, with the cached samples
            // between.
            points[0] = (Vector3)calc.CalcJDPosition(calc.jd);
            points[points.Length - 1] = points[0];
            // Linear ramp from 0 at the body to 1 at the closing point, for example p / 30 for 32
            // points.
            for (int p = 0; p < (pointsCountDraw - 1); p++)
            {
                segmentsDrawOrbitalDistancePercent[p] = ((float)p) / (pointsCountDraw - 2);
            }
            // Fits a spline through the points with one fewer segment than points.
            if (line != null) line.MakeSpline(points, pointsCountDraw - 1);
        }
        void UpdatePointsEllipticExponentialFromPerihelion()
        {
            float orbitalPeriodInDays = calc.orbitalPeriod * 365.25f;
            // Resamples when nothing is cached or the date has drifted more than half a period
            // from the cached perihelion.
            if (perihelionJD == null || Mathf.Abs(((float)calc.jd) - (float)perihelionJD) > orbitalPeriodInDays * .5f)
            {
                float perihelionFoundJD = (float)SCSolarSystem.CalculateNearestPerihelion(calc, null);
                perihelionJD = perihelionFoundJD;
                float halfDeltaOrbitalPeriodInDays = orbitalPeriodInDays * .5f;
                // The perihelion goes in the middle slot, for example 23 of 46 samples for 48
                // points.
                int middleSegment = segmentsCount / 2;
                pointsSegmentsJD[middleSegment] = perihelionFoundJD;
                pointsSegments[middleSegment] = (Vector3)calc.CalcJDPosition(pointsSegmentsJD[middleSegment]);
                for (int i = 1; i <= middleSegment; i++)
                {
                    // Cubic spacing packs samples near perihelion: with middle 23, i = 1 is offset
                    // about 0.00008 of a half period, while i = 23 reaches the full half period at
                    // index 0.
                    float t = ((float)i) / middleSegment;
                    float tt = t * t * t;
                    // descent
                    pointsSegmentsJD[middleSegment - i] = perihelionFoundJD - halfDeltaOrbitalPeriodInDays * tt;
                    pointsSegments[middleSegment - i] = (Vector3)calc.CalcJDPosition(pointsSegmentsJD[middleSegment - i]);
                    // ascent
                    if (i < middleSegment)
                    {
                        pointsSegmentsJD[middleSegment + i] = perihelionFoundJD + halfDeltaOrbitalPeriodInDays * tt;
                        pointsSegments[middleSegment + i] = (Vector3)calc.CalcJDPosition(pointsSegmentsJD[middleSegment + i]);
                    }
                }
            }
            // Finds the sample interval containing the date: -1 before the first sample, the last
            // index after the last one.
            int descentSegment = -1;
            if (calc.jd < pointsSegmentsJD[0]) descentSegment = -1;
            else if (calc.jd > pointsSegmentsJD[pointsSegmentsJD.Length - 1]) descentSegment = pointsSegmentsJD.Length - 1;
            else
                for (int j = 0; j < (pointsSegmentsJD.Length - 1); j++)
                {
                    if (calc.jd >= pointsSegmentsJD[j] && calc.jd <= pointsSegmentsJD[j + 1])
                    {
                        descentSegment = j;
                        break;
                    }
                }
            // Path order: the body, earlier samples back to index 0, then the latest samples back
            // to the one just after the body, then the body again; total segmentsCount + 2 points.
            int k = 0;
            points[k++] = (Vector3)calc.CalcJDPosition(calc.jd);
            for (int p = descentSegment; p >= 0; p--)
            {
                points[k++] = pointsSegments[p];
            }
            for (int p = pointsSegments.Length - 1; p > descentSegment; p--)
            {
                points[k++] = pointsSegments[p];
            }
            points[k] = points[0];
            if (line != null) line.MakeSpline(points, pointsCountDraw - 1);
            for (int p = 0; p < (pointsCountDraw - 1); p++)
            {
                segmentsDrawOrbitalDistancePercent[p] = ((float)p) / (pointsCountDraw - 2);
            }
        }
        void UpdatePointsParabolicExponentialFromPerihelion()
        {
            // Built once from the perihelion time and the available JD range; calc must be a
            // CalcParabolic or the cast throws.
            if (perihelionJD == null)
            {
                CalcParabolic cp = ((CalcParabolic)calc);
                perihelionJD = cp.tp;
                var distanceJDMin = cp.tp - cp.jd_available_min;
                var distanceJDMax = cp.jd_available_max - cp.tp;
                // For 47 samples the middle is 23, and the loop fills 0..22 and 24..46 around it.
                int middleSegment = segmentsCount / 2;
                pointsSegmentsJD[middleSegment] = (float)perihelionJD;
                pointsSegments[middleSegment] = (Vector3)calc.CalcJDPosition((float)perihelionJD);
                for (int i = 1; i <= middleSegment; i++)
                {
                    float t = ((float)i) / middleSegment;
                    float tt = t * t * t;
                    pointsSegmentsJD[middleSegment - i] = (float)perihelionJD - distanceJDMin * tt;
                    pointsSegmentsJD[middleSegment + i] = (float)perihelionJD + distanceJDMax * tt;
                    pointsSegments[middleSegment - i] = (Vector3)calc.CalcJDPosition(pointsSegmentsJD[middleSegment - i]);
                    pointsSegments[middleSegment + i] = (Vector3)calc.CalcJDPosition(pointsSegmentsJD[middleSegment + i]);
                }
            }
            int descentSegment = -1;
            if (calc.jd < pointsSegmentsJD[0]) descentSegment = -1;
            else if (calc.jd > pointsSegmentsJD[pointsSegmentsJD.Length - 1]) descentSegment = pointsSegmentsJD.Length - 1;
            else
                for (int j = 0; j < (pointsSegmentsJD.Length - 1); j++)
                {
                    if (calc.jd >= pointsSegmentsJD[j] && calc.jd <= pointsSegmentsJD[j + 1])
                    {
                        descentSegment = j;
                        break;
                    }
                }
            Vector3 dp = (Vector3)calc.CalcJDPosition(calc.jd);
            // A NaN position leaves points and line as they were.
            if (float.IsNaN(dp.x)) return;
            int k = 0;
            // Latest sample first, with the body inserted just before the sample that precedes it
            // in time; before the first sample the body goes last, after the last sample it goes
            // first.
            for (int p = pointsSegments.Length - 1; p >= 0; p--)
            {
                if (descentSegment == p) points[k++] = dp;
                points[k++] = pointsSegments[p];
            }
            if (descentSegment == -1) points[k++] = dp;
            if (line != null) line.MakeSpline(points, pointsCountDraw - 1);
            // i0 is the spline vertex where the body sits: 0 when it is past the last sample, -1
            // when at or before the first interval, otherwise the vertex nearest the body.
            int i0 = -1;
            if(descentSegment == (pointsSegments.Length - 1)) i0 = 0;
            else if (descentSegment <= 0) i0 = -1;
            else if (line != null)
            {
                float dmin = float.MaxValue;
                for (int i = 0; i < line.points3.Count; i++)
                {
                    float d = Vector3.Distance(line.points3[i], dp);
                    if (dmin > d)
                    {
                        dmin = d;
                        i0 = i; 
                    }
                }
            }
            if (line != null)
            {
                // Vertices before i0 get 1, which fades them out in Trajectory mode, and the ramp
                // from 0 starts at the body.
                for (int p = 0; p < line.points3.Count - 1; p++)
                    segmentsDrawOrbitalDistancePercent[p] = 1f;
                if (i0 != -1)
                    for (int p = i0; p < line.points3.Count - 1; p++)
                        segmentsDrawOrbitalDistancePercent[p] = ((float)p - i0) / (line.points3.Count - 2);
            }
        }
    }
    public OrbitalLineDatePoints datePoints = new OrbitalLineDatePoints(); 
    /// <summary>
    /// One color per drawn segment, reused between updates.
    /// </summary>
    List<Color32> colors = new List<Color32>();
    [System.NonSerialized]
    public float LineOpacity = 1f;
    [System.NonSerialized]
    public float LineDistanceOpacity = 1f;
    bool active = true;
    bool datePending = true;
    public void SetColor(Color C)
    {
        // Unchanged colors skip the redraw flag.
        if (LineColor == C) return;
        LineColor = C;
        updatePending = true;
    }
    public void SetColor(float R, float G, float B, float Alpha)
    {
        SetColor(new Color(R, G, B, Alpha));
    }
    public void SetOpacity(float O)
    {
        if (LineOpacity == O) return;
        // Opacity can also enable or disable the component through UpdateActive.
        LineOpacity = O; UpdateActive(); updatePending = true;
    }
    public void SetWeight(float W)
    {
        // Always raises updatePending even when the width is the same.
        Weight = W;
        if (Line != null) Line.lineWidth = W;
        updatePending = true;
    }
    public void SetActive(bool _active)
    {
        if (active == _active) return;
        active = _active; UpdateActive();
    }
    bool activeForceFromSelected = false;
    public void SetActiveForceFromSelected(bool _active)
    {
        if (activeForceFromSelected == _active) return;
        activeForceFromSelected = _active; UpdateActive();
    }
    void UpdateActive()
    {
        // Enabled when active with nonzero opacity, or when forced by selection regardless of
        // either; a disabled component gets no LateUpdate calls.
        bool _active = (active && (LineOpacity > 0))  || activeForceFromSelected;
        enabled = _active;
    }
    void Awake()
    {
    }
    public enum GraphicsType
    {
        Orbital, OrbitalSelected, Trajectory
    }
    public GraphicsType graphicsType;
    public void SetGraphicsType(GraphicsType _graphicsType)
    {
        if (_graphicsType == this.graphicsType) return;
        this.graphicsType = _graphicsType; this.updatePending = true;
    }
    public override void DestroyLines()
    {
        // Unsubscribes so a destroyed line no longer receives date changes.
        if (calc) calc.OnDateChange -= OnDateChange;
        Line = null;
        base.DestroyLines();
    }
    public override void CreateLines()
    {
        // The line starts empty and is filled by MakeSpline; drawTransform puts the points in the
        // parent's space.
        Line = new VectorLine("OrbitalLine_" + gameObject.name, new List<Vector3>(), Weight, LineType.Continuous, Joins.Fill);
        Line.joins = Joins.None;
        Line.drawTransform = transform.parent;
        Line.texture = Control.A.solarSystem.T_OrbitalLine;
        Line.lineWidth = Weight;
        lines.Add(Line);
        if (calc)
        {
            // Removing first keeps repeated CreateLines calls from subscribing twice.
            calc.OnDateChange -= OnDateChange;
            calc.OnDateChange += OnDateChange;
            // Marks the samples stale so the next LateUpdate rebuilds them.
            OnDateChange();
        }
    }   
    private Vector3 minYPosition = new Vector3(float.NaN, float.NaN, float.NaN);
    void OnDateChange()
    {
        datePending = true;
    }
    /// <summary>
    /// Lowest-y path point; the first result is cached, and nothing in this class resets it.
    /// </summary>
    public Vector3 GetMinYPosition()
    {
        if (!float.IsNaN(minYPosition.x)) return minYPosition;
        // Samples at low quality when the path has never been built.
        if (datePoints.calc == null) datePoints.Set(calc, Line, OrbitalLineDatePoints.Quality.low);
        minYPosition = Vector3.up * float.MaxValue;
        for (int i = 0; i < datePoints.points.Length; i++)
        {
            if (minYPosition.y > datePoints.points[i].y)
                minYPosition = datePoints.points[i];
        }
        return minYPosition;
    }

    int qualityLevel = -1;
    /// <summary>
    /// Rebuilds samples when the date changed or the Unity quality level changed; qualityLevel
    /// starts at -1, so the first frame always rebuilds.
    /// </summary>
    protected override void LateUpdate()
    {
        bool removeLines = false;
        var c = QualitySettings.GetQualityLevel();
        if (qualityLevel != c)
        {
            qualityLevel = c;
            removeLines = true;
        }
        if (datePending || removeLines)
        {
            OrbitalLineDatePoints.Quality quality = OrbitalLineDatePoints.Quality.none;
            // Levels 0..1 give low, 2..3 med, 4 and above high.
            if (qualityLevel <= 1) quality = OrbitalLineDatePoints.Quality.low;
            else if (qualityLevel >= 2 && qualityLevel <= 3) quality = OrbitalLineDatePoints.Quality.med;
            else if (qualityLevel >= 4) quality = OrbitalLineDatePoints.Quality.high;
            datePending = false;
            removeLines = false;
            updatePending = true;
            datePoints.Set(calc, Line, quality);
        }
        base.LateUpdate();
    }
    protected override void UpdateOnChange()
    {
        // Tints the shared material; per-segment alpha comes from the colors below.
        M_Line.SetColor("_TintColor", LineColor);
        Line.material = M_Line;

        
        // Selection forces full opacity regardless of LineOpacity.
        float alpha = activeForceFromSelected ? 1f : LineOpacity;
        // Rebuilds the color list only when the segment count changes.
        if (colors.Count != (Line.points3.Count - 1))
        {
            colors.Clear();
            colors.Capacity = Line.points3.Count - 1;
            for (int i = 0; i < colors.Capacity; i++)
                colors.Add(Color.white);
        }
        switch (graphicsType)
        {
            case GraphicsType.Orbital:
            case GraphicsType.OrbitalSelected:
                {
                    var trans = transform.parent;
                    // Three points spread around the path define the orbit plane's normal.
                    Vector3 p0 = Line.points3[0];
                    Vector3 p1 = Line.points3[(int)(Line.points3.Count / 3f)];
                    Vector3 p2 = Line.points3[(int)(Line.points3.Count / 3f * 2f)];
                    Vector3 p01 = Vector3.Cross(p1 - p0, p2 - p0).normalized;
                    // Camera position projected onto the plane through the parent, in the parent's
                    // local space.
                    Vector3 c0 = trans.worldToLocalMatrix.MultiplyPoint(camera.transform.position - p01 * Vector3.Dot(p01, camera.transform.position - trans.position));
                    // Angle between the normal and the view direction, folded to 0..90: 0 is
                    // face-on, 90 edge-on.
                    float phi = Vector3.Angle(p01, (transform.parent.transform.position - camera.transform.position).normalized);
                    if (phi > 90f) phi = 180f - phi;
                    float orbitOpacity = (phi / 90f);
                    // Remaps so up to 18 degrees gives 0 and 54 degrees gives 0.5.
                    orbitOpacity = Mathf.Clamp01((orbitOpacity - .2f) / .8f);
                    for (int i = 0; i < (Line.points3.Count - 1); i++)
                    {
                        // 1 for points on the camera's side of the orbit, 0 opposite; values below
                        // 0.4 drop to zero, full weight from 0.6, then lifted to 0.2..1.
                        float l = Mathf.Clamp01(Vector3.Dot(Line.points3[i].normalized, c0.normalized) / 2f + .5f);
                        l *= Mathf.Clamp01((l - .4f) / .2f);
                        l = 0.2f + 0.8f * l;
                        // Face-on orbits draw a uniform 0.6; edge-on ones use the near-bright
                        // value, for example raw 0.5 gives 0.4, and at orbitOpacity 0.5 becomes
                        // 0.5.
                        l = Mathf.Clamp01(l  * 1f * orbitOpacity + 0.6f * (1f - orbitOpacity));
                        if (graphicsType == GraphicsType.OrbitalSelected)
                        {
                            // Adds a cubic glow near the body: percent 0 adds 0.8, percent 0.5
                            // adds 0.1.
                            float d = (1f - datePoints.segmentsDrawOrbitalDistancePercent[i]);
                            d = Mathf.Pow(d, 3);
                            l = Mathf.Clamp01(l * .5f + d * .8f);
                        }
                        colors[i] = new Color(1f, 1f, 1f, alpha * l);
                    }
                    Line.smoothColor = false;
                    Line.SetColors(colors);
                }
                break;
            case GraphicsType.Trajectory:
                {
                    if (datePoints.segmentsDrawOrbitalDistancePercent == null || datePoints.segmentsDrawOrbitalDistancePercent.Length == 0)
                        return;
                    // Alpha is 1 - min(1, 1.2 * percent)^1.5: percent 0 gives 1, 0.5 gives about
                    // 0.54, and 0.83 or more gives 0.
                    for (int i = 0; i < datePoints.segmentsDrawOrbitalDistancePercent.Length; i++)
                    {
                        var l = 1f - datePoints.segmentsDrawOrbitalDistancePercent[i];
                        l = 1f - Mathf.Clamp01((1f - l) * 1.2f);
                        l = 1f - Mathf.Pow(1f - l, 1.5f);
                        colors[i] = new Color(1f, 1f, 1f, alpha * l);
                    }
                    Line.smoothColor = false;
                    Line.SetColors(colors);
                }
                break;
        }
        base.UpdateOnChange();
    }

}
