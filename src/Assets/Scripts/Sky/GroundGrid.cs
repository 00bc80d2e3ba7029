/*
 * Draws a ground grid from three quads that share one grid texture at successive densities, each
 * tilesDelta times finer than the previous one. The quads are rescaled with camera distance while
 * tile size in the world stays fixed per level. Setters only flag updatePending, and the redraw
 * happens in UpdateOnChange, run from the base class or from UpdateImmediate. There the coarsest
 * layer fades in and the finest fades out as the scale grows, so crossing to the next level is
 * seamless. The whole grid also fades as the view nears the grid's horizon. CreateGridTexture
 * builds the texture with hand-adjusted mipmaps so thin lines stay visible at a distance.
 */
using UnityEngine;
using System.Linq;

public class GroundGrid : ObjectViewUpdater
{
    public int tilesDelta = 9; //how many tiles do we have until the next Grid Layer
    public GameObject quad0;
    public GameObject quad1;
    public GameObject quad2;

    public Color color = Color.white;
    private Color colorLast = Color.white;
    public float opacity = 1.0f;
    public float baseScale = 10.0f;
    public int baseTiles = 20;

    /// <summary>
    /// BaseScaleMult shifts where level switching happens, and CurrentScaleMult enlarges the quads
    /// relative to the camera-based size.
    /// </summary>
    public float BaseScaleMult = 1f;
    public float CurrentScaleMult = 1.5f;
    public bool fadeWithCameraNear = true;

    public int textureSize = defaultTextureSize;
    public TextureType textureType = defaultTextureType;
    public int textureAnisoLevel = defaultTextureAnisoLevel;
    public float textureMipMapBias = defaultTextureMipMapBias;
    public int textureLineWidth = defaultTextureLineWidth; // pixels

    /// <summary>
    /// When set, distance is measured from this point instead of the grid's transform.
    /// </summary>
    public Vector3? center = null;

    /// <summary>
    /// A third alpha factor for tweening, combined with color alpha and opacity.
    /// </summary>
    private float _tweenOpacity = 1f;

    private Material material0;
    private Material material1;
    private Material material2;

    float distance = -1f;
    float scaleRatio = -1f;

    /// <summary>
    /// Starts at -1 so the first update counts as a scale change.
    /// </summary>
    float lastBaseScaleMult = -1f;

    //CallsCache
    bool majorUpdate = true; //en caso de true, forzara cambios en los game objects
    /// <summary>
    /// Cached results of UpdateCameraFocalCenter. CameraAngleTouch is NaN when no fade angle
    /// exists.
    /// </summary>
    Vector3 CameraFocalCenter;
    float CameraAngleTouch;
    Vector3 lastGridPosition;
    float lastCameraDistFromFocal;


    void Awake()
    {
        // Building a texture is costly, so the shared default is used whenever every setting
        // matches the defaults.
        if (textureSize == defaultTextureSize &&
            textureType == defaultTextureType &&
            textureAnisoLevel == defaultTextureAnisoLevel &&
            textureMipMapBias == defaultTextureMipMapBias &&
            textureLineWidth == defaultTextureLineWidth)
            SetTexture(defaultGridTexture);
        else
        {
            Texture2D texture = CreateGridTexture(textureSize, textureType, textureAnisoLevel, textureMipMapBias, textureLineWidth);
            SetTexture(texture);
        }
    }

    public static int defaultTextureSize = 512;
    public static TextureType defaultTextureType = TextureType.Corner;
    public static int defaultTextureAnisoLevel = 2;
    public static float defaultTextureMipMapBias = 0.3f;
    public static int defaultTextureLineWidth = 1;
    static Texture2D _defaultGridTexture = null;
    /// <summary>
    /// Created lazily once and shared by all grids. Its arguments equal the default fields.
    /// </summary>
    public static Texture2D defaultGridTexture
    {
        get
        {
            if (_defaultGridTexture == null)
                _defaultGridTexture = CreateGridTexture(512, TextureType.Corner, 2, 0.3f, 1);
            return _defaultGridTexture;
        }
    }

    void InitMaterial()
    {
		// Renderer.material makes a per-renderer copy. The guard runs this once, so all later
		// writes hit these copies.
		if (material0 != null)
            return;
        material0 = quad0.GetComponent<Renderer>().material;
        material1 = quad1.GetComponent<Renderer>().material;
        material2 = quad2.GetComponent<Renderer>().material;

        quad0.GetComponent<Renderer>().sharedMaterial = material0;
        quad1.GetComponent<Renderer>().sharedMaterial = material1;
        quad2.GetComponent<Renderer>().sharedMaterial = material2;
    }

    public void SetTexture(Texture2D texture)
    {
        InitMaterial();
        material0.SetTexture("_MainTex", texture);
        material1.SetTexture("_MainTex", texture);
        material2.SetTexture("_MainTex", texture);
    }

    public void SetColor(Color _color)
    {
        if (color == _color)
            return;
        color = _color;
        updatePending = true;
    }

    public void SetOpacity(float _opacity)
    {
        if (opacity == _opacity)
            return;
        opacity = _opacity;
        updatePending = true;
    }

    public float tweenOpacity
    {
        get { return _tweenOpacity; }
        set
        {
            if (_tweenOpacity == value)
                return;
            _tweenOpacity = value;
            updatePending = true;
        }
    }

    public void SetBaseScaleMultiply(float _baseScalemultiply)
    {
        if (BaseScaleMult == _baseScalemultiply)
            return;
        BaseScaleMult = _baseScalemultiply;
        updatePending = true;
    }

    public void UpdateImmediate()
    {
        // Clears the flag and redraws in the same call instead of waiting for the next LateUpdate.
        updatePending = false;
        UpdateCameras();
        UpdateOnChange();
    }

    protected override void LateUpdate()
    {
        // color is a public field, so edits that bypass SetColor are caught here.
        if (colorLast != color)
            updatePending = true;
        base.LateUpdate();
    }

    protected override void UpdateOnChange()
    {
        // A value of 1 would make the level loop below never end, and 0 would divide by zero.
        if (tilesDelta < 2)
            tilesDelta = 2;

        Vector3 _center = center.HasValue ? center.Value : transform.position;

        float distanceFromCamera = Vector3.Distance(camera.transform.position, _center);

        quad0.gameObject.layer = gameObject.layer;
        quad1.gameObject.layer = gameObject.layer;
        quad2.gameObject.layer = gameObject.layer;

        // With fading on, the grid is hidden whenever the camera is at or below its plane.
        bool active = !fadeWithCameraNear || camera.transform.position.y > transform.position.y;

        if (!majorUpdate)
            majorUpdate = quad0.activeSelf != active;
        if (majorUpdate)
        {
            quad0.SetActive(active);
            quad1.SetActive(active);
            quad2.SetActive(active);
        }

        if (!active)
            return;

        //Calcular transparency
        var alphaRatio = 1.0f;
        if (fadeWithCameraNear)
        {
            UpdateCameraFocalCenter();

            if (!float.IsNaN(CameraAngleTouch))
            {
                // Pitch below horizontal (negative when looking up) minus the touch angle, faded
                // over 10 degrees, e.g. 25 and 20 give 0.5.
                alphaRatio = Mathf.Clamp01(
                    ((camera.transform.forward.y > 0 ? -1f : 1f) * Vector3.Angle(camera.transform.forward, new Vector3(camera.transform.forward.x, 0, camera.transform.forward.z))
                    - CameraAngleTouch) / 10);
            }
        }

        //OPTIMIZACION
        if (lastBaseScaleMult != BaseScaleMult) majorUpdate = true;
        // Changing the multiplier forces a rescale even if the camera distance is unchanged.
        lastBaseScaleMult = BaseScaleMult;

        if (majorUpdate || distance != distanceFromCamera)
        {
            distance = distanceFromCamera;

            // scaleNew grows with camera distance and sets the quad size.
            float scaleNew = 1 / CameraControl.CameraQuadSizePer(60, distance) * CurrentScaleMult;
            float scaleBase = 1f / (tilesDelta * tilesDelta) * BaseScaleMult; //scala de corte, para quitar quads. debe ser inverso al mipmap bias

            // Finds the level bracket with previous < scaleNew <= scaleBase, e.g. tilesDelta 9,
            // mult 1, scaleNew 0.5 steps 1/81 to 1/9 to 1.
            while (scaleNew > scaleBase)
                scaleBase *= tilesDelta;

            float scaleBasePrevious = scaleBase / tilesDelta;

            // Normally 0 to 1 across a level, e.g. (0.5 - 1/9) / (1 - 1/9) = 0.4375.
            scaleRatio = (scaleNew - scaleBasePrevious) / (scaleBase - scaleBasePrevious);

            // Quad size is scaleNew*baseScale and texture repeats are proportional to
            // scaleNew/scaleBase, so a tile's world size baseScale*scaleBase/baseTiles stays fixed
            // within a level.
            Vector3 scale = Vector3.one * scaleNew * baseScale;
            quad0.transform.localScale = scale;
            quad1.transform.localScale = scale;
            quad2.transform.localScale = scale;
            // Material0 is the coarsest layer and material2 the finest. After a level switch the
            // new material1 matches the old material0 exactly.
            material0.mainTextureScale = Vector2.one * scaleNew / scaleBase * baseTiles;
            material1.mainTextureScale = Vector2.one * scaleNew / scaleBase * baseTiles * tilesDelta;
            material2.mainTextureScale = Vector2.one * scaleNew / scaleBase * baseTiles * tilesDelta * tilesDelta;

            // Odd counts center the quad on a tile middle and even counts center it on a line.
            // Either way, coarse lines land on fine lines.
            if (tilesDelta % 2 == 1)
            {
                Vector2 offset = Vector2.one * 0.5f;
                material0.mainTextureOffset = material0.mainTextureScale * -0.5f - offset;
                material1.mainTextureOffset = material1.mainTextureScale * -0.5f - offset;
                material2.mainTextureOffset = material2.mainTextureScale * -0.5f - offset;
            }
            else
            {
                material0.mainTextureOffset = material0.mainTextureScale * -0.5f;
                material1.mainTextureOffset = material1.mainTextureScale * -0.5f;
                material2.mainTextureOffset = material2.mainTextureScale * -0.5f;
            }
        }

        Color colorFinal0 = color;
        Color colorFinal1 = color;
        Color colorFinal2 = color;

        // The coarsest layer fades in as scaleRatio reaches 1, and the finest fades out. At the
        // switch both ends meet, so nothing pops.
        colorFinal0.a = alphaRatio * color.a * opacity * _tweenOpacity * scaleRatio;
        colorFinal1.a = alphaRatio * color.a * opacity * _tweenOpacity;
        colorFinal2.a = alphaRatio * color.a * opacity * _tweenOpacity * (1f - scaleRatio);
        material0.SetColor("_TintColor", colorFinal0);
        material1.SetColor("_TintColor", colorFinal1);
        material2.SetColor("_TintColor", colorFinal2);

        colorLast = color;
    }

    public void UpdateCameraFocalCenter()
    {
        CameraFocalCenter = LinePlaneIntersection(camera.transform.position,
                                                  camera.transform.forward,
                                                  transform.position,
                                                  new Vector3(camera.transform.forward.x, 0, camera.transform.forward.z));

        float _lastCameraDistFromFocal = Vector3.Distance(camera.transform.position, CameraFocalCenter);

        if (lastCameraDistFromFocal != _lastCameraDistFromFocal ||
            lastGridPosition != transform.position)
        {
            lastCameraDistFromFocal = _lastCameraDistFromFocal;
            lastGridPosition = transform.position;

            // The height of the focal point relative to the grid, divided by its distance from the
            // camera, becomes the sine of the touch angle.
            float deltaHeight = (CameraFocalCenter.y - transform.position.y) / _lastCameraDistFromFocal;

            CameraAngleTouch = float.NaN;
            // Outside plus or minus 1, or with a NaN intersection, no angle exists, and
            // UpdateOnChange then skips the fade.
            if (Mathf.Abs(deltaHeight) < 1)
                CameraAngleTouch = -Mathf.Asin(deltaHeight) * Mathf.Rad2Deg;
        }
    }

    //http://rosettacode.org/wiki/Find_the_intersection_of_a_line_with_a_plane#C.23
    public Vector3 LinePlaneIntersection(Vector3 linePoint, Vector3 lineVector, Vector3 planePoint, Vector3 planeNormal)
    {
        //calculate the distance between the linePoint and the line-plane intersection point
        float dotNumerator = Vector3.Dot((planePoint - linePoint), planeNormal);
        // Zero when the plane normal is zero or perpendicular to the line, e.g. a camera looking
        // straight down gives a zero normal.
        float dotDenominator = Vector3.Dot(lineVector, planeNormal);

        if (dotDenominator != 0)
        {
            float length = dotNumerator / dotDenominator;

            var vector = lineVector.normalized * length;

            var intersection = linePoint + vector;

            return intersection;
        }


        // A NaN vector marks the no-intersection case for callers.
        return Vector3.one * float.NaN;
    }

    public void SetUpdatePending()
    {
        updatePending = true;
        majorUpdate = true;
    }

    public static Texture2D CreateGridTexture(int maxSize = 512, GroundGrid.TextureType type = TextureType.Corner, int anisoLevel = 2, float mipMapBias = 0.3f, int lineWidth = 1)
    {
        //Generando textura
        Texture2D texture = new Texture2D(maxSize, maxSize, TextureFormat.RGB24, true, false);
        // RGB24 with mipmaps, in sRGB space (linear=false).
        texture.wrapMode = TextureWrapMode.Repeat; // con mirror se ven raro las bordes. se puede usar Repeat para que no se vean
        texture.filterMode = FilterMode.Trilinear;
        texture.anisoLevel = anisoLevel;
        texture.mipMapBias = mipMapBias;


        Color32 colorBlack = new Color32(0, 0, 0, 255);
        Color32 colorWhite = new Color32(255, 255, 255, 255);

        int mipMapLevel = 0;

        // Level 0 is drawn plainly. Each smaller size then replaces the next mip level.
        for (int size = maxSize; size >= 1; size /= 2)
        {
            Color32[] pixels = new Color32[size * size];

            // The Center type puts the line in the middle of the tile. The clamp only matters at
            // size 1, where center would be -1.
            int center = size / 2 - 1;
            int lineBefore = center - lineWidth / 2;
            if (center < 0) center = 0;

            for (int i = 0; i < pixels.Length; i++)
            {
                int x = i % size;
                int y = i / size;

                switch(type)
                {
                    case TextureType.Center:
                        pixels[i] = (
                                        x >= lineBefore && x < lineBefore + lineWidth ||
                                        y >= lineBefore && y < lineBefore + lineWidth 

                                    ) ? colorWhite : colorBlack;
                        break;
                    case TextureType.Corner:
                        pixels[i] = (
                                        x < lineWidth ||
                                        y < lineWidth
                                    ) ? colorWhite : colorBlack;
                        break;
                }
                
            }

            if (size == maxSize)
            {
                texture.SetPixels32(pixels);
                // Generates the automatic mips, which the loop then reads and adjusts.
                texture.Apply(true, false);
            }
            else
            {
                //Line Width
                Color32[] pixelsExisting = texture.GetPixels32(mipMapLevel);
                // Reads the averaged line intensity from a pixel on the line in the automatic mip.
                byte intensityOriginalChannel = type == TextureType.Center ? pixelsExisting[size * (center / 2) + center].r : pixelsExisting[center].r;
                for (int i = 0; i < pixelsExisting.Length; i++)
                {
                    int x = i % size;
                    int y = i / size;
                    if (type == TextureType.Center && (x >= lineBefore && x < lineBefore + lineWidth ||
                                                       y >= lineBefore && y < lineBefore + lineWidth) ||
                        type == TextureType.Corner && (x < lineWidth ||
                                                       y < lineWidth))
                    {
                        pixelsExisting[i].r = intensityOriginalChannel;
                        pixelsExisting[i].g = intensityOriginalChannel;
                        pixelsExisting[i].b = intensityOriginalChannel;
                    }
                }

                // The boost is largest at fine mips and falls to 0 at the last one, e.g. 512 gives
                // 10 mips, so level 1 adds about 227.
                float plusMipMap0 = 255 * (1f - mipMapLevel / (texture.mipmapCount - 1f));
                //si apuntamos a 255 en vez de maxSize-1 nos quedaria un borde negro
                float multiply = (Mathf.Min(255, intensityOriginalChannel + plusMipMap0)) / intensityOriginalChannel;


                //UPDATE MIPMAPS
                for (int i = 0; i < pixels.Length; i++)
                {
                    // Scales the whole mip so lines reach up to 255, clamped per pixel.
                    byte colorChannel = (byte)Mathf.Min(255, pixelsExisting[i].r * multiply);
                    pixels[i].r = colorChannel;
                    pixels[i].g = colorChannel;
                    pixels[i].b = colorChannel;
                    pixels[i].a = 255;
                }

                texture.SetPixels32(pixels, mipMapLevel);
            }

            mipMapLevel++;
        }


        texture.Compress(true);
        // Keeps the hand-made mips instead of regenerating them and frees the CPU-side copy, so
        // the texture can no longer be read.
        texture.Apply(false, true);

        return texture;
    }

    public enum TextureType
    {
        Center,
        Corner
    }
}
