/*
 * Drives the tournament screen in the garage. The T_ classes group Inspector references for each
 * panel, and UITournament, reachable through the static Instance, fills them in. On enable it
 * finds the tournament camera, places it according to the current car, lights the garage unless
 * the chest popup is open, and registers itself with TournamentController. It then runs
 * Initialize, which shows the current quest's reward together with either a per-second timer or a
 * progress count. The partnership and chest buttons each add a clone of the shared back button,
 * whose handler undoes the change and returns the tournament state to MAIN.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;

/// <summary>
/// Inspector grouping for the season header image, title and timer.
/// </summary>
[Serializable]
public class T_SeasonPanel
{
    public Image BackGroundImage;
    public Text SeasonText;
    public Text SeasonTimer;
}
/// <summary>
/// Reward panel references; Initialize shows either _Image or _RawImage depending on the reward
/// type and fills the value and counter texts.
/// </summary>
[Serializable]
public class T_RewardPanel
{
    public Image PanelImage;
    public Image _Image;
    public RawImage _RawImage;
    public Text RewardText;
    public Text CounterRewardText;
    public Text Value_RewardText;
}
/// <summary>
/// League cup image plus name and score texts.
/// </summary>
[Serializable]
public class T_LeaguePanel
{
    public Image CupImage;
    public Text LeagueText;
    public Text LeagueScore;
}
[Serializable]
public class T_ButtonPanel
{
    public RectTransform ButtonsPanel;
    public Button LeaderButton;
    public Button GoButton;
}
/// <summary>
/// For each of the five upgrade parts an icon, a tier badge and a rating text, plus the overall car
/// rating, all filled by UpdateStats.
/// </summary>
[Serializable]
public class T_UpgradePanel
{
    public Image MotorImage;
    public Image SuspensionImage;
    public Image WheelImage;
    public Image MassImage;
    public Image TurboImage;

    public Image I_MotorRating;
    public Image I_SuspensionRating;
    public Image I_WheelRating;
    public Image I_MassRating;
    public Image I_TurboRating;

    public Text T_MotorRating;
    public Text T_SuspensionRating;
    public Text T_WheelRating;
    public Text T_MassRating;
    public Text T_TurboRating;
    public Text T_CarRating;
    
}


public class UITournament : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null while no tournament screen exists;
    /// HideTempBack checks for that.
    /// </summary>
    public static UITournament Instance;
    public T_SeasonPanel SeasonPanel;
    public T_LeaguePanel LeaguePanel;
    public T_RewardPanel RewardPanel;
    public T_UpgradePanel UpgradePanel;
    public T_ButtonPanel ButtonPanel;
    public GameObject MainPanel;
    public UIParthnership Parthnership;
    public GameObject LeaderboardPanel;
    /// <summary>
    /// Clone of the shared back button made by OnClick_Parthnership or OnClick_Chest; only the
    /// latest clone is held.
    /// </summary>
    Button tempBtn;

    public Button ChestButton;


    public Sprite[] Cups;

    /// <summary>
    /// Handle of the timer coroutine from Initialize, kept so UpdateUI can stop it before a new one
    /// starts.
    /// </summary>
    public Coroutine UICoroutine;

    private void Awake()
    {
        Instance = this;
    }
    private void OnDestroy()
    {
        if (TournamentQuestController.Instance != null)
        {
            // The quest controller's coroutines are stopped together with this screen's own.
            TournamentQuestController.Instance.StopAllCoroutines();
        }
        StopAllCoroutines();
        Instance = null;

    }
    public void onClick_leaderboard()
    {
        LeaderboardPanel.SetActive(true);
        TournamentController.Instance.TournamentState = TournamentState.LEADERBOARD;
    }
    /// <summary>
    /// Waits a second before each update, so the counter keeps its old text for the first second;
    /// the state is fixed when the loop starts, and the loop ends once the component is disabled.
    /// </summary>
    IEnumerator ActiveTimerOrCount(QuestState state)
    {
        while (enabled )
        {
            yield return new WaitForSeconds(1);
            RewardPanel.CounterRewardText.text = TournamentQuestController.Instance.Timer(state);
            Debug.Log("Coroutine :ActiveTimerOrCount");
        }
    }
    
    public void OnClick_Parthnership()
    {
        Parthnership.gameObject.SetActive(true);
        MainPanel.SetActive(false);
        // The clone is placed beside the real back button without keeping world position, so it
        // takes the same local layout.
        tempBtn = Instantiate(UIPanelController.Instance.Back);
        tempBtn.transform.SetParent(UIPanelController.Instance.Back.transform.parent, false);
        // Sorting override on the canvas holding the car arrows is switched off while the
        // sub-panel is open and back on in the matching back handler.
        UIPanelController.Instance.PrevCar.transform.parent.GetComponent<Canvas>().overrideSorting = false;
        tempBtn.onClick.AddListener(OnClick_ParthnershipBack);
        TournamentController.Instance.TournamentState = TournamentState.PARTHNERSHIP;
    }
    /// <summary>
    /// Lets other code remove the temporary back button without holding a reference to this screen.
    /// </summary>
    public static void HideTempBack()
    {
        if (Instance != null && Instance.tempBtn != null)
        {
            Destroy(Instance.tempBtn.gameObject);
        }
    }
    /// <summary>
    /// Unlike the partnership button, this leaves the tournament state unchanged until
    /// OnClick_ChestBack sets it to MAIN.
    /// </summary>
    public void OnClick_Chest()
    {
        ChestsPopup.Show();
        tempBtn = Instantiate(UIPanelController.Instance.Back);
        tempBtn.transform.SetParent(UIPanelController.Instance.Back.transform.parent, false);
        UIPanelController.Instance.PrevCar.transform.parent.GetComponent<Canvas>().overrideSorting = false;
        tempBtn.onClick.AddListener(OnClick_ChestBack);
    }
    public void OnClick_ChestBack()
    {
        ChestsPopup.Hide();
        Destroy(tempBtn.gameObject);
        UIPanelController.Instance.PrevCar.transform.parent.GetComponent<Canvas>().overrideSorting = true;
        TournamentController.Instance.TournamentState = TournamentState.MAIN;
    }
    public void OnClick_ParthnershipBack()
    {
        Parthnership.gameObject.SetActive(false);
        UIPanelController.Instance.PrevCar.transform.parent.GetComponent<Canvas>().overrideSorting =true;
        MainPanel.SetActive(true);
        TournamentController.Instance.TournamentState = TournamentState.MAIN;
        Destroy(tempBtn.gameObject);
    }

    /// <summary>
    /// Reads the current car's five part levels and refreshes the camera, ratings and sprites for
    /// them.
    /// </summary>
    public void UpdateStats()
    {

        int Motor = ProfileData.CurrentCar.IndexLevelMotor;
        int Suspension = ProfileData.CurrentCar.IndexLevelSuspension;
        int Wheel = ProfileData.CurrentCar.IndexLevelWheels;
        int Mass = ProfileData.CurrentCar.IndexLevelMass;
        int Turbo = ProfileData.CurrentCar.IndexLevelTurbo;
        
        // Car 34 gets a camera placed further back and higher; the positions match those in
        // OnEnable.
        if (ProfileData.CurrentCar.carId == 34)
        {
            TournnamentCamera.transform.position = new Vector3(-6.8f, 2.8f, 13f);
        }
        else
        {
            TournnamentCamera.transform.position = new Vector3(-4.4f, 1.9f, 7.8f);
        }

        UpgradePanel.T_CarRating.text = Singleton<GameManager>.Instance.CurrentCar.Stars.ToString();

        // A part with a tier above zero shows GetUiTear(tier, level); otherwise the raw level is
        // shown, e.g. level 3 at tier 0 shows "3".
        UpgradePanel.T_MotorRating.text = UpgradeUi.GetCurrentTear(Motor) > 0 ? UpgradeUi.GetUiTear(UpgradeUi.GetCurrentTear(Motor), Motor).ToString() : Motor.ToString();
        UpgradePanel.T_SuspensionRating.text = UpgradeUi.GetCurrentTear(Suspension) > 0 ? UpgradeUi.GetUiTear(UpgradeUi.GetCurrentTear(Suspension), Suspension).ToString() : Suspension.ToString();
        UpgradePanel.T_WheelRating.text = UpgradeUi.GetCurrentTear(Wheel) > 0 ? UpgradeUi.GetUiTear(UpgradeUi.GetCurrentTear(Wheel), Wheel).ToString() : Wheel.ToString();
        UpgradePanel.T_MassRating.text = UpgradeUi.GetCurrentTear(Mass) > 0 ? UpgradeUi.GetUiTear(UpgradeUi.GetCurrentTear(Mass), Mass).ToString() : Mass.ToString();
        UpgradePanel.T_TurboRating.text = UpgradeUi.GetCurrentTear(Turbo) > 0 ? UpgradeUi.GetUiTear(UpgradeUi.GetCurrentTear(Turbo), Turbo).ToString() : Turbo.ToString();

        // Sprites come from Resources by part and tier, e.g. "Details/MOTOR_2" for tier 2.
        UpgradePanel.MotorImage.sprite = UpdateSprite("MOTOR", UpgradeUi.GetCurrentTear(ProfileData.CurrentCar.IndexLevelMotor));
        UpgradePanel.SuspensionImage.sprite = UpdateSprite("SUSPENSION", UpgradeUi.GetCurrentTear(ProfileData.CurrentCar.IndexLevelSuspension));
        UpgradePanel.WheelImage.sprite = UpdateSprite("WHEELS", UpgradeUi.GetCurrentTear(ProfileData.CurrentCar.IndexLevelWheels));
        UpgradePanel.MassImage.sprite = UpdateSprite("MASS", UpgradeUi.GetCurrentTear(ProfileData.CurrentCar.IndexLevelMass));
        UpgradePanel.TurboImage.sprite = UpdateSprite("TURBO", UpgradeUi.GetCurrentTear(ProfileData.CurrentCar.IndexLevelTurbo));

        UpgradePanel.I_MotorRating.sprite = UpdateSprite("UPGRADE_LEVEL", UpgradeUi.GetCurrentTear(ProfileData.CurrentCar.IndexLevelMotor));
        UpgradePanel.I_SuspensionRating.sprite = UpdateSprite("UPGRADE_LEVEL", UpgradeUi.GetCurrentTear(ProfileData.CurrentCar.IndexLevelSuspension));
        UpgradePanel.I_WheelRating.sprite = UpdateSprite("UPGRADE_LEVEL", UpgradeUi.GetCurrentTear(ProfileData.CurrentCar.IndexLevelWheels));
        UpgradePanel.I_MassRating.sprite = UpdateSprite("UPGRADE_LEVEL", UpgradeUi.GetCurrentTear(ProfileData.CurrentCar.IndexLevelMass));
        UpgradePanel.I_TurboRating.sprite = UpdateSprite("UPGRADE_LEVEL", UpgradeUi.GetCurrentTear(ProfileData.CurrentCar.IndexLevelTurbo));
    }


    /// <summary>
    /// Returns whatever Resources.Load finds at the path, which is null when no sprite exists
    /// there.
    /// </summary>
    public Sprite UpdateSprite(string name, int tear)
    {
        return Resources.Load<Sprite>("Details/" + name + "_" + tear.ToString());
    }

    private Sprite LoadMoneySprite(int subIndex)
    {
        // SubIndex 1 gives the gold sprite; every other value, including 0, falls back to silver.
        switch (subIndex)
        {
            case 1: return Resources.Load<Sprite>("UI/MoneyReward/Gold");
            default: return Resources.Load<Sprite>("UI/MoneyReward/Silver");
        }
    }

    /// <summary>
    /// Undoes this screen's camera, light and canvas sorting changes and removes this handler and
    /// UpdateStats from the shared buttons.
    /// </summary>
    void OnClick_Back()
    {
        TournnamentCamera.enabled = false;
        GarageTournamentManager.SwitchLight(false);
        UIPanelController.Instance.PrevCar.transform.parent.GetComponent<Canvas>().overrideSorting = false;
        UIPanelController.Instance.Back.onClick.RemoveListener(OnClick_Back);
        UIPanelController.Instance.NextCar.onClick.RemoveListener(UpdateStats);
        UIPanelController.Instance.PrevCar.onClick.RemoveListener(UpdateStats);
    }
    [SerializeField]
    Camera TournnamentCamera;
    private void OnEnable()
    {
        // The camera is looked up by tag on every enable, overwriting the serialized reference.
        TournnamentCamera = GameObject.FindGameObjectWithTag("TournamentCamera").GetComponent<Camera>(); 
        TournnamentCamera.enabled = true;
        
        
        if (ProfileData.CurrentCar.carId == 34)
        {
            TournnamentCamera.transform.position = new Vector3(-6.8f, 2.8f, 13f);
        }
        else
        {
            TournnamentCamera.transform.position = new Vector3(-4.4f, 1.9f, 7.8f);
        }

        if (!ChestsPopup.IsShowing)
        {
            GarageTournamentManager.SwitchLight(true);
        }
        // Registers this instance so TournamentController can reach the panel.
        TournamentController.Instance.PanelTournament = this;
        Initialize();
    }



    /// <summary>
    /// The lookup goes through season LoadedSeason, league leagueIndex, the first random chain and
    /// then the quest index.
    /// </summary>
    private string GetQuestTextValue(QuestState state)
    {
        switch (state)
        {
            case QuestState.QUEST_IN_DELAY:
                // During the delay the text shows the reward of the next quest, currentQuest + 1,
                // instead of the current one.
                return TournamentManager.Instance.DB.Seasons[TournamentManager.Instance.DB.LoadedSeason].League[TournamentController.Instance.leagueIndex].RandomQuestChain[0].QuestChain[ProfileData.Instance.PlayerData.QuestData.currentQuest + 1].Reward[0].Value.ToString();
            default:
                break;
        }
        return TournamentManager.Instance.DB.Seasons[TournamentManager.Instance.DB.LoadedSeason].League[TournamentController.Instance.leagueIndex].RandomQuestChain[0].QuestChain[ProfileData.Instance.PlayerData.QuestData.currentQuest].Reward[0].Value.ToString();
    }

    /// <summary>
    /// Stops the running timer and repeats the full OnEnable setup, including the camera lookup and
    /// Initialize.
    /// </summary>
    public void UpdateUI()
    {
        if (UICoroutine != null)
        {
            StopCoroutine(UICoroutine);
        }
        OnEnable();
    }
    public void Initialize()
    {
        UIPanelController.Instance.PrevCar.transform.parent.GetComponent<Canvas>().overrideSorting =true;
        // Clearing all listeners first keeps repeated initialization from stacking partnership
        // handlers.
        RewardPanel.PanelImage.GetComponent<Button>().onClick.RemoveAllListeners();
        RewardPanel.PanelImage.GetComponent<Button>().onClick.AddListener(OnClick_Parthnership);

        UIPanelController.Instance.Back.onClick.AddListener(OnClick_Back);

        Debug.Log(TournamentController.Instance.leagueIndex +": League");
        Debug.Log(ProfileData.Instance.PlayerData.QuestData.currentQuest + ": quest");

        TournamentQuest quest = TournamentManager.Instance.DB.Seasons[TournamentManager.Instance.DB.LoadedSeason].League[TournamentController.Instance.leagueIndex].RandomQuestChain[0].QuestChain[ProfileData.Instance.PlayerData.QuestData.currentQuest];   


        // Car rewards use the RawImage, fed with the money sprite's texture; other types use the
        // Image; the unused one is hidden.
        if (quest.Reward[0].Type == GiftType.Car )
        {
            RewardPanel._RawImage.texture = LoadMoneySprite(quest.Reward[0].SubIndex).texture;
            RewardPanel._RawImage.gameObject.SetActive(true);
            RewardPanel._Image.gameObject.SetActive(false);
        }
        else
        {
            RewardPanel._Image.sprite = LoadMoneySprite(quest.Reward[0].SubIndex);
            RewardPanel._Image.gameObject.SetActive(true);
            RewardPanel._RawImage.gameObject.SetActive(false);
        }
        RewardPanel.Value_RewardText.text = GetQuestTextValue(TournamentQuestController.Instance.State);
        // Any state other than QUEST_IN_PROGRESS gets the per-second timer text; in progress shows
        // subQuest over the condition value, e.g. "2 / 5".
        if (TournamentQuestController.Instance.State != QuestState.QUEST_IN_PROGRESS)
        {
            UICoroutine = StartCoroutine(ActiveTimerOrCount(TournamentQuestController.Instance.State));
        }
        else
        {
            RewardPanel.CounterRewardText.text = ProfileData.Instance.PlayerData.QuestData.subQuest + " / " + TournamentManager.Instance.DB.Seasons[TournamentManager.Instance.DB.LoadedSeason].League[TournamentController.Instance.leagueIndex].RandomQuestChain[0].QuestChain[ProfileData.Instance.PlayerData.QuestData.currentQuest].Condition.Value;
        }
        // Removing before adding keeps a single chest handler across repeated calls.
        ChestButton.onClick.RemoveListener(OnClick_Chest);
        ChestButton.onClick.AddListener(OnClick_Chest);
        // This coroutine is not stored in UICoroutine, so UpdateUI does not stop it.
        StartCoroutine(PopupShow());
    }

    public IEnumerator PopupShow()
    {
        // ChestsPopup.SetAsLastSib runs one second after Initialize.
        yield return new WaitForSeconds(1);
        ChestsPopup.SetAsLastSib();
    }

}
