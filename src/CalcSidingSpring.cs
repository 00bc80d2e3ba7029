using UnityEngine;

public class CalcSidingSpring : CalcParabolic
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcSidingSpring()
	{
		radius     = 100000f / Kepler.AU;
		
		smAxis     = 0f;
		axialTilt  = 0;
		orbitalPeriod = 0f;
		rotationPeriod = 0f;

		e = 1.0005496f;

		// Perihelion distance(AU)
		q = 1.3992445f;

		//Inclination (deg)
		i = 129.025f;

		//Long. of the ascending node (deg)
		N = 300.9703f;

		//Argument of perihelion (deg)
		w = 2.4309845f;

		//TIME OF Perifocus
		tp = ((float) 2456956.0095f);
		// As a float the literal holds only to 0.25 day (2456956.0), so tp = 5412.5.
		tp -= CalcParabolic.TPM;
		UpdateJDAvailables();

		// This must follow the e and q assignments, since keq reads both.
		updateKEQ();
	}

	#endregion
}
