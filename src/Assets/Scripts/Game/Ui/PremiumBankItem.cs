/*
 * One purchasable premium item in the bank, identified by productId in the game database. Awake
 * writes its duration and price labels, and clicking opens PremPanel for it. Purchasing goes
 * through the store when the product has a store id, or through an in-game price behind a
 * confirmation panel. A store purchase completes through the OnPurchased listener, which is
 * subscribed only while the item is enabled.
 */
using UnityEngine;

using UnityEngine.UI;

using UnityEngine.Purchasing;

public class PremiumBankItem : MonoBehaviour
{
    [SerializeField]
    public int productId;

    [SerializeField]
    public Text priceField;

	[SerializeField]
    public Text daysField;

    [SerializeField]
    public Image premImage;

    void Awake()
    {
        checkIfAlreadyPurchased();
    }

    void OnEnable()
    {
        In_app_purchasing.OnPurchased += onPurchased;
    }

    void OnDisable()
    {
        In_app_purchasing.OnPurchased -= onPurchased;
    }

    public void onClick_open()
    {
        PremPanel.Show(this);
    }

    public void onClick_purchase()
    {
        GooglePlayProduct product = GameData.Instance.GameDataBase.GetGooglePlayProduct(productId);
        if (product != null)
        {
            if (!string.IsNullOrEmpty(product.GetStoreProductID()))
            {
                In_app_purchasing.Instance.BuyProduct(product.GetStoreProductID());
            }
            else if (product.IngamePrice != null)
            {
                PurchasePanel.Show(() =>
                {
                    // Rewards are granted only after SpendMoney succeeds; otherwise the
                    // not-enough-money panel opens for the price's currency.
                    if (ProfileData.Instance.PlayerData.SpendMoney(product.IngamePrice.PriceCount, product.IngamePrice.MoneyType, MoneySource.Unknown))
                    {
                        foreach (Reward reward in product.Rewards)
                        {
                            reward.TakeReward(MoneySource.Unknown);
                        }
                        PremPanel.HideForItem(this);
                    }
                    else
                    {
                        NotEnoughMoneyUI.Show(product.IngamePrice.MoneyType);
                        PremPanel.Hide();
                    }
                });
            }
        }
    }

    void onPurchased(PurchaseEventArgs args)
    {
        GooglePlayProduct product = GameData.Instance.GameDataBase.GetGooglePlayProduct(productId);
        // Purchase events for other products are ignored.
        if (product != null && product.GetStoreProductID() == args.purchasedProduct.definition.id)
        {
            PremPanel.HideForItem(this);
        }
    }

    private void checkIfAlreadyPurchased()
    {
        GooglePlayProduct product = GameData.Instance.GameDataBase.GetGooglePlayProduct(productId);

        // The first reward's Value is divided by 24 for the label: 168 gives 7 days, and any
        // remainder is dropped.
        int days = product.Rewards[0].Value / 24;
        daysField.text = days + " " + Localizator.Get("days");

		// A store id means a real-money price string from the store; otherwise the in-game price
		// amount is shown.
		if (!string.IsNullOrEmpty (product.GetStoreProductID ())) {
            priceField.text = product.Price;
        }
        else if (product.IngamePrice != null)
        {
            priceField.text = product.IngamePrice.PriceCount.ToString();
        }
    }
}
