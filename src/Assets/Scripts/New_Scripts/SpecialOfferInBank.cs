/*
 * Shows a special-offer button in the bank, but only in the showroom_test scene. Start looks up
 * the special offer by offerId and hides the object if that offer or its related offer is
 * purchased, taken or already bought in the store. Otherwise Start fills the image, price, title
 * and benefit, taking the related offer's values when that offer is active. With an active related
 * offer, a countdown updates once per second from LateUpdate and a click opens the related-offer
 * popup; without one, a click opens the special-offer popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SpecialOfferInBank : MonoBehaviour
{
    [SerializeField]
    private int offerId;

    [SerializeField]
    private Image mainImage;

    [SerializeField]
    private Text price;

    [SerializeField]
    private Text priceWithTimer;

    [SerializeField]
    private GameObject priceContainer;

    [SerializeField]
    private GameObject priceWithTimerContainer;

    [SerializeField]
    private Text offerTitle;

    [SerializeField]
    private Text benefit;

    [SerializeField]
    private Text timer;

    [SerializeField]
    SpecialOfferBankPopup SpecialOfferPopupPrefab;

    [SerializeField]
    OfferPopUpManager offerPopupPrefab;

    private Offer offer;
    private SpecialOffer specialOffer;
    private GooglePlayProduct product;

    /// <summary>
    /// Starts high so that the first LateUpdate refreshes the timer at once instead of waiting a
    /// second.
    /// </summary>
    float timeFromLastUpdate = 999f;
    
    // Use this for initialization
    private void Start ()
    {
        Debug.Log("SpecialOfferInBank Start");
        if (SceneManager.GetActiveScene().name != "showroom_test")
        {
            gameObject.SetActive(false);
            return;
        }

        // Every failed check below deactivates the whole object, so LateUpdate and onClick never
        // run for it.
        specialOffer = GameData.Instance.GameDataBase.GetSpecialOffer(offerId);

        if (specialOffer != null)
        {
            if (!specialOffer.Purchased)
            {
                Offer relatedOffer = GameData.Instance.GameDataBase.GetOffer(specialOffer.RelatedOffer);

                if(relatedOffer != null && relatedOffer.Purchased)
                {
                    Debug.Log("SpecialOfferInBank related offer is purchased");
                    gameObject.SetActive(false);
                    return;
                }


                DateTime installDate = ProfileData.Instance.PlayerData.GetInstallDate();
                // Taken means the player has a stored record for the related offer with taken set;
                // having no related offer counts as neither taken nor active.
                bool offerTaken = (relatedOffer != null && ProfileData.Instance.PlayerData.GetOfferData(relatedOffer.Id) != null) && ProfileData.Instance.PlayerData.GetOfferData(relatedOffer.Id).taken;
                bool isActive = (relatedOffer != null && relatedOffer.IsActive(installDate));

                Debug.Log("is active: " + isActive + " is taken: " + offerTaken);

                // The button stays only if the related offer is not taken and neither product has
                // been bought in the store.
                if (!offerTaken && !specialOffer.Price.IsGpProductAlreadyPurchased())
                {
                    if(relatedOffer == null || !relatedOffer.Price.IsGpProductAlreadyPurchased())
                    {
                        // offer stays null when the related offer is inactive, and the rest of the
                        // class uses that to pick the plain price, the special discount and the
                        // special-offer popup.
                        if (isActive)
                        {
                            this.offer = relatedOffer;
                        }
                        else
                        {
                            this.offer = null;
                        }


                        // The button image is a Resources sprite named after the store product ID
                        // plus "_button".
                        string iconName = "SpecialOffers/" + specialOffer.Price.GetStoreProductID() + "_button";
                        mainImage.sprite = Resources.Load<Sprite>(iconName);
                        Debug.Log(iconName);

                        // The price text comes from the product of whichever offer is in use,
                        // which is the related offer's when it is active.
                        product = GameData.Instance.GameDataBase.GetGooglePlayProduct(offer == null ? this.specialOffer.Price.GetStoreProductID() : offer.Price.GetStoreProductID());

                        price.text = product.Price;
                        if (priceWithTimer != null)
                        {
                            priceWithTimer.text = product.Price;
                        }
                        offerTitle.text = Localizator.Get(specialOffer.Title);
                        benefit.text = Localizator.Get("benefit") + String.Format(" {0} %", offer == null ? specialOffer.Discount : offer.Discount);


                        // Only one price container is shown: the timed one when a related offer is
                        // active, the plain one otherwise.
                        if(offer == null)
                        {
                            if(priceWithTimerContainer != null)
                            {
                                priceWithTimerContainer.SetActive(false);
                            }
                            if(priceContainer != null)
                            {
                                priceContainer.SetActive(true);
                            }
                        }
                        else
                        {
                            if (priceWithTimerContainer != null)
                            {
                                priceWithTimerContainer.SetActive(true);
                            }
                            if (priceContainer != null)
                            {
                                priceContainer.SetActive(false);
                            }
                        }
                    }
                    else
                    {
                        Debug.Log("SpecialOfferInBank offer is active");
                        gameObject.SetActive(false);
                    }
                }
                else
                {
                    Debug.Log("SpecialOfferInBank offer is active");
                    gameObject.SetActive(false);
                }
            }
            else
            {
                Debug.Log("SpecialOfferInBank offer is already purchased");
                gameObject.SetActive(false);
            }
        }
        else
        {
            Debug.Log("SpecialOfferInBank offer is null");
            gameObject.SetActive(false);
        }
    }

    public void onClick()
    {
        if(offer != null)
        {
            Debug.Log(1);
            // The popup is created under the parent canvas and moved last among its siblings so
            // that it draws on top.
            OfferPopUpManager popup = Instantiate<OfferPopUpManager>(offerPopupPrefab, gameObject.GetComponentInParent<Canvas>().transform);
            popup.transform.SetAsLastSibling();

            popup.Initialize(offer);
        }
        else
        {
            if (specialOffer != null)
            {
                Debug.Log(2);
                SpecialOfferBankPopup popup = Instantiate<SpecialOfferBankPopup>(SpecialOfferPopupPrefab, gameObject.GetComponentInParent<Canvas>().transform);
                popup.transform.SetAsLastSibling();
                popup.Initialize(specialOffer);
            }
        }
    }

    void LateUpdate()
    {
        if (offer != null)
        {
            timeFromLastUpdate += Time.deltaTime;

            // Accumulated frame time limits timer updates to about one per second.
            if(timeFromLastUpdate >= 1f)
            {
                timeFromLastUpdate = 0f;
                updateTimeUI();
            }
        }
    }

    void updateTimeUI()
    {
        if(offer != null)
        {
            if (timer != null)
            {
                TakenOffer takenOffer = ProfileData.Instance.PlayerData.GetOfferData(offer.Id);
                // The countdown ends at the stored start ticks plus the offer's SecDuration, in
                // UTC.
                DateTime takenDate = new DateTime(takenOffer.dateTicks, DateTimeKind.Utc);

                Debug.Log("offer start time: " + takenDate.ToShortDateString() + " " + takenDate.ToShortTimeString());

                DateTime purchasedOfferTime = takenDate.AddSeconds(offer.SecDuration);
                double timeLeft = (purchasedOfferTime - DateTime.UtcNow).TotalSeconds;

                if (timeLeft > 0)
                {
                    // Splits the remaining seconds into h:mm:ss, so 3725 s gives 1 h, 2 min and 5
                    // s and shows 01:02:05; hours are not wrapped at 24.
                    int tHours = (int)(timeLeft / 60.0 / 60.0);
                    int tMinutes = (int)(timeLeft / 60.0 % 60);
                    int tSeconds = (int)(timeLeft % 60.0);

                    string text = string.Format("{0:00}:{1:00}:{2:00}", tHours, tMinutes, tSeconds);
                    timer.text = text;
                }
                else
                {
                    // When time runs out only the timed price container is hidden, and the plain
                    // price container keeps the state Start gave it.
                    Debug.Log("special offer in bank: time left < 0");

                    if (priceWithTimerContainer != null)
                    {
                        priceWithTimerContainer.SetActive(false);
                    }
                }
            }


        }
    }
}
