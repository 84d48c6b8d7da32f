/*
 * Covers the bank and paid-store flows from the garage. These include trading gold for silver, the
 * not-enough panel's route into the bank, and paid lots with their first-purchase double and
 * weekend gift. They also include premium bought for gold and the rotating offer button.
 * GameFunctionsServer.Now sets the server's day before start, StoreStandIn.Pay completes a store
 * purchase, and Wait and Click come from Host.Player.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;
using static Host.Player;

public class MoneyJobsTests : GameTest
{
    [Fact]
    public void BankSellsSilverForGoldAndSendsAShortPlayerToTheGoldTab()
    {
        StartInGarage();
        // Buy4 trades 10 gold for 10000 silver after the confirm.
        Press("Silver", "Buy4", "yes");
        Assert.Equal((5000 + 10000, 20 - 10), (P.PlayerSilver, P.PlayerGold));
        // The silver label groups thousands with a space.
        Assert.Contains("PlayerSilver:  15 000", Screen);

        // Buy6 is not completed with the 10 gold left, so gold stays 10 and the not-enough panel
        // offers openBank.
        Press("Buy6", "yes");
        Assert.Equal(10, P.PlayerGold);
        Press("openBank");
        Assert.Contains("[Buy1]", Screen);
        // Buy1 is a paid lot and changes no money. The SilverTab button then shows that the bank
        // opened away from its silver tab.
        Press("Buy1");
        Assert.Equal((15000, 10), (P.PlayerSilver, P.PlayerGold));
        Assert.Contains("[SilverTab]", Screen);

        // For a shortage of details, openBank leads to the chests popup instead of the bank tabs.
        NotEnoughMoneyUI.Show(MoneyType.Detail);
        Press("openBank");
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<ChestsPopup>());
        Assert.DoesNotContain("[SilverTab]", Screen);
    }

    [Fact]
    public void StoreRestoresNothingAndAPaidLotIsDoubledTheFirstTimeWithTheWeekendGiftOnce()
    {
        GameFunctionsServer.Now = new DateTimeOffset(2026, 12, 12, 12, 0, 0, TimeSpan.Zero); // a Saturday: the weekend offer is served
        StartInGarage();
        Assert.Equal("$0.00", GameData.Instance.GameDataBase.GetGooglePlayProduct(1).Price);
        Assert.False(GameData.Instance.GameDataBase.GetSpecialOffer(1).Purchased);
        Press("Gold");
        // Count1 shows 200 for the gold_100 lot because its first purchase is doubled.
        Assert.Contains("Count1: 200", Screen);

        StoreStandIn.Pay("gold_100");
        // The first purchase gives 100 doubled to 200 plus a one-time 100 gift: 20 + 200 + 100 =
        // 320.
        Assert.Equal(20 + 200 + 100, P.PlayerGold);
        StoreStandIn.Pay("gold_100");
        // The second purchase is neither doubled nor gifted: 320 + 100.
        Assert.Equal(320 + 100, P.PlayerGold);

        // the garage's NoAds button (one of the offers in turn) asks the store, which declines
        Press("Back");
        string declined = null;
        // The handler records the id of the product the store declines. For no_ads, IsNoAds must
        // stay false.
        In_app_purchasing.PurchaseFailed += (product, reason) => declined = product.definition.id;
        UnityEngine.Object.FindObjectOfType<OffersButtonsController>().transform.Find("NoAds").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.True(declined == "no_ads" && !P.IsNoAds);
    }

    [Fact]
    public void PremiumForGoldShowsItsTimerRaisesTheRatingAndIsCutWhenTheClockGoesBack()
    {
        StartInGarage();
        // The first try fails for lack of gold, so premium stays off and the not-enough panel
        // shows.
        Press("Gold", "PremiumsTab", "Premium8", "BuyPremium", "yes");
        Assert.False(PremiumController.IsActive);
        Assert.Contains("[openBank]", Screen);

        float stars = ProfileData.CurrentCar.Stars;
        // Ten more gold makes 30, which Premium8 uses up entirely.
        P.AddMoney(10, MoneyType.Gold);
        Press("CloseNotEnough", "Premium8", "BuyPremium", "yes");
        Assert.Equal(0, P.PlayerGold);
        Assert.Contains("PremiumTime: Premium: 00:23:59", Screen);
        // Active premium raises the current car's stars by PremiumCarRatingBonus.
        Assert.Equal(stars + GameData.Instance.GameDataBase.PremiumCarRatingBonus, ProfileData.CurrentCar.Stars);

        // The last action time is placed 13 hours in the future, so after the resume events the
        // clock looks turned back and premium is cut.
        P.LastActionTime = DateTime.UtcNow.AddHours(13).Ticks;
        Engine.ApplicationPause(false);
        Engine.ApplicationPause(false);
        Assert.False(PremiumController.IsActive);
    }

    [Fact]
    public void OfferButtonCyclesTheOffersAndAnUnpaidOfferIsNotTaken()
    {
        GameFunctionsServer.Now = new DateTimeOffset(2026, 12, 12, 12, 0, 0, TimeSpan.Zero); // a Saturday: the weekend offer is served
        StartInGarage();
        // The Offer button shows on one visit and not the next. The first visit's state decides
        // whether one more reload is needed before Offer is on screen.
        bool offerFirst = Screen.Contains("[Offer]");
        // A garage visit reloads the scene, waits for it, and closes the panel it opens with Back.
        void Reload()
        {
            SceneManager.LoadScene(Loader.GARAGE_SCENE);
            Wait(1f);
            Click("Back");
            Wait(0.5f);
        }
        Reload();
        Assert.NotEqual(offerFirst, Screen.Contains("[Offer]"));
        if (offerFirst) Reload();

        Press("Offer");
        // The lines are joined and matched as a substring, so the timer's last seconds digit may
        // differ.
        Assert.Contains("timerField: 47:59:5", string.Join("\n", Screen));
        Press("BuyOffer");
        // BuyOffer without a payment leaves the offer untaken and gold at the starting 20.
        Assert.False(P.GetOfferData(1).taken);
        Assert.Equal(20, P.PlayerGold);
        Press("CloseOffer");
        Assert.DoesNotContain("[BuyOffer]", Screen);
    }

    [Fact]
    public void OfferButtonPassesOverPaidOffersToTheOneLeftAtEachVisit()
    {
        GameFunctionsServer.Now = new DateTimeOffset(2026, 12, 9, 12, 0, 0, TimeSpan.Zero); // a Wednesday: no weekend offer
        StartInGarage();
        // Four offers are paid before any visit.
        foreach (var paid in new[] { "first_days_offer", "no_ads", "advanced_pack", "pro_pack" })
            StoreStandIn.Pay(paid);
        // Each of three visits still shows Offer, so the button keeps landing on the one offer
        // left unpaid.
        for (int visit = 0; visit < 3; visit++)
        {
            Assert.Contains("[Offer]", Screen);
            SceneManager.LoadScene(Loader.GARAGE_SCENE);
            Wait(1f);
            Click("Back");
            Wait(0.5f);
        }
    }
}
