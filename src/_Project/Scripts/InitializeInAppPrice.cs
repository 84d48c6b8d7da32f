/*
 * Fills one bank product card from the product with id productId: the price, the reward amount,
 * the currency label and a bonus, discount or best-offer badge. The text is refreshed at Start and
 * again whenever the language changes, and the subscription is removed on destroy.
 * FirstPurchaseBonus is set from outside; a change shows only after updateTranslations runs again.
 */
using UnityEngine;
using UnityEngine.UI;

public class InitializeInAppPrice : MonoBehaviour
{
    [SerializeField] Text priceField;
    [SerializeField] int productId;
    [SerializeField] Text countField;
    [SerializeField] Text moneyTypeField;
    [SerializeField] Text bottomText;
    [SerializeField] Image bottomImage;
    [SerializeField] Text oldPrice;
    [SerializeField] Text oldReward;
    [SerializeField] Sprite bonusSprite;
    [SerializeField] Sprite discountSprite;
    [SerializeField] GameObject bestOffer;
    [SerializeField] Image moneyIcon;

    /// <summary>
    /// Looked up on every read; nothing is cached.
    /// </summary>
    public string ProductID { get => GameData.Instance.GameDataBase.GetGooglePlayProduct(productId).GetStoreProductID(); }

    public bool FirstPurchaseBonus { get; set; }

    private void Start()
    {
        updateTranslations();
        Localizator.onLanguageUpdated += updateTranslations;
    }

    private void OnDestroy()
    {
        Localizator.onLanguageUpdated -= updateTranslations;
    }

    public void updateTranslations()
    {
        GooglePlayProduct product = GameData.Instance.GameDataBase.GetGooglePlayProduct(productId);
        // The currency label comes from the first reward only. Other money types leave the label
        // unchanged.
        switch ((MoneyType)product.Rewards[0].SubIndex)
        {
            case MoneyType.Gold:
                moneyTypeField.text = Localizator.Get("gold");
                break;
            case MoneyType.InGame:
                moneyTypeField.text = Localizator.Get("money");
                break;
        }
        // A store price string takes precedence and hides the coin icon. An in-game price is used
        // only when that string is empty.
        if (!string.IsNullOrEmpty(product.Price))
        {
            priceField.text = product.Price;
            if (moneyIcon != null)
                moneyIcon.gameObject.SetActive(false);
        }
        else if (product.IngamePrice != null)
        {
            priceField.text = product.IngamePrice.PriceCount.ToString();
            if (moneyIcon != null)
            {
                moneyIcon.gameObject.SetActive(true);
                moneyIcon.sprite = BuyManager.GetPriceIcon(product.IngamePrice);
            }
        }
        
        countField.text = product.Rewards[0].Value.ToString();
        oldPrice.gameObject.SetActive(false);
        oldReward.gameObject.SetActive(false);
        bestOffer.SetActive(false);
        // Only one badge applies, in the order first-purchase bonus, bonus, discount. The
        // first-purchase bonus shows the base reward as the old value and twice that as the new
        // count.
        if (FirstPurchaseBonus)
        {
            oldReward.gameObject.SetActive(true);
            oldReward.text = product.Rewards[0].Value.ToString();
            countField.text = (product.Rewards[0].Value * 2).ToString();
            bottomImage.gameObject.SetActive(true);
            bottomImage.sprite = bonusSprite;
            bottomText.text = string.Format(Localizator.Get("first_purchase_bonus"));
        }
        else if (product.Bonus > 0)
        {
            oldReward.gameObject.SetActive(true);
            // The base reward is worked back out and rounded down to thousands. For example, 15000
            // with a 25% bonus gives 15000 / 1.25 = 12000. A reward of 10500 with a 20% bonus
            // gives 8750, which becomes 8000.
            float persantage = (100 + product.Bonus) / 100f;
            float baseReward = product.Rewards[0].Value / persantage;
            baseReward = (int)(baseReward / 1000) * 1000;
            oldReward.text = baseReward.ToString();
            bottomImage.gameObject.SetActive(true);
            bottomImage.sprite = bonusSprite;
            bottomText.text = string.Format(Localizator.Get("bonus"), product.Bonus);
        }
        else if (product.Discount > 0)
        {
            oldPrice.gameObject.SetActive(true);
            // The pre-discount price is worked back out. For example, 70 at 30% off gives 70 / 0.7
            // = 100, and "#0" prints it with no decimals.
            float persantage = (100 - product.Discount) / 100f;
            if (!string.IsNullOrEmpty(product.Price))
                oldPrice.text = (product.IntPrice / persantage).ToString("#0");
            else if (product.IngamePrice != null)
                oldPrice.text = ((product.IngamePrice.PriceCount / persantage)).ToString("#0");
            bottomImage.gameObject.SetActive(true);
            bottomImage.sprite = discountSprite;
            bottomText.text = string.Format("{0} {1}%", Localizator.Get("discount"), product.Discount);
        }
        else
        {
            bottomImage.gameObject.SetActive(false);
        }

        // Best offer replaces the bottom badge, except for a first-purchase bonus card.
        if (product.BestOffer && !FirstPurchaseBonus)
        {
            bestOffer.SetActive(true);
            bottomImage.gameObject.SetActive(false);
        }
    }

    public void onClick()
    {
        BankUI.OnClick_item(productId);
    }
}
