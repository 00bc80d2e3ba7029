using UnityEngine;

public class CalcLovejoy2011 : CalcParabolic
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcLovejoy2011()
	{
		radius     = 100000f / Kepler.AU;
		
		smAxis     = 0f;
		axialTilt  = 0;
		orbitalPeriod = 0f;
		rotationPeriod = 0f;

		e = 0.9999294f;

		// Perihelion distance(AU)
		q = 0.005553814f;

		//Inclination (deg)
		i = 134.3558f;

		//Long. of the ascending node (deg)
		N = 326.36914f;

		//Argument of perihelion (deg)
		w = 53.509212f;

		//TIME OF Perifocus
		tp = ((float) 2455911.5f);
		// Rebased so CalcJDPosition can subtract tp from jd directly: 2455911.5 − 2451543.5 =
		// 4368.
		tp -= CalcParabolic.TPM;
		UpdateJDAvailables();

		// This must follow the e and q assignments, since keq reads both.
		updateKEQ();
	}

	#endregion
}
