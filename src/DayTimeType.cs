	/// <summary>
	/// Day setting: Auto lets ClockController cycle; Morning, Evening and Night fix the hour.
	/// </summary>
	public enum DayTimeType{
		Auto, Morning, Evening, Night
	}
