/*
 * Drives the startup sequence as a state machine inside the Start coroutine. The stages are: wait
 * for Firebase, compare the app version with the remote one, load and migrate the profile, prepare
 * the tutorial, then load the first game scene. Callbacks (onLoadVersion, onLoadProfileData) move
 * the shared static state forward while the coroutine polls it each frame. A second coroutine
 * eases the on-screen percentage toward a target that each stage raises.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;
using Firebase.Auth;
using Firebase.Database;

public class InitializationManager : MonoBehaviour
{
    /// <summary>
    /// Static, so every instance shares it and it is not reset here. Its default is FIREBASE, the
    /// first enum value.
    /// </summary>
    public static InitializationState currentState;


    [SerializeField] GameObject updateIsRequiredView;
    [SerializeField] GameObject[] objectsForDisabling;
    [SerializeField] Text loadingPercentage;

    /// <summary>
    /// The displayed value creeps toward targetPersantage one frame at a time, so the shown number
    /// lags behind the real stage.
    /// </summary>
    float currentPersantage;
    int targetPersantage;

    /// <summary>
    /// The cast truncates, so 42.9 is shown as "42%".
    /// </summary>
    void setPercentage(float p)
    {
        loadingPercentage.text = string.Format("{0}%", (int)p);
    }

    void Awake()
    {
        StartCoroutine(persantage());
    }

    /// <summary>
    /// Each frame adds a fifteenth of the remaining gap, clamped to 0.5..1.5, and never passes the
    /// target. For example, at 10 toward 40 the gap is 30, 30/15 = 2, clamped to 1.5, giving 11.5.
    /// At 38 toward 40, 2/15 ≈ 0.13 is raised to 0.5.
    /// </summary>
    IEnumerator persantage()
    {
        while (true)
        {
            if (currentPersantage < targetPersantage)
            {
                float remaining = targetPersantage - currentPersantage;
                currentPersantage = Mathf.Clamp(currentPersantage + Mathf.Clamp(remaining / 15f, .5f, 1.5f),
                    0, targetPersantage);
                setPercentage(currentPersantage);
            }
            yield return null;
        }
    }

    /// <summary>
    /// Each branch either does one stage's work and sets the next state, or yields. The trailing
    /// yield keeps the loop from running more than one branch per frame.
    /// </summary>
    IEnumerator Start()
    {
        setPercentage(0);
        Debug.Log("Initialization: Play services status=" + isPlayServicesAvailable());
        Debug.Log("Initialization: Play games status=" + isPlayGamesInstalled());
        yield return null;
        targetPersantage = UnityEngine.Random.Range(1, 5);
        yield return null;
        while (true)
        {
            Debug.Log("Initialization state: " + currentState);
            // FIREBASE blocks here until FirebaseController reports it is initialized; there is no
            // timeout.
            if (currentState == InitializationState.FIREBASE)
            {
                GPSConnect.Connect();
                targetPersantage = UnityEngine.Random.Range(10, 30);
                Debug.Log("InitializationState: FIREBASE");
                while (!FirebaseController.Initialized)
                {
                    yield return null;
                }
                currentState = InitializationState.APPLICATION_VERSION;

            }
            else if (currentState == InitializationState.APPLICATION_VERSION)
            {
                Debug.Log("InitializationState: " + Application.version);
                // onLoadVersion will set PROFILEDATA or FAILED. The loop below waits for either,
                // but after 5 seconds of frame time it moves on to PROFILEDATA itself.
                FirebaseController.GetCurrentVersion(onLoadVersion);

                float waitTime = 0;
                while (currentState == InitializationState.APPLICATION_VERSION)
                {
                    yield return null;
                    waitTime += Time.deltaTime;
                    if (waitTime >= 5f)
                    {
                        Debug.Log("Skip version check");
                        currentState = InitializationState.PROFILEDATA;
                        break;
                    }
                }
                // If onLoadVersion chose FAILED, the next loop pass reaches the FAILED branch and
                // the coroutine ends.
                targetPersantage = UnityEngine.Random.Range(35, 55);

            }
            else if (currentState == InitializationState.PROFILEDATA)
            {
                // Set to WAIT before the load starts, so the loop idles until onLoadProfileData
                // switches to INITIALIZETUTORIAL.
                currentState = InitializationState.WAIT;
                // Only a network time failure is caught and logged, so the profile load still goes
                // ahead.
                try
                {
                    NetworkTime.GetCurrent();
                }
                catch (Exception e)
                {
                    Debug.LogError("NetworkTime error: " + e.Message);
                }
                PlayerPrefs.SetString("DontFirstStart", "x");
                JsonManager.Deserialize(onLoadProfileData);
                targetPersantage = UnityEngine.Random.Range(80, 90);

            }
            else if (currentState == InitializationState.INITIALIZETUTORIAL)
            {
                // The tutorial canvas is created only when IsTutorialComplete is 1. It is parented
                // under GameManager and left inactive.
                GameManager.Instance.InitializeTutorial();
                if (ProfileData.Instance.PlayerData.IsTutorialComplete == 1)
                {
                    GameObject tutorialPrefab = Resources.Load<GameObject>("Tutorial/CanvasTutorial");
                    GameObject tutorialCanvas = Instantiate(tutorialPrefab);
                    tutorialCanvas.transform.SetParent(GameManager.Instance.transform);
                    tutorialCanvas.SetActive(false);
                }
                currentState = InitializationState.READY;

            }
            else if (currentState == InitializationState.WAIT)
            {
                yield return null;
            }
            else if (currentState == InitializationState.READY)
            {
                // Unloading assets, collecting garbage and starting the scene load each get their
                // own frame. The coroutine then ends, leaving only the percentage coroutine
                // running.
                yield return null;
                Resources.UnloadUnusedAssets();
                yield return null;
                GC.Collect();
                yield return null;
                targetPersantage = 100;
                Loader.Instance.AsyncLoadFirstGameScene();
                yield break;
            }
            else if (currentState == InitializationState.FAILED)
            {
                yield break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Calls Android's API availability check through JNI. A status of 0 is the success code; any
    /// other value counts as unavailable.
    /// </summary>
    bool isPlayServicesAvailable()
    {
        AndroidJavaClass googleApiAvailability = new AndroidJavaClass("com.google.android.gms.common.GoogleApiAvailability");
        AndroidJavaObject googleApiInstance = googleApiAvailability.CallStatic<AndroidJavaObject>("getInstance");

        AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = player.GetStatic<AndroidJavaObject>("currentActivity");

        int status = googleApiInstance.Call<int>("isGooglePlayServicesAvailable", currentActivity);
        Debug.Log("IsPlayServicesAvailable: " + status);
        bool result = status == 0;
        return result;
    }


    /// <summary>
    /// Looks for a launch intent for the Play Games package. A null intent or any exception from
    /// the call is reported as not installed.
    /// </summary>
    bool isPlayGamesInstalled()
    {
        AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = player.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
        AndroidJavaObject intent = null;
        try
        {
            intent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", "com.google.android.play.games");
        }
        catch (Exception)
        {

        }
        bool result = intent != null;
        Debug.Log("Is Play Games installed: " + result);
        return result;

    }

    /// <summary>
    /// Merges the loaded profile with the local one, then migrates and fills in the local profile
    /// before marking it ready. The profile with the higher version wins. For example, with local 5
    /// and loaded 7 the loaded copy replaces the local one and nothing is saved back. With local 7
    /// and loaded 5 the local copy is kept and uploaded. Equal versions do neither.
    /// </summary>
    void onLoadProfileData(DataBase.PlayerData profileDataFromDB)
    {
        Debug.Log("onLoadProfileData " + (profileDataFromDB == null));

        Debug.Log(ProfileData.Instance.PlayerData.version);
        // A loaded car id of 0 is replaced by car 1 before the profiles are compared.
        if (profileDataFromDB != null && profileDataFromDB.IdCurrentCar == 0)
            profileDataFromDB.IdCurrentCar = 1;

        if (profileDataFromDB != null && ProfileData.Instance.PlayerData.version < profileDataFromDB.version)
            ProfileData.Instance.PlayerData = profileDataFromDB;

        Debug.Log(ProfileData.Instance.PlayerData.version);
        if (profileDataFromDB == null || profileDataFromDB.version < (ProfileData.Instance.PlayerData.version))
            FirebaseController.SaveProfileData(ProfileData.Instance.PlayerData);

        Debug.Log(ProfileData.Instance.PlayerData.version);
        // A version of 0 after the merge means no saved progress, so the profile is reset to
        // defaults.
        if (ProfileData.Instance.PlayerData.version == 0)
        {
            defaultStart();
        }
        else
        {
            Debug.Log("Dont def start");
            // If the current car is not owned, the player is switched to car 1 and the tutorial
            // index goes back to 0.
            if (!ProfileData.Instance.PlayerData.IsCarPurchased(ProfileData.Instance.PlayerData.IdCurrentCar))
            {
                Debug.Log("Dont purchased car");
                GameManager.Instance.CurrentTutorial = 0;
                ProfileData.Instance.PlayerData.IdCurrentCar = 1;
            }
        }
        if (ProfileData.Instance.PlayerData.UnlockedCars == null)
            ProfileData.Instance.PlayerData.UnlockedCars = new System.Collections.Generic.Dictionary<string, bool>();
        // Every car in store order gets a CarsFixed entry if it lacks one. Cars without an unlock
        // flag start unlocked if they are car 1, have a store product, or have enabled rent data.
        foreach (var carId in GameData.Instance.GameDataBase.AutostoreOrder)
        {
            Automobile item = GameData.Instance.GameDataBase.GetCarById(carId);

            string id = DataBase.PlayerData.GetCarKey(item.Id);
            if (!ProfileData.Instance.PlayerData.CarsFixed.ContainsKey(id))
                ProfileData.Instance.PlayerData.CarsFixed.Add(id, new CarData(item.Id, RentType.NONE, 0));

            var save = ProfileData.Instance.PlayerData.GetCarById(item.Id);
            if (save != null)
            {
                if (!ProfileData.Instance.PlayerData.UnlockedCars.ContainsKey(item.NameId))
                    ProfileData.Instance.PlayerData.UnlockedCars.Add(item.NameId, item.Id == 1 || item.GetStoreProductID() != null
                        || ProfileData.Instance.GetRentData(carId).IsEnabled);
                // Cars priced in the Detail money type are always forced unlocked, even over an
                // existing false flag.
                if (item.MoneyType == MoneyType.Detail)
                {
                    if (ProfileData.Instance.PlayerData.UnlockedCars.ContainsKey(item.NameId))
                        ProfileData.Instance.PlayerData.UnlockedCars[item.NameId] = true;
                    else
                        ProfileData.Instance.PlayerData.UnlockedCars.Add(item.NameId, true);
                }
            }
        }

        // The loop breaks right after Remove, which keeps the dictionary enumerator from being
        // advanced after the change.
        foreach (var item in ProfileData.Instance.PlayerData.UnlockedCars)
        {
            if (item.Key == "BMW_E30")
            {
                ProfileData.Instance.PlayerData.UnlockedCars.Remove(item.Key);
                break;
            }
        }
        // Car 34 is always marked unlocked under its NameId, whether or not a flag already exists.
        Automobile e30Data = GameData.Instance.GameDataBase.GetCarById(34);
        if (!ProfileData.Instance.PlayerData.UnlockedCars.ContainsKey(e30Data.NameId))
            ProfileData.Instance.PlayerData.UnlockedCars.Add(e30Data.NameId, true);
        else
            ProfileData.Instance.PlayerData.UnlockedCars[e30Data.NameId] = true;

        // Moves the old top-level season quest flags into QuestData and clears the old field, so
        // this runs only once per profile.
        if (ProfileData.Instance.PlayerData.IsSeasonQuestComplete != null)
        {
            ProfileData.Instance.PlayerData.QuestData.IsSeasonQuestComplete = ProfileData.Instance.PlayerData.IsSeasonQuestComplete;
            ProfileData.Instance.PlayerData.IsSeasonQuestComplete = null;
        }

        foreach (var item in ProfileData.Instance.PlayerData.CarsFixed)
        {
            Automobile automobile = GameData.Instance.GameDataBase.GetCarById(item.Value.carId);
            // Purchase flags are rebuilt whenever their length differs from the car's current
            // option count. Rebuilding loses old flags except index 0, which is always owned.
            if (item.Value.IsColorPurchased == null || item.Value.IsColorPurchased.Length != automobile.Colors.Length)
            {
                item.Value.IsColorPurchased = new bool[automobile.Colors.Length];
                item.Value.IsColorPurchased[0] = true;
            }
            if (item.Value.IsDiskPurchased == null || item.Value.IsDiskPurchased.Length != automobile.Disks.Length)
            {
                item.Value.IsDiskPurchased = new bool[automobile.Disks.Length];
                item.Value.IsDiskPurchased[0] = true;
            }
            if (item.Value.DiskAndColorIndex == null || item.Value.DiskAndColorIndex.Length != 2)
                item.Value.DiskAndColorIndex = new int[2];

            if (item.Key == "car_1" && item.Value.Id == "BMW_E30")
                item.Value.Id = "Nissan_370Z";
        }

        // A missing career record gets one chapter per campaign chapter and one quest entry per
        // quest. Each quest entry has three reward flags.
        if (ProfileData.Instance.PlayerData.CarrerProgress == null)
        {
            ProfileData.Instance.PlayerData.CarrerProgress = new CampainProgress();
            ProfileData.Instance.PlayerData.CarrerProgress.Chapters = new ProfileChapterData[GameData.Instance.GameDataBase.ChaptersCampain.Length];
            for (int i = 0; i < GameData.Instance.GameDataBase.ChaptersCampain.Length; i++)
            {
                ProfileData.Instance.PlayerData.CarrerProgress.Chapters[i] = new ProfileChapterData();
                ProfileData.Instance.PlayerData.CarrerProgress.Chapters[i].QuestData = new ProfileQuestData[GameData.Instance.GameDataBase.ChaptersCampain[i].QuestCampain.Length];
                for (int j = 0; j < ProfileData.Instance.PlayerData.CarrerProgress.Chapters[i].QuestData.Length; j++)
                {
                    ProfileData.Instance.PlayerData.CarrerProgress.Chapters[i].QuestData[j] = new ProfileQuestData();
                    ProfileData.Instance.PlayerData.CarrerProgress.Chapters[i].QuestData[j].ApplyRewarded = new bool[3];
                }
            }
        }

        // If the player owned or rented car 2, its purchase or 10-track rent price plus every
        // bought upgrade level is paid back as silver. For example, a motor level of 2 adds
        // Motor[0] and Motor[1]. Only the first matching entry counts.
        foreach (var item in ProfileData.Instance.PlayerData.CarsFixed)
        {
            if (item.Value.carId == 2 && item.Value.RentType != RentType.NONE)
            {
                Automobile bmw = GameData.Instance.GameDataBase.GetCarById(2);
                int bonus = 0;
                switch (item.Value.RentType)
                {
                    case RentType.FULL:
                        bonus = bmw.PriceCount;
                        break;
                    case RentType.RENT:
                        bonus = bmw.For10Tracks.PriceCount;
                        break;
                }
                for (int m = 0; m < item.Value.IndexLevelMotor; m++)
                    bonus += bmw.Motor[m].PriceCount;
                for (int s = 0; s < item.Value.IndexLevelSuspension; s++)
                    bonus += bmw.Suspension[s].PriceCount;
                for (int t = 0; t < item.Value.IndexLevelTurbo; t++)
                    bonus += bmw.Turbo[t].PriceCount;
                for (int w = 0; w < item.Value.IndexLevelWheels; w++)
                    bonus += bmw.Wheels[w].PriceCount;
                for (int m = 0; m < item.Value.IndexLevelMass; m++)
                    bonus += bmw.Mass[m].PriceCount;
                ProfileData.Instance.PlayerData.PlayerSilver += bonus;
                break;
            }
        }

        if (ProfileData.Instance.PlayerData.QuestData == null)
            ProfileData.Instance.PlayerData.QuestData = new TournamentQuestData();


        // Car 2 is removed from every profile, and anyone driving it is moved to car 1. Because
        // the entry is gone, the payback above cannot repeat on later loads.
        ProfileData.Instance.PlayerData.CarsFixed.Remove(DataBase.PlayerData.GetCarKey(2));
        if (ProfileData.Instance.PlayerData.IdCurrentCar == 2)
            ProfileData.Instance.PlayerData.IdCurrentCar = 1;

        JsonManager.Serialize();

        // Other code can read the profile from this point; the per-track entries below are added
        // after this.
        ProfileData.Initialized = true;

        foreach (var trace in GameData.Instance.GameDataBase.Traces)
        {
            if (ProfileData.Instance.PlayerData.TraceLeaderData.Find(x => x.traceId == trace.Id) == null)
            {
                ProfileData.Instance.PlayerData.TraceLeaderData.Add(new LeaderDataTrace(trace.Id, new LeaderData(ProfileData.Instance.PlayerData.PlayerName, 0, 0, 0)));
            }
            if (ProfileData.Instance.PlayerData.tracksUpgrades.Find(x => x.id == trace.Id) == null)
            {
                // A new track upgrade starts at level 0 with bestPlace equal to the opponent count
                // of its first upgrade tier.
                ProfileData.Instance.PlayerData.tracksUpgrades.Add(new TrackUpgrade { id = trace.Id, level = 0, bestPlace = trace.Upgrades[0].ProfilesOpponents.Length });
            }
        }

        Debug.Log("InitializationManager: STATE IS READY");
        currentState = InitializationState.INITIALIZETUTORIAL;
    }

    /// <summary>
    /// Marks the tutorial active, resets the profile to defaults and saves it.
    /// </summary>
    void defaultStart()
    {
        GameManager.Instance.IsActiveTutorial = true;
        ProfileData.Instance.DefaultStart();
        JsonManager.Serialize();
    }

    void onLoadVersion(string version)
    {
        // Ignores a reply that arrives after the 5-second wait has already moved the state on.
        if (currentState != InitializationState.APPLICATION_VERSION)
            return;

        Debug.Log(string.Format("Application version = {0}, Current version = {1}", Application.version, version));
        // System.Version compares components as numbers, so app "1.2" against remote "1.10" counts
        // as older and shows the update screen.
        System.Version appVersion = new System.Version(Application.version);
        System.Version currentVersion = new System.Version(version);
        if (appVersion < currentVersion)
        {
            currentState = InitializationState.FAILED;
            updateIsRequiredView.SetActive(true);
            foreach (var item in objectsForDisabling)
            {
                item.SetActive(false);
            }
        }
        else
        {
            currentState = InitializationState.PROFILEDATA;
        }
    }

    public void onClick_openGooglePlay()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=ru.garveren.topcarsdriftracing");
    }

    /// <summary>
    /// The declaration order sets the default value; currentState starts as FIREBASE.
    /// </summary>
    public enum InitializationState
    {
        FIREBASE,
        APPLICATION_VERSION,
        PROFILEDATA,
        INITIALIZETUTORIAL,
        WAIT,
        READY,
        FAILED
    }


}
