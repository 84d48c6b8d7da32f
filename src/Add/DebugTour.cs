/*
 * Shows the player's quest progress and the tournament controller state in four UI texts,
 * refreshed every frame in LateUpdate. Texts must hold at least four entries, and the
 * season-complete array at least four flags.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugTour : MonoBehaviour
{
    public Text[] Texts;

    private void LateUpdate()
    {
        Texts[0].text = "currentQuest: " + ProfileData.Instance.PlayerData.QuestData.currentQuest;
        Texts[1].text = "subQuest: " + ProfileData.Instance.PlayerData.QuestData.subQuest;
        Texts[2].text = "state: " + ProfileData.Instance.PlayerData.QuestData.currentState + " : " + TournamentQuestController.Instance.State;
        Texts[3].text = "IsAddRewardSeason" + ProfileData.Instance.PlayerData.QuestData.IsSeasonQuestComplete[0] + ":" + ProfileData.Instance.PlayerData.QuestData.IsSeasonQuestComplete[1] + ":" + ProfileData.Instance.PlayerData.QuestData.IsSeasonQuestComplete[2] + ":" + ProfileData.Instance.PlayerData.QuestData.IsSeasonQuestComplete[3];
    }
}
