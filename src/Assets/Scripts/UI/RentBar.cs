/*
 * Drives the rent and buy button bar in the car store. AddListenersAuto wires five RentButton
 * entries to prices: 5-track rent, 10-track rent, and the full price, which Full, Details and
 * Offer all share. AddPrices fills the labels and icons and picks which group of buttons is
 * visible. A click stores the chosen price and count, then opens a special-offer popup, checks
 * funds and confirms (directly or via PurchasePanel), or starts an in-app purchase. onClick_yes
 * spends in-game money and records the rent or purchase plus analytics. For in-app prices, it
 * subscribes to store events and shows the process overlay until the purchase succeeds or fails.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using System;


public class RentBar : MonoBehaviour
{
    public static RentBar Instance;

    public RentButton For5Track;
    public RentButton For10Track;
    public RentButton Full;
    public RentButton Details;

    public RentButton Offer;

    public Text detailsTip;

    /// <summary>
    /// Holds "5", "10" or "Auto". "Auto" means a full purchase, and any other value is parsed as a
    /// track count for analytics.
    /// </summary>
    private string currentCountRent;
    private Price currentPrice;

    void Awake()
    {
        Instance = this;
        // The bar starts hidden, and AddPrices switches it on.
        this.gameObject.SetActive(false);
    }
    
    void onClick_yes()
    {
        // Non-in-app prices are spent from the player's balance. If SpendMoney returns false,
        // nothing else happens.
        if(currentPrice.MoneyType != MoneyType.InApp)
        {
			// Full purchases are logged with the Purchase money source and rentals with Rent.
			if (ProfileData.Instance.PlayerData.SpendMoney(currentPrice, currentCountRent == "Auto" ? MoneySource.Purchase : MoneySource.Rent))
            {
                if(currentCountRent == "Auto")
                {
                    {
                        PurchaseUI.Instance.Purchase(currentCountRent, AutoStoreUIController.Instance.GetCurrentCarId());
                        AchivementsController.TriggerCarPurchase();

                        // With no "Rated" key, the assessment panel appears on every full
                        // purchase. Once the key exists, each purchase counts "Delay" down by one,
                        // and at zero the panel appears only while "Rated" also equals zero. For
                        // example, Delay 2 means two quiet purchases before the check.
                        if(!PlayerPrefs.HasKey("Rated"))
                        {
                            GameObject go = Instantiate(Resources.Load<GameObject>("UI/Panel[Assessment]")) as GameObject;
                            // The panel goes under the first Canvas found, with worldPositionStays
                            // false so it keeps its prefab layout.
                            go.transform.SetParent(FindObjectOfType<Canvas>().transform, false);
                        }
                        else
                        {
                            if(PlayerPrefs.GetInt("Delay") > 0)
                            {
                                PlayerPrefs.SetInt("Delay", PlayerPrefs.GetInt("Delay") - 1);
                            }
                            else
                            {
                                if(PlayerPrefs.GetInt("Delay") == PlayerPrefs.GetInt("Rated"))
                                {
                                    GameObject go = Instantiate(Resources.Load<GameObject>("UI/Panel[Assessment]")) as GameObject;
                                    go.transform.SetParent(FindObjectOfType<Canvas>().transform, false);
                                }
                            }
                        }
                    }
                }
                else
                {
                    PurchaseUI.Instance.Rent(currentCountRent, AutoStoreUIController.Instance.GetCurrentCarId());
                }

				// The current car's record is read after the rent or purchase so that analytics
				// can report its Id.
				CarData carData = ProfileData.Instance.PlayerData.CarsFixed[DataBase.PlayerData.GetCarKey(AutoStoreUIController.Instance.GetCurrentCarId())];

				// Rentals report their parsed track count (5 or 10) as the value, and full
				// purchases report 0.
				AnalyticsManager.Send (new Analytics_Car
				{
					carName = carData.Id,
					playerLevel = ProfileData.Instance.PlayerData.PlayerLevel,
					source = "purchase",
					rentType = currentCountRent == "Auto" ? "FULL" : "RENT",
					value = currentCountRent == "Auto" ? 0 : int.Parse (currentCountRent)
				});
            }            
        }
        else
        {
            // Listeners are added just before the store request so that the success and failure
            // handlers can close the overlay, and both handlers remove them again.
            addInAppListeners();

            ProcessOverlay.Show();
            In_app_purchasing.Instance.BuyProduct(currentPrice.GetStoreProductID());
        }
    }

    void PriceAuto(Price price, RentButton rent, string countRent)
    {
        // The price and count are captured when the button is wired, but the car is looked up when
        // the button is clicked.
        rent.btn.onClick.AddListener(() =>
        {
            currentPrice = price;
            currentCountRent = countRent;

			Automobile car = GameData.Instance.GameDataBase.GetCarById (AutoStoreUIController.Instance.GetCurrentCarId ());
			// Cars tied to a special offer open an offer popup instead of buying. It shows the
			// related timed offer if that is active for the player's install date, and otherwise
			// the special offer itself.
			if(car.FromSpecialOffer != 0)
			{
				SpecialOffer special = GameData.Instance.GameDataBase.GetSpecialOffer (car.FromSpecialOffer);
				Offer offer = GameData.Instance.GameDataBase.GetOffer (special.RelatedOffer);

				if(offer.IsActive(ProfileData.Instance.PlayerData.GetInstallDate()))
				{
					Debug.Log ("show time offer");
					OfferButton.ShowStatic (offer);
				}
				else
				{
					Debug.Log ("show special offer");
					OfferButton.ShowStatic (special);
				}
			}
			else if (price.MoneyType != MoneyType.InApp)
			{
				// If the funds check fails, the click goes no further here.
				if (Singleton<GameManager>.Instance.CheckMoney(price, true))
				{
					// Prices that need no confirmation buy at once. Others go through
					// PurchasePanel, which calls onClick_yes when the player confirms.
					if (!price.IsConfirmPopupRequired())
					{
						onClick_yes();
					}
					else
					{
                        PurchasePanel.Show(onClick_yes);
					}
				}
			}
			else
			{
				// In-app prices skip the funds check and go straight to the store flow.
				onClick_yes();
			}
        });
    }

    void OnPurchased(PurchaseEventArgs args)
    {
        removeInAppListeneres();

        // A successful in-app purchase hides the bar, while a failure leaves it open.
        this.gameObject.SetActive(false);

        ProcessOverlay.Hide();
    }

    void OnPurchasedFailed(Product product, PurchaseFailureReason failureReason)
    {
        removeInAppListeneres();

        ProcessOverlay.Hide();
    }

    /// <summary>
    /// Unsubscribing here keeps store events and a pending PurchasePanel confirmation from calling
    /// into a disabled bar.
    /// </summary>
    void OnDisable()
    {
        removeInAppListeneres();

        PurchasePanel.onPurchased -= onClick_yes;
    }

    void addInAppListeners()
    {
        In_app_purchasing.OnPurchased += OnPurchased;
        In_app_purchasing.PurchaseFailed += OnPurchasedFailed;
    }

    void removeInAppListeneres()
    {
        In_app_purchasing.OnPurchased -= OnPurchased;
        In_app_purchasing.PurchaseFailed -= OnPurchasedFailed;
    }

    public void AddListenersAuto(Price price5, Price price10, Price priceFull, int carId)
    {
        // Old listeners are removed first, so one click never also fires handlers wired for a
        // previously shown car.
        For5Track.btn.onClick.RemoveAllListeners();
        For10Track.btn.onClick.RemoveAllListeners();
        Full.btn.onClick.RemoveAllListeners();
        Details.btn.onClick.RemoveAllListeners();
		Offer.btn.onClick.RemoveAllListeners ();

        AddPrices(price5, price10, priceFull, carId);

        PriceAuto(price5, For5Track, "5");
        PriceAuto(price10, For10Track, "10");
        PriceAuto(priceFull, Full, "Auto");
		// Details and Offer reuse the full price and "Auto", so they also complete a full
		// purchase.
		PriceAuto(priceFull, Details, "Auto");
		PriceAuto (priceFull, Offer, "Auto");
	}

    public void AddPrices(Price price5, Price price10, Price priceFull, int carId)
    {
        // The custom format groups digits in threes separated by spaces, e.g. 1500000 becomes "1
        // 500 000".
        For5Track.textPrice = string.Format("{0:### ### ###}", price5.PriceCount);
        For10Track.textPrice = string.Format("{0:### ### ###}", price10.PriceCount);
        Full.textPrice = string.Format("{0:### ### ###}", priceFull.PriceCount);

        For5Track.imageCoin = BuyManager.GetButtonPriceIcon(price5);
        For10Track.imageCoin = BuyManager.GetButtonPriceIcon(price10);
        Full.imageCoin = BuyManager.GetButtonPriceIcon(priceFull);

        Automobile car = GameData.Instance.GameDataBase.GetCarById(carId);

        if(priceFull.MoneyType == MoneyType.Detail)
        {
			// The second argument, the player's detail value for this car, is printed first. For
			// example, 3 against a price of 10 reads "3 / 10".
			Details.textPrice = string.Format( "{1} / {0}", priceFull.PriceCount, ProfileData.Instance.PlayerData.GetDetailByCar(carId));
        }

        //текущий набор кнопок в зависимости от типа покупки
		int buttonType = 0;
		// Group 3 (Offer only) is for special-offer cars, group 2 (Details only) is for detail
		// prices, and group 1 (5, 10 and Full) is for gold, in-app or zero money type. Any other
		// type leaves 0 and hides all five buttons.
		if (car.FromSpecialOffer != 0) 
		{
			buttonType = 3;
		} 
		else if (priceFull.MoneyType == MoneyType.Detail) 
		{
			buttonType = 2;
		} 
		else if (priceFull.MoneyType == MoneyType.Gold || priceFull.MoneyType == MoneyType.InApp || priceFull.MoneyType == 0) 
		{
			buttonType = 1;
		}

		Debug.Log ("Buttons type: " + buttonType);

        //детали
        bool isDetail = priceFull.MoneyType == MoneyType.Detail;
        For5Track.btn.transform.parent.gameObject.SetActive(buttonType == 1);
        For10Track.btn.transform.parent.gameObject.SetActive(buttonType == 1);
        Full.btn.transform.parent.gameObject.SetActive(buttonType == 1);
        Details.btn.transform.parent.gameObject.SetActive(buttonType == 2);
		Offer.btn.transform.parent.gameObject.SetActive (buttonType == 3);
        

        // For an in-app full price, the button shows the store product's price string and hides
        // the coin icon.
        if(priceFull.MoneyType == MoneyType.InApp)
        {
            Full.textPrice = GameData.Instance.GameDataBase.GetGooglePlayProduct(priceFull.GetStoreProductID()).Price;
            Full.hideCoin();
        }
        else
        {
            Full.showCoin();
        }

        // Toggling the object off and on reruns OnDisable and OnEnable, which drops any store and
        // confirmation subscriptions, and leaves the bar shown.
        this.transform.gameObject.SetActive(false);
        this.transform.gameObject.SetActive(true);
    }

    /// <summary>
    /// Presses Back first. A tournament car then leads to Go below player level 3, or to tournament
    /// selection from level 3 up. Any other car opens the chests popup. Nothing happens without a
    /// UIPanelController.
    /// </summary>
    public void onClick_findDetails()
    {
        if (UIPanelController.Instance != null)
        {
            Automobile currentCar = GameData.Instance.GameDataBase.GetCarById(AutoStoreUIController.Instance.GetCurrentCarId());

            UIPanelController.Instance.Back.onClick.Invoke();

            if (currentCar != null)
            {
                if (currentCar.IsTournament == 1)
                {                  
                    if (ProfileData.Instance.PlayerData.PlayerLevel < 3)
                    {
                        UIPanelController.Instance.Go.onClick.Invoke();
                    }
                    else
                    {
                        MapSelectionUI.ChooseTournament();
						UIPanelController.Instance.ShowBack ();
                    }
                }
                else
                {
                    ChestsPopup.Show();
                }
            }
        }
    }
}

/// <summary>
/// Expects the button's first child to hold the price Text and its second child the coin Image.
/// Every setter and the show and hide methods rely on that child order.
/// </summary>
[System.Serializable]
public struct RentButton
{
    public Button btn;

    public string textPrice
    {
        set
        {
            btn.transform.GetChild(0).GetComponent<Text>().text = value;
        }
    }

    public Sprite imageCoin
    {
        set
        {
            btn.transform.GetChild(1).GetComponent<Image>().sprite = value;
        }
    }

    public void hideCoin()
    {
        btn.transform.GetChild(1).gameObject.SetActive(false);
    }

    public void showCoin()
    {
        btn.transform.GetChild(1).gameObject.SetActive(true);
    }
}
