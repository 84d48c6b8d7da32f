/*
 * Plays the campaign map from the garage and checks chapter paging, quest order, the fuel check on
 * Ok and the cup rewards paid at the finish. It also checks the return to car 1 after a race in a
 * rented car. Play sends scripted steps such as click, drive, wait and checkpoint, and Screen is
 * searched for the text the UI shows. Until is given the conditions that only hold once the game
 * has run further, such as the track scene loading or a finish cup being set. RaceQuest is the
 * route both tests share from a quest button to the finish screen.
 */
using UnityEngine.SceneManagement;
using Xunit;

public class CampaignTests : GameTest
{
    // From the map: OK on the quest, then one lap drifting that many seconds, up to the finish screen's buttons.
    static void RaceQuest(string quest, int driftSeconds)
    {
        Play("click " + quest, "click Ok");
        Until(() => SceneManager.GetActiveScene().name == Loader.TRACK1_SCENE && Host.Player.Car() != null);
        Play("wait 5", "drive 80 1", "wait " + driftSeconds);
        // i % 4 yields Checkpoint0, 1, 2, 3 and then Checkpoint0 again, so the five passes close
        // the lap where it began.
        for (int i = 0; i < 5; i++) Play("checkpoint Checkpoint" + i % 4);
        Play("drive 0 0", "wait 6");
    }

    [Fact]
    public void MapTurnsChaptersOpensQuestsInOrderAndOkNeedsFuel()
    {
        StartInGarage();
        Play("click Go", "click Campaign", "click Next");
        Assert.Contains("NameChapter: " + Localizator.Get("campain_name_chapter_2"), Screen);
        // Quest1 cannot be clicked while the map shows chapter 2, so the test pages back with Prev
        // before opening it.
        Assert.False(Host.Player.Click("Quest1"));
        Play("click Prev", "click Quest1");
        Assert.Contains("QuestBriefing: " + Localizator.Get("campain_drift"), Screen);
        Assert.Contains("TextTrace: " + Localizator.Get(GameData.Instance.GameDataBase.GetTraceById(1).Name), Screen);
        Assert.Contains("CupScore2: 3000", Screen);
        Play("click Cancel");
        // Cancel closes the briefing, so its Ok button is no longer on screen.
        Assert.DoesNotContain("[Ok]", Screen);
        // Quest2 stays closed until Quest1 has been finished.
        Assert.False(Host.Player.Click("Quest2"));
        // With no fuel, Ok opens Refill instead of loading the track, so the active scene is still
        // the garage.
        ProfileData.Instance.PlayerData.FuelCount = 0;
        Play("click Quest1", "click Ok");
        Assert.Contains("[Refill]", Screen);
        Assert.Equal(Loader.GARAGE_SCENE, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void FinishGivesCupRewardsOnceNextOpensTheNextQuestAndAnEndedRentGivesBackTheFirstCar()
    {
        StartInGarage();
        var player = ProfileData.Instance.PlayerData;
        int silver = player.PlayerSilver;
        // Opening and cancelling the first briefing before the race checks that Cancel costs
        // nothing: fuel and rewards are asserted only after RaceQuest.
        Play("click Go", "click Campaign", "click Quest1", "click Cancel");
        RaceQuest("Quest1", 20);
        Assert.Equal(9, player.FuelCount);
        // After a 20-second drift only the first of the three cups is rewarded; the 1000 silver
        // asserted next is that cup's payment.
        Assert.Equal(new[] { true, false, false }, player.CarrerProgress.Chapters[0].QuestData[0].ApplyRewarded);
        Assert.Equal(silver + 1000, player.PlayerSilver);
        Assert.Contains("NextButtonText: " + Localizator.Get("Brief_Next"), Screen);
        var finish = UnityEngine.Object.FindObjectOfType<CompainFinish>();
        // The finish screen sets its cups after the race has ended, so the test waits for the
        // first one before comparing the score and all three flags.
        Until(() => finish.cups[0]);
        Assert.Contains("CurrentScore: " + ScoreCounter.Instance.GetTotalScore(), Screen);
        Assert.Equal(new[] { true, false, false }, finish.cups);
        Play("click Next");
        Until(() => Screen.Contains("NameQuest: " + Localizator.Get("campain_mission") + " 1-2"));

        // Car 34 is rented with RentType.RENT and 1 and made the current car, so the second race
        // is driven in it.
        player.CarsFixed[DataBase.PlayerData.GetCarKey(34)].UpdateRentData(RentType.RENT, 1);
        GameManager.Instance.SetInitCar(34);
        Play("click Cancel");
        RaceQuest("Quest1", 20);
        // Silver is unchanged from after the first race: the first cup's reward, already marked in
        // ApplyRewarded, is not paid a second time.
        Assert.Equal(silver + 1000, player.PlayerSilver);
        // After this race the current car is id 1 again, not the rented 34.
        Assert.Equal(1, player.IdCurrentCar);
        // This finish screen offers no Next button, so the test goes back through Map and waits
        // until Quest2 is listed.
        Assert.DoesNotContain("[Next]", Screen);
        Play("click Map");
        Until(() => Screen.Contains("[Quest2]"));
    }
}
