/*
 * Drives the garage screen's top-level UI, where each menu button hides the garage view and opens
 * a panel loaded from Resources, and the Back button closes whatever is open and restores the
 * garage. In Awake it wires all button listeners, fills the counter texts and subscribes to fuel
 * changes; Start then replays a pending entry state by invoking button clicks. Each panel is
 * cached in a field that is null while the panel is closed, so Show methods create at most one
 * copy and Hide methods destroy it and clear the field. Counters show owned versus total cars,
 * upgrades, tuning items and fuel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using QuestSystem;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Firebase.Auth;

public class UIPanelController : MonoBehaviour
{
    /// <summary>
    /// Raised with true when the Back button appears and false when it is hidden, so other UI can
    /// react to the garage leaving or returning to its main state.
    /// </summary>
    public static Action<bool> OnShowBackButton;
    [HideInInspector]
    public Button CustomBack;

    #region Counters
    /// <summary>
    /// Each entry is found by its string ID through GetCounters, so the IDs here must match the
    /// literals used in updateGarageCounters and onChangedFuelCount.
    /// </summary>
    [Header("GarageCounters")]
    public GarageCounters[] GarageCounters = new GarageCounters[]
    {
        new GarageCounters("StoreCounter"),
        new GarageCounters("UpgradeCounter"),
        new GarageCounters("TuningCounter"),
        new GarageCounters("FuelCounter"),
    };

    /// <summary>
    /// Linear search by ID that returns the first match, or null when no counter has that ID.
    /// </summary>
    public GarageCounters GetCounters(string id)
    {
        foreach (var counter in GarageCounters)
        {
            if (Equals(counter.ID, id))
                return counter;
        }
        return null;
    }
    #endregion

    /// <summary>
    /// MAIN while the top buttons are shown, DONT_MAIN while a panel or the Back button is active;
    /// set by ShowBack, HideBack and ShowLeaderboard.
    /// </summary>
    public GarageState                      garageState;
    /// <summary>
    /// Assigned in Awake; the static helpers below check it for null so they do nothing when no
    /// garage screen exists.
    /// </summary>
    public static UIPanelController         Instance;
    /// <summary>
    /// Static, so it survives scene loads and tells Start which panel to open automatically when
    /// the garage loads.
    /// </summary>
    public static GarageStartState          StartState;
    public Button                           AutoStore;
    public Button                           Custom;
    public Button                           Upgrade;
    public Button                           Go;
    public Button                           Back;
    public Button                           Settings;
    public Button                           Daily;
    public Button                           Silver;
    public Button                           PrevCar;
    public Button                           NextCar;
    public Button                           Gold;
    public Button                           BankPlus;
    public Button                           FreeGold;
    public Button                           Leaderboard;
    public Button                           FakeButtonTournament;
    public Button                           Fuel;
    public Button                           OpenChest;
    /// <summary>
    /// The private panel fields hold instantiated copies; a null value means that panel is
    /// currently closed.
    /// </summary>
    private RectTransform                   SettingsPanel;
    private RectTransform                   MoneyPanel;
    private RectTransform                   CustomPanel;
    private RectTransform                   UpgradePanel;
    private RectTransform                   AutoStorePanel;
    private RectTransform                   GoPanel;
    public RectTransform                    PanelBars;
    public RectTransform                    SystemPanel;
    public RectTransform                    StatsPanel;
    public RectTransform                    AchivementCarPanel;
    public RectTransform                    TopPanel;
    private RectTransform                   DailyPanel;
    private RectTransform                   LeaderboardPanel;
    private RectTransform                   CampainPanel;
    private RectTransform                   TournamentPanel;
    public Image                            TapFingers;              //image of tap-finger hints for tutorial mode
    public Text fuelCounter;
    /// <summary>
    /// Lazily instantiates the campaign panel under PanelBars on first access and returns the
    /// cached copy afterwards.
    /// </summary>
    public RectTransform _CampainPanel {
        get {
            if (CampainPanel != null) return CampainPanel;
            CampainPanel = Instantiate(Resources.Load<GameObject>("Campain/Panel[Campain]").GetComponent<RectTransform>());
            CampainPanel.SetParent(PanelBars, false);
            return CampainPanel;
        }
        // Only a null assignment has an effect: it destroys the cached panel's GameObject; any
        // other value is ignored.
        set {
            if (value == null)
                Destroy(CampainPanel.gameObject);
        }
    }

    /// <summary>
    /// Same lazy pattern as _CampainPanel, creating the tournament panel under PanelBars on first
    /// access.
    /// </summary>
    public RectTransform _TournamentPanel {
        get {
            if (TournamentPanel != null) return TournamentPanel;
            
                TournamentPanel = Instantiate(Resources.Load<GameObject>("UI/Panel[Tournament]").GetComponent<RectTransform>());
                TournamentPanel.SetParent(PanelBars, false);
            
            return TournamentPanel;
        }
        set {
            // Assigning null destroys the panel if it exists and also clears the tournament's
            // active flag, so a later Start will not re-enter tournament mode.
            if (value == null)
            {
                if (TournamentPanel != null) Destroy(TournamentPanel.gameObject);
                TournamentController.Instance.IsActiveTournament = false;
            }
        }
    }
    void            Awake()
    {
        // Listeners are wired here rather than in Start so they already exist when Start simulates
        // button clicks.
        Instance = this;
        DefaultListeners();
        UpdateGarageCounters();
        // Removed again in OnDestroy so the profile's event does not keep calling into a destroyed
        // controller.
        ProfileData.Instance.PlayerData.OnChangeFuelCount += onChangedFuelCount;
        UpdateFuelCounter();
    }

    IEnumerator       Start()
    {
        HideBack();
        // An active tournament overrides whatever StartState was set, so the garage always reopens
        // the tournament selection in that case.
        if (TournamentController.Instance.IsActiveTournament) StartState = GarageStartState.Tournament;
        switch (StartState)
        {
            case GarageStartState.Upgrade:
                // The short wait defers the simulated click until after startup; the click runs
                // the button's full listener chain, hiding the garage and showing Back just as a
                // real tap would.
                yield return new WaitForSeconds(0.1f);
                Upgrade.onClick.Invoke();
                break;

            case GarageStartState.Bet:
                yield return new WaitForSeconds(0.1f);
                Go.onClick.Invoke();
                // Go opens the map selection panel first, then this switches it into betting mode.
                MapSelectionUI.GoBet();
                break;
            case GarageStartState.Tournament:
                yield return new WaitForSeconds(0.1f);
                Go.onClick.Invoke();               
                MapSelectionUI.ChooseTournament();
                break;
        }

        // A pending quest reward popup shows the current quest's first reward once, then the flag
        // is cleared so it is not shown again.
        if (TournamentQuestController.Instance.IsQuestRewardPopupAdd)
        {
            RewardPanel.Show(TournamentQuestController.Instance.CurrentQuest.Reward[0], 1);
            TournamentQuestController.Instance.IsQuestRewardPopupAdd = false;
        }
       
        if (TournamentQuestController.Instance.IsSeasonRewardPopupAdd != null)
        {
           
            // The pending season reward is looked up with the key true to get an index into
            // SeasonRewards, and the field is reset to null after showing it.
            RewardPanel.Show(TournamentManager.Instance.SeasonRewards[TournamentQuestController.Instance.IsSeasonRewardPopupAdd[true]], 1);
            TournamentQuestController.Instance.IsSeasonRewardPopupAdd = null;
        }
        

        yield return null;
    }

    void            OnEnable()
    {
        // Runs on every reactivation, for example when Back re-enables this object, so arrows and
        // counters reflect changes made in the closed panel.
        UpdateArrows();
        UpdateGarageCounters();
        var outsideTutorial = !GameManager.Instance.IsActiveTutorial;
        // During the tutorial counters, stats and the achievement panel are hidden, and the chest
        // button is forced off.
        foreach (var counter in GarageCounters)
            if (counter.body != null) counter.body.gameObject.SetActive(outsideTutorial);
        StatsPanel.gameObject.SetActive(outsideTutorial);
        AchivementCarPanel.gameObject.SetActive(outsideTutorial);
        if (!outsideTutorial) OpenChest.gameObject.SetActive(false);
        // In campaign mode the garage hands over to the campaign panel: it shows that panel, hides
        // the top panel and deactivates this object.
        if (CampainManager.Instance.IsACampain)
        {
            _CampainPanel.gameObject.SetActive(true);
            TopPanel.gameObject.SetActive(false);
            gameObject.SetActive(false);
        }
       
    }

    public void     ShowMainPanel()
    {
        // Routes through the Back button's click so every close step in ClickBack runs, not just
        // reactivating the screen.
        Back.onClick.Invoke();
    }



    public void     DefaultListeners()
    {
        // Every menu button first gets HideScreen, so the garage view is deactivated before the
        // button's own show handler adds its panel.
        UnityEngine.Events.UnityAction ClickHideScreen = HideScreen;
        AutoStore.onClick.AddListener(ClickHideScreen);
        Custom.onClick.AddListener(ClickHideScreen);
        Upgrade.onClick.AddListener(ClickHideScreen);
        Go.onClick.AddListener(ClickHideScreen);
        Settings.onClick.AddListener(ClickHideScreen);
        Daily.onClick.AddListener(ClickHideScreen);
        Silver.onClick.AddListener(ClickHideScreen);
        Gold.onClick.AddListener(ClickHideScreen);
        BankPlus.onClick.AddListener(ClickHideScreen);
        FakeButtonTournament.onClick.AddListener(ClickHideScreen);
        Leaderboard.onClick.AddListener(ClickHideScreen);


        // Order matters: ShowScreen reactivates the garage before the rest run, then each Hide
        // step closes its panel if one is open. HideDaily and HideLeaderboard call ShowMainPanel,
        // which invokes this same chain again; the nested run ends because they clear their field
        // first, so the inner pass sees null.
        UnityEngine.Events.UnityAction ClickBack = ShowScreen;
        ClickBack += HideBack;
        ClickBack += HideSettings;
        ClickBack += HideDaily;
        ClickBack += HideMoneyStore;
        ClickBack += HideUpgrade;
        ClickBack += HideAutostore;
        ClickBack += HideCustom;
        ClickBack += HideGo;
        ClickBack += HideLeaderboard;
        ClickBack += FuelPanel.Hide;
        ClickBack += BestResultsUI.UpdateUI;
        ClickBack += HideTournament;
        Back.onClick.AddListener(ClickBack);

        // Most menu buttons combine their Show handler with ShowBack, so opening a panel also
        // reveals Back and hides the top buttons.
        UnityEngine.Events.UnityAction ClickSetting = ShowSettings;
        ClickSetting += ShowBack;
        Settings.onClick.AddListener(ClickSetting);

        UnityEngine.Events.UnityAction ClickDaily = ShowBack;
        ClickDaily += ShowDaily;
        Daily.onClick.AddListener(ClickDaily);

        UnityEngine.Events.UnityAction ClickSilverShop = ShowMoneyStore;
        ClickSilverShop += ShowBack;
        Silver.onClick.AddListener(ClickSilverShop);

        UnityEngine.Events.UnityAction ClickGoldShop = ShowGoldStore;
        ClickGoldShop += ShowBack;
        Gold.onClick.AddListener(ClickGoldShop);
       
        // BankPlus opens the same money bar as Gold, on the gold tab.
        UnityEngine.Events.UnityAction ClickBankPlusShop = ShowGoldStore;
        ClickBankPlusShop += ShowBack;
        BankPlus.onClick.AddListener(ClickBankPlusShop);

        UnityEngine.Events.UnityAction ClickAutoStore = ShowAutostore;
        ClickAutoStore += ShowBack;
        AutoStore.onClick.AddListener(ClickAutoStore);

        UnityEngine.Events.UnityAction ClickCustom = ShowCustom;
        ClickCustom += ShowBack;
        Custom.onClick.AddListener(ClickCustom);

        UnityEngine.Events.UnityAction ClickUpgrade = ShowUpgrade;
        ClickUpgrade += ShowBack;
        Upgrade.onClick.AddListener(ClickUpgrade);

        UnityEngine.Events.UnityAction ClickGo = ShowGo;
        ClickGo += ShowBack;
        Go.onClick.AddListener(ClickGo);

        // Fuel gets no HideScreen or ShowBack, so the fuel panel opens on top of the garage
        // without leaving the main state.
        UnityEngine.Events.UnityAction ClickFuel = FuelPanel.Show;
        Fuel.onClick.AddListener(ClickFuel);

        UnityEngine.Events.UnityAction ClickFakeButtonTournament = ShowTournament;
        ClickFakeButtonTournament += ShowBack;
        FakeButtonTournament.onClick.AddListener(ClickFakeButtonTournament);

        // Leaderboard skips ShowBack; ShowLeaderboard hides the top buttons and sets DONT_MAIN
        // itself but leaves Back hidden.
        UnityEngine.Events.UnityAction ClickLeaderboard = ShowLeaderboard;
        Leaderboard.onClick.AddListener(ClickLeaderboard);
    }

    void            ShowTournament()
    {
        // Reading the property creates the panel on first use.
        _TournamentPanel.gameObject.SetActive(true);
    }

    void            HideTournament()
    {
        // Tested on the backing field so the property getter does not create a panel just to
        // destroy it.
        if (TournamentPanel)
        {
            _TournamentPanel = null;
        }

        gameObject.SetActive(true);
    }

    void            HideScreen()
    {
        gameObject.SetActive(false);
    }

    void            ShowScreen()
    {
        gameObject.SetActive(true);
    }

    //this show fon of panel, fon include 2 buttons (back&exit)
    public void     ShowBack()
    {
        // Moves the system panel to x 192 to make room for the Back button, hides the top buttons
        // and marks the garage as not in its main state.
        SystemPanel.anchoredPosition = new Vector2(192,SystemPanel.anchoredPosition.y);
        Back.gameObject.SetActive(true);
        HideTopButtons();
        garageState = GarageState.DONT_MAIN;
        if (OnShowBackButton != null)
            OnShowBackButton(true);
    }

    public void     HideBack()
    {
        // Reverses ShowBack: the system panel returns to x 95, top buttons come back and the state
        // becomes MAIN.
        SystemPanel.anchoredPosition = new Vector2(95,SystemPanel.anchoredPosition.y);
        Back.gameObject.SetActive(false);
        ShowTopButtons();
        garageState = GarageState.MAIN;
        if (OnShowBackButton != null)
            OnShowBackButton(false);
    }

    public void     HideAllTopButtons()
    {
        // Unlike HideBack this leaves garageState unchanged and fires no event.
        Back.gameObject.SetActive(false);
        HideTopButtons();
    }


    void            ShowSettings()
    {
        // Only the first call instantiates the panel as a sibling of this object; later calls
        // reuse the open one.
        if (SettingsPanel == null)
        {
            SettingsPanel = Resources.Load<RectTransform>("UI/Panel[Settings]");
            SettingsPanel = Instantiate <RectTransform>(SettingsPanel, transform.parent);
            SettingsPanel.gameObject.SetActive(true);
        }

        // Toggles the tap-finger hint alpha; HideSettings toggles it back, so a show/hide pair
        // restores the original alpha.
        SetAlphaTapFingers();
    }

    void            HideSettings()
    {
        if (SettingsPanel != null)
        {
            SettingsPanel.gameObject.SetActive(false);
            Destroy(SettingsPanel.gameObject);
            SettingsPanel = null;
            SetAlphaTapFingers();
        }
    }

    void            ShowLeaderboard()
    {
        if (LeaderboardPanel == null)
        {
            LeaderboardPanel = Resources.Load<RectTransform>("UI/Panel[Leaderboard]");
            // Parented two levels up, unlike the other panels, which sit beside this object under
            // its parent.
            LeaderboardPanel = Instantiate<RectTransform>(LeaderboardPanel, transform.parent.parent);
            LeaderboardPanel.gameObject.SetActive(true);
        }

        HideTopButtons();
        garageState = GarageState.DONT_MAIN;
    }

    public void     HideLeaderboard()
    {
        if (LeaderboardPanel != null)
        {
            LeaderboardPanel.gameObject.SetActive(false);
            Destroy(LeaderboardPanel.gameObject);
            LeaderboardPanel = null;
            // Returns to the garage through the Back chain after the panel is gone.
            ShowMainPanel();
        }
    }

    public void     ShowDaily()
    {
        Debug.Log("Show daily: initialized time=" + NetworkTime.Initialized);
        // The daily gift panel only opens when network time is initialized and the bonus check has
        // finished; otherwise the click is undone by returning to the main panel.
        if (NetworkTime.Initialized && DailyBonusChecker.BonusChecked)
        { 
            if (DailyPanel == null)
            {
                DailyPanel = Resources.Load<RectTransform>("UI/Panel[DailyGift]");
                DailyPanel = Instantiate<RectTransform>(DailyPanel, transform.parent);
                DailyPanel.gameObject.SetActive(true);
            }
        }
        else
        {
            ShowMainPanel();
        }
    }

    public void     HideDaily ()
    {
        if (DailyPanel != null)
        {
            DailyPanel.gameObject.SetActive(false);
            Destroy(DailyPanel.gameObject);
            DailyPanel = null;
            // Runs the Back chain; the nested HideDaily call does nothing because DailyPanel is
            // already null.
            ShowMainPanel();
        }
    }

    void            ShowMoneyStore() //Silver
    {
        // Silver and Gold share one MoneyPanel, so the tab is chosen only when the panel is first
        // created; a second click while it is open keeps the current tab.
        if (MoneyPanel == null)
        {
            MoneyPanel = Resources.Load<RectTransform>("UI/Panel[RightMoneyBar]");
            MoneyPanel = Instantiate<RectTransform>(MoneyPanel, transform.parent);
            MoneyPanel.gameObject.SetActive(true);

            var bank = MoneyPanel.GetComponent<BankUI>();
            // Selects the silver tab on the freshly created bank panel.
            bank.onClick_silver();
        }
    }

    void            ShowGoldStore() //Golds
    {
        if (MoneyPanel == null)
        {
            MoneyPanel = Resources.Load<RectTransform>("UI/Panel[RightMoneyBar]");
            MoneyPanel = Instantiate<RectTransform>(MoneyPanel, transform.parent);
            MoneyPanel.gameObject.SetActive(true);

            var bank = MoneyPanel.GetComponent<BankUI>();
            // Selects the gold tab on the freshly created bank panel.
            bank.onClick_gold();
        }
    }

    void            HideMoneyStore()
    {
        if (MoneyPanel != null)
        {
            // Each Hide method deactivates, destroys and nulls its panel so the next Show creates
            // a fresh copy.
            MoneyPanel.gameObject.SetActive(false);
            Destroy(MoneyPanel.gameObject);
            MoneyPanel = null;
        }
    }

    void            ShowAutostore()
    {
        if (AutoStorePanel == null)
        {
            AutoStorePanel = Resources.Load<RectTransform>("UI/Panel[AutoStore]");
            AutoStorePanel = Instantiate<RectTransform>(AutoStorePanel, transform.parent);
            AutoStorePanel.gameObject.SetActive(true);
        }
    }

    void            HideAutostore()
    {
        if (AutoStorePanel != null)
        {
            AutoStorePanel.gameObject.SetActive(false);
            Destroy(AutoStorePanel.gameObject);
            AutoStorePanel = null;
        }
    }

    void            ShowCustom()
    {
        if(CustomPanel == null)
        {
            CustomPanel = Resources.Load<RectTransform>("UI/Panel[Customization]");
            CustomPanel = Instantiate<RectTransform>(CustomPanel, transform.parent);
            CustomPanel.gameObject.SetActive(true);
        }
    }

    void            HideCustom()
    {
        if (CustomPanel != null)
        {
            CustomPanel.gameObject.SetActive(false);
            Destroy(CustomPanel.gameObject);
            CustomPanel = null;
        }
    }

    void            ShowUpgrade()
    {
        if (UpgradePanel == null)
        {
            UpgradePanel = Resources.Load<RectTransform>("UI/Panel[Upgrade]");
            UpgradePanel = Instantiate<RectTransform>(UpgradePanel, transform.parent);
            UpgradePanel.gameObject.SetActive(true);
            // Notifies the quest system once per opening of the upgrade panel, only when a quest
            // manager exists.
            if (QuestManager.Instance != null) QuestManager.Instance.ActionGarageUpgradeMenu();
        }
    }

    void            HideUpgrade()
    {
        if (UpgradePanel != null)
        {
            UpgradePanel.gameObject.SetActive(false);
            Destroy(UpgradePanel.gameObject);
            UpgradePanel = null;
        }
    }

    void            ShowGo()
    {
        if (GoPanel == null)
        {
            GoPanel = Resources.Load<RectTransform>("UI/Panel[MapSelection]");
            GoPanel = Instantiate<RectTransform>(GoPanel, transform.parent);
            GoPanel.gameObject.SetActive(true);
        }

        // Toggles the hint alpha like ShowSettings; HideGo toggles it back.
        SetAlphaTapFingers();
    }

    void            HideGo()
    {
        if (GoPanel != null)
        {
            GoPanel.gameObject.SetActive(false);
            Destroy(GoPanel.gameObject);
            GoPanel = null;
            SetAlphaTapFingers();
        }
    }

    void            HideTopButtons()
    {
        // Buttons are made non-interactable as well as hidden; FreeGold is left unchanged here
        // although ShowTopButtons activates it.
        Leaderboard.interactable = Fuel.interactable = Settings.interactable = Daily.interactable = false;
        Leaderboard.gameObject.SetActive(false);
        Fuel.gameObject.SetActive(false);
        Settings.gameObject.SetActive(false);
        Daily.gameObject.SetActive(false);
    }

    /// <summary>
    /// Re-shows only the fuel button while the other top buttons stay hidden, placing it at x 96
    /// instead of its usual x 280.
    /// </summary>
    public static void ShowFuelButton()
    {
        if(Instance != null) 
        {
            Instance.Fuel.gameObject.SetActive(true);
            Instance.Fuel.interactable = true;
            (Instance.Fuel.transform as RectTransform).anchoredPosition = new Vector2(96, -30);
        }
    }

	/// <summary>
	/// Restores the top buttons to their main-state layout, putting the fuel button back at x 280
	/// and also activating FreeGold.
	/// </summary>
	void            ShowTopButtons()
	{
		Leaderboard.interactable = Fuel.interactable = Settings.interactable = Daily.interactable = true;
		Leaderboard.gameObject.SetActive(true);
        
        Fuel.gameObject.SetActive(true);
        (Fuel.transform as RectTransform).anchoredPosition = new Vector2(280, -30);

        FreeGold.gameObject.SetActive(true);
		Settings.gameObject.SetActive(true);
		Daily.gameObject.SetActive(true);
	}

    /// <summary>
    /// Flips alpha between fully opaque and 0.6: an alpha of exactly 1 becomes 0.6, and any other
    /// value, including 0.6, becomes 1.
    /// </summary>
    void SetAlphaTapFingers()
    {
        Color tempColor = TapFingers.color;
        if (tempColor.a == 1)
        {
            tempColor.a = 0.6f;
        }
        else
        {
            tempColor.a = 1f;
        }
        TapFingers.color = tempColor;
    }

    void OnDestroy()
    {
        ProfileData.Instance.PlayerData.OnChangeFuelCount -= onChangedFuelCount;
    }

    /// <summary>
    /// The count argument is not used; the text is rebuilt from the profile's current fuel and the
    /// configured maximum, for example 3 of 5 shows "3/5".
    /// </summary>
    void onChangedFuelCount(int count)
    {
        var counter = GetCounters("FuelCounter");
        counter.body.text = $"{ProfileData.Instance.PlayerData.FuelCount}/{GameData.Instance.GameDataBase.FuelData.MaxCount}";

        // Keeps the separate fuelCounter text in step with the garage counter.
        UpdateFuelCounter();
    }

    /// <summary>
    /// Static entry point so other screens can refresh the counters; it does nothing when no garage
    /// controller exists.
    /// </summary>
    public static void UpdateGarageCounters()
    {
        if (Instance != null) Instance.updateGarageCounters();
    }

    void updateGarageCounters()
    {
        int ownedCarCount;
        int totalCarCount;
        
        var counter = GetCounters("StoreCounter");
        ReturnPlayerCars(out ownedCarCount, out totalCarCount);
        // Shows cars owned outright against the total in the game database, for example "2/12".
        counter.body.text = string.Format("{0}/{1}",ownedCarCount,totalCarCount);

        counter = GetCounters("UpgradeCounter");
        int UpgradeCount;
        int UpgradeMaxCount;
        // Reports the current car's upgrade progress summed over its five upgrade stats.
        returnPlayerCustomUpgradeCount(out UpgradeCount, out UpgradeMaxCount);
        counter.body.text = string.Format("{0}/{1}", UpgradeCount, UpgradeMaxCount);

        counter = GetCounters("TuningCounter");
        int playerDiscColorCount;
        int gameDiscColorCount;
        // Purchased discs and colors of the current car against all available ones.
        returnTuningCounts(out playerDiscColorCount, out gameDiscColorCount);
        counter.body.text = string.Format("{0}/{1}", playerDiscColorCount, gameDiscColorCount);

        counter = GetCounters("FuelCounter");
        counter.body.text = $"{ProfileData.Instance.PlayerData.FuelCount}/{GameData.Instance.GameDataBase.FuelData.MaxCount}";
    }

    void ReturnPlayerCars(out int ownedCount, out int totalCount)
    {
        ownedCount = 0;
        // Only fully owned cars count, so cars held under another RentType are left out of the
        // owned total.
        foreach (var car in ProfileData.Instance.PlayerData.CarsFixed)
            if (car.Value.RentType == RentType.FULL) ownedCount++;
        totalCount = GameData.Instance.GameDataBase.AutomobileNumber();
    }

    void returnPlayerCustomUpgradeCount(out int currentCount, out int totalCount)
    {
        // Each stat's maximum is five per tier up to and including its current tier, so a stat
        // whose tier is 1 allows (1 + 1) * 5 = 10.
        int totalSuspensionCount = (UpgradeUi.GetCurrentTear(ProfileData.CurrentCar.IndexLevelSuspension) + 1) * 5;
        int totalMassCount = (UpgradeUi.GetCurrentTear(ProfileData.CurrentCar.IndexLevelMass) + 1) * 5;
        int totalMotorCount = (UpgradeUi.GetCurrentTear(ProfileData.CurrentCar.IndexLevelMotor) + 1) * 5;
        int totalWheelsCount = (UpgradeUi.GetCurrentTear(ProfileData.CurrentCar.IndexLevelWheels) + 1) * 5;
        int totalTurboCount = (UpgradeUi.GetCurrentTear(ProfileData.CurrentCar.IndexLevelTurbo) + 1) * 5;

        // The current count is the level index minus its tier; for a level of 7 in tier 1 this
        // gives 6, so that stat adds 6 of 10 to the totals.
        int currentSuspensionCount = ProfileData.CurrentCar.IndexLevelSuspension - UpgradeUi.GetCurrentTear(ProfileData.CurrentCar.IndexLevelSuspension);
        int currentMassCount = (ProfileData.CurrentCar.IndexLevelMass - UpgradeUi.GetCurrentTear(ProfileData.CurrentCar.IndexLevelMass));
        int currentMotorCount = (ProfileData.CurrentCar.IndexLevelMotor - UpgradeUi.GetCurrentTear(ProfileData.CurrentCar.IndexLevelMotor));
        int currentWheelsCount = ProfileData.CurrentCar.IndexLevelWheels - UpgradeUi.GetCurrentTear(ProfileData.CurrentCar.IndexLevelWheels);
        int currentTurboCount = (ProfileData.CurrentCar.IndexLevelTurbo - UpgradeUi.GetCurrentTear(ProfileData.CurrentCar.IndexLevelTurbo));

        currentCount = currentSuspensionCount + currentMassCount + currentMotorCount + currentWheelsCount + currentTurboCount;
        totalCount = totalSuspensionCount + totalMassCount + totalMotorCount + totalWheelsCount + totalTurboCount;
    }

    void returnTuningCounts(out int purchasedCount, out int totalCount)
    {
        purchasedCount = 0;
        // Counts true flags in both purchase arrays; the total is their combined length, so 2 of 5
        // discs and 1 of 4 colors give "3/9".
        foreach (var purchased in ProfileData.CurrentCar.IsDiskPurchased)
            if (purchased) purchasedCount++;
        foreach (var purchased in ProfileData.CurrentCar.IsColorPurchased)
            if (purchased) purchasedCount++;

        totalCount = ProfileData.CurrentCar.IsDiskPurchased.Length +
            ProfileData.CurrentCar.IsColorPurchased.Length;
    }


    public static void UpdateArrows()
    {
        if (Instance != null) 
        {
			// Previous and next car arrows appear only when the player has more than one car.
			var show = ProfileData.Instance.PlayerData.GetCarsNumber() > 1;
			Instance.PrevCar.gameObject.SetActive(show);
			Instance.NextCar.gameObject.SetActive(show);
        }
    }

    public static void UpdateFuelCounter()
    {
        if (Instance != null)
        {
            // Uses the same "current/max" fuel format as the garage fuel counter.
            Instance.fuelCounter.text = $"{ProfileData.Instance.PlayerData.FuelCount}/{GameData.Instance.GameDataBase.FuelData.MaxCount}";
        }
    }
}
