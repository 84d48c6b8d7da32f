/*
 * Runs the end-of-race score screen. initialize fills the labels, ranks the player against the
 * track's opponent list, fills the table and starts the Animator. The Animator's steps then call
 * timeAnimation, firstScoreAnimation, secondScoreAnimation, cupScoreAnimation and animationEnded,
 * each of which sets new targets. Update counts each displayed value (score, money, experience,
 * time) toward its target at a rate that updateSpeed derives from the remaining gap and the shared
 * speedFactor, which skipping raises to 20. Afterwards the buttons fade in and a level reward
 * check follows, and an optional rewarded ad doubles money and experience. The analytics record is
 * built in initialize and sent when the object is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FinalScoreController : MonoBehaviour {
    [SerializeField]
    private GameObject premiumButton;
    [SerializeField]
    private Text premMoney;
    [SerializeField]
    private Text premExp;
    [SerializeField]
    private TableController table;
    [SerializeField]
    private Text totalScoreField;
    [SerializeField]
    private Text totalScoreTableField;
    [SerializeField]
    private Text moneyField;
    [SerializeField]
    private Text expField;
    [SerializeField]
    private Text multiplayerField;
    [SerializeField]
    private Text multiplayerAnimationField;
    [SerializeField]
    private Text timeField;
    [SerializeField]
    private Text timeAnimationField;
    [SerializeField]
    private Text scoreDescription;
    [SerializeField]
    private CanvasGroup btns;
    [SerializeField]
    private GameObject skipOverlay;
    [SerializeField]
    private Text mapNameField;
    [SerializeField]
    private Text modeNameField;
    [SerializeField]
    private Animator scoreAnimation;
    [SerializeField]
    private Animation doubleButtonAnimator;
    [SerializeField]
    private GameObject lightObject;
    [SerializeField]
    private GameObject fuelLabel;
    /// <summary>
    /// Score counter: targetScore is the value being counted toward, currentScore is the displayed
    /// value, and speed is the units per second set by updateSpeed.
    /// </summary>
    private int targetScore;
    private int currentScore;
    private int speed;
    private int raceTime;
    /// <summary>
    /// firstPlace and secondPlace are table row indices, relative to the first shown opponent, for
    /// the base and final score. firstScore is the score without the multiplier and secondsScore is
    /// the final one.
    /// </summary>
    private int firstPlace;
    private int secondPlace;
    private int firstScore;
    private int secondsScore;
    private int raceExp;
    private int raceMoney;
    private int targetExp;
    private int currentExp;
    private int speedExp;
    private int targetMoney;
    private int currentMoney;
    private int speedMoney;
    /// <summary>
    /// Time counter: it counts up in free drift and down from the track's maximum time in time
    /// drift, so timeSpeed may be negative.
    /// </summary>
    private int targetTime;
    private int currentTime;
    private int timeSpeed;
    [SerializeField]
    [Header("Prem content")]
    private CanvasGroup premButton;
    [SerializeField]
    private CanvasGroup rewardContainer;
    [SerializeField]
    private CanvasGroup rewardContainerPrem;
    [SerializeField]
    private Button showAdvButton;
    /// <summary>
    /// Multiplier for all counting and row animation speeds: 1 normally, 20 after skip.
    /// </summary>
    private float speedFactor = 1f;

    /// <summary>
    /// Both fields are static, so the record is shared by every instance, and isInitialized stays
    /// true once any instance has run initialize.
    /// </summary>
    static Analytics_Finish analyticsData;
    static bool isInitialized = false;

    private void Awake() {
        totalScoreTableField.text = totalScoreField.text = "0";
        currentScore = 0;
        targetScore = 0;
    }

    private void Update() {
        // Each counter moves only once its target is positive and differs from the shown value, so
        // nothing counts before the animation sets targets. The step is at least 1 per frame and
        // never passes the target. For example, with speed 2000 and a 0.016 s frame, the score
        // gains 32.
        if (this.targetScore > 0 && this.targetScore != this.currentScore) {
            this.currentScore = Mathf.Min((int)(this.currentScore + Mathf.Max(this.speed * Time.deltaTime, 1f)), this.targetScore);
            string text = this.currentScore.ToString();
            this.totalScoreField.text = text;
            this.totalScoreTableField.text = text;
        }

        if (this.targetMoney > 0 && this.targetMoney != this.currentMoney) {
            this.currentMoney = Mathf.Min((int)(this.currentMoney + Mathf.Max(this.speedMoney * Time.deltaTime, 1f)), this.targetMoney);
            this.setMoneyField(this.currentMoney);

        }

        if (this.targetExp > 0 && this.targetExp != this.currentExp) {
            this.currentExp = Mathf.Min((int)(this.currentExp + Mathf.Max(this.speedExp * Time.deltaTime, 1f)), this.targetExp);
            this.setExpField(this.currentExp);
        }

        // In free drift targetTime stays 0 until timeAnimation runs, which keeps this block idle
        // before then.
        if (this.targetTime != 0 && this.targetTime != this.currentTime) {
            switch (Singleton<GameManager>.Instance.GetTypePlay()) {
            case TypePlay.FREE_DRIFT:
                this.currentTime = Mathf.Min((int)(this.currentTime + Mathf.Max(this.timeSpeed * Time.deltaTime, 1f)), this.targetTime);
                string timeValue = this.currentTime.ToString();
                this.timeAnimationField.text = timeValue;
                this.timeField.text = timeValue;
                break;
            case TypePlay.TIME_DRIFT:
                // Counts down: timeSpeed is negative here, so the sum shrinks and Max stops it at
                // targetTime. The int cast truncates, so 120 - 0.48 becomes 119.
                this.currentTime = Mathf.Max((int)(this.currentTime + this.timeSpeed * Time.deltaTime), this.targetTime);
                string timeText = this.formatTime(this.currentTime);
                this.timeAnimationField.text = timeText;
                this.timeField.text = timeText;
                break;
            }
        }
    }

    public void initialize(LeaderData playerData, float factor, int totalExp, int totalExpPrem, int totalMoney, int totalMoneyPrem) {
        isInitialized = true;
        TypeGame typeGame = Regulation.Instance.GetTypeGame();
        TypeTrace typeTrace = Regulation.Instance.GetTypeTrace();
        // Any game type other than DRIFT and TIME gets the bet label.
        switch (typeGame) {
        case TypeGame.DRIFT:
            this.modeNameField.text = Localizator.Get("gamemode_drift");
            break;
        case TypeGame.TIME:
            this.modeNameField.text = Localizator.Get("gamemode_time");
            break;
        default:
            this.modeNameField.text = Localizator.Get("gamemode_bet");
            break;
        }
        this.mapNameField.text = Localizator.Get(Singleton<GameManager>.Instance.LoadingRaceName);
        this.gameObject.SetActive(true);
        this.raceExp = totalExp;
        this.raceMoney = totalMoney;
        this.setMoneyField(0);
        this.setExpField(0);
        // factor is the score multiplier. It is shown as is, and later the final score is divided
        // by it to give the base score.
        string text = factor.ToString();
        this.multiplayerAnimationField.text = text;
        this.multiplayerField.text = text;
        switch (Singleton<GameManager>.Instance.GetTypePlay()) {
        case TypePlay.FREE_DRIFT:
            this.scoreDescription.text = Localizator.Get("ingame_drift_reward");
            this.targetTime = (this.currentTime = 0);
            text = "0";
            this.timeAnimationField.text = text;
            this.timeField.text = text;
            break;
        case TypePlay.TIME_DRIFT:
            this.scoreDescription.text = Localizator.Get("ingame_time_reward");
            // Time drift starts the display at the track's MaxTime, and raceTime holds the
            // player's time in seconds as the countdown target.
            this.targetTime = (this.currentTime = GameData.Instance.GameDataBase.GetTraceById(Singleton<GameManager>.Instance.CurrentTraceId).MaxTime.totalSeconds());
            text = this.formatTime(this.targetTime);
            this.timeAnimationField.text = text;
            this.timeField.text = text;
            this.raceTime = playerData.Time.totalSeconds();
            break;
        }
        // Score before the multiplier, e.g. 1500 with factor 1.5 gives 1000.
        int baseScore = (int)(playerData.Score / factor);
        int trackLevel = ProfileData.Instance.PlayerData.getTrackLevel(Singleton<GameManager>.Instance.CurrentTraceId);
        // The opponents come from the upgrade entry that matches the player's current level on
        // this track.
        LeaderData[] profilesOpponents = GameData.Instance.GameDataBase.GetTraceById(Singleton<GameManager>.Instance.CurrentTraceId).Upgrades[trackLevel].ProfilesOpponents;
        int place = -1;
        int basePlace = -1;
        int firstRow = -1;
        // getPlace gives the index of the first opponent the score beats, or -1 if it beats none.
        // A beaten position also opens that track upgrade.
        place = getPlace(profilesOpponents, playerData.Score);
        if (place > -1) {
            ProfileData.Instance.PlayerData.OpenTrackUpgrade(Singleton<GameManager>.Instance.CurrentTraceId, place);
        }
        // Picks the first opponent shown so the player lands near the middle of the ten rows: with
        // 20 opponents and place 10, firstRow is 6, while place 2 gives 0. Beating no one puts the
        // player after the last opponent and shows the final nine.
        firstRow = Mathf.Clamp(place - 4, 0, profilesOpponents.Length - 9);
        if (place == -1) {
            place = profilesOpponents.Length;
            firstRow = profilesOpponents.Length - 9;
        }
        basePlace = getPlace(profilesOpponents, baseScore);
        if (basePlace == -1) {
            basePlace = profilesOpponents.Length;
        }
        // Rows past the end of the list are emptied, e.g. the tenth row when firstRow is Length -
        // 9.
        for (int i = 0; i < 10; i++) {
            if (firstRow + i < profilesOpponents.Length) {
                LeaderData leaderData = profilesOpponents[firstRow + i];
                this.table.initializeRow(i, leaderData.Name, leaderData.Score);
            } else {
                this.table.clearRow(i);
            }
        }
        this.table.initializePlayer(playerData.Name, playerData.Score);
        // Place labels are 1-based, so with firstRow 6 they start at 7.
        this.table.setPlacesFrom(firstRow + 1);
        // Forces a layout pass now so row positions are current before the table moves rows.
        Canvas.ForceUpdateCanvases();
        // These are the row indices the player's row later moves to: basePlace 12 and place 10
        // with firstRow 6 give rows 6 and 4.
        this.firstPlace = basePlace - firstRow;
        this.secondPlace = place - firstRow;
        this.firstScore = baseScore;
        this.secondsScore = playerData.Score;
        // Type selects the premium or normal sequence in the Animator, and Go starts it. The
        // buttons stay hidden and inactive until animationEnded.
        this.scoreAnimation.SetInteger("Type", PremiumController.IsActive ? 1 : 0);
        this.scoreAnimation.SetTrigger("Go");
        this.btns.alpha = 0f;
        this.btns.interactable = false;

        bool isPremActive = PremiumController.IsActive;
        // With premium active, the buy button is dimmed and disabled and the premium reward column
        // is highlighted. switchToPrem applies the same state later.
        this.premButton.alpha = isPremActive ? 0.2f : 1f;
        this.premButton.GetComponent<Button>().interactable = !isPremActive;
        this.rewardContainer.alpha = isPremActive ? 0.2f : 1f;
        this.rewardContainerPrem.alpha = isPremActive ? 1f : 0.2f;

        var carData = ProfileData.CurrentCar;
        analyticsData = new Analytics_Finish();
        analyticsData.mode = typeGame.ToString();
        analyticsData.trackId = Singleton<GameManager>.Instance.CurrentTraceId;
        analyticsData.carName = carData.Id;
        analyticsData.carStars = carData.Stars;
        analyticsData.exp = totalExp;
        analyticsData.money = totalMoney;
        analyticsData.playerLevel = ProfileData.Instance.PlayerData.PlayerLevel;
        analyticsData.score = playerData.Score;
        analyticsData.doubleRewardIsTaken = false;
        analyticsData.time = playerData.Time.totalSeconds();

        // Training modes hide the fuel label.
        switch (Regulation.Instance.GetTypeGame()) {
        case TypeGame.TRAINING_DRIFT:
        case TypeGame.TRAINING_TIME:
            fuelLabel.SetActive(false);
            break;
        default:
            fuelLabel.SetActive(true);
            break;
        }

        // place 0 means the player beat the first opponent, which counts as a league win at the
        // current track level.
        if (place == 0) {
            int currentTrackLevel = ProfileData.Instance.PlayerData.getTrackLevel(Singleton<GameManager>.Instance.CurrentTraceId);
            AchivementsController.TriggerLeagueWin(currentTrackLevel);
        }
    }

    /// <summary>
    /// Speeds up the Animator, the table and the counters twenty-fold. updateSpeed must run so that
    /// rates already in use are recomputed with the new factor.
    /// </summary>
    public void onClick_skip() {
        this.scoreAnimation.speed = 20f;
        this.table.speedFactor = 20f;
        this.speedFactor = 20f;
        this.updateSpeed();
        TraceManager.Instance.InTraceMode = InTraceMode.FINISH_OVER;
    }

    /// <summary>
    /// Free drift counts the time field up to the base score, and time drift counts it down to the
    /// player's race time.
    /// </summary>
    public void timeAnimation() {
        switch (Singleton<GameManager>.Instance.GetTypePlay()) {
        case TypePlay.FREE_DRIFT:
            this.targetTime = this.firstScore;
            break;
        case TypePlay.TIME_DRIFT:
            this.targetTime = this.raceTime;
            break;
        }
        this.updateSpeed();
    }

    /// <summary>
    /// Moves the player's row to the base-score position and counts the score to the base value.
    /// secondScoreAnimation then repeats this for the final score.
    /// </summary>
    public void firstScoreAnimation() {
        this.table.moveRowTo(this.firstPlace);
        this.targetScore = this.firstScore;
        this.updateSpeed();
    }

    public void secondScoreAnimation() {
        this.table.moveRowTo(this.secondPlace);
        this.targetScore = this.secondsScore;
        this.updateSpeed();
    }

    /// <summary>
    /// Starts the money and experience counters. Their premium fields follow through setMoneyField
    /// and setExpField.
    /// </summary>
    public void cupScoreAnimation() {
        this.targetExp = this.raceExp;
        this.targetMoney = this.raceMoney;
        this.updateSpeed();
    }

    public void animationEnded() {
        this.doubleButtonAnimator.Play();
        base.StartCoroutine(this.showButtons());
        base.StartCoroutine(this.waitBeforeReward());
    }

    /// <summary>
    /// Destroying the skip overlay ends skipping. The buttons fade in at 3 alpha per second, so the
    /// fade takes about a third of a second.
    /// </summary>
    private IEnumerator showButtons() {
        this.btns.interactable = true;
        UnityEngine.Object.Destroy(this.skipOverlay.gameObject);
        while (this.btns.alpha < 1f) {
            this.btns.alpha += Time.deltaTime * 3f;
            yield return null;
        }
    }

    private IEnumerator waitBeforeReward() {
        yield return new WaitForSeconds(1f);
        RaceCanvasManager.CheckLevelReward();
        yield break;
    }

    /// <summary>
    /// Rates are chosen so each counter takes about half a second at factor 1: a gap of 1000 gives
    /// 2000 per second. Time uses half that rate, so about a second, and keeps the sign of the gap.
    /// The floor of 1 or -1 means a counter never stalls, and a gap of 0 still gives a rate of 1.
    /// </summary>
    private void updateSpeed() {
        int delta = this.targetScore - this.currentScore;
        this.speed = Mathf.Max((int)(delta * 2f * this.speedFactor), 1);
        delta = this.targetMoney - this.currentMoney;
        this.speedMoney = Mathf.Max((int)(delta * (this.speedFactor * 2f)), 1);
        delta = this.targetExp - this.currentExp;
        this.speedExp = Mathf.Max((int)(delta * (this.speedFactor * 2f)), 1);
        delta = this.targetTime - this.currentTime;
        if (delta > 0) {
            this.timeSpeed = Mathf.Max((int)(delta * this.speedFactor), 1);
        } else {
            this.timeSpeed = Mathf.Min((int)(delta * this.speedFactor), -1);
        }
    }

    private string formatTime(int seconds) {
        // Minutes and two-digit seconds, e.g. 125 becomes "2:05".
        return string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
    }

    private void setMoneyField(int money) {
        moneyField.text = money.ToString();
        // The premium amount is floored, e.g. 101 with a factor of 1.5 shows 151.
        premMoney.text = Mathf.FloorToInt(money * GameData.Instance.GameDataBase.PremiumSilverFactor).ToString();
    }

    private void setExpField(int exp) {
        expField.text = exp.ToString();
        premExp.text = Mathf.FloorToInt(exp * GameData.Instance.GameDataBase.PremiumExpFactor).ToString();
    }

    /// <summary>
    /// Returns the index of the first entry whose score is strictly below score. A tie does not
    /// count, and no match gives -1.
    /// </summary>
    private int getPlace(LeaderData[] profiles, int score) {
        for (int i = 0; i < profiles.Length; i++) {
            LeaderData leaderData = profiles[i];
            if (score > leaderData.Score) {
                return i;
            }
        }
        return -1;
    }

    public void onClick_doubleReward() {
        // The button is disabled at once, so the ad can be requested only once from this screen.
        AdvController.ShowRewardedAd(onWatchAdv);
        showAdvButton.interactable = false;
        showAdvButton.GetComponent<CanvasGroup>().alpha = 0.3f;
    }

    public void onClick_premium() {
        InGameBank.ShowBank();
    }

    /// <summary>
    /// Ad reward callback: marks the double reward and records it in analytics.
    /// </summary>
    private void onWatchAdv() {
        Finish_UI.ActivateDoubleReward();
        lightObject.SetActive(false);
        StartCoroutine(showAdvResult());
        analyticsData.doubleRewardIsTaken = true;
    }

    /// <summary>
    /// Doubling the targets lets Update keep counting upward at the current rates. The level reward
    /// check then runs again.
    /// </summary>
    private IEnumerator showAdvResult() {
        yield return new WaitForSeconds(0.25f);
        targetExp *= 2;
        targetMoney *= 2;
        yield return new WaitForSeconds(0.5f);
        RaceCanvasManager.CheckLevelReward();
    }

    /// <summary>
    /// Sends the analytics record once per destroyed instance if any instance was initialized.
    /// </summary>
    private void OnDestroy() {
        if (isInitialized) {
            AnalyticsManager.Send(analyticsData);
        }
    }

    public void switchToPrem() {
        this.premButton.alpha = 0.2f;
        this.premButton.GetComponent<Button>().interactable = false;
        this.rewardContainer.alpha = 0.2f;
        this.rewardContainerPrem.alpha = 1f;
    }
}
