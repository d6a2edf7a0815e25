	/// <summary>
	/// Top-level game modes; ClockController gives Classic and FriendPlay special handling.
	/// </summary>
	public enum GameMode{
		Classic, Career, KnockOut, FriendPlay, Drag
	}
