	/// <summary>
	/// Two career variants, police and wanted; police is the zero default.
	/// </summary>
	public enum CareerGameMode{
		police,wanted
	}
