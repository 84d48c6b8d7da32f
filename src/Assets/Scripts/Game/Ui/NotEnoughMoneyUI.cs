/*
 * Shows a single "not enough money" panel and, when the player accepts, sends them to where that
 * currency can be obtained. The static Show records the missing money type. It reads the car open
 * in the car store or upgrade screen to decide whether a detail shortfall belongs to a tournament
 * car, and it switches between three content containers. onClick_openBank then navigates through
 * UIPanelController buttons when that controller exists, or falls back to BankUI. While enabled,
 * the panel registers its close button as the custom back action.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotEnoughMoneyUI : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the static Show does nothing until an instance has woken up.
    /// </summary>
    private static NotEnoughMoneyUI Instance = null;

    private MoneyType moneyType;
    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private GameObject detailsContainer;
    [SerializeField]
    private GameObject moneyContainer;
    [SerializeField]
    private GameObject detailsContainerTournament;
    /// <summary>
    /// Static and reset to false on every Show, so onClick_openBank reads the value left by the
    /// most recent Show.
    /// </summary>
    private static bool isTournamentDetail = false;
    void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // Unity runs Awake only on an object that has been active, so the panel starts active to
        // register itself and then hides here until Show is called.
        hide();

        //Fill UI full screan while ui canvas scaler change resolution
        RectTransform rt = transform as RectTransform;
        rt.offsetMax = rt.offsetMin = Vector3.zero;
    }

    void OnEnable()
    {
        if (UIPanelController.Instance != null)
        {
            UIPanelController.Instance.CustomBack = closeButton;
        }
    }

    void OnDisable()
    {
        if (UIPanelController.Instance != null)
        {
            UIPanelController.Instance.CustomBack = null;
        }
    }

    public void hide()
    {
        gameObject.SetActive(false);
    }
    public void show()
    {
        gameObject.SetActive(true);
    }

    public static void Show(MoneyType type = MoneyType.Gold)
    {
        if (Instance != null)
        {
            Instance.moneyType = type;
            Instance.show();
            isTournamentDetail = false;
            if (AutoStoreUIController.Instance != null)
            {
                int carId = AutoStoreUIController.Instance.GetCurrentCarId();
                Automobile auto = GameData.Instance.GameDataBase.GetCarById(carId);
                if (auto != null)
                {
                    isTournamentDetail = auto.IsTournament == 1;
                }
            }

            // Checked after the store check, so when both screens exist the current car from
            // GameManager decides the flag.
            if (UpgradeUi.Instance != null)
            {
                int carId = Singleton<GameManager>.Instance.CurrentCar.CarId;
                Automobile auto = GameData.Instance.GameDataBase.GetCarById(carId);
                if (auto != null)
                {
                    isTournamentDetail = auto.IsTournament == 1;
                }
            }
            // Exactly one container is active: a Detail shortfall picks the tournament or regular
            // details container by the flag, and any other type shows the money container.
            Instance.detailsContainer.SetActive(type == MoneyType.Detail && !isTournamentDetail);
            Instance.moneyContainer.SetActive(!(type == MoneyType.Detail));
            Instance.detailsContainerTournament.SetActive(type == MoneyType.Detail && isTournamentDetail);
        }
    }

    public void onClick_openBank()
    {
        hide();

        if (UIPanelController.Instance != null)
        {
            // Back is invoked first to leave the current screen before opening a bank tab; the
            // Detail case below invokes it a second time.
            UIPanelController.Instance.Back.onClick.Invoke();

            switch (moneyType)
            {
                case MoneyType.Gold:
                    UIPanelController.Instance.Gold.onClick.Invoke();
                    break;
                case MoneyType.InGame:
                    UIPanelController.Instance.Silver.onClick.Invoke();
                    break;
                case MoneyType.Detail:
                    UIPanelController.Instance.Back.onClick.Invoke();
                    if (isTournamentDetail)
                    {
                        // Players below the league lock level are sent through the Go button
                        // instead of to tournament selection.
                        if (ProfileData.Instance.PlayerData.PlayerLevel < MapSelectionUI.leagueLevelLock)
                        {
                            UIPanelController.Instance.Go.onClick.Invoke();
                        }
                        else
                        {
                            MapSelectionUI.ChooseTournament();
                            UIPanelController.Instance.ShowBack();
                        }
                    }
                    else
                    {
                        ChestsPopup.Show();
                    }
                    break;
                default:
                    UIPanelController.Instance.Gold.onClick.Invoke();
                    break;
            }
        }
        else
        {
            switch (moneyType)
            {
                case MoneyType.Gold:
                    BankUI.ShowGold();
                    break;
                case MoneyType.InGame:
                    BankUI.ShowSilver();
                    break;
                // Without the panel controller there is no Detail route, so Detail and any other
                // type open the gold bank.
                default:
                    BankUI.ShowGold();
                    break;
            }
        }
    }
}
