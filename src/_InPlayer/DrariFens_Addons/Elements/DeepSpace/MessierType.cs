namespace DrariFen.DeepSpace
{
	/// <summary>
	/// Type of a Messier object that is none of the DSO types (set on MessierObject.messierTypeOverride)
	/// </summary>
	public enum MessierType
	{
		Undefined,
		DoubleStar,
		Asterism,
		StarCloud
	}
}
