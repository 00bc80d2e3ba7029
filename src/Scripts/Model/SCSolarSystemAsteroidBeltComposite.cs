/*
 * A Space Graphics Toolkit belt whose asteroids come from a seeded random sequence. Each asteroid
 * is placed between InnerRadius and OuterRadius, and its orbit speed uses the same interpolation
 * factor. Factors are drawn from a precomputed table that gathers asteroids toward the middle of
 * the band. BeginAsteroids seeds the sequence and returns the count, NextAsteroid fills each
 * asteroid, and EndAsteroids closes the seeded section. While enabled, Age follows the simulated
 * time elapsed since enabling, in years, and the GameObject is shown only when the active flag,
 * scale and opacity all allow it.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Space Graphics Toolkit/SGT Composite Belt")]
public class SCSolarSystemAsteroidBeltComposite : SgtBelt
{
	[Tooltip("The seed used to generate the asteroids")]
	[SgtSeed]
	public int Seed;

	[Tooltip("The thickness of the belt in local coordinates")]
	public float Thickness;

	[Tooltip("The radius of the inner edge of the belt in local coordinates")]
	public float InnerRadius = 1.0f;

	[Tooltip("The speed of asteroids orbiting on the inner edge of the belt in radians")]
	public float InnerSpeed = 0.1f;

	[Tooltip("The radius of the outer edge of the belt in local coordinates")]
	public float OuterRadius = 2.0f;

	[Tooltip("The speed of asteroids orbiting on the outer edge of the belt in radians")]
	public float OuterSpeed = 0.05f;

	[Tooltip("The amount of asteroids generated in the belt")]
	public int AsteroidCount = 1000;

	[Tooltip("The maximum amount of angular velcoity each asteroid has")]
	public float AsteroidSpin = 1.0f;

	[Tooltip("The minimum asteroid radius in local coordinates")]
	public float AsteroidRadiusMin = 0.025f;

	[Tooltip("The maximum asteroid radius in local coordinates")]
	public float AsteroidRadiusMax = 0.05f;

	/// <summary>
	/// These three are combined in UpdateActive, and scale and opacity also go to the material each
	/// LateUpdate.
	/// </summary>
	private bool isActive = true;
	private float scale = 1f;
	private float opacity = 1f;

	/// <summary>
	/// Table of 1000 interpolation factors. It is built on the first NextAsteroid call when null or
	/// empty, and because it is public Unity can serialize it with the component.
	/// </summary>
	public float[] savedDistances;

	// Call method of all composite belts
	public static SCSolarSystemAsteroidBeltComposite CreateCompositeBelt(int layer = 0, Transform parent = default(Transform)) { return CreateCompositeBelt(layer, parent, Vector3.zero, Quaternion.identity, Vector3.one); }
	public static SCSolarSystemAsteroidBeltComposite CreateCompositeBelt(int layer, Transform parent, Vector3 localPosition, Quaternion localRotation, Vector3 localScale)
	{
		return SgtHelper.CreateGameObject("Composite Belt", layer, parent, localPosition, localRotation, localScale, true).AddComponent<SCSolarSystemAsteroidBeltComposite>();
	}

	protected override int BeginAsteroids()
	{
		SgtHelper.BeginRandomSeed(Seed);

		return AsteroidCount;
	}

	public void GenerateSavedDistanes()
	{
		// Evenly spaced steps in [0,1] go through a piecewise curve. With the constants below,
		// extremeNeg is 0.3, extremePos 0.7, extremeNegInv 0.45 and extremePosInv 0.55, so the
		// middle 40% of steps is squeezed linearly into 0.45–0.55 and the outer ranges are eased
		// toward the edges. The final 70/30 blend with the raw step softens the clustering. For
		// example, step 0.7 takes the middle branch to 0.55, then 0.385 + 0.21 = 0.595.
		int stepCount = 1000;
		savedDistances = new float[stepCount];
		for (int i = 0; i < stepCount; i++)
		{
			float step = i / (stepCount - 1f);
			float pos = step;

			float negCenterOffset = 0.4f;
			float wide = 0.1f;

			float extremeNeg = (1 - negCenterOffset) * 0.5f, extremeNegInv = (1 - wide) * 0.5f;
			float extremePos = extremeNeg + negCenterOffset, extremePosInv = extremeNegInv + wide;
			if (pos < extremeNeg)
			{
				pos = SimpleEase01.easeOutCirc(pos / extremeNeg);
				pos *= (extremeNegInv);
			}
			else if (pos > extremePos)
			{
				pos = SimpleEase01.easeInCirc((pos - extremePos) / extremeNeg);
				pos = extremePosInv + pos * extremeNegInv;
			}
			else
			{
				pos = (pos - extremeNeg) / negCenterOffset;
				pos = extremeNegInv + pos * wide;
			}
			pos = pos * 0.7f + step * 0.3f;
			savedDistances[i] = pos;
		}
	}

	protected override void NextAsteroid(ref SgtBeltAsteroid asteroid, int asteroidIndex)
	{
		if(savedDistances == null || savedDistances.Length == 0)
			GenerateSavedDistanes();

		// The index (int)(value × 999) reaches the last entry only when Random.value is exactly 1.
		float interpValue = savedDistances[(int)(Random.value * (savedDistances.Length-1))];

		asteroid.Variant = Random.Range(int.MinValue, int.MaxValue);
		asteroid.Color = Color.white;
		// Cubing biases radii toward the minimum, e.g. a draw of 0.5 uses 0.125 of the range.
		asteroid.Radius = AsteroidRadiusMin + Mathf.Pow(Random.value, 3) * (AsteroidRadiusMax - AsteroidRadiusMin);
		asteroid.Height = Random.Range(-Thickness, Thickness);
		asteroid.Angle = Random.Range(0.0f, Mathf.PI * 2.0f);
		asteroid.Spin = Random.Range(-AsteroidSpin, AsteroidSpin);
		asteroid.OrbitAngle = Random.Range(0.0f, Mathf.PI * 2.0f);
		// Speed and distance share one factor, so an asteroid on the inner edge moves at
		// InnerSpeed.
		asteroid.OrbitSpeed = Mathf.Lerp(InnerSpeed, OuterSpeed, interpValue);
		asteroid.OrbitDistance = Mathf.Lerp(InnerRadius, OuterRadius, interpValue);
	}

	protected override void EndAsteroids()
	{
		SgtHelper.EndRandomSeed();
	}

	//--Interactions & Time--
	System.DateTime DateOnEnable;

	protected override void OnEnable()
	{
		base.OnEnable();
		// Age is measured from this date, so it restarts at zero on each enable.
		DateOnEnable = new System.DateTime(Control.A.date.Date.Ticks);
		// Removing the handler before adding it prevents a double subscription.
		Control.A.date.OnUpdateDate -= OnUpdateDate;
		Control.A.date.OnUpdateDate += OnUpdateDate;
		Age = 0;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		Control.A.date.OnUpdateDate -= OnUpdateDate;
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();

		// Opacity sets the tint from black to white, e.g. 0.5 gives mid grey.
		if (Material != null)
		{
			Material.SetFloat("_Scale", scale);
			Material.SetColor("_Color", Color.Lerp(Color.black, Color.white, opacity));
		}
	}

	public void SetActive(bool active)
	{
		// Each setter returns early when the value is unchanged and otherwise recomputes
		// visibility.
		if (isActive == active) return;
		isActive = active;
		UpdateActive();
	}
	public void SetScale(float _scale)
	{
		if (scale == _scale) return;
		scale = _scale;
		UpdateActive();
	}
	public void SetOpacity(float _opacity)
	{
		if (opacity == _opacity) return;
		opacity = _opacity;
		UpdateActive();
	}

	private void UpdateActive()
	{
		// Hidden when inactive, or when scale or opacity is zero or below. Deactivation also runs
		// OnDisable, which stops date tracking until the belt is shown again.
		gameObject.SetActive(isActive && scale > 0 && opacity > 0);
	}

	static float hoursInYear = 365.2422f * 24f; //8765.8125f
	private void OnUpdateDate()
	{
		// Elapsed simulated hours over hours per year, e.g. about 8765.8 hours later Age is about
		// 1. Moving the date before the enable date makes it negative.
		Age = (float)(Control.A.date.Date - DateOnEnable).TotalHours / hoursInYear;
	}
}
