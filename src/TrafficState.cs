	/// <summary>
	/// Traffic vehicle states: waiting, moving or crashed; waiting is the zero default.
	/// </summary>
	public enum TrafficState{
		waiting,Moving,Crashed
	}
