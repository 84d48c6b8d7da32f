/*
 * Fills one chest reward card's texts and icons from a Reward and triggers its opening animation.
 * ChestModelController spawns these cards, calls initialize, and later calls show and the price
 * setters.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class CardModelController : MonoBehaviour
{
    [SerializeField]
    private Text cardTitle;
    [SerializeField]
    private Text cardValue;
    [SerializeField]
    private Image cardIcon;

    [SerializeField] private Image carIcon;

    [SerializeField]
    public Text openPrice;

    [SerializeField]
    private GameObject premium;

    public void show()
    {
        // The Animator lives on the parent, so the card must sit under an object that has one.
        Animator animator = transform.parent.GetComponent<Animator>();
        animator.SetTrigger("Open");
    }

    public void initialize(Reward reward)
    {
        // Detail rewards show a car icon. The car is found by SubIndex and its sprite is loaded
        // from Resources under Cars/Icons/<NameId>.
        if (reward.Type == GiftType.Detail)
        {
            carIcon.gameObject.SetActive(true);
            Automobile automobile = GameData.Instance.GameDataBase.GetCarById(reward.SubIndex); //Get car from carIndex
            carIcon.sprite = Resources.Load<Sprite>("Cars/Icons/" + automobile.NameId);
        }
        else
        {
            carIcon.gameObject.SetActive(false);
        }
        cardTitle.text = reward.GetTranslation();
        
        if (reward.Type == GiftType.Premium)
        {
            // Premium values get the localized "hours" word appended, so 24 becomes "24" followed
            // by that word.
            cardValue.text = $"{reward.Value} {Localizator.Get("hours")}";
        }
        else
        {
            cardValue.text = $"{reward.Value}";
        }
        
        cardIcon.sprite = reward.GetHighQualityIcon();

        // premium is optional; when it is unassigned, the badge step is skipped.
        if (premium != null)
        {
            premium.SetActive(reward.Type == GiftType.Premium);
        }
    }

    public void setPriceActive(bool active)
    {
        // Toggles the price text's parent, so the whole price block shows or hides together.
        openPrice.transform.parent.gameObject.SetActive(active);
    }

    public void setPriceText(string price)
    {
        openPrice.text = price;
    }
}
