	/// <summary>
	/// Three quality tiers numbered up from zero: Good, Perfect, Fantastic.
	/// </summary>
	public enum QualityType{
		Good = 0,
		Perfect,
		Fantastic
	}
