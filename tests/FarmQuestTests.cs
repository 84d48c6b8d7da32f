/*
 * Builds a farm with two quests by hand, starts it and checks that each quest becomes available
 * with a spawned quest item as its first child. Completing one quest pays its money rewards and
 * makes only that quest unavailable.
 */
using System.Linq;
using Farm.Code;
using UnityEngine;
using Xunit;

public class FarmQuestTests : GameTest
{
    [Fact]
    public void EnabledFarmCreatesAQuestItemPerQuestAndCompletingOneGivesItsRewards()
    {
        StartInGarage();
        var farm = Host.Build.Root("Farm", typeof(FarmController));
        var quests = new[] { 0, 1 }.Select(i => Host.Build.Child(farm, "Quest" + i, typeof(FarmQuest)).GetComponent<FarmQuest>()).ToArray();
        farm.GetComponent<FarmController>().DummyQuests = quests;
        Host.Build.Scene(farm);
        // Half a second of engine time lets the farm's start-up run before the quest states are
        // read.
        Engine.Run(0.5f);
        foreach (var q in quests)
        {
            Assert.Equal(StateQuest.Available, q.State);
            Assert.Equal("Quest[Farm](Clone)", q.transform.GetChild(0).name);
        }

        var player = ProfileData.Instance.PlayerData;
        int silver = player.PlayerSilver, gold = player.PlayerGold;
        // Money rewards pick their currency by SubIndex: 0 adds to silver and 1 adds to gold, as
        // the two asserts below check.
        quests[0].Complete(new Reward { Type = GiftType.Money, SubIndex = 0, Value = 300 }, new Reward { Type = GiftType.Money, SubIndex = 1, Value = 5 });
        Assert.Equal(silver + 300, player.PlayerSilver);
        Assert.Equal(gold + 5, player.PlayerGold);
        Assert.Equal(StateQuest.Unavailable, quests[0].State);
        Assert.Equal(StateQuest.Available, quests[1].State);
    }
}
