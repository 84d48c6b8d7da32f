/*
 * Each test reaches the garage through StartInGarage and then plays typed clicks. Results are read
 * from the screen lines, from the live player data P and, for saving, from the JSON stored under
 * ProfileDataV2. Shows tests for one screen line, and Open tests for a live object of a panel
 * type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

// A player past the tutorial in the garage: the hub, browsing cars, the car store, paint and rims, timed upgrades.
public class GarageTests : GameTest
{
    /// <summary>
    /// This is an exact match against one screen line. Bracketed lines such as [openBank] name
    /// buttons that can then be clicked.
    /// </summary>
    static bool Shows(string line) => Screen.Contains(line);

    /// <summary>
    /// A null type counts as open, so only the hub's visibility would be tested for such an entry.
    /// </summary>
    static bool Open(Type panel) => panel == null || UnityEngine.Object.FindObjectOfType(panel) != null;

    [Fact]
    public void HubButtonsOpenTheirPanelsAndBackClosesThem()
    {
        StartInGarage();
        // These are the counters of a fresh garage. Later tests see StoreCounter reach 2/5,
        // TuningCounter 4/5 and UpgradeCounter 6/25 after buying.
        foreach (var counter in new[] { "StoreCounter: 1/5", "UpgradeCounter: 0/25", "TuningCounter: 2/5", "FuelCounter: 10/10" })
            Assert.True(Shows(counter), counter);
        // The keys are the buttons clicked, and the values are the components that must exist
        // while their panels are up. All three money buttons open the same BankUI.
        var panels = new Dictionary<string, Type> { { "AutoStore", typeof(AutoStoreUIController) }, { "Custom", typeof(CustomizationUI) },
            { "Upgrade", typeof(UpgradeUi) }, { "Go", typeof(MapSelectionUI) }, { "Settings", typeof(SettingsUI) }, { "Daily", typeof(DailyGiftController) },
            { "Silver", typeof(BankUI) }, { "Gold", typeof(BankUI) }, { "BankPlus", typeof(BankUI) } };
        foreach (var p in panels)
        {
            Play("click " + p.Key);
            // While a panel is open the hub's AutoStore button must be gone. Back must restore the
            // button and remove the panel.
            Assert.True(Open(p.Value) && !Shows("[AutoStore]"), p.Key);
            Play("click Back");
            Assert.True(Shows("[AutoStore]") && (p.Value == null || !Open(p.Value)), p.Key);
        }
        // the daily button before the bonus check is done leaves the hub as it was
        DailyBonusChecker.BonusChecked = false;
        // With the check flag cleared, the Daily click must leave the hub unchanged. The flag is
        // set again right after so the later clicks see the check as done.
        Play("click Daily");
        DailyBonusChecker.BonusChecked = true;
        Assert.True(Shows("[Daily]") && !Shows("[Back]") && UIPanelController.Instance.garageState == GarageState.MAIN);
        // The fuel panel opens on top of the hub, so AutoStore stays on screen while
        // FakeButtonTournament does not.
        Play("click Leaderboard", "click Close", "click Fuel");
        Assert.True(Shows("FuelPanelCount: 10/10") && Shows("[AutoStore]") && !Shows("[FakeButtonTournament]"));

        // settings are applied at once and again at the next start (a new process has the engine's defaults)
        Play("click CloseFuel", "click Settings", "click QualityHigh", "click VolumeDown", "click Gyro", "click Smoke", "click Back");
        // The four setting clicks give quality level 2, volume one step down to 0.9, accelerometer
        // steering, and no particle effects.
        void Applied() => Assert.True(QualitySettings.Level == 2 && Math.Abs(AudioListener.volume - 0.9f) < 1e-4
            && RCC_Settings.Instance.useAccelerometerForSteering && RCC_Settings.Instance.dontUseAnyParticleEffects);
        Applied();
        // The settings object and engine values are put back to defaults by hand. The second
        // Applied can then pass only if the saved settings are loaded again at start.
        RCC_Settings.instance = new RCC_Settings();
        AudioListener.volume = 1f;
        QualitySettings.SetQualityLevel(1);
        Engine.Reset();
        StartInGarage();
        Applied();
    }

    // Rent the BMW for 5 races, browse to it and back; its races count down and then it is gone.
    [Fact]
    public void BrowseOwnedAndRentedCarsUntilTheRentRunsOut()
    {
        StartInGarage();
        Play("click AutoStore", "click Next", "click Rent5", "click Back", "click NextCar");
        // After Rent5 and NextCar, the owned car 1 is current and shows as Purchased with 1.00
        // stars.
        Assert.True(Shows("TextStatus: Purchased") && Shows("StarsText: 1.00") && P.IdCurrentCar == 1);
        Play("click PrevCar");
        Assert.Equal(34, GameManager.Instance.CurrentCar.CarId);
        Assert.True(Shows("TextStatus: Rented: 5 races left") && Shows("info: Races left: 5") && Shows("StarsText: 1.50") && Shows("bestDriftValue: -"));
        // Each race is typed as lines: start Track1, drift, then nine checkpoints that run
        // Checkpoint0 to Checkpoint3 in turn and end on Checkpoint0.
        var race = "click Go\nclick Single\nclick Drift\nclick Track1\nwait 15\ndrive 30 1";
        for (int i = 0; i < 9; i++) race += $"\ncheckpoint Checkpoint{i % 4}\nwait 2";
        for (int n = 1; n <= 5; n++)
        {
            Play((race + "\nwait 10\nclick Garage\nwait 15").Split('\n'));
            // The garage may open on a panel instead of the hub. Back clears it so that the next
            // race starts from Go.
            if (!Shows("[Go]")) Play("click Back");
            // CurrentIndexRent counts the races used: 1 to 4 after the first four races, and back
            // to 0 when the fifth ends the rent.
            Assert.Equal(n < 5 ? n : 0, P.GetCarById(34).CurrentIndexRent);
        }
        Assert.Equal(RentType.NONE, P.GetCarById(34).RentType);
        // With the rent gone, the current car falls back to car 1 and NextCar is not shown.
        Assert.Equal(1, GameManager.Instance.CurrentCar.CarId);
        Assert.False(Shows("[NextCar]"));
    }

    [Fact]
    public void CarStoreBuysForSilverRentsForGoldAndKeepsAnUnpaidInAppCarLocked()
    {
        StartInGarage();
        Play("click AutoStore", "click Next", "click Buy");
        // With 5000 silver, car 34 costs too much. The not-enough panel appears, and nothing is
        // spent or owned.
        Assert.True(Shows("[openBank]") && !Shows("[BuyForDetails]") && P.PlayerSilver == 5000 && P.GetCarById(34).RentType == RentType.NONE);
        // 15000 is exactly car 34's price, since silver drops to 0 after the next Buy.
        P.PlayerSilver = 15000;
        Play("click Buy");
        Assert.True(P.PlayerSilver == 0 && P.GetCarById(34).RentType == RentType.FULL);
        // Three Next clicks from car 34 reach car 4, whose Buy leaves it unowned without a
        // payment.
        Play("click Next", "click Next", "click Next", "click Buy");
        Assert.Equal(RentType.NONE, P.GetCarById(4).RentType);
        // Renting car 4 for five races takes all 20 starting gold.
        Play("click Rent5", "click yes");
        Assert.True(P.PlayerGold == 0 && P.GetCarById(4).MaxIndexRent == 5);
        Play("click Prev", "click Back");
        // Car 1 stays current after leaving the store, and StoreCounter now counts car 34 as a
        // second owned car.
        Assert.True(GameManager.Instance.CurrentCar.CarId == 1 && Shows("StoreCounter: 2/5"));
    }

    [Fact]
    public void PaintAndRimsAreBoughtAppliedAndSaved()
    {
        StartInGarage();
        // Colour 2 costs 1000 silver with a confirm step, and colour 3 costs 10 gold without one.
        // Rim 2 then finds only 10 gold and opens the not-enough panel.
        Play("click Custom", "click Panel#2", "click BuyForSilver", "click yes", "click Panel#3", "click BuyForGold", "click Disks", "click Panel#2", "click BuyForGold");
        Assert.True(Shows("[openBank]") && P.PlayerSilver == 4000 && P.PlayerGold == 10);
        // Panel#2 now selects a colour that is already owned, so no buy button shows and all three
        // colour panels are listed.
        Play("click Colors", "click Colors", "click Panel#2");
        Assert.True(!Shows("[BuyForSilver]") && Screen.Count(l => l == "[Panel]") == 3);
        Play("click Back");
        // The profile is read back from PlayerPrefs, so the asserts check what was saved rather
        // than memory.
        var car = JsonConvert.DeserializeObject<DataBase.PlayerData>(PlayerPrefs.GetString("ProfileDataV2")).GetCarById(1);
        Assert.Equal(new[] { true, true, true }, car.IsColorPurchased);
        Assert.Equal(new[] { true, false }, car.IsDiskPurchased);
        // Panel#2 set ColorBodyIndex 1, so Panel#N maps to index N-1. The rims stay on index 0
        // because rim 2 was not bought.
        Assert.True(car.ColorBodyIndex == 1 && car.DiskAndColorIndex[0] == 0 && Shows("TuningCounter: 4/5"));

        // the current car's new rims stay its own: a car browsed in the store shows its rims
        P.PlayerGold = 15;
        // With 15 gold, rim 2 is bought and fitted to car 1, and then the store browses car 34.
        Play("click Custom", "click Disks", "click Panel#2", "click BuyForGold", "click Back", "click AutoStore", "click Next");
        Assert.True(ProfileData.CurrentCar.DiskAndColorIndex[0] == 1 && GameManager.Instance.CurrentCar.CarId == 34);
        // Car 34's wheel still carries the first rim model, so the rim bought for car 1 did not
        // reach the browsed car.
        Assert.Equal("disk_0(Clone)", GameManager.Instance.CurrentCar.WheelDummy[0].GetChild(0).name);
    }

    [Fact]
    public void UpgradeRisesWhenItsTimeHasPassedOrWhenSkipped()
    {
        StartInGarage();
        Play("click Upgrade", "click UpgradeButton", "click yes");
        // Starting the motor upgrade costs 1000 of the 5000 silver and runs on a timer. Skipping
        // it would cost 2 gold.
        Assert.True(ProfileData.CurrentCar.UpgradeIsRunning(TypeDetail.Motor) && P.PlayerSilver == 4000 && Shows("SkipPriceText: 2"));
        var timers = ProfileData.CurrentCar.UpgradeTimers; // the motor's time has passed
        // RemoveTimer comes before AddTimer so the manager does not hold both timers. The
        // replacement ends at the current UTC tick and keeps the old skip price, so the next wait
        // completes the motor upgrade.
        UpgrateTimersManager.RemoveTimer(timers[TypeDetail.Motor]);
        UpgrateTimersManager.AddTimer(timers[TypeDetail.Motor] = new UpgradeTimer(TypeDetail.Motor, DateTime.UtcNow.Ticks, timers[TypeDetail.Motor].skipPrice));
        // The second detail's upgrade is started and skipped, and the 2 gold it costs leaves 18 of
        // 20.
        Play("wait 1", "click DetailButtons1", "click UpgradeButton", "click yes", "click Button_skip", "click yes");
        Assert.True(Shows("LevelTexts0: 1/5") && Shows("LevelTexts1: 1/5") && P.PlayerGold == 18 && !Screen.Exists(l => l.StartsWith("TimerText")));
        Assert.Equal(93f, ProfileData.CurrentCar.Acseleration);
        // Motor level 2 uses up the remaining silver, so the wheels upgrade then hits the
        // not-enough panel and does not start.
        Play("click DetailButtons0", "click UpgradeButton", "click yes", "click DetailButtons2", "click UpgradeButton");
        Assert.True(Shows("[openBank]") && P.PlayerSilver == 0 && !ProfileData.CurrentCar.UpgradeIsRunning(TypeDetail.Wheels));
        // These are exactly the prices of the remaining motor levels. There are three upgrade
        // starts at 5000, 7000 and 9000 silver, and four skips at 5, 8, 11 and 14 gold, so both
        // balances end at 0.
        P.PlayerSilver = 5000 + 7000 + 9000;
        P.PlayerGold = 5 + 8 + 11 + 14;
        Play("click CloseNotEnough", "click DetailButtons0");
        for (int level = 2; level < 5; level++)
            Play("click Button_skip", "click yes", "click UpgradeButton", "click yes");
        Play("click Button_skip", "click yes");
        Assert.True(Shows("LevelTexts0: 5/5") && !Shows("[UpgradeButton]") && P.PlayerSilver == 0 && P.PlayerGold == 0);
        Play("click Back");
        // Six levels in all: five on the motor and one on the second detail.
        Assert.True(Shows("UpgradeCounter: 6/25"));
    }
}
