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
}
