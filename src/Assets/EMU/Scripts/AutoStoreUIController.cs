/*
 * Builds the car-selection list of the store screen and keeps the scene car, the stats bar and the
 * rent bar in step with the highlighted entry. OnEnable creates one ItemPanel per car in
 * SortedAutomobiles order and highlights the player's current car. Clicking a panel or stepping
 * with next/prev changes _currentIndex and calls UpdateInfo, which spawns that car, rebuilds its
 * panel, fills both bars and then restyles every panel. The helpers all read _currentIndex and
 * ItemCars, so they need OnEnable to have run first. OnDisable keeps the highlighted car as
 * current only if it is rented or bought, otherwise it spawns the previous car again, and then it
 * destroys the panels.
 */
using UnityEngine;
using UnityEngine.UI;
using UI;
using UI.Interfaces;

public class AutoStoreUIController : MonoBehaviour, IStatsUpdate
{
	/// <summary>
	/// Static handle to this component, assigned in Awake, so a later Awake replaces it.
	/// </summary>
	public static AutoStoreUIController Instance;

	public GameObject PrefabItem;
	public ScrollRect ScrollView;
	public StatsBar PanelStatistic;
	public RentBar PanelPricesAndRent;
	
	/// <summary>
	/// Panels in the same order as SortedAutomobiles. It is rebuilt on every enable and set to null
	/// on disable, so methods that index it need the component enabled.
	/// </summary>
	public ItemPanel[] ItemCars;

    /// <summary>
    /// Index into ItemCars of the highlighted panel. The next/prev wrap-around keeps it between 0
    /// and Length-1.
    /// </summary>
    private int _currentIndex;
    /// <summary>
    /// Stored in PlayerPrefs so it survives restarts, and defaults to 1. PanelConstructor shows the
    /// new marker when a car's LevelLock - 1 equals it, and OnEnable raises it by one once the
    /// player's level reaches it.
    /// </summary>
    private int nextCheckLevelForNewCars{
        get { return PlayerPrefs.GetInt("nextCheckLevelForNewCars", 1); }
        set { PlayerPrefs.SetInt("nextCheckLevelForNewCars", value); }
    }

    /// <summary>
    /// Read from the database on every access, so the loops query it again on each iteration.
    /// </summary>
    private int ItemCount { get { return GameData.Instance.GameDataBase.AutomobileNumber(); } }

	void Awake ()
	{
		Instance = this;
	}

    void OnEnable()
    {
        // Reset so the highlight checks in PanelConstructor compare against 0 until the current
        // car is found. If no car matches IdCurrentCar, the first car stays selected.
        _currentIndex = 0;
        ItemCars = new ItemPanel [ItemCount];
        // Moves the rent bar under this object and shows it. AddPrices may hide it again during
        // UpdateInfo.
        PanelPricesAndRent.transform.SetParent(transform);
        PanelPricesAndRent.gameObject.SetActive(true);
        PanelStatistic.Panel = gameObject;

        for (int i = 0; i < ItemCount; i++)
        {
            Automobile automobile = GameData.Instance.GameDataBase.SortedAutomobiles[i];
            // The loop index is passed as the panel's position; its click listener captures it so
            // that clicking selects this entry.
            ItemCars[i] = PanelConstructor(Instantiate(PrefabItem).GetComponent<ItemPanel>(), automobile.Id, i);
            ItemCars[i].transform.SetParent(ScrollView.content);
            ItemCars[i].transform.localScale = Vector3.one;
            // Panels built before the match were styled against index 0. UpdateInfo restyles all
            // of them once the final index is known.
            if (automobile.Id == ProfileData.Instance.PlayerData.IdCurrentCar)
            {
                _currentIndex = i; 
            }
        }
        UpdateInfo();

        // Runs after UpdateInfo, so this build's new markers compare against the old value. For
        // example, with a stored 3 and player level 5 the markers use 3 and the stored value
        // becomes 4, and it rises by one per enable at most.
        if(!Singleton<GameManager>.Instance.IsActiveTutorial && ProfileData.Instance.PlayerData.PlayerLevel >= nextCheckLevelForNewCars) {
            nextCheckLevelForNewCars++;
            Debug.Log("Add level check: " + nextCheckLevelForNewCars);
        }
    }

	void OnDisable ()
	{
		// The highlighted car becomes the player's current car only if it is rented or fully
		// bought.
		int selectCarId = ItemCars[_currentIndex].ItemId;

	    if (ProfileData.Instance.PlayerData.GetCarById(selectCarId).RentType != RentType.NONE)
	    {
	        ProfileData.Instance.PlayerData.SetCurrentCarID(selectCarId);
	    }
        else
	    {
	        // Otherwise find the panel of the car that was current before browsing and spawn it
	        // again. If none matches, the browsed index stays.
	        for (int i = 0; i < ItemCars.Length; i++)
	        {
	            if (ItemCars[i].ItemId == ProfileData.Instance.PlayerData.IdCurrentCar)
	            {
	                _currentIndex = i;
	                break;
	            }
	        }
            SwitchCar();
	    }

        for (int i = 0; i < ItemCount; i++)
        {
            foreach (ItemPanel panel in ItemCars)
            {
                Destroy(panel.gameObject);
            }
        }
		
		// Cleared so the next OnEnable builds a fresh array.
		ItemCars = null;
	}

	public void onClickNext()
	{
		// Wraps past the last panel, so with 5 cars index 4 becomes 0.
		_currentIndex++;

		if (_currentIndex >= ItemCars.Length)
			_currentIndex = 0;
        
		UpdateInfo();
	}

	public void onClickPrev()
	{
		_currentIndex--;
		// Wraps below zero to the last panel, so with 5 cars index 0 becomes 4.
		if (_currentIndex < 0) _currentIndex = ItemCars.Length - 1;
			
		UpdateInfo();
	}

	public void UpdateInfo()
	{
        // The order is: spawn the car, rebuild its own panel, fill the stats bar, wire the rent
        // bar, then restyle every panel so that only this index is highlighted.
        int carId = ItemCars[_currentIndex].ItemId;
	    SwitchCar();
		PanelConstructor(ItemCars[_currentIndex], carId, _currentIndex);
		AcceptAction(carId);
		AddPrices(carId);
		InspectorAutoUi();
    }

	/// <summary>
	/// Restyles all panels from the profile. The highlighted panel gets the active background, a
	/// 1.05 scale and an interactable Purchase button. The price text shows purchased, races left,
	/// the lock reason or a price that depends on the money type.
	/// </summary>
	private void InspectorAutoUi ()
	{
		for (int i = 0; i < ItemCount; i++)
		{
			ItemCars[i].activeBackground.SetActive(i == _currentIndex);
			ItemCars[i].unactiveBackground.SetActive(!(i == _currentIndex));
            ItemCars[i].transform.localScale = i == _currentIndex ? new Vector3(1.05f, 1.05f, 1.05f) : Vector3.one;
		    ItemCars[i].Purchase.interactable = i == _currentIndex;

            CarData carData = ProfileData.Instance.PlayerData.GetCarById(ItemCars[i].ItemId);
            Automobile automobile = GameData.Instance.GameDataBase.GetCarById(ItemCars[i].ItemId);

            ItemCars[i].MoneyIcon.gameObject.SetActive(false);

            switch (carData.RentType)
		    {
                case RentType.FULL:
                    ItemCars[i].Price.text = Localizator.Get("car_is_purchased");
                    ItemCars[i].StarsPanel.SetActive(true);
                    break;
                case RentType.RENT:
                    // Remaining races: MaxIndexRent 10 and CurrentIndexRent 3 show 7.
                    ItemCars[i].Price.text = string.Format(Localizator.Get("rent_current"), carData.MaxIndexRent - carData.CurrentIndexRent);
                    ItemCars[i].StarsPanel.SetActive(true);
                    break;
                case RentType.NONE:
                    // Locked and not rented. A chapter requirement wins over a daily requirement,
                    // and the stars are hidden.
                    if (!ProfileData.Instance.PlayerData.UnlockedCars[ProfileData.Instance.PlayerData.GetCarById(ItemCars[i].ItemId).Id])
                    {
                        // ChapterLock
                        if (automobile.ChapterLock > 0) {
                            ItemCars[i].Price.text = string.Format(Localizator.Get("is_chapter_required"), automobile.ChapterLock);
                        } else if (automobile.IsDailyLock > 0) {
                            ItemCars[i].Price.text = Localizator.Get("is_daily_required");
                        } else {
                            ItemCars[i].Price.text = string.Empty;
                        }

                        ItemCars[i].StarsPanel.SetActive(false);
                    }
                    else
                    {
                        // Cars from a special offer get no price text and, below, no money icon.
                        if (automobile.FromSpecialOffer != 0) {
                            ItemCars[i].Price.text = string.Empty;
                        } else if (automobile.MoneyType == MoneyType.InApp) {
                            // Car from google play
                            ItemCars[i].Price.text = GameData.Instance.GameDataBase.GetGooglePlayProduct(automobile.GetStoreProductID()).Price;
                        } else if (automobile.MoneyType == MoneyType.Detail) {
                            // Shows owned details over required ones, so PriceCount 40 with 12
                            // details reads "12 / 40".
                            ItemCars[i].Price.text = string.Format("{1} / {0}", automobile.PriceCount, ProfileData.Instance.PlayerData.GetDetailByCar(automobile.Id));
                        } else {
                            // Car from InGame
                            ItemCars[i].Price.text = automobile.PriceCount.ToString();
                        }

                        ItemCars[i].ItemIcon.color = Color.white;
                        if (automobile.FromSpecialOffer == 0) {
                            ItemCars[i].MoneyIcon.sprite = BuyManager.GetButtonPriceIcon(automobile);
                        } else {
                            ItemCars[i].MoneyIcon.sprite = null;
                        }
                        // The icon is shown only when BuyManager returned a sprite.
                        ItemCars[i].MoneyIcon.gameObject.SetActive(ItemCars[i].MoneyIcon.sprite != null);
                        ItemCars[i].StarsPanel.SetActive(true);
                    }
                    break;
            }
		}
    }

	/// <summary>
	/// Loads the highlighted car, places it at the scene's Spawn if one exists, and tints the body
	/// with the player's chosen colour. A colour entry without a SkinId gets alpha 0.
	/// </summary>
	private void SwitchCar ()
	{
		int carId = ItemCars[_currentIndex].ItemId;
		Automobile selectCar = GameData.Instance.GameDataBase.GetCarById(carId);

        // Looked up on every call. Without a Spawn in the scene the car is loaded but not placed.
        Spawn spawnPosition = FindObjectOfType(typeof(Spawn)) as Spawn;

        GameObject carObj =
            Singleton<GameManager>.Instance.LoadedCar(selectCar.NameId, selectCar.Id);
        Debug.Log("SwitchCar " + carId);
        carObj.GetComponent<Car>().CarId = carId;
        Singleton<GameManager>.Instance.CurrentSpawnCarPrefab = Singleton<GameManager>.Instance.LoadedCar(selectCar.NameId, selectCar.Id);
        Singleton<GameManager>.Instance.CurrentSpawnCarPrefab.GetComponent<Car>().CarId = carId;

        if (spawnPosition != null) 
            spawnPosition.SpawnCurrentCar(carObj);

        // ColorBodyIndex must be a valid index into selectCar.Colors.
        int index = ProfileData.Instance.PlayerData.GetCarById(carId).ColorBodyIndex;
	    Color currentColor = ColorConverter.HexToColor(selectCar.Colors[index].HexColor);
	    if (selectCar.Colors[index].SkinId == null)
	      currentColor.a = 0;
        Singleton<GameManager>.Instance.CurrentCar.BodyMaterial[0].SetColor("_ColorDiffuse", currentColor);
    }

	/// <summary>
	/// Fills a panel for one car and returns it. The index decides the highlight and is captured by
	/// the click listener.
	/// </summary>
	public ItemPanel PanelConstructor (ItemPanel item, int carId, int index)
	{
	    CarData carData = ProfileData.Instance.PlayerData.GetCarById(carId);
	    Automobile automobile = GameData.Instance.GameDataBase.GetCarById(carId);

        Sprite spriteByName = Resources.Load<Sprite>($"Cars/Icons/{automobile.NameId}");

        item.ItemId = carId;

        item.activeBackground.SetActive(index == _currentIndex);
        item.unactiveBackground.SetActive(!(index == _currentIndex));
        item.Purchase.interactable = index == _currentIndex;

        switch (carData.RentType)
        {
            case RentType.RENT:
                // Rented cars show races left, for example 10 - 3 gives 7. For other rent types
                // the text stays as it is unless the lock check below rewrites it.
                item.Price.text = string.Format(Localizator.Get("races_left"), carData.MaxIndexRent - carData.CurrentIndexRent);
                break;
            case RentType.FULL:
                //skip
                break;
        }

	    // Cleared first because UpdateInfo calls this method again on an existing panel, and each
	    // call adds a listener.
	    item.Panel.onClick.RemoveAllListeners();

        // Locked and not rented: shows the lock reason, darkens the icon to 0.2 grey at 0.7 alpha
        // and shows the lock image. Otherwise the icon is full white and the lock image is hidden.
        if (!ProfileData.Instance.PlayerData.UnlockedCars[ProfileData.Instance.PlayerData.GetCarById(carId).Id] && ProfileData.Instance.PlayerData.GetCarById(carId).RentType == RentType.NONE)
	    {
            if (automobile.ChapterLock > 0) 
                item.Price.text = string.Format(Localizator.Get("is_chapter_required"), automobile.ChapterLock);
            else if (automobile.IsDailyLock > 0)
                item.Price.text = Localizator.Get("is_daily_required");
            else
                item.Price.text = string.Empty;
	        
            Color c = item.ItemIcon.color;
            c.a = 0.7f;
            c.r = 0.2f;
            c.g = 0.2f;
            c.b = 0.2f;
            item.ItemIcon.color = c;
            item.LockImage.gameObject.SetActive(true);
	    }
	    else
		{
		    Color c = item.ItemIcon.color;
		    c.a = 1;
		    c.r = 1;
		    c.g = 1;
		    c.b = 1;
		    item.ItemIcon.color = c;
            item.LockImage.gameObject.SetActive(false);
		}

        // Marks unlocked, unowned cars whose LevelLock - 1 equals the stored check level, for
        // example LevelLock 4 with a stored 3.
        if (ProfileData.Instance.PlayerData.UnlockedCars[ProfileData.Instance.PlayerData.GetCarById(carId).Id] && ProfileData.Instance.PlayerData.GetCarById(carId).RentType == RentType.NONE && (automobile.LevelLock-1) == nextCheckLevelForNewCars) {
            item.markerNew.SetActive(true);
        }

        item.Panel.onClick.AddListener(() =>
			{
				_currentIndex = index;
				UpdateInfo();
			});

        // The Purchase graphic stops receiving raycasts, so it no longer catches pointer hits
        // itself.
        item.Purchase.targetGraphic.raycastTarget = false;

        // UI SHOW SPRITE THE AUTOMOBILE ITEM:
        if (spriteByName != null) {
            // If no sprite exists under Cars/Icons for this NameId, the panel keeps its earlier
            // texture.
            item.ItemIcon.texture = spriteByName.texture;
        }

        item.Stars.text = string.Format("{0:0.00}", ProfileData.Instance.PlayerData.GetCarById(carId).Stars);


        return item;
	}

    /// <summary>
    /// Wires the rent bar to the 5- and 10-track offers unless the car is fully bought. The bar is
    /// then shown only for unlocked cars that are not fully bought.
    /// </summary>
    public void AddPrices (int carId)
    {
        Automobile automobile = GameData.Instance.GameDataBase.GetCarById(carId);

        if (ProfileData.Instance.PlayerData.GetCarById(carId).RentType != RentType.FULL)
        {
            PanelPricesAndRent.AddListenersAuto(automobile.For5Tracks, automobile.For10Tracks, automobile, automobile.Id);
        }

        if (ProfileData.Instance.PlayerData.UnlockedCars[automobile.NameId])
	    {
	        Debug.Log("Unlocked");
            RentType rentType = ProfileData.Instance.PlayerData.GetCarById(carId).RentType;

            PanelPricesAndRent.gameObject.SetActive(!(rentType == RentType.FULL));
        }
        else
        {
            Debug.Log("Locked");
            
            PanelPricesAndRent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Sets the stats bar status and stars from the rent state, then shows acceleration, max speed
    /// and clutch from GameManager.CurrentCar. A fully bought car returns early, so those values
    /// and the last stars text are not refreshed for it.
    /// </summary>
    public void AcceptAction (int carId)
    {
        CarData carData = ProfileData.Instance.PlayerData.GetCarById(carId);
        Automobile automobile = GameData.Instance.GameDataBase.GetCarById(carId);

        switch (carData.RentType)
        {
            case RentType.FULL:
                {
                    PanelStatistic.StarsText.text = string.Format("{0:0.00}", ProfileData.Instance.PlayerData.GetCarById(carId).Stars);
                    PanelStatistic.SetStatus(Localizator.Get("car_is_purchased"), 2);
                    PanelStatistic.StarsPanel.SetActive(true);
                    return;
                }
            case RentType.RENT:
                {
                    PanelStatistic.SetStatus(string.Format(Localizator.Get("rent_current"), carData.MaxIndexRent - carData.CurrentIndexRent), 1);
                    PanelStatistic.StarsPanel.SetActive(true);
                    break;
                }
            // Unlocked but neither rented nor bought: the stars are shown and the status is left
            // unchanged.
            case RentType.NONE when ProfileData.Instance.PlayerData.UnlockedCars[carData.Id]:
                
                PanelStatistic.StarsPanel.SetActive(true);
                break;

            default:
                {
                    if (!ProfileData.Instance.PlayerData.UnlockedCars[carData.Id])
                    {
                        // ChapterLock
                        if (automobile.ChapterLock > 0) {
                            PanelStatistic.SetStatus(string.Format(Localizator.Get("is_chapter_required_stat"), automobile.ChapterLock), 3);
                        } else if (automobile.IsDailyLock > 0) {
                            PanelStatistic.SetStatus(Localizator.Get("is_daily_required_stat"), 3);
                        } else {
                            PanelStatistic.SetStatus(string.Empty, 3);
                        }

                        PanelStatistic.StarsPanel.SetActive(false);
                    }
                    else
                    {
                        PanelStatistic.SetStatus(string.Empty, 0);
                    PanelStatistic.StarsPanel.SetActive(false);
                    }
                    break;
                }
        }

        PanelStatistic.AccelerationValue.text = string.Format("{0}", PanelStatistic.ShowCarParams(StatsBar.TypeCarParams.ACCELERATION, Singleton<GameManager>.Instance.CurrentCar.Acceleration));
        PanelStatistic.MaxSpeedValue.text = string.Format("{0}", PanelStatistic.ShowCarParams(StatsBar.TypeCarParams.MAXSPEED, Singleton<GameManager>.Instance.CurrentCar.MaxSpeed));
        PanelStatistic.ClutchValue.text = string.Format("{0}", PanelStatistic.ShowCarParams(StatsBar.TypeCarParams.CLUTCH, Singleton<GameManager>.Instance.CurrentCar.Clutch));

        PanelStatistic.StarsText.text = string.Format("{0:0.00}", ProfileData.Instance.PlayerData.GetCarById(carId).Stars);
    }

	/// <summary>
	/// Rebuilds the panel texts from the profile when the application regains focus.
	/// </summary>
	void OnApplicationFocus (bool focus)
	{
		if (focus)
		{
			InspectorAutoUi();
		}
	}

    /// <summary>
    /// Id of the car in the highlighted panel.
    /// </summary>
    public int GetCurrentCarId () {
        return ItemCars[_currentIndex].ItemId;
    }
}
