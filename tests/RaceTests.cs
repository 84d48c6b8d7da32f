/*
 * Plays whole races from the garage with typed lines. It checks payouts, saved bests, track
 * purchases, bets against a ghost, the time-race loading screen and the leaderboard. Each test
 * chooses its mode and menu and then calls Race on a track button. Money asserts are written as
 * sums of the starting 5000 silver, the race money shown in moneyField and, for the won races, a
 * further 4000.
 */
using System.Linq;
using UnityEngine.SceneManagement;
using Xunit;

public class RaceTests : GameTest
{
    // Two laps of the track's checkpoints, drifting at that speed for that long first.
    static void Race(string track, int speed, int seconds)
    {
        Play("click " + track);
        // Waits until the track scene has replaced the garage and the player's car exists.
        Until(() => SceneManager.GetActiveScene().name != Loader.GARAGE_SCENE && Host.Player.Car() != null);
        // Six seconds pass for the start, then a drift at the given speed, then three seconds
        // driving at 50 without drifting.
        Play("wait 6", $"drive {speed} 1", $"wait {seconds}", "drive 50 0", "wait 3");
        // Nine checkpoints run Checkpoint0 to Checkpoint3 in turn and end on Checkpoint0.
        for (int i = 0; i < 9; i++) Play("checkpoint Checkpoint" + i % 4);
        Play("wait 3");
    }

    [Fact]
    public void DriftRaceWonPaysEveryOpponentBeatenAndKeepsTheBest()
    {
        StartInGarage();
        DailyDue();
        var player = ProfileData.Instance.PlayerData;
        Play("click Go", "click Single", "click Drift");
        Race("Track1", 600, 30);

        Assert.Equal(5000 + 6750 + 4000, player.PlayerSilver);
        Assert.Equal(1, player.PlayerLevel);
        Assert.Equal(18600, player.BestResults["car_1"].bestDrift);
        var screen = Host.Player.Screen();
        Assert.Contains("totalScoreField: 18600", screen);
        Assert.Contains("moneyField: 6750", screen);
        // the race's bank sells premium for gold, and the finish pays its premium reward at once
        player.PlayerGold = 30;
        // Premium8 takes all 30 gold. The finished race's money rises from 6750 to 10125, which is
        // 1.5 times as much, as the next silver check shows.
        Play("click premium", "click Premium8", "click BuyPremium", "click yes");
        Assert.True(PremiumController.IsActive && player.PlayerGold == 0);
        Assert.Equal(5000 + 10125 + 4000, player.PlayerSilver);
        Play("click Garage");
        Until(() => SceneManager.GetActiveScene().name == Loader.GARAGE_SCENE);

        // Buy1 on the drift map buys track 1's next level for 5000 silver with no confirm step.
        Play("wait 1", "click Back", "click Go", "click Single", "click Drift", "click Buy1");
        Assert.Equal(1, player.getTrackLevel(1));
        Assert.Equal(5000 + 10125 + 4000 - 5000, player.PlayerSilver);
    }

    [Fact]
    public void TrackLevelPricedInACarsDetailsTakesThatCarsDetails()
    {
        StartInGarage();
        // Track 1's level-1 upgrade is repriced at 3 details of car 34, and the player is given
        // exactly 3.
        var price = GameData.Instance.GameDataBase.GetTraceById(1).Upgrades[1].Price;
        price.MoneyType = MoneyType.Detail;
        price.MoneySubIndex = 34;
        price.PriceCount = 3;
        P.AddCarDetails(34, 3);
        P.OpenTrackUpgrade(1, 0); // first place on it
        Play("click Go", "click Single", "click Drift", "click Buy1", "click yes");
        // Level 1 is reached, all 3 details are spent, and silver stays at 5000.
        Assert.Equal((1, 0, 5000), (P.getTrackLevel(1), P.GetDetailByCar(34), P.PlayerSilver));
    }

    [Fact]
    public void BetAgainstAnotherPlayersGhostIsPaidAndAWinPaysTwiceTheBet()
    {
        StartInGarage();
        DailyDue();
        var player = ProfileData.Instance.PlayerData;
        player.PlayerLevel = MapSelectionUI.multiplayerLevelLock;
        Play("click Go", "click Multiplayer", "click BetDrift", "click Track1", "wait 1");
        // No ghost has been saved yet, so the bet search finds no opponent.
        Assert.Contains("messageText: " + Localizator.Get("opponent_not_found"), Host.Player.Screen());

        Play("click closeButton", "click Single", "click Drift");
        Race("Track1", 100, 10);
        // This single race's total score is the one the other account later races against.
        int ghost = ScoreCounter.Instance.GetTotalScore();
        Play("click Garage");
        Until(() => SceneManager.GetActiveScene().name == Loader.GARAGE_SCENE);
        // Switching accounts makes the saved record belong to another player.
        FirebaseController.AuthToken("another-player");
        Until(() => FirebaseController.PlayerID == "another-player");
        Play("wait 1", "click Back", "click Go", "click Multiplayer", "click BetDrift", "click Track1", "wait 1");
        Assert.Contains("betValue: " + BetView.ChosenBet, Host.Player.Screen());
        int silver = player.PlayerSilver, bet = BetView.ChosenBet;
        Race("goBet", 150, 10);

        Assert.Contains("TextOpponentScore: " + string.Format(Localizator.Get("ingame_totalscore_numb"), ghost), Host.Player.Screen());
        Assert.Contains("raceResultEnemy: " + ghost, Host.Player.Screen());
        Assert.Contains("moneyReward: " + bet * 2, Host.Player.Screen());
        // The result shows twice the bet while silver rises by one bet, because the stake was
        // taken when the race started.
        Assert.Equal(silver + bet, player.PlayerSilver);
        Assert.DoesNotContain("[Restart]", Host.Player.Screen());
        Play("click lookForNewOpponent");
        Until(() => SceneManager.GetActiveScene().name == Loader.GARAGE_SCENE && Host.Player.Screen().Any(l => l.StartsWith("betValue: ")));

        // with less silver than the usual lowest bet, the bet is all the player has
        player.PlayerSilver = 120;
        Play("click Back", "click Go", "click Multiplayer", "click BetDrift", "click Track1", "wait 1");
        Assert.Contains("betValue: 120", Host.Player.Screen());
        // Betting all 120 leaves 0.
        Play("click goBet");
        Assert.Equal(0, player.PlayerSilver);
    }

    [Fact]
    public void LockedTrackIsBoughtOnConfirmAndATimeRaceStartsThroughTheLoadingScreenForOneFuelAndPaysTheOpponentsBeaten()
    {
        StartInGarage();
        var player = ProfileData.Instance.PlayerData;
        // Buy11 costs more than the 5000 silver, so the not-enough panel shows and track 11 is not
        // added.
        Play("click Go", "click Single", "click Time", "click Buy11");
        Assert.Contains("[openBank]", Host.Player.Screen());
        Assert.DoesNotContain(11, player.purchasedTraces);
        // Track 2 costs 2000, leaving 3000.
        Play("click Buy2", "click yes");
        Assert.Equal(3000, player.PlayerSilver);
        Assert.Contains(2, player.purchasedTraces);

        Play("click Track2");
        // The time race goes through the loading scene, and by then one fuel is taken, 10 to 9.
        Assert.Equal(Loader.LOADING_SCENE, SceneManager.GetActiveScene().name);
        var screen = Host.Player.Screen();
        Assert.Contains("GameMode: " + Localizator.Get("gamemode_time"), screen);
        Assert.Contains("TrackDir: " + Localizator.Get("loading_reverse"), screen);
        Assert.Contains(screen, l => l.StartsWith("Tip: "));
        Assert.Equal(9, player.FuelCount);
        Until(() => SceneManager.GetActiveScene().name == Loader.TRACK1_SCENE);
        Until(() => Host.Player.Car() != null);
        Play("wait 6");
        for (int i = 0; i < 9; i++) Play("checkpoint Checkpoint" + i % 4);
        Play("wait 3");
        screen = Host.Player.Screen();
        Assert.Contains("totalScoreField: 14432", screen);
        Assert.Contains("moneyField: 8101", screen);
        // The sum is 3000 left after the track, 8101 race money, and 4000 more.
        Assert.Equal(3000 + 8101 + 4000, player.PlayerSilver);
        // The shown total time equals the time Regulation reports, in milliseconds.
        Assert.Equal(Regulation.Instance.GetTime().totalMSeconds(), UITimeCounter.Instance.TotalTimes.totalMSeconds());
    }

    [Fact]
    public void LeaderboardShowsTheTopRowsAndMyPlaceByModeAndTrack()
    {
        StartInGarage();
        DailyDue();
        var board = Firebase.Database.FirebaseDatabase.DefaultInstance.RootReference.Child("leaderboard");
        for (int i = 1; i <= 4; i++)
            board.Child("p" + i).Child("_0_1").SetRawJsonValueAsync($"{{\"Username\":\"P{i}\",\"Score\":{(i < 4 ? 1400 + i * 200 : 500)},\"CarId\":1,\"CarRating\":1}}");
        Play("click Go", "click Single", "click Drift");
        Race("Track1", 100, 10);
        int mine = ScoreCounter.Instance.GetTotalScore();
        // The slow drift scores between the three high rows and P4, so it takes fourth place.
        Assert.InRange(mine, 1001, 1499);
        // Pay is the score as a share of 1500, times 150 and 0.5, rounded up. A score of 1200
        // gives 60. No 4000 is added for this race.
        Assert.Equal(5000 + (int)System.Math.Ceiling(mine / 1500f * 150 * 0.5f), ProfileData.Instance.PlayerData.PlayerSilver);
        Play("click Garage");
        Until(() => SceneManager.GetActiveScene().name == Loader.GARAGE_SCENE);

        Play("wait 1", "click Back", "click Leaderboard", "wait 1");
        Assert.Contains("score: " + mine, Host.Player.Screen());
        Play("click TrackBoard1", "wait 1");
        var row = UnityEngine.Object.FindObjectsOfType(typeof(LeaderboardTableRow)).Cast<LeaderboardTableRow>()
            .Single(r => r.GetComponentsInChildren<UnityEngine.UI.Text>().Any(t => t.name == "place" && t.text == "4"));
        Assert.Contains(row.GetComponentsInChildren<UnityEngine.UI.Text>(), t => t.name == "score" && t.text == mine.ToString());
        Assert.Contains("score: 2000", Host.Player.Screen());
        Play("click TimeBoard", "wait 1");
        // The 2000 row belongs to the drift board, so it is absent from the time board.
        Assert.DoesNotContain("score: 2000", Host.Player.Screen());
    }
}
