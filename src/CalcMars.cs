using UnityEngine;

// Mars's orbit, as the older edition's other planets hold theirs (Schlyter's elements, "How to compute planetary positions")
public class CalcMars : CalcElliptic
{
	public CalcMars()
	{
		radius     = 3389.5f / Kepler.AU;
		radiusRelative = 0.531424522f;
		smAxis     = 1.523688f;
		axialTilt  = 25.19f;
		orbitalPeriod = 1.8808476f;
		rotationPeriod = 1.02596f;

		radiusScaleX = 1.0019767f;
		radiusScaleY = 0.99607612f;

		N0      = 49.5574f;
		N1      = 0.0000211081f;
		
		i0      = 1.8497f;
		i1      = -0.0000000178f;
		
		w0      = 286.5016f;
		w1      = 0.0000292961f;
		
		a0      = 1.523688f;
		a1      = 0.0000000000f;
		
		e0      = 0.093405f;
		e1      = 0.000000002516f;
		
		M0      = 18.6021f;
		M1      = 0.5240207766f;
	}
}
