using UnityEngine;

// The Earth's orbit, as the older edition's other planets hold theirs (Schlyter's elements, "How to compute planetary positions":
// the Sun's apparent orbit, its perihelion turned by 180°, and the obliquity at J2000.0), with its mean radius (6371.0 km; the
// equatorial 6378.137 km and the polar 6356.752 km, NASA's Earth fact sheet), the sidereal day and the sidereal year (365.25636 days); the name clear of the engine's DrariFen.CalcEarth
public class CalcEarthOrbit : CalcElliptic
{
	public CalcEarthOrbit()
	{
		radius     = 6371.0f / Kepler.AU;
		radiusRelative = 1f;
		smAxis     = 1f;
		axialTilt  = 23.4393f;
		orbitalPeriod = 1.0000174f;
		rotationPeriod = 0.99726968f;

		radiusScaleX = 6378.137f / 6371.0f;
		radiusScaleY = 6356.752f / 6371.0f;
		// the turn anchored to the sky: CalcOrbital.CalcJDRotation turns it by -(360 jd / rotationPeriod + rotationStart) and
		// the night sky puts longitude 0 on its model's +z, so the turn is 180° less Greenwich's mean sidereal time,
		// 280.46061837° at J2000.0 (jd 1.5: the days count from 2000 January 0.0)
		rotationStart = (float)(280.46061837 - 180.0 - 360.0 * 1.5 / rotationPeriod);

		N0      = 0.0f;
		N1      = 0.0f;
		
		i0      = 0.0f;
		i1      = 0.0f;
		
		w0      = 102.9404f;
		w1      = 0.0000470935f;
		
		a0      = 1.000000f;
		a1      = 0.0000000000f;
		
		e0      = 0.016709f;
		e1      = -0.000000001151f;
		
		M0      = 356.0470f;
		M1      = 0.9856002585f;
	}
}
