/*
 * A serializable response with status, score, score borders, league, tournament start time, season
 * and added score.
 */
using System;

[Serializable]
public class TournamentCompleteGameResponse
{
    public string status;
    public int score;
    public int bottomScoreBorder;
    public int topScoreBorder;
    public int league;
    public long startTournamentTime;
    public int currentSeason;
    public int addedScore;

    public TournamentCompleteGameResponse()
    {
    }
}
