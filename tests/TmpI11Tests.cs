using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TmpI11Tests : GameTest
{
    static void Play(params string[] lines) { foreach (var l in lines) Host.Player.Do(l, s => System.IO.File.AppendAllText("/tmp/i11tmp.txt", s + "\n")); }

    [Fact]
    public void Tmp()
    {
        StartInGarage();
        var player = ProfileData.Instance.PlayerData;
        Play("click Go", "click Single", "click Drift", "click Track1");
        Until(() => SceneManager.GetActiveScene().name != Loader.GARAGE_SCENE && Host.Player.Car() != null);
        Play("wait 6", "drive 100 1", "wait 3");
        Host.Player.Car().transform.rotation = Quaternion.Euler(0, 180, 0);
        Play("checkpoint Checkpoint0", "screen");
        Host.Player.Car().transform.rotation = Quaternion.identity;
        Play("drive 100 0", "wait 3", "checkpoint Checkpoint1", "screen");
        for (int i = 2; i < 9; i++) Play("checkpoint Checkpoint" + i % 4);
        Play("wait 4");
        FirebaseController.AuthToken("another-player");
        Until(() => FirebaseController.PlayerID == "another-player");
        player.PlayerLevel = 2;
        Play("click Garage");
        Until(() => SceneManager.GetActiveScene().name == Loader.GARAGE_SCENE);
        Play("wait 1", "click Back", "click Go", "click Multiplayer", "click BetDriftGold", "click Track1", "wait 1", "screen");
        int gold = player.PlayerGold;
        Play("click goBet");
        Until(() => SceneManager.GetActiveScene().name != Loader.GARAGE_SCENE && Host.Player.Car() != null);
        System.IO.File.AppendAllText("/tmp/i11tmp.txt", $"GOLD {gold} -> {player.PlayerGold} bet {BetView.ChosenBet}\n");
        Play("wait 6", "drive 10 1", "wait 3", "drive 10 0", "wait 3");
        for (int i = 0; i < 9; i++) Play("checkpoint Checkpoint" + i % 4);
        Play("wait 4", "screen");
        System.IO.File.AppendAllText("/tmp/i11tmp.txt", $"GOLD after {player.PlayerGold} silver {player.PlayerSilver}\n");
        Play("click goToUpgrades");
        Until(() => SceneManager.GetActiveScene().name == Loader.GARAGE_SCENE);
        Play("wait 2", "screen");
    }
}
