/*
 * Drives the race-setup menu: the player picks a game type, then a track, and the track is then
 * bought, sent through the bet flow or loaded at once. Much of the choice lives in static fields
 * (the mode, the track ID and scene name, a pending purchase and the carousel index), so it
 * outlives this panel, and the static entry points reach the live panel through Instance. The bet
 * path runs GoBet, which checks funds and asks FirebaseController for an opponent record. Then
 * onTrackRecordLoaded opens the bet view, and onClick_GoBet takes the stake, spends fuel and loads
 * the scene. The track list is a horizontal carousel whose position comes from currentMapIndex and
 * is snapped after swipes in Update.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using QuestSystem;

public class MapSelectionUI : MonoBehaviour {
    [SerializeField] public GameObject ScrollViewLevel;
    [SerializeField] public GameObject ScrollViewType;
    [SerializeField] public GameObject ScrollViewMultiplayer;
    [SerializeField] public GameObject ScrollViewSingle;
    [SerializeField] public GameObject ViewBet;

    [SerializeField] private GameObject multiplayerLockPanel;
    [SerializeField] private GameObject leagueLockPanel;
    [SerializeField] private GameObject BetViewPrefab;
    [SerializeField] private GameObject MultiplayerModeViewPrefab;
    /// <summary>
    /// Set by onClick_selectMode and passed to the loader by startLoading.
    /// </summary>
    private static int chosenMode;
    /// <summary>
    /// A pending track purchase, stashed by ChooseMap and cleared by PurchaceChosenTrace once it is
    /// paid.
    /// </summary>
    private static Trace chosenTraceData;
    private static TraceContainerUI chosenTraceView;

    public static MapSelectionUI Instance;
    [SerializeField] private GameObject trackUpgradeMessage;
    [SerializeField] private Text multiplayerLevelRequired;
    [SerializeField] private Text tournamentLevelRequired;

    [Header("Tutorial references")]
    [SerializeField] public Button singleGameButton;

    /// <summary>
    /// A player level below these values locks the multiplayer and league entries.
    /// </summary>
    public const int multiplayerLevelLock = 2;
    public const int leagueLevelLock = 3;
    public static int ChosenTrackId;
    private static string ChosenTrackSceneName;
    [SerializeField] private Button left, right;
    [SerializeField] private ScrollRect tracksScroll;
    /// <summary>
    /// Carousel page. It is static, so the list reopens on the last viewed track.
    /// </summary>
    private static int currentMapIndex;
    /// <summary>
    /// Seconds left during which swipe input is ignored. It restarts at 0.15 after each
    /// programmatic scroll.
    /// </summary>
    private float wait;
    /// <summary>
    /// dirty means a press was seen and the carousel still has to settle. dirtyLevel means a swipe
    /// proposed swipedMapIndex, which is not yet committed.
    /// </summary>
    private bool dirty;
    private bool dirtyLevel;
    /// <summary>
    /// The last horizontal scroll value, used to get the drag direction.
    /// </summary>
    private float prevVal;
    private float direction;

    private int swipedMapIndex;
    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Waits two frames after showing the fuel button before the quest system is told the tutorial
    /// may start.
    /// </summary>
    private IEnumerator Start()
    {
        UIPanelController.ShowFuelButton();
        updateFuelCounter();
        yield return null;
        yield return null;
        if (QuestManager.Instance != null)
            QuestManager.Instance.IsReadyTutorial = true;
    }

    private void updateFuelCounter(int count = 0)
    {
        UIPanelController.UpdateFuelCounter();
    }

    /// <summary>
    /// Each time the panel opens, it resets to the game-type list and hides the other views.
    /// </summary>
    private void OnEnable()
    {
        ProfileData.Instance.PlayerData.OnChangeFuelCount += updateFuelCounter;
        ScrollViewType.SetActive(true);
        ScrollViewSingle.SetActive(false);
        ScrollViewLevel.SetActive(false);

        if (ScrollViewMultiplayer != null) ScrollViewMultiplayer.SetActive(false);
        if (ViewBet != null) ViewBet.SetActive(false);

        multiplayerLockPanel.SetActive(ProfileData.Instance.PlayerData.PlayerLevel < multiplayerLevelLock);
        leagueLockPanel.SetActive(ProfileData.Instance.PlayerData.PlayerLevel < leagueLevelLock);

        // The shown level is the lock plus one, so the messages read 3 and 4.
        multiplayerLevelRequired.text = string.Format(Localizator.Get("level_is_required"), multiplayerLevelLock + 1);
        tournamentLevelRequired.text = string.Format(Localizator.Get("level_is_required"), leagueLevelLock + 1);

        updateTracksList();
    }

    private void OnDisable()
    {
        PurchasePanel.onPurchased -= onClick_purchaceYes;
        ProfileData.Instance.PlayerData.OnChangeFuelCount -= updateFuelCounter;
    }

    /// <summary>
    /// Does nothing if no panel exists. An unpurchased track that the player can afford is stashed
    /// for purchase: a gold price is bought at once, and other currencies first go through
    /// PurchasePanel's confirmation. An unaffordable track gets no further handling here.
    /// </summary>
    public static void ChooseMap(int traceId, TraceContainerUI view)
    {
        if (Instance != null)
        {
            ChosenTrackId = traceId;
            ChosenTrackSceneName = view.TraceSceneName;
            var data = GameData.Instance.GameDataBase.GetTraceById(traceId);
            var isPurchazed = ProfileData.Instance.PlayerData.purchasedTraces.Contains(traceId);
            if (!isPurchazed)
            {
                var canPurchase = Singleton<GameManager>.Instance.CheckMoney(data.PriceCount, data.MoneyType, true);
                if (canPurchase)
                {
                    chosenTraceData = data;
                    chosenTraceView = view;
                    if (data.MoneyType == MoneyType.Gold)
                    {
                        Instance.onClick_purchaceYes();
                    }
                    else
                    {
                        PurchasePanel.Show(Instance.onClick_purchaceYes);
                    }
                }
            }
            else
            {
                // For an owned track, the lists are hidden first. Bet types then enter the bet
                // flow, training loads without fuel, and every other type costs one fuel before
                // loading.
                Instance.onClick_selectTrack(traceId);
                Debug.Log("Choose map: " + Regulation.Instance.GetTypeGame());
                switch (Regulation.Instance.GetTypeGame())
                {
                    case TypeGame.BET_TIME:
                    case TypeGame.BET_DRIFT:
                    case TypeGame.BET_TIME_GOLD:
                    case TypeGame.BET_DRIFT_GOLD:
                        GoBet();
                        break;
                    case TypeGame.TRAINING_DRIFT:
                    case TypeGame.TRAINING_TIME:
                        Instance.startLoading(traceId, view.TraceSceneName);
                        break;
                    default:
                        ProfileData.Instance.PlayerData.SpendFuel(1);
                        Instance.startLoading(traceId, view.TraceSceneName);
                        break;
                }
            }
        }
    }
    /// <summary>
    /// Hides every view. Each failure path below turns the type list back on, so the player is not
    /// left with an empty menu.
    /// </summary>
    public static void GoBet()
    {
        Instance.ScrollViewType.SetActive(false);
        Instance.ScrollViewLevel.SetActive(false);
        Instance.ScrollViewSingle.SetActive(false);
        if (Instance.ScrollViewMultiplayer != null)
            Instance.ScrollViewMultiplayer.SetActive(false);
        if (Instance.ViewBet != null)
            Instance.ViewBet.SetActive(false);
        bool chooseSilver = true;
        switch (Regulation.Instance.GetTypeGame())
        {
            case TypeGame.BET_TIME:
            case TypeGame.BET_DRIFT:
                // A silver bet needs the minimum bet times the car's stars plus ten percent:
                // MinBetValue 100 with a 3-star car needs 330 silver. A gold bet needs only
                // MinBetGoldValue gold.
                if (GameData.Instance.GameDataBase.MinBetValue * ProfileData.CurrentCar.Stars * 1.1f > ProfileData.Instance.PlayerData.PlayerSilver)
                {
                    Instance.ScrollViewType.SetActive(true);
                    NotEnoughMoneyUI.Show(MoneyType.InGame);
                    return;
                }
                else
                    chooseSilver = true;
                break;
            case TypeGame.BET_TIME_GOLD:
            case TypeGame.BET_DRIFT_GOLD:
                if (GameData.Instance.GameDataBase.MinBetGoldValue > ProfileData.Instance.PlayerData.PlayerGold)
                {
                    Instance.ScrollViewType.SetActive(true);
                    NotEnoughMoneyUI.Show(MoneyType.Gold);
                    return;
                }
                else
                    chooseSilver = false;
                break;
        }

        var rating = ProfileData.CurrentCar.Stars;
        // Record mode is 1 for time races and 0 for drift.
        int mode = 0;
        switch (Regulation.Instance.GetTypeGame())
        {
            case TypeGame.TIME:
            case TypeGame.BET_TIME:
            case TypeGame.BET_TIME_GOLD:
                mode = 1;
                break;
            case TypeGame.DRIFT:
            case TypeGame.BET_DRIFT:
            case TypeGame.BET_DRIFT_GOLD:
                mode = 0;
                break;
        }
        Debug.Log("Go bet isSilver=" + chooseSilver + " trackId=" + ChosenTrackId + " mode=" + mode);
        // The overlay stays until onTrackRecordLoaded hides it. Silver records are queried by car
        // star rating and car ID, and gold records by car level and rating.
        LoadingOverlay.Show();
        if (chooseSilver)
            FirebaseController.GetTrackRecord(ChosenTrackId, mode, rating, ProfileData.CurrentCar.carId, onTrackRecordLoaded);
        else
            FirebaseController.GetGoldTrackRecord(ChosenTrackId, mode, GameData.Instance.GameDataBase.GetCarLevelById(ProfileData.CurrentCar.carId), rating, onTrackRecordLoaded);
    }
    
    /// <summary>
    /// A failed request shows the internet error. A null record, or one without a trackRecord,
    /// means no opponent was found.
    /// </summary>
    private static void onTrackRecordLoaded(bool status, TrackRecordComplete record)
    {
        LoadingOverlay.Hide();
        if (!status)
        {
            Instance.ScrollViewType.SetActive(true);
            ErrorPanel.Show(ErrorType.InternetIsRequired);
            return;
        }
        if (record != null)
        {
            // The deserialization hook is called by hand before trackRecord is read.
            record.OnAfterDeserialize();
            if (record.trackRecord != null)
            {
                // Kept in a static slot, so it stays reachable after the game scene loads.
                InputScaner.RecordReading = record;
                // The bet view is created once from its prefab beside the type list, reset to unit
                // scale and moved last so that it draws over its siblings.
                if (Instance.ViewBet == null)
                {
                    Instance.ViewBet = Object.Instantiate(Instance.BetViewPrefab, Instance.ScrollViewType.transform.parent);
                    Instance.ViewBet.transform.localScale = Vector3.one;
                    Instance.ViewBet.transform.SetAsLastSibling();
                }
                Instance.ViewBet.SetActive(true);
                Instance.ViewBet.GetComponent<BetView>().initialize(record);
            }
            else
            {
                Instance.ScrollViewType.SetActive(true);
                ErrorPanel.Show(ErrorType.NoOpponent);
            }
        }
        else
        {
            Instance.ScrollViewType.SetActive(true);
            ErrorPanel.Show(ErrorType.NoOpponent);
        }
    }



    /// <summary>
    /// Uses chosenMode from the last onClick_selectMode, and also passes the trace's IsReversed
    /// flag to the loader.
    /// </summary>
    private void startLoading(int traceId, string trackSceneName)
    {
        var trace = GameData.Instance.GameDataBase.GetTraceById(traceId);
        Singleton<GameManager>.Instance.CurrentTraceId = traceId;
        Loader.Instance.SetType(chosenMode);
        Loader.Instance.LoadGameScene(trackSceneName);
        Loader.Instance.SetReverce(trace.IsReversed);
    }

    /// <summary>
    /// Works only after onTrackRecordLoaded has created ViewBet. It takes the stake for the current
    /// type, spends one fuel and loads the track that ChooseMap stored.
    /// </summary>
    public void onClick_GoBet()
    {
        ViewBet.GetComponent<BetView>().TakeBetMoney(Regulation.Instance.GetTypeGame());
        ProfileData.Instance.PlayerData.SpendFuel(1);
        Instance.startLoading(ChosenTrackId, ChosenTrackSceneName);
    }

    /// <summary>
    /// A tap below the multiplayer level is ignored. The multiplayer view is built from its prefab
    /// the first time it is needed.
    /// </summary>
    public void onClick_ChooseBetMode()
    {
        if (ProfileData.Instance.PlayerData.PlayerLevel < multiplayerLevelLock)
            return;
        trackUpgradeMessage.SetActive(false);
        ScrollViewType.SetActive(false);
        if (ScrollViewMultiplayer == null)
        {
            ScrollViewMultiplayer = Object.Instantiate(MultiplayerModeViewPrefab, ScrollViewType.transform.parent);
            ScrollViewMultiplayer.transform.localScale = Vector3.one;
        }

        ScrollViewMultiplayer.SetActive(true);
    }

    public void onClick_ChooseSingleMode()
    {
        ScrollViewSingle.SetActive(true);
        ScrollViewType.SetActive(false);
    }

    /// <summary>
    /// Hands over to the campaign panel, hides the top panel and destroys this menu.
    /// </summary>
    public void onClick_ChooseCampain()
    {
        UIPanelController.Instance._CampainPanel.gameObject.SetActive(true);
        UIPanelController.Instance.TopPanel.gameObject.SetActive(false);
        Destroy(gameObject);
    }

    /// <summary>
    /// Below the league level nothing happens. Otherwise a tournament starts only when the network
    /// is reachable, and the internet error shows if it is not. The panel controller is activated
    /// in both cases.
    /// </summary>
    public static void ChooseTournament()
    {
        if (ProfileData.Instance.PlayerData.PlayerLevel < leagueLevelLock)
            return;

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            ErrorPanel.Show(ErrorType.InternetIsRequired);
        }
        else
            TournamentController.Instance.InitializeTournament();

        UIPanelController.Instance.gameObject.SetActive(true);
    }

    public void onClick_ChooseTournament()
    {
        ChooseTournament();
    }

    public void onClick_selectTrack(int id)
    {
        ScrollViewLevel.SetActive(false);
        ScrollViewType.SetActive(false);
    }

    public void onClick_selectMode(int id)
    {
        // The button ID is cast straight to TypeGame, so it must match the enum's values.
        TypeGame typeGame = (TypeGame)id;
        // The track upgrade message shows for normal and training races and hides for every other
        // type.
        switch (typeGame)
        {
            case TypeGame.DRIFT:
            case TypeGame.TIME:
                trackUpgradeMessage.SetActive(true);
                break;
            case TypeGame.TRAINING_DRIFT:
            case TypeGame.TRAINING_TIME:
                trackUpgradeMessage.SetActive(true);
                break;
            default:
                trackUpgradeMessage.SetActive(false);
                break;
        }
        // Normal and bet races need fuel; training does not. With no fuel, the method returns
        // before the mode is stored, so the previous choice stays.
        switch (typeGame)
        {
            case TypeGame.DRIFT:
            case TypeGame.TIME:
            case TypeGame.BET_TIME:
            case TypeGame.BET_DRIFT:
            case TypeGame.BET_TIME_GOLD:
            case TypeGame.BET_DRIFT_GOLD:
                if (!checkFuel())
                    return;
                break;
        }

        Regulation.Instance.SetTypeGame(id);
        chosenMode = id;
        ScrollViewLevel.SetActive(true);
        ScrollViewType.SetActive(false);
        if (ScrollViewMultiplayer != null)
            ScrollViewMultiplayer.SetActive(false);
        ScrollViewSingle.SetActive(false);

        // Moves the carousel to the remembered track when the level list opens.
        setInitialPositionForTracksScroll();
    }

    public void onClick_purchaceYes()
    {
        Instance.PurchaceChosenTrace();
    }

    /// <summary>
    /// Needs both the data and the view stashed by ChooseMap. The price is charged, and the ID is
    /// added only if absent, so the achievement fires once per track. The view is then activated
    /// and the profile saved. The stash is cleared last, so a repeat call does nothing.
    /// </summary>
    public void PurchaceChosenTrace()
    {
        if (chosenTraceData !=null && chosenTraceView != null)
        {
            Singleton<GameManager>.Instance.Purchase(chosenTraceData.PriceCount, chosenTraceData.MoneyType, MoneySource.Track);
            if(!ProfileData.Instance.PlayerData.purchasedTraces.Contains(chosenTraceData.Id))
            {
                ProfileData.Instance.PlayerData.purchasedTraces.Add(chosenTraceData.Id);
                AchivementsController.TriggerTrackPurchase();
            }

            chosenTraceView.Activate();
            JsonManager.Serialize(true);
            chosenTraceData = null;
            chosenTraceView = null;
        }
    }

    /// <summary>
    /// With no fuel left, leaves through the back button and opens the fuel panel.
    /// </summary>
    private bool checkFuel()
    {
        if (ProfileData.Instance.PlayerData.FuelCount <= 0)
        {
            UIPanelController.Instance.Back.onClick.Invoke();
            FuelPanel.Show();
            return false;
        }
        return true;
    }

    public void onClick_leftTrack()
    {
        currentMapIndex = Mathf.Max(0, currentMapIndex - 1);
        updateTracksList();
    }

    public void onClick_rightTrack()
    {
        // Half the content children count as tracks: 8 children give a maxCount of 4, so the index
        // is clamped to 0 through 3.
        var maxCount = (tracksScroll.content.childCount) * 0.5f;
        currentMapIndex = Mathf.Min((int)maxCount - 1, currentMapIndex + 1);
        updateTracksList();
    }

    /// <summary>
    /// The normalized position is index / (maxCount - 1): with 8 children and index 2, that is 2 /
    /// 3, about 0.67. The arrows hide at either end, and wait keeps this jump from being read as a
    /// swipe.
    /// </summary>
    private void updateTracksList()
    {
        wait = 0.15f;
        var maxCount = (tracksScroll.content.childCount) * 0.5f;
        tracksScroll.normalizedPosition = new Vector2(currentMapIndex / (maxCount - 1), 0);
        left.gameObject.SetActive(currentMapIndex > 0);
        right.gameObject.SetActive(currentMapIndex < maxCount - 1);
    }

    private void setInitialPositionForTracksScroll()
    {
        Debug.Log("Set initial position");
        var maxCount = (tracksScroll.content.childCount) * 0.5f;
        float pos = currentMapIndex / (maxCount - 1);
        tracksScroll.normalizedPosition = new Vector2(pos, 0);
        wait = 0.15f;

        Debug.Log(currentMapIndex + " " + maxCount + " " + pos);
    }

    /// <summary>
    /// A scroll change proposes a neighbour page only while the pointer is pressed and wait has run
    /// out. The sign of the x change picks the direction, so dragging from index 1 toward smaller x
    /// proposes 0. Mathf.Sign gives 1 for no change.
    /// </summary>
    public void onScrollValueChange(Vector2 val)
    {
        direction = Mathf.Sign(val.x - prevVal);
        prevVal = val.x;
        if (Input.touchCount > 0 || Input.GetMouseButton(0))
        {
            if (wait < 0)
            {
                var maxCount = (tracksScroll.content.childCount) * 0.5f;
                swipedMapIndex = (int)Mathf.Clamp(currentMapIndex + direction, 0, maxCount - 1);
                dirtyLevel = true;
            }
        }
    }

    /// <summary>
    /// While wait is still running, any pending swipe state is dropped.
    /// </summary>
    private void Update()
    {
        wait -= Time.deltaTime;
        if (wait > 0)
        {
            dirtyLevel = false;
            dirty = false;
            return;
        }

        if (Input.touchCount > 0 || Input.GetMouseButton(0))
        {
            if (!dirty)
            {
                dirty = true;
            }
        }

        // Once no touches remain, a proposed swipe becomes the current index. The list then eases
        // toward that position, closing a deltaTime * 15 share of the gap each frame (about a
        // quarter at 60 fps). When the gap falls to 0.001 or less, dirty clears.
        if (Input.touchCount == 0 && dirty)
        {
            if (dirtyLevel)
            {
                currentMapIndex = swipedMapIndex;
                dirtyLevel = false;
                Debug.Log(currentMapIndex);
            }

            
            var maxCount = (tracksScroll.content.childCount) * 0.5f;
            var pos = tracksScroll.normalizedPosition.x;
            var target = currentMapIndex / (maxCount - 1);
            float dist = Mathf.Abs(target - pos);
            if (dist > 0.001f)
            {
                tracksScroll.normalizedPosition = new Vector2(Mathf.Lerp(tracksScroll.normalizedPosition.x, target, Time.deltaTime * 15), 0);
                left.gameObject.SetActive(currentMapIndex > 0);
                right.gameObject.SetActive(currentMapIndex < maxCount - 1);
            }
            else
                dirty = false;
        }
    }

}
