/*
 * Runs the customization screen that lets the player browse, preview and buy body colors and wheel
 * disks for the current car, in one mode at a time. OnInitialized takes "Color" or "Disk", tears
 * down any earlier panels, and BuildPanels creates one prefab ItemPanel per entry of the car's
 * database record, wiring each through PanelConstructor. Clicking a panel sets the current index
 * and calls UpdateInfo, which highlights it, applies it to the car through AcceptSettings and
 * refreshes the price buttons through AddPrices. AcceptSettings copies the index into chosenIndex,
 * which AddPrices, onClick_purchase and onClick_yes read, so it has to run before them. On a mode
 * switch or OnDisable, OnDestruct keeps an owned selection in the profile or reverts to the last
 * owned one, then destroys the panels and resets the state.
 */
using QuestSystem;
using System.Collections;
using System.Collections.Generic;
using Unity.Collections.LowLevel.Unsafe;
using UnityEngine;
using UnityEngine.UI;

public class CustomizationUI : MonoBehaviour
{
	/// <summary>
	/// Static handle assigned in Awake; if several instances awake, the last one is kept.
	/// </summary>
	public static CustomizationUI Instance;

    [SerializeField]
	public GameObject PrefabItem;
    [SerializeField]
    public Sprite itemSprite;

    // Custom panels here
    public GameObject PanelColor;
    public GameObject PanelDisk;
    public ScrollRect ScrollViewColor;
    public ScrollRect ScrollViewDisks;
    public Button defaultViewButton;
    public Button DisksButton;

    public GameObject PanelPrice;
    public Button goldButton;
    [SerializeField] private GameObject goldButtonIcon;
    public Button moneyButton;
    [SerializeField] private GameObject moneyButtonIcon;

    public UnityEngine.UI.Text goldPrice;
    public UnityEngine.UI.Text moneyPrice;
   

    /// <summary>
    /// Parallel arrays indexed by color or disk index: BuildPanels sizes them by ItemCount,
    /// PanelConstructor fills one slot per item, and OnDestruct sets them back to null.
    /// </summary>
    private ItemPanel[] Items;
    private Image[] ChoiceImage;
    private RawImage[] IconImage;
    private Button[] ItemButtons;

    /// <summary>
    /// Index the player has highlighted, which may point at an item not yet bought while browsing.
    /// </summary>
    private int CurrentIndexColor = 0;
    private int CurrentIndexDisk = 0;
 
    /// <summary>
    /// Index restored by OnDestruct when the player leaves on an unbought item; OnInitialized seeds
    /// it from the profile and OnDestruct moves it forward only after an owned item.
    /// </summary>
    private int OldIndexColor = 0;
    private int OldIndexDisk = 0;

    /// <summary>
    /// Active mode; ItemCount reads it, so it must be set before BuildPanels sizes the arrays.
    /// </summary>
    private CustomizeType CustomizeType = CustomizeType.COLORS;

    /// <summary>
    /// Set from the current index by AcceptSettings; AddPrices and both purchase handlers read this
    /// field, not the current index.
    /// </summary>
    private int chosenIndex;

    /// <summary>
    /// Looked up from the game database by the current car id on every read, so loops that use it
    /// as a bound repeat the lookup each iteration; any mode other than COLORS or DISKS gives 0.
    /// </summary>
    private int ItemCount
    {
        get
        {
            var count = 0;
            if (CustomizeType == CustomizeType.COLORS)
            {
                count = GameData.Instance.GameDataBase.GetCarById(GameManager.Instance.CurrentCar.CarId).Colors.Length;
			}
			else if (CustomizeType == CustomizeType.DISKS)
			{
                count = GameData.Instance.GameDataBase.GetCarById(GameManager.Instance.CurrentCar.CarId).Disks.Length;
            }
            return count;
        }
    }

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Used by onClick_yes to tell PurchaseUI which item was bought; returns 0 for any other mode.
    /// </summary>
    public int GetIndex()
	{
        return CustomizeType == CustomizeType.COLORS ? CurrentIndexColor :
                CustomizeType == CustomizeType.DISKS ? CurrentIndexDisk : 0;
	}



    // Start is called before the first frame update

    IEnumerator Start()
    {
        // Waits one frame before it reads the profile and opens the default tab.
        yield return null;
        Debug.Log(ProfileData.CurrentCar.carId + " CarID");
		// The disk tab is hidden for car id 34 and shown for any other car.
		if (ProfileData.CurrentCar.carId == 34)
		{
			DisksButton.gameObject.SetActive(false);
		}
		else
		{
            DisksButton.gameObject.SetActive(true);
        }
        // Simulates a click so the default tab runs its own onClick listeners.
        defaultViewButton.onClick.Invoke();
    }
    
    private void OnDisable()
    {

        // Commits or reverts the selection and destroys the panels before it unsubscribes.
        OnDestruct();
        // Removes onClick_yes from the purchase panel's static event, so a disabled screen no
        // longer receives purchase callbacks.
        PurchasePanel.onPurchased -= onClick_yes;
    }

	/// <summary>
	/// The order matters: AcceptSettings sets chosenIndex, and AddPrices reads it, so prices always
	/// follow the item just applied.
	/// </summary>
	public void UpdateInfo(CustomizeType type)
	{
		
		InspectorAutoUI(type);
		AcceptSettings(type);
		AddPrices(CurrentIndexColor, type);
        if (QuestManager.Instance != null)
        {
            QuestManager.Instance.IsReadyTutorial = true;
        }
    }

    /// <summary>
    /// For each item, only the selected index gets the active background, a 1.15 scale and an
    /// interactable buy button; the others get the inactive background, scale 1 and a disabled
    /// button. Items must have been built for the same mode, because the loop is bounded by
    /// ItemCount.
    /// </summary>
    private void InspectorAutoUI(CustomizeType type)
	{
        bool IsActive = false;
        // Color and disk panel UI:
        for (int i = 0; i < ItemCount; i++)
        {
            switch (type)
            {
                case CustomizeType.COLORS:
                    IsActive = i == CurrentIndexColor;
                    break;

                case CustomizeType.DISKS:
                    IsActive = i == CurrentIndexDisk;
                    break;
            }

            Items[i].activeBackground.SetActive(IsActive);
            Items[i].unactiveBackground.SetActive(!IsActive);
            Items[i].transform.localScale = IsActive ? new Vector3(1.15f, 1.15f, 1.15f) : Vector3.one; //Сделал, чтобы анимация была только при включении
            ItemButtons[i].interactable = IsActive;
        }
	}

	public void AcceptSettings(CustomizeType type)
    {
	    var currentCar = GameData.Instance.GameDataBase.GetCarById(GameManager.Instance.CurrentCar.CarId);
        switch (type)
        {
            case CustomizeType.COLORS:
                
                var index = CurrentIndexColor;
                Debug.Log("CustomizationUI.AcceptColor: index=" + index);
                
                Colors CurrentColor = currentCar.Colors[index];
                // The browsed index is written to the profile at once, even before purchase;
                // OnDestruct restores OldIndexColor if the item is still unbought on exit.
                ProfileData.CurrentCar.ColorBodyIndex = index;
                
                Color LastHEXmyCurrentMaterialColor = IconImage[index].color;
                var LastPictureSkin = IconImage[index].material.GetTexture("_MainTex");
                // A Tiling of 0 counts as unset and becomes 5, so the body texture scale is (5,5);
                // a Tiling of 2 gives (2,2).
                float MaterialScale = CurrentColor.Tiling == 0 ? 5 : CurrentColor.Tiling;
                //Random Color check
                if (currentCar.Colors[index].SkinId == null)
                {
                    LastHEXmyCurrentMaterialColor.a = 0f;
                }
                GameManager.Instance.CurrentCar.SetStylingColor(index);
                // Only the first body material gets the tiling, applied to its "_Castom_Diffuse"
                // texture.
                GameManager.Instance.CurrentCar.BodyMaterial[0].SetTextureScale("_Castom_Diffuse", 
                                                                       MaterialScale *
                                                                       Vector2.one);
                
                chosenIndex = index;
                Debug.Log("AcceptSettings: " + (!ProfileData.CurrentCar.IsColorPurchased[index])+" "+ chosenIndex);
                // The price panel is shown only while the selected color is unbought.
                PanelPrice.SetActive(!ProfileData.CurrentCar.IsColorPurchased[index]);
                
                Debug.Log("RentActive: " + (!ProfileData.CurrentCar.IsColorPurchased[index]));
                Debug.Log("index: " + index);
                break;

            case CustomizeType.DISKS:

                index = CurrentIndexDisk;
                Debug.Log("CustomizationUI.AcceptDisk: index=" + index);
                Disks CurrentDisk = currentCar.Disks[index];
                // Slot 0 of DiskAndColorIndex holds the disk index, and it is written before
                // purchase just as the color index is.
                ProfileData.CurrentCar.DiskAndColorIndex[0] = index;
                GameManager.Instance.CurrentCar.SetDisk(index);

                chosenIndex = index;
                PanelPrice.SetActive(!ProfileData.CurrentCar.IsDiskPurchased[index]);
                break;
        }
    }

    // Конструктор для каждой панели в эдиторе
    public ItemPanel PanelConstructor(ItemPanel item, int index, CustomizeType type)
    {
        // Fills slot index of the parallel arrays, so BuildPanels must have sized them before this
        // call.
        ItemButtons[index] = item.Purchase;
        ChoiceImage[index] = item.ChoiseImage;
        IconImage[index] = item.ItemIcon;
        // Each icon gets its own copy of the material, so setting its texture does not change the
        // material shared by the other panels.
        Material IconMaterial = Instantiate(IconImage[index].material);
        Automobile car = GameData.Instance.GameDataBase.GetCarById(GameManager.Instance.CurrentCar.CarId);
        switch (type)
        {
            case CustomizeType.COLORS:
                ItemButtons[index].interactable = index == CurrentIndexColor;
                
                var CurColor = car.Colors[index];

                // A skin texture is loaded from Resources only when the skin id is non-empty and
                // not the one excluded id; otherwise only the hex tint below sets the icon's look.
                if (CurColor.SkinId != string.Empty && CurColor.SkinId != "Freightliner_Classic_skin")
                {
                    IconMaterial.SetTexture("_MainTex", Resources.Load<Texture>("Cars/CustomCarSkin/" + CurColor.SkinId));
                }

                IconImage[index].color = ColorConverter.HexToColor(car.Colors[index].HexColor);
                item.ItemPurchased.SetActive(ProfileData.CurrentCar.IsColorPurchased[index]);
                IconImage[index].material = IconMaterial;
                // The buy button is visible exactly when the purchased badge is hidden.
                item.Purchase.gameObject.SetActive(!item.ItemPurchased.activeSelf);

                // Clears any listeners the prefab already had, so a click runs only the handler
                // below.
                item.Panel.onClick.RemoveAllListeners();
                // The closure captures the parameter index, so each panel selects its own item.
                // The profile is serialized only when the item is owned; browsing an unowned item
                // is not saved by this click.
                item.Panel.onClick.AddListener(() =>
                {
                    CurrentIndexColor = index;
                    UpdateInfo(type);
                    
                    if (ProfileData.CurrentCar.IsColorPurchased[index])
                    {
                        JsonManager.Serialize(true);
                    }
                });

                // Keeps the buy button's image from catching pointer clicks.
                item.Purchase.GetComponent<Image>().raycastTarget = false;

                if (!item.ItemPurchased.activeSelf)
                {
                    MoneyType moneyType = car.Colors[index].MoneyType;
                    Sprite[] sprites = new Sprite[] { BuyManager.Instance.ButtonMoneyIcon, BuyManager.Instance.ButtonPriceIcon };
                    int priceCount = car.Colors[index].PriceCount;
                    // Gold prices use ButtonPriceIcon (sprites[1]); any other money type uses
                    // ButtonMoneyIcon.
                    item.MoneyIcon.overrideSprite = moneyType == MoneyType.Gold ? sprites[1] : sprites[0];
                    item.Price.text = priceCount.ToString();
                }
                break;

            case CustomizeType.DISKS:
                ItemButtons[index].interactable = index == CurrentIndexDisk;
                var CurDisk = car.Disks[index];
                IconMaterial.SetTexture("_MainTex", Resources.Load<Texture>("Cars/DiskIcons/" + CurDisk.Id));
                // Disk icons are forced to 70x70.
                IconImage[index].rectTransform.sizeDelta = new Vector2(70, 70);
                item.ItemPurchased.SetActive(ProfileData.CurrentCar.IsDiskPurchased[index]);
                Debug.Log(ProfileData.CurrentCar.IsDiskPurchased[index] + " ItemPurchased");

                IconImage[index].material = IconMaterial;
                item.Purchase.gameObject.SetActive(!item.ItemPurchased.activeSelf);
                item.Panel.onClick.RemoveAllListeners();
                item.Panel.onClick.AddListener(() =>
                {
                    CurrentIndexDisk = index;
                    UpdateInfo(type);
                    if (ProfileData.CurrentCar.IsDiskPurchased[index])
                    {
                        JsonManager.Serialize(true);
                    }
                });
                item.Purchase.GetComponent<Image>().raycastTarget = false;

                if (!item.ItemPurchased.activeSelf)
                {
                    MoneyType moneyType = CurDisk.MoneyType;
                    Sprite[] sprites = new Sprite[] { BuyManager.Instance.ButtonMoneyIcon, BuyManager.Instance.ButtonPriceIcon };
                    int priceCount = CurDisk.PriceCount;
                    item.MoneyIcon.overrideSprite = moneyType == MoneyType.Gold ? sprites[1] : sprites[0];
                    item.Price.text = priceCount.ToString();
                }
                break;
        }

        // The stars container's parent is hidden for every item in both modes.
        item.Stars.transform.parent.gameObject.SetActive(false);
        return item;
    }

    private void BuildPanels(CustomizeType type)
    {
        // The array sizes come from ItemCount, which reads the CustomizeType field, so callers
        // keep the parameter equal to it, as OnInitialized does.
        Items = new ItemPanel[ItemCount];
        IconImage = new RawImage[ItemCount];
        ChoiceImage = new Image[ItemCount];
        ItemButtons = new Button[ItemCount];
        switch (type)
        {
            case CustomizeType.COLORS:
                // The highlight starts at the color saved in the profile.
                CurrentIndexColor = ProfileData.CurrentCar.ColorBodyIndex;
                for (int i = 0; i < ItemCount; i++)
                {
                    Items[i] = PanelConstructor(Instantiate(PrefabItem).GetComponent<ItemPanel>(), i, type);
                    Items[i].transform.SetParent(ScrollViewColor.content);
                    // SetParent keeps world transforms by default, which can change localScale, so
                    // it is reset to 1 afterwards.
                    Items[i].transform.localScale = Vector3.one;
                }
                break;
            case CustomizeType.DISKS:
                CurrentIndexDisk = ProfileData.CurrentCar.DiskAndColorIndex[0];
                for (int i = 0; i < ItemCount; i++)
                {
                    Items[i] = PanelConstructor(Instantiate(PrefabItem).GetComponent<ItemPanel>(), i, type);
                    Items[i].transform.SetParent(ScrollViewDisks.content);
                    Items[i].transform.localScale = Vector3.one;
                }
                break;
        }
        // Highlight, car preview and prices are applied after a 0.01-second wait, using the mode
        // field as it is at that moment.
        StartCoroutine(DelayUpdate(0.01f));
    }
    private IEnumerator DelayUpdate(float time)
    {
        yield return new WaitForSeconds(time);
        UpdateInfo(CustomizeType);
    }

    /// <summary>
    /// The earlier panels are torn down first. OnDestruct resets the mode to COLORS and both
    /// indices to 0, so the mode and indices here are set after it. Any string other than "Color"
    /// or "Disk" leaves the mode as it is and still rebuilds.
    /// </summary>
    public void OnInitialized(string type)
    {
        Debug.Log(ProfileData.CurrentCar.ColorBodyIndex + " ColorbodyI");
        switch (type)
        {
            case ("Color"):
                if (Items != null)
                    OnDestruct();
                    
                CustomizeType = CustomizeType.COLORS;
                // The current and fallback indices both start at the saved color, so leaving
                // without buying restores it.
                CurrentIndexColor = OldIndexColor = ProfileData.CurrentCar.ColorBodyIndex;

                break;

            case ("Disk"):
                if (Items != null)
                    OnDestruct();
                    CustomizeType = CustomizeType.DISKS;
                CurrentIndexDisk = OldIndexDisk = ProfileData.CurrentCar.DiskAndColorIndex[0];
                
                break;
        }
        Debug.Log(CurrentIndexColor + " CurrentI");
        BuildPanels(CustomizeType);
    }
    //Кастомное удаление для панелей
    public void OnDestruct(CustomizeType type)
    {
        switch (CustomizeType)
        {
            case CustomizeType.COLORS:
                for (int i = 0; i < ScrollViewColor.content.childCount; i++)
                {
                    Destroy(ScrollViewColor.content.GetChild(i).gameObject);
                    Items = null;
                }
                break;

            case CustomizeType.DISKS:
                for (int i = 0; i < ScrollViewDisks.content.childCount; i++)
                {
                    Destroy(ScrollViewDisks.content.GetChild(i).gameObject);
                    Items = null;
                }
                break;
        }
    }

    //Кастомное удаление для панелей
    public void OnDestruct()
    {
        switch (CustomizeType)
        {
            case CustomizeType.COLORS:
                if (ProfileData.CurrentCar.IsColorPurchased[CurrentIndexColor])
                {
                    ProfileData.CurrentCar.ColorBodyIndex = CurrentIndexColor;
                    OldIndexColor = CurrentIndexColor;
                }
                else
                {
                    CurrentIndexColor = OldIndexColor;
                    AcceptSettings(CustomizeType);
                } 
                OnDestruct(CustomizeType);

                break;

            case CustomizeType.DISKS:

                if (ProfileData.CurrentCar.IsDiskPurchased[CurrentIndexDisk])
                {
                    ProfileData.CurrentCar.DiskAndColorIndex[0] = CurrentIndexDisk;
                    OldIndexDisk = CurrentIndexDisk;
                }
                else
                {
                    CurrentIndexDisk = OldIndexDisk;
                    AcceptSettings(CustomizeType);
                }
                OnDestruct(CustomizeType);

                break;
        }
        // Returns to COLORS with both indices and chosenIndex at 0 and the arrays cleared, so the
        // next OnInitialized starts fresh.
        CustomizeType = CustomizeType.COLORS;
        CurrentIndexColor = 0;
        CurrentIndexDisk = 0;
        Items = null;
        ChoiceImage = null;
        IconImage = null;
        ItemButtons = null;
        chosenIndex = 0;
    }

    /// <summary>
    /// Shows the gold or in-game price button for the item at chosenIndex and hides the other one;
    /// any other money type leaves both as they are.
    /// </summary>
    public void AddPrices(int index, CustomizeType type)
    {
        Automobile car = GameData.Instance.GameDataBase.GetCarById(GameManager.Instance.CurrentCar.CarId);
        Price price = new Price();
        switch (CustomizeType)
        {
            case CustomizeType.COLORS:
                price = car.Colors[chosenIndex];
                break;

            case CustomizeType.DISKS:
                price = car.Disks[chosenIndex];
                break;

        }
        switch (price.MoneyType)
        {
            case MoneyType.Gold:
                goldButton.gameObject.SetActive(true);
                moneyButton.gameObject.SetActive(false);
                goldPrice.text = price.PriceCount.ToString();
                break;

            case MoneyType.InGame:
                goldButton.gameObject.SetActive(false);
                moneyButton.gameObject.SetActive(true);
                moneyPrice.text = price.PriceCount.ToString();
                break;


        }
        // At tutorial step 6 the price reads "Free" and the currency icon is hidden.
        if (GameManager.Instance.CurrentTutorial == 6)
        {
            switch (price.MoneyType)
            {
                case MoneyType.Gold:
                    goldButtonIcon.SetActive(false);
                    goldPrice.text = Localizator.Get("Free");
                    break;

                case MoneyType.InGame:
                    moneyButtonIcon.SetActive(false);
                    moneyPrice.text = Localizator.Get("Free");
                    break;
            }
        }
    }
    /// <summary>
    /// Gold items are bought at once; other currencies first open a confirmation that calls
    /// onClick_yes. At tutorial step 6, and when CheckMoney fails, nothing happens.
    /// </summary>
    public void onClick_purchase()
	{
        Automobile car = GameData.Instance.GameDataBase.GetCarById(GameManager.Instance.CurrentCar.CarId);
        Price price = new Price();
        switch (CustomizeType)
        {
            case CustomizeType.COLORS:
                price = car.Colors[chosenIndex];
                break;

            case CustomizeType.DISKS:
                price = car.Disks[chosenIndex];
                break;

        }

        if (GameManager.Instance.CurrentTutorial != 6)
        {
            if (GameManager.Instance.CheckMoney(price.PriceCount, (MoneyType)price.MoneyType, true))
            {
                if ((MoneyType)price.MoneyType == MoneyType.Gold)
                {
                    onClick_yes();
                }
                else
                {
                    //Отсыл к принятию в покупке.
                    PurchasePanel.Show(onClick_yes);
                }
            }
        }
        
    }    

    /// <summary>
    /// Charges the price of chosenIndex, records the item with PurchaseUI as "Color" or "Disk" with
    /// GetIndex (equal to chosenIndex after AcceptSettings), and marks the badge. Items must still
    /// be built.
    /// </summary>
    public void onClick_yes()
    {
        Automobile car = GameData.Instance.GameDataBase.GetCarById(GameManager.Instance.CurrentCar.CarId);
        Price price = new Price();
        var id = string.Empty;
        switch (CustomizeType)
        {
            case CustomizeType.COLORS:
                price = car.Colors[chosenIndex];
                id = "Color";
                break;
            case CustomizeType.DISKS:
                price = car.Disks[chosenIndex];
                id = "Disk";
                break;

        }
        GameManager.Instance.Purchase(price.PriceCount, (MoneyType)(int)price.MoneyType, MoneySource.Custom);
        PurchaseUI.Instance.Purchase(id, GetIndex());
        
        Items[chosenIndex].ItemPurchased.SetActive(true);
        // Sends a purchase analytics event carrying the car's profile id, the player level and the
        // bought index.
        AnalyticsManager.Send(new Analytics_Car()
        {
            carName = ProfileData.CurrentCar.Id,
            playerLevel = ProfileData.Instance.PlayerData.PlayerLevel,
            source = "purchase",
            rentType = "custom",
            value = chosenIndex
        });
        // The color-purchase achievement fires only for colors, not disks.
        if (CustomizeType == CustomizeType.COLORS)
            AchivementsController.TriggerColorPurchase(GameManager.Instance.CurrentCar.CarId);
    }
}
