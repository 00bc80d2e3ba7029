using UnityEngine;
using UnityEngine.UI;
using DrariFen;
using DrariFen.UI;

namespace DrariFen.ViewAddons
{
  public class AutoAmbient : ViewAddon
  {
    public Color colorMaxSchematic = Color.white;
    public Color colorMaxRealistic = Color.white;
    /// <summary>
    /// The light multiplier reached when final is 0; at final 1 lights are left unchanged.
    /// </summary>
    public float multiplyLightWithoutAmbient = 1.25f; //so that the planets don't perish completely black

    private Color overrideAmbientColor;
    private float overrideAmbientPercent;

    public void OverrideAmbientColor(Color _overrideAmbientColor, float _overrideAmbientPercent = 1)
    {
      overrideAmbientColor = _overrideAmbientColor;
      overrideAmbientPercent = _overrideAmbientPercent;
    }

    public void ClearOverrideAmbientColor()
    {
      overrideAmbientPercent = 0;
    }

    protected override void Register()
    {
      base.Register();
      view.onUpdateView_AfterLightsReady -= UpdateAutoAmbient;
      view.onUpdateView_AfterLightsReady += UpdateAutoAmbient;
    }
    protected override void Unregister()
    {
      base.Unregister();
      view.onUpdateView_AfterLightsReady -= UpdateAutoAmbient;
    }

    private void UpdateAutoAmbient()
    {
      float screenWidth = CanvasUtils_Scaler.ScreenWidth;
      float screenHeight = CanvasUtils_Scaler.ScreenHeight;
      // Width over height; for example, 1920x1080 gives about 1.78.
      float screenHeight16_9 = (screenWidth / screenHeight) * 1f;

      //amount of extra ambient color that is added (from objects that unlit the camera completely
      float weight = 1;

      //ambient can avoid black when a large object is near the camera and we don't use realistic sizes
      if (view.addons.schematizer.schematizeSizes < 1)
      {
        // Only when sizes are schematized below 1. Each nearby, lit, visible planet, moon or dwarf
        // lowers weight by its screen coverage times light exposure times visibility.
        foreach (Element elem in view.elements)
        {
          //only bodies that are a planet, moon or dwarf (we don't use shadows or other lights)
          if (elem.view == null)
            continue;
          if (elem.viewGroup == null)
            continue;
          Body body = elem.body;
          if (body == null)
            continue;
          if (body.type != Body.BodyType.Planet
            && body.type != Body.BodyType.Moon
            && body.type != Body.BodyType.Dwarf)
            continue;

          //don't use backsided objects
          if (elem.transformPosition.z < 0)
            continue;

          //calculate circular apperance from the camera, how percentualy much is it occupying visible screen
          int space = elem.viewGroup.space;
          Vector3 pos = elem.transformPosition;
          float dist = pos.magnitude;
          float radius = elem.radius.GetSize(space);
          // Bodies farther than 100 radii are ignored.
          if (dist / radius > 100) //far away objects should not influence the camera
            continue;

          //light exposure
          float lightExposure = -1;
          // Takes the best dot over the group's lights. With no lights it stays -1, which maps to
          // exposure 0 and skips the body.
          for (int i = 0; i < body.viewGroup.lights.Count; i++)
          {
            Light light = body.viewGroup.lights[i];

            //calculate light dot exposure
            float dot = Vector3.Dot(light.type == LightType.Directional ? light.transform.rotation * Vector3.forward
              : -(light.transform.position - pos).normalized, pos.normalized);

            if (lightExposure < dot)
              lightExposure = dot;
          }

          float startLightExposure = -0.9f; //directional lights are at 0
          float endLightExposure = 0f; //directional lights are at 0
          // Maps a dot of -0.9..0 to 0..1; for example, -0.45 gives 0.5.
          float lightExposure01 = Mathf.Clamp01((lightExposure - startLightExposure) / (endLightExposure - startLightExposure));

          //saturn ring hack (should be fixed with better lights!)
          if (body.id == "saturn")
            lightExposure01 = 1f;

          if (lightExposure01 <= 0)
            continue;

          //visibility
          float visibility = view.camera.PercentInsideScreen(pos, radius);

          //saturn ring hack (should be fixed with better lights!)
          if (body.id == "saturn")
            visibility = 1f;

          if (visibility <= 0)
            continue;

          float screenHorizontalSize = view.camera.SphereScreenSizePer(dist, radius) * 0.5f;

          // Area of a circle with half the screen size, divided by the aspect ratio.
          float percentOfScreenVisible = (Mathf.PI * screenHorizontalSize * screenHorizontalSize) / screenHeight16_9;

          //make ambient more noticeable for rings (should be fixed with better lights!)
          float startPercentOfScreenVisible = 0.0001f;
          float endPercentOfScreenVisible = 0.01f;
          if (body.id == "saturn")
          {
            startPercentOfScreenVisible = 0.00001f;
            endPercentOfScreenVisible = 0.001f;
          }

          // With the default range, coverage 0.00505 maps to 0.5.
          float percentOfScreenVisible01 = Mathf.Clamp01((percentOfScreenVisible - startPercentOfScreenVisible) / (endPercentOfScreenVisible - startPercentOfScreenVisible));
          if (percentOfScreenVisible01 <= 0)
            continue;

          //set weight
          weight -= percentOfScreenVisible01 * lightExposure01 * visibility;
          // Below 0 nothing changes after the clamp, so the loop stops.
          if (weight <= 0)
            break;
        }
      }
      weight = Mathf.Clamp01(weight);

      //set final ambient light
      float final = view.addons.schematizer.schematizeSizes + (1 - view.addons.schematizer.schematizeSizes) * weight;
      Color colorMax = Color.Lerp(colorMaxRealistic, colorMaxSchematic, view.addons.schematizer.schematizeSizes);
      Color ambient = Color.Lerp(Color.black, colorMax, final);

      if (overrideAmbientPercent > 0)
        ambient = Color.Lerp(ambient, overrideAmbientColor, overrideAmbientPercent);

      RenderSettings.ambientLight = ambient;

      //final light multiplications (ensure we keep relaity mesh visibility)
      for (int g = 0; g < view.groups.Count; g++)
      {
        for (int l = 0; l < view.groups[g].lights.Count; l++)
        {
          // Multiplies whatever intensity each light already has. For example, final 0 with the
          // default 1.25 gives 1.25 times.
          view.groups[g].lights[l].intensity *= Mathf.Lerp(1, multiplyLightWithoutAmbient, 1 - final);
        }
      }
    }

  }
}
