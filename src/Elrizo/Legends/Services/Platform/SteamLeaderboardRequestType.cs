namespace Elrizo.Legends.Services.Platform
{
    /// <summary>
    /// Which entries of a Steam leaderboard to download. The values are those of Steam's own
    /// leaderboard data request, so a cast passes them on unchanged.
    /// </summary>
    public enum SteamLeaderboardRequestType
    {
        Global = 0,
        GlobalAroundUser = 1,
        Friends = 2
    }
}
