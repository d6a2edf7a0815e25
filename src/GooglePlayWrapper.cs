/*
 * Wraps the Google Play Games platform for the game. Init activates it and records that fact, and
 * IsLoggedIn combines that flag with the platform's authentication state. GiveAchievement maps a
 * NotificationType to its achievement id by position and reports it fully unlocked.
 */
using System;
using GooglePlayGames;

/// <summary>
/// The game's door to Google Play Games: sign-in, sign-out and unlocking achievements.
/// </summary>
public static class GooglePlayWrapper
{
    public static bool IsInitialized { get; private set; }

    public static bool IsLoggedIn
    {
        // IsInitialized is checked first, so IsLoggedIn never queries the platform before Init has
        // run.
        get { return IsInitialized && PlayGamesPlatform.Instance.IsAuthenticated(); }
    }

    public static void Init()
    {
        PlayGamesPlatform.Activate();
        IsInitialized = true;
    }

    public static void Login(Action<bool> onResult, bool silent)
    {
        // onResult receives whether authentication succeeded; silent is passed straight to the
        // platform.
        PlayGamesPlatform.Instance.Authenticate(onResult, silent);
    }

    public static void LogOut()
    {
        PlayGamesPlatform.Instance.SignOut();
    }

    public static void GiveAchievement(Achievements.NotificationType type)
    {
        // Progress 100.0 marks the achievement complete, and the result callback does nothing with
        // the success flag. The enum's integer value indexes AchievementIds, so a NotificationType
        // past the array's end throws IndexOutOfRangeException.
        PlayGamesPlatform.Instance.ReportProgress(AchievementIds[(int)type], 100.0, (bool success) => { });
    }

    /// <summary>
    /// The Google Play id of each NotificationType, in the enum's order.
    /// </summary>
    static readonly string[] AchievementIds = new string[]
    {
        GPGIDs.achievement_first_purchase,
        GPGIDs.achievement_fender_bender,
        GPGIDs.achievement_car_scratcher,
        GPGIDs.achievement_mirror_breaker,
        GPGIDs.achievement_road_rager,
        GPGIDs.achievement_goodifer,
        GPGIDs.achievement_baby_zigzager_still_fresh,
        GPGIDs.achievement_crazy_zigzager_the_crazier_the_better,
        GPGIDs.achievement_frantic_zigzager_you_can_go_wilder,
        GPGIDs.achievement_king_zigzag_insane,
        GPGIDs.achievement_hanging_out,
        GPGIDs.achievement_horse_around,
        GPGIDs.achievement_tourist,
        GPGIDs.achievement_loafer_go_back_home,
        GPGIDs.achievement_king_of_escape,
        GPGIDs.achievement_baby_maniac,
        GPGIDs.achievement_ausomaniac,
        GPGIDs.achievement_amazambei,
        GPGIDs.achievement_greatzilla,
        GPGIDs.achievement_top_gear,
        GPGIDs.achievement_speed_monster,
        GPGIDs.achievement_born_to_race,
        GPGIDs.achievement_god_of_speed,
        GPGIDs.achievement_nissan_bought,
        GPGIDs.achievement_speed_of_light,
        GPGIDs.achievement_noob_record_breaker,
        GPGIDs.achievement_amature_record_breaker,
        GPGIDs.achievement_exp_record_breaker,
        GPGIDs.achievement_pro_record_breaker,
        GPGIDs.achievement_commander
    };
}
