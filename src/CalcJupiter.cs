using UnityEngine;

// Jupiter's orbit, as the older edition's other planets hold theirs (Schlyter's elements, "How to compute planetary positions")
public class CalcJupiter : CalcElliptic
{
	public CalcJupiter()
	{
		radius     = 69911f / Kepler.AU;
		radiusRelative = 10.9610325f;
		smAxis     = 5.20256f;
		axialTilt  = 3.13f;
		orbitalPeriod = 11.862615f;
		rotationPeriod = 0.41354f;

		radiusScaleX = 1.0226145f;
		radiusScaleY = 0.95627298f;

		N0      = 100.4542f;
		N1      = 0.0000276854f;
		
		i0      = 1.3030f;
		i1      = -0.0000001557f;
		
		w0      = 273.8777f;
		w1      = 0.0000164505f;
		
		a0      = 5.20256f;
		a1      = 0.0000000000f;
		
		e0      = 0.048498f;
		e1      = 0.000000004469f;
		
		M0      = 19.8950f;
		M1      = 0.0830853001f;
	}
}
