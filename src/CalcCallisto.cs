/*
 * Assigns fixed constants for a CalcElliptic2 body after calling InitAxialMatrix first. The other
 * satellite classes here that use 3.13 and Vector3.right call it with these same arguments.
 */
using UnityEngine;

public class CalcCallisto : CalcElliptic2
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcCallisto()
	{
		InitAxialMatrix(3.13f, Vector3.right);

		radius     = 2410.3f / Kepler.AU;
		radiusRelative = 0.034476694f;
		
		smAxis     = 1882700f / Kepler.AU;
		axialTilt  = 0f;
		orbitalPeriod = 0.04569199f;
		rotationPeriod = 16.689f;
		
		N0 = 298.848f;
		N1 = 0f;
		
		i0 = 0.192f;
		i1 = 0f;
		
		w0 = 52.643f;
		w1 = 0f;
		
		// a0 is smAxis counted in 69911 km: 26.929955 × 69911 ≈ 1882700. Likewise, 2410.3 / 69911
		// gives radiusRelative.
		a0 = 26.929955f;
		a1 = 0f;
		
		e0 = 7.4E-3f;
		e1 = 0f;
		
		M0 = 161.408f;
		M1 = 21.571074f;
		
		jdPlus = 1080f;
	}
	#endregion
}
