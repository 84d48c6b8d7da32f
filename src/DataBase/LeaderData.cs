/*
 * Serializable leaderboard entry with name, score and silver and experience rewards; Time is
 * excluded from Newtonsoft JSON by JsonIgnore and is built from three zeros by the constructor.
 */
using System;
using Newtonsoft.Json;

[Serializable]
public struct LeaderData
{
    public string Name;
    public int Score;
    public int RewardSilver;
    public int RewardExp;
    [JsonIgnore]
    public Times Time;
	
    public LeaderData(string name, int score, int rewardSilver, int rewardExp)
    {
        Name = name;
        Score = score;
        RewardSilver = rewardSilver;
        RewardExp = rewardExp;
        Time = new Times(0f, 0f, 0f);
    }
}
