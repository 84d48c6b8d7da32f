/*
 * Drives the timing of the daily quest chain on top of the quest data persisted in ProfileData.
 * The quest index, progress, state and two timestamps live in the profile: NextQuestTime for the
 * delay between quests and NextChainTime for the daily chain refresh. TimeToNextQuest and
 * TimeToNextDay are in-memory countdowns derived from those timestamps and decremented by a
 * once-per-second coroutine. When a countdown runs out, the coroutine calls UpdateQuest or
 * UpdateChainQuests, which reset state, redraw the tournament UI and save through JsonManager.
 * CheckDailyQuestTimer, CalculateCurrentDay and CalculateNextDay start the countdowns, and
 * UIParthnership reads the remaining times for display.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TournamentQuestController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the most recently awakened instance is the one other classes reach.
    /// </summary>
    public static TournamentQuestController Instance;

    public bool IsDayTimerActived;
    public bool IsQuestRewardPopupAdd;
    public Dictionary<bool, int> IsSeasonRewardPopupAdd;
    public bool[] IsRewardHeaderQuestAdd;
    public Coroutine QuestRoutine;
    public Coroutine ChainQuestRoutine;
    public TimeSpan TimeToNextDay;
    public TimeSpan TimeToNextQuest;

    /// <summary>
    /// The state lives in the profile, but the setter does not save; it survives a restart only
    /// after a caller runs JsonManager.Serialize.
    /// </summary>
    public QuestState State
    {
        get
        {
            return ProfileData.Instance.PlayerData.QuestData.currentState;
        }
        set
        {
            ProfileData.Instance.PlayerData.QuestData.currentState = value;
        }
    }
    /// <summary>
    /// A stored NextQuestTime of zero means no delay between quests is pending. Any positive value
    /// is the timestamp at which the delay ends.
    /// </summary>
    public bool IsQuestTimerActived
    {
        get
        {
            Debug.Log("NextQuestTime > 0" + (ProfileData.Instance.PlayerData.QuestData.NextQuestTime > 0));
            return ProfileData.Instance.PlayerData.QuestData.NextQuestTime > 0;
        }
        set
        {
            // Starting the delay stores a deadline 14400 past the current network timestamp, sets
            // the in-memory countdown to the gap between the two and saves.
            if (value)
            {
                DateTime time = NetworkTime.FromTimestamp(NetworkTime.GetCurrent());
                ProfileData.Instance.PlayerData.QuestData.NextQuestTime = NetworkTime.GetCurrent() + 14400;

                TimeToNextQuest = NetworkTime.FromTimestamp(ProfileData.Instance.PlayerData.QuestData.NextQuestTime) - time;

                JsonManager.Serialize();
            }
            else
            {
                // Clearing writes zero, the marker the getter tests for, and saves.
                ProfileData.Instance.PlayerData.QuestData.NextQuestTime = 0;
                JsonManager.Serialize();
            }
        }
    }

    /// <summary>
    /// Always the first random chain of the loaded season's league at TournamentController's
    /// leagueIndex.
    /// </summary>
    public TournamentRandomChain CurrentChain
    {
        get
        {
            return TournamentManager.Instance.DB.Seasons[TournamentManager.Instance.DB.LoadedSeason].League[TournamentController.Instance.leagueIndex].RandomQuestChain[0];
        }
    }
    /// <summary>
    /// Indexes that chain by the persisted currentQuest, so currentQuest must stay within the
    /// length of QuestChain.
    /// </summary>
    public TournamentQuest CurrentQuest
    {
        get
        {
            return TournamentManager.Instance.DB.Seasons[TournamentManager.Instance.DB.LoadedSeason].League[TournamentController.Instance.leagueIndex].RandomQuestChain[0].QuestChain[ProfileData.Instance.PlayerData.QuestData.currentQuest];
        }
    }

    /// <summary>
    /// Resumes or starts the delay between quests and returns true only when the state is
    /// QUEST_IN_DELAY. In every other state it does nothing and returns false.
    /// </summary>
    public bool CheckDailyQuestTimer()
    {
        if (State == QuestState.QUEST_IN_DELAY)
        {
            if (IsQuestTimerActived)
            {
                // Recomputes the remaining delay from the stored deadline and the cached network
                // time, because the in-memory countdown does not survive a restart.
                DateTime nextQuestTime = NetworkTime.FromTimestamp(ProfileData.Instance.PlayerData.QuestData.NextQuestTime);
                DateTime currentTime = NetworkTime.FromTimestamp(NetworkTime.NowCached);
                TimeToNextQuest = nextQuestTime - currentTime;

                // If the deadline has already passed, the next quest opens at once; otherwise a
                // countdown covers the remainder.
                if (NextQuestInspector(State))
                {
                    UpdateQuest();
                }
                else
                {
                    QuestRoutine = StartCoroutine(TimeCoroutine(State));
                }

                return true;
            }
            else
            {
                // No deadline is stored yet, so the setter creates one and fills TimeToNextQuest
                // before the countdown starts reading it.
                IsQuestTimerActived = true;
                QuestRoutine = StartCoroutine(TimeCoroutine(State));
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Schedules the next daily chain refresh, cancels any pending delay between quests and starts
    /// the refresh countdown. It does not save; UpdateChainQuests saves after calling it.
    /// </summary>
    public void CalculateNextDay()
    {
        ProfileData.Instance.PlayerData.QuestData.NextChainTime = NetworkTime.GetNextDay();
        ProfileData.Instance.PlayerData.QuestData.NextQuestTime = 0;

        var nextDayTime = NetworkTime.FromTimestamp(NetworkTime.GetNextDay());
        var currentTime = NetworkTime.FromTimestamp(NetworkTime.NowCached);

        var timeToNextDay = nextDayTime - currentTime;

        TimeToNextDay = timeToNextDay;
        ChainQuestRoutine = StartCoroutine(TimeCoroutine(QuestState.QUESTS_IS_REFRESH));
    }
    /// <summary>
    /// Resumes the refresh countdown from the NextChainTime already stored instead of scheduling a
    /// new one.
    /// </summary>
    public void CalculateCurrentDay()
    {
        DateTime nextQuestTime = NetworkTime.FromTimestamp(ProfileData.Instance.PlayerData.QuestData.NextChainTime);
        DateTime currentTime = NetworkTime.FromTimestamp(NetworkTime.NowCached);
        TimeToNextDay = nextQuestTime - currentTime;
        ChainQuestRoutine = StartCoroutine(TimeCoroutine(QuestState.QUESTS_IS_REFRESH));
    }
    /// <summary>
    /// True when no refresh was ever scheduled (NextChainTime is zero) or when the scheduled
    /// refresh time has been reached.
    /// </summary>
    public bool IsNewQuests()
    {
        if (ProfileData.Instance.PlayerData.QuestData.NextChainTime == 0)
            return true;

        var nextDayTime = NetworkTime.FromTimestamp(ProfileData.Instance.PlayerData.QuestData.NextChainTime);
        var currentTime = NetworkTime.FromTimestamp(NetworkTime.NowCached);

        return QuestTimer.IsTimeOut(currentTime, nextDayTime);
    }

    /// <summary>
    /// Checks the stored deadline that belongs to the given state. States other than QUEST_IN_DELAY
    /// and QUESTS_IS_REFRESH always give false.
    /// </summary>
    public bool NextQuestInspector(QuestState state)
    {
        var now = NetworkTime.NowCached;
        var currentDate = NetworkTime.FromTimestamp(now);

        switch (state)
        {
            case QuestState.QUEST_IN_DELAY:
                {
                    DateTime nextQuestDate = NetworkTime.FromTimestamp(ProfileData.Instance.PlayerData.QuestData.NextQuestTime);

                    if (QuestTimer.IsTimeOut(currentDate, nextQuestDate))
                    {
                        return true;
                    }

                    break;
                }
            case QuestState.QUESTS_IS_REFRESH:
                {
                    DateTime nextQuestDate = NetworkTime.FromTimestamp(ProfileData.Instance.PlayerData.QuestData.NextChainTime);

                    if (QuestTimer.IsTimeOut(currentDate, nextQuestDate))
                    {
                        return true;
                    }
                    break;
                }
        }

        return false;
    }

    /// <summary>
    /// Formats the countdown for the given state with TimeSpan's default format, so 3 hours 5
    /// minutes 9 seconds becomes 03:05:09. Other states give an empty string.
    /// </summary>
    public string Timer(QuestState state)
    {
        string tempConverter = string.Empty;
        if (state == QuestState.QUEST_IN_DELAY)
        {
            tempConverter = TimeToNextQuest.ToString();
        }
        else if (state == QuestState.QUESTS_IS_REFRESH)
        {
            tempConverter = TimeToNextDay.ToString();
        }

        return tempConverter;
    }

    /// <summary>
    /// Counts down by subtracting one second per WaitForSeconds(1f) instead of rereading the clock,
    /// so the shown time can drift from the stored deadline. The loop tests before it waits: a
    /// countdown already at or below zero finishes at once, and a remainder of 2.5 seconds ends
    /// after three ticks at -0.5.
    /// </summary>
    private IEnumerator TimeCoroutine(QuestState state)
    {
        TimeSpan t = TimeSpan.FromSeconds(1);

        if (state == QuestState.QUEST_IN_DELAY)
        {
            while (TimeToNextQuest.TotalSeconds > 0)
            {
                yield return new WaitForSeconds(1f);
                TimeToNextQuest -= t;
                Debug.Log(TimeToNextQuest.TotalSeconds + "QUEST_IN_DELAY");
            }
            // Clears the stored deadline, which also saves, before moving to the next quest.
            IsQuestTimerActived = false;
            UpdateQuest();
        }
        else if (state == QuestState.QUESTS_IS_REFRESH)
        {
            while (TimeToNextDay.TotalSeconds > 0)
            {
                yield return new WaitForSeconds(1f);
                TimeToNextDay -= t;

                Debug.Log(TimeToNextDay.TotalSeconds + "QUESTS_IS_REFRESH");
            }
            // UpdateChainQuests calls CalculateNextDay, which starts a fresh refresh countdown, so
            // the daily refresh keeps rescheduling itself.
            UpdateChainQuests();
        }

    }

    public TournamentQuestData QuestData
    {
        get
        {
            return ProfileData.Instance.PlayerData.QuestData;
        }
    }
    /// <summary>
    /// Progress within the current quest, which other code compares with the quest's
    /// Condition.Value.
    /// </summary>
    public int ConditionQuest
    {
        get
        {
            return QuestData.subQuest;
        }
    }

    public bool IsCompleteQuest
    {
        get;
        private set;
    }
    public bool IsLastQuest
    {
        get;
        private set;
    }
    public bool IsLastSeasonQuest
    {
        get;
        private set;
    }
    public bool IsDayTimerRefreshed
    {
        get;
        private set;
    }
    public bool IsTimerDelayed
    {
        get;
        private set;
    }

    /// <summary>
    /// The only member that sets IsLastQuest.
    /// </summary>
    public void CompleteChainQuests()
    {
        IsLastQuest = true;
    }

    /// <summary>
    /// Restarts the chain at its first quest with zero progress and schedules the next refresh. It
    /// saves last so the new times are persisted.
    /// </summary>
    public void UpdateChainQuests()
    {
        QuestData.currentQuest = 0;
        QuestData.subQuest = 0;
        State = QuestState.QUEST_IN_PROGRESS;
        CalculateNextDay();
        UpdateUI();
        JsonManager.Serialize();
    }

    /// <summary>
    /// Advances to the next quest in the chain, stops any running delay countdown and resets
    /// progress and the delay deadline, then redraws and saves.
    /// </summary>
    public void UpdateQuest()
    {
        QuestData.currentQuest += 1;
        if (QuestRoutine != null)
        {
            StopCoroutine(QuestRoutine);
        }

        QuestData.subQuest = 0;
        ProfileData.Instance.PlayerData.QuestData.NextQuestTime = 0;
        State = QuestState.QUEST_IN_PROGRESS;
        UpdateUI();
        JsonManager.Serialize();
    }

    /// <summary>
    /// Redraws only the tournament panels that are active, and does nothing when no UITournament
    /// exists.
    /// </summary>
    private void UpdateUI()
    {
        if (UITournament.Instance != null)
        {
            if (UITournament.Instance.UICoroutine != null)
            {
                StopCoroutine(UITournament.Instance.UICoroutine);
            }

            if (UITournament.Instance.gameObject.activeSelf)
            {
                UITournament.Instance.UpdateUI();
            }
            if (UITournament.Instance.Parthnership.gameObject.activeSelf)
            {
                UITournament.Instance.Parthnership.UIUpdate();
            }
        }
    }

    /// <summary>
    /// Season reward keys are numeric strings. The reward whose key parses to the current season
    /// quest counter is granted and shown, so key "10" with counter 10 pays out. int.Parse throws
    /// on a non-numeric key.
    /// </summary>
    public void RewardSeason()
    {
        foreach (var item in TournamentManager.Instance.DB.Seasons[TournamentManager.Instance.DB.LoadedSeason].SeasonQuestReward.Keys)
        {
            if (int.Parse(item) == QuestData.currentSeasonQuestCounter)
            {
                TournamentManager.Instance.DB.Seasons[TournamentManager.Instance.DB.LoadedSeason].SeasonQuestReward[item].TakeReward(MoneySource.Unknown);
                RewardPanel.Show(TournamentManager.Instance.DB.Seasons[TournamentManager.Instance.DB.LoadedSeason].SeasonQuestReward[item]);
            }
        }
    }

    private void Awake()
    {
        Instance = this;
    }
}
