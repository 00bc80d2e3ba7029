// Stand-in for Space Graphics Toolkit: asteroid belts; the asteroids are made and moved along their orbits, not drawn.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// UpdateMeshesAndModels, run from OnEnable, refills Asteroids by calling NextAsteroid
/// BeginAsteroids' count of times, then EndAsteroids, and adds a Belt Model child when no live
/// model remains; LateUpdate sets the material's _Age.
/// </summary>
public class SgtBeltAsteroid
{
	public int Variant;
	public Color Color = Color.white;
	public float Radius, Height, Angle, Spin, OrbitAngle, OrbitSpeed, OrbitDistance;
}

public abstract class SgtBelt : MonoBehaviour
{
	public float Age;
	public float OrbitSpeed = 1.0f;
	public List<Light> Lights = new List<Light>();
	public List<SgtBeltModel> Models = new List<SgtBeltModel>();
	[System.NonSerialized] public List<SgtBeltAsteroid> Asteroids = new List<SgtBeltAsteroid>();
	[System.NonSerialized] Material material;
	public Material Material { get => material ??= new Material(Shader.Find("Space Graphics Toolkit/Belt")); set => material = value; }

	protected abstract int BeginAsteroids();
	protected abstract void NextAsteroid(ref SgtBeltAsteroid asteroid, int asteroidIndex);
	protected abstract void EndAsteroids();

	// makes the asteroids again through Begin/Next/EndAsteroids, and the one model child that would draw them
	public void UpdateMeshesAndModels()
	{
		Asteroids.Clear();
		int count = BeginAsteroids();
		for (int i = 0; i < count; i++) { var a = new SgtBeltAsteroid(); NextAsteroid(ref a, i); Asteroids.Add(a); }
		EndAsteroids();
		Models.RemoveAll(m => m == null);
		if (Models.Count == 0)
			Models.Add(SgtHelper.CreateGameObject("Belt Model", gameObject.layer, transform, Vector3.zero, Quaternion.identity, Vector3.one).AddComponent<SgtBeltModel>());
	}

	protected virtual void OnEnable() => UpdateMeshesAndModels();
	protected virtual void OnDisable() { }
	protected virtual void LateUpdate() => Material.SetFloat("_Age", Age * OrbitSpeed);
}

public class SgtSimpleBelt : SgtBelt
{
	[SgtSeed] public int Seed;
	public float Thickness;
	public float InnerRadius = 1.0f, InnerSpeed = 0.1f;
	public float OuterRadius = 2.0f, OuterSpeed = 0.05f;
	public int AsteroidCount = 1000;
	public float AsteroidSpin = 1.0f;
	public float AsteroidRadiusMin = 0.025f, AsteroidRadiusMax = 0.05f;

	protected override int BeginAsteroids() { SgtHelper.BeginRandomSeed(Seed); return AsteroidCount; }
	protected override void EndAsteroids() => SgtHelper.EndRandomSeed();

	protected override void NextAsteroid(ref SgtBeltAsteroid asteroid, int asteroidIndex)
	{
		// One draw sets both the orbit distance and the speed, so 0.5 gives 1.5 and 0.075 with the
		// defaults.
		float distance = Random.value;
		asteroid.Variant = Random.Range(int.MinValue, int.MaxValue);
		asteroid.Color = Color.white;
		asteroid.Radius = Random.Range(AsteroidRadiusMin, AsteroidRadiusMax);
		asteroid.Height = Random.Range(-Thickness, Thickness);
		asteroid.Angle = Random.Range(0.0f, Mathf.PI * 2.0f);
		asteroid.Spin = Random.Range(-AsteroidSpin, AsteroidSpin);
		asteroid.OrbitAngle = Random.Range(0.0f, Mathf.PI * 2.0f);
		asteroid.OrbitSpeed = Mathf.Lerp(InnerSpeed, OuterSpeed, distance);
		asteroid.OrbitDistance = Mathf.Lerp(InnerRadius, OuterRadius, distance);
	}
}
