// Stand-in for the cloud back end's SDK: the time span a leaderboard highscore request covers.
public enum CBLeaderboardInterval
{
    Total
}
