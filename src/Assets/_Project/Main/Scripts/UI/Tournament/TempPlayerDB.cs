/*
 * Exposes the profile's current quest index and that quest's goal value, which is looked up
 * through the loaded tournament database using the controller's season and league.
 */
using Newtonsoft.Json;
using UnityEngine;

public class TempPlayerDB : MonoBehaviour
{
    [JsonIgnore]
    public static TempPlayerDB Instance;
    private void Awake()
    {
        Instance = this;
    }
    public int currentQuest
    {
        get
        {
            return ProfileData.Instance.PlayerData.QuestData.currentQuest;
        }
        // Every assignment also increments the season quest counter, even when the value does not
        // change.
        set
        {
            ProfileData.Instance.PlayerData.QuestData.currentQuest = value;
            ProfileData.Instance.PlayerData.QuestData.currentSeasonQuestCounter++;
        }
    }

    [JsonIgnore]
    public int CurrentConditionValue
    {
        get
        {
            // The goal is Condition.Value of the quest at currentQuest in the first random chain.
            // leagueIndex is CurrentLeague minus one, so CurrentLeague must be set first.
            return TournamentManager.Instance.DB.Seasons[TournamentController.Instance.CurrentSeason]
                                                          .League[TournamentController.Instance.leagueIndex]
                                                          .RandomQuestChain[0].QuestChain[currentQuest]
                                                          .Condition.Value;
        }
    }
}
