using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TournamentTests : GameTest
{
    /// <summary>
    /// Re-read on each use, so edits apply to the live quest state.
    /// </summary>
    static TournamentQuestData Quests => P.QuestData;

    // A player at level 3 (as the profile stores it) opens the tournament: Go, Tournament.
    static void OpenTournament(int level = MapSelectionUI.leagueLevelLock)
    {
        P.PlayerLevel = level;
        Host.Player.Click("Back");
        Host.Player.Click("Go");
        Host.Player.Click("Tournament");
        Engine.Run(2f);
    }

    // Another player's drift ghost on the server, as their game uploads it.
    static void Ghost(int score)
    {
        // A minimal record whose driftScore holds one entry, under key 10, with the given score.
        var r = JsonConvert.DeserializeObject<TrackRecordComplete>("{trackId:1,carId:1,carStars:1,playerName:'Rival',diskAndColorIndex:[0,0],trackRecord:{HorRotation:{},"
            + "GasInput:{},BrakeInput:{},HandBrakeInput:{},driftScore:{10:" + score + "},positions:[{}],rotationsY:[0]}}");
        // OnBeforeSerialize fills compressedTrackRecord, which goes in its own form field. It is
        // nulled before mainJson is built so the track data is not sent twice.
        r.OnBeforeSerialize();
        var form = new Dictionary<string, string> { { "trackRecord", r.compressedTrackRecord }, { "playerId", "rival" } };
        r.compressedTrackRecord = null;
        form["mainJson"] = JsonConvert.SerializeObject(r);
        GameFunctionsServer.Handle("https://game-functions.example/saveTrackRecord", form);
    }

    static void Race()
    {
        Host.Player.Drive(80, true);
        Host.Player.Wait(3f);
        Host.Player.Drive(80, false);
        // Checkpoints run 0, 1, 2, 3 twice and then 0, and each must register.
        for (int i = 0; i < 9; i++) Assert.True(Host.Player.Checkpoint("Checkpoint" + i % 4));
        Host.Player.Wait(5f);
    }

    [Fact]
    public void TournamentOpensAtLevelThreeWithTheServersLeagueAndNeedsSignIn()
    {
        StartInGarage();
        OpenTournament(2);
        // At level 2 no tournament panel may exist.
        Assert.Null(UITournament.Instance);

        OpenTournament();
        Assert.Contains("LeagueText: " + Localizator.Get("league_1"), Screen);
        // Length > 14 requires at least two characters after the 13-character prefix.
        Assert.Contains(Screen, l => l.StartsWith("SeasonTimer: ") && l.Length > 14);

        // a league below the first is shown as the first, as the quests take it
        WWW.RegisterHost("game-functions.example", (url, form) => GameFunctionsServer.Handle(url, form).Replace("\"league\":1", "\"league\":0"));
        Play("click Back", "click Go", "click Tournament", "wait 1");
        Assert.Contains("LeagueText: " + Localizator.Get("league_1"), Screen);

        // With an empty auth token the tournament must not open and must ask for sign-in.
        FirebaseController.AuthToken("");
        OpenTournament();
        Assert.Null(UITournament.Instance);
        Assert.Contains("messageText: " + Localizator.Get("login_is_required"), Screen);
    }

    [Fact]
    public void QuestPanelTakesTheLoadedSeasonAndShowsTheRewardIconOfEachQuest()
    {
        StartInGarage();
        // a second season, the loaded one: its first quest asks for four wins and its second gives a car
        var db = TournamentManager.Instance.DB;
        // The JSON round trip copies the season, so the edits leave the first season unchanged.
        var next = JsonConvert.DeserializeObject<Season>(JsonConvert.SerializeObject(db.Seasons[0]));
        next.League[0].RandomQuestChain[0].QuestChain[0].Condition.Value = 4;
        next.League[0].RandomQuestChain[0].QuestChain[1].Reward[0].Type = GiftType.Car;
        db.Seasons = new[] { db.Seasons[0], next };
        db.LoadedSeason = 1;
        OpenTournament();
        // Progress is 0 of the edited condition value, 4.
        Assert.Contains("CounterRewardText: 0 / 4", Screen);

        // Switching to the car-reward quest and reopening the partnership panel refreshes the
        // reward panel, whose raw image must then be active.
        Quests.currentQuest = 1;
        Host.Player.Click("Parthnership");
        Host.Player.Click("ParthnershipBack");
        Assert.True(UITournament.Instance.RewardPanel._RawImage.gameObject.activeInHierarchy);
    }

    [Fact]
    public void PartnershipPanelShownAgainKeepsItsTimerAndTheChestOpensOnce()
    {
        StartInGarage();
        OpenTournament();
        // a season reward of a car on a line with no raw image
        TournamentManager.Instance.SeasonRewards[0] = new Reward { Type = GiftType.Car, SubIndex = 1 };
        UITournament.Instance.Parthnership.TournamentSlider.Lines[0].rewardRawImage = null;
        Host.Player.Click("Parthnership");
        Assert.Contains("TextReward: Car", Screen);

        Host.Player.Click("ParthnershipBack");
        Host.Player.Click("Parthnership");
        // The timer text captured right after reopening must change within two seconds, which
        // proves the countdown still runs.
        var timer = Screen.Find(l => l.StartsWith("PanelTimer: "));
        Engine.Run(2f);
        Assert.DoesNotContain(timer, Screen);

        Host.Player.Click("ParthnershipBack");
        Host.Player.Click("ChestButton");
        Host.Player.Click("ChestBack");
        Engine.Run(1f);
        // Opening and closing the chest must leave no Back(Clone) beside the Back button.
        Assert.DoesNotContain(UIPanelController.Instance.Back.transform.parent.Cast<Transform>(), t => t.name == "Back(Clone)");
    }

    [Fact]
    public void LeagueRaceAgainstAGhostGivesPointsQuestAndSeasonRewardsAndReturnsToGarage()
    {
        StartInGarage();
        OpenTournament();
        // With no fuel, Go must open the fuel panel instead of a race.
        P.FuelCount = 0;
        Host.Player.Click("GoButton");
        Assert.True(Object.FindObjectOfType<FuelPanel>() != null);

        // The quest state is set so that one won race yields the rewards checked below.
        P.FuelCount = 10;
        Quests.currentQuest = 2;
        Quests.subQuest = 4;
        Quests.currentSeasonQuestCounter = 2;
        int silver = P.PlayerSilver, chests = P.premiumChestsNumber;
        Ghost(50);
        Host.Player.Click("GoButton");
        Until(() => SceneManager.GetActiveScene().name == Loader.TRACK1_SCENE && Host.Player.Car() != null);
        Assert.Equal(TypeGame.LEAGUE, Regulation.Instance.GetTypeGame());
        // Starting the race spends one of the 10 fuel.
        Assert.Equal(9, P.FuelCount);
        Race();

        Assert.Contains("TournamentScore: 10", Screen);
        // One win is expected to bring 2500 silver, one season quest step and one premium chest.
        Assert.Equal(silver + 2500, P.PlayerSilver);
        Assert.Equal(3, Quests.currentSeasonQuestCounter);
        Assert.Equal(chests + 1, P.premiumChestsNumber);
        Assert.True(Host.Player.Click("Next"));
        // Next must return to the garage with the tournament panel open.
        Until(() => SceneManager.GetActiveScene().name == Loader.GARAGE_SCENE && UITournament.Instance != null);
        Engine.Run(2f);
        Assert.Contains("LeagueScore: 10", Screen);
    }

    [Fact]
    public void QuestsOpenOnTheirTimersSkipAndRenewalCostTheirPricesAndANewSeasonResets()
    {
        StartInGarage();
        OpenTournament();
        Quests.subQuest = 2;
        Quests.currentState = QuestState.QUEST_IN_DELAY;
        // A delayed quest whose NextQuestTime has passed opens on the next visit.
        Quests.NextQuestTime = NetworkTime.GetCurrent() - 1;
        OpenTournament();
        Assert.Equal(1, Quests.currentQuest);

        Quests.subQuest = 3;
        Quests.currentState = QuestState.QUEST_IN_DELAY;
        Quests.NextQuestTime = 0;
        OpenTournament();
        int gold = P.PlayerGold = 40;
        Assert.True(Host.Player.Click("Parthnership"));
        Assert.True(Host.Player.Click("SkipButton"));
        Assert.True(Host.Player.Click("yes"));
        Assert.Equal(2, Quests.currentQuest);
        // The skip costs 15 gold: 40 - 15 = 25.
        Assert.Equal(gold - 15, P.PlayerGold);

        Quests.subQuest = 5;
        Quests.currentState = QuestState.QUESTS_IS_REFRESH;
        P.PlayerGold = 5;
        Host.Player.Click("ParthnershipBack");
        Host.Player.Click("Parthnership");
        // With only 5 gold, the renewal shows the not-enough-money panel and leaves the quest
        // unchanged.
        Assert.True(Host.Player.Click("ThisUpdateButton"));
        Assert.True(Host.Player.Click("yes"));
        Assert.Equal(2, Quests.currentQuest);
        Assert.True(Object.FindObjectOfType<NotEnoughMoneyUI>() != null);
        P.PlayerGold = 30;
        Assert.True(Host.Player.Click("ThisUpdateButton"));
        Assert.True(Host.Player.Click("yes"));
        Assert.Equal(0, Quests.currentQuest);
        // With 30 gold, the renewal restarts the chain at 0 and leaves 10, so it costs 20.
        Assert.Equal(10, P.PlayerGold);

        Host.Player.Click("ParthnershipBack");
        Quests.currentQuest = 2;
        // A passed NextChainTime starts a new chain from quest 0.
        Quests.NextChainTime = NetworkTime.GetCurrent() - 1;
        OpenTournament();
        Assert.Equal(0, Quests.currentQuest);

        Quests.currentSeasonQuestCounter = 5;
        // Stepping CurrentSeason back makes the stored season older than the current one, so
        // opening the panel resets the season counter.
        Quests.CurrentSeason--;
        OpenTournament();
        Assert.Equal(0, Quests.currentSeasonQuestCounter);
    }

    [Fact]
    public void LeaderboardShowsTheLeaguesWithMyRowAndOpensALeaguesRewards()
    {
        StartInGarage();
        for (int i = 0; i < 12; i++)
            GameFunctionsServer.Handle("https://game-functions.example/completeTournamentTrack?playerId=rival&winFlag=1&carId=1&carStars=1.5&playerName=Rival&opponentCarStars=1", null);
        OpenTournament();
        Assert.True(Host.Player.Click("leaderboard"));
        Engine.Run(1f);
        Assert.Contains("username: Rival", Screen);
        Host.Player.Click("back");
        // One win for the player gives the 10 league points and second place checked below.
        FirebaseController.CompleteTournamentGame(true, 1, 1f, 1f, r => { });
        Host.Player.Click("leaderboard");
        Engine.Run(1f);
        Assert.Contains("myLeaguePoints: 10", Screen);
        Assert.Contains("username: " + P.PlayerName, Screen);
        Assert.Contains("place: 2", Screen);

        Assert.True(Host.Player.Click("LeagueTitle1"));
        Assert.Contains("League1RewardValue1: 1000", Screen);
        // A second click on the title collapses the reward list again.
        Assert.True(Host.Player.Click("LeagueTitle1"));
        Assert.DoesNotContain("League1RewardValue1: 1000", Screen);
        Assert.True(Host.Player.Click("back"));
        Assert.DoesNotContain("myLeaguePoints: 10", Screen);
    }
}
