/*
 * Connects the game's product database to Unity IAP. Start waits until the database is loaded,
 * then registers each GooglePlayProduct that has a store id. As the IStoreListener, the class
 * receives initialization, purchase and failure callbacks. OnInitialized stores the controller
 * statically, copies store prices into the products, and runs restore, which marks owned receipts
 * on cars, offers and special offers once player data exists. BuyProduct(int) either starts a
 * store purchase or pays with in-game currency. ProcessPurchase grants the rewards, records the
 * lot, may trigger the weekend offer, saves, and refreshes the offer buttons.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

public class In_app_purchasing : MonoBehaviour, IStoreListener
{
  public static In_app_purchasing Instance;
  /// <summary>
  /// Null until OnInitialized runs. isProductAlreadyPurchased returns false while it is null, and
  /// IsInitialized requires both this field and the extension provider.
  /// </summary>
  private static IStoreController m_StoreController;
  private static IExtensionProvider m_StoreExtensionProvider;

  /// <summary>
  /// Raised from ProcessPurchase only for products found in the game database.
  /// </summary>
  public static event In_app_purchasing.OnSuccessPurchase OnPurchased;

  public static event In_app_purchasing.OnFailedPurchase PurchaseFailed;

  private void Awake()
  {
    // Keeps the listener alive across scene loads, because store callbacks can arrive at any time.
    UnityEngine.Object.DontDestroyOnLoad((UnityEngine.Object) this);
    In_app_purchasing.Instance = this;
  }

  /// <summary>
  /// Polls once per frame, because InitializePurchasing reads GoogleProducts from the database.
  /// </summary>
  private IEnumerator Start()
  {
    while (GameData.Instance.GameDataBase == null)
      yield return (object) null;
    this.InitializePurchasing();
  }

  public void InitializePurchasing()
  {
    ConfigurationBuilder configurationBuilder = ConfigurationBuilder.Instance((IPurchasingModule) StandardPurchasingModule.Instance());
    foreach (GooglePlayProduct googleProduct in GameData.Instance.GameDataBase.GoogleProducts)
    {
      // Products with an empty store id are not registered with the store. BuyProduct(int) handles
      // them with in-game currency instead.
      if (!string.IsNullOrEmpty(googleProduct.GetStoreProductID()))
        configurationBuilder.AddProduct(googleProduct.GetStoreProductID(), googleProduct.Type);
    }
    UnityPurchasing.Initialize((IStoreListener) this, configurationBuilder);
  }

  public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
  {
    Debug.Log((object) "In_app_purchasing.OnInitialized:");
    In_app_purchasing.m_StoreController = controller;
    In_app_purchasing.m_StoreExtensionProvider = extensions;
    // restore waits for player data, so its work finishes after the price loop below, usually on a
    // later frame.
    this.StartCoroutine(this.restore());
    foreach (GooglePlayProduct googleProduct in GameData.Instance.GameDataBase.GoogleProducts)
    {
      if (!string.IsNullOrEmpty(googleProduct.GetStoreProductID()))
      {
        // Price and IntPrice are filled only here, so they keep their earlier values until the
        // store has initialized.
        googleProduct.Price = this.getProductPrice(googleProduct.GetStoreProductID());
        googleProduct.IntPrice = this.getProductIntPrice(googleProduct.GetStoreProductID());
      }
    }
  }

  /// <summary>
  /// Returns true only when a registered product with this id holds a receipt. It returns false
  /// before initialization or when nothing matches.
  /// </summary>
  public static bool isProductAlreadyPurchased(string id)
  {
    Debug.Log((object) ("Check product for purchase: " + id));
    if (In_app_purchasing.m_StoreController != null)
    {
      Debug.Log((object) "Check product for purchase");
      foreach (Product all in In_app_purchasing.m_StoreController.products.all)
      {
        if (all.definition.id == id && all.hasReceipt)
        {
          Debug.Log((object) ("Check product for purchase: " + id + " true"));
          return true;
        }
      }
    }
    Debug.Log((object) ("Check product for purchase: " + id + " false"));
    return false;
  }

  /// <summary>
  /// Compares localized prices: with the product at 4.99 and weekend_offer at 2.99 the result is
  /// true. The store must already be initialized, because the controller is used without a null
  /// check.
  /// </summary>
  public static bool IsEnoughForWeekendOffer(string productId)
  {
    Product product1 = In_app_purchasing.m_StoreController.products.WithID(productId);
    if (product1 == null)
    {
      Debug.LogWarning((object) ("Not found product with local Code=" + productId));
      return false;
    }
    decimal localizedPrice1 = product1.metadata.localizedPrice;
    Product product2 = In_app_purchasing.m_StoreController.products.WithID("weekend_offer");
    if (product2 == null)
    {
      Debug.LogWarning((object) ("Not found product with local Code=" + productId));
      return false;
    }
    decimal localizedPrice2 = product2.metadata.localizedPrice;
    return localizedPrice2 <= localizedPrice1;
  }

  private IEnumerator restore()
  {
    // Waits until CarsFixed exists, because the loop below writes rent data into it.
    while ((UnityEngine.Object) ProfileData.Instance == (UnityEngine.Object) null || ProfileData.Instance.PlayerData == null || ProfileData.Instance.PlayerData.CarsFixed == null)
    {
      Debug.Log((object) "WAIT FOR PLAYER DATA");
      yield return (object) null;
    }
    foreach (Product product in In_app_purchasing.m_StoreController.products.all)
    {
      Debug.LogWarning((object) ("_PRODUCT_: " + (object) product.metadata.localizedTitle + " " + (object) product.hasReceipt + " " + product.transactionID));
      if (product.hasReceipt)
      {
        Debug.LogWarning((object) string.Format("Product with id {0} already purchased", (object) product.definition.id));
        // A product can match several cars. Each matching car with an entry in CarsFixed gets
        // RentType.FULL.
        for (int index = 0; index < GameData.Instance.GameDataBase.Automobile.Length; ++index)
        {
          Automobile automobile = GameData.Instance.GameDataBase.Automobile[index];
          if (automobile.GetStoreProductID() == product.definition.id)
          {
            if (!ProfileData.Instance.PlayerData.CarsFixed.ContainsKey(DataBase.PlayerData.GetCarKey(automobile.Id)))
            {
              Debug.LogError((object) string.Format("Cannot set rent type of purchased car with index {0} due to 4", (object) automobile.Id));
              // Leaves only the car loop. Later cars for this product are skipped, but offers and
              // special offers are still marked.
              break;
            }
            ProfileData.Instance.PlayerData.CarsFixed[DataBase.PlayerData.GetCarKey(automobile.Id)].UpdateRentData(RentType.FULL, 0);
            Debug.LogWarning((object) string.Format("Rent type of car with index {0} is updated to full", (object) automobile.Id));
          }
        }
        foreach (Offer offer in GameData.Instance.GameDataBase.Offers)
        {
          if (offer.Price.GetStoreProductID() == product.definition.id)
            offer.Purchased = true;
        }
        foreach (SpecialOffer specialOffer in GameData.Instance.GameDataBase.BankSpecialOffers)
        {
          if (specialOffer.Price.GetStoreProductID() == product.definition.id)
            specialOffer.Purchased = true;
        }
      }
    }
  }

  private bool IsInitialized()
  {
    if (In_app_purchasing.m_StoreController != null)
      return In_app_purchasing.m_StoreExtensionProvider != null;
    return false;
  }

  /// <summary>
  /// Looks up the product by numeric id and does nothing if it is not found. With a store id it
  /// starts a store purchase. Otherwise rewards are granted at once, and only if IngamePrice is set
  /// and SpendMoney succeeds.
  /// </summary>
  public void BuyProduct(int productId)
  {
    GooglePlayProduct google = GameData.Instance.GameDataBase.GetGooglePlayProduct(productId);
    if (google == null)
      return;
    if (!string.IsNullOrEmpty(google.GetStoreProductID()))
      this.BuyProduct(google.GetStoreProductID());
    else if (google.IngamePrice != null && ProfileData.Instance.PlayerData.SpendMoney(google.IngamePrice.PriceCount, google.IngamePrice.MoneyType, MoneySource.Unknown))
    {
      foreach (Reward reward in google.Rewards)
        reward.TakeReward(MoneySource.Unknown);
    }
  }

  public void BuyProduct(string productId)
  {
    // Returns without raising PurchaseFailed when the store is not ready.
    if (!this.IsInitialized())
      return;
    Product product = In_app_purchasing.m_StoreController.products.WithID(productId);
    if (product != null && product.availableToPurchase)
    {
      Debug.Log((object) string.Format("Purchasing product asychronously: '{0}'", (object) product.definition.id));
      In_app_purchasing.m_StoreController.InitiatePurchase(product);
    }
    else
    {
      Debug.Log((object) "BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
      // Product may be null here. OnFailedP then logs an empty store id.
      this.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
    }
  }

  private string getProductPrice(string productId)
  {
    Product product = In_app_purchasing.m_StoreController.products.WithID(productId);
    if (product == null)
    {
      Debug.LogWarning((object) ("Not found product with local Code=" + productId));
      return string.Empty;
    }
    // Prices in RUB are rounded up and suffixed, so 149.50 becomes "150 Р". Other currencies use
    // the store's localized string.
    return !(product.metadata.isoCurrencyCode == "RUB") ? product.metadata.localizedPriceString : Mathf.CeilToInt((float) product.metadata.localizedPrice) + " Р";
  }

  private int getProductIntPrice(string productId)
  {
    Product product = In_app_purchasing.m_StoreController.products.WithID(productId);
    if (product != null)
      return Mathf.CeilToInt((float) product.metadata.localizedPrice);
    Debug.LogWarning((object) ("Not found product with local Code=" + productId));
    return 0;
  }

  public void OnInitializeFailed(InitializationFailureReason error)
  {
    Debug.Log((object) ("OnInitializeFailed InitializationFailureReason:" + (object) error));
  }

  /// <summary>
  /// Products missing from the database get no rewards. Saving, the queue update and Complete still
  /// happen, so the store finishes the transaction either way.
  /// </summary>
  public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
  {
    string id = args.purchasedProduct.definition.id;
    GooglePlayProduct googlePlayProduct = GameData.Instance.GameDataBase.GetGooglePlayProduct(id);
    if (googlePlayProduct != null)
    {
      if (In_app_purchasing.OnPurchased != null)
      {
        In_app_purchasing.OnPurchased(args);
        // Analytics are sent only when at least one OnPurchased subscriber exists.
        AppsFlyer_Analytics.SendInAppData(In_app_purchasing.m_StoreController.products.WithID(id).metadata.isoCurrencyCode, this.getProductPrice(id));
      }
      if (googlePlayProduct.Rewards != null)
      {
        foreach (Reward reward in googlePlayProduct.Rewards)
        {
          reward.TakeReward(MoneySource.Unknown);
          // When the double bonus applies, each reward is taken twice.
          if (FirstPurchaseBonus.IsDoubleBonus(googlePlayProduct.GetStoreProductID()))
            reward.TakeReward(MoneySource.Unknown);
        }
      }
      // Marks this lot as taken in PlayerPrefs, keyed by its store id.
      PlayerPrefs.SetInt("bank_lot_taken_" + googlePlayProduct.GetStoreProductID(), 1);
      Debug.Log((object) (id + " Bought!"));
      // The player data checks are evaluated first, so the price comparison runs only once the
      // profile is loaded.
      if ((UnityEngine.Object) ProfileData.Instance != (UnityEngine.Object) null && ProfileData.Instance.PlayerData != null && In_app_purchasing.IsEnoughForWeekendOffer(id))
        ProfileData.Instance.PlayerData.TriggerWeekendOffer();
    }
    JsonManager.Serialize(true);
    OffersButtonsController.UpdateQueue();
    return PurchaseProcessingResult.Complete;
  }

  /// <summary>
  /// Notifies subscribers first, then logs the store-specific id, or an empty string when product
  /// is null.
  /// </summary>
  protected virtual void OnFailedP(Product product, PurchaseFailureReason failureReason)
  {
    if (In_app_purchasing.PurchaseFailed != null)
      In_app_purchasing.PurchaseFailed(product, failureReason);
    Debug.Log((object) string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product != null ? (object) product.definition.storeSpecificId : (object) string.Empty, (object) failureReason));
  }

  public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
  {
    this.OnFailedP(product, failureReason);
  }

  public delegate void OnFailedPurchase(Product product, PurchaseFailureReason failureReason);

  public delegate void OnSuccessPurchase(PurchaseEventArgs args);
}
