/*
 * Shows one reward card in the chest popup and takes that reward when the card is tapped.
 * initialize fills the icon, car icon, count text and premium badge from either the chest's
 * rewards or its taken rewards, and resets the shared card counter. On a tap the first card is
 * free, and each later card costs the next entry of the chest's card prices, confirmed through
 * PurchasePanel. Taking a card applies the reward, asks the popup to refresh prices and tells
 * ChestModelController to open that card.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

public class ChestRewardItemUI : MonoBehaviour
{
    [SerializeField]
    Image icon;

    [SerializeField]
    Image carIcon;

    [SerializeField]
    Text textField;

    [SerializeField]
    GameObject stript;

    [SerializeField]
    GameObject premium;

    ChestData chest;
    int rewardIndex;
    bool taken;

    ChestsPopup manager;
    /// <summary>
    /// Shared by every card: 0 before any card is taken, then the number of cards taken so far;
    /// initialize on any card resets it.
    /// </summary>
    static int currentCard;

    /// <summary>
    /// counters holds a min and a max amount, so {3,3} prints "3" and {2,5} prints "2-5". lastOne
    /// hides the stript object, and fromTaken cards show no icon or text.
    /// </summary>
    public void initialize(ChestData chest, int rewardIndex, bool fromTaken, ChestsPopup manager, int[] counters = null, bool lastOne = false)
    {
        this.manager = manager;
        this.chest = chest;
        this.rewardIndex = rewardIndex;

        ChestReward reward = fromTaken ? chest.TakenRewards[rewardIndex] : chest.Rewards[rewardIndex];

        currentCard = 0;
        taken = false;

        // A detail reward shows the car's icon, loaded from Resources by NameId, and always prints
        // its range as min-max.
        if (reward.Type == GiftType.Detail)
        {
            carIcon.gameObject.SetActive(true);

            Automobile car = GameData.Instance.GameDataBase.GetCarById(reward.SubIndex);
            carIcon.sprite = Resources.Load<Sprite>("Cars/Icons/" + car.NameId);

            if (counters != null)
            {
                textField.text = string.Format("{0}-{1}", counters[0], counters[1]);
            }

        }
        else
        {
            carIcon.gameObject.SetActive(false);

            if (counters != null)
            {
                // Premium amounts are hours, so {24,24} shows "24" followed by the localized word
                // for hours.
                if (reward.Type == GiftType.Premium)
                {
                    if (counters[0] == counters[1])
                    {
                        textField.text = string.Format("{0} {1}", counters[0], Localizator.Get("hours"));
                    }
                    else
                    {
                        textField.text = string.Format("{0}-{1} {2}", counters[0], counters[1], Localizator.Get("hours"));
                    }
                }
                else
                {
                    if (counters[0] == counters[1])
                    {
                        textField.text = string.Format("{0}", counters[0]);
                    }
                    else
                    {
                        textField.text = string.Format("{0}-{1}", counters[0], counters[1]);
                    }
                }
            }
        }

        if (premium != null)
        {
            premium.SetActive(reward.Type == GiftType.Premium);
        }

        textField.gameObject.SetActive(true);
        icon.sprite = reward.GetHighQualityIcon();

        if (fromTaken)
        {
            textField.gameObject.SetActive(false);
            icon.gameObject.SetActive(false);
            carIcon.gameObject.SetActive(false);
        }
        else
        {
            if (stript != null)
            {
                stript.SetActive(!lastOne);
            }
        }
    }

    public void onClick()
    {
        // Taps are ignored while the popup reports that cards cannot be taken.
        if (!ChestsPopup.CanTakeCards)
            return;

        if (!taken)
        {
            ChestsPopup.HideChooseCardTip();

            // The first card of a chest costs nothing.
            if (currentCard == 0)
            {
                currentCard++;
                takeReward();
                ChestsPopup.PauseCanTake();
            }
            else
            {
                // Later cards use price index currentCard-1, so after one card the second tap
                // costs CardsPrices[0]; once every price is used, further taps do nothing.
                if (chest.CardsPrices.Length >= currentCard)
                {
                    Price price = chest.CardsPrices[currentCard - 1];

                    // Money is checked here and then spent inside the confirmation callback, and
                    // the counter only advances when that spending succeeds.
                    if (ProfileData.Instance.PlayerData.CheckMoney(price))
                    {
                        PurchasePanel.Show(() =>
                        {
                            Debug.Log(JsonConvert.SerializeObject(price));

                            if (ProfileData.Instance.PlayerData.SpendMoney(price, MoneySource.Unknown))
                            {
                                currentCard++;
                                takeReward();
                                ChestsPopup.PauseCanTake();
                            }
                        });
                    }
                    else
                    {
                        NotEnoughMoneyUI.Show(price.MoneyType);
                    }
                }
            }
        }
    }

    private void takeReward()
    {
        // The reward comes from TakenRewards through ChestModelController.cardsIndexes, so that
        // mapping, not this card's own index, decides what the card grants.
        ChestReward reward = chest.TakenRewards[ChestModelController.cardsIndexes[rewardIndex]];

        if (reward != null)
        {
            // taken stops one card from granting its reward twice.
            if (!taken)
            {
                taken = true;
                reward.TakeReward(MoneySource.Unknown);

                manager.DelayedPriceUpdate(rewardIndex, currentCard, chest);
                ChestModelController.OpenCard(rewardIndex);
            }
        }
    }
}
