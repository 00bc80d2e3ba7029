using UnityEngine;

public class CalcPanStarrs : CalcParabolic
{
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"

	public CalcPanStarrs()
	{
		radius     = 100000f / Kepler.AU;
		
		smAxis     = 0f;
		axialTilt  = 0;
		orbitalPeriod = 0f;
		rotationPeriod = 0f;

		e = 1.0000312f;

		// Perihelion distance(AU)
		q = 0.30154485f;

		//Inclination (deg)
		i = 84.208244f;

		//Long. of the ascending node (deg)
		N = 65.6659f;

		//Argument of perihelion (deg)
		w = 333.6516f;

		//TIME OF Perifocus
		tp = ((float) 2456361.75f);
		tp -= CalcParabolic.TPM;
		UpdateJDAvailables();

		updateKEQ();
	}

	#endregion
}
