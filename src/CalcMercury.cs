using UnityEngine;

// Mercury's orbit, as the older edition's other planets hold theirs (Schlyter's elements, "How to compute planetary positions")
public class CalcMercury : CalcElliptic
{
	public CalcMercury()
	{
		radius     = 2439.7f / Kepler.AU;
		radiusRelative = 0.382509634f;
		smAxis     = 0.387098f;
		axialTilt  = 0.034f;
		orbitalPeriod = 0.2408467f;
		rotationPeriod = 58.646f;

		N0      = 48.3313f;
		N1      = 0.0000324587f;
		
		i0      = 7.0047f;
		i1      = 0.00000005f;
		
		w0      = 29.1241f;
		w1      = 0.0000101444f;
		
		a0      = 0.387098f;
		a1      = 0.0000000000f;
		
		e0      = 0.205635f;
		e1      = 0.000000000559f;
		
		M0      = 168.6562f;
		M1      = 4.0923344368f;
	}
}
