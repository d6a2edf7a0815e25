namespace Com.Google.Android.Gms.Common.Api
{
	using UnityEngine;

	/// <summary>
	/// Every API result exposes its Status.
	/// </summary>
	public interface Result
	{

		Status getStatus();

	} // interface Result
} // namespace Com.Google.Android.Gms.Common.Api
