namespace Com.Google.Android.Gms.Common.Api
{
	using UnityEngine;

	/// <summary>
	/// R is constrained to Result, so onResult can always read its status.
	/// </summary>
	public interface ResultCallback<R> where R : Result
	{

		void onResult(R arg_Result_1);

	} // interface ResultCallback<R> where R : Result
} // namespace Com.Google.Android.Gms.Common.Api
