/*
 * Fuel refill popup held as a static instance, opened and closed through Show and Hide. While
 * enabled it listens to the fuel timer and the player's fuel count, takes over the panel
 * controller's custom back button, and redraws count, price, button state and timer label on each
 * change. Refill checks the full-restore price with GameManager, spends it, adds the fuel missing
 * up to the maximum and hides.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FuelPanel : MonoBehaviour
{
    private static FuelPanel Instance;

    [SerializeField] Text fuelCountText;
    [SerializeField] Text timerText;
    [SerializeField] Text priceText;
    [SerializeField] Button refillButton;
    [SerializeField] Button closeButton;

    void Awake()
    {
        Instance = this;
        refillButton.onClick.AddListener(onClick_refill);
        closeButton.onClick.AddListener(hide);
    }

    void Start()
    {
        hide();
    }

    void OnEnable()
    {
        // Both subscriptions exist only while enabled and are removed in OnDisable, so a hidden
        // panel gets no updates.
        FuelController.OnChangedFuelTimer += onChangedFuelTimer;
        ProfileData.Instance.PlayerData.OnChangeFuelCount += onChangedFuelCount;
        if (UIPanelController.Instance != null)
        {
            UIPanelController.Instance.CustomBack = closeButton;
        }
        // Draws the current state at once instead of waiting for the next change.
        onChangedFuelCount(ProfileData.Instance.PlayerData.FuelCount);
    }

    void OnDisable()
    {
        FuelController.OnChangedFuelTimer -= onChangedFuelTimer;
        ProfileData.Instance.PlayerData.OnChangeFuelCount -= onChangedFuelCount;
        if (UIPanelController.Instance != null)
        {
            UIPanelController.Instance.CustomBack = null;
        }
    }

    void onChangedFuelCount(int count)
    {
        FuelData data = GameData.Instance.GameDataBase.FuelData;
        fuelCountText.text = count + "/" + data.MaxCount;
        priceText.text = data.RestoreFullPrice.PriceCount.ToString();
        // Refill is offered only below the maximum: 3/5 enables it, while 5/5 disables it and
        // shows the full-tank text.
        refillButton.interactable = count < data.MaxCount;
        timerText.text = count < data.MaxCount ? Localizator.Get("fuel_next_fuel_after") : Localizator.Get("fuel_full_tank");
    }

    void onChangedFuelTimer(string time)
    {
        timerText.text = Localizator.Get("fuel_next_fuel_after") + " " + time;
    }

    public void onClick_refill()
    {
        FuelData data = GameData.Instance.GameDataBase.FuelData;
        if (Singleton<GameManager>.Instance.CheckMoney(data.RestoreFullPrice, true))
        {
            ProfileData.Instance.PlayerData.SpendMoney(data.RestoreFullPrice);
            // Adds MaxCount minus the current count, so 3 of 5 gets 2 and the tank ends exactly
            // full.
            ProfileData.Instance.PlayerData.AddFuel(data.MaxCount - ProfileData.Instance.PlayerData.FuelCount, DateTime.UtcNow);
            hide();
        }
    }

    public void hide()
    {
        gameObject.SetActive(false);
    }

    public static void Show()
    {
        if (Instance != null)
        {
            Instance.gameObject.SetActive(true);
        }
    }

    public static void Hide()
    {
        if (Instance != null)
        {
            Instance.hide();
        }
    }
}
