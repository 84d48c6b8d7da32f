/*
 * Keeps session-wide state on a singleton that survives scene changes through DontDestroyOnLoad:
 * current car and its prefab, target scene, race labels, trace id and play type. Tutorial
 * progress, volume and control options are kept in PlayerPrefs. Other scripts such as Loader write
 * CurrentSceneName, LoadingRaceName and LoadingRaceDir before a scene change and read them in the
 * next scene. Choosing a car loads its prefab from Resources, writes the car id onto it and
 * records it in the profile; SwitchCar then respawns the car and saves the profile through
 * JsonManager. Update maps the Escape/back key to an action that depends on the scene and race
 * state, and a five-finger touch toggles the FPS counter.
 */
using System.Collections;
using Core.Interface;
using QuestSystem;
using Stores;
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(JsonManager))]
public class GameManager : Singleton<GameManager>, IPurchaseble
{
    public Car CurrentCar { get; set; }

    public GameObject CurrentSpawnCarPrefab { get; set; }

    /// <summary>
    /// When no key is stored, the getter writes "true" if DebugQuest is set and "false" otherwise,
    /// then reads itself again. Any stored string other than "true" reads as false.
    /// </summary>
    public bool IsActiveTutorial
    {
        get
        {
            if (PlayerPrefs.HasKey("ActiveTutorial"))
            {
                if (PlayerPrefs.GetString("ActiveTutorial") == "true")
                    return true;
                else
                    return false;
            }

            if (DebugQuest)
            {
                PlayerPrefs.SetString("ActiveTutorial", "true");
            }
            else
            {
                PlayerPrefs.SetString("ActiveTutorial", "false");
            }

            // This second read ends at once, because the key was written just above.
            return IsActiveTutorial;
        }
        set
        {
            PlayerPrefs.SetString("ActiveTutorial", value ? "true" : "false");
        }
    }

    /// <summary>
    /// The first read creates the key with 0, so a fresh profile starts at tutorial step 0.
    /// </summary>
    public int CurrentTutorial
    {
        get
        {
            if (!PlayerPrefs.HasKey("CurrentTutorial"))
            {
                PlayerPrefs.SetInt("CurrentTutorial", 0);
                return PlayerPrefs.GetInt("CurrentTutorial");
            }
            else
            {
                return PlayerPrefs.GetInt("CurrentTutorial");
            }
        }
        set
        {
            Debug.Log("Increment");
            PlayerPrefs.SetInt("CurrentTutorial", value);
        }
    }

    public string CurrentSceneName { get; set; }

    public string LoadingRaceName { get; set; }

    public string LoadingRaceDir { get; set; }

    private int currentTraceId;
    public int CurrentTraceId
    {
        get { return currentTraceId; }
        set { currentTraceId = value; }
    }

    /// <summary>
    /// Starts as MENU. Loader changes it through SetTypePlay when a race type is chosen or the
    /// garage is loaded.
    /// </summary>
    private TypePlay _currentType = TypePlay.MENU;

    public GameObject FPSCounter;

    public GameManager(Car currentCar, GameObject currentSpawnCarPrefab, string currentSceneName, string loadingRaceName, string loadingRaceDir)
    {
        CurrentCar = currentCar;
        CurrentSpawnCarPrefab = currentSpawnCarPrefab;
        CurrentSceneName = currentSceneName;
        LoadingRaceName = loadingRaceName;
        LoadingRaceDir = loadingRaceDir;
    }

    /// <summary>
    /// Resets the current lap to 1 along with the new limit, so a race restarts its lap count.
    /// </summary>
    public void SetMaxLap(int maxLap)
    {
        Regulation.Instance.LapSystem.MaxLap = maxLap;
        Regulation.Instance.LapSystem.СurrentLap = 1;
    }

    /// <summary>
    /// Flips the FPS counter when more than four touches are active. Update calls this only on the
    /// frame the fifth finger lands, so holding the fingers down does not toggle it every frame.
    /// </summary>
    public void SecretTrigger()
    {
        if (Input.touches.Length > 4)
        {
            FPSCounter.SetActive(!FPSCounter.activeSelf);
        }
    }

    public TypePlay GetTypePlay()
    {
        return _currentType;
    }
    public void SetTypePlay(TypePlay type)
    {
        _currentType = type;
    }



    /// <summary>
    /// Searches the loaded scenes on every call and returns null when no Spawn exists.
    /// </summary>
    public Spawn _spawnObject()
    {
        return FindObjectOfType(typeof(Spawn)) as Spawn;
    }

    /// <summary>
    /// On first run the volume is stored as 1 (full). The stored level is then applied to the
    /// global AudioListener each time this component is enabled.
    /// </summary>
    public void InitSound()
    {
        if (!PlayerPrefs.HasKey("VolumeLevel")) //Если звук не был настроен
        {
            PlayerPrefs.SetFloat("VolumeLevel", 1f);
        }
        AudioListener.volume = PlayerPrefs.GetFloat("VolumeLevel");
    }

    /// <summary>
    /// Loads the prefab named by the car's NameId synchronously, then stores carId as the profile's
    /// current car.
    /// </summary>
    public void SetInitCar(int carId)
    {
        CurrentSpawnCarPrefab = LoadedCar(GameData.Instance.GameDataBase.GetCarById(carId).NameId, carId);
        ProfileData.Instance.PlayerData.SetCurrentCarID(carId);
    }

    /// <summary>
    /// Must run as a coroutine. CurrentSpawnCarPrefab and the profile keep their old values until
    /// the asynchronous load has finished.
    /// </summary>
    public IEnumerator SetInitCarAsync(int carId)
    {
        ResourceRequest request = Resources.LoadAsync<GameObject>("Cars/" + GameData.Instance.GameDataBase.GetCarById(carId).NameId);
        yield return request;
        GameObject car = request.asset as GameObject;
        // The id is written onto the loaded prefab asset itself, so instances spawned from it
        // carry the same CarId.
        car.GetComponent<Car>().CarId = carId;
        CurrentSpawnCarPrefab = car;
        ProfileData.Instance.PlayerData.SetCurrentCarID(carId);
        
    }
    public GameObject LoadedCar(string NameID, int carId)
    {
        // Resources.Load returns null for an unknown path, and the GetComponent call on the next
        // line then throws.
        var loadedObject = Resources.Load<GameObject>("Cars/" + NameID);
        loadedObject.GetComponent<Car>().CarId = carId;
        return loadedObject;
    }

    public GameObject LoadedOther(string path)
    {
        return Resources.Load<GameObject>(path);
    }

    /// <summary>
    /// Normalises the stored step. Steps 3–4 become 2 and steps 6–9 become 10. Any step above 10
    /// becomes 13, marks the tutorial complete (IsTutorialComplete = 2) and turns the tutorial off.
    /// For example, 4 becomes 2, 7 becomes 10 and 11 becomes 13; steps 0–2, 5 and 10 stay as they
    /// are.
    /// </summary>
    public void InitializeTutorial()
    {
        if(CurrentTutorial > 2 && CurrentTutorial < 5)
        {
            CurrentTutorial = 2;
        }
        if (CurrentTutorial > 5 && CurrentTutorial < 10)
        {
            CurrentTutorial = 10;
        }
        //завершил
        if (CurrentTutorial > 10)
        {
            GameManager.Instance.CurrentTutorial = 13;
            ProfileData.Instance.PlayerData.IsTutorialComplete = 2;
            IsActiveTutorial = false;
        }

        // A curQuest of zero keeps the normalised step; any other value overrides everything
        // above.
        if (curQuest == 0)
            return;

        GameManager.Instance.CurrentTutorial = curQuest;
    }

    /// <summary>
    /// DebugQuest only matters on the first IsActiveTutorial read, before the key exists in
    /// PlayerPrefs.
    /// </summary>
    public bool DebugQuest;
    public bool DebugPurchase;
    public int curQuest;

    /// <summary>
    /// Only Android gets the mobile controller; every other platform gets keyboard. The stored
    /// accelerometer option is applied after the controller type is set.
    /// </summary>
    protected override void Awake()
    {
        DontDestroyOnLoad(this);

        if (Application.platform == RuntimePlatform.Android)
        {
            RCC_Settings.Instance.controllerType = RCC_Settings.ControllerType.Mobile;
        }
        else
        {
            RCC_Settings.Instance.controllerType = RCC_Settings.ControllerType.Keyboard;
        }
        setControlSettings();
    }


    private void Start()
    {
    }

    /// <summary>
    /// A stored value of 1 turns on accelerometer steering. A missing key or any other value turns
    /// it off.
    /// </summary>
    public void setControlSettings()
    {
        var state = PlayerPrefs.GetInt("controllSettings", 0);
        RCC_Settings.instance.useAccelerometerForSteering = state == 1;
    }

    /// <summary>
    /// Does nothing until "ToggleSmoke" has been stored. After that, 0 disables all particle
    /// effects and any other value enables them.
    /// </summary>
    public void setSmokeSettings()
    {
        if(PlayerPrefs.HasKey("ToggleSmoke"))
        {
            RCC_Settings.instance.dontUseAnyParticleEffects = PlayerPrefs.GetInt("ToggleSmoke") == 0;
        }
    }

    /// <summary>
    /// Equal ids return without loading or saving. Otherwise SetInitCar must run first, because the
    /// spawn reads the CurrentSpawnCarPrefab it sets. Serialize then saves the profile with the
    /// default server upload.
    /// </summary>
    public void SwitchCar(int currentCarId, int newCarId)
    {
        if (currentCarId == newCarId)
        {
            return;
        }
        else
        {
            SetInitCar(newCarId);
            _spawnObject().SpawnCurrentCar(CurrentSpawnCarPrefab);
            JsonManager.Serialize();
        }
    }

    private void OnEnable()
    {
        InitSound();
    }
    
    /// <summary>
    /// Spends without checking the balance here; CheckMoney is the separate check.
    /// </summary>
    public void Purchase(int price, MoneyType typeMoney, MoneySource source = MoneySource.Unknown)
    {
        ProfileData.Instance.PlayerData.SpendMoney(price, typeMoney, source);
    }

    /// <summary>
    /// The not-enough-money popup is shown only when showPopup is true and the player cannot afford
    /// the price.
    /// </summary>
    public bool CheckMoney(int price, MoneyType typeMoney, bool showPopup = false)
    {
        var has = ProfileData.Instance.PlayerData.CheckMoney(price, typeMoney);
        if (!has && showPopup)
        {
            NotEnoughMoneyUI.Show(typeMoney);
        }
        return has;
    }

    /// <summary>
    /// Same check as above, but the amount and currency come from a Price.
    /// </summary>
    public bool CheckMoney(Price price, bool showPopup = false)
    {
        var has = ProfileData.Instance.PlayerData.CheckMoney(price);
        if (!has && showPopup)
        {
            NotEnoughMoneyUI.Show(price.MoneyType);
        }
        return has;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // The back key is ignored while the tutorial is active at step 12 or below. Step 13,
            // which InitializeTutorial stores on completion, lets it through.
            if(Singleton<GameManager>.Instance.IsActiveTutorial && CurrentTutorial <= 12)
            {
                return;
            }

            //ЕСЛИ КНОПКА НАЗАД АКТИВНА
            string sceneName = SceneManager.GetActiveScene().name;

            bool customEvent = false;
            switch (sceneName)
            {
                // In the garage, a custom back button takes priority. Without one, the MAIN state
                // quits the app. DONT_MAIN goes back through the campaign UI during a campaign, or
                // through the panel's Back button otherwise.
                case "showroom_test":
                    if (UIPanelController.Instance.CustomBack != null)
                    {
                        UIPanelController.Instance.CustomBack.onClick.Invoke();
                    }
                    else
                        switch (UIPanelController.Instance.garageState)
                        {
                            case GarageState.MAIN:
                                Application.Quit();
                                break;
                            case GarageState.DONT_MAIN:
                                if (CampainManager.Instance.IsACampain)
                                {
                                    var campainController = FindObjectOfType(typeof(UICampainController)) as UICampainController;
                                    campainController.onClick_BackButton();
                                }
                                else
                                {
                                    UIPanelController.Instance.Back.onClick.Invoke();
                                }
                                break;
                        }
                    customEvent = true;
                    break;
                // The boot and loading scenes have nothing to return to, so the key quits the app.
                case "Initialization":
                case "Loading":
                case "Preload":
                    Application.Quit();
                    customEvent = true;
                    break;
            }

            // Any other scene (the tracks) acts on the race state: PAUSE returns to the menu,
            // DONT_PAUSE opens the pause, FINISH_OVER goes to the garage.
            if (!customEvent)
                switch (TraceManager.Instance.InTraceMode)
                {
                    case InTraceMode.PAUSE:
                        TraceManager.Instance.InPauseToMenu();
                        break;
                    case InTraceMode.DONT_PAUSE:
                        TraceManager.Instance.EnablePause();
                        break;
                    case InTraceMode.FINISH_ANIM:
                        // During the finish animation the checks run in order:
                        // FinalScoreController is skipped, FinalScoreControllerBet goes to the
                        // garage, CompainFinish is skipped. When none of them is present, nothing
                        // happens.
                        if (FindObjectOfType(typeof(FinalScoreController)) as FinalScoreController)
                        {
                            var scoreController = FindObjectOfType(typeof(FinalScoreController)) as FinalScoreController;
                            scoreController.onClick_skip();
                            
                        }
                        else
                        {
                            if (FindObjectOfType(typeof(FinalScoreControllerBet)) as FinalScoreControllerBet)
                            {
                                TraceManager.Instance.GoToGarage();
                                break;
                            }
                            
                            if (FindObjectOfType(typeof(CompainFinish)) as CompainFinish)
                            {
                                var compainFinish = FindObjectOfType(typeof(CompainFinish)) as CompainFinish;
                                compainFinish.Skip();
                                break;
                            }
                        }
                        
                        
                        break;
                    case InTraceMode.FINISH_OVER:
                        TraceManager.Instance.GoToGarage();
                        break;
                }
        }

        // GetTouch(4) is the fifth finger. Testing for Began fires only on the frame that finger
        // touches down.
        if (Input.touchCount == 5 && Input.GetTouch(4).phase == TouchPhase.Began)
        {
            SecretTrigger();
        }
    }
}
