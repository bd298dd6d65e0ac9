/*
 * Selects whether leaderboard scores start at the top or are centered on the player.
 */
namespace GooglePlayGames.BasicApi
{
    public enum LeaderboardStart
    {
        TopScores = 1,
        PlayerCentered = 2
    }
}
