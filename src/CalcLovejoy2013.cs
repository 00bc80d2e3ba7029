using UnityEngine;

public class CalcLovejoy2013 : CalcParabolic
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcLovejoy2013()
	{
		radius     = 100000f / Kepler.AU;
		
		smAxis     = 0f;
		axialTilt  = 0;
		orbitalPeriod = 0f;
		rotationPeriod = 0f;

		e = 0.99832195f;

		// Perihelion distance(AU)
		q = 0.81180596f;

		//Inclination (deg)
		i = 64.03972f;

		//Long. of the ascending node (deg)
		N = 70.71032f;

		//Argument of perihelion (deg)
		w = 67.16942f;

		//TIME OF Perifocus
		tp = ((float) 2456649.25f);
		// 2456649.25 − 2451543.5 gives tp = 5105.75, and the available window is 3644.75 to
		// 6566.75.
		tp -= CalcParabolic.TPM;
		UpdateJDAvailables();

		// Called last because keq reads e and q; here keq ≈ 0.0332.
		updateKEQ();
		
	}

	#endregion
}
