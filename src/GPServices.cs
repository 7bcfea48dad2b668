/*
 * Central table of string identifiers for achievements and leaderboards. Leaderboards exist per
 * class (apprentice, warrior, sage) and per mode-and-class pair (invasion or counterattack with
 * warrior or sage). Each achievement combines a class, or a mode-and-class pair, with a win, time
 * or altars variant. Callers refer to these names rather than repeating the raw strings.
 */
using UnityEngine;
using Com.Google.Android.Gms.Common.Api;

/// <summary>
/// Because these are const, each value is baked into calling code at compile time, so changing one
/// means rebuilding every assembly that reads it.
/// </summary>
public static class GPServices{
	public const string achievement_counterattack__warrior_win = "ACHIEVEMENT_ID_COUNTERATTACK_WARRIOR_WIN";
	public const string achievement_invasion__warrior_time = "ACHIEVEMENT_ID_INVASION_WARRIOR_TIME";
	public const string achievement_invasion__warrior_win = "ACHIEVEMENT_ID_INVASION_WARRIOR_WIN";
	public const string achievement_counterattack__warrior_time = "ACHIEVEMENT_ID_COUNTERATTACK_WARRIOR_TIME";
	/// <summary>
	/// Members are not grouped by kind; leaderboard and achievement entries alternate, so search by
	/// name rather than by position.
	/// </summary>
	public const string leaderboard_invasion__sage = "LEADERBOARD_ID_INVASION_SAGE";
	public const string achievement_counterattack__sage_win = "ACHIEVEMENT_ID_COUNTERATTACK_SAGE_WIN";
	public const string achievement_warrior__win = "ACHIEVEMENT_ID_WARRIOR_WIN";
	public const string leaderboard_counterattack__warrior = "LEADERBOARD_ID_COUNTERATTACK_WARRIOR";
	public const string leaderboard_sage = "LEADERBOARD_ID_SAGE";
	public const string leaderboard_warrior = "LEADERBOARD_ID_WARRIOR";
	public const string leaderboard_invasion__warrior = "LEADERBOARD_ID_INVASION_WARRIOR";
	public const string achievement_apprentice__win = "ACHIEVEMENT_ID_APPRENTICE_WIN";
	public const string achievement_counterattack__sage_altars = "ACHIEVEMENT_ID_COUNTERATTACK_SAGE_ALTARS";
	public const string achievement_counterattack__sage_time = "ACHIEVEMENT_ID_COUNTERATTACK_SAGE_TIME";
	public const string achievement_invasion__sage_altars = "ACHIEVEMENT_ID_INVASION_SAGE_ALTARS";
	public const string achievement_sage__time = "ACHIEVEMENT_ID_SAGE_TIME";
	public const string achievement_warrior__altars = "ACHIEVEMENT_ID_WARRIOR_ALTARS";
	public const string leaderboard_apprentice = "LEADERBOARD_ID_APPRENTICE";
	public const string achievement_counterattack__warrior_altars = "ACHIEVEMENT_ID_COUNTERATTACK_WARRIOR_ALTARS";
	public const string achievement_sage__altars = "ACHIEVEMENT_ID_SAGE_ALTARS";
	public const string achievement_warrior__time = "ACHIEVEMENT_ID_WARRIOR_TIME";
	public const string achievement_invasion__warrior_altars = "ACHIEVEMENT_ID_INVASION_WARRIOR_ALTARS";
	public const string achievement_invasion__sage_win = "ACHIEVEMENT_ID_INVASION_SAGE_WIN";
	public const string achievement_invasion__sage_time = "ACHIEVEMENT_ID_INVASION_SAGE_TIME";
	public const string leaderboard_counterattack__sage = "LEADERBOARD_ID_COUNTERATTACK_SAGE";
	public const string achievement_sage__win = "ACHIEVEMENT_ID_SAGE_WIN";
	public const string achievement_apprentice__time = "ACHIEVEMENT_ID_APPRENTICE_TIME";
	public const string achievement_apprentice__altars = "ACHIEVEMENT_ID_APPRENTICE_ALTARS";
}
