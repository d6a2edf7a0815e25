	/// <summary>
	/// Weapon states: reloading, shooting or idle; Reload is the zero default.
	/// </summary>
	public enum ShootingState{
		Reload,Shooting,Idle
	}
