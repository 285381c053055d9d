using LunarConsolePlugin;

/// <summary>
/// Debug settings that testers change in the Lunar console. The defaults leave the game as a player
/// gets it: no start level, brief shown, lives limited, no unlock overrides, normal speed.
/// </summary>
[CVarContainer]
public static class Variables {
    /// <summary>
    /// Above 0, a debug build starts straight in that level.
    /// </summary>
    public static readonly CVar startInLevel = new CVar("Start in level", 0);
    public static readonly CVar skipLevelBrief = new CVar("Skip level brief", false);
    public static readonly CVar unlimitedLives = new CVar("Unlimited lives", false);
    /// <summary>
    /// Above 0, the current level reads as this one.
    /// </summary>
    public static readonly CVar unlockedLevelOverride = new CVar("Unlocked level override", -1);
    /// <summary>
    /// 0 or more, only that many powerups count as unlocked.
    /// </summary>
    public static readonly CVar unlockedPowerupsOverride = new CVar("Unlocked powerups override", -1);
    /// <summary>
    /// Game speed restored when the console closes.
    /// </summary>
    public static readonly CVar timeScale = new CVar("Time scale", 1f);

    public static int GetUnlockedPowerupsOverride() {
        return unlockedPowerupsOverride.IntValue;
    }
}
