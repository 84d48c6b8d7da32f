/*
 * Serializable campaign definitions: chapters hold quests, and quests hold cups with score
 * thresholds and rewards. The finish screen treats cup indices 0 to 2 as bronze, silver and gold.
 */
using System;

[Serializable]
public class ChapterCampain
{
    public string NameID;
    public int NumberID;
    public Reward Reward;
    public QuestCampain[] QuestCampain;
}

[Serializable]
public class Cup
{
    public int ScoreToWin;
    public Reward[] Reward;
}

[Serializable]
public class QuestCampain
{
    public string ID;
    public TypeGame Type;
    public string Briefing;
    public int SceneId;
    public int Laps;
    public Times MaxTime;
    public Cup[] Cups;
}

[Serializable]
public abstract class QuestTask
{
    public string ID;
    public int Laps;
    public Reward[] Reward;
}
