/*
 * Holds the player's tournament quest progress for one season: counters, the current quest and its
 * sub-progress, the next quest and chain times, four season milestone flags and the quest state.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

[Serializable]
public class TournamentQuestData
{
    public int CurrentSeason;
    public int currentSeasonQuestCounter;
    public int currentChanckLeague;
    private int _currentQuest;
    public int subQuest;
    public long NextQuestTime;
    public long NextChainTime;
    public bool[] IsSeasonQuestComplete;
    public QuestState currentState;

    public TournamentQuestData()
    {
        // currentQuest is assigned through its property, so constructing this object also logs 0.
        currentSeasonQuestCounter = currentChanckLeague = currentQuest = subQuest = 0;

        NextQuestTime = NextChainTime = 0;
        // There are four flags, one per season reward milestone, matching the four slots that
        // TournamentManager fills.
        IsSeasonQuestComplete = new bool[4];

    }

    public int currentQuest
    {
        get
        {
            return _currentQuest;
        }

        set
        {
            _currentQuest = value;
            Debug.Log(value);
        }
    }

    public QuestState GetState()
    {
        return currentState;
    }

    public void SetState(QuestState state)
    {
        currentState = state;
    }

}
