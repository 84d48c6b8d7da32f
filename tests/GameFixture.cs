using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Firebase;
using Firebase.Database;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Each test: its own device folder, an empty engine, cloud and stores.
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// Each test gets a new folder, so saved files never carry over to the next test.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
        Engine.Reset();
        FirebaseStandIn.Reset();
        GameFunctionsServer.Reset();
        UnityEngine.Purchasing.StoreStandIn.Reset();
        UniRx.UniRxStandIn.Reset();
        Application.LastOpenedUrl = null;
        FirebaseDatabase.DefaultInstance.RootReference.Child("currentVersion3").SetValueAsync(Application.version);
    }

    public void Dispose()
    {
        // FrameStep is static; restore the default so a test that changed it does not affect the
        // next one.
        Engine.FrameStep = 0.02f;
        Engine.Reset();
        if (Directory.Exists(dir)) Directory.Delete(dir, true);
    }

    protected static DataBase.PlayerData P => ProfileData.Instance.PlayerData;

    protected static List<string> Screen => Host.Player.Screen();

    // Typed lines as the player types them; each must reach its button, car or trigger.
    protected static void Play(params string[] lines)
    {
        // A line that cannot be carried out fails the test with the player's message.
        foreach (var l in lines) Host.Player.Do(l, m => throw new Xunit.Sdk.XunitException(m));
    }

    protected static void Press(params string[] buttons) => Play(buttons.Select(b => "click " + b).ToArray());

    protected static void Until(Func<bool> done)
    {
        // This waits at most 120 steps of 0.5 s, which is 60 seconds of game time, and then
        // asserts the condition.
        for (int i = 0; i < 120 && !done(); i++)
            Engine.Run(0.5f);
        Assert.True(done());
    }

    // The daily bonus is due: its stored next time has passed (a new player's first comes at 05:00 UTC).
    protected static void DailyDue() => P.PlayerNextUnixTime = NetworkTime.NowCached - 1;

    // A player past the tutorial (its step is kept in PlayerPrefs) lands in the garage.
    protected static void StartInGarage()
    {
        PlayerPrefs.SetInt("CurrentTutorial", 13);
        Host.Game.Start();
        Until(() => SceneManager.GetActiveScene().name == Loader.GARAGE_SCENE && ProfileData.Initialized);
        Engine.Run(1f);
    }
}
