	/// <summary>
	/// Classic mode variants; NotSelected comes last, so it is not the default.
	/// </summary>
	public enum ClassicGameMode{
		Endless,TimeTrial,FreeRide,NotSelected
	}
