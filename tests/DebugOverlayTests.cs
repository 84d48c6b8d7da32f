/*
 * Drives the debug overlay with multi-finger touches in the garage: five fingers show a line with
 * the current quest, four turn the FPS counter on, and five again turn it off.
 */
using UnityEngine;
using Xunit;

public class DebugOverlayTests : GameTest
{
    [Fact]
    public void FiveFingersToggleTheFpsCounterWithTheQuestState()
    {
        StartInGarage();
        Assert.DoesNotContain(Host.Player.Screen(), l => l.StartsWith("DebugTour"));

        Play("touch 5");
        Assert.Contains("DebugTour0: currentQuest: " + ProfileData.Instance.PlayerData.QuestData.currentQuest, Host.Player.Screen());
        Play("touch 4");
        Assert.True(GameManager.Instance.FPSCounter.activeSelf);
        Play("touch 5");
        Assert.False(GameManager.Instance.FPSCounter.activeSelf);
    }
}
