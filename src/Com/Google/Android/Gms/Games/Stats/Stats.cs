/*
 * Interface for loading player statistics through a GoogleApiClient, returning a pending result.
 */
namespace Com.Google.Android.Gms.Games.Stats
{
	using Com.Google.Android.Gms.Common.Api;
	using UnityEngine;

	public interface Stats
	{

		PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats(GoogleApiClient arg_GoogleApiClient_1, bool arg_bool_2);

	} // interface Stats
} // namespace Com.Google.Android.Gms.Games.Stats
