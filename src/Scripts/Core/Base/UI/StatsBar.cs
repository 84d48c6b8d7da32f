/*
 * Shows a car's stars, acquisition status and three performance figures in a panel. The most
 * recently enabled bar registers itself as a static instance, so UpdateCar can refresh it from
 * elsewhere, and enabling also refreshes it for the game manager's current car. AcceptAction reads
 * both the player's saved record for the car and the game database entry, picks a status text and
 * icon from the rent type, and fills in the figures.
 */
using UI.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using VoxelCarNitroRacing3D;

namespace UI
{
    public class StatsBar:MonoBehaviour,IStatsUpdate
    {
        public enum TypeStats
        {
            Main = 0,
            DontMain = 1
        }
        /// <summary>
        /// Selects which linear scale ShowCarParams applies.
        /// </summary>
        public enum TypeCarParams
        {
            MAXSPEED = 0,
            ACCELERATION = 1,
            CLUTCH = 2
        }
        public TypeStats Type = TypeStats.DontMain;

        public  Text StarsText;
        public Text TempStarsText;
        public Text TempTextAcseleration;
        public Text TextStatus;
        public Text TempTextMaxSpeed;
        public Text TempTextClutch;
        public Text AccelerationValue;
        public Text MaxSpeedValue;
        public Text ClutchValue;
        public Image ImageStatus;
        public Sprite LockStatus;
        public Sprite PurchasedStatus;
        public Sprite RentStatus;
        public GameObject TempStats;
        public GameObject Panel;
        public GameObject StarsPanel;

        private int carID;

        /// <summary>
        /// Set by the most recently enabled bar and used by the static UpdateCar.
        /// </summary>
        private static StatsBar Instance;
        private void OnEnable()
        {
            // Resets rotation so the bar appears upright whenever it is shown.
            transform.rotation = Quaternion.Euler(0f,0f,0f);
            Instance = this;
            // Without a current car the texts keep whatever they showed before.
            if (Singleton<GameManager>.Instance.CurrentCar != null)
            {
                AcceptAction(Singleton<GameManager>.Instance.CurrentCar.CarId);
            }
            
        }

        /// <summary>
        /// Sets the status text and picks the icon by type: 0 hides it, 1 rent, 2 purchased, 3
        /// locked; any other value changes only the text and leaves the previous icon as it was.
        /// </summary>
        public void SetStatus(string status,int type)
        {
            TextStatus.text = status;
            switch (type)
            {
                case 0:
                    ImageStatus.sprite = null;
                    ImageStatus.enabled = false;
                    break;
                case 1:
                    ImageStatus.enabled = true;
                    ImageStatus.sprite = RentStatus;
                    break;
                case 2:
                    ImageStatus.enabled = true;
                    ImageStatus.sprite = PurchasedStatus;
                    break;
                case 3:
                    ImageStatus.enabled = true;
                    ImageStatus.sprite = LockStatus;
                    break;
            }
        }
        
        /// <summary>
        /// Combines the player's record for carId (rent state, stored stats, stars) with the
        /// catalogue entry, which supplies the level lock.
        /// </summary>
        public void AcceptAction(int carId)
        {
            StatsBar stats = this.gameObject.GetComponent<StatsBar>();
            CarData carData = ProfileData.Instance.PlayerData.GetCarById(carId);
            Automobile carInfo = GameData.Instance.GameDataBase.GetCarById(carId);
            switch (carData.RentType)
            {
              
                // Owned cars show figures from the game manager's current car converted by
                // ShowCarParams, and return early so the raw stored values below are not written.
                case RentType.FULL:
                    // Stars always show two decimals, e.g. 3.5 becomes 3.50.
                    stats.StarsText.text = string.Format("{0:0.00}", ProfileData.Instance.PlayerData.GetCarById(carId).Stars);
                    stats.SetStatus(Localizator.Get("car_is_purchased"), 2);
                    AccelerationValue.text = string.Format("{0}",ShowCarParams(TypeCarParams.ACCELERATION, Singleton<GameManager>.Instance.CurrentCar.Acceleration));
                    MaxSpeedValue.text = string.Format("{0}",ShowCarParams(TypeCarParams.MAXSPEED, Singleton<GameManager>.Instance.CurrentCar.MaxSpeed));
                    ClutchValue.text = string.Format("{0}", ShowCarParams(TypeCarParams.CLUTCH, Singleton<GameManager>.Instance.CurrentCar.Clutch));
                    return;
                case RentType.RENT:
                    // Remaining rentals are MaxIndexRent minus CurrentIndexRent, e.g. 5 - 2 shows
                    // 3.
                    stats.SetStatus(string.Format(Localizator.Get("rent_current"), carData.MaxIndexRent - carData.CurrentIndexRent), 1);
                    break;
                default:
                    // Locked while the next level is below LevelLock: at level 3 with LevelLock 5,
                    // 4 < 5 so locked; at level 4, 5 < 5 fails and it shows not purchased.
                    if (ProfileData.Instance.PlayerData.PlayerLevel+1 < carInfo.LevelLock)
                    {
                        stats.SetStatus(string.Format(Localizator.Get("level_is_required"), carInfo.LevelLock), 3);
                    }
                    else
                    {
                        stats.SetStatus(Localizator.Get("does_not_purchased"), 0);
                    }
                    break;
                
            }

            // Rented and unowned cars show the stored raw stat values without conversion.
            AccelerationValue.text = ProfileData.Instance.PlayerData.GetCarById(carId).Acseleration.ToString();
            MaxSpeedValue.text = ProfileData.Instance.PlayerData.GetCarById(carId).MaxSpeed.ToString();
            ClutchValue.text = ProfileData.Instance.PlayerData.GetCarById(carId).Clutch.ToString();
            stats.StarsText.text = string.Format("{0:0.00}", ProfileData.Instance.PlayerData.GetCarById(carId).Stars);
        }

        /// <summary>
        /// Maps a raw stat to the displayed figure with a per-stat linear formula, truncated toward
        /// zero: max speed 80 gives 712 - 650 = 62, acceleration 80 gives 720 - 630 = 90; results
        /// can be negative for low inputs, and an unknown type throws.
        /// </summary>
        public int ShowCarParams(TypeCarParams type, float value)
        {
            int shownValue;
            switch (type)
            {
                case TypeCarParams.MAXSPEED:
                    shownValue = (int) (value * 8.9f - 650f);
                    break;
                case TypeCarParams.ACCELERATION:
                    shownValue = (int) (value * 9f - 630f);
                    break;
                case TypeCarParams.CLUTCH:
                    shownValue = (int) (value * 9.1f - 660f);
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException("type", type, null);
            }

            return shownValue;
        }

        /// <summary>
        /// Multiplies and truncates toward zero, e.g. 1.5 and 7 give 10.
        /// </summary>
        public int CalculateUpgradeStats(float function, float value)
        {
            return (int) (function * value);
        }

        /// <summary>
        /// Does nothing until some bar has been enabled and registered.
        /// </summary>
        public static void UpdateCar(int carId)
        {
            if(Instance != null)
            Instance.AcceptAction(carId);
        }
    }
}
