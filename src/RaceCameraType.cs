	/// <summary>
	/// Five race camera placements; Front is the zero default.
	/// </summary>
	public enum RaceCameraType{
		Front , Hood, Inside, Back, Far
	}
