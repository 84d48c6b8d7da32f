/*
 * Calls the player-data money, gift, fuel and daily-bonus methods directly after reaching the
 * garage. It checks balances, the saved profile JSON and the not-enough panel. The fuel and daily
 * tests move time forward by editing stored timestamps or by running the engine with a large frame
 * step.
 */
using System;
using UnityEngine;
using Xunit;

public class MoneyRulesTests : GameTest
{
    [Fact]
    public void MoneyIsAddedSpentAndCheckedByType()
    {
        StartInGarage();
        var p = P;
        int silver = p.PlayerSilver, gold = p.PlayerGold;
        p.AddMoney(500, MoneyType.InGame);
        p.AddMoney(20, MoneyType.Gold);
        Assert.True(p.SpendMoney(200, MoneyType.InGame));
        Assert.True(p.SpendMoney(new Price { MoneyType = MoneyType.Gold, PriceCount = 5 }));
        // Details are kept per car id, so 10 added to car 6 and 4 spent leaves 6.
        p.AddCarDetails(6, 10);
        Assert.True(p.SpendMoney(new Price { MoneyType = MoneyType.Detail, MoneySubIndex = 6, PriceCount = 4 }));
        Assert.Equal(silver + 300, p.PlayerSilver);
        Assert.Equal(gold + 15, p.PlayerGold);
        Assert.Equal(6, p.GetDetailByCar(6));
        // The change is already in PlayerPrefs, with the JSON field matching the live silver.
        Assert.Contains("\"PlayerSilver\":" + p.PlayerSilver, PlayerPrefs.GetString("ProfileDataV2"));

        // A price equal to the balance passes: 6 of 6 details is enough, and 7 is not.
        Assert.True(p.CheckMoney(new Price { MoneyType = MoneyType.Detail, MoneySubIndex = 6, PriceCount = 6 }));
        Assert.False(p.CheckMoney(new Price { MoneyType = MoneyType.Detail, MoneySubIndex = 6, PriceCount = 7 }));
        // With true passed, NotEnoughMoneyUI appears only when the price exceeds the balance.
        // Exact gold passes without it, and one silver too many brings it up.
        Assert.True(GameManager.Instance.CheckMoney(new Price { MoneyType = MoneyType.Gold, PriceCount = p.PlayerGold }, true));
        Assert.Null(UnityEngine.Object.FindObjectOfType<NotEnoughMoneyUI>());
        Assert.False(GameManager.Instance.CheckMoney(new Price { MoneyType = MoneyType.InGame, PriceCount = p.PlayerSilver + 1 }, true));
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<NotEnoughMoneyUI>());
    }

    [Fact]
    public void EachGiftTypeGivesWhatItNames()
    {
        StartInGarage();
        var p = P;
        var db = GameData.Instance.GameDataBase;
        int silver = p.PlayerSilver, gold = p.PlayerGold, exp = p.PlayerExp, chests = p.GetChestsNumber(ChestType.Premium);
        // Four fuel are spent first so that the Fuel gift has something to refill.
        p.SpendFuel(4);
        void Take(GiftType type, int value, int subIndex = 0, int value2 = 0) =>
            new Reward { Type = type, Value = value, SubIndex = subIndex, Value2 = value2 }.TakeReward();

        Take(GiftType.Money, 300);
        // SubIndex 1 selects gold.
        Take(GiftType.Money, 7, 1);
        // A Car gift with Value 0 gives car 34 for good. Value 5 on car 6 rents it for five races.
        Take(GiftType.Car, 0, 34);
        Take(GiftType.Car, 5, 6);
        Take(GiftType.Exp, 50);
        Take(GiftType.Track, 3);
        // For CarUpgrade, Value is the detail, SubIndex the level and Value2 the car id: Turbo
        // level 2 on car 1.
        Take(GiftType.CarUpgrade, (int)TypeDetail.Turbo, 2, 1);
        // Unlockcar takes the car id from SubIndex and is checked by that car's NameId.
        Take(GiftType.Unlockcar, 0, 3);
        // Even with Value 0, fuel is filled to MaxCount.
        Take(GiftType.Fuel, 0);
        Take(GiftType.Premium, 24);
        // The Detail gift gives 4 details, the Value, to car 6, the SubIndex.
        Take(GiftType.Detail, 4, 6);
        // The Chest gift gives 2 chests of the type held in SubIndex.
        Take(GiftType.Chest, 2, (int)ChestType.Premium);
        Take(GiftType.NoAds, 1);

        Assert.Equal(silver + 300, p.PlayerSilver);
        Assert.Equal(gold + 7, p.PlayerGold);
        Assert.Equal(RentType.FULL, p.GetCarById(34).RentType);
        Assert.Equal(RentType.RENT, p.GetCarById(6).RentType);
        Assert.Equal(5, p.GetCarById(6).MaxIndexRent);
        Assert.Equal(exp + 50, p.PlayerExp);
        Assert.Contains(3, p.purchasedTraces);
        Assert.Equal(2, p.GetCarById(1).IndexLevelTurbo);
        Assert.True(p.UnlockedCars[db.GetCarById(3).NameId]);
        Assert.Equal(db.FuelData.MaxCount, p.FuelCount);
        Assert.True(PremiumController.IsActive);
        Assert.Equal(4, p.GetDetailByCar(6));
        Assert.Equal(chests + 2, p.GetChestsNumber(ChestType.Premium));
        Assert.True(p.IsNoAds);
    }

    [Fact]
    public void SpentFuelComesBackOnePerRestorePeriodKeepingTheRest()
    {
        StartInGarage();
        var p = P;
        var fuel = GameData.Instance.GameDataBase.FuelData;
        p.AddFuel(fuel.MaxCount, DateTime.UtcNow);
        // Asking for more than MaxCount fails without taking any fuel, so 3 can then be spent.
        Assert.False(p.SpendFuel(fuel.MaxCount + 1));
        Assert.True(p.SpendFuel(3));
        // Two seconds is not enough for a restore, so the count stays at MaxCount - 3.
        Engine.Run(2f);
        Assert.Equal(fuel.MaxCount - 3, p.FuelCount);

        // The last restore moves back two periods plus 20 seconds. Two units return, giving
        // MaxCount - 1, and the restore time keeps the 20-second remainder, which the 19 to 25
        // range checks after the engine time passes.
        p.LastFuelRestore -= TimeSpan.FromSeconds(2 * fuel.SecondsToRestore1 + 20).Ticks;
        Engine.Run(1.5f);
        Assert.Equal(fuel.MaxCount - 1, p.FuelCount);
        Assert.InRange((DateTime.UtcNow - new DateTime(p.LastFuelRestore, DateTimeKind.Utc)).TotalSeconds, 19, 25);
    }

    [Fact]
    public void DailyRewardMovesToTheNextDayOnlyAfterTheDayHasPassed()
    {
        StartInGarage();
        var p = P;
        var daily = GameData.Instance.GameDataBase.DailyRewards;
        int silver = p.PlayerSilver;

        // Taking day 0 pays its value and makes CheckBonus false until the next day.
        DailyBonusChecker.Take(daily[0]);
        Assert.Equal(silver + daily[0].Value, p.PlayerSilver);
        Assert.False(DailyBonusChecker.CheckBonus());

        // A one-hour frame step lets 30 hours pass in 30 frames. The fine step is restored right
        // after for later runs.
        Engine.FrameStep = 3600f;
        Engine.Run(30 * 3600f);
        Engine.FrameStep = 0.02f;
        Assert.True(DailyBonusChecker.CheckBonus());
        // DayCounter 1 points at the second reward.
        Assert.Equal(1, DailyBonusChecker.DayCounter);
        DailyBonusChecker.Take(daily[1]);
        Assert.Equal(2, p.PlayerDayCounter);
        // The first three days show two taken and the third not yet taken.
        Assert.Equal(new[] { true, true, false }, p.DailyRewardGetted[..3]);
    }
}
