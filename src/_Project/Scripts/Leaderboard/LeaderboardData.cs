/*
 * Serializable leaderboard reply: the track and mode it is for, the total player count, the
 * player's own entry and place, and the listed rows. Each score entry holds a name, score, car id
 * and car rating.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[System.Serializable]
public class LeaderboardData
{
    public int trackId;
    public int mode;
    public int totalPlayers;
    public int myPlace;
    public LeaderboardScoreData me;
    public List<LeaderboardScoreData> rows;
}

[System.Serializable]
public class LeaderboardScoreData
{
    public string Username;
    public int Score;
    public int CarId;
    public float CarRating;

    public LeaderboardScoreData(string username, int score, int carId, float carRating)
    {
        this.Username = username;
        this.Score = score;
        this.CarId = carId;
        this.CarRating = carRating;
    }
}
