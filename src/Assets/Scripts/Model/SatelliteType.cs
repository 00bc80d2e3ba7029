namespace DrariFen {
	/// <summary>
	/// Keys of the stars group's own bodies (the Sun is key 0 of the stars group).
	/// </summary>
	public enum SatelliteType {
		Sun = 0
	}
}
