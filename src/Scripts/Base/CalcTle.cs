namespace DrariFen
{
	// Orbit of a satellite from its two-line elements.
	public class CalcTle : Calc
	{
		public override CalcTle tle
		{
			get
			{
				return this;
			}
		}
	}
}
