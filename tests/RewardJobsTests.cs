using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Host.Player;

public class RewardJobsTests : GameTest
{
    static DataBase.PlayerData Me => ProfileData.Instance.PlayerData;

    static void Press(params string[] buttons)
    {
        foreach (var b in buttons) { Assert.True(Click(b), b); Wait(0.5f); }
    }

    [Fact]
    public void ChestIsBoughtForItsPriceAndItsCardsAreTakenFirstFreeThenForTheirPrice()
    {
        StartInGarage();
        var chest = GameData.Instance.GameDataBase.GetChestByType(ChestType.General);
        Press("OpenChest", "PremiumChest", "BuyPremiumChest");
        Assert.Contains("[CloseNotEnoughMoney]", Screen());
        Press("CloseNotEnoughMoney", "CloseChests", "OpenChest", "ClassicChest");
        int gold = Me.PlayerGold;
        Me.AddMoney(chest.Price.PriceCount, MoneyType.InGame);
        Press("BuyClassicChest");
        Wait(4f);
        var card = chest.TakenRewards[ChestModelController.cardsIndexes[1]];
        int silver = Me.PlayerSilver, parts = Me.GetDetailByCar(6);
        Press("Card1");
        Wait(1.5f);
        Assert.Contains("CardPriceText0: " + chest.CardsPrices[0].PriceCount, Screen());
        Press("Card0", "yes");
        var second = chest.TakenRewards[ChestModelController.cardsIndexes[0]];
        int Sum(GiftType type, int sub) => new[] { card, second }.Where(r => r.Type == type && r.SubIndex == sub).Sum(r => r.Value);
        Assert.Equal(silver + Sum(GiftType.Money, 0), Me.PlayerSilver);
        Assert.Equal(gold + Sum(GiftType.Money, 1) - chest.CardsPrices[0].PriceCount, Me.PlayerGold);
        Assert.Equal(parts + Sum(GiftType.Detail, 6), Me.GetDetailByCar(6));
    }

    [Fact]
    public void ChestCardsAreRolledByWeight()
    {
        StartInGarage();
        var db = GameData.Instance.GameDataBase;
        var chest = db.GetChestByType(ChestType.General);
        var counts = chest.Rewards.ToDictionary(r => r, r => 0);
        for (int i = 0; i < 1000; i++)
        {
            db.GenerateChest(chest, 3);
            foreach (var r in chest.TakenRewards) counts[r]++;
        }
        float total = chest.Rewards.Sum(r => r.Weight);
        foreach (var r in chest.Rewards) Assert.InRange(counts[r] / 3000f, r.Weight / total - 0.04f, r.Weight / total + 0.04f);
    }

    [Fact]
    public void DailyGiftIsTakenDoubleAfterAnAdAndTheNextDaysGiftOpensByItselfAfterTheDaySwitch()
    {
        StartInGarage();
        var daily = GameData.Instance.GameDataBase.DailyRewards;
        Press("Daily");
        Assert.Contains($"Day(Clone): Day 1: {daily[0].Value} {daily[0].GetTranslation()} {Localizator.Get("daily_pickup")}", Screen());
        Assert.Contains($"Day(Clone): Day 3: {Localizator.Get("fuel_full_tank")}", Screen());
        int silver = Me.PlayerSilver, gold = Me.PlayerGold;
        Press("TakeDouble", "Daily");
        Assert.Equal(silver + 2 * daily[0].Value, Me.PlayerSilver);
        Assert.False(Click("Take"));
        Press("Back");

        Me.PlayerNextUnixTime = NetworkTime.NowCached - 1;
        Loader.Instance.LoadGarage();
        Until(() => Screen().Contains($"Day(Clone): Day 2: {daily[1].Value} {daily[1].GetTranslation()} {Localizator.Get("daily_pickup")}"));
        Press("Take");
        Assert.Equal(gold + daily[1].Value, Me.PlayerGold);
        Assert.Equal(2, Me.PlayerDayCounter);
    }

    [Fact]
    public void RaceSpendsFuelWhichComesBackWithTheTimerAndWithNoneLeftTheFuelPanelOpens()
    {
        StartInGarage();
        var fuel = GameData.Instance.GameDataBase.FuelData;
        Press("Go", "Single", "Drift", "Track1");
        Assert.Equal(fuel.MaxCount - 1, Me.FuelCount);
        Loader.Instance.LoadGarage();
        Until(() => Screen().Contains("[Take]"));
        Press("Back", "Fuel");
        Wait(1f);
        Assert.Contains(Screen(), l => l.StartsWith("FuelTimer: " + Localizator.Get("fuel_next_fuel_after") + " 00:09:5"));
        Me.LastFuelRestore -= TimeSpan.FromSeconds(fuel.SecondsToRestore1).Ticks;
        Wait(1f);
        Assert.Contains($"FuelPanelCount: {fuel.MaxCount}/{fuel.MaxCount}", Screen());

        Press("CloseFuel");
        Assert.True(Me.SpendFuel(fuel.MaxCount));
        Press("Go", "Single", "Drift");
        Assert.Contains("FuelPanelCount: 0/" + fuel.MaxCount, Screen());
        Assert.Equal(Loader.GARAGE_SCENE, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void GoldForAnAdIsGivenAfterTheAdThenWaitsForTheIntervalAtMostFiveADay()
    {
        StartInGarage();
        var db = GameData.Instance.GameDataBase;
        int silver = Me.PlayerSilver, gold = Me.PlayerGold;
        for (int i = 0; i < 5; i++)
        {
            Press("FreeGold");
            Assert.Contains("RewardValue: " + db.VideoRewards[i % db.VideoRewards.Count].Value, Screen());
            Press("yes");
            Assert.False(Click("FreeGold"));
            if (i < 4) Assert.Contains(Screen(), l => l.StartsWith("FreeGoldTimer: 00:09:5"));
            PlayerPrefs.SetString("lastFreeRewardTime", (NetworkTime.NowCached - db.AdvRewardInterval - 1).ToString());
            Wait(1f);
        }
        Assert.False(Click("FreeGold"));
        long left = 86400 - NetworkTime.NowCached % 86400;
        Assert.Contains(Screen(), l => l.StartsWith($"FreeGoldTimer: {left / 3600:00}:{left / 60 % 60:00}"));
        Assert.Equal(silver + 2 * db.VideoRewards[0].Value + db.VideoRewards[2].Value, Me.PlayerSilver);
        Assert.Equal(gold + 2 * db.VideoRewards[1].Value, Me.PlayerGold);
    }

    [Fact]
    public void GarageSchedulesFuelDailyAndComebackNotificationsOutOfTheNight()
    {
        StartInGarage();
        Press("Daily", "Take", "Go", "Single", "Drift", "Track1");
        var sent = Assets.SimpleAndroidNotifications.NotificationManager.Scheduled.ToDictionary(n => n.Message, n => n.Delay);
        Assert.Equal(new[] { "notification_full_fuel_tank", "notification_daily_bonus_is_ready", "notification_first_comeback", "notification_second_comeback" }
            .Select(Localizator.Get), sent.Keys);
        Assert.Equal(3, sent[Localizator.Get("notification_first_comeback")].TotalDays, 5);
        Assert.Equal(7, sent[Localizator.Get("notification_second_comeback")].TotalDays, 5);
        var fuel = sent[Localizator.Get("notification_full_fuel_tank")];
        var daily = sent[Localizator.Get("notification_daily_bonus_is_ready")];
        Assert.True(fuel.TotalSeconds >= GameData.Instance.GameDataBase.FuelData.SecondsToRestore1 + 9);
        Assert.True(daily.TotalSeconds >= Me.PlayerNextUnixTime - NetworkTime.NowCached - 1);
        foreach (var at in new[] { fuel, daily }.Select(d => (DateTime.Now + d).TimeOfDay))
            Assert.InRange(at, TimeSpan.FromHours(9) - TimeSpan.FromSeconds(2), TimeSpan.FromHours(21) + TimeSpan.FromSeconds(2));
    }

    [Fact]
    public void ServerGiftShowsOnceGivesItsRewardsOnceAndIsRemoved()
    {
        StartInGarage();
        var node = Firebase.Database.FirebaseDatabase.DefaultInstance.RootReference.Child("usersDynamicData").Child(FirebaseController.PlayerID);
        node.SetRawJsonValueAsync("{\"id\":5,\"Rewards\":[{\"Value\":1000},{\"SubIndex\":1,\"Value\":7}]}");
        int silver = Me.PlayerSilver, gold = Me.PlayerGold;
        for (int launch = 0; launch < 2; launch++)
        {
            Engine.Reset();
            StartInGarage();
            Assert.Equal(launch == 0, Screen().Contains("ServerGiftValue1: 7"));
            Assert.Equal(silver + 1000, Me.PlayerSilver);
            Assert.Equal(gold + 7, Me.PlayerGold);
            Assert.Null(node.GetValueAsync().Result.GetRawJsonValue());
            node.SetRawJsonValueAsync("{\"id\":5,\"Rewards\":[{\"Value\":1000},{\"SubIndex\":1,\"Value\":7}]}");
        }
    }

    // As the finish of a won bet or campaign race does.
    static void RateAfterAWin() =>
        UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UI/Panel[Assessment]")).transform.SetParent(UnityEngine.Object.FindObjectOfType<Canvas>().transform, false);

    [Fact]
    public void RateUsFiveStarsOpensTheStoreAndDoesNotComeBackWhileNoPutsItOff()
    {
        StartInGarage();
        RateAfterAWin();
        Wait(0.5f);
        Assert.Contains("RateHeader: " + Localizator.Get("rate_funthisgame"), Screen());
        Press("No");
        Assert.DoesNotContain("[Yes]", Screen());
        Assert.Equal((0, 10), (PlayerPrefs.GetInt("Rated"), PlayerPrefs.GetInt("Delay")));

        RateAfterAWin();
        Press("Yes", "Star4");
        Assert.Contains("RateHeader: " + Localizator.Get("rate_ratethisgame"), Screen());
        Press("Star5", "Rate");
        Assert.Equal("https://play.google.com/store/apps/details?id=com.example.racinggame", Application.LastOpenedUrl);
        Assert.Equal((1, 0), (PlayerPrefs.GetInt("Rated"), PlayerPrefs.GetInt("Delay")));
        RateAfterAWin();
        Wait(0.5f);
        Assert.DoesNotContain("[Yes]", Screen());
    }

    [Fact]
    public void ExperiencePastTheLevelsNeedRaisesTheLevelGivesItsRewardsAndShowsThem()
    {
        StartInGarage();
        var level = GameData.Instance.GameDataBase.Levels[1];
        int silver = Me.PlayerSilver, gold = Me.PlayerGold;
        Press("Go", "Single", "Drift", "Track1");
        Until(() => RaceCanvasManager.FindObjectOfType<RaceCanvasManager>() != null);
        Me.AddExp(level.ExpToLevel + 30);
        RaceCanvasManager.CheckLevelReward();
        Wait(0.5f);
        Assert.Equal((1, 30), (Me.PlayerLevel, Me.PlayerExp));
        Assert.Equal(silver + level.Reward[0].Value, Me.PlayerSilver);
        Assert.Equal(gold + level.Reward[1].Value, Me.PlayerGold);
        Assert.Equal(GameData.Instance.GameDataBase.FuelData.MaxCount, Me.FuelCount);
        Assert.Contains("levelNumberField: 2", Screen());
        Assert.Contains("silverValue: " + level.Reward[0].Value, Screen());
        Assert.Contains("fuelValue: " + Localizator.Get("fuel_full_tank"), Screen());
    }
}
