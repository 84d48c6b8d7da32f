/*
 * Drives the garage's reward flows through the running game: chest purchase and card picks,
 * weighted card rolls, daily gifts, fuel, ad rewards, scheduled notifications, server gifts, the
 * rate prompt and level-ups. Each test starts in the garage, presses UI buttons by name, and
 * checks screen lines of the form "Name: text" along with balances such as PlayerSilver and
 * PlayerGold. Expected values are read from the game database, so the checks follow the data
 * rather than fixed numbers. Waits for timers are avoided by backdating stored times such as
 * lastFreeRewardTime and LastFuelRestore, then letting the UI refresh.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Host.Player;

public class RewardJobsTests : GameTest
{
    /// <summary>
    /// Expression-bodied, so it is re-read on each use and always reflects the instance the game
    /// currently holds.
    /// </summary>
    static GameDataBase Db => GameData.Instance.GameDataBase;

    [Fact]
    public void ChestsBoughtOrOwnedOpenAndTheirCardsAreTakenFirstFreeThenForTheirPrice()
    {
        StartInGarage();
        DailyDue();
        var chest = Db.GetChestByType(ChestType.General);
        int silver = P.PlayerSilver, gold = P.PlayerGold;
        // The premium chest is expected to hit the not-enough-money dialog, which is closed before
        // the classic chest is bought. Only the classic price is therefore subtracted in the
        // silver check below.
        Press("OpenChest", "PremiumChest", "BuyPremiumChest", "CloseNotEnough", "CloseChests", "OpenChest", "ClassicChest", "BuyClassicChest");
        Wait(4f);
        Press("Card1");
        Wait(1.5f);
        // After the free pick, each remaining card is expected to show the first entry of
        // CardsPrices as its price.
        Assert.Contains("CardPriceText0: " + chest.CardsPrices[0].PriceCount, Screen);
        Press("Card0", "yes");
        // Maps the two picked slots (Card1, then Card0) through cardsIndexes to the rolled rewards
        // and keeps only money. The checks below count SubIndex 0 as silver and SubIndex 1 as
        // gold.
        var cards = new[] { 1, 0 }.Select(i => chest.TakenRewards[ChestModelController.cardsIndexes[i]]).Where(r => r.Type == GiftType.Money);
        // For example, with a start of 5000, a price of 1000 and one silver card of 300, silver
        // must be 4300.
        Assert.Equal(silver - chest.Price.PriceCount + cards.Where(r => r.SubIndex == 0).Sum(r => r.Value), P.PlayerSilver);
        Assert.Equal(gold + cards.Where(r => r.SubIndex == 1).Sum(r => r.Value) - chest.CardsPrices[0].PriceCount, P.PlayerGold);
        // Silver is set to exactly one chest price, so after the next purchase it is zero plus
        // whatever the free card adds.
        P.PlayerSilver = chest.Price.PriceCount;
        Press("OpenMoreClassic");
        Wait(4f);
        Press("Card2");
        Wait(1.5f);
        var card = chest.TakenRewards[ChestModelController.cardsIndexes[2]];
        // A newly opened chest starts again at the first card price.
        Assert.Contains("CardPriceText0: " + chest.CardsPrices[0].PriceCount, Screen);
        // Only the free card was taken, so silver equals that card's value if it is silver money,
        // and zero otherwise.
        Assert.Equal(card.Type == GiftType.Money && card.SubIndex == 0 ? card.Value : 0, P.PlayerSilver);

        P.AddChests(ChestType.Premium, 1);
        Loader.Instance.LoadGarage();
        // With the daily gift still due, its Take button shows first. After Back closes it, the
        // owned premium chest must open by itself and its count must drop to zero.
        Until(() => Screen.Contains("[Take]"));
        Press("Back");
        Until(() => Screen.Contains("[Card0]") && P.GetChestsNumber(ChestType.Premium) == 0);
    }

    [Fact]
    public void ChestCardsAreRolledByWeight()
    {
        StartInGarage();
        var chest = Db.GetChestByType(ChestType.General);
        // Counts are keyed by reward object, so each entry of TakenRewards must be one of the
        // instances in Rewards; a copy would have no key.
        var counts = chest.Rewards.ToDictionary(r => r, r => 0);
        for (int i = 0; i < 1000; i++)
        {
            // 1000 chests of 3 cards give 3000 draws, the denominator used below.
            Db.GenerateChest(chest, 3);
            foreach (var r in chest.TakenRewards) counts[r]++;
        }
        float total = chest.Rewards.Sum(r => r.Weight);
        // Each reward's share of draws must lie within 0.04 of its weight share. For example,
        // weight 2 of a total of 10 expects 600 of 3000 draws, so any count from 480 to 720
        // passes.
        foreach (var r in chest.Rewards) Assert.InRange(counts[r] / 3000f - r.Weight / total, -0.04f, 0.04f);
    }

    [Fact]
    public void DailyGiftIsTakenDoubleAfterAnAdAndTheNextOpensByItselfAfterTheDaySwitch()
    {
        StartInGarage();
        DailyDue();
        var daily = Db.DailyRewards;
        // Builds the exact screen line for day i's card; the shown day numbers count from 1.
        string Day(int i) => $"Day(Clone): Day {i + 1}: {daily[i].Value} {daily[i].GetTranslation()} {Localizator.Get("daily_pickup")}";
        Press("Daily");
        Assert.Contains(Day(0), Screen);
        // The third day is expected to show a full fuel tank instead of an amount.
        Assert.Contains("Day(Clone): Day 3: " + Localizator.Get("fuel_full_tank"), Screen);
        int silver = P.PlayerSilver, gold = P.PlayerGold;
        // After the doubled take, reopening the panel must offer no Take button.
        Press("TakeDouble", "Daily");
        Assert.Equal(silver + 2 * daily[0].Value, P.PlayerSilver);
        Assert.False(Click("Take"));

        // Making the next gift due and reloading the garage must open the panel on day 2 without
        // pressing Daily.
        DailyDue();
        Loader.Instance.LoadGarage();
        Until(() => Screen.Contains(Day(1)));
        Press("Take");
        Assert.Equal(gold + daily[1].Value, P.PlayerGold);
    }

    [Fact]
    public void RaceSpendsFuelWhichComesBackWithTheTimerAndWithNoneLeftTheFuelPanelOpens()
    {
        StartInGarage();
        DailyDue();
        var fuel = Db.FuelData;
        // One single drift race on Track1 spends one fuel.
        Press("Go", "Single", "Drift", "Track1");
        Loader.Instance.LoadGarage();
        // The due daily gift shows first and has to be closed before the fuel panel can be
        // reached.
        Until(() => Screen.Contains("[Take]"));
        Press("Back", "Fuel");
        Assert.Contains($"FuelPanelCount: {fuel.MaxCount - 1}/{fuel.MaxCount}", Screen);
        // The prefix matches any countdown from 00:09:59 down to 00:09:50, which leaves room for
        // the time the steps take.
        Assert.Contains(Screen, l => l.StartsWith("FuelTimer: " + Localizator.Get("fuel_next_fuel_after") + " 00:09:5"));
        // Backdating the last restore by one interval lets the timer's next tick refill the spent
        // fuel.
        P.LastFuelRestore -= TimeSpan.FromSeconds(fuel.SecondsToRestore1).Ticks;
        Wait(1f);
        Assert.Contains($"FuelPanelCount: {fuel.MaxCount}/{fuel.MaxCount}", Screen);

        Press("CloseFuel");
        // With all fuel spent, starting a single drift must open the fuel panel at zero.
        P.SpendFuel(fuel.MaxCount);
        Press("Go", "Single", "Drift");
        Assert.Contains("FuelPanelCount: 0/" + fuel.MaxCount, Screen);
    }

    [Fact]
    public void GoldForAnAdIsGivenAfterTheAdThenWaitsForTheIntervalAtMostFiveADay()
    {
        StartInGarage();
        int gold = P.PlayerGold;
        // Rewards cycle through the first three VideoRewards by i % 3; for example, the fifth ad
        // (i = 4) uses VideoRewards[1].
        for (int i = 0; i < 5; i++)
        {
            Press("FreeGold");
            Assert.Contains("RewardValue: " + Db.VideoRewards[i % 3].Value, Screen);
            Press("yes");
            Assert.False(Click("FreeGold"));
            // The first four ads leave an interval cooldown; the fifth reaches the daily limit, so
            // its timer counts to the day's end instead.
            if (i < 4) Assert.Contains(Screen, l => l.StartsWith("FreeGoldTimer: 00:09:5"));
            // Backdating one second past AdvRewardInterval ends the cooldown without waiting for
            // it.
            PlayerPrefs.SetString("lastFreeRewardTime", (NetworkTime.NowCached - Db.AdvRewardInterval - 1).ToString());
            Wait(1f);
        }
        Assert.False(Click("FreeGold"));
        // Seconds left until the next 86400-second boundary of NetworkTime.NowCached. For example,
        // 86000 seconds into the day leaves 400.
        long left = 86400 - NetworkTime.NowCached % 86400;
        // Parses H:M:S after the 15-character prefix "FreeGoldTimer: ".
        var shown = Screen.Single(l => l.StartsWith("FreeGoldTimer: ")).Substring(15).Split(':').Select(int.Parse).ToArray();
        Assert.InRange(shown[0] * 3600 + shown[1] * 60 + shown[2] - left, 0, 2);
        // Gold is expected only from the two ads that used index 1 (i = 1 and i = 4).
        Assert.Equal(gold + 2 * Db.VideoRewards[1].Value, P.PlayerGold);
    }

    // With the tournament open, each reward for an ad can be doubled by another ad.
    [Fact]
    public void RewardForAnAdIsDoubledInTheTournamentEachTime()
    {
        StartInGarage();
        // Sets the level to exactly the tournament's unlock level.
        P.PlayerLevel = MapSelectionUI.leagueLevelLock;
        Click("Back");
        Press("Go", "Tournament");
        Wait(2f);
        int silver = P.PlayerSilver, gold = P.PlayerGold;
        for (int i = 0; i < 2; i++)
        {
            // DoubleReward plays a second ad, so the panel must show twice the value.
            Press("FreeGold", "DoubleReward");
            Wait(0.5f);
            Assert.Contains("RewardValue: " + 2 * Db.VideoRewards[i].Value, Screen);
            Press("yes");
            PlayerPrefs.SetString("lastFreeRewardTime", (NetworkTime.NowCached - Db.AdvRewardInterval - 1).ToString());
            Wait(1f);
        }
        // The first doubled reward is checked against silver and the second against gold.
        Assert.Equal((silver + 2 * Db.VideoRewards[0].Value, gold + 2 * Db.VideoRewards[1].Value), (P.PlayerSilver, P.PlayerGold));
    }

    [Fact]
    public void GarageSchedulesFuelDailyAndComebackNotificationsOutOfTheNight()
    {
        StartInGarage();
        DailyDue();
        Press("Daily", "Take", "Go", "Single", "Drift", "Track1");
        var sent = Assets.SimpleAndroidNotifications.NotificationManager.Scheduled.Select(n => n.Delay).ToArray();
        // Four notifications are expected: fuel, daily, and two comeback reminders.
        Assert.Equal(4, sent.Length);
        Assert.True(sent[0].TotalSeconds > Db.FuelData.SecondsToRestore1 && sent[1].TotalSeconds >= P.PlayerNextUnixTime - NetworkTime.NowCached - 1);
        // Rounding to five decimals absorbs floating error, so the comeback reminders must fall at
        // exactly 3 and 7 days.
        Assert.Equal(new[] { 3.0, 7.0 }, sent.Skip(2).Select(d => Math.Round(d.TotalDays, 5)));
        // The fuel and daily notices must land between 9:00 and 21:00 local time, with a tolerance
        // of a thousandth of an hour.
        foreach (var at in sent.Take(2).Select(d => (DateTime.Now + d).TimeOfDay))
            Assert.InRange(at.TotalHours, 8.999, 21.001);
    }

    [Fact]
    public void ServerGiftShowsOnceGivesItsRewardsOnceAndIsRemoved()
    {
        StartInGarage();
        var node = Firebase.Database.FirebaseDatabase.DefaultInstance.RootReference.Child("usersDynamicData").Child(FirebaseController.PlayerID);
        int gold = P.PlayerGold;
        for (int launch = 0; launch < 2; launch++)
        {
            // The gift holds two rewards: 1000 with the default SubIndex, and 7 with SubIndex 1,
            // which the gold check counts.
            node.SetRawJsonValueAsync("{\"id\":5,\"Rewards\":[{\"Value\":1000},{\"SubIndex\":1,\"Value\":7}]}");
            // Reset followed by a start acts as a fresh launch that reads the gift.
            Engine.Reset();
            StartInGarage();
            // The gift shows only on the first launch, and gold rises by 7 only once, even though
            // the same gift is written again before the second launch.
            Assert.Equal((launch == 0, gold + 7), (Screen.Contains("ServerGiftValue1: 7"), P.PlayerGold));
            // The gift node must be empty after each launch.
            Assert.Null(node.GetValueAsync().Result.GetRawJsonValue());
        }
    }

    // As the finish of a won bet or campaign race does.
    static void RateAfterAWin()
    {
        // Passing false to SetParent keeps the panel's local layout under the scene's Canvas.
        UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UI/Panel[Assessment]")).transform.SetParent(UnityEngine.Object.FindObjectOfType<Canvas>().transform, false);
        Wait(0.5f);
    }

    [Fact]
    public void RateUsFiveStarsOpensTheStoreAndDoesNotComeBackWhileNoPutsItOff()
    {
        StartInGarage();
        RateAfterAWin();
        Assert.Contains("RateHeader: " + Localizator.Get("rate_funthisgame"), Screen);
        Press("No");
        // Declining leaves Rated at 0 and stores a Delay of 10.
        Assert.Equal((0, 10), (PlayerPrefs.GetInt("Rated"), PlayerPrefs.GetInt("Delay")));
        RateAfterAWin();
        Press("Yes", "Star4", "Star5", "Rate");
        Assert.Equal("https://play.google.com/store/apps/details?id=com.example.racinggame", Application.LastOpenedUrl);
        RateAfterAWin();
        // After a five-star rating, the panel must no longer offer Yes.
        Assert.DoesNotContain("[Yes]", Screen);
    }

    [Fact]
    public void ExperiencePastTheLevelsNeedRaisesTheLevelGivesItsRewardsAndShowsThem()
    {
        StartInGarage();
        var level = Db.Levels[1];
        int silver = P.PlayerSilver;
        Press("Go", "Single", "Drift", "Track1");
        Until(() => UnityEngine.Object.FindObjectOfType<RaceCanvasManager>() != null);
        // Levels[1].ExpToLevel moves the player from level 0 to 1, and the extra 30 carries over
        // as experience.
        P.AddExp(level.ExpToLevel + 30);
        // The level check is called directly instead of finishing the race.
        RaceCanvasManager.CheckLevelReward();
        Wait(0.5f);
        Assert.Equal((1, 30), (P.PlayerLevel, P.PlayerExp));
        Assert.Equal(silver + level.Reward[0].Value, P.PlayerSilver);
        // Shown level numbers count from 1, so stored level 1 appears as 2.
        Assert.Contains("NewLevel: 2", Screen);
        Assert.Contains("SilverRewardValue: " + level.Reward[0].Value, Screen);
        Press("CloseLevelReward");
        // Puts the player one experience point short of the last level, so finishing the race
        // crosses it.
        P.PlayerLevel = Db.Levels.Count - 2;
        P.PlayerExp = Db.Levels[P.PlayerLevel + 1].ExpToLevel - 1;
        silver = P.PlayerSilver;
        Play("wait 6", "drive 80 1", "wait 3");
        // Nine checkpoints cycle through Checkpoint0 to Checkpoint3 to complete the race.
        for (int i = 0; i < 9; i++) Play("checkpoint Checkpoint" + i % 4);
        Wait(5f);
        Assert.Contains("NewLevel: " + Db.Levels.Count, Screen);
        // The money field must show race earnings only, which is the total silver gain minus the
        // reward of the level just reached.
        Assert.Contains("moneyField: " + (P.PlayerSilver - silver - Db.Levels[P.PlayerLevel].Reward[0].Value), Screen);
        Press("CloseLevelReward");
    }
}
