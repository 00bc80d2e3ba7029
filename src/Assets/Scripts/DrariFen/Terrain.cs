/*
 * Terrain element that sizes its clip planes and maximum view distance from its radius and
 * estimates how much of its own geometry hides a light from the camera. The estimate casts physics
 * rays on the terrain's own layer: first downward, then straight toward the light, then at a tilt
 * angle that it bisects to find where the sky opens. GetParentBody climbs the parent target chain
 * to the nearest body, and the listed Unity terrains are flushed when the proxy light direction
 * changes.
 */
using UnityEngine;

namespace DrariFen 
  {
  public class Terrain : ProxyElement
    {
    [SerializeField]
    private UnityEngine.Terrain[] unityTerrainsFlushOnLightDirectionChange;

    public float calculateLightOcclusionAngleFar = 12f;
    public float calculateLightOcclusionAngleNear = 2f;

    private MDist _visibleRadius;
    /// <summary>
    /// Reuses one cached MDist and copies _radius into it before scaling by 1.415, so the factor
    /// never compounds; callers share the returned object and see it change on the next get.
    /// </summary>
    public override MDist visibleRadius
      {
      get
        {
        if (_visibleRadius == null)
          {
          _visibleRadius = new MDist(_radius);
          }
        else
          {
          _visibleRadius.CopyFrom(_radius);
          }
        _visibleRadius.size *= 1.415f;
        return (_visibleRadius);
        }
      }

    #region LOD
    protected override bool UpdateViewNearFar(View view)
      {
      float viewOffsetRight;
      float viewOffsetLeft;
      Vector3 nearV;
      Vector3 farV;
      // Reading visibleRadius here also refreshes _visibleRadius, which viewFar uses below.
      view.camera.FindNearFar(viewPlane, -viewPosition.GetVector(viewPlaneSpace), visibleRadius.GetSize(viewPlaneSpace), out nearV, out farV, out viewOffsetRight, out viewOffsetLeft);

      viewNear.space = viewPlaneSpace;
      // Near is 75% of the near-point distance minus 10% of the radius, floored at 0.00025 radius
      // and then capped at 0.1. For radius 100 and |nearV| 20, 15 - 10 = 5 is capped to 0.1; for
      // |nearV| 10, -2.5 is floored to 0.025. The cap comes last, so it wins for radii above 400.
      viewNear.size = nearV.magnitude * 0.75f;

      // Make sure near is within the terrain radius
      // There is some error when calculating nearV, since it is based on a sphere and not the true terrain geometry
      // So this is a hack to ensure no clipping
      viewNear.size -= radius.GetSize(viewNear.space) * 0.1f;
      if (viewNear.size < radius.GetSize(viewNear.space) * 0.00025f)
        {
        viewNear.size = radius.GetSize(viewNear.space) * 0.00025f;
        }

      if (viewNear.size > 0.1f)
        {
        viewNear.size = 0.1f;
        }


      // Far is the view position's depth plus the enlarged visible radius.
      viewFar.CopyFromZOnly(viewPosition);
      viewFar.AddDist(_visibleRadius);
      viewFar.NormalizeSpace();
      return (true);
      }
    #endregion

    public Body GetParentBody()
      {
      Element.Target target = parentTarget;
      // Stops and returns null at a null or empty target, or at a target with no element.
      while (target != null && !target.IsEmpty())
        {
        Element element = target.GetElementOrCreatedGroupKeyElement();
        if (element == null)
          {
          break;
          }
        if (element.body != null)
          {
          return (element.body);
          }
        target = element.parentTarget;
        }

      return (null);
      }

    #region Light Occlusion
    public override float CalculateLightOcclusionIntensity(MSpace lightViewPositon)
      {
      base.CalculateLightOcclusionIntensity(lightViewPositon);

      Quaternion lightDirection = Quaternion.LookRotation(lightViewPositon.vector.normalized);
      Quaternion lightDirectionIdentity = ConvertViewRotationToIdentitySpace(lightDirection);

      RaycastHit hitInfo;
      // Rays only hit colliders on this object's layer.
      int mask = LayerMask.GetMask(new string[] { LayerMask.LayerToName(gameObject.layer) });

      // Make sure there is terrain below us
      if (!Physics.Raycast(_cameraPosition, Vector3.down, out hitInfo, Mathf.Infinity, mask, QueryTriggerInteraction.Ignore))
        {
        return (0f);
        }

      Vector3 toMoon = lightDirectionIdentity * Vector3.back;

      // See if we are looking directly at the moon
      if (Physics.Raycast(_cameraPosition, toMoon, out hitInfo, Mathf.Infinity, mask, QueryTriggerInteraction.Ignore))
        {
        // A direct hit toward the light means fully occluded.
        return (1f);
        }

      // Slowly back off until we stop hitting terrain, closing in on the largest angle we can stare at the sky toward the moon
      int i = 0;
      float angle = 0f;
      float angleLast = calculateLightOcclusionAngleFar;
      bool hit = false;
      // The tilt axis is perpendicular to world up and the light direction; each ray is rotated
      // about it by angleLast degrees.
      Vector3 axis = Vector3.Cross(Vector3.up, toMoon);
      // Bisection over 20 steps starting at calculateLightOcclusionAngleFar: each step moves
      // angleLast by half the last change, with the sign set by whether this ray and the previous
      // one hit. From 12, a hit gives 6; at 6 a hit then gives 3 and a miss gives 9.
      while (i < 20)
        {
        float angleDelta = angleLast - angle;
        angle = angleLast;

        if (Physics.Raycast(_cameraPosition, Quaternion.AngleAxis(angleLast, axis) * toMoon, out hitInfo, Mathf.Infinity, mask, QueryTriggerInteraction.Ignore))
          {
          angleLast += angleDelta * 0.5f * (hit ? 1f : -1f);
          hit = true;
          }
        else
          {
          // If the ray tilted by the full far angle already misses, the result is 0.
          if (i == 0)
            {
            return (0f);
            }

          angleLast += angleDelta * 0.5f * (hit ? -1f : 1f);
          hit = false;
          }

        i++;
        }

      // Blends two ratios: angleLast 3 with far 12 and near 2 gives A 0.25 and B 0.4 + 0.15 =
      // 0.55, so the result is 0.45.
      float A = Mathf.Clamp01((angleLast) / (calculateLightOcclusionAngleFar));
      float B = Mathf.Clamp01((angleLast) / (calculateLightOcclusionAngleNear)) * 0.4f + A * 0.6f;
      return (1f - B);
      }
    #endregion

    public override void UpdateViewDistanceMax()
      {
      _viewDistanceMax.space = radius.space;
      // Maximum view distance scales with the diameter, expressed in the radius's space.
      _viewDistanceMax.size = View.Camera.QuadDistance(0.003f, 60f) * radius.size * 2f;
      _viewDistanceMax.NormalizeSpace();
      }

    protected override void OnProxyLightDirectionChange()
      {
      // Runs only when the serialized list is assigned.
      if (unityTerrainsFlushOnLightDirectionChange != null)
        {
        foreach (var terrain in unityTerrainsFlushOnLightDirectionChange)
          {
          terrain.Flush();
          }
        }
      }
    }
  }
