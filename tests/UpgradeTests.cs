using System;
using System.IO;
using UnityEngine;
using Xunit;

public class UpgradeTests : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "upgrade-" + Guid.NewGuid().ToString("N"));

    public UpgradeTests()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
        Engine.Reset();
    }

    public void Dispose()
    {
        Engine.Reset();
        Directory.Delete(dir, true);
    }

    // The garage's managers and popups with a new profile, then the upgrade panel as UIPanelController opens it.
    static void OpenUpgradePanel()
    {
        Host.Prefabs.Register();
        var managers = Host.Build.Root("GameManager", typeof(GameManager), typeof(JsonManager), typeof(GameData), typeof(ProfileData),
            typeof(Localizator), typeof(UpgrateTimersManager));
        var canvas = Host.Build.Root("Canvas", typeof(Canvas));
        Host.Build.Add(Host.Build.Child(canvas, "PurchasePanel"), typeof(PurchasePanel));
        Host.Build.Scene(managers, canvas);
        ProfileData.Instance.DefaultStart();
        GameManager.Instance.IsActiveTutorial = false;
        Engine.Run(0.1f);
        UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UI/Panel[Upgrade]"), canvas.transform).SetActive(true);
        Engine.Run(0.1f);
    }

    [Fact]
    public void UpgradeTimerStartsForItsPriceAndIsSkippedForTheSkipPrice()
    {
        OpenUpgradePanel();
        var player = ProfileData.Instance.PlayerData;
        var car = ProfileData.CurrentCar;
        var detail = car.GetDeatilByType(TypeDetail.Motor);
        int silver = player.PlayerSilver, gold = player.PlayerGold;

        Assert.True(Host.Player.Click("UpgradeButton"));
        PurchasePanel.Instance.onClick_yes();
        Assert.True(car.UpgradeIsRunning(TypeDetail.Motor));
        Assert.Equal(silver - detail.PriceCount, player.PlayerSilver);
        Host.Player.Wait(2f);
        Assert.Equal(0, car.IndexLevelMotor);
        Assert.Contains("SkipPriceText: " + detail.SkipPrice.PriceCount, Host.Player.Screen());

        Assert.True(Host.Player.Click("Button_skip"));
        PurchasePanel.Instance.onClick_yes();
        Host.Player.Wait(0.5f);
        Assert.Equal(1, car.IndexLevelMotor);
        Assert.False(car.UpgradeIsRunning(TypeDetail.Motor));
        Assert.Equal(gold - detail.SkipPrice.PriceCount, player.PlayerGold);
        Assert.Contains("LevelTexts0: 1/5", Host.Player.Screen());
    }
}
