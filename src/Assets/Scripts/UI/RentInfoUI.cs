/*
 * Shows the current car's icon and, for a rented car, how many races remain. The static UpdateInfo
 * reaches the panel through its static instance, and the text is rebuilt whenever the language
 * changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class RentInfoUI : MonoBehaviour
{
    private static RentInfoUI Instance;
	
    [SerializeField]
    private Image icon;
    [SerializeField]
    private Text info;
	
    private void Awake()
	{
		Instance = this;
        Localizator.onLanguageUpdated += updateTranslations;
	}

    private void OnDestroy()
    {
        Localizator.onLanguageUpdated -= updateTranslations;
    }

    public static void UpdateInfo()
    {
        if (Instance != null)
        {
            Automobile car = GameData.Instance.GameDataBase.GetCarById(ProfileData.Instance.PlayerData.IdCurrentCar);
            // The icon is loaded from Resources by the car's NameId.
            Instance.icon.sprite = Resources.Load<Sprite>("Cars/Icons/" + car.NameId);
            
            updateTranslations();
        }
    }

    /// <summary>
    /// A rented car shows MaxIndexRent minus CurrentIndexRent races, so 10 - 3 shows 7. A fully
    /// owned car hides the whole panel.
    /// </summary>
    private static void updateTranslations()
    {
        CarData car = ProfileData.CurrentCar;
        switch (car.RentType)
        {
            case RentType.RENT:
                Instance.info.text = string.Format(Localizator.Get("races_left"), car.MaxIndexRent - car.CurrentIndexRent);
                Instance.gameObject.SetActive(true);
                break;
            case RentType.FULL:
                Instance.gameObject.SetActive(false);
                break;
        }
    }
}
