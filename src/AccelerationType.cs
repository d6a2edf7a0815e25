	/// <summary>
	/// Two acceleration control choices: manual, the zero default, or automatic.
	/// </summary>
	public enum AccelerationType{
		Manual,Auto
	}
