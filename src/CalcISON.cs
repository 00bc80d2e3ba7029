using UnityEngine;

public class CalcISON : CalcParabolic
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcISON()
	{
		radius     = 173710f / Kepler.AU;
		
		smAxis     = 0f;
		axialTilt  = 0;
		orbitalPeriod = 0f;
		rotationPeriod = 0f;

		e = 1.000201f;

		// Perihelion distance(AU)
		q = 0.012452592f;

		//Inclination (deg)
		i = 62.403976f;

		//Long. of the ascending node (deg)
		N = 295.65204f;

		//Argument of perihelion (deg)
		w = 345.53125f;

		//TIME OF Perifocus
		tp = ((float) 2456625.25212f);
		// As a float the literal holds only to 0.25 day (2456625.25), so tp = 5081.75.
		tp -= CalcParabolic.TPM;
		// Set before UpdateJDAvailables. CalcJDPosition then clamps later dates to perihelion.
		jd_max = tp;
		UpdateJDAvailables();

		updateKEQ();
	}

	#endregion
}
