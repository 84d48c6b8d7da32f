/*
 * Shows the outcome of a bet race against a recorded opponent. The opponent's reading is compared
 * with the player's score or time, and the win or defeat panel is shown with its rewards and
 * premium states; a level reward check follows after a second. The buttons reload the garage in
 * the upgrade or bet state, or open the bank. A win may also show a rating panel, driven by
 * PlayerPrefs keys.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FinalScoreControllerBet : MonoBehaviour {
    [SerializeField]
    private BetView view;
    [SerializeField]
    private GameObject win;
    [SerializeField]
    private GameObject defeat;
    [SerializeField]
    private CanvasGroup[] premButtons;
    [SerializeField]
    [Header("Win")]
    private Text moneyReward;
    [SerializeField]
    private Text moneyRewardPrem;
    [SerializeField]
    private Image moneyIcon;
    [SerializeField]
    private Text expReward;
    [SerializeField]
    private Text expRewardPrem;
    [SerializeField]
    private CanvasGroup winReward;
    [SerializeField]
    private CanvasGroup winRewardPrem;
    [SerializeField]
    [Header("Defeat")]
    private Text expRewardDefeat;
    [SerializeField]
    private Text expRewardDefeatPrem;
    [SerializeField]
    private CanvasGroup defeatReward;
    [SerializeField]
    private CanvasGroup defeatRewardPrem;
    [SerializeField]
    [Header("Other")]
    private Text raceResultMy;
    [SerializeField]
    private Text raceTimeMy;
    [SerializeField]
    private Text carIndexMy;
    [SerializeField]
    private Text raceResultEnemy;
    [SerializeField]
    private Text raceTimeEnemy;
    [SerializeField]
    private Text carIndexEnemy;
    [SerializeField]
    private GameObject[] crosses;


    public void initialize(LeaderData playerData, float factor, int totalExp, int totalExpPrem, int totalMoney, int totalMoneyPrem) {
        this.view.initialize(InputScaner.RecordReading);
        bool isWin = false;
        // Drift-type games compare scores and time-type games compare milliseconds. Any other game
        // type leaves isWin false.
        switch (Regulation.Instance.GetTypeGame()) {
        case TypeGame.DRIFT:
        case TypeGame.BET_DRIFT:
        case TypeGame.BET_DRIFT_GOLD:
            int score = playerData.Score;
            int enemyScore = InputScaner.RecordReading.TotalScore();
            this.raceResultMy.text = playerData.Score.ToString();
            this.raceResultEnemy.text = enemyScore.ToString();
            // A tie counts as a win.
            isWin = (score >= enemyScore);
            // The crosses are hidden only for score comparisons; time modes leave them as they
            // are.
            foreach (GameObject cross in crosses) {
                cross.SetActive(false);
            }
            break;
        case TypeGame.TIME:
        case TypeGame.BET_TIME:
        case TypeGame.BET_TIME_GOLD:
            int myTime = playerData.Time.totalMSeconds();
            int totalTime = InputScaner.RecordReading.totalTime;
            this.raceResultMy.text = formatTime(myTime);
            this.raceResultEnemy.text = formatTime(totalTime);
            // The lower time wins, and equal times also win.
            isWin = (myTime <= totalTime);
            break;
        }
        view.setWinDefeat(isWin);
        this.win.SetActive(isWin);
        this.defeat.SetActive(!isWin);
        if (isWin) {
            AchivementsController.TriggerBetWin();
            // Winning pays twice the chosen bet, overriding the totalMoney argument. The premium
            // figure is that amount times the premium silver factor, floored.
            totalMoney = BetView.ChosenBet * 2;
            totalMoneyPrem = Mathf.FloorToInt(totalMoney * GameData.Instance.GameDataBase.PremiumSilverFactor);
            this.moneyReward.text = totalMoney.ToString();
            this.expReward.text = string.Format("{0} XP", totalExp);
            this.moneyRewardPrem.text = totalMoneyPrem.ToString();
            this.expRewardPrem.text = string.Format("{0} XP", totalExpPrem);
            StartCoroutine(ShowRate());
        } else {
            // A defeat shows only experience.
            this.expRewardDefeat.text = string.Format("{0} XP", totalExp);
            this.expRewardDefeatPrem.text = string.Format("{0} XP", totalExpPrem);
        }
        bool isPremActive = PremiumController.IsActive;
        foreach (CanvasGroup premButton in premButtons) {
            premButton.alpha = isPremActive ? 0.2f : 1f;
            premButton.GetComponent<Button>().interactable = !isPremActive;
        }
        // With premium active, the normal reward and the premium buttons are dimmed and the
        // premium column is highlighted. switchToPrem sets the same state later.
        winReward.alpha = defeatReward.alpha = isPremActive ? 0.2f : 1f;
        winRewardPrem.alpha = defeatRewardPrem.alpha = isPremActive ? 1f : 0.2f;
        StartCoroutine(waitBeforeReward());
    }

    private string formatTime(int mseconds) {
        // Minutes, seconds and hundredths from milliseconds: 83456 gives "01:23:45".
        return string.Format("{0:00}:{1:00}:{2:00}", mseconds / 1000 / 60, mseconds / 1000 % 60, mseconds % 1000 / 10);
    }

    public void onClick_goToUpgrades() {
        Loader.Instance.LoadGarage(GarageStartState.Upgrade);
    }

    public void onClick_premium() {
        InGameBank.ShowBank();
    }

    public void onClick_lookForNewOpponent() {
        Loader.Instance.LoadGarage(GarageStartState.Bet);
    }

    private IEnumerator waitBeforeReward() {
        yield return new WaitForSeconds(1f);
        RaceCanvasManager.CheckLevelReward();
        yield break;
    }
    
    /// <summary>
    /// Without a Rated key, the rating panel is shown. Otherwise a positive Delay is counted down
    /// by one per win. When Delay is not positive, the panel shows only if Delay equals the stored
    /// Rated value. The panel is parented to the first Canvas found.
    /// </summary>
    IEnumerator ShowRate() {
        yield return new WaitForSeconds(1f);
        if (!PlayerPrefs.HasKey("Rated")) {
            var prefab = Resources.Load<GameObject>("UI/Panel[Assessment]");
            var panel = GameObject.Instantiate(prefab);
            var canvas = GameObject.FindObjectOfType<Canvas>();
            panel.transform.SetParent(canvas.transform, false);
        } else if (PlayerPrefs.GetInt("Delay") > 0) {
            PlayerPrefs.SetInt("Delay", PlayerPrefs.GetInt("Delay") - 1);
        } else if (PlayerPrefs.GetInt("Delay") == PlayerPrefs.GetInt("Rated")) {
            var prefab = Resources.Load<GameObject>("UI/Panel[Assessment]");
            var panel = GameObject.Instantiate(prefab);
            var canvas = GameObject.FindObjectOfType<Canvas>();
            panel.transform.SetParent(canvas.transform, false);
        }
    }
        
    public void switchToPrem() {
        foreach (CanvasGroup premButton in premButtons) {
            premButton.alpha = 0.2f;
            premButton.GetComponent<Button>().interactable = false;
        }
        winReward.alpha = defeatReward.alpha = 0.2f;
        winRewardPrem.alpha = defeatRewardPrem.alpha = 1f;
    }
}
