/*
 * Shows a premium-offer popup for a PremiumBankItem. Static Show loads and instantiates a prefab
 * from Resources when no instance exists, then copies the item's image, days text and price text
 * into the panel and activates it. While the panel is enabled, its close button is registered as
 * UIPanelController's custom back button. hide either just deactivates a panel placed in the scene
 * or destroys a loaded copy and clears the static reference, so the next Show loads a fresh one.
 * Purchase clicks are passed back to the shown item.
 */
using UnityEngine;
using UnityEngine.UI;


public class PremPanel : MonoBehaviour
{
    static PremPanel Instance;

    [SerializeField] Button closeButton;

    [SerializeField] Image premImage;
    [SerializeField] Text premDays;
    [SerializeField] Text priceField;

    [SerializeField] GameObject goldIcon;

    /// <summary>
    /// When set, the panel is hidden in Awake and on hide, and is never destroyed by hide.
    /// </summary>
    [SerializeField] bool initedOnStart;

    PremiumBankItem item;

    void Awake()
    {
        Instance = this;

        if (initedOnStart)
        {
            hide();
        }
    }

    void OnEnable()
    {
        UIPanelController.Instance.CustomBack = closeButton;
    }

    void OnDisable()
    {
        UIPanelController.Instance.CustomBack = null;
    }

    public void hide()
    {
        premImage.sprite = null;
        gameObject.SetActive(false);

        if (!initedOnStart)
        {
            Destroy(gameObject);
            Instance = null;
        }
    }

    public void show()
    {
        gameObject.SetActive(true);
    }

    public static void Show(PremiumBankItem item)
    {
        if (Instance == null)
        {
            PremPanel prefab = Resources.Load<PremPanel>("UI/Canvas-prem popup");
            Instance = Instantiate(prefab);
        }

        if (Instance != null)
        {
            Instance.item = item;
            Instance.update();
            Instance.show();
        }
    }

    public static void Hide()
    {
        if (Instance != null)
        {
            Instance.hide();
        }
    }

    /// <summary>
    /// The popup closes only when it is showing this same item, so calls for other items leave it
    /// open.
    /// </summary>
    public static void HideForItem(PremiumBankItem item)
    {
        if (Instance != null && Instance.item == item)
        {
            Instance.hide();
        }
    }

    public void update()
    {
        premImage.sprite = item.premImage.sprite;
        premDays.text = item.daysField.text;
        priceField.text = item.priceField.text;

        GooglePlayProduct product = GameData.Instance.GameDataBase.GetGooglePlayProduct(item.productId);
        if(product != null)
        {
            // A store product ID means a real-money price, so the gold icon is hidden. An in-game
            // price shows it. With no product found, the icon keeps whatever state it had.
            if (!string.IsNullOrEmpty(product.GetStoreProductID()))
            {
                goldIcon.SetActive(false);
            }
            else if(product.IngamePrice != null)
            {
                goldIcon.SetActive(true);
            }
        }
    }

    public void onClick_purchase()
    {
        item.onClick_purchase();
    }
}
