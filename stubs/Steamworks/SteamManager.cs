// Stand-in for SteamManager, the usual Steamworks.NET helper script that starts the Steam API and
// says whether it is running. Not its code: written from what the game calls. The stand-in
// platform counts as running.
public static class SteamManager
{
    /// <summary>True: the stand-in Steam is always up.</summary>
    public static bool Initialized { get; } = true;
}
