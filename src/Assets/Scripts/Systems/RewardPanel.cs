/*
 * Shows a reward popup for money or car rewards and lets a money reward be doubled by watching a
 * rewarded ad. Static Show fills the text and icon through initialize, scaling the shown value by
 * a factor, and then activates the panel. For money rewards, the base value, money type and reward
 * are kept. After the ad, AdvResult shows the reward again with factor 2, disables the ad button
 * and, a quarter second later, credits the base value once more.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class RewardPanel : MonoBehaviour
{
    public static RewardPanel Instance;

	[SerializeField] Text textValueField;
	[SerializeField] Image imageValueField;

    public Button showAdvButton;

    Reward lastReward;
    int moneyValue;
    public MoneyType moneyType;

    /// <summary>
    /// False when there is no instance or when it is inactive or disabled.
    /// </summary>
    public static bool IsShowing { get { return Instance != null && Instance.isActiveAndEnabled; } }

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        hide();
        RectTransform self = transform as RectTransform;
        self.offsetMax = self.offsetMin = Vector3.zero;
    }

    public void hide()
	{
		this.gameObject.SetActive(false);           
	}

	public void show()
	{
		this.gameObject.SetActive(true);
	}

	private void initialize(Reward reward, int factor)
	{
        if (reward == null)
        {
            hide();
            return;
        }

        switch (reward.Type)
        {
            case GiftType.Money:
                // Only the displayed number is multiplied, while moneyValue keeps the base. For
                // example, a 100 reward reads 200 after the ad, and the ad bonus adds exactly 100
                // more.
                textValueField.text = (reward.Value * factor).ToString();
                moneyValue = reward.Value;
                moneyType = (MoneyType)reward.SubIndex;
                showAdvButton.interactable = true;

                // SubIndex 0 picks the silver icon, and any other value picks gold.
                string moneyResourceName = reward.SubIndex == 0 ? "Silver" : "Gold";
                imageValueField.sprite = Resources.Load<Sprite>("UI/MoneyReward/" + moneyResourceName);

                // Outside this scene, the ad button keeps whatever active state it already had.
                if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "showroom_test")
                {
                    if (TournamentController.Instance.IsActiveTournament)
                    {
                        showAdvButton.gameObject.SetActive(true);
                    }
                    else
                    {
                        showAdvButton.gameObject.SetActive(false);
                    }
                }

                lastReward = reward;
                break;
            case GiftType.Car:
                showAdvButton.gameObject.SetActive(false);
                // A zero value uses the forever text. Otherwise the rent text is formatted with
                // Value times factor.
                if(reward.Value == 0)
                {
                    textValueField.text = Localizator.Get("daily_forever");
                }
                else
                {
                    textValueField.text = string.Format(Localizator.Get("rent_current"), (reward.Value * factor));
                }

                Automobile car = GameData.Instance.GameDataBase.GetCarById(reward.SubIndex);
                if (car != null)
                {
					imageValueField.sprite = Resources.Load<Sprite>("Cars/Icons/" + car.NameId);
                }
                else
                {
                    hide();
                }
                break;
            default:
                showAdvButton.gameObject.SetActive(false);
		        hide();
                break;
        }
	}

    public static void Show(Reward reward, int factor = 1)
    {
        if (Instance != null)
        {
            Instance.initialize(reward, factor);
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
	
	public void onClick_yes()
	{
		hide();
	}

    public void onClick_doubleReward()
    {
        AdvController.ShowRewardedAd(onWatchAdv);
    }

    void onWatchAdv()
    {
        StartCoroutine(AdvResult());
    }

    IEnumerator AdvResult()
    {
        Show(lastReward, 2);
        // The button stays non-interactable until the next money reward is initialized, which
        // blocks a second doubling.
        showAdvButton.interactable = false;

        yield return new WaitForSeconds(0.25F);

        ProfileData.Instance.PlayerData.AddMoney(moneyValue, moneyType, MoneySource.Unknown);
    }

    /// <summary>
    /// Clearing the static reference keeps static Show, Hide and IsShowing from reaching a
    /// destroyed panel.
    /// </summary>
    void OnDestroy()
    {
        Instance = null;
    }
}
