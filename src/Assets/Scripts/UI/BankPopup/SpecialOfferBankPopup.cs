/*
 * Fills a special-offer popup from a SpecialOffer and its store product, then handles the in-app
 * purchase of that offer. Initialize stores the offer and writes the discount, the prices, the
 * background image and one detail row per reward. onClick_purchase later reads that stored offer,
 * so Initialize must run first. A purchase subscribes to the static In_app_purchasing events, and
 * both outcome handlers unsubscribe again. A matching success marks the offer taken, records it
 * for the player and closes the popup. While the popup is enabled, its close button serves as the
 * panel controller's custom back button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class SpecialOfferBankPopup : MonoBehaviour
{
    [Header("Discount announcement")]
    public Text discount;
    [SerializeField]
    private Text oldPrice;
    [SerializeField]
    private Text newPrice;
    [SerializeField]
    private Image priceLine;
    [SerializeField]
    private Text title;
    [SerializeField]
    private Text[] details;
    [SerializeField]
    private Text carRating;
    [SerializeField]
    private Text carRatingV2;

    [SerializeField]
    private Button closeButton;

    [Header("MapZone")]
    public Text mapName;

    [Header("OfferZone")]
    [SerializeField]
    private RawImage offerMainImage;

    [SerializeField]
    private Text purchaseTitle;

    [SerializeField]
    private Text titleCarV2;
    [SerializeField]
    private Text upgradesTitle;

    /// <summary>
    /// Set by Initialize and dereferenced without a null check by onClick_purchase and OnPurchased.
    /// </summary>
    private SpecialOffer offer;
    
    public void Initialize(SpecialOffer offer)
    {
        Debug.Log("Initialize");
        this.offer = offer;

        if (offer != null)
        {
            GooglePlayProduct product = GameData.Instance.GameDataBase.GetGooglePlayProduct(offer.Price.GetStoreProductID());
            // Layout variant: more than four rewards selects version 1, which writes the car
            // reward into titleCarV2 and carRatingV2. Four or fewer selects version 2, which uses
            // the car reward's own detail row and carRating. For example, five rewards give
            // version 1.
            int version = 0;

            if (product.Rewards.Length > 4)
                version = 1;
            else
                version = 2;

            discount.text = $"{Localizator.Get("benefit")} {string.Format(Localizator.Get("offer_sale"), offer.Discount)}";
            title.text = Localizator.Get("offer_title");
            newPrice.text = product.Price;
            // The old price adds the discount percent back onto the integer price and truncates:
            // IntPrice 99 with Discount 15 gives 99 * 1.15 = 113.85, shown as 113.
            oldPrice.text = ((int)(product.IntPrice * (1f + offer.Discount / 100f))).ToString();
            purchaseTitle.text = Localizator.Get("buy");

            // Hides every detail row first, so only the rows filled by a reward below stay
            // visible.
            foreach (Text t in details)
            {
                if (t != null)
                    t.gameObject.SetActive(false);
            }

            // The background texture is looked up in Resources by the product's store ID with a
            // _bg suffix.
            offerMainImage.texture = Resources.Load<Texture2D>("SpecialOffers/" + product.GetStoreProductID() + "_bg");
            
            Reward[] rewards = GameData.Instance.GameDataBase.GetGooglePlayProduct(offer.Price.GetStoreProductID()).Rewards;
            // Reward k is drawn into details[k], so reward order decides row order. A null slot
            // leaves that reward without a row.
            for (int k = 0; k < rewards.Length; ++k)
            {
                Reward r = rewards[k];
                switch (r.Type)
                {
                    case GiftType.Money:
                        if (details[k] != null)
                        {
                            details[k].text = "+" + r.Value;
                            details[k].gameObject.SetActive(true);
                        }
                        break;

                    case GiftType.Car:
                        string time;
                        // A car reward's Value is a duration: 0 means forever, 5 means five days,
                        // and any other value is shown as ten days.
                        if (r.Value == 0)
                            time = Localizator.Get("daily_forever");
                        else if (r.Value == 5)
                            time = Localizator.Get("daily_for_5_days");
                        else
                            time = Localizator.Get("daily_for_10_days");
                        if (version == 2)
                        {
                            if (details[k] != null)
                            {
                                details[k].text = time;
                                details[k].gameObject.SetActive(true);
                            }
                            Automobile car = GameData.Instance.GameDataBase.GetCarById(r.SubIndex);
                            carRating.text = car.Stars.ToString();
                        }
                        else
                        {
                            titleCarV2.text = time;
                            Automobile car = GameData.Instance.GameDataBase.GetCarById(r.SubIndex);
                            // Version 1 shows the car's star count raised by three, so a 2-star
                            // car reads 5.
                            carRatingV2.text = (car.Stars + 3).ToString();
                        }
                        break;

                    case GiftType.Track:
                        string path = "Offers/offer_track_" + r.Value;
                        Debug.Log(path);
                        if (details[k] != null)
                        {
                            details[k].text = Localizator.Get(GameData.Instance.GameDataBase.GetTraceById(r.Value).Name);
                            details[k].gameObject.SetActive(true);
                        }
                        break;

                    case GiftType.CarUpgrade:
                        // Upgrade rewards only set the upgrades title and get no detail row.
                        upgradesTitle.text = Localizator.Get("upgrade_level_pro");
                        break;
                }
            }
        }
    }

    public void onClick_purchase()
    {
        // Only in-app prices start a purchase here. The listeners are attached before BuyProduct
        // so that the result events reach this popup.
        switch (offer.Price.MoneyType)
        {
            case MoneyType.InApp:
                addInAppListeners();
                In_app_purchasing.Instance.BuyProduct(offer.Price.GetStoreProductID());
                break;
            case MoneyType.Gold:
                break;
            case MoneyType.InGame:
                break;
        }
    }

    private void addInAppListeners()
    {
        In_app_purchasing.OnPurchased += OnPurchased;
        In_app_purchasing.PurchaseFailed += OnPurchasedFailed;
    }

    private void removeInAppListeneres()
    {
        In_app_purchasing.OnPurchased -= OnPurchased;
        In_app_purchasing.PurchaseFailed -= OnPurchasedFailed;
    }

    /// <summary>
    /// Unsubscribes first so that one purchase attempt is handled once. The static event can report
    /// any product, so the offer is granted only when the purchased ID equals this offer's store
    /// ID.
    /// </summary>
    private void OnPurchased(PurchaseEventArgs args)
    {
        removeInAppListeneres();
        if (offer.Price.GetStoreProductID() == args.purchasedProduct.definition.id)
        {
            offer.Purchased = true;
            ProfileData.Instance.PlayerData.TakeOffer(offer.Id);
            OfferButton.Check();
            // Leaves the panel through the shared back button, then destroys the popup itself.
            UIPanelController.Instance.Back.onClick.Invoke();
            Destroy(gameObject);
        }
    }
    /// <summary>
    /// A failed purchase only detaches the listeners. The popup stays open, and a new tap
    /// subscribes again.
    /// </summary>
    private void OnPurchasedFailed(Product product, PurchaseFailureReason failureReason)
    {
        removeInAppListeneres();
    }

    /// <summary>
    /// Routes the back action to this popup's close button while it is visible; OnDisable clears
    /// it.
    /// </summary>
    private void OnEnable()
    {
        UIPanelController.Instance.CustomBack = closeButton;
    }

    private void OnDisable()
    {
        UIPanelController.Instance.CustomBack = null;
    }
}
