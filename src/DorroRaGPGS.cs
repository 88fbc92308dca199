/// <summary>
/// Holds string constants and nothing else: thirty fields named with the achievement_ prefix and
/// one, leaderboard_best_score, with the leaderboard_ prefix. The class is static and keeps no
/// state, so callers read the values only by field name. The strings are opaque keys passed on
/// unchanged; nothing here builds, checks or parses them. Because every field is const, its value
/// is copied into any code compiled against it, so code in other assemblies must be rebuilt after a
/// value changes here. The order of the fields carries no meaning, since nothing walks them in
/// sequence.
/// </summary>
public static class DorroRaGPGS
{
	public const string achievement_definitely_better_to_mix = "CgkIz9qtnI4aEAIQCw";

	public const string achievement_use_when_needed = "CgkIz9qtnI4aEAIQGQ";

	public const string achievement_fun_to_choose_my_ride = "CgkIz9qtnI4aEAIQBA";

	public const string achievement_mix_and_amazing_thing_will_happen = "CgkIz9qtnI4aEAIQCg";

	public const string achievement_rainbow_explosion = "CgkIz9qtnI4aEAIQDg";

	public const string achievement_consterllation_collector = "CgkIz9qtnI4aEAIQFQ";

	public const string achievement_to_infinity_and_beyond = "CgkIz9qtnI4aEAIQEg";

	public const string achievement_master_of_mixball = "CgkIz9qtnI4aEAIQDA";

	public const string achievement_real_dorrora_will_begin = "CgkIz9qtnI4aEAIQEA";

	public const string achievement_never_give_up = "CgkIz9qtnI4aEAIQIA";

	public const string achievement_thought_i_havent_done_many_but_this_much = "CgkIz9qtnI4aEAIQHQ";

	public const string achievement_first_constellation = "CgkIz9qtnI4aEAIQEw";

	public const string achievement_just_one_more = "CgkIz9qtnI4aEAIQGw";

	public const string achievement_you_gotta_be_kidding = "CgkIz9qtnI4aEAIQHg";

	public const string achievement_rainbows_all_over_the_world = "CgkIz9qtnI4aEAIQCA";

	public const string achievement_mount_collector = "CgkIz9qtnI4aEAIQIQ";

	public const string achievement_rainbow_crush = "CgkIz9qtnI4aEAIQDQ";

	public const string achievement_consterllation_searcher = "CgkIz9qtnI4aEAIQFA";

	public const string achievement_booster_makes_easier = "CgkIz9qtnI4aEAIQFg";

	public const string achievement_take_quick_break = "CgkIz9qtnI4aEAIQHw";

	public const string leaderboard_best_score = "CgkIz9qtnI4aEAIQAg";

	public const string achievement_daily_rides_to_choose = "CgkIz9qtnI4aEAIQBg";

	public const string achievement_what_ive_done_this_far_already = "CgkIz9qtnI4aEAIQCQ";

	public const string achievement_rainbow_ball_master = "CgkIz9qtnI4aEAIQDw";

	public const string achievement_beauty_of_booster = "CgkIz9qtnI4aEAIQFw";

	public const string achievement_booster_vip = "CgkIz9qtnI4aEAIQGA";

	public const string achievement_getting_know_about_puzzle = "CgkIz9qtnI4aEAIQHA";

	public const string achievement_use_this_and_clear_this = "CgkIz9qtnI4aEAIQGg";

	public const string achievement_you_have_your_own_spaceship_dont_you = "CgkIz9qtnI4aEAIQBQ";

	public const string achievement_planet_traveler = "CgkIz9qtnI4aEAIQEQ";

	public const string achievement_over_the_rainbow = "CgkIz9qtnI4aEAIQBw";
}
