using System.Linq;
using UnityEngine.SceneManagement;
using Xunit;

public class RaceTests : GameTest
{
    static void Play(params string[] lines)
    {
        foreach (var l in lines) Host.Player.Do(l, s => { });
    }

    // Two laps of the track's checkpoints, drifting at that speed for that long first.
    static void Race(string track, int speed, int seconds)
    {
        Play("click " + track);
        Until(() => SceneManager.GetActiveScene().name != Loader.GARAGE_SCENE && Host.Player.Car() != null);
        Play("wait 6", $"drive {speed} 1", $"wait {seconds}", "drive 50 0", "wait 3");
        for (int i = 0; i < 9; i++) Play("checkpoint Checkpoint" + i % 4);
        Play("wait 3");
    }

    [Fact]
    public void DriftRaceWonPaysEveryOpponentBeatenAndKeepsTheBest()
    {
        StartInGarage();
        var player = ProfileData.Instance.PlayerData;
        Play("click Go", "click Single", "click Drift");
        Race("Track1", 600, 30);

        Assert.Equal(5000 + 6750 + 4000, player.PlayerSilver);
        Assert.Equal(1, player.PlayerLevel);
        Assert.Equal(18600, player.BestResults["car_1"].bestDrift);
        var screen = Host.Player.Screen();
        Assert.Contains("totalScoreField: 18600", screen);
        Assert.Contains("moneyField: 6750", screen);
        Play("click Garage");
        Until(() => SceneManager.GetActiveScene().name == Loader.GARAGE_SCENE);
    }
}
