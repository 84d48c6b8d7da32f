/*
 * Runs the results screen after a campaign race. Start calls Initialize, which saves the best
 * result, fills the three cup rows with thresholds and rewards, and starts Counter. Counter
 * decides win or defeat and sets up the Next button. After three seconds it enables the Animator,
 * grants cup rewards not yet taken, and saves. FirstCount, SecondCount and ThirdCount animate the
 * score fields through the Count coroutine, which reports back to the Animator and lights each cup
 * as the rated score passes its threshold. Skip makes any running count jump straight to its end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CompainFinish : MonoBehaviour
{
    [SerializeField]
    private GameObject winHeader;

    [SerializeField]
    private GameObject defeatHeader;

    [SerializeField]
    private Slider scoreSlider;

    [SerializeField]
    private Text scoreWithoutCarRatingField;

    [SerializeField]
    private Text TempScoreWithoutCarRatingField;

    [SerializeField]
    private Text carRatingField;

    [SerializeField]
    private Text TempCarRatingField;

    [SerializeField]
    private Image CarRating;

    [SerializeField]
    private Image TempCarRating;

    [SerializeField]
    private Text scoreTitle;

    public Animator Animator;
    public Text CurrentScore;
    public GameObject RewardPanel;
    public CupsPanel[] Cups;

    public CanvasGroup ButtonGroups;

    public Button Next;
    public Button ToMap;

    public Text NextButtonText;

    [SerializeField]
    private GameObject[] rewardTakenIcons;

    public Sprite[] Cashs;
    public Text[] Exp;
    public Text[] Cash;

    public Image[] CashImage;

    public RawImage[] CarImage;

    /// <summary>
    /// cups[c] turns true once the animated score passes cup c's threshold, so each cup is lit and
    /// triggered only once. Initialize recreates it with three entries.
    /// </summary>
    public bool[] cups;

    /// <summary>
    /// Set by Skip. Count reads it on each step and then sets its counter straight to the target.
    /// </summary>
    private bool IsSkip;

    /// <summary>
    /// The rated final score built by Counter. It decides the win headers and which cups pay out.
    /// </summary>
    private int currentScore;

    private int firstScore;
    /// <summary>
    /// Holds the value that the last SecondCount or ThirdCount reached. The next count starts from
    /// it, so CurrentScore continues rather than restarting at zero.
    /// </summary>
    private int secondScore;

    public void onClick_Map()
    {
        Loader.Instance.LoadGarage();
        // Clearing this flag lets the next finish screen offer Next again when its quest is won.
        CampainManager.Instance.IsRestartCompleteQuest = false;
        Loader.Instance.SetType(10);
    }

    public void onClick_Next()
    {
        // The CurrentQuest setter may move to the next chapter at quest 0. InitNext then sets
        // IsNextBool and goes to the map.
        CampainManager.Instance.CurrentQuest++;
        InitNext(CampainManager.Instance.CurrentQuest);
    }

    public void onClick_Restart()
    {
        // Restarting replays the quest at the current chapter and quest indices, with that quest's
        // lap count as the maximum.
        QuestCampain quest = GameData.Instance.GameDataBase.ChaptersCampain[CampainManager.Instance.CurrentChapter].QuestCampain[CampainManager.Instance.CurrentQuest];
        Singleton<GameManager>.Instance.SetMaxLap(quest.Laps);
        Loader.Instance.RestartScene();
    }

    private void InitNext(int nextIndex)
    {
        CampainManager.Instance.IsNextBool = true;
        onClick_Map();
    }

    public void Skip()
    {
        // Speeds the Animator up twentyfold while IsSkip cuts every running count short.
        Animator.speed = 20;
        IsSkip = true;
        TraceManager.Instance.InTraceMode = InTraceMode.FINISH_OVER;
    }

    private void startLoading(int traceId)
    {
        Trace _currentTrace = GameData.Instance.GameDataBase.GetTraceById(traceId);
        Singleton<GameManager>.Instance.CurrentTraceId = traceId;

        string sceneName = string.Empty;
        // Trace ids map to scenes in pairs. For example, 3 and 4 both load Track_Barja_001. Any id
        // outside 1 to 12 leaves the scene name empty.
        switch (traceId)
        {
            case 1:
            case 2:
                sceneName = "My_";
                break;
            case 3:
            case 4:
                sceneName = "Track_Barja_001";
                break;
            case 5:
            case 6:
                sceneName = "Track_Aquarium";
                break;
            case 7:
            case 8:
                sceneName = "Stadium";
                break;
            case 9:
            case 10:
                sceneName = "Track_SF";
                break;
            case 11:
            case 12:
                sceneName = "trace_Serpantine";
                break;
        }

        // Within each pair, the even id runs as drift and the odd id as speed, so trace 4 is drift
        // on Track_Barja_001.
        if (traceId % 2 == 0)
        {
            Regulation.Instance.SetTypeTrace((int)GameType.DRIFT);
        }
        else
        {
            Regulation.Instance.SetTypeTrace((int)GameType.SPEED);
        }

        Loader.Instance.LoadGameScene(sceneName);
        Loader.Instance.SetReverce(_currentTrace.IsReversed);
    }

    public void Initialize()
    {
        // Saves first, using the same rated score that Counter and ThirdCount reach later.
        addBestScore();

        // Buttons stay locked until Counter has granted the rewards and saved.
        ButtonGroups.interactable = false;
        var database = GameData.Instance.GameDataBase;

        var currentQuest = database.ChaptersCampain[CampainManager.Instance.CurrentChapter].QuestCampain[CampainManager.Instance.CurrentQuest];

        // Counter may later remove every listener from Next and wire Restart instead.
        Next.onClick.AddListener(onClick_Next);
        ToMap.onClick.AddListener(onClick_Map);

        RewardPanel.SetActive(false);

        // The bar spans from the bronze threshold (cup 0) to the gold threshold (cup 2). For
        // example, 500 and 2000 give a 1500-point bar.
        scoreSlider.maxValue = currentQuest.Cups[2].ScoreToWin;
        scoreSlider.minValue = currentQuest.Cups[0].ScoreToWin;

        cups = new bool[3];

        carRatingField.text = ProfileData.CurrentCar.Stars.ToString("0.00");
        TempCarRatingField.text = ProfileData.CurrentCar.Stars.ToString("0.00");

        // CashImage, CarImage, Cash, Exp and the quest's Cups must each have at least Cups.Length
        // entries. Each row starts dimmed to alpha 0.3, using the cash image's color for all three
        // images, and Count raises it to 1 once the cup is earned.
        for (int c = 0; c < Cups.Length; c++)
        {
            Cups[c].cupsText.text = currentQuest.Cups[c].ScoreToWin.ToString();
            Color _curColor = CashImage[c].color;
            _curColor.a = 0.3f;
            CashImage[c].color = Cups[c].cupsImage.color = CarImage[c].color = _curColor;

            // Each reward fills in the row according to its type. A later reward of the same type
            // replaces the text an earlier one wrote.
            for (int r = 0; r < currentQuest.Cups[c].Reward.Length; r++)
            {
                switch (currentQuest.Cups[c].Reward[r].Type)
                {
                    case GiftType.Unlockcar:
                        CashImage[c].gameObject.SetActive(false);

                        Cash[c].text = Localizator.Get("unlockCar");
                        // The reward's SubIndex is used as a car id, and the icon loads from
                        // Cars/Icons/ plus that car's NameId.
                        CarImage[c].texture = Resources.Load<Texture>("Cars/Icons/" + GameData.Instance.GameDataBase.GetCarById(currentQuest.Cups[c].Reward[r].SubIndex).NameId);

                        Debug.Log(GameData.Instance.GameDataBase.GetCarById(currentQuest.Cups[c].Reward[r].SubIndex).NameId);

                        CarImage[c].gameObject.SetActive(true);
                        break;

                    case GiftType.Money:
                        CashImage[c].gameObject.SetActive(true);
                        CarImage[c].gameObject.SetActive(false);

                        // For money, SubIndex picks the sprite from Cashs and Value is shown as
                        // the amount.
                        CashImage[c].sprite = Cashs[currentQuest.Cups[c].Reward[r].SubIndex];
                        Cash[c].text = currentQuest.Cups[c].Reward[r].Value.ToString();
                        break;

                    case GiftType.Exp:
                        Exp[c].text = "XP " + currentQuest.Cups[c].Reward[r].Value.ToString();
                        break;
                }
            }
        }

        // Game types other than drift and time keep the title set in the scene.
        if (Regulation.Instance.GetTypeGame() == TypeGame.DRIFT)
        {
            scoreTitle.text = Localizator.Get("drift_score");
        }
        else if (Regulation.Instance.GetTypeGame() == TypeGame.TIME)
        {
            scoreTitle.text = Localizator.Get("time_score");
        }

        StartCoroutine(Counter(currentQuest));

        ProfileData.Instance.OnFinishTrack();

        // When the current rental is not enabled, Next is hidden and GameManager's initial car is
        // set to FirstCarId.
        if (!ProfileData.Instance.GetCurrentRentData().IsEnabled)
        {
            Next.gameObject.SetActive(false);
            Singleton<GameManager>.Instance.SetInitCar(GameData.Instance.GameDataBase.FirstCarId);
            Debug.Log("192 строка / CompainFinish");
        }

        AchivementsController.TriggerCampain();
    }

    // записывает лучший результат, если текущий результат больше сохраненного или записи еще не было.
    private void addBestScore()
    {
        // Drift stores the counter's total. Other modes multiply the time score by the car's Stars
        // and truncate, so 800 × 1.25 gives 1000.
        int score = 0;
        if (Regulation.Instance.GetTypeGame() == TypeGame.DRIFT)
        {
            score = ScoreCounter.Instance.GetTotalScore();
        }
        else
        {
            score = (int)(Regulation.Instance.GetTimeScore() * ProfileData.CurrentCar.Stars);
        }

        var result = new GameResult(Singleton<GameManager>.Instance.CurrentTraceId,
            Regulation.Instance.GetTypeGame(),
            score,
            ProfileData.CurrentCar.carId,
            ProfileData.CurrentCar.Stars,
            ScoreCounter.GetBestCombo());

        ProfileData.Instance.PlayerData.TryToAddBestResult(result);
    }

    public void FirstCount()
    {
        // Drift shows the score without the car rating, which is the total divided by Stars. A
        // total of 1500 with 1.5 stars counts up to 1000 in both fields, and that value is kept in
        // firstScore.
        if (Regulation.Instance.GetTypeGame() == TypeGame.DRIFT)
        {
            float scoreValue = (ScoreCounter.Instance.GetTotalScore() / ProfileData.CurrentCar.Stars);

            Debug.Log(ScoreCounter.Instance.GetTotalScore());
            StartCoroutine(Count(0, (int)scoreValue, false, scoreWithoutCarRatingField, TempScoreWithoutCarRatingField));
            firstScore = (int)scoreValue;
        }

        else if (Regulation.Instance.GetTypeGame() == TypeGame.TIME)
        {
            Times times = Regulation.Instance.GetTime();
            // Time mode shows the race time instead, with mSeconds cut to two digits: 2 min, 5 s
            // and 370 ms show as 02:05:37. Nothing is counted here, so NextAnim advances the
            // Animator.
            string score = string.Format("{0:00}:{1:00}:{2:00}", times.minutes, times.seconds, times.mSeconds / 10);
            TempScoreWithoutCarRatingField.text = score;
            scoreWithoutCarRatingField.text = score;

            NextAnim();
        }
    }

    /// <summary>
    /// Counts CurrentScore from secondScore up to the unrated value. Drift repeats FirstCount's
    /// division, and other modes use the raw time score.
    /// </summary>
    public void SecondCount()
    {
        float scoreValue = 0;
        if (Regulation.Instance.GetTypeGame() == TypeGame.DRIFT)
        {
            scoreValue = 0 + (ScoreCounter.Instance.GetTotalScore() / ProfileData.CurrentCar.Stars);
        }

        else
        {
            scoreValue = Regulation.Instance.GetTimeScore();
        }

        StartCoroutine(Count(secondScore, (int)scoreValue, false, CurrentScore));
        secondScore = (int)scoreValue;
    }

    /// <summary>
    /// Continues CurrentScore from SecondCount's value to the rated score with the slider on. In
    /// the 1500 / 1.5 example it runs from 1000 to 1500 and lights any cup it passes.
    /// </summary>
    public void ThirdCount()
    {
        float scoreValue = 0;
        if (Regulation.Instance.GetTypeGame() == TypeGame.DRIFT)
        {
            scoreValue += ScoreCounter.Instance.GetTotalScore();
        }

        else
        {
            scoreValue = Regulation.Instance.GetTimeScore() * ProfileData.CurrentCar.Stars;
        }

        Debug.Log(scoreValue);
        StartCoroutine(Count(secondScore, (int)scoreValue, true, CurrentScore));
        secondScore = (int)scoreValue;
    }

    public void NextAnim()
    {
        // Count(0, 0) takes a single step that ends at once, so its only effect is to raise the
        // Animator's Count integer.
        StartCoroutine(Count(0, 0));
    }

    /// <summary>
    /// Moves counter toward maxVal once per frame by maxVal/60, with a step of at least 1. So 0 to
    /// 1200 goes in steps of 20 over 60 frames. A start at or above maxVal still takes one step,
    /// clamped to maxVal.
    /// </summary>
    private IEnumerator Count(int counter, int maxVal, bool sliderTrigger = false, params Text[] texts)
    {
        do
        {
            if (!IsSkip)
            {
                counter = Mathf.Min(counter + Mathf.Max(1, maxVal / 60), maxVal);
            }

            else
            {
                counter = maxVal;
            }

            foreach (var text in texts)
            {
                text.text = counter.ToString();
            }

            if (sliderTrigger)
            {
                // Values at or above the bar's maximum are not written here. The cups[2] check
                // below pins the bar instead.
                if (counter < scoreSlider.maxValue)
                {
                    scoreSlider.value = counter;
                }

                for (int c = 0; c < Cups.Length; c++)
                {
                    // The threshold is read again from the current quest each frame, and cups[c]
                    // keeps a cup from triggering twice.
                    if (counter >= GameData.Instance.GameDataBase.ChaptersCampain[CampainManager.Instance.CurrentChapter].QuestCampain[CampainManager.Instance.CurrentQuest].Cups[c].ScoreToWin && !cups[c])
                    {
                        cups[c] = true;
                        Color _curColor = CashImage[c].color;
                        _curColor.a = 1f;
                        CashImage[c].color = Cups[c].cupsImage.color = CarImage[c].color = _curColor;

                        rewardTakenIcons[c].SetActive(cups[c]);

                        switch (c)
                        {
                            case 0:
                                Animator.SetTrigger("Bronze");
                                break;

                            case 1:
                                Animator.SetTrigger("Silver");
                                break;

                            case 2:
                                Animator.SetTrigger("Gold");

                                // The rating prompt is skipped only for quest 0 of chapter 0.
                                if (CampainManager.Instance.CurrentChapter != 0 || CampainManager.Instance.CurrentQuest >= 1)
                                {
                                    StartCoroutine(ShowRate());
                                }
                                break;
                        }
                    }
                }
            }

            yield return null;

            // Once gold is earned, the bar is pinned to maxVal, because the update above skips
            // values at or past its maximum.
            if (cups[2])
            {
                scoreSlider.value = maxVal;
            }
        } while (counter < maxVal);

        foreach (var text in texts)
        {
            text.text = maxVal.ToString();
        }

        // A plain count raises the Animator's Count integer to move to the next step. The slider
        // count sets IsOver instead.
        if (!sliderTrigger)
        {
            Animator.SetInteger("Count", Animator.GetInteger("Count") + 1);
        }
        else
        {
            Animator.SetBool("IsOver", true);
        }
    }

    private IEnumerator Counter(QuestCampain currentQuest)
    {
        CurrentScore.text = TempScoreWithoutCarRatingField.text = scoreWithoutCarRatingField.text = "0";
        if (Regulation.Instance.GetTypeGame() == TypeGame.DRIFT)
        {
            // Adds one per point, so currentScore reaches the same rated score that addBestScore
            // stores.
            for (int s = 0; s < ScoreCounter.Instance.GetTotalScore(); s++)
            {
                currentScore++;
            }
        }
        else
        {
            for (int s = 0; s < (int)(Regulation.Instance.GetTimeScore() * ProfileData.CurrentCar.Stars); s++)
            {
                currentScore++;
            }
        }


        // Reaching the bronze threshold (cup 0) counts as a win.
        bool trigger = currentScore >= currentQuest.Cups[0].ScoreToWin;
        bool isWon = trigger;

        int completedChapters = 0;
        while (completedChapters < ProfileData.Instance.PlayerData.CarrerProgress.Chapters.Length)
        {
            if (ProfileData.Instance.PlayerData.CarrerProgress.Chapters[completedChapters]
                .QuestData[ProfileData.Instance.PlayerData.CarrerProgress.Chapters[completedChapters].QuestData.Length - 1].ApplyRewarded[0])
            {
                completedChapters++;
            }
            else
            {
                break;
            }
        }

        // Next stays for a won quest outside the last chapter, unless the quest is being replayed.
        // Otherwise all of Next's listeners, onClick_Next included, are replaced by Restart.
        if (trigger && CampainManager.Instance.CurrentChapter < GameData.Instance.GameDataBase.ChaptersCampain.Length - 1
            && !CampainManager.Instance.IsRestartCompleteQuest)
        {
            Next.interactable = true;
            NextButtonText.text = Localizator.Get("Brief_Next");
        }
        else
        {
            Next.onClick.RemoveAllListeners();
            Next.onClick.AddListener(onClick_Restart);
            NextButtonText.text = Localizator.Get("ingame_restart");
        }

        defeatHeader.SetActive(!isWon);
        winHeader.SetActive(isWon);

        RewardPanel.SetActive(true);

        yield return new WaitForSeconds(3f);

        Animator.enabled = true;

        // A cup whose threshold currentScore reaches pays its rewards only while ApplyRewarded[C]
        // is false. The flag is then set after the inner loop, so all of a cup's rewards go out
        // together, and replaying the quest never pays that cup twice.
        for (int C = 0; C < Cups.Length; C++)
        {
            if (currentScore >= (currentQuest.Cups[C].ScoreToWin))
            {
                for (int r = 0; r < currentQuest.Cups[C].Reward.Length; r++)
                {
                    if (!ProfileData.Instance.PlayerData.CarrerProgress.Chapters[CampainManager.Instance.CurrentChapter]
                        .QuestData[CampainManager.Instance.CurrentQuest].ApplyRewarded[C])
                    {
                        AddReward(currentQuest.Cups[C].Reward[r]);
                    }
                }

                ProfileData.Instance.PlayerData.CarrerProgress.Chapters[CampainManager.Instance.CurrentChapter]
                    .QuestData[CampainManager.Instance.CurrentQuest].ApplyRewarded[C] = true;
            }

            // Saves once per cup, one frame apart, including cups that were not reached.
            yield return null;
            JsonManager.Serialize(true);
        }

        ButtonGroups.interactable = true;
    }

    private void AddReward(Reward reward)
    {
        Debug.Log("Наградить");
        // Rewards are granted through Reward.TakeReward with MoneySource.Unknown as the source.
        reward.TakeReward(MoneySource.Unknown);
    }

    private IEnumerator ShowRate()
    {
        yield return new WaitForSeconds(1f);
        // With no Rated key, the rating panel opens under the RaceCanvasManager's transform.
        // Otherwise a positive Delay drops by one per gold finish, and the panel opens again only
        // when Delay equals Rated. Missing int keys read as 0.
        if (!PlayerPrefs.HasKey("Rated"))
        {
            Instantiate(Resources.Load<GameObject>("UI/Panel[Assessment]")).transform.SetParent(FindObjectOfType<RaceCanvasManager>().transform, false);
        }
        else
        {
            if (PlayerPrefs.GetInt("Delay") > 0)
            {
                PlayerPrefs.SetInt("Delay", PlayerPrefs.GetInt("Delay") - 1);
            }
            else if (PlayerPrefs.GetInt("Delay") == PlayerPrefs.GetInt("Rated"))
            {
                Instantiate(Resources.Load<GameObject>("UI/Panel[Assessment]")).transform.SetParent(FindObjectOfType<RaceCanvasManager>().transform, false);
            }
        }
    }

    private void Start()
    {
        Initialize();
    }
}
