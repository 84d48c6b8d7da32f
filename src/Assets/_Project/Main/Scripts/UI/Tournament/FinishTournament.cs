/*
 * Runs the tournament result screen after a race. Start builds score records for the player and
 * for the recorded opponent, saves a best result, decides the win and reports it to Firebase.
 * Everything visible happens in callback once the server answers: palettes, quest progress, the
 * league cup and score slider, the partner quest panel, profile and recording saves, and an
 * Animator that is enabled three seconds later. A null or time_exception response skips all of
 * this and returns to the garage. InputScaner.RecordReading must be set before Start, because the
 * opponent is built from it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.Events;

[RequireComponent(typeof(Animator))]
public class FinishTournament : MonoBehaviour
{
    public GameObject WinPallete;
    public GameObject DefeatPallete;
    public PlayerPallete[] Palletes;
    public TournamentPallete tournamentPallete;
    public TournamentSlider tournamentSlider;
    public TournamentParthnerShip tournamentParthner;
    public Button Next;
    public Button showAdvButton;

    [SerializeField] private GameObject lightObject;
    public Image CenterImage;
    public Sprite winPallete;
    public Sprite defeatPallete;
    private T_LeaderboardScoreData me;
    private T_LeaderboardScoreData opponent;
    private bool IsWin;

    /// <summary>
    /// Both result panels start hidden, and FinishResult later activates exactly one of them.
    /// </summary>
    private void Awake()
    {
        DefeatPallete.SetActive(false);
        WinPallete.SetActive(false);
    }

    void Start()
    {
        Initialization();
    }

    IEnumerator AddPalletes()
    {
        yield return new WaitForSeconds(3f);
        GetComponent<Animator>().enabled = true;
    }

    public void Initialization()
    {
        // Sets FINISH before the network call, so the state changes even if the request fails.
        TournamentController.Instance.TournamentState = TournamentState.FINISH;

        me = new T_LeaderboardScoreData(ProfileData.Instance.PlayerData._PlayerName, ScoreCounter.Instance.GetTotalScore(), ProfileData.CurrentCar.carId, ProfileData.CurrentCar.Stars);
        opponent = new T_LeaderboardScoreData(InputScaner.RecordReading.playerName, InputScaner.RecordReading.TotalScore(),
       InputScaner.RecordReading.carId, InputScaner.RecordReading.carStars);
        addBestScore(me);

        IsWin = CheckWin(me, opponent);
        // callback runs when the request completes and drives the rest of the screen.
        FirebaseController.CompleteTournamentGame(IsWin, me.CarId, me.CarRating, InputScaner.RecordReading.carStars, callback);

    }

    /// <summary>
    /// Palletes[0] always receives the player's data and Palletes[1] the opponent's. On a defeat,
    /// the two panel objects swap screen positions and place labels instead, so the opponent
    /// appears in first place.
    /// </summary>
    void FinishResult()
    {
        if (IsWin)
        {
            WinPallete.SetActive(true);
            this.CenterImage.sprite = winPallete;
            // Quest progress advances only on a win.
            CompleteQuest();
        }
        else
        {
            DefeatPallete.SetActive(true);
            this.CenterImage.sprite = defeatPallete;
            Vector3 tempPos = Palletes[0]._pallete.GetComponent<RectTransform>().position;
            Palletes[0]._pallete.GetComponent<RectTransform>().position = Palletes[1]._pallete.GetComponent<RectTransform>().position;
            Palletes[1]._pallete.GetComponent<RectTransform>().position = tempPos;
            Palletes[0].Number.text = "2";
            Palletes[1].Number.text = "1";
        }

        // Icons come from "Cars/Icons/" plus the car's NameId. The sprite's texture is passed on
        // because the palette uses a RawImage.
        Sprite raceCarSmallIcon = Resources.Load<Sprite>("Cars/Icons/" + GameData.Instance.GameDataBase.GetCarById(ProfileData.CurrentCar.carId).NameId);
        Sprite opCarSmallIcon = Resources.Load<Sprite>("Cars/Icons/" + GameData.Instance.GameDataBase.GetCarById(InputScaner.RecordReading.carId).NameId);

        Palletes[0] = ConstructPallete(0, me, raceCarSmallIcon.texture);
        Palletes[1] = ConstructPallete(1, opponent, opCarSmallIcon.texture);
    }

    /// <summary>
    /// Stores this race as a drift result on the current trace, with the player's score, car, stars
    /// and best combo. TryToAddBestResult decides whether the result is kept.
    /// </summary>
    private void addBestScore(T_LeaderboardScoreData me)
    {
        var result = new GameResult(
         Singleton<GameManager>.Instance.CurrentTraceId,
         TypeGame.DRIFT,
         me.Score,
         ProfileData.CurrentCar.carId,
         ProfileData.CurrentCar.Stars,
         ScoreCounter.GetBestCombo());

        ProfileData.Instance.PlayerData.TryToAddBestResult(result);

    }

    /// <summary>
    /// Advances the current quest only while it is in progress. Example with a goal of 3: subQuest
    /// 2 becomes 3 and matches the goal, so the quest reward is granted and the season counter goes
    /// up. The quest then moves to delay, or to refresh if it was the last quest in the chain.
    /// Profile data is saved with JsonManager.Serialize on every call.
    /// </summary>
    public void CompleteQuest()
    {
        if (TournamentQuestController.Instance.State == QuestState.QUEST_IN_PROGRESS)
        {
            int questValue = TempPlayerDB.Instance.CurrentConditionValue;
            if (questValue > ProfileData.Instance.PlayerData.QuestData.subQuest)
                ProfileData.Instance.PlayerData.QuestData.subQuest++;
            if (questValue == ProfileData.Instance.PlayerData.QuestData.subQuest)
            {
                TournamentQuestController.Instance.IsQuestRewardPopupAdd = true;
                TournamentQuestController.Instance.CurrentQuest.Reward[0].TakeReward(MoneySource.Unknown);
                ProfileData.Instance.PlayerData.QuestData.currentSeasonQuestCounter++;

                // A season milestone is claimed once, when its parsed key equals the new counter
                // and its flag is not yet set. Claiming it clears the quest reward popup flag.
                // Non-chest rewards also queue a season reward popup, keyed by true, that holds
                // the milestone index.
                for (int i = 0; i < TournamentManager.Instance.SeasonRewardsCounts.Length; i++)
                    if (ProfileData.Instance.PlayerData.QuestData.currentSeasonQuestCounter == int.Parse(TournamentManager.Instance.SeasonRewardsCounts[i]) &&
                           ProfileData.Instance.PlayerData.QuestData.IsSeasonQuestComplete[i] == false)
                    {

                        ProfileData.Instance.PlayerData.QuestData.IsSeasonQuestComplete[i] = true;
                        TournamentQuestController.Instance.IsQuestRewardPopupAdd = false;
                        if (TournamentManager.Instance.SeasonRewards[i].Type != GiftType.Chest)
                        {
                            TournamentQuestController.Instance.IsSeasonRewardPopupAdd = new Dictionary<bool, int>(1);
                            TournamentQuestController.Instance.IsSeasonRewardPopupAdd.Add(true, i);
                        }
                        TournamentManager.Instance.SeasonRewards[i].TakeReward(MoneySource.Unknown);


                    }

                if ((TournamentQuestController.Instance.CurrentChain.QuestChain.Length - 1) == TournamentQuestController.Instance.QuestData.currentQuest)
                {
                    TournamentQuestController.Instance.State = QuestState.QUESTS_IS_REFRESH;
                }
                else
                {
                    TournamentQuestController.Instance.State = QuestState.QUEST_IN_DELAY;
                }
            }
        }
        else
        {
            // Outside an active quest, the partner panel is hidden while a quest is delayed or a
            // refresh is pending.
            if (TournamentQuestController.Instance.State == QuestState.QUEST_IN_DELAY || TournamentQuestController.Instance.State == QuestState.QUESTS_IS_REFRESH)
            {

                tournamentParthner._parthnershipTournament.SetActive(false);
            }
        }
        JsonManager.Serialize(true);
    }


    /// <summary>
    /// Order matters here. FinishResult runs before the partner panel texts are filled, so
    /// T_Completed shows subQuest after this race's increment. tournamentPallete is also assigned
    /// before ConstructSlider reads its cup sprite.
    /// </summary>
    private void callback(TournamentCompleteGameResponse response)
    {
        if (response == null || response.status == "time_exception")
        {
            Debug.LogError("Something goes wrong");
            onClick_Next();
            return;
        }
        // League is kept between 1 and 10 for the controller, while the palette and slider below
        // still use the raw response.league.
        TournamentController.Instance.CurrentLeague = Mathf.Clamp(response.league, 1, 10);
        TournamentController.Instance.TournamentScore = response.score;
        Debug.Log(string.Format("Complete tournamet track response: status={0} league={1} score={2} from {3} to {4}", response.status, response.league, response.score, response.bottomScoreBorder, response.topScoreBorder));
        FinishResult();
        tournamentPallete = ConstructTournamentPallete(response.league);
        tournamentSlider = ConstructSlider(response);


        Debug.Log(TournamentManager.Instance.DB.Seasons.Length + ": SeasonLength");
        Debug.Log(TournamentController.Instance.leagueIndex + ": CurrentLeague - 1");
        Debug.Log(TournamentManager.Instance.DB.Seasons[0].League.Length + ": LeagueLength");
        Debug.Log(TournamentManager.Instance.DB.Seasons[TournamentManager.Instance.DB.LoadedSeason].League[TournamentController.Instance.leagueIndex].RandomQuestChain[0].QuestChain.Length + ": QuestChainLength");
        Debug.Log(ProfileData.Instance.PlayerData.QuestData.currentQuest + ": currentCuest");

        // The quest shown comes from the first random chain of the player's league in the loaded
        // season, at the profile's currentQuest index.
        TournamentQuest currentQuest = TournamentManager.Instance.DB.Seasons[TournamentManager.Instance.DB.LoadedSeason]
                                                                    .League[TournamentController.Instance.leagueIndex]
                                                                    .RandomQuestChain[0].QuestChain[ProfileData.Instance.PlayerData.QuestData.currentQuest];


        tournamentParthner.I_Reward.sprite = currentQuest.Reward[0].GetHighQualityIcon();
        tournamentParthner.T_Reward.text = currentQuest.Reward[0].Value.ToString();
        tournamentParthner.T_Completed.text = string.Format(Localizator.Get("season_quest_count_to_goal"), ProfileData.Instance.PlayerData.QuestData.subQuest, TempPlayerDB.Instance.CurrentConditionValue);
        tournamentParthner.Briefing.text = string.Format(Localizator.Get("quest_goal"), TempPlayerDB.Instance.CurrentConditionValue);
        Next.onClick.AddListener(onClick_Next);



        ProfileData.Instance.OnFinishTrack();

        // When the rented car is no longer enabled, the initial car is reset to the database's
        // first car.
        if (!ProfileData.Instance.GetCurrentRentData().IsEnabled)
        {
            Singleton<GameManager>.Instance.SetInitCar(GameData.Instance.GameDataBase.FirstCarId);
        }

        // When this race is being recorded, the recording's total score is set from the player's
        // score before EventSave stores it.
        if (InputScaner.Instance != null && InputScaner.Instance.isWriting)
        {
            if (InputScaner.RecordWriting != null && me != null)
            {
                InputScaner.RecordWriting.totalScore = me.Score;
            }
            InputScaner.Instance.EventSave();
        }

        JsonManager.Serialize(true);
        // The Animator stays off until three seconds after the results are shown.
        StartCoroutine(AddPalletes());
    }

    public void onClick_Next()
    {
        Loader.Instance.LoadGarage();
    }

    /// <summary>
    /// PlayerPallete is a struct, so this edits a copy. Its Text and RawImage fields are
    /// references, so the UI still updates, and the caller writes the returned copy back into
    /// Palletes.
    /// </summary>
    PlayerPallete ConstructPallete(int index, T_LeaderboardScoreData leader, Texture tex)
    {
        PlayerPallete pallete = Palletes[index];
        pallete.Name.text = leader.Username;
        pallete.Score.text = leader.Score.ToString();
        pallete.Rating.text = leader.CarRating.ToString();
        pallete.CarImage.texture = tex;
        return pallete;
    }


    /// <summary>
    /// A tie counts as a win, because equal scores return true.
    /// </summary>
    bool CheckWin(T_LeaderboardScoreData me, T_LeaderboardScoreData opponent)
    {
        return me.Score >= opponent.Score;
    }

    /// <summary>
    /// Serializable so that these UI groups can be assigned in the inspector.
    /// </summary>
    [System.Serializable]
    public struct PlayerPallete
    {
        public GameObject _pallete;
        public Text Number;
        public Text Rating;
        public Text Name;
        public Text Score;
        public RawImage CarImage;
    }
    [System.Serializable]
    public struct TournamentPallete
    {
        public GameObject _tournamentPallete;
        public Image Cup;
        public Text RankName;
        public Text TournamentScore;
        public Text TournamentScoreName;
    }
    [System.Serializable]
    public struct TournamentParthnerShip
    {
        public GameObject _parthnershipTournament;
        public Text Briefing;
        public Text T_Reward;
        public Text T_Completed;
        public Image I_Reward;
    }
    [System.Serializable]
    public struct TournamentSlider
    {
        public CustomSlider _tournamentSlider;
        public Image CurrentCup;
        public Image NextCup;
    }

    /// <summary>
    /// Score text uses one color for a win and another for a loss. The cup and rank name come from
    /// the league value passed in.
    /// </summary>
    TournamentPallete ConstructTournamentPallete(int league)
    {
        TournamentPallete pallete = tournamentPallete;
        pallete.Cup.sprite = TournamentController.Instance.AddCup(league);
        pallete.RankName.text = Localizator.Get(TournamentController.Instance.GetTextLeague(league));
        pallete.TournamentScore.text = TournamentController.Instance.TournamentScore.ToString();
        pallete.TournamentScore.color = IsWin ? ColorConverter.HexToColor("008BFFFF") : ColorConverter.HexToColor("FF3232FF");
        Debug.Log(TournamentController.Instance.TournamentScore);
        return pallete;
    }

    /// <summary>
    /// The slider runs from the bottom to the top score border, with the pre-race score as its
    /// value and the points gained as SubValue. Example: borders 100 and 500 with score 320 and
    /// addedScore 20 give a value of 300 and a SubValue of 20.
    /// </summary>
    TournamentSlider ConstructSlider(TournamentCompleteGameResponse response)
    {
        TournamentSlider slider = tournamentSlider;

        slider._tournamentSlider.maxValue = slider._tournamentSlider.SubValueMax = response.topScoreBorder;
        slider._tournamentSlider.minValue = response.bottomScoreBorder;
        slider._tournamentSlider.value = response.score - response.addedScore;
        slider._tournamentSlider.SubValue = response.addedScore;
        slider._tournamentSlider.RedTextValue.text = slider._tournamentSlider.BlueTextValue.text = response.addedScore.ToString();
        // Writing through the field instead of the local copy reaches the same Image objects,
        // since only the struct itself is copied.
        tournamentSlider.CurrentCup.sprite = tournamentPallete.Cup.sprite;
        // Below league 13 the next cup is shown; at league 13 or above the slider is hidden.
        if (response.league < 13)
        {
            tournamentSlider.NextCup.sprite = TournamentController.Instance.AddCup(response.league + 1);
        }
        else
        {
            tournamentSlider._tournamentSlider.gameObject.SetActive(false);
        }
        return slider;
    }
}
