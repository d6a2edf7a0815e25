/*
 * Thirty achievement identifier strings, kept in one place so callers use names instead of
 * literals.
 */
using UnityEngine;

/// <summary>
/// A static class, never instantiated; members are read as GPGIDs.name. Each value is distinct, so
/// no two names share an identifier. As const fields, the strings are copied into calling code at
/// compile time. Changing one means rebuilding the assemblies that use it, or they keep the old
/// text.
/// </summary>
public static class GPGIDs
{
	public const string achievement_commander = "YOUR_ACHIEVEMENT_ID_01";
	public const string achievement_first_purchase = "YOUR_ACHIEVEMENT_ID_02";
	public const string achievement_crazy_zigzager_the_crazier_the_better = "YOUR_ACHIEVEMENT_ID_03";
	public const string achievement_speed_of_light = "YOUR_ACHIEVEMENT_ID_04";
	public const string achievement_king_zigzag_insane = "YOUR_ACHIEVEMENT_ID_05";
	public const string achievement_road_rager = "YOUR_ACHIEVEMENT_ID_06";
	public const string achievement_loafer_go_back_home = "YOUR_ACHIEVEMENT_ID_07";
	public const string achievement_amature_record_breaker = "YOUR_ACHIEVEMENT_ID_08";
	public const string achievement_top_gear = "YOUR_ACHIEVEMENT_ID_09";
	public const string achievement_car_scratcher = "YOUR_ACHIEVEMENT_ID_10";
	public const string achievement_king_of_escape = "YOUR_ACHIEVEMENT_ID_11";
	public const string achievement_fender_bender = "YOUR_ACHIEVEMENT_ID_12";
	public const string achievement_baby_maniac = "YOUR_ACHIEVEMENT_ID_13";
	public const string achievement_frantic_zigzager_you_can_go_wilder = "YOUR_ACHIEVEMENT_ID_14";
	public const string achievement_baby_zigzager_still_fresh = "YOUR_ACHIEVEMENT_ID_15";
	public const string achievement_speed_monster = "YOUR_ACHIEVEMENT_ID_16";
	public const string achievement_goodifer = "YOUR_ACHIEVEMENT_ID_17";
	public const string achievement_amazambei = "YOUR_ACHIEVEMENT_ID_18";
	public const string achievement_ausomaniac = "YOUR_ACHIEVEMENT_ID_19";
	public const string achievement_exp_record_breaker = "YOUR_ACHIEVEMENT_ID_20";
	public const string achievement_noob_record_breaker = "YOUR_ACHIEVEMENT_ID_21";
	public const string achievement_born_to_race = "YOUR_ACHIEVEMENT_ID_22";
	public const string achievement_horse_around = "YOUR_ACHIEVEMENT_ID_23";
	public const string achievement_nissan_bought = "YOUR_ACHIEVEMENT_ID_24";
	public const string achievement_tourist = "YOUR_ACHIEVEMENT_ID_25";
	public const string achievement_pro_record_breaker = "YOUR_ACHIEVEMENT_ID_26";
	public const string achievement_mirror_breaker = "YOUR_ACHIEVEMENT_ID_27";
	public const string achievement_hanging_out = "YOUR_ACHIEVEMENT_ID_28";
	public const string achievement_god_of_speed = "YOUR_ACHIEVEMENT_ID_29";
	public const string achievement_greatzilla = "YOUR_ACHIEVEMENT_ID_30";
}
