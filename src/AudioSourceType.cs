	/// <summary>
	/// Separates sound effects from music; Sound is the zero default.
	/// </summary>
	public enum AudioSourceType{
		Sound, Music
	}
