/*
 * Fills and shows the pre-race loading screen, which compares the player's current car with the
 * recorded opponent in InputScaner.RecordReading, and then reports load progress. show fills the
 * title, car images, level, stars and names, then both rows of upgrade detail icons, and finally
 * activates the object. When no recording is present, the right side falls back to car id 1 and
 * its texts are emptied. setLoadingProgress can then be called repeatedly to move the strip and
 * update the percentage.
 */
using UnityEngine;
using UnityEngine.UI;

public class TournamentLoadingScreen : MonoBehaviour
{
    [SerializeField]
    private RawImage backgroundImage;
    [SerializeField]
    private Image headerImage;
    [SerializeField]
    private Text titleField;
    [SerializeField]
    private Image[] leftDetails;
    [SerializeField]
    private Image[] rightDetails;
    [SerializeField]
    private Image leftCarImage;
    [SerializeField]
    private Image rightCarImage;
    [SerializeField]
    private Text[] leftCarInfo;
    [SerializeField]
    private Text[] rightCarInfo;
    [SerializeField]
    private RectTransform loaderStrip;
    [SerializeField]
    private Text loaderText;

    /// <summary>
    /// Call this after RecordReading is set for the race. Header and background images are replaced
    /// only when a recording exists; otherwise they keep what they showed before.
    /// </summary>
    public void show()
    {

        titleField.text = string.Format("{0} {1} ({2})", Localizator.Get("track"), Localizator.Get(Singleton<GameManager>.Instance.LoadingRaceName), Singleton<GameManager>.Instance.LoadingRaceDir);
        Automobile leftCar = GameData.Instance.GameDataBase.GetCarById(ProfileData.Instance.PlayerData.IdCurrentCar);
        leftCarImage.sprite = leftCar.GetCarImage();
        int rightCarId = 1;
        if (InputScaner.RecordReading != null) rightCarId = InputScaner.RecordReading.carId;
        Automobile rightCar = GameData.Instance.GameDataBase.GetCarById(rightCarId);
        rightCarImage.sprite = rightCar.GetCarImage();
        // Level is shown one higher than the stored value, so a stored 4 displays as 5; the
        // opponent row uses the same offset.
        leftCarInfo[0].text = (ProfileData.Instance.PlayerData.PlayerLevel + 1).ToString();
        leftCarInfo[1].text = ProfileData.CurrentCar.Stars.ToString("0.00");
        leftCarInfo[2].text = ProfileData.Instance.PlayerData.PlayerName;

        if (InputScaner.RecordReading != null)
        {
            headerImage.sprite = Resources.Load<Sprite>("Campain/MapsCareer" + InputScaner.RecordReading.trackId);
            // Two track ids share one background map: trackId 3 gives Map2 (the ceiling of 1.5),
            // and trackId 4 also gives Map2.
            backgroundImage.texture = Resources.Load<Texture>("Campain/Map" + Mathf.CeilToInt((float)InputScaner.RecordReading.trackId / 2));
            rightCarInfo[0].text = (InputScaner.RecordReading.playerLevel + 1).ToString();
            rightCarInfo[1].text = InputScaner.RecordReading.carStars.ToString("0.00");
            rightCarInfo[2].text = InputScaner.RecordReading.playerName;
        }
        else
        {
            rightCarInfo[0].text = string.Empty;
            rightCarInfo[1].text = string.Empty;
            rightCarInfo[2].text = string.Empty;
        }
        updateLeftTear();
        updateRightTear();
        gameObject.SetActive(true);

    }

    /// <summary>
    /// progress is a fraction from 0 to 1. A value of 0.5 shows "50 %" (floored) and sets the strip
    /// width to half the width of the parent RectTransform.
    /// </summary>
    public void setLoadingProgress(float progress)
    {
        loaderText.text = Localizator.Get("loading") + " " + Mathf.FloorToInt(100 * progress) + " %";
        Vector2 size = loaderStrip.sizeDelta;
        size.x = progress * ((loaderStrip.parent).transform as RectTransform).rect.width;
        loaderStrip.sizeDelta = size;
    }

    /// <summary>
    /// leftDetails slots 0 to 4 map to Motor, Suspension, Wheels, Turbo and Mass. rightDetails uses
    /// the same order, so both arrays need at least five entries.
    /// </summary>
    private void updateLeftTear()
    {
        CarData car = ProfileData.CurrentCar;
        int tearMotor = UpgradeUi.GetCurrentTear(car.IndexLevelMotor);
        int tearSus = UpgradeUi.GetCurrentTear(car.IndexLevelSuspension);
        int tearWheels = UpgradeUi.GetCurrentTear(car.IndexLevelWheels);
        int tearTurbo = UpgradeUi.GetCurrentTear(car.IndexLevelTurbo);
        int tearMass = UpgradeUi.GetCurrentTear(car.IndexLevelMass);
        leftDetails[0].sprite = getDetailSprite(TypeDetail.Motor, tearMotor);
        leftDetails[1].sprite = getDetailSprite(TypeDetail.Suspension, tearSus);
        leftDetails[2].sprite = getDetailSprite(TypeDetail.Wheels, tearWheels);
        leftDetails[3].sprite = getDetailSprite(TypeDetail.Turbo, tearTurbo);
        leftDetails[4].sprite = getDetailSprite(TypeDetail.Mass, tearMass);
    }

    /// <summary>
    /// Opponent tiers are derived from the stars the recorded car has above its base car. Each 0.05
    /// stars adds one count, the counts are dealt round-robin over five parts, and the parts are
    /// then assigned to detail types in reshuffled order. The icons can therefore differ between
    /// calls for the same recording.
    /// </summary>
    private void updateRightTear()
    {
        if (InputScaner.RecordReading != null)
        {
            Automobile baseCar = GameData.Instance.GameDataBase.GetCarById(InputScaner.RecordReading.carId);
            float starsDelta = InputScaner.RecordReading.carStars - baseCar.Stars;
            int[] parts = new int[5];
            int i = 0;
            // Example: a delta of 0.22 runs the loop at 0, 0.05, 0.10, 0.15 and 0.20, giving each
            // part one count. A negative delta skips the loop and leaves all five parts at zero.
            // Float accumulation may add or drop the last step when the delta falls exactly on a
            // multiple of 0.05.
            for (float addedStars = 0; addedStars <= starsDelta; addedStars += 0.05f)
            {
                if (i >= parts.Length) i = 0;
                parts[i]++;
                i++;
            }
            var shuffledOrder = new[] { 0, 1, 2, 3, 4 };
            shuffledOrder.reshuffle();
            for (int index = 0; index < parts.Length; index++)
            {
                // Each non-zero count is lowered by one before conversion, so the single count
                // from the 0.22 example becomes 0. The result of GetCurrentTear is then held
                // within 0 to 5.
                parts[index] = parts[index] > 0 ? parts[index] - 1 : parts[index];
                parts[index] = Mathf.Clamp(UpgradeUi.GetCurrentTear(parts[index]), 0, 5);
            }
            int tearMotor = parts[shuffledOrder[0]];
            int tearSus = parts[shuffledOrder[1]];
            int tearWheels = parts[shuffledOrder[2]];
            int tearTurbo = parts[shuffledOrder[3]];
            int tearMass = parts[shuffledOrder[4]];
            rightDetails[0].sprite = getDetailSprite(TypeDetail.Motor, tearMotor);
            rightDetails[1].sprite = getDetailSprite(TypeDetail.Suspension, tearSus);
            rightDetails[2].sprite = getDetailSprite(TypeDetail.Wheels, tearWheels);
            rightDetails[3].sprite = getDetailSprite(TypeDetail.Turbo, tearTurbo);
            rightDetails[4].sprite = getDetailSprite(TypeDetail.Mass, tearMass);
        }
    }

    /// <summary>
    /// Builds a Resources path from the enum name and the tier; for example, Motor with tier 2
    /// loads "Details/Motor_2". If no asset exists at that path, the sprite is null.
    /// </summary>
    private Sprite getDetailSprite(TypeDetail type, int tear)
    {
        string detailName = type.ToString() + "_" + tear;
        string spritePath = "Details/" + detailName;
        return Resources.Load<Sprite>(spritePath);
    }
}
