/*
 * Drives the tournament menu. InitializeTournament asks Firebase for the player's tournament
 * state, and GetTournamentData fills the league, score, season and quest panels from the answer.
 * OnClick_Go spends fuel and requests an opponent track, and Record stores that track in
 * InputScaner.RecordReading and starts loading the race. League, score and season end time are
 * kept here and read by other classes through the static Instance.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;


public class TournamentController : MonoBehaviour
{
    public TournamentState TournamentState;
    public  static TournamentController Instance;
    public bool IsActiveTournament;
    public long endTime;
    public long startTime;
    DateTime dateTime;
    DateTime StartSeasonTime;
    DateTime EndSeasonTime;
    int currentLeague;
    int tournamentScore;
    private int rewardCount = 1;

    /// <summary>
    /// CurrentSeason reads LoadedSeason from the database, not the season number sent by the
    /// server.
    /// </summary>
    public int CurrentSeason { get { return TournamentManager.Instance.DB.LoadedSeason; } }
    public int CurrentLeague { get { return currentLeague; } set { currentLeague = value; } }
    /// <summary>
    /// This is a zero-based index into a season's League array, so league 1 maps to index 0.
    /// </summary>
    public int leagueIndex { get { return CurrentLeague - 1; } }
    public int  RewardCount { get { return rewardCount; } set { rewardCount = value; } }
    public int TournamentScore { get { return tournamentScore; } set { tournamentScore = value; } }

    [HideInInspector]
    public UITournament PanelTournament;
    public UIParthnership PanelParthnership;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
           Debug.Log(endTime + ": EndTime");
        // Replaces the loaded season's quest reward dictionary with a single entry keyed "3" that
        // holds a default Reward.
        TournamentManager.Instance.DB.Seasons[TournamentManager.Instance.DB.LoadedSeason].SeasonQuestReward = new System.Collections.Generic.Dictionary<string, Reward>();
        TournamentManager.Instance.DB.Seasons[TournamentManager.Instance.DB.LoadedSeason].SeasonQuestReward.Add("3", new Reward());
    }

    public void InitializeTournament()
    {
        LoadingOverlay.Show();
        // Makes sure the four milestone flags exist before any quest code indexes them.
        if (ProfileData.Instance.PlayerData.QuestData.IsSeasonQuestComplete == null)
        ProfileData.Instance.PlayerData.QuestData.IsSeasonQuestComplete = new bool[4];
        FirebaseController.GetTournamentData(GetTournamentData);
        // The quest state moves from NONE to in progress right away, before the server response
        // arrives.
        if (TournamentQuestController.Instance.State == QuestState.NONE)
        {    
            TournamentQuestController.Instance.State = QuestState.QUEST_IN_PROGRESS;
        }
    }

    public string GetTextLeague(int league)
    {
        // Valid leagues are 1 to 13; for example, league 1 returns the localized "league_1" text.
        string[] text = new string[13] { "league_1", "league_2", "league_3", "league_4", "league_5", "league_6", "league_7", "league_8", "league_9", "league_10", "league_11", "league_12", "league_13" };
        return Localizator.Get(text[league - 1]);
    }

    public Sprite AddCup(int currentLeague)
    {
        // Loads cup sprites by league number; for example, league 3 loads "Tournament/League3".
        return Resources.Load<Sprite>("Tournament/League" + currentLeague);
    }

    #region MonoBeh

    public void OnClick_Go()
    {
        // One fuel unit is spent only when it is available; otherwise the fuel panel opens and
        // nothing is requested.
        if (ProfileData.Instance.PlayerData.SpendFuel(1))
        {

            TournamentQuestController.Instance.StopAllCoroutines();
            LoadingOverlay.Show();
            FirebaseController.RequestTournamentTrack(Record);
        }
        else FuelPanel.Show();
    }

    /// <summary>
    /// OnAfterDeserialize runs before the record is used. A null record, or one without
    /// trackRecord, shows the internet-required error.
    /// </summary>
    private void Record(TrackRecordComplete record)
    {
        LoadingOverlay.Hide();

        if (record != null)
        {
            record.OnAfterDeserialize();
            if (record.trackRecord != null)
            {
                // The loading screen and FinishTournament later read this stored record as the
                // opponent.
                InputScaner.RecordReading = record;
                League league = TournamentManager.Instance.DB.Seasons[CurrentSeason].League[leagueIndex];
                Regulation.Instance.SetTypeGame((int)TypeGame.LEAGUE);
                Singleton<GameManager>.Instance.SetTypePlay(TypePlay.FREE_DRIFT);
                Loader.Instance.startLoading(record.trackId);
            }
            else
            {
                ErrorPanel.Show(ErrorType.InternetIsRequired);
            }
        }
        else
        {
            ErrorPanel.Show(ErrorType.InternetIsRequired);
        }

    }

    public void ParthnerShipUpdateQuests()
    {
        DateTime dateTime = NetworkTime.FromTimestamp(NetworkTime.GetNextDay());

        DateTime dateNow = NetworkTime.FromTimestamp(NetworkTime.NowCached);
        // The remaining time until the next day is formatted directly from the TimeSpan.
        PanelParthnership.T_DailyStatus.PanelTimer.text = string.Format(Localizator.Get("season_update_after"), (dateTime - dateNow));
    }

    public static string GetEndSeasonTime()
    {
        if (Instance != null)
        {
            DateTime now = NetworkTime.FromTimestamp(NetworkTime.NowCached);
            DateTime endTime = NetworkTime.FromTimestamp(Instance.endTime);
            TimeSpan ts = endTime - now;
            // Only whole days and hours are shown; for example, 2 days 5 hours 40 minutes gives 2
            // and 5. Without an Instance, the result is an empty string.
            return string.Format(Localizator.Get("season_end_timer"), ts.Days, ts.Hours);
        }
        return string.Empty;
    }

    public void GetTournamentData(TournamentCompleteGameResponse gameResponse)
    {
        LoadingOverlay.Hide();
        if (gameResponse != null)
        {
            // A player who is not logged in gets a login error, and the tournament panel reference
            // is cleared, so the panel is not opened.
            if (gameResponse.status == "not_logged_in")
            {
                ErrorPanel.Show(ErrorType.LoginIsRequired);
                UIPanelController.Instance._TournamentPanel = null;
                return;
            }

            // When the server reports a different season, all quest progress is replaced with a
            // fresh TournamentQuestData for that season.
            if (!object.Equals(ProfileData.Instance.PlayerData.QuestData.CurrentSeason, gameResponse.currentSeason))
            {
                ProfileData.Instance.PlayerData.QuestData = new TournamentQuestData();
                ProfileData.Instance.PlayerData.QuestData.CurrentSeason = gameResponse.currentSeason;
            }
            Debug.Log(gameResponse.league + " :league");
            Debug.Log(gameResponse.score + " :score");

            // League is clamped to the range 1 to 10 before it is used for the cup, the league
            // text and leagueIndex.
            CurrentLeague = Mathf.Clamp(gameResponse.league, 1, 10);
            TournamentScore = gameResponse.score;
            UIPanelController.Instance._TournamentPanel.gameObject.SetActive(true);
            UITournament panelTournament = UIPanelController.Instance._TournamentPanel.GetComponent<UITournament>();
            UIPanelController.Instance.NextCar.onClick.AddListener(panelTournament.UpdateStats);
            UIPanelController.Instance.PrevCar.onClick.AddListener(panelTournament.UpdateStats);

            startTime = gameResponse.startTournamentTime;
            // The season end is set at a fixed offset of 604800 from the server start time.
            // GetEndSeasonTime reads endTime when the season timer text is filled a few lines
            // below.
            endTime = startTime + 604800;
            Debug.Log(startTime + ": StartTime");
            TournamentState = TournamentState.MAIN;

            PanelTournament.LeaguePanel.LeagueScore.text = gameResponse.score.ToString();
            // The season number is shown one higher than currentSeason, so season 0 displays as 1.
            PanelTournament.SeasonPanel.SeasonText.text = string.Format(Localizator.Get("season_number"), (gameResponse.currentSeason + 1)) + ": " + Localizator.Get("season_name");
            PanelTournament.SeasonPanel.SeasonTimer.text = GetEndSeasonTime();
            PanelTournament.LeaguePanel.CupImage.sprite = AddCup(CurrentLeague);
            PanelTournament.LeaguePanel.LeagueText.text = GetTextLeague(CurrentLeague);
            // New quest chains are generated when IsNewQuests reports them; otherwise only the
            // current day is recalculated. The daily timer is checked in both cases.
            if (TournamentQuestController.Instance.IsNewQuests())
            {
                TournamentQuestController.Instance.UpdateChainQuests();
            }
            else
            { TournamentQuestController.Instance.CalculateCurrentDay(); }


            TournamentQuestController.Instance.CheckDailyQuestTimer();
            PanelTournament.UpdateStats();
            PanelTournament.ButtonPanel.GoButton.onClick.AddListener(OnClick_Go);
            IsActiveTournament = true;
        }
        else
        {
            ErrorPanel.Show(ErrorType.InternetIsRequired);
            UIPanelController.Instance._TournamentPanel = null;
        }
    }
    #endregion MonoBeh

}
