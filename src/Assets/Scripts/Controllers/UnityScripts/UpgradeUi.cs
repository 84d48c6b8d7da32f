/*
 * Drives the car upgrade screen: five detail buttons pick a part, and UpdateInfo shows every
 * part's level within its tier plus the chosen part's price, timer and skip price. Upgrade and
 * skip clicks open PurchasePanel with onClick_yes as the callback, and the skip flag set just
 * before decides whether confirming skips the running timer or starts a new upgrade. Update
 * refreshes the countdown each frame while the chosen part's timer runs; UpdateInfo runs on
 * enable, after each choice or confirmation, and whenever UpgrateTimersManager.onCarUpgraded
 * fires.
 */
using System;
using QuestSystem;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class UpgradePanels
{
    public Transform Content;
    public Transform Motor;
}

public class UpgradeUi : MonoBehaviour
{
    public static UpgradeUi Instance;

    private const int LevelsInTear = 6;
    /// <summary>
    /// Index i of DetailButtons and LevelTexts stands for Details[i]; loops run over those arrays'
    /// lengths, so more than five entries would run past it.
    /// </summary>
    private static readonly TypeDetail[] Details = { TypeDetail.Motor, TypeDetail.Suspension, TypeDetail.Wheels, TypeDetail.Mass, TypeDetail.Turbo };

    public UpgradePanels UpgradePanels = new UpgradePanels();
    public Button[] DetailButtons = new Button[5];
    public Text[] LevelTexts = new Text[5];

    public GameObject PanelPurchase;
    public Button UpgradeButton;
    public Image CoinImage;
    public Text PriceText;

    public GameObject TimerPanel;
    public Button SkipButton;
    public Text SkipPriceText;
    public Text TimerText;

    private TypeDetail selected = TypeDetail.Motor;
    private bool skip;

    /// <summary>
    /// Integer division by 6: level 13 is tier 2.
    /// </summary>
    public static int GetCurrentTear(int level)
    {
        return level / LevelsInTear;
    }

    /// <summary>
    /// Level within its tier: level 13 in tier 2 gives 13 - 12 = 1, shown by UpdateInfo as 1/5.
    /// </summary>
    public static int GetUiTear(int tear, int level)
    {
        return level - tear * LevelsInTear;
    }

    void Awake()
    {
        Instance = this;
        for (int i = 0; i < DetailButtons.Length; i++)
        {
            // Copied into a local so each listener keeps its own part; capturing i would give
            // every button the loop's final value.
            TypeDetail type = Details[i];
            DetailButtons[i].onClick.AddListener(() => onClick_detail(type));
        }
        UpgradeButton.onClick.AddListener(onClick_upgrade);
        SkipButton.onClick.AddListener(onClick_skip);
    }

    void OnEnable()
    {
        UpgrateTimersManager.onCarUpgraded += UpdateInfo;
        UpdateInfo();
        if (QuestManager.Instance != null)
        {
            QuestManager.Instance.IsReadyTutorial = true;
        }
    }

    void OnDisable()
    {
        UpgrateTimersManager.onCarUpgraded -= UpdateInfo;
        PurchasePanel.onPurchased -= onClick_yes;
    }

    void Update()
    {
        if (ProfileData.CurrentCar.UpgradeIsRunning(selected))
        {
            // End ticks are read as UTC; a finished timer is clamped to zero, and hours come from
            // TotalHours, so 26 h 5 min 3 s shows 26:05:03 instead of wrapping.
            TimeSpan left = new DateTime(ProfileData.CurrentCar.GetUpgradeEndTicks(selected), DateTimeKind.Utc) - DateTime.UtcNow;
            if (left < TimeSpan.Zero) left = TimeSpan.Zero;
            TimerText.text = string.Format("{0:00}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
        }
    }

    void UpdateInfo()
    {
        CarData car = ProfileData.CurrentCar;
        for (int i = 0; i < LevelTexts.Length; i++)
        {
            int level = car.GetDetailLevel(Details[i]);
            LevelTexts[i].text = GetUiTear(GetCurrentTear(level), level) + "/" + (LevelsInTear - 1);
        }

        UpgradeDetail detail = car.GetDeatilByType(selected);
        bool running = car.UpgradeIsRunning(selected);
        // The purchase panel and upgrade button need a next detail and no running timer, while the
        // timer panel and skip button need a running timer.
        PanelPurchase.SetActive(detail != null && !running);
        TimerPanel.SetActive(running);
        UpgradeButton.interactable = detail != null && !running;
        SkipButton.interactable = running;
        if (detail != null)
        {
            CoinImage.enabled = true;
            PriceText.text = detail.PriceCount.ToString();
        }
        SkipPriceText.text = car.GetUpgradeSkipPrice(selected).ToString();
    }

    public void onClick_detail(TypeDetail type)
    {
        selected = type;
        skip = false;
        UpdateInfo();
    }

    public void onClick_upgrade()
    {
        skip = false;
        UpgradeDetail detail = ProfileData.CurrentCar.GetDeatilByType(selected);
        // During the tutorial an upgrade click opens nothing here; otherwise the detail must exist
        // and pass CheckMoney before PurchasePanel opens.
        if (!Singleton<GameManager>.Instance.IsActiveTutorial && detail != null && Singleton<GameManager>.Instance.CheckMoney(detail, true))
        {
            PurchasePanel.Show(onClick_yes);
        }
    }

    public void onClick_skip()
    {
        skip = true;
        if (!Singleton<GameManager>.Instance.IsActiveTutorial)
        {
            PurchasePanel.Show(onClick_yes);
        }
    }

    public void onClick_yes()
    {
        CarData car = ProfileData.CurrentCar;
        // In the tutorial nothing is paid: a skip only marks a running timer as activated, and an
        // upgrade is added without SpendMoney.
        bool free = Singleton<GameManager>.Instance.IsActiveTutorial;
        if (skip)
        {
            if (!free)
                car.SkipUpgradeTimer(selected);
            else if (car.UpgradeIsRunning(selected))
                car.UpgradeTimers[selected].activated = true;
        }
        else
        {
            UpgradeDetail detail = car.GetDeatilByType(selected);
            // Rechecked at confirmation; no detail or a running timer returns here without paying,
            // saving or refreshing.
            if (detail == null || car.UpgradeIsRunning(selected))
                return;
            if (!free)
                ProfileData.Instance.PlayerData.SpendMoney(detail);
            car.AddUpgrade(selected);
            // The profile is saved after an upgrade; the skip branch does not call Serialize here.
            JsonManager.Serialize(true);
        }
        // Cleared after each confirmation, so the next one is an upgrade unless skip is clicked
        // again.
        skip = false;
        UpdateInfo();
    }
}
