/*
 * Plays the tutorial through the test player. It covers the three track briefings with their
 * restart or complete messages, then the garage steps of buying a car and a color, a race, and an
 * upgrade that is skipped. At the end it checks the saved profile. Brief reads the on-screen
 * briefing text, which is compared against localized keys.
 */
using QuestSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TutorialTests : GameTest
{
    static string Brief => QuestManager.Instance.QuestBriefPanel.Briefing.text;

    [Fact]
    public void NewPlayerPassesTheTutorialRaceAndGarageStepsAndItEndsComplete()
    {
        Host.Game.Start();
        Until(() => SceneManager.GetActiveScene().name == Loader.TRACK1_SCENE && QuestManager.Instance.QuestBriefPanel.Panel.activeInHierarchy);
        // The first run is expected to end with the restart message and the second with the
        // complete message.
        Play("click Next", "click Next", "click Next", "wait 5", "drive 80 1", "drive 80 0", "wait 3");
        Assert.Equal(Localizator.Get("RestartMessage_1"), Brief);
        Play("click Next", "wait 5", "drive 80 1", "wait 1", "drive 80 0", "wait 3");
        Assert.Equal(Localizator.Get("CompleteMessage_1"), Brief);
        Play("click Next", "click Next", "wait 5", "drive 80 1", "drive 80 0", "drive 80 1", "drive 0 0", "wait 3");
        Assert.Equal(Localizator.Get("CompleteMessage_2"), Brief);
        Play("click Next");
        Until(() => SceneManager.GetActiveScene().name == Loader.GARAGE_SCENE && QuestManager.Instance.QuestBriefPanel.Panel.activeInHierarchy);

        Play("click AutoStore", "wait 2", "back");
        Assert.True(AutoStoreUIController.Instance.gameObject.activeInHierarchy);
        Play("click Buy", "click Back", "click Custom", "wait 2");
        // The second color item is picked by invoking its button's onClick directly.
        CustomizationUI.Instance.ScrollViewColor.content.GetChild(1).GetComponent<ItemPanel>().Panel.onClick.Invoke();
        Play("click BuyForSilver", "wait 2", "click Go", "wait 2", "click Drift", "wait 2", "click Track1");
        Until(() => SceneManager.GetActiveScene().name == Loader.TRACK1_SCENE && Host.Player.Car() != null);
        Play("wait 6", "drive 80 1");
        for (int i = 0; i < 9; i++) Play("checkpoint Checkpoint" + i % 4);
        Play("drive 0 0", "wait 5", "click Garage");
        Until(() => SceneManager.GetActiveScene().name == Loader.GARAGE_SCENE && QuestManager.Instance.QuestBriefPanel.Panel.activeInHierarchy);
        Play("click Upgrade", "wait 2", "click UpgradeButton", "wait 2", "click Button_skip", "wait 2", "click BankPlus", "wait 1");

        // The first car must be fully owned, with color 1 bought and the motor at level 1 with no
        // upgrade running.
        var car = ProfileData.Instance.PlayerData.CarsFixed[DataBase.PlayerData.GetCarKey(1)];
        Assert.False(GameManager.Instance.IsActiveTutorial);
        Assert.Equal(2, ProfileData.Instance.PlayerData.IsTutorialComplete);
        Assert.Equal(RentType.FULL, car.RentType);
        Assert.True(car.IsColorPurchased[1]);
        Assert.Equal(1, car.GetDetailLevel(TypeDetail.Motor));
        Assert.False(car.UpgradeIsRunning(TypeDetail.Motor));
    }

    [Fact]
    public void SkippingTheUpgradeWithATwoLineBriefingMovesOneStep()
    {
        // Starting at step 10 lands in the garage at the upgrade step.
        PlayerPrefs.SetInt("CurrentTutorial", 10);
        Host.Game.Start();
        Until(() => SceneManager.GetActiveScene().name == Loader.GARAGE_SCENE && QuestManager.Instance.QuestBriefPanel.Panel.activeInHierarchy);
        // Gives step 12 a two-line briefing, so its second line must be showing when the upgrade
        // finishes.
        GameData.Instance.GameDataBase.TutorialQuests[12].Briefing = new[] { "Brief_13_1", "Brief_12_1" };
        Play("click Upgrade", "wait 2", "click UpgradeButton", "wait 2");
        Assert.Equal(Localizator.Get("Brief_12_1"), Brief);

        Play("click Button_skip", "wait 2");
        // The skip advances exactly one step. Steps count from 0 while briefing keys count from 1,
        // so step 13 shows Brief_14_1.
        Assert.Equal(13, GameManager.Instance.CurrentTutorial);
        Assert.Equal(Localizator.Get("Brief_14_1"), Brief);
    }
}
