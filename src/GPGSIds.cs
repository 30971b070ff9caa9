/// <summary>
/// Static class of string constants that identify 51 achievements and one leaderboard. Callers pass
/// these names instead of typing the identifiers out. Because they are const, their values are
/// copied into every assembly that uses them. Changing a value therefore only takes effect in code
/// that is rebuilt against this class.
/// </summary>
public static class GPGSIds
{
	/// <summary>
	/// Achievement identifiers. Each name starts with achievement_ and each value is distinct, so a
	/// lookup by name finds exactly one entry.
	/// </summary>
	public const string achievement_risen = "PLACEHOLDER_ACHIEVEMENT_RISEN";
	public const string achievement_none_shall_survive = "PLACEHOLDER_ACHIEVEMENT_NONE_SHALL_SURVIVE";
	public const string achievement_knight_seneshal = "PLACEHOLDER_ACHIEVEMENT_KNIGHT_SENESHAL";
	public const string achievement_nekkrunched = "PLACEHOLDER_ACHIEVEMENT_NEKKRUNCHED";
	public const string achievement_viscount = "PLACEHOLDER_ACHIEVEMENT_VISCOUNT";
	public const string achievement_death_to_the_heretic = "PLACEHOLDER_ACHIEVEMENT_DEATH_TO_THE_HERETIC";
	public const string achievement_forging_a_legacy = "PLACEHOLDER_ACHIEVEMENT_FORGING_A_LEGACY";
	public const string achievement_knight = "PLACEHOLDER_ACHIEVEMENT_KNIGHT";
	public const string achievement_ready_for_war = "PLACEHOLDER_ACHIEVEMENT_READY_FOR_WAR";
	public const string achievement_forest_of_nightmares = "PLACEHOLDER_ACHIEVEMENT_FOREST_OF_NIGHTMARES";
	public const string achievement_thermal_torment = "PLACEHOLDER_ACHIEVEMENT_THERMAL_TORMENT";
	public const string achievement_inspired_works = "PLACEHOLDER_ACHIEVEMENT_INSPIRED_WORKS";
	public const string achievement_take_and_hold = "PLACEHOLDER_ACHIEVEMENT_TAKE_AND_HOLD";
	public const string achievement_tidebreaker = "PLACEHOLDER_ACHIEVEMENT_TIDEBREAKER";
	public const string achievement_blinded_by_anger = "PLACEHOLDER_ACHIEVEMENT_BLINDED_BY_ANGER";
	public const string achievement_holy_relics = "PLACEHOLDER_ACHIEVEMENT_HOLY_RELICS";
	public const string achievement_seeking_redemption = "PLACEHOLDER_ACHIEVEMENT_SEEKING_REDEMPTION";
	public const string achievement_from_the_ashes = "PLACEHOLDER_ACHIEVEMENT_FROM_THE_ASHES";
	public const string achievement_cleansed_purged_killed = "PLACEHOLDER_ACHIEVEMENT_CLEANSED_PURGED_KILLED";
	public const string achievement_paragon = "PLACEHOLDER_ACHIEVEMENT_PARAGON";
	public const string achievement_manufactorums_of_war = "PLACEHOLDER_ACHIEVEMENT_MANUFACTORUMS_OF_WAR";
	public const string achievement_wild_anger = "PLACEHOLDER_ACHIEVEMENT_WILD_ANGER";
	public const string achievement_its_so_good = "PLACEHOLDER_ACHIEVEMENT_ITS_SO_GOOD";
	public const string achievement_leader = "PLACEHOLDER_ACHIEVEMENT_LEADER";
	public const string achievement_crossfire = "PLACEHOLDER_ACHIEVEMENT_CROSSFIRE";
	public const string achievement_driven = "PLACEHOLDER_ACHIEVEMENT_DRIVEN";
	public const string achievement_melta_murder = "PLACEHOLDER_ACHIEVEMENT_MELTA_MURDER";
	public const string achievement_weapon_master = "PLACEHOLDER_ACHIEVEMENT_WEAPON_MASTER";
	public const string achievement_auto_annihilation = "PLACEHOLDER_ACHIEVEMENT_AUTO_ANNIHILATION";
	public const string achievement_thirst_for_glory = "PLACEHOLDER_ACHIEVEMENT_THIRST_FOR_GLORY";
	public const string achievement_warpspawn_despawned = "PLACEHOLDER_ACHIEVEMENT_WARPSPAWN_DESPAWNED";
	public const string achievement_siege_engine = "PLACEHOLDER_ACHIEVEMENT_SIEGE_ENGINE";
	public const string achievement_nowhere_to_hide = "PLACEHOLDER_ACHIEVEMENT_NOWHERE_TO_HIDE";
	public const string achievement_fallen = "PLACEHOLDER_ACHIEVEMENT_FALLEN";
	public const string achievement_gatling_genocide = "PLACEHOLDER_ACHIEVEMENT_GATLING_GENOCIDE";
	public const string achievement_xenocide = "PLACEHOLDER_ACHIEVEMENT_XENOCIDE";
	public const string achievement_ever_vigilant = "PLACEHOLDER_ACHIEVEMENT_EVER_VIGILANT";
	public const string achievement_brutal_massacre = "PLACEHOLDER_ACHIEVEMENT_BRUTAL_MASSACRE";
	public const string achievement_raising_the_beacon = "PLACEHOLDER_ACHIEVEMENT_RAISING_THE_BEACON";
	public const string achievement_radiant_garb = "PLACEHOLDER_ACHIEVEMENT_RADIANT_GARB";
	public const string achievement_battle_brutality = "PLACEHOLDER_ACHIEVEMENT_BATTLE_BRUTALITY";
	public const string achievement_rocket_ruthlessness = "PLACEHOLDER_ACHIEVEMENT_ROCKET_RUTHLESSNESS";
	public const string achievement_stubber_slaughter = "PLACEHOLDER_ACHIEVEMENT_STUBBER_SLAUGHTER";
	public const string achievement_anvils_of_war = "PLACEHOLDER_ACHIEVEMENT_ANVILS_OF_WAR";
	public const string achievement_urgrim_fate = "PLACEHOLDER_ACHIEVEMENT_URGRIM_FATE";
	public const string achievement_baron = "PLACEHOLDER_ACHIEVEMENT_BARON";
	public const string achievement_missile_massacre = "PLACEHOLDER_ACHIEVEMENT_MISSILE_MASSACRE";
	public const string achievement_soldier = "PLACEHOLDER_ACHIEVEMENT_SOLDIER";
	public const string achievement_death_to_the_alien = "PLACEHOLDER_ACHIEVEMENT_DEATH_TO_THE_ALIEN";
	public const string achievement_duke = "PLACEHOLDER_ACHIEVEMENT_DUKE";

	/// <summary>
	/// The one leaderboard identifier, kept apart from the achievements by its leaderboard_ prefix.
	/// </summary>
	public const string leaderboard_total_kills = "PLACEHOLDER_LEADERBOARD_TOTAL_KILLS";
	/// <summary>
	/// An achievement listed after the leaderboard; the order of const members has no effect on
	/// their use.
	/// </summary>
	public const string achievement_knight_apparent = "PLACEHOLDER_ACHIEVEMENT_KNIGHT_APPARENT";
}
