/*
 * Popup for one timed Offer, created by OfferButton and filled by Initialize from the offer's
 * store product: discount, old and new price, background texture and one detail line per reward.
 * While enabled it registers its close button as the custom back action and runs a one-second
 * countdown that deactivates the popup when the offer expires. Buying goes through
 * In_app_purchasing for in-app prices only. Listeners are attached just before the purchase and
 * removed on the first success or failure callback, and a matching success marks the offer taken
 * and destroys the popup.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class OfferPopUpManager : MonoBehaviour
{
    /// <summary>
    /// Points at the most recently awoken popup; SetTime writes to that instance.
    /// </summary>
    private static OfferPopUpManager Instance = null;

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
    private Sprite silverIcon;
    [SerializeField]
    private Sprite goldIcon;
    [SerializeField]
    private Shadow titleShadow;

    [Space(5)]
    public Image offerCarImage;
    public Text proposal;

    [Space(5)]
    public Image money;
    public Text cost;

    [Header("MapZone")]
    [Space(10)]
    public Image map;
    public Text mapName;

    [SerializeField]
    [Header("OfferZone")]
    [Space(10)]
    private Text timerField;
    [SerializeField]
    private GameObject timerBackground;
    [SerializeField]
    private Text offerCostTxt;
    [SerializeField]
    private RawImage offerMainImage;
    [SerializeField]
    private Text purchaseTitle;

    [SerializeField]
    private Button closeButton;

    public static bool IsShowing
    {
        get
        {
            return Instance != null;
        }
    }

    private Offer offer;

    void Awake()
    {
        Instance = this;
    }

    public static void SetTime(string t)
    {
        if (Instance != null)
        {
            Instance.timerField.text = t;
        }
    }

    void OnEnable()
    {
        if (gameObject.activeInHierarchy)
        {
            // Coroutines can only start on an active object, hence the hierarchy check before
            // starting the countdown.
            StartCoroutine(updateTime());
            UIPanelController.Instance.CustomBack = closeButton;
        }
    }

    void OnDisable()
    {
        UIPanelController.Instance.CustomBack = null;
    }

    IEnumerator updateTime()
    {
        // Instantiate runs OnEnable before the caller's Initialize, so this one-frame wait lets
        // the offer be set before the first countdown update.
        yield return null;

        while (true)
        {
            updateTimeUI();
            yield return new WaitForSeconds(1f);
        }
    }

    void updateTimeUI()
    {
        if (offer != null)
        {
            TakenOffer offerData = ProfileData.Instance.PlayerData.GetOfferData(offer.Id);
            DateTime takenTime = new DateTime(offerData.dateTicks, DateTimeKind.Utc);
            DateTime endOfferTime = takenTime.AddSeconds(offer.SecDuration);

            double timeLeft = (endOfferTime - DateTime.UtcNow).TotalSeconds;

            if (timeLeft > 0)
            {
                string text = string.Format(Localizator.Get("offer_time"), (int)(timeLeft / 60 / 60),
                    (int)((timeLeft / 60) % 60), (int)(timeLeft % 60));
                SetTime(text);
            }
            else
            {
                // An expired offer deactivates the popup rather than destroying it; OnDisable then
                // clears the custom back.
                gameObject.SetActive(false);
            }
        }
    }

    public void Initialize(Offer offer)
    {
        this.offer = offer;

        if (offer != null)
        {
            Color col = titleShadow.effectColor;

            // Only offer id 3 shows the timer background and an opaque title shadow; other ids
            // hide both.
            if (offer.Id == 3)
            {
                col.a = 1;
                timerBackground.SetActive(true);
            }
            else
            {
                col.a = 0;
                timerBackground.SetActive(false);
            }
            titleShadow.effectColor = col;

            GooglePlayProduct product = GameData.Instance.GameDataBase.GetGooglePlayProduct(offer.Price.GetStoreProductID());

            discount.text = string.Format("{0} {1}", Localizator.Get("benefit"), string.Format(Localizator.Get("offer_sale"), offer.Discount));
            title.text = Localizator.Get("offer_title");
            newPrice.text = product.Price;
            oldPrice.text = ((int)(product.IntPrice * (1f + offer.Discount / 100f))).ToString();
            purchaseTitle.text = Localizator.Get("buy");
            // All detail texts are hidden first, so slots without a matching reward stay hidden.
            foreach (Text det in details)
            {
                if (det != null)
                {
                    det.gameObject.SetActive(false);
                }
            }
            offerMainImage.texture = Resources.Load<Texture2D>("Offers/" + product.GetStoreProductID() + "_bg");

            Reward[] rewards = GameData.Instance.GameDataBase.GetGooglePlayProduct(offer.Price.GetStoreProductID()).Rewards;
            // Rewards and detail texts are paired by index, so reward i is written into
            // details[i].
            for (int i = 0; i < rewards.Length; i++)
            {
                Reward reward = rewards[i];

                switch (reward.Type)
                {
                    case GiftType.Money:
                        if (details[i] != null)
                        {
                            details[i].text = "+" + reward.Value;
                            details[i].gameObject.SetActive(true);
                        }
                        break;
                    case GiftType.Car:
                        if (details[i] != null)
                        {
                            // A car reward's Value selects the duration text: 0 means forever, 5
                            // means five days, and any other value shows ten days.
                            if (reward.Value == 0)
                            {
                                details[i].text = Localizator.Get("daily_forever");
                            }
                            else if (reward.Value == 5)
                            {
                                details[i].text = Localizator.Get("daily_for_5_days");
                            }
                            else
                            {
                                details[i].text = Localizator.Get("daily_for_10_days");
                            }
                            details[i].gameObject.SetActive(true);
                        }

                        Automobile car = GameData.Instance.GameDataBase.GetCarById(reward.SubIndex);
                        // The rating shows the car's stars; with several car rewards the last one
                        // wins.
                        carRating.text = car.Stars.ToString();
                        break;
                    case GiftType.Track:
                        // The track texture path is only logged; the detail text is the localized
                        // track name.
                        string texturePath = "Offers/offer_track_" + reward.Value;
                        Debug.Log(texturePath);

                        if (details[i] != null)
                        {
                            details[i].text = Localizator.Get(GameData.Instance.GameDataBase.GetTraceById(reward.Value).Name);
                            details[i].gameObject.SetActive(true);
                        }
                        break;
                }
            }
        }
    }

    public void onClick_purchase()
    {
        // Only in-app prices start a purchase; Gold and InGame prices do nothing here.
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

    void OnPurchased(PurchaseEventArgs args)
    {
        // Unsubscribes before checking the product, so any completed purchase ends this popup's
        // listening, even one for another product.
        removeInAppListeneres();

        if (offer.Price.GetStoreProductID() == args.purchasedProduct.definition.id)
        {
            // Records the offer as taken in player data, refreshes the offer button's texts and
            // removes the popup.
            ProfileData.Instance.PlayerData.TakeOffer(offer.Id);
            OfferButton.Check();
            Destroy(gameObject);
        }
    }

    void OnPurchasedFailed(Product product, PurchaseFailureReason failureReason)
    {
        removeInAppListeneres();
    }
}
