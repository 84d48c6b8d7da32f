/*
 * On Awake, registers the singleton and has JsonManager deserialize the tournament data. It then
 * copies the first season's quest reward dictionary into two parallel four-slot arrays: one holds
 * each reward and the other holds its string key, which FinishTournament parses as a completion
 * count.
 */
using UnityEngine;

public class TournamentManager : MonoBehaviour
{

    public static TournamentManager Instance;
    public TempTournamentDB DB;
    public Reward[] SeasonRewards;
    public string[] SeasonRewardsCounts;

    private void Awake()
    {
        Instance = this;
        JsonManager.DeserializeTournamentData();
        int i = 0;
        SeasonRewards = new Reward[4];
        SeasonRewardsCounts = new string[4];
        foreach (string key in DB.Seasons[0].SeasonQuestReward.Keys)
        {
            Debug.Log(key);
            SeasonRewards[i] = DB.Seasons[0].SeasonQuestReward[key];
            SeasonRewardsCounts[i] = key;
            i++;
        }
    }



}
