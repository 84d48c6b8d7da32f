public enum QuestState
{
    NONE,
    QUEST_IN_PROGRESS,
    QUEST_IN_DELAY,
    QUESTS_IS_REFRESH
}

public enum TournamentState
{
    MAIN,
    LEADERBOARD,
    PARTHNERSHIP,
    FINISH
}

/// <summary>
/// No members, so the only value is default(ConditionType), which is 0.
/// </summary>
public enum ConditionType
{
}
