using UnityEngine;

// A body's place on its orbit: rectangular (V, ecliptic north along y) and spherical (Lon, Lat in degrees, R).
public class OrbitalPos
{
	public Vector3 V = Vector3.zero;

	public float Lon;
	public float Lat;
	public float R;

	public void UpdateFromRec()
	{
		R = V.magnitude;
		Lon = Deg.normalize(Deg.atan2(V.z, V.x));
		Lat = Deg.atan2(V.y, Mathf.Sqrt(V.x * V.x + V.z * V.z));
	}

	public void UpdateFromSph()
	{
		float cosLat = Deg.cos(Lat);
		V.x = R * cosLat * Deg.cos(Lon);
		V.z = R * cosLat * Deg.sin(Lon);
		V.y = R * Deg.sin(Lat);
	}
}
