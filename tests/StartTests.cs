/*
 * Checks launches and relaunches: profile creation, loading and version precedence, migration of
 * an older stored profile, clearing of static collections, and the forced-update gate. StartUntil
 * starts the game and polls the active scene every half second, for up to 30 seconds. It then
 * settles for 1.5 seconds and asserts that the scene was reached. Engine.Reset followed by another
 * start acts as a relaunch, and stored prefs and server data persist between the two.
 */
using Firebase.Database;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : GameTest
{
    static void StartUntil(string scene)
    {
        Host.Game.Start();
        // 60 polls of 0.5 seconds bound the wait at 30 seconds; the assert below reports any miss.
        for (int i = 0; i < 60 && SceneManager.GetActiveScene().name != scene; i++)
            Host.Player.Wait(0.5f);
        Host.Player.Wait(1.5f);
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void NewPlayerGetsANewProfileAndStartsWithTheTutorialRace()
    {
        StartUntil(Loader.TRACK1_SCENE);

        var data = GameData.Instance.GameDataBase;
        var player = ProfileData.Instance.PlayerData;
        Assert.True(player.version > 0);
        Assert.Equal(data.FirstCarId, player.IdCurrentCar);
        Assert.Equal(RentType.FULL, ProfileData.CurrentCar.RentType);
        Assert.Equal(data.FuelData.StartCount, player.FuelCount);
        // Starting silver equals the first level's reward.
        Assert.Equal(data.Levels[0].Reward[0].Value, player.PlayerSilver);
        Assert.True(PlayerPrefs.HasKey("ProfileDataV2"));
        Assert.True(GameManager.Instance.IsActiveTutorial);
        Assert.Contains("BriefingText: " + Localizator.Get(data.TutorialQuests[0].Briefing[0]), Host.Player.Screen());
        // Proves the briefing key was translated, not shown raw.
        Assert.NotEqual(data.TutorialQuests[0].Briefing[0], Localizator.Get(data.TutorialQuests[0].Briefing[0]));
    }

    [Fact]
    public void SecondStartLoadsTheSavedProfileAndTheHigherVersionWins()
    {
        StartUntil(Loader.TRACK1_SCENE);
        long installDate = ProfileData.Instance.PlayerData.installDate;
        long version = ProfileData.Instance.PlayerData.version;
        string uid = FirebaseController.PlayerID;
        // Marks the tutorial as no longer active, so the next start goes to the garage.
        PlayerPrefs.SetString("ActiveTutorial", "false");
        PlayerPrefs.SetInt("CurrentTutorial", 13);

        Engine.Reset();
        StartUntil(Loader.GARAGE_SCENE);
        Assert.Equal(installDate, ProfileData.Instance.PlayerData.installDate);
        // Each load is expected to raise the version.
        Assert.True(ProfileData.Instance.PlayerData.version > version);
        var data = GameData.Instance.GameDataBase;
        var screen = Host.Player.Screen();
        Assert.Contains("AutoStoreLabel: " + Localizator.Get("autoshop"), screen);
        Assert.Contains($"FuelCounter: {data.FuelData.StartCount}/{data.FuelData.MaxCount}", screen);
        Assert.Contains($"StoreCounter: 1/{data.AutomobileNumber()}", screen);

        // The JSON round trip yields a separate object, so the edits below leave the live profile
        // untouched.
        var copy = JsonConvert.DeserializeObject<DataBase.PlayerData>(JsonConvert.SerializeObject(ProfileData.Instance.PlayerData));
        // A server copy 10 versions ahead with changed silver must win on the next start, while
        // installDate stays the same.
        copy.version += 10;
        copy.PlayerSilver = 777777;
        FirebaseDatabase.DefaultInstance.RootReference.Child("users").Child(uid).SetRawJsonValueAsync(JsonConvert.SerializeObject(copy));

        Engine.Reset();
        StartUntil(Loader.GARAGE_SCENE);
        Assert.Equal(777777, ProfileData.Instance.PlayerData.PlayerSilver);
        Assert.Equal(installDate, ProfileData.Instance.PlayerData.installDate);
    }

    [Fact]
    public void OldProfileWithoutCarsKeepsItsProgressInTheNewFormat()
    {
        Host.Game.Start();
        // Waits only for the profile to load, not for a scene.
        Until(() => ProfileData.Initialized);
        var old = JsonConvert.DeserializeObject<DataBase.PlayerData>(JsonConvert.SerializeObject(ProfileData.Instance.PlayerData));
        old.version = 0;
        old.PlayerSilver = 1000;
        // An old-format profile has version 0 and no cars. The server copy and the new key are
        // removed, so the old key is the only source left to load.
        old.Cars = new System.Collections.Generic.Dictionary<int, CarData>();
        old.CarsFixed = null;
        FirebaseDatabase.DefaultInstance.RootReference.Child("users").Child(FirebaseController.PlayerID).RemoveValueAsync();
        PlayerPrefs.DeleteKey("ProfileDataV2");
        PlayerPrefs.SetString("ProfileData", JsonConvert.SerializeObject(old));

        Engine.Reset();
        Host.Game.Start();
        Until(() => ProfileData.Initialized);
        // Migration keeps silver and adds 2000 × (level + 1)² + 3000. For example, level 2 with
        // 1000 silver gives 1000 + 18000 + 3000 = 22000.
        Assert.Equal(1000 + 2000 * (old.PlayerLevel + 1) * (old.PlayerLevel + 1) + 3000, ProfileData.Instance.PlayerData.PlayerSilver);
        Assert.Equal(old.installDate, ProfileData.Instance.PlayerData.installDate);
        Assert.False(PlayerPrefs.HasKey("ProfileData"));
    }

    [Fact]
    public void SecondStartFindsTheStaticCollectionsAsANewProcessHasThem()
    {
        Host.Game.Start();
        // Adds an entry to a static list, which must be empty after the reset, as in a new
        // process.
        AudioController.allSoundAudioSources.Add(null);

        Engine.Reset();
        Host.Game.Start();
        Assert.Empty(AudioController.allSoundAudioSources);
    }

    [Fact]
    public void NewerServerVersionShowsUpdateRequiredAndOpensTheStore()
    {
        // The server reports a newer required version, so the start must stop at the
        // initialization scene.
        FirebaseDatabase.DefaultInstance.RootReference.Child("currentVersion3").SetValueAsync("1.1");
        Host.Game.Start();
        Host.Player.Wait(15f);

        Assert.Equal(Loader.INITIALIZATION, SceneManager.GetActiveScene().name);
        var screen = Host.Player.Screen();
        Assert.Contains("UpdateText: " + Localizator.Get("update_is_required"), screen);
        Assert.DoesNotContain(screen, l => l.StartsWith("LoadingPercentage"));
        Assert.True(Host.Player.Click("GooglePlay"));
        Assert.Equal("https://play.google.com/store/apps/details?id=ru.garveren.topcarsdriftracing", Application.LastOpenedUrl);
    }
}
