/*
 * Draws the stars in StarsList as particles, one per star up to StarsList.LimitCount.v, and sizes
 * each one from its AMagP and its distance to the camera. LateUpdate rebuilds the particle array
 * whenever that limit changes and then defers to the base updater. UpdateOnChange re-expresses
 * every star in the camera's rotation frame and recomputes sizes when flagged. ShowSun toggles
 * particle 0, and opacity scales the alpha of a private copy of the renderer's material.
 */
using UnityEngine;

public class StarsParticles : ObjectViewUpdater
{
    private ParticleSystem.Particle[] particles;
    public Texture T;
    public Shader TShader;
    private bool updateSizes;

    private float _opacityOriginal = -1;
    private float _opacity = 1;
    private Material materialClone;
    public ParticleSystem particleSystem;
    public bool showSun = false;

    protected override void LateUpdate()
    {
        if (particles == null || particles.Length != StarsList.LimitCount.v) CreateParticles();
        base.LateUpdate();
    }

    private void CreateParticles()
    {
        ParticleSystem.MainModule particleSystemMain = this.particleSystem.main;
        int lastID = 0;
        int count = StarsList.LimitCount.v;

        if (particles == null) particles = new ParticleSystem.Particle[count];
        else
        {
            // A resize fills only the entries past the old length. When the limit shrinks, the
            // loop below runs zero times and the remaining entries keep their data.
            lastID = particles.Length;
            System.Array.Resize(ref particles, count);
        }

        for (int i = lastID; i < count; i++)
        {
            particles[i].position = StarsList.Stars[i].Pos3D;
            particles[i].startColor = new Color32(255, 255, 255, 255);
        }

        particleSystemMain.maxParticles = count;
        this.particleSystem.SetParticles(particles, particles.Length);
        updatePending = true;
        updateSizes = true;
    }

    public void ShowSun(bool show)
    {
        if (showSun == show) return;
        showSun = show;
        updatePending = true;
        updateSizes = true;
    }

    protected override void UpdateOnChange()
    {
        if (particles == null) return;

        // This is the angle covered by one screen pixel. Multiplied by a star's distance, it gives
        // the world size of one pixel (point) or fourteen pixels (circle) at that star.
        float tangentAngle = CameraControl.CameraTangentAngle.Get() * 2f / Screen.height;
        float starOpacityMod = 0.6f;

        float distFromPlanet = camera.transform.position.magnitude;
        if (distFromPlanet > 1)
        {
            // The boost grows on a log scale. At distance 200 or more, t is 1 and the mod reaches
            // 1.1. At about 14.1 (the square root of 200), t is 0.5, which becomes 0.0625 after
            // the fourth power, giving 0.63125.
            float t = Mathf.Clamp01(Mathf.Log(distFromPlanet) / Mathf.Log(200));
            t = Mathf.Pow(t, 4f);
            starOpacityMod += 0.5f * t;
        }

        float tangentAnglePoint = tangentAngle * 1;
        float tangentAngleCircle = tangentAngle * 14;

        Vector3 cameraPosition = camera.transform.position;
        Quaternion cameraRotation = camera.transform.rotation;
        // The camera sits at the origin only while its matrix is read, so the inverse carries its
        // rotation without its translation. It is restored at once.
        camera.transform.position = Vector3.zero;
        Matrix4x4 _local_to_world = camera.transform.localToWorldMatrix.inverse;
        camera.transform.position = cameraPosition;
        this.transform.rotation = cameraRotation;

        int count = particles.Length;
        for (int i = 0; i < count; i++) particles[i].position = _local_to_world.MultiplyPoint(StarsList.Stars[i].Pos3D);

        // Any camera farther than 0.0001 from the origin forces a size pass on every run, because
        // sizes depend on the distance to each star.
        if (distFromPlanet > 0.0001f) updateSizes = true;
        if (updateSizes)
        {
            updateSizes = false;
            for (int i = 0; i < count; i++)
            {
                float distFromStar = Vector3.Distance(camera.transform.position, StarsList.Stars[i].Pos3D);
                float tanAnglePoint = tangentAnglePoint * distFromStar;
                float tanAngleCircle = tangentAngleCircle * distFromStar;

                // This is the share of the 14-pixel circle, clamped to 0..1 and eased by
                // 1-(1-x)^3, so x = 0.5 becomes 0.875. The size is that share of the circle, never
                // below one pixel.
                float sizeStarToCam = starOpacityMod * StarsList.Stars[i].AMagP / tanAngleCircle;
                sizeStarToCam = Mathf.Clamp01(sizeStarToCam);
                sizeStarToCam = 1f - Mathf.Pow(1 - sizeStarToCam, 3);


                float size = Mathf.Max(sizeStarToCam * tanAngleCircle, tanAnglePoint);
                particles[i].startSize = size;
            }

            // Particle 0 is shrunk to nothing unless showSun is set. StarsSelection skips star key
            // 0 under the same flag.
            if (!showSun) if (particles.Length > 0) particles[0].startSize = 0;
        }

        this.GetComponent<ParticleSystem>().SetParticles(particles, count);
    }

    public float opacity
    {
        get
        {
            // The first read captures the material's original tint alpha, and later writes scale
            // from that value.
            if (this._opacityOriginal == -1) this._opacityOriginal = this.particleSystem.GetComponent<ParticleSystemRenderer>().sharedMaterial.GetColor("_TintColor").a;
            return _opacity;
        }
        set
        {
            if (this._opacity == value) return;
            this._opacity = value;

            var shurikenRenderer = this.particleSystem.GetComponent<ParticleSystemRenderer>();
            var material = shurikenRenderer.sharedMaterial;
            var c = material.GetColor("_TintColor");

            if (this._opacityOriginal == -1) this._opacityOriginal = c.a;

            // The shared material is cloned once and the clone is assigned here, so tint changes
            // stay on this renderer.
            if (materialClone == null)
            {
                materialClone = new Material(material);
                shurikenRenderer.sharedMaterial = materialClone;
            }

            // Example: an original alpha of 0.5 with opacity 0.4 gives 0.2.
            c.a = this._opacityOriginal * this._opacity;
            materialClone.SetColor("_TintColor", c);
        }
    }
}
