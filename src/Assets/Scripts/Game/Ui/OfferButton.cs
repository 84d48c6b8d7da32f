/*
 * Drives one on-screen offer button that advertises either a timed Offer or a SpecialOffer, never
 * both, because each Show overload clears the other field. updateTranslations fills prices,
 * discount text and the background from the store product, and it reruns whenever the language
 * changes. For a timed Offer, LateUpdate refreshes the countdown about once a second, using the
 * start time stored in player data, and hides the button when time runs out. Clicking instantiates
 * the matching popup under the parent canvas.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class OfferButton : MonoBehaviour
{
    private static OfferButton Instance = null;
    [SerializeField]
    private GameObject chestButton;
    [SerializeField]
    private Text title;
    [SerializeField]
    private Text timer;
    [SerializeField]
    private Text sale;
    [SerializeField]
    private OfferPopUpManager offerPopupPrefab;
    [SerializeField]
    private SpecialOfferBankPopup SpecialOfferPopupPrefab;
    [SerializeField]
    private RawImage background;
    [SerializeField]
    private Text oldPrice;
    [SerializeField]
    private Text newPrice;

    private Offer offer;
    private SpecialOffer specialOffer;

    private static bool showThisRun = false;

    /// <summary>
    /// Starts far above one second, so the first LateUpdate after a timed Offer is set refreshes
    /// the countdown at once.
    /// </summary>
    private float timeFromLastUpdate = 999f;

    public static bool IsActive(int offerId)
    {
        return Instance != null &&
            Instance.offer != null &&
            Instance.offer.Id == offerId;
    }

    void Awake()
    {
        Instance = this;
    }

    public void Show(Offer offer)
    {
        specialOffer = null;
        this.offer = offer;
        show();
    }
    public void Show(SpecialOffer specialOffer)
    {
        offer = null;
        this.specialOffer = specialOffer;
        show();
    }

    /// <summary>
    /// Selects the offer and opens its popup immediately, as if the button had been clicked.
    /// </summary>
    public static void ShowStatic(Offer offer)
    {
        if (Instance != null)
        {
            Instance.Show(offer);
            Instance.onClick();
        }
    }

    public static void ShowStatic(SpecialOffer offer)
    {
        if (Instance != null)
        {
            Instance.Show(offer);
            Instance.onClick();
        }
    }

    private void show()
    {
        gameObject.SetActive(true);
        updateTranslations();
    }

    void Start()
    {
        Localizator.onLanguageUpdated += updateTranslations;
    }

    void OnDestroy()
    {
        Localizator.onLanguageUpdated -= updateTranslations;
    }

    void updateReward()
    {
        updateTranslations();
    }

    public void showPopup(Offer offer)
    {
        // The popup is parented to the enclosing canvas and moved last so it draws above its
        // siblings.
        OfferPopUpManager popup = Instantiate(offerPopupPrefab, gameObject.GetComponentInParent<Canvas>().transform);
        popup.transform.SetAsLastSibling();
        popup.Initialize(offer);
        updateTimeUI();
    }

    public void showPopup(SpecialOffer offer)
    {
        SpecialOfferBankPopup popup = Instantiate(SpecialOfferPopupPrefab, gameObject.GetComponentInParent<Canvas>().transform);
        popup.transform.SetAsLastSibling();
        popup.Initialize(specialOffer);
    }

    public void onClick()
    {
        if (offer != null)
        {

            showPopup(offer);

        }
        else if(specialOffer != null)
        {
            showPopup(specialOffer);
        }
        else
        {
            // With neither offer set there is nothing to open, so the button hides itself.
            gameObject.SetActive(false);
        }
    }

    private void updateTranslations()
    {
        if (offer != null)
        {
            GooglePlayProduct product = GameData.Instance.GameDataBase.GetGooglePlayProduct(offer.Price.GetStoreProductID());
            newPrice.text = product.Price;
            // The old price is rebuilt from the store's integer price and the discount percent:
            // IntPrice 100 with Discount 50 gives (int)(100 × 1.5) = 150.
            oldPrice.text = ((int)(product.IntPrice * (1f + offer.Discount / 100f))).ToString();
            sale.text = string.Format(Localizator.Get("offer_sale"), offer.Discount);
            timer.gameObject.SetActive(true);
            title.text = Localizator.Get("offer_title");

            // The button image is loaded from Resources by store product id with a "_button"
            // suffix.
            background.texture = Resources.Load<Texture2D>("Offers/" + product.GetStoreProductID() + "_button");
        }
        else if (specialOffer != null)
        {
            GooglePlayProduct product = GameData.Instance.GameDataBase.GetGooglePlayProduct(specialOffer.Price.GetStoreProductID());
            newPrice.text = product.Price;
            oldPrice.text = ((int)(product.IntPrice * (1f + specialOffer.Discount / 100f))).ToString();
            sale.text = string.Format(Localizator.Get("offer_sale"), specialOffer.Discount);
            timer.gameObject.SetActive(false);
            title.text = Localizator.Get("offer_title");

            string offerName = string.Empty;

            // Special offers pick their button texture base name by id; only ids 1 to 4 are
            // mapped.
            switch(specialOffer.Id)
            {
                case 1:
                    offerName = "offer_1";
                    break;
                case 2:
                    offerName = "special_offer_2";
                    break;
                case 3:
                    offerName = "offer_2";
                    break;
                case 4:
                    offerName = "offer_3";
                    break;
            }

            Debug.Log(offerName + " " + specialOffer.Id);

            background.texture = Resources.Load<Texture2D>("Offers/" + offerName + "_button");
        }
    }

    void LateUpdate()
    {
        if (offer != null)
        {
            timeFromLastUpdate += Time.deltaTime;
            if (timeFromLastUpdate >= 1f)
            {
                timeFromLastUpdate = 0f;
                updateTimeUI();
            }
        }
    }

    void updateTimeUI()
    {
        // The stored ticks are the offer's start time, written by
        // OffersButtonsController.getTimeOffer; the offer ends SecDuration seconds after that.
        TakenOffer offerData = ProfileData.Instance.PlayerData.GetOfferData(offer.Id);
        DateTime takenTime = new DateTime(offerData.dateTicks, DateTimeKind.Utc);
        DateTime endOfferTime = takenTime.AddSeconds(offer.SecDuration);

        double timeLeft = (endOfferTime - DateTime.UtcNow).TotalSeconds;

        if (timeLeft > 0)
        {
            // Splits the remaining seconds into hours, minutes and seconds: 3725 s gives 1, 2 and
            // 5.
            string text = string.Format(Localizator.Get("offer_time"), (int)(timeLeft / 60 / 60),
                (int)((timeLeft / 60) % 60), (int)(timeLeft % 60));
            timer.text = text;
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Waits 0.2 s, presses the panel controller's Back, yields one frame, then opens the popup for
    /// whichever offer is set.
    /// </summary>
    IEnumerator showPopup()
    {
        yield return new WaitForSeconds(0.2f);
        UIPanelController.Instance.Back.onClick.Invoke();
        yield return null;
        onClick();
    }

    /// <summary>
    /// Refreshes the price, discount and texture of the registered button, for example after an
    /// offer purchase.
    /// </summary>
    public static void Check()
    {
        Instance.updateTranslations();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
