public enum TypeGame
{
    DRIFT,
    TIME,
    BET_DRIFT,
    BET_TIME,
    BET_DRIFT_GOLD,
    BET_TIME_GOLD,
    TRAINING_DRIFT,
    TRAINING_TIME,
    RACE,
    SPRINT,
    /// <summary>
    /// LEAGUE is pinned to 10, and NONE follows as 11. Inserting entries above would shift the
    /// unpinned ones.
    /// </summary>
    LEAGUE = 10,
    NONE
}

public enum TypePlay
{
    MENU,
    FREE_DRIFT,
    TIME_DRIFT,
    Drift,
    TimeAttack
}

public enum TypeTrace
{
    /// <summary>
    /// REVERSE is the only named value, so 0 and any other value stay unnamed.
    /// </summary>
    REVERSE = 1
}

public enum GameType
{
    SPEED,
    DRIFT
}

public enum InTraceMode
{
    DONT_PAUSE,
    PAUSE,
    FINISH_ANIM,
    FINISH_OVER
}

public static class TrackMode
{
    public const int Freestyle = 0;
}
