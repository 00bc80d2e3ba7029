/*
 * Assigns orbit constants for a CalcElliptic body with non-zero rate terms, a tilt about a custom
 * axis, and a flattened scale.
 */
using UnityEngine;
using System;

public class CalcNeptune : CalcElliptic
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcNeptune()
	{
		radius     = 24622f / Kepler.AU;
		radiusRelative = 0.035359062f;
		smAxis     = 30.10366f;
		axialTilt  = 28.32f;
		// The axis is set before Normalize, giving about (-0.707, -0.707, 0). SetJD then tilts the
		// body 28.32 degrees about that axis.
		axialTiltAxis = new Vector3(-1, -1, 0);
		axialTiltAxis.Normalize();
		
		orbitalPeriod = 164.79132f;
		rotationPeriod = 0.67125f;
		
		radiusScaleX = 0.9764214f;
		radiusScaleY = 0.9597429f;

		N0      = 131.7806f;
		N1      = 0.000030173f * 1;
		
		i0      = 1.77f;
		i1      = (-0.000000255f);
		
		w0      = 272.8461f;
		w1      = -0.000006027f * 1;
		
		a0      = 30.05826f;
		a1      = 0.00000003313f;
		
		e0      = 0.008606f;
		e1      = 0.00000000215f;
		
		M0      = 260.2471f;
		M1      = 0.005995147f;
	}

	#endregion
}
