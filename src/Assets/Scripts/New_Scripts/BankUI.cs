/*
 * Drives the bank screen: four tab buttons each switch on one of four panels, and item clicks
 * start a purchase. Other code reaches it through the static Instance set in Awake, and the static
 * calls do nothing when no bank has woken. An item click stores productId and then either buys
 * through in-app purchasing or opens PurchasePanel with onClick_purchase as the callback. That
 * callback reads the stored productId back, so it only works after onClick_item has run.
 */
using UnityEngine;
using UnityEngine.UI;

public class BankUI : MonoBehaviour
{
    /// <summary>
    /// Holds the instance that ran Awake most recently.
    /// </summary>
    static BankUI Instance;

    [SerializeField] Button Silver;
    [SerializeField] Button Gold;
    [SerializeField] Button Offer;
    [SerializeField] Button Premiums;

    [SerializeField] GameObject panelSilver;
    [SerializeField] GameObject panelGold;
    [SerializeField] GameObject panelOffers;
    [SerializeField] GameObject panelPremiums;

    /// <summary>
    /// Product from the last item click; onClick_purchase depends on it because PurchasePanel calls
    /// back without arguments.
    /// </summary>
    private int productId;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDisable()
    {
        PurchasePanel.onPurchased -= onClick_purchase;
    }


    public static void OnClick_item(int productId)
    {
        if (Instance != null)
            Instance.onClick_item(productId);
    }

    void onClick_item(int productId)
    {
        this.productId = productId;

        GooglePlayProduct googleProduct = GameData.Instance.GameDataBase.GetGooglePlayProduct(productId);

        // A product with a store ID is bought at once, one with an in-game price goes through a
        // confirmation panel, and one with neither does nothing.
        if(!string.IsNullOrEmpty(googleProduct.GetStoreProductID()))
        {
            In_app_purchasing.Instance.BuyProduct(productId);
        }
        else if(googleProduct.IngamePrice != null)
        {
            PurchasePanel.Show(onClick_purchase);
        }
    }

    public void onClick_purchase()
    {
        GooglePlayProduct googleProduct = GameData.Instance.GameDataBase.GetGooglePlayProduct(productId);

        // The purchase goes ahead only when the player holds enough of the price's money type;
        // otherwise the not-enough-money dialog opens, always for gold.
        if (ProfileData.Instance.PlayerData.CheckMoney(googleProduct.IngamePrice.PriceCount, googleProduct.IngamePrice.MoneyType))
        {
            In_app_purchasing.Instance.BuyProduct(productId);
        }
        else
        {
            NotEnoughMoneyUI.Show(MoneyType.Gold);
        }
    }

    /// <summary>
    /// Each tab handler disables its own button and enables the other three, so the open tab can't
    /// be clicked again, and shows only its matching panel.
    /// </summary>
    public void onClick_silver()
    {
        Gold.interactable = true;
        Silver.interactable = false;
        Offer.interactable = true;
        Premiums.interactable = true;
        panelSilver.SetActive(true);
        panelGold.SetActive(false);
        panelOffers.SetActive(false);
        panelPremiums.SetActive(false);
    }

    public void onClick_gold()
    {
        Gold.interactable = false;
        Offer.interactable = true;
        Silver.interactable = true;
        Premiums.interactable = true;
        panelSilver.SetActive(false);
        panelGold.SetActive(true);
        panelOffers.SetActive(false);
        panelPremiums.SetActive(false);
    }

    public void onClick_offers()
    {
        Offer.interactable = false;
        Gold.interactable = true;
        Silver.interactable = true;
        Premiums.interactable = true;
        panelSilver.SetActive(false);
        panelGold.SetActive(false);
        panelOffers.SetActive(true);
        panelPremiums.SetActive(false);
    }

    public void onClick_premiums()
    {
        Offer.interactable = true;
        Gold.interactable = true;
        Silver.interactable = true;
        Premiums.interactable = false;
        panelSilver.SetActive(false);
        panelGold.SetActive(false);
        panelOffers.SetActive(false);
        panelPremiums.SetActive(true);
    }


    public static void ShowGold()
    {
        if (Instance != null)
            Instance.onClick_gold();
    }

    public static void ShowSilver()
    {
        if (Instance != null)
            Instance.onClick_silver();
    }

    public static void ShowOffers()
    {
        if (Instance != null)
            Instance.onClick_offers();
    }

    public static void ShowPrems()
    {
        if (Instance != null)
            Instance.onClick_premiums();
    }

    /// <summary>
    /// Opening the bank hides the tournament screen's temporary back control whenever a tournament
    /// screen exists.
    /// </summary>
    private void OnEnable()
    {
        if (UITournament.Instance != null)
        {
            UITournament.HideTempBack();
        }
    }
}
