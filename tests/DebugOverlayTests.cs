using UnityEngine;
using Xunit;

public class DebugOverlayTests : GameTest
{
    [Fact]
    public void FiveFingersToggleTheFpsCounterWithTheQuestState()
    {
        StartInGarage();
        Assert.DoesNotContain(Host.Player.Screen(), l => l.StartsWith("DebugTour"));

        Host.Player.Do("touch 5", _ => { });
        Assert.Contains("DebugTour0: currentQuest: " + ProfileData.Instance.PlayerData.QuestData.currentQuest, Host.Player.Screen());
        Host.Player.Do("touch 4", _ => { });
        Assert.True(GameManager.Instance.FPSCounter.activeSelf);
        Host.Player.Do("touch 5", _ => { });
        Assert.False(GameManager.Instance.FPSCounter.activeSelf);
    }
}
