/*
 * Holds the live player profile as a scene singleton and offers lookups of the current car's saved
 * data and catalogue entry. Awake creates an empty PlayerData with an empty CarsFixed dictionary.
 * For a new player, DefaultStart fills it from GameDataBase: level 0 rewards, every catalogue car
 * as not rented, the first car owned and selected, the default track, campaign records and offer
 * timers. Saved car data is keyed with DataBase.PlayerData.GetCarKey throughout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ProfileData : MonoBehaviour {
    public static bool Initialized;

    public static ProfileData Instance;

    private DataBase.PlayerData _playerData;

    public DataBase.PlayerData PlayerData {
        get {
            return _playerData;
        }
        set {
            Debug.LogWarning("SET PLAYER DATA");
            _playerData = value;
        }
    }




    /// <summary>
    /// Uses the dictionary indexer, so it throws KeyNotFoundException when the selected car has no
    /// CarsFixed entry. GetCurrentRentData and GetRentData behave the same way.
    /// </summary>
    public static CarData CurrentCar {
        get {
            return Instance.PlayerData.CarsFixed[DataBase.PlayerData.GetCarKey(Instance.PlayerData.IdCurrentCar)];
        }
    }

    public bool GetIsNoADS() {
        return PlayerData.IsNoAds;
    }

    public static Automobile CurrentAuto {
        get {
            return GameData.Instance.GameDataBase.GetCarById(Instance.PlayerData.IdCurrentCar);
        }
    }

    public RentData GetCurrentRentData() {
        return PlayerData.CarsFixed[DataBase.PlayerData.GetCarKey(PlayerData.IdCurrentCar)];
    }

    public RentData GetRentData(int CarId) {
        return PlayerData.CarsFixed[DataBase.PlayerData.GetCarKey(CarId)];
    }

    void Awake() {
        Instance = this;
        PlayerData = new DataBase.PlayerData();
        PlayerData.CarsFixed = new Dictionary<string, CarData>();
    }

    /// <summary>
    /// Adds to the CarsFixed dictionary created in Awake. Dictionary.Add throws on a duplicate key,
    /// so a second call on the same profile fails when it adds the cars.
    /// </summary>
    public void DefaultStart() {
        Debug.Log("Default start started");
        PlayerPrefs.DeleteKey("nextCheckLevelForNewCars");
        foreach (Reward reward in GameData.Instance.GameDataBase.Levels[0].Reward) {
            reward.TakeReward(MoneySource.LevelUp);
        }
        if (GameData.Instance.GameDataBase == null) {
            Debug.Log("GameData == null");
        }
        if (GameData.Instance.GameDataBase.AutomobileNumber() == 0) {
            Debug.Log("Automobile == 0");
        }
        PlayerData.version = 1;
        PlayerData.BestResults = new Dictionary<string, CarGameResults>();
        PlayerData.FuelCount = GameData.Instance.GameDataBase.FuelData.StartCount;
        PlayerData.LastFuelRestore = DateTime.UtcNow.Ticks;
        PlayerData.tracksUpgrades = new List<TrackUpgrade>();
        foreach(var track in GameData.Instance.GameDataBase.Traces) {
            // bestPlace starts at the number of opponents on the track's first upgrade.
            PlayerData.tracksUpgrades.Add(new TrackUpgrade {
                id = track.Id,
                level = 0,
                bestPlace = track.Upgrades[0].ProfilesOpponents.Length
            });
        }
        PlayerData.TraceLeaderData = new List<LeaderDataTrace>();
        for (int i = 0; i < GameData.Instance.GameDataBase.SortedAutomobiles.Count; i++) {
            Automobile auto = GameData.Instance.GameDataBase.SortedAutomobiles[i];
            // Every catalogue car gets an entry with RentType.NONE; only FirstCarId is switched to
            // FULL below.
            PlayerData.CarsFixed.Add(DataBase.PlayerData.GetCarKey(auto.Id), new CarData(auto.Id, RentType.NONE));
        }
        PlayerData.purchasedTraces = new List<int>();
        foreach (Trace trace in GameData.Instance.GameDataBase.Traces) {
            PlayerData.TraceLeaderData.Add(new LeaderDataTrace(trace.Id, new LeaderData(PlayerData.PlayerName, 0, 0, 0)));
        }
        PlayerData.purchasedTraces.Add(GameData.Instance.GameDataBase.DefaultTraceId);
        PlayerData.CarsFixed[DataBase.PlayerData.GetCarKey(GameData.Instance.GameDataBase.FirstCarId)].UpdateRentData(RentType.FULL);
        PlayerData.SetCurrentCarID(GameData.Instance.GameDataBase.FirstCarId);
        PlayerData.DailyRewardGetted = new bool[GameData.Instance.GameDataBase.DailyRewards.Count];
        for (int i = 0; i < PlayerData.DailyRewardGetted.Length; i++) {
            PlayerData.DailyRewardGetted[i] = false;
        }
        PlayerData.installDate = DateTime.UtcNow.Ticks;
        PlayerData.UnlockedCars = new Dictionary<string, bool>();
        foreach (Automobile auto in GameData.Instance.GameDataBase.SortedAutomobiles) {
            // A car starts unlocked when its Id is 1 or it has a store product ID. Keys here are
            // the Id strings returned by GetCarById, not the GetCarKey keys used by CarsFixed.
            PlayerData.UnlockedCars.Add(Instance.PlayerData.GetCarById(auto.Id).Id, auto.Id == 1 || auto.GetStoreProductID() != null ? true : false);
        }
        PlayerData.CarrerProgress = new CampainProgress();
        PlayerData.CarrerProgress.Chapters = new ProfileChapterData[GameData.Instance.GameDataBase.ChaptersCampain.Length];
        for (int i = 0; i < GameData.Instance.GameDataBase.ChaptersCampain.Length; i++) {
            Debug.Log("new ProfileQuestData " + i);
            PlayerData.CarrerProgress.Chapters[i] = new ProfileChapterData();
            PlayerData.CarrerProgress.Chapters[i].QuestData = new ProfileQuestData[GameData.Instance.GameDataBase.ChaptersCampain[i].QuestCampain.Length];
            for (int j = 0; j < PlayerData.CarrerProgress.Chapters[i].QuestData.Length; j++) {
                PlayerData.CarrerProgress.Chapters[i].QuestData[j] = new ProfileQuestData();
                // Each quest gets three reward flags, all initially false.
                PlayerData.CarrerProgress.Chapters[i].QuestData[j].ApplyRewarded = new bool[3];
            }
        }
        PlayerData.QuestData = new TournamentQuestData();
        PlayerData.IsTutorialComplete = 1;

        PlayerData.SendAnalyticsLevelEvent();

        var date = Instance.PlayerData.GetInstallDate();
        foreach (var offer in GameData.Instance.GameDataBase.Offers) {
            // Each offer becomes available SecWait seconds after the install date recorded above.
            Instance.PlayerData.AddOfferData(offer.Id, date.AddSeconds(offer.SecWait));
        }

        Debug.Log("Default start finished");
    }

    /// <summary>
    /// Writes the GameManager's current car data into CarsFixed, adding or replacing the entry.
    /// This happens only for a purchased car, so rented cars are never written here.
    /// </summary>
    public void UpdateInfo() {
        if (!Singleton<GameManager>.Instance.CurrentCar.IsPurchased) return;
        string key = DataBase.PlayerData.GetCarKey(Singleton<GameManager>.Instance.CurrentCar.CarId);
        if (!PlayerData.CarsFixed.ContainsKey(key)) {
            PlayerData.CarsFixed.Add(key, Singleton<GameManager>.Instance.CurrentCar.Data);
        } else {
            PlayerData.CarsFixed[key] = Singleton<GameManager>.Instance.CurrentCar.Data;
        }
    }

    /// <summary>
    /// Counts one finished track against the current car's rent and then saves.
    /// </summary>
    public void OnFinishTrack() {
        GetCurrentRentData().ProceedRent();
        JsonManager.Serialize(true);
    }
}
