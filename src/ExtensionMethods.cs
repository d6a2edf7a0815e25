/*
 * Formats a TimeSpan as minutes and zero-padded seconds, with a leading minus when negative; for
 * example, -75 s gives "-1:15".
 */
using System;

public static class ExtensionMethods{
	public static string ToMinutesString(this TimeSpan time){
		string str = string.Empty;
		if (time.Ticks < 0) {
			str += "-";
		}
		TimeSpan trimmed = time.Duration ();

		str += trimmed.Minutes.ToString ();

		if (trimmed.Seconds >= 10) {
			str += ":" + trimmed.Seconds.ToString ();
		} else {
			str += ":0" + trimmed.Seconds.ToString ();
		}

		return str;
	}
}
