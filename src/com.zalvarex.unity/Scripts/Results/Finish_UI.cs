/*
 * Settles a finished race when its panel is enabled. It scores the run, compares that score with
 * the opponent profiles for the player's track level, and turns the result into experience and
 * silver. It then pays the reward, records the run to the leaderboard, best results and input
 * recording, and opens the score screen for the mode. What was actually paid is kept in
 * GivenExpReward and GivenSilverReward, so the static ActivateDoubleReward and ActivatePremReward
 * can top it up later; both need OnEnable to have set the static Instance. Inside updateValues the
 * order is fixed: ScoreCountable is filled, UpLeadFixed adds rewards through SetReward, and
 * AddResult pays them out.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Finish_UI : MonoBehaviour {
    private static Finish_UI Instance;

    [SerializeField]
    private FinalScoreController finalScoreController;

    [SerializeField]
    private FinalScoreControllerBet finalScoreControllerBet;

    /// <summary>
    /// Drift modes take the ScoreCounter total; every other mode, LEAGUE included, uses the time
    /// score times the car's stars, so _car must already be set (OnEnable does this first), and the
    /// int cast drops any fraction of the product.
    /// </summary>
    private int _score => Regulation.Instance.GetTypeGame() == TypeGame.DRIFT
        || Regulation.Instance.GetTypeGame() == TypeGame.BET_DRIFT
        || Regulation.Instance.GetTypeGame() == TypeGame.BET_DRIFT_GOLD
        || Regulation.Instance.GetTypeGame() == TypeGame.TRAINING_DRIFT
        ? ScoreCounter.Instance.GetTotalScore() : (int)(Regulation.Instance.GetTimeScore() * _car.Stars);


    private Car _car;
    public Button[] ToRestart;
    /// <summary>
    /// Maps each opponent's name to its score; rebuilt on every updateValues call, and Add throws
    /// if two opponents share a name.
    /// </summary>
    private Dictionary<string, int> ScoreCountable;
    /// <summary>
    /// Base rewards summed by SetReward before any premium factor; ActivatePremReward's multipliers
    /// are not applied here.
    /// </summary>
    private int _totalEXPReward;
    private int _totalSilverReward;

    /// <summary>
    /// Amounts actually credited so far; the double and premium methods read and raise these so
    /// they only add what is still owed.
    /// </summary>
    private int GivenExpReward;
    private int GivenSilverReward;


    private void OnEnable() {
        Instance = this;
        _car = Singleton<GameManager>.Instance.CurrentCar;

        // Every leaderboard entry in the trace leader data gets the current player name.
        for (int i = 0; i < ProfileData.Instance.PlayerData.TraceLeaderData.Count; i++) {
            ProfileData.Instance.PlayerData.TraceLeaderData[i].leaderData.Name =
                                ProfileData.Instance.PlayerData.PlayerName;
        }

        // Must come before the premium preview below, because updateValues is what fills
        // _totalEXPReward and _totalSilverReward.
        var resultData = updateValues();
        if (Regulation.Instance.GetTypeGame() == TypeGame.BET_TIME
            || Regulation.Instance.GetTypeGame() == TypeGame.TIME
            || Regulation.Instance.GetTypeGame() == TypeGame.TRAINING_TIME
            || Regulation.Instance.GetTypeGame() == TypeGame.BET_TIME_GOLD) {
            // Time modes store the run length in milliseconds, while drift modes and LEAGUE store
            // the score; any other mode writes nothing to the recording.
            InputScaner.RecordWriting.totalTime = resultData.Time.totalMSeconds();
        } else if (Regulation.Instance.GetTypeGame() == TypeGame.BET_DRIFT
            || Regulation.Instance.GetTypeGame() == TypeGame.DRIFT
            || Regulation.Instance.GetTypeGame() == TypeGame.TRAINING_DRIFT
            || Regulation.Instance.GetTypeGame() == TypeGame.BET_DRIFT_GOLD
            || Regulation.Instance.GetTypeGame() == TypeGame.LEAGUE) {
            InputScaner.RecordWriting.totalScore = resultData.Score;
        }

        // 0 for drift modes and 1 for time modes; LEAGUE and any unlisted mode keep the default 0.
        var modeType = 0;
        switch (Regulation.Instance.GetTypeGame()) {
            case TypeGame.DRIFT:
            case TypeGame.BET_DRIFT:
            case TypeGame.BET_DRIFT_GOLD:
            case TypeGame.TRAINING_DRIFT:
                modeType = 0;
                break;
            case TypeGame.TIME:
            case TypeGame.BET_TIME:
            case TypeGame.BET_TIME_GOLD:
            case TypeGame.TRAINING_TIME:
                modeType = 1;
                break;
        }
        
        FirebaseController.SaveScoreToLeaderboard(modeType
            , Singleton<GameManager>.Instance.CurrentTraceId
            , new LeaderboardScoreData(string.Empty
                                        , _score
                                        , Singleton<GameManager>.Instance.CurrentCar.CarId
                                        , Singleton<GameManager>.Instance.CurrentCar.Stars));

        // Premium amounts are computed from the base totals whether or not premium is active, and
        // passed to the score controller beside the base values.
        int premiumExp = Mathf.FloorToInt(_totalEXPReward * GameData.Instance.GameDataBase.PremiumExpFactor);
        int premiumSilver = Mathf.FloorToInt(_totalSilverReward * GameData.Instance.GameDataBase.PremiumSilverFactor);

        // LEAGUE has no case here, so neither score controller is shown for it.
        switch (Regulation.Instance.GetTypeGame()) {
            case TypeGame.DRIFT:
            case TypeGame.TIME:
            case TypeGame.TRAINING_DRIFT:
            case TypeGame.TRAINING_TIME:
                finalScoreController.gameObject.SetActive(true);
                finalScoreController.initialize(resultData, _car.Stars, _totalEXPReward, premiumExp, _totalSilverReward, premiumSilver);
                break;
            case TypeGame.BET_TIME:
            case TypeGame.BET_DRIFT:
            case TypeGame.BET_TIME_GOLD:
            case TypeGame.BET_DRIFT_GOLD:
                finalScoreControllerBet.gameObject.SetActive(true);
                finalScoreControllerBet.initialize(resultData, _car.Stars, _totalEXPReward, premiumExp, _totalSilverReward, premiumSilver);
                break;
        }

        var gameResult = new GameResult(Singleton<GameManager>.Instance.CurrentTraceId,
                                        Regulation.Instance.GetTypeGame(),
                                        _score,
                                        _car.CarId,
                                        _car.Stars,
                                        ScoreCounter.GetBestCombo()
                                        );

        ProfileData.Instance.PlayerData.TryToAddBestResult(gameResult);

        // The recording is saved only while input is being written.
        if (InputScaner.Instance != null && InputScaner.Instance.isWriting) {
            InputScaner.Instance.EventSave();
        }
        StartCoroutine(AudioController.VolumeFader("finish", AudioController.allSoundAudioSources, AudioController.SoundVolume));
        StartCoroutine(AudioController.VolumeFader("finish", AudioController.allMusicAudioSources, AudioController.MusicVolume));

        AchivementsController.TriggerRaceCompletion(resultData.Score, modeType);

        // Subscribed last and removed in OnDisable, so enabling the panel repeatedly does not
        // stack handlers.
        PremiumController.OnPurchase += OnPurchasePremium;
    }

    private void OnDisable() {
        PremiumController.OnPurchase -= OnPurchasePremium;
    }

    private void OnPurchasePremium() {
        ActivatePremReward();
    }

    /// <summary>
    /// Loads the current trace and the player's level on it, and registers every opponent of that
    /// level. It builds the player's LeaderData from _score and the race time, then computes and
    /// pays rewards through UpLeadFixed. Finally it hides restart buttons when the rental is no
    /// longer enabled or fuel is used up, and returns the player's entry.
    /// </summary>
    LeaderData updateValues() {
        var GDB = GameData.Instance.GameDataBase;
        var currentTrace = GDB.GetTraceById(Singleton<GameManager>.Instance.CurrentTraceId);
        ScoreCountable = new Dictionary<string, int>();
        int lvl = ProfileData.Instance.PlayerData.getTrackLevel(currentTrace.Id);
        // The track level indexes Upgrades directly, so it must be within range of that array.
        List<LeaderData> ActualProfiles = currentTrace.Upgrades[lvl].ProfilesOpponents.ToList();
        int count = ActualProfiles.Count;
        for (int i = 0; i < count; i++) {
            // Since i is always below count, j is count-1-i and the index count-1-j is just i;
            // with count 3, i=0 gives j=2 and index 0, so opponents are visited in list order.
            int j = i < count ? count - 1 - i : count - i;
            CreateProfilePanelFixed(ActualProfiles[count - 1 - j], false);
        }

        LeaderData playerLeader;
        playerLeader = new LeaderData();
        playerLeader.Name = ProfileData.Instance.PlayerData.PlayerName;
        playerLeader.Score = _score;
        playerLeader.Time = Regulation.Instance.GetTime();
        CreateProfilePanelFixed(playerLeader, true);
        UpLeadFixed(Regulation.Instance.GetTypeGame(), ActualProfiles);
        ProfileData.Instance.OnFinishTrack();

        foreach (var restBut in ToRestart) {
            if (restBut != null) {
                // A disabled rental also resets the selected car to the first car id; this runs
                // once for each non-null button.
                if (!ProfileData.Instance.GetCurrentRentData().IsEnabled) {
                    restBut.gameObject.SetActive(false);
                    Singleton<GameManager>.Instance.SetInitCar(GameData.Instance.GameDataBase.FirstCarId);
                }
                if (ProfileData.Instance.PlayerData.FuelCount <= 0) {
                    restBut.gameObject.SetActive(false);
                }
            }
        }

        return playerLeader;
    }

    void CreateProfilePanelFixed(LeaderData data, bool isPlayer) {
        if (!isPlayer) {
            ScoreCountable.Add(data.Name, data.Score);
        }
    }

    /// <summary>
    /// Adds the silver and experience of every opponent the player strictly beats. leaderData ends
    /// as the lowest-scoring opponent, and actualProfiles[0] requires at least one. If nothing was
    /// earned, the player gets a partial reward instead: the ratio of their score to that
    /// opponent's score, times half its reward. Example: score 300 against a lowest score of 600
    /// with RewardExp 100 gives 300/600*100*0.5 = 25 experience. Bet modes replace silver with the
    /// doubled stake on a win and nothing otherwise. Time modes scale by TimeRewardMultiplayer
    /// before rounding up, and training modes round up first and then scale and truncate.
    /// </summary>
    void UpLeadFixed(TypeGame typePlay, List<LeaderData> actualProfiles) {
        float totalExpReward = 0;
        float reward = 0;
        LeaderData leaderData = actualProfiles[0];
        foreach (var prof in actualProfiles) {
            if (_score > ScoreCountable[prof.Name]) {
                reward += prof.RewardSilver;
                totalExpReward += prof.RewardExp;
            }
            if (leaderData.Score > prof.Score) {
                leaderData = prof;
            }
        }
        // This also triggers when the beaten opponents' RewardExp values add up to zero.
        if (totalExpReward == 0) {
            totalExpReward = ((float)_score / leaderData.Score) * leaderData.RewardExp * 0.5f;
            reward = ((float)_score / ScoreCountable[leaderData.Name]) * leaderData.RewardSilver * 0.5f;
        }

        bool betSucessfull = false;
        // Without a recording to read, betSucessfull stays false and bet modes pay no silver.
        if (InputScaner.RecordReading != null) {
            switch (typePlay) {
                case TypeGame.BET_DRIFT:
                case TypeGame.BET_DRIFT_GOLD:
                    int score = _score;
                    int scoreRecord = InputScaner.RecordReading.TotalScore();
                    // A drift bet wins when the score matches or beats the recorded total score; a
                    // time bet wins when the time in milliseconds is at or below the recorded
                    // time.
                    betSucessfull = score >= scoreRecord ? true : false;
                    break; 
                case TypeGame.BET_TIME: 
                case TypeGame.BET_TIME_GOLD:
                    int time = Regulation.Instance.GetTime().totalMSeconds();
                    int timeRecord = InputScaner.RecordReading.totalTime;
                    betSucessfull = time <= timeRecord ? true : false;
                    break;
            }
        }

        switch (typePlay) {
            case TypeGame.DRIFT:
                SetReward(Mathf.CeilToInt(totalExpReward), Mathf.CeilToInt(reward));
                break;
            case TypeGame.BET_DRIFT:
            case TypeGame.BET_DRIFT_GOLD:
                SetReward(Mathf.CeilToInt(totalExpReward), betSucessfull == true ? BetView.ChosenBet * 2 : 0);
                break;
            case TypeGame.TIME:
                SetReward(Mathf.CeilToInt(totalExpReward * GameData.Instance.GameDataBase.TimeRewardMultiplayer),
                    Mathf.CeilToInt(reward * GameData.Instance.GameDataBase.TimeRewardMultiplayer));
                break;
            case TypeGame.BET_TIME:
            case TypeGame.BET_TIME_GOLD:
                SetReward(Mathf.CeilToInt(totalExpReward * GameData.Instance.GameDataBase.TimeRewardMultiplayer),
                    betSucessfull == true ? BetView.ChosenBet * 2 : 0);
                break;
            case TypeGame.TRAINING_DRIFT: 
                // Example: 12.3 experience rounds up to 13, and a factor of 0.5 gives 6.5, which
                // the int cast truncates to 6.
                SetReward((int)((Mathf.CeilToInt(totalExpReward)) * GameData.Instance.GameDataBase.TrainingModeScoreFactor),
                     (int)((Mathf.CeilToInt(reward)) * GameData.Instance.GameDataBase.TrainingModeScoreFactor));
                break;
            case TypeGame.TRAINING_TIME:
                SetReward((int)((Mathf.CeilToInt(totalExpReward * GameData.Instance.GameDataBase.TimeRewardMultiplayer)) * GameData.Instance.GameDataBase.TrainingModeScoreFactor),
                    (int)((Mathf.CeilToInt(reward * GameData.Instance.GameDataBase.TimeRewardMultiplayer)) * GameData.Instance.GameDataBase.TrainingModeScoreFactor));
                break;
        }
        // Pays whatever SetReward has accumulated; a LEAGUE run adds nothing here before the
        // payout.
        AddResult(_totalEXPReward, _totalSilverReward);
        Regulation.Instance.TimerPause();
    }
    private void OnDestroy() {
        Regulation.Instance.TimerStop();
    }


    void SetReward(int rewardEXP, int rewardSilver) {
        _totalEXPReward += rewardEXP;
        _totalSilverReward += rewardSilver;
    }


    /// <summary>
    /// Applies the premium factors only when premium is active, then floors the result. Example: 25
    /// experience with a factor of 1.5 gives 37.5, so 37 is credited. The credited amounts are
    /// stored for the later top-ups.
    /// </summary>
    void AddResult(int exp, int silver) {
        var premActive = PremiumController.IsActive;
        float expMulti = premActive ? GameData.Instance.GameDataBase.PremiumExpFactor : 1;
        float silverMulti = premActive ? GameData.Instance.GameDataBase.PremiumSilverFactor : 1;
        GivenExpReward = Mathf.FloorToInt(exp * expMulti);
        GivenSilverReward = Mathf.FloorToInt(silver * silverMulti);

        ProfileData.Instance.PlayerData.AddExp(GivenExpReward);
        ProfileData.Instance.PlayerData.AddMoney(GivenSilverReward, MoneyType.InGame, MoneySource.Race);
    }

    /// <summary>
    /// Credits the already-given amounts a second time, then doubles the stored values. Example: 40
    /// given becomes 80 in total, and a later premium upgrade works from that 80.
    /// </summary>
    public static void ActivateDoubleReward() {
        if (Instance != null) {
            ProfileData.Instance.PlayerData.AddExp(Instance.GivenExpReward);
            ProfileData.Instance.PlayerData.AddMoney(Instance.GivenSilverReward, MoneyType.InGame, MoneySource.Race);

            Instance.GivenExpReward *= 2;
            Instance.GivenSilverReward *= 2;
        }
    }

    /// <summary>
    /// Scales the stored given amounts by the premium factors and credits only the difference.
    /// Example: 80 given with a factor of 1.5 becomes 120, so 40 is added. It then switches the
    /// score controller for the current mode to its premium view. The factor is applied to whatever
    /// is stored, so each call multiplies again.
    /// </summary>
    public static void ActivatePremReward() {
        if (Instance != null) {
            int premExp = Mathf.FloorToInt(Instance.GivenExpReward * GameData.Instance.GameDataBase.PremiumExpFactor);
            int premSilver = Mathf.FloorToInt(Instance.GivenSilverReward * GameData.Instance.GameDataBase.PremiumSilverFactor);
            
            //там был дабл бонус, пришлось добавить разницу чтобы не дублилось
            int offsetExp = premExp - Instance.GivenExpReward;
            int offsetSilver = premSilver - Instance.GivenSilverReward;

            ProfileData.Instance.PlayerData.AddExp(offsetExp);
            ProfileData.Instance.PlayerData.AddMoney(offsetSilver, MoneyType.InGame, MoneySource.Race);

            Instance.GivenExpReward = premExp;
            Instance.GivenSilverReward = premSilver;

            switch (Regulation.Instance.GetTypeGame()) {
                case TypeGame.DRIFT:
                case TypeGame.TIME:
                case TypeGame.TRAINING_DRIFT:
                case TypeGame.TRAINING_TIME:
                    Instance.finalScoreController.switchToPrem();
                    break;
                case TypeGame.BET_TIME:
                case TypeGame.BET_DRIFT:
                case TypeGame.BET_TIME_GOLD:
                case TypeGame.BET_DRIFT_GOLD:
                    Instance.finalScoreControllerBet.switchToPrem();
                    break;
            }
        }
    }

    /// <summary>
    /// Starts the garage load and then calls SetType on the same loader.
    /// </summary>
    public void onClick_Garage() {
        var loader = Loader.Instance;
        loader.LoadGarage();
        loader.SetType(10);
    }



    /// <summary>
    /// Every mode except the two training modes costs one fuel before the scene restarts.
    /// </summary>
    public void onClick_Restart() {
        switch (Regulation.Instance.GetTypeGame()) {
            case TypeGame.TRAINING_DRIFT:
            case TypeGame.TRAINING_TIME:
                break;
            default:
                ProfileData.Instance.PlayerData.SpendFuel(1);
                break;
        }
        Loader.Instance.RestartScene();
    }
}
