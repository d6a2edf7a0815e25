/*
 * Result type that adds access to loaded player statistics beside its status.
 */
namespace Com.Google.Android.Gms.Games.Stats
{
	using UnityEngine;
	using Com.Google.Android.Gms.Common.Api;

	public interface Stats_LoadPlayerStatsResult : Result
	{

		PlayerStats getPlayerStats();

	} // interface Stats_LoadPlayerStatsResult
} // namespace Com.Google.Android.Gms.Games.Stats
