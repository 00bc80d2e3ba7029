/*
 * Extends Terrain with per-frame fog, ambient light, shadow distance, fog-particle alpha and
 * reflection-probe tint, driven by the light's angle from straight down. On the first pre-render
 * camera of a frame it saves the global RenderSettings and QualitySettings.shadowDistance and
 * writes its own values; each camera also sets fog start from its own near plane.
 * OnPostRenderCamera counts cameras and restores the saved values when the count reaches
 * activeProxyCamerasCount, so both callbacks must fire once per camera per frame. Light occlusion
 * runs with the listed objects temporarily deactivated.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace DrariFen
  {
  public class TerrainAdvanced : Terrain 
    {
    #region Subclasses
    /// <summary>
    /// Snapshot of the global settings this class overwrites; Load writes back exactly what Save
    /// read.
    /// </summary>
    private class RenderSettingsArchive
      {
      bool fog;
      Color fogColor;
      float fogStartDistance;
      float fogEndDistance;
      float fogDensity;
      FogMode fogMode;
      Color ambientLight;
      float shadowDistance;

      public void Save()
        {
        fog = RenderSettings.fog;
        fogColor = RenderSettings.fogColor;
        fogStartDistance = RenderSettings.fogStartDistance;
        fogEndDistance = RenderSettings.fogEndDistance;
        fogDensity = RenderSettings.fogDensity;
        fogMode = RenderSettings.fogMode;
        ambientLight = RenderSettings.ambientLight;
        shadowDistance = QualitySettings.shadowDistance;
        }

      public void Load()
        {
        RenderSettings.fog = fog;
        RenderSettings.fogColor = fogColor;
        RenderSettings.fogStartDistance = fogStartDistance;
        RenderSettings.fogEndDistance = fogEndDistance;
        RenderSettings.fogDensity = fogDensity;
        RenderSettings.fogMode = fogMode;
        RenderSettings.ambientLight = ambientLight;
        QualitySettings.shadowDistance = shadowDistance;
        }
      }
    #endregion

    #region Enums
    public enum AmbientType
      {
      None,
      Single,
      DayNight
      }
    #endregion

    public bool enableFog;
    public Color fogColor = Color.white;
    public Color fogColorNight = Color.black;
    public Color fogColorOnSunRiseAndSet = Color.white;
    private Color fogColorSave = Color.white;
    public FogMode fogMode = FogMode.Linear;
    public float fogStartDistance;
    public float fogEndDistance = 500f;
    public float fogDensity = 0.05f;

    public GameObject[] ignoreCollidersInLightOccluson;
    /// <summary>
    /// activeSelf of each ignored object before the occlusion test, used to restore it afterward.
    /// </summary>
    private bool[] ignoreCollidersInLightOcclusonActive;

    public float multiplyLightIntensity = 1f;

    public AmbientType ambientType;
    public Color ambientColor;
    public Color ambientColorDay;
    public Color ambientColorNight;

    public ParticleSystem fogParticles;
    /// <summary>
    /// Original alpha keys of the fog particles, captured once so each frame scales from them
    /// rather than from already faded values.
    /// </summary>
    GradientAlphaKey[] fogParticlesAlphaKeys;

    public ReflectionProbe reflectionProbe;
    public Color reflectionProbeColorDay = Color.white;
    public Color reflectionProbeColorNight = Color.black;

    public UnityEngine.Terrain[] unityTerrainFlushOnLightIntensityChange;

    #region Reverting to Pre-Render DrariFen Render Settings
    RenderSettingsArchive renderSettingsArchive = new RenderSettingsArchive();
    /// <summary>
    /// Frame numbers tell the first pre-render and post-render callback of each frame apart from
    /// later cameras.
    /// </summary>
    int preRenderFrame = -1;
    int postRenderFrame = -1;
    int postRenderCameraCount;
    #endregion

    #region LOD
    protected override void FinalizeView_Layer()
      {
      base.FinalizeView_Layer();

      if (view != null && reflectionProbe != null)
        {
        // The probe renders only the view group's layer; the mask has just that bit set, e.g.
        // layer 8 gives 256.
        reflectionProbe.cullingMask = 1 << viewGroup.layer;
        }
      }
    #endregion

    #region Light Occlusion
    public override float CalculateLightOcclusionIntensity(MSpace lightViewPositon)
      {
      if (ignoreCollidersInLightOccluson == null) 
        {
        return (base.CalculateLightOcclusionIntensity(lightViewPositon));
        }

      // Reallocates only when the length of the ignore list has changed.
      if (ignoreCollidersInLightOcclusonActive == null || ignoreCollidersInLightOcclusonActive.Length != ignoreCollidersInLightOccluson.Length)
        {
        ignoreCollidersInLightOcclusonActive = new bool[ignoreCollidersInLightOccluson.Length];
        }

      for (int i = 0; i < ignoreCollidersInLightOccluson.Length; i++)
        {
        ignoreCollidersInLightOcclusonActive[i] = ignoreCollidersInLightOccluson[i].activeSelf;
        // Deactivated so their colliders do not block the base class's rays; their earlier state
        // is restored afterward.
        ignoreCollidersInLightOccluson[i].SetActive(false);
        }

      float result = base.CalculateLightOcclusionIntensity(lightViewPositon);

      for (int i = 0; i < ignoreCollidersInLightOccluson.Length; i++)
        {
        ignoreCollidersInLightOccluson[i].SetActive(ignoreCollidersInLightOcclusonActive[i]);
        }

      return (result);
      }
    #endregion
  
    #region Update
    protected override void UpdateProxyLight()
      {
      base.UpdateProxyLight();
      if (light != null) 
        {
        // Forces very high shadow resolution after the base has set up the light.
        light.shadowResolution = LightShadowResolution.VeryHigh;
        }
      }
    #endregion

    #region Darkness 
    public override void OnPreRenderCamera(Camera camera)
      {
      if (preRenderFrame != Time.frameCount)
        {
        preRenderFrame = Time.frameCount;
        // This is the first camera we are seeing of this terrain
        renderSettingsArchive.Save();

        // Shadowing optimization
        if (lightShadows != LightShadows.None)
          {
          // Shadow distance follows the camera's distance from the origin, e.g. 100 gives 140.
          QualitySettings.shadowDistance = cameraPosition.magnitude * 1.2f + 20f;
          }

        // Calculate sky darkness first
        Color _fogColor = fogColor;
        Color _ambientColor = ambientColor;

        if (enableFog || fogParticles != null || ambientType == AmbientType.DayNight)
          {
          // The angle is 0 when the light points straight down and grows toward the horizon and
          // beyond.
          float sunLightAngle = Vector3.Angle(Vector3.down, lightRotation * Vector3.forward);

          if (enableFog)
            {
            // Do not allow this to go past 95, making it much darker.  The 1-x function is much more linear
            float t = 1f - Mathf.Clamp01((sunLightAngle - 75f) / (20f));
            // t is 1 up to 75 degrees and 0 from 95; above 0.5 it blends sunrise into day, below
            // it night into sunrise. At 80 degrees t is 0.75, halfway from sunrise to day fog, and
            // at 85 it is exactly the sunrise color.
            if (t > 0.5f)
              {
              _fogColor = Color.Lerp(fogColorOnSunRiseAndSet, fogColor, (t - 0.5f) * 2f);
              }
            else
              {
              _fogColor = Color.Lerp(fogColorNight, fogColorOnSunRiseAndSet, t * 2f);
              }
            }

          if (fogParticles != null)
            {
            ParticleSystem.ColorOverLifetimeModule cm = fogParticles.colorOverLifetime;

            // Setup and store original alpha settings
            Gradient g = cm.color.gradient;
            GradientAlphaKey[] alphaKeys = g.alphaKeys;
            if (fogParticlesAlphaKeys == null)
              {
              fogParticlesAlphaKeys = new GradientAlphaKey[alphaKeys.Length];
              for (int i = 0; i < alphaKeys.Length; i++) 
                {
                fogParticlesAlphaKeys[i] = new GradientAlphaKey(alphaKeys[i].alpha, alphaKeys[i].time);
                }
              }

            // Full particle visibility up to 60 degrees and none from 80; 70 gives 0.5.
            float dayTimeV = 1f - Mathf.Clamp01((sunLightAngle - 60f) / (20f));

            // Visibility is affected by camera altitude
            // Below 15 is max visibility, fully faded out at 165
            float fogHeigthV = 1f - Mathf.Clamp01((cameraPosition.magnitude - 15f) / (150f));

            for (int i = 0; i < alphaKeys.Length; i++)
              {
              // The height factor is raised to the fourth power: altitude 90 gives 0.5, so 0.0625,
              // and at 70 degrees each alpha is scaled by 0.03125.
              alphaKeys[i].alpha = Mathf.Lerp(0f, fogParticlesAlphaKeys[i].alpha, dayTimeV * Mathf.Pow(fogHeigthV, 4f));
              }
            g.SetKeys(g.colorKeys, alphaKeys);

            // Gradient edits take effect only when assigned back through the module.
            cm.color = g;
            }

          if (ambientType == AmbientType.DayNight)
            {
            // Do not allow this to go past 90, making it much darker
            float t = Mathf.Clamp01((sunLightAngle - 70f) / (20f));
            // Ambient is fully day up to 70 degrees and fully night from 90; the reflection probe
            // background uses the same blend.
            _ambientColor = Color.Lerp(ambientColorDay, ambientColorNight, t);

            if (reflectionProbe != null)
              {
              reflectionProbe.backgroundColor = Color.Lerp(reflectionProbeColorDay, reflectionProbeColorNight, t);
              }
            }
          }


        // With AmbientType.None the saved scene ambient light is left unchanged.
        if (ambientType != AmbientType.None)
          {
          RenderSettings.ambientLight = _ambientColor;
          }

        // FOG
        RenderSettings.fog = enableFog;
        if (RenderSettings.fog)
          {
          RenderSettings.fogColor = _fogColor;
          RenderSettings.fogMode = fogMode;
          RenderSettings.fogDensity = fogDensity;
          }
        }

      // Runs for every camera, not just the first, because each can have a different near plane;
      // start 0 with near 0.5 gives -1.
      if (RenderSettings.fog)
        {
        RenderSettings.fogStartDistance = fogStartDistance - camera.nearClipPlane * 2f;
        RenderSettings.fogEndDistance = fogEndDistance;
        }
      }

    public override void OnPostRenderCamera(Camera camera)
      {
      if (postRenderFrame != Time.frameCount)
        {
        postRenderFrame = Time.frameCount;
        // Resets the count on the first post-render callback of a new frame.
        postRenderCameraCount = 0;
        }
      postRenderCameraCount++;

      // If fewer cameras render than activeProxyCamerasCount, the saved settings are not restored
      // this frame.
      if (postRenderCameraCount == activeProxyCamerasCount)
        {
        // Last camera of this terrain, revert
        renderSettingsArchive.Load();
        }
      }
    #endregion
    }
  }
