/*
 * Applies a finished shop purchase or rental to the player's profile by a string key, refreshes
 * the matching shop panel and saves the profile with JsonManager.
 */
using UnityEngine;

public class PurchaseUI : MonoBehaviour
{
    public static PurchaseUI Instance;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Nothing is applied unless SoundSystem.Instance exists. "Auto" turns car index into a full
    /// purchase with a rent count of 0. "Color" and "Disk" mark that slot as bought on the current
    /// car and play the buy sound. Other keys change nothing.
    /// </summary>
    public void Purchase(string type, int index)
    {
        if (SoundSystem.Instance != null)
        {
            switch (type)
            {
                case "Auto":
                    ProfileData.Instance.PlayerData.GetCarById(index).UpdateRentData(RentType.FULL, 0);
                    AutoStoreUIController.Instance.UpdateInfo();
                    SoundSystem.Instance.AddClipAndPlay(SoundsEnum.BUY);
                    JsonManager.Serialize(true);
                    break;
                case "Color":
                    ProfileData.CurrentCar.IsColorPurchased[index] = true;
                    CustomizationUI.Instance.UpdateInfo(CustomizeType.COLORS);
                    SoundSystem.Instance.AddClipAndPlay(SoundsEnum.BUY);
                    JsonManager.Serialize(true);
                    break;
                case "Disk":
                    ProfileData.CurrentCar.IsDiskPurchased[index] = true;
                    CustomizationUI.Instance.UpdateInfo(CustomizeType.DISKS);
                    SoundSystem.Instance.AddClipAndPlay(SoundsEnum.BUY);
                    JsonManager.Serialize(true);
                    break;
                case "UpGrade":

                    break;
            }
        }
    }

    /// <summary>
    /// The key is the rental length in races: "5" or "10" rents car index for that many races,
    /// refreshes the store and saves. Any other key is ignored.
    /// </summary>
    public void Rent(string type, int index)
    {
        switch (type)
        {
            case "5":
                ProfileData.Instance.PlayerData.GetCarById(index).UpdateRentData(RentType.RENT, 5);
                AutoStoreUIController.Instance.UpdateInfo();
                JsonManager.Serialize(true);
                break;
            case "10":
                ProfileData.Instance.PlayerData.GetCarById(index).UpdateRentData(RentType.RENT, 10);
                AutoStoreUIController.Instance.UpdateInfo();
                JsonManager.Serialize(true);
                break;
        }
    }
}
