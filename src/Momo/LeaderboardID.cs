/*
 * Holds the string identifier of the level-progress leaderboard.
 */
namespace Momo
{
    public static class LeaderboardID
    {
        public static readonly string LevelProgressBoard = "YOUR_LEADERBOARD_ID_LevelProgress";
    }
}
