/*
 * Defines the serializable tournament database, in which seasons hold leagues and leagues hold
 * random quest chains, a refresh price and leaderboard rows. A debug component dumps the loaded
 * database as JSON. Fields marked JsonIgnore exist only at runtime and are skipped by Newtonsoft
 * serialization.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

/// <summary>
/// Reads the TournamentManager on the same GameObject, so that component must be attached. The
/// logged JSON leaves out the JsonIgnore fields.
/// </summary>
public class tournamentJSOn : UnityEngine.MonoBehaviour
{

    public void GetDataJSON()
    {
        var json = JsonConvert.SerializeObject(GetComponent<TournamentManager>().DB);
        UnityEngine.Debug.Log(json);
    }
}

[Serializable]
public class TempTournamentDB
{
    public string NameTournament;
    public int LoadedSeason;
    public Season[] Seasons;
}

[Serializable]
public class Season
{
    public string SeasonID;
    public long StartTimeSeason = 1512432000;
    public League[] League;
    /// <summary>
    /// Keys are quest-completion counts stored as strings, and FinishTournament parses them with
    /// int.Parse when it matches milestones.
    /// </summary>
    public Dictionary<string, Reward> SeasonQuestReward;
    public int maxSeasonCounterQuest;

   
}

[Serializable]
public class League
{
    public string LeagueID;
    public TournamentRandomChain[] RandomQuestChain;
    public Price PriceOfRefreshQuests;
    [JsonIgnore]
    public int MaxScoreLeague;
    [JsonIgnore]
    public T_LeaderboardScoreData me;
    [JsonIgnore]
    public List<T_LeaderboardScoreData> rowsOpponents;
}


[System.Serializable]
public class T_LeaderboardScoreData
{

    public string Username;
    public int Score;
    public int CarId;
    public float CarRating;
    public string playerId;

    /// <summary>
    /// playerId is not set here and stays null unless it is assigned after construction.
    /// </summary>
    public T_LeaderboardScoreData(string username, int score, int carId, float carRating)
    {
        this.Username = username;
        this.Score = score;
        this.CarId = carId;
        this.CarRating = carRating;
    }
}
