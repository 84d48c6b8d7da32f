using Newtonsoft.Json;
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Purchasing;

[Serializable]
public class GameData : MonoBehaviour
{
    public static GameData Instance;

    public GameDataBase GameDataBase { get; set; }

    /// <summary>
    /// Loads database
    /// </summary>
    void Awake()
    {
        // Instance is set before deserialization, so anything reached from JsonManager can already
        // find this object through it.
        Instance = this;

        JsonManager.DeserializeGameData();

        // With vsync off, frame pacing is left to Application.targetFrameRate.
        QualitySettings.vSyncCount = 0;
    }

    /// <summary>
    /// Start runs after every Awake in the scene, so IsLoaded turns true only after loading in
    /// Awake. GameDataBase must be set by then or this throws.
    /// </summary>
    void Start()
    {
        GameDataBase.IsLoaded = true;
    }
}

[Serializable]
public class GameDataBase
{
    #region Properties

    /// <summary>
    /// Increments points for training mode 
    /// </summary>
    public float TrainingModeScoreFactor;

    /// <summary>
    /// Unity game data
    /// </summary>
    public List<Level> Levels;

    /// <summary>
    /// Unity game data
    /// </summary>
    public Automobile[] Automobile;

    /// <summary>
    /// All cars ids sorted
    /// </summary>
    public int[] AutostoreOrder;

    /// <summary>
    /// First purchasing car id (for tutorial)
    /// </summary>
    public int FirstCarId;

    [JsonIgnore]
    private List<Automobile> _sortedAutomobiles;

    /// <summary>
    /// All cars available for purchasing
    /// </summary>
    [JsonIgnore]
    public List<Automobile> SortedAutomobiles
    {
        // Built on first read and cached, so later changes to AutostoreOrder or Automobile are not
        // reflected.
        get
        {
            if (_sortedAutomobiles == null)
            {
                // The group join keeps the order of AutostoreOrder. Ids with no matching car are
                // dropped, a car whose id is not listed is left out, and an id listed twice yields
                // that car twice.
                var joinQuery =
                from i in AutostoreOrder
                join c in Automobile on i equals c.Id into carStore
                from res in carStore
                select res;

                _sortedAutomobiles = new List<Automobile>(joinQuery);
            }
            return _sortedAutomobiles;
        }
    }

    /// <summary>
    /// Goods for sale (real money)
    /// </summary>
    public GooglePlayProduct[] GoogleProducts;
    
    /// <summary>
    /// Flag indicatin that Database was loaded into memory
    /// </summary>
    public bool IsLoaded;

    /// <summary>
    /// Bonus Factors for Time rewards
    /// </summary>
    public float TimeRewardMultiplayer;

    /// <summary>
    /// Bonus for silver purchasing from in-game bank (see prefab bank)
    /// </summary>
    public int[] InAppPaymentSilver;

    /// <summary>
    /// Bonus for gold purchasing from in-game bank (see prefab bank)
    /// </summary>
    public int[] InAppPaymentGold;

    /// <summary>
    ///  List of possible traces 
    /// </summary>
    public Trace[] Traces;

    /// <summary>
    /// Default trace to lead user to (see HOME scene)
    /// </summary>
    public int DefaultTraceId;

    /// <summary>
    /// Initial tips that are distributed randomly on LOBBY loading. Can be replaced by online tips
    /// </summary>
    public string[] Tips;

    #region Plays when completes day N in DailyLimiting. N is the index of the list

    /// <summary>
    /// Daily rewards list
    /// </summary>
    public List<Reward> DailyRewards;

    #endregion

    /// <summary>
    /// Video rewards for each video completion
    /// </summary>
    public List<Reward> VideoRewards;

    /// <summary>
    /// Only for guided backstory
    /// </summary>
    public Offer[] Offers;

    /// <summary>
    /// Only for Bank to display 
    /// </summary>
    public SpecialOffer[] BankSpecialOffers;

    #region Quests

    /// <summary>
    /// Guided guests at the start of the game
    /// </summary>
    public Quests[] TutorialQuests;

    /// <summary>
    /// Quests for campaing
    /// </summary>
    public ChapterCampain[] ChaptersCampain;

    #endregion

    /// <summary>
    /// Show ads at menu one in N loading
    /// </summary>
    public int ShowGarageAdsEachNLoad;

    /// <summary>
    /// Reward interval in minutes
    /// </summary>
    public int AdvRewardInterval;

    /// <summary>
    /// Max rewards per day
    /// </summary>
    public int AdvRewardsPerDay;

    public int MinBetValue;
    public int MaxBetValue;

    public int MinBetGoldValue;
    public int MaxBetGoldValue;

    /// <summary>
    /// Setts of fuel systems
    /// </summary>
    public FuelData FuelData;

    public float PremiumExpFactor;
    public float PremiumSilverFactor;
    public float PremiumGoldFactor;
    public float PremiumCarRatingBonus;

    public GameDataBase(List<Level> levels, float trainingModeScoreFactor, List<Reward> videoRewards)
    {
        Levels = levels;

        TrainingModeScoreFactor = trainingModeScoreFactor;

        VideoRewards = videoRewards;
    }

    public TextStyle[] DriftComboCongratulations;

    #endregion

    /// <summary>
    /// All chests data
    /// </summary>
    public ChestData[] ChestsData;

    /// <summary>
    /// Counts only the cars placed by AutostoreOrder, not every entry of Automobile.
    /// </summary>
    public int AutomobileNumber()
    {
        return SortedAutomobiles.Count;
    }

    /// <summary>
    /// Linear search that returns the first car with this id. A miss is logged as an error and
    /// yields null, which callers must handle.
    /// </summary>
    public Automobile GetCarById(int id)
    {
        foreach (var item in Automobile)
        {
            if (item.Id == id)
            {
                return item;
            }
        }
        Debug.LogError("CAR NOT FOUND: " + id);
        return null;
    }

    /// <summary>
    /// Same lookup rule as GetCarById, applied to Traces.
    /// </summary>
    public Trace GetTraceById(int id)
    {
        foreach (var item in Traces)
        {
            if (item.Id == id)
            {
                return item;
            }
        }
        Debug.LogError("TRACE NOT FOUND: " + id);
        return null;
    }

    /// <summary>
    /// Unlike the car and trace lookups, a miss here returns null without logging.
    /// </summary>
    public GooglePlayProduct GetGooglePlayProduct(int productId)
    {
        foreach (var item in GoogleProducts)
        {
            if (item.ProductId == productId)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Compares against GetStoreProductID, which is the Google Play id, so an iTunes id never
    /// matches.
    /// </summary>
    public GooglePlayProduct GetGooglePlayProduct(string googlePlayProductId)
    {
        foreach (var item in GoogleProducts)
        {
            if (item.GetStoreProductID() == googlePlayProductId)
            {
                return item;
            }
        }
        return null;
    }

    public Offer GetOffer(int offerId)
    {
        foreach (var item in Offers)
        {
            if (item.Id == offerId)
            {
                return item;
            }
        }
        return null;
    }

    public SpecialOffer GetSpecialOffer(int offerId)
    {
        foreach (var item in BankSpecialOffers)
        {
            if (item.Id == offerId)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// The tier is fixed per car id here rather than read from Automobile data. Id 26 sits in tier
    /// 3, and any unlisted id falls back to tier 1.
    /// </summary>
    public int GetCarLevelById(int carId)
    {
        switch (carId)
        {
            case 1:
            case 2:
            case 3:
            case 4:
                return 1;
            case 5:
            case 6:
            case 7:
            case 8:
            case 9:
                return 2;
            case 10:
            case 11:
            case 12:
            case 13:
            case 26:
                return 3;
            case 14:
            case 15:
            case 16:
            case 17:
            case 18:
            case 19:
                return 4;
            case 20:
            case 21:
            case 22:
            case 23:
            case 24:
            case 25:
                return 5;
        }
        return 1;
    }

    /// <summary>
    /// Fills chest.TakenRewards with rewardsNumber weighted random picks from the ChestsData entry
    /// of the same type. Each pick is one of that entry's own ChestReward objects, so repeated
    /// picks share one instance. This throws if no entry has that type, or if none of its rewards
    /// has a positive weight.
    /// </summary>
    public void GenerateChest(ChestData chest, int rewardsNumber)
    {
        chest.TakenRewards = new ChestReward[rewardsNumber];

        var chestData = GetChestByType(chest.Type);

        for (var i = 0; i < rewardsNumber; i++)
        {
            // Rewards with zero or negative weight can never be drawn.
            var possibleRewards = chestData.Rewards.Where(x => x.Weight > 0).ToArray();
            var sortedRewards = possibleRewards.OrderByDescending(x => x.Weight).ToArray();

            // Running totals are written into the shared ChestReward objects. Example: weights 5,
            // 3 and 2 give Culmitive 5, 8 and 10. A roll of 0.7 scales to 7, and the first total
            // above 7 is 8, so the weight-3 reward is taken.
            float previous = 0;
            foreach (var reward in sortedRewards)
            {
                reward.Culmitive = previous + reward.Weight;
                previous = reward.Culmitive;
            }
            // Scales a 0..1 roll to the total weight, which is held by the last entry.
            var randomWeight = UnityEngine.Random.Range(0f, 1f) * sortedRewards[sortedRewards.Length - 1].Culmitive;
            chest.TakenRewards[i] = sortedRewards.FirstOrDefault(x => randomWeight < x.Culmitive);
            // Unity's float Range can return 1, which makes the roll equal the total. No strict
            // less-than matches then, and the heaviest reward is used.
            if (chest.TakenRewards[i] == null)
            {
                chest.TakenRewards[i] = sortedRewards[0];
            }
        }
    }

    /// <summary>
    /// Returns the first entry of that type, or null when ChestsData has none.
    /// </summary>
    public ChestData GetChestByType(ChestType type)
    {
        foreach (var chest in ChestsData)
        {
            if (chest.Type == type)
            {
                return chest;
            }
        }
        return null;
    }
}

[Serializable]
public class FuelData
{
    public int StartCount;

    /// <summary>
    /// Max fuel
    /// </summary>
    public int MaxCount;

    /// <summary>
    /// Seconds to restore one unit of fuel
    /// </summary>
    public int SecondsToRestore1;

    /// <summary>
    /// Refill price
    /// </summary>
    public Price RestoreFullPrice;
}
#region GP

[Serializable]
public class GooglePlayProduct
{
    public int ProductId;

    /// <summary>
    /// Product id in Google Play console
    /// </summary>
    public string GooglePlayProductId;

    /// <summary>
    /// Product id in iTunes
    /// </summary>
    public string ITunesProductID;

    /// <summary>
    /// Price string to display
    /// </summary>
    public string Price { get; set; }

    public int IntPrice { get; set; }

    public Reward[] Rewards;

    public Price IngamePrice;
    /// <summary>
    /// Product type
    /// </summary>
    public ProductType Type;

    public int Bonus;
    public int Discount;
    public bool BestOffer;

    /// <summary>
    /// Same rule as Price: only the Google Play id is returned.
    /// </summary>
    public string GetStoreProductID()
    {
        return GooglePlayProductId;
    }
}
#endregion

#region Experience

/// <summary>
/// Level progress
/// </summary>
[Serializable]
public class Level
{
    /// <summary>
    /// Required amount of exp to get this level
    /// </summary>
    public int ExpToLevel;

    /// <summary>
    /// Belongings for complition
    /// </summary>
    public List<Reward> Reward;

}
#endregion

#region Customization

/// <summary>
/// Class aggregates all variations of colors
/// </summary>
[Serializable]
public class Colors : Price
{
    /// <summary>
    /// Hex code of paint color
    /// </summary>
    public string HexColor;

    /// <summary>
    /// Id for server stores (ex: red, blue, black, etc)
    /// </summary>
    public string SkinId;

    /// <summary>
    /// For UI preview
    /// </summary>
    public float Tiling;

    /// <summary>
    /// Tiling defaults to 5 when no value is given.
    /// </summary>
    public Colors(float tiling = 5)
    {
        Tiling = tiling;
    }
}

#region Remote = DEPRICATED

[Serializable]
public class Tones : Price
{
    public Color ToneColor;
}

[Serializable]
public class Disks : Price
{
    public string Id;
}

[Serializable]
public class Stickers : Price
{
    public Texture Decal;
    public Sprite[] StickerSpriteDoor;
    public Sprite[] StickerSpriteHood;
    public Sprite[] StickerSpriteRoof;
}
#endregion
#endregion

#region Monetization
[Serializable]
public class Price
{
    /// <summary>
    /// Money type (GOLD, SILVER)
    /// </summary>
    public MoneyType MoneyType;

    /// <summary>
    /// Price count in game cash
    /// </summary>
    public int PriceCount;

    /// <summary>
    /// Google play product id (ex: android.test.purchased)
    /// </summary>
    public string GooglePlayProductId;

    public string ITunesProductID;

    /// <summary>
    /// Hind button sub index
    /// </summary>
    public int MoneySubIndex;

    /// <summary>
    /// Always returns the Google Play id; ITunesProductID is not used here.
    /// </summary>
    public string GetStoreProductID()
    {
        return GooglePlayProductId;
    }

    /// <summary>
    /// Without a store id there is nothing to ask the store about, so the answer is false.
    /// </summary>
    public bool IsGpProductAlreadyPurchased()
    {
        if (!string.IsNullOrEmpty(GetStoreProductID()))
        {
            return In_app_purchasing.isProductAlreadyPurchased(GetStoreProductID());
        }
        return false;
    }

    /// <summary>
    /// Only gold asks for confirmation; any other money type returns false.
    /// </summary>
    public bool IsConfirmPopupRequired()
    {
        return MoneyType == MoneyType.Gold;
    }

}
#endregion

#region Vehicles

[Serializable]
public class Automobile : Price
{
    public int Id;

    /// <summary>
    /// Prefab name for LOBBY and Icon
    /// </summary>
    public string NameId;

    #region Level lock

    [Header("Блок по уровню")]
    public int LevelLock;
    public int ChapterLock;
    public int IsDailyLock;
    #endregion

    #region Base stats

    [Header("Базовые параметры автомобиля")]

    /// <summary>
    /// Base force to wheels drive
    /// </summary>
    public int Acseleration;
    public int MaxSpeed;
    public int Clutch;
    public float mass;
    public float Stars;
    public int IsTournament;
    public int FromSpecialOffer;

    #endregion

    #region New customization

    [Header("Colors")]
    public Colors[] Colors;
    [Header("Disks")]
    public Disks[] Disks;

    #endregion

    #region Upgrader system (Levels & Queue)

    [Header("Цена")]
    public Price For5Tracks;
    public Price For10Tracks;

    [Header("Апгрейды")]
    public List<UpgradeDetail> Motor;
    public List<UpgradeDetail> Suspension;
    public List<UpgradeDetail> Wheels;
    public List<UpgradeDetail> Mass;
    public List<UpgradeDetail> Turbo;

    #endregion

    /// <summary>
    /// Resources.Load gives null when no sprite exists at that path.
    /// </summary>
    public Sprite GetCarImage()
    {
        return Resources.Load<Sprite>("Cars/Icons/" + NameId);
    }
}

[Serializable]
public class UpgradeDetail : Price
{
    /// <summary>
    /// Car final rating after that upgrade
    /// </summary>
    public float Stars;

    /// <summary>
    /// Engine
    /// </summary>
    public float Accelerate;

    /// <summary>
    /// Engine
    /// </summary>
    public float MaxSpeed;

    /// <summary>
    /// Suspension
    /// </summary>
    public float Suspension;

    /// <summary>
    /// Mass
    /// </summary>
    public float Mass;
    /// <summary>
    /// Skip price
    /// </summary>
    public Price SkipPrice;
    /// <summary>
    /// Upgrade time
    /// </summary>
    public int SecondsBeforeUpgrade;
}
#endregion

#region Scenes

[Serializable]
public class SceneData
{
    public int Id;

    /// <summary>
    /// Scene names for each variation of scene (ex: day\night or city\jungle, etc)
    /// </summary>
    public string[] ScenesNames;
}

#endregion

#region Track

/// <summary>
/// Track data
/// </summary>
[Serializable]
public class Trace : Price
{
    public int Id;

    public string Name;

    /// <summary>
    /// Represent driving direction
    /// </summary>
    public bool IsReversed;

    /// <summary>
    /// Represents maximum numbe of circles
    /// </summary>
    [Header("Максимальное количество кругов")]
    public int MaxLaps;

    /// <summary>
    /// Represents the time borer in time race mode.
    /// </summary>
    [Header("Максимальное время в режиме \"на время\"")]
    [Tooltip("X-минуты|Y-секунды|Z-милисекунды")]
    public Times MaxTime;

    public TraceUpgrade[] Upgrades;

    /// <summary>
    /// Returns { lowest, total } of RewardSilver among the opponents at this upgrade level.
    /// Example: rewards 100, 250 and 50 give { 50, 400 }. With no opponents the result is {
    /// int.MaxValue, 0 }, and a level outside Upgrades throws.
    /// </summary>
    public int[] GetResults(int level)
    {
        int min = int.MaxValue;
        int sum = 0;

        foreach (var item in Upgrades[level].ProfilesOpponents)
        {
            sum += item.RewardSilver;

            if (min > item.RewardSilver)
            {
                min = item.RewardSilver;
            }
        }
        return new[] { min, sum };
    }
}

[Serializable]
public class TraceUpgrade
{
    /// <summary>
    /// Price for the trace upgrade
    /// </summary>
    public Price Price;

    /// <summary>
    /// Opponents for that trace and upgrade
    /// </summary>
    public LeaderData[] ProfilesOpponents;
}

#endregion


#region Monetization

/// <summary>
/// Represents player's reward
/// </summary>
[Serializable]
public class Reward
{
    /// <summary>
    /// Gift type
    /// </summary>
    public GiftType Type;

    public int Value2;

    /// <summary>
    /// Sub index for MONEY, CHEST or CAR
    /// </summary>
    public int SubIndex;

    /// <summary>
    /// Value of reward (ex: 10000 silver, 5 gold, etc...)
    /// </summary>
    public int Value;

    /// <summary>
    /// Applies this reward to the loaded profile. Which fields matter depends on Type, and only one
    /// branch runs because Type holds a single value. Any exception is logged and swallowed, so a
    /// failed reward is simply not granted.
    /// </summary>
    public void TakeReward(MoneySource source = MoneySource.Unknown)
    {
        Debug.Log("TAKE_REWARD INFO=" + Value + " " + Value2 + " " + SubIndex + " " + Type.ToString());

        if (ProfileData.Instance == null || ProfileData.Instance.PlayerData == null)
        {
            Debug.Log("TAKE_REWARD Profile data is null");
            return;
        }
        try
        {
            if (Type == GiftType.Money)
            {
                Debug.Log("TAKE_REWARD: MONEY");
                // SubIndex 0 is silver (MoneyType.InGame) and 1 is gold. Any other value grants
                // nothing.
                switch (SubIndex)
                {
                    case 0:
                        ProfileData.Instance.PlayerData.AddMoney(Value, MoneyType.InGame, source);
                        break;
                    case 1:
                        ProfileData.Instance.PlayerData.AddMoney(Value, MoneyType.Gold, source);
                        break;
                }
            }

            if (Type == GiftType.Car)
            {
                Debug.Log("TAKE_REWARD: CAR");
                var car = ProfileData.Instance.PlayerData.GetCarById(SubIndex);

                if (car == null)
                {
                    Debug.Log("TAKE_REWARD Car is null");
                    return;
                }

                // Value 0 grants the car outright. Any other value is passed on as the rent
                // amount.
                switch (Value)
                {
                    case 0: //FULL
                        ProfileData.Instance.PlayerData.GetCarById(SubIndex).UpdateRentData(RentType.FULL, 0);
                        break;
                    default:

                        ProfileData.Instance.PlayerData.GetCarById(SubIndex).UpdateRentData(RentType.RENT, Value);
                        break;
                }
            }
            if (Type == GiftType.Exp)
            {
                Debug.Log("TAKE_REWARD: EXP");
                ProfileData.Instance.PlayerData.AddExp(Value);
            }

            if (Type == GiftType.Track)
            {
                Debug.Log("TAKE_REWARD: TRACK");
                if (ProfileData.Instance.PlayerData.purchasedTraces == null)
                {
                    Debug.Log("TAKE_REWARD Tracks is null");
                    return;
                }

                // Value is the track id. A track already owned is not added twice.
                if (!ProfileData.Instance.PlayerData.purchasedTraces.Contains(Value))
                {
                    ProfileData.Instance.PlayerData.purchasedTraces.Add(Value);
                }
            }

            if (Type == GiftType.CarUpgrade)
            {
                Debug.Log("TAKE_REWARD: CAR_UPGRADE");
                // For upgrades, Value2 holds the car id and Value the detail type. SubIndex is
                // passed to ForceUpgrade as its second argument.
                var car = ProfileData.Instance.PlayerData.GetCarById(Value2);

                if (car == null)
                {
                    Debug.Log("TAKE_REWARD Car is null for car upgrade");
                    return;
                }
                ProfileData.Instance.PlayerData.GetCarById(Value2).ForceUpgrade((TypeDetail)Value, SubIndex);

            }
            if (Type == GiftType.Unlockcar)
            {
                Debug.Log("TAKE_REWARD: UNLOCKCAR");
                if (ProfileData.Instance.PlayerData.UnlockedCars == null)
                {
                    Debug.Log("TAKE_REWARD UNLOCKCAR is null");
                    return;
                }
                // UnlockedCars is indexed by the car's Id. An unknown SubIndex makes GetCarById
                // return null, and the resulting exception is caught below.
                ProfileData.Instance.PlayerData.UnlockedCars[ProfileData.Instance.PlayerData.GetCarById(SubIndex).Id] = true;
            }
            if (Type == GiftType.Fuel)
            {
                Debug.Log("TAKE_REWARD: FUEL");
                // Fills the tank up to MaxCount whatever Value is. When the tank is already full,
                // nothing is added.
                if (ProfileData.Instance.PlayerData.FuelCount < GameData.Instance.GameDataBase.FuelData.MaxCount)
                {
                    ProfileData.Instance.PlayerData.AddFuel(GameData.Instance.GameDataBase.FuelData.MaxCount - ProfileData.Instance.PlayerData.FuelCount, DateTime.UtcNow);
                }
            }
            if (Type == GiftType.Premium)
            {
                Debug.Log("TAKE_REWARD: PREMIUM");
                PremiumController.AddPremiumTime(Value);
            }

            if (Type == GiftType.Detail)
            {
                Debug.Log("TAKE_REWARD: DETAILS");

                ProfileData.Instance.PlayerData.AddCarDetails(SubIndex, Value);
            }

            if (Type == GiftType.Chest)
            {
                Debug.Log("TAKE_REWARD: CHEST");

                ProfileData.Instance.PlayerData.AddChests((ChestType)SubIndex, Value);
            }
            if (Type == GiftType.NoAds)
            {
                Debug.Log("TAKE_REWARD: NO ADS");

                ProfileData.Instance.PlayerData.IsNoAds = true;
            }
        }
        catch (Exception e)
        {
            if (e != null)
            {
                Debug.LogError(string.Format("Error while taking reward value={0}, value2={1}, subindex={2}, message={3}", Value, Value2, SubIndex, e.Message));
            }
        }
    }

    /// <summary>
    /// Only money, fuel, premium and detail are localized. The other listed types return the enum
    /// name, and unlisted types such as Chest or NoAds return an empty string.
    /// </summary>
    public string GetTranslation()
    {
        switch (Type)
        {
            case GiftType.Money:
                return SubIndex == 0 ? Localizator.Get("money") : Localizator.Get("gold");
            case GiftType.Car:
                return Type.ToString();
            case GiftType.Exp:
                return Type.ToString();
            case GiftType.Track:
                return Type.ToString();
            case GiftType.CarUpgrade:
                return Type.ToString();
            case GiftType.Unlockcar:
                return Type.ToString();
            case GiftType.Fuel:
                return Localizator.Get("fuel");
            case GiftType.Premium:
                return Localizator.Get("premium");
            case GiftType.Detail:
                return Localizator.Get("car_detail");
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Returns null while no profile is loaded, for unmapped types and money sub-indices, and on
    /// any exception, since exceptions are swallowed here.
    /// </summary>
    public Sprite GetHighQualityIcon()
    {
        if (ProfileData.Instance == null || ProfileData.Instance.PlayerData == null)
        {
            return null;
        }
        try
        {
            switch (Type)
            {
                case GiftType.Money:
                    switch (SubIndex)
                    {
                        case 0:
                            return Resources.Load<Sprite>("UI/MoneyReward/Silver");
                        case 1:
                            return Resources.Load<Sprite>("UI/MoneyReward/Gold");
                    }
                    break;
                case GiftType.Detail:
                    return Resources.Load<Sprite>("UI/Icons/DetailIcon");
                case GiftType.Premium:
                    return Resources.Load<Sprite>("UI/Icons/Premium");
                case GiftType.Car:
                    var carReward = GameData.Instance.GameDataBase.GetCarById(SubIndex);
                    if (carReward != null)
                    {
                        return Resources.Load<Sprite>("Cars/Icons/" + carReward.NameId);
                    }
                    break;
                case GiftType.Chest:
                    // Chest icons are found by sub-index; for example, SubIndex 2 loads
                    // "UI/Chests/Chest2".
                    return Resources.Load<Sprite>("UI/Chests/Chest" + SubIndex);
            }
        }
        catch (Exception)
        {
        }

        return null;
    }
    /// <summary>
    /// Null when the car id in SubIndex is unknown.
    /// </summary>
    public Sprite GetDetailCarIcon()
    {
        var car = GameData.Instance.GameDataBase.GetCarById(SubIndex);
        if (car != null)
        {
            return Resources.Load<Sprite>("Cars/Icons/" + car.NameId);
        }
        return null;
    }

    /// <summary>
    /// Money maps to BuyManager's button icons. For an unknown car id the null car throws and the
    /// error is logged. Types with no branch, such as Chest, return null.
    /// </summary>
    public Sprite GetIcon()
    {

        Debug.Log("TAKE_REWARD INFO=" + Value + " " + Value2 + " " + SubIndex + " " + Type.ToString());

        if (ProfileData.Instance == null || ProfileData.Instance.PlayerData == null)
        {
            Debug.Log("TAKE_REWARD Profile data is null");
            return null;
        }
        try
        {
            if (Type == GiftType.Money)
            {
                Debug.Log("TAKE_REWARD: MONEY");
                switch (SubIndex)
                {
                    case 0:
                        return BuyManager.Instance.ButtonMoneyIcon;
                    case 1:
                        return BuyManager.Instance.ButtonPriceIcon;
                }
            }
            if (Type == GiftType.Car)
            {
                Debug.Log("TAKE_REWARD: CAR");
                var car = GameData.Instance.GameDataBase.GetCarById(SubIndex);
                return Resources.Load<Sprite>("Cars/Icons/" + car.NameId);
            }
            if (Type == GiftType.Exp)
            {
                Debug.Log("TAKE_REWARD: EXP");
                return null;
            }

            if (Type == GiftType.Track)
            {
                Debug.Log("TAKE_REWARD: TRACK");
                return null;
            }

            if (Type == GiftType.CarUpgrade)
            {
                Debug.Log("TAKE_REWARD: EXP");
                return null;
            }
            if (Type == GiftType.Unlockcar)
            {
                Debug.Log("TAKE_REWARD: UNLOCKCAR");
                return null;
            }
            if (Type == GiftType.Fuel)
            {
                Debug.Log("TAKE_REWARD: FUEL");
                return null;
            }
            if (Type == GiftType.Premium)
            {
                return null;
            }
            if (Type == GiftType.Detail)
            {
                return Resources.Load<Sprite>("UI/Icons/DetailIcon");
            }
        }
        catch (Exception e)
        {
            if (e != null)
            {
                Debug.LogError(string.Format("Error while getting reward icon value={0}, value2={1}, subindex={2}, message={3}", Value, Value2, SubIndex, e.Message));
            }
        }

        return null;
    }
}

#region LimitedOffers

/// <summary>
/// Date periods etc
/// </summary>
[Serializable]
public class Offer
{
    /// <summary>
    /// unique id for sever stored data
    /// </summary>
    public int Id;

    /// <summary>
    /// Second offer visible durations
    /// </summary>
    public long SecDuration;

    /// <summary>
    /// Moment when offer will apear
    /// </summary>
    public long SecWait;

    /// <summary>
    /// Player Level
    /// </summary>
    public long PlayerLevel;

    /// <summary>
    /// Discount in percent
    /// </summary>
    public int Discount;

    /// <summary>
    /// Price (sceletton)
    /// </summary>
    public Price Price;

    public bool Purchased { get; set; }

    /// <summary>
    /// Ticks are read as UTC. The offer is live from that moment until SecDuration seconds later,
    /// with both ends inclusive.
    /// </summary>
    public bool IsActive(long startOfferTicks)
    {
        var startTime = new DateTime(startOfferTicks, DateTimeKind.Utc);
        var endTime = startTime.AddSeconds(SecDuration);
        Debug.Log("OFFER start time 2: " + startTime.ToShortDateString() + " " + startTime.ToShortTimeString());
        return DateTime.Compare(startTime, DateTime.UtcNow) <= 0 && DateTime.Compare(DateTime.UtcNow, endTime) <= 0;
    }

    /// <summary>
    /// Here the window opens SecWait seconds after first launch and lasts SecDuration seconds.
    /// DateTime.Compare ignores Kind, so firstLaunch has to be in UTC to match UtcNow.
    /// </summary>
    public bool IsActive(DateTime firstLaunch)
    {
        var startTime = firstLaunch.AddSeconds(SecWait);
        var endTime = firstLaunch.AddSeconds(SecWait).AddSeconds(SecDuration);

        Debug.Log("OFFER start time: " + startTime.ToShortDateString() + " " + startTime.ToShortTimeString());

        return DateTime.Compare(startTime, DateTime.UtcNow) <= 0 && DateTime.Compare(DateTime.UtcNow, endTime) <= 0;
    }

    /// <summary>
    /// True only before the window opens. Once it has closed this is false, and so is IsActive.
    /// </summary>
    public bool WillBeActive(DateTime firstLaunch)
    {
        return DateTime.Compare(firstLaunch.AddSeconds(SecWait), DateTime.UtcNow) > 0;
    }
}

/// <summary>
/// Limited offer in bank (no duration, only purchasing once)
/// </summary>
[Serializable]
public class SpecialOffer
{
    /// <summary>
    /// unique id for sever stored data
    /// </summary>
    public int Id;

    /// <summary>
    /// Discount
    /// </summary>
    public int Discount;

    public string Title;

    /// <summary>
    /// Price (sceletton)
    /// </summary>
    public Price Price;

    /// <summary>
    /// Guided offers (first_one_time_offer, etc.). =Offer.Id
    /// </summary>
    public int RelatedOffer;

    public bool Purchased { get; set; }
}
#endregion

#endregion

[Serializable]
public class Quests
{
    /// <summary>
    /// Unique quest id
    /// </summary>
    public int QuestId;

    /// <summary>
    /// Briefing tips
    /// </summary>
    public string[] Briefing;

    public string RestartMessage;
    public string CompleteMessage;

    /// <summary>
    /// Name of scene
    /// </summary>
    public string SceneName;

    /// <summary>
    /// Car for scene
    /// </summary>
    public int CarId;
}

public class Gift
{
    /// <summary>
    /// Gift type
    /// </summary>
    public GiftType Type;
    /// <summary>
    /// Value of Gift
    /// </summary>
    public int Value;
}

[Serializable]
public class TextStyle
{
    public string Text;
    public string ColorHex;
}

[Serializable]
public class ChestData
{
    public Price Price;
    public Price[] CardsPrices;
    public ChestType Type;
    public ChestReward[] Rewards;
    /// <summary>
    /// Filled by GenerateChest with references into Rewards.
    /// </summary>
    public ChestReward[] TakenRewards; 
}

[Serializable]
public class ChestReward : Reward
{
    public CardType CardType;
    public float Weight;
    /// <summary>
    /// Running weight total, rewritten on every GenerateChest call.
    /// </summary>
    public float Culmitive;
}
