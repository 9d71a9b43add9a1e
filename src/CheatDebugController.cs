using Elrizo.Legends.Builds;

/// <summary>
/// Switches of the developer cheats. The debug panel and the cheat shortcuts are on in builds
/// whose flavor enables cheats.
/// </summary>
public static class CheatDebugController
{
    public static bool DEBUG_PANEL_ENABLED
    {
        get
        {
            return BuildFlavors.config != null && BuildFlavors.config.sroptions != null
                   && BuildFlavors.config.sroptions.enableCheats;
        }
    }

    /// <summary>
    /// Which tutorial mask the fight uses; the fight tester and the fight debug panel switch it.
    /// </summary>
    public static bool USE_NEW_TUTORIAL_MASK = true;
}
