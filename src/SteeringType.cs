	/// <summary>
	/// Steering input choices: device tilt, on-screen buttons or analog control.
	/// </summary>
	public enum SteeringType{
		Tilt, Button, Analog
	}
