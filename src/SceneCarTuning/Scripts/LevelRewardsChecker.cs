/*
 * Shows a level-up reward popup once for each time the flag is raised. show clears
 * PlayerData.levelRewardFlag, displays the level number, and walks the Reward list of
 * Levels[PlayerLevel] to fill the gold, silver and fuel rows. It then fires the "Go" animator
 * trigger. Rows with no matching reward stay hidden, and hide destroys the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using TPC_SHOWROOM;
using UnityEngine.UI;

using DataBase;

public class LevelRewardsChecker : MonoBehaviour
{
    [SerializeField] Animator animator;
    [SerializeField] GameObject container;

    [SerializeField] GameObject goldContainer;
    [SerializeField] GameObject silverContainer;
    [SerializeField] GameObject fuelContainer;

    [SerializeField] Text goldValue;
    [SerializeField] Text silverValue;
    [SerializeField] Text fuelValue;

    [SerializeField] Text levelField;
    [SerializeField] Text levelNumberField;

    public void show()
    {
        // Because the flag is cleared first, a second call shows nothing until the flag is set
        // again.
        if (ProfileData.Instance.PlayerData.levelRewardFlag)
        {
            ProfileData.Instance.PlayerData.levelRewardFlag = false;
            // The displayed number is PlayerLevel + 1, while the rewards come from index
            // PlayerLevel. For example, level 4 displays "5" and reads Levels[4].
            levelNumberField.text = (ProfileData.Instance.PlayerData.PlayerLevel + 1).ToString();

            List<Reward> rewards = GameData.Instance.GameDataBase.Levels[ProfileData.Instance.PlayerData.PlayerLevel].Reward;

            bool isGoldShow = false;
            bool isSilverShow = false;
            bool isFuelShow = false;

            foreach(Reward r in rewards)
            {
                switch (r.Type)
                {
                    case GiftType.Money:
                        // SubIndex 1 fills the gold row and 0 the silver row, and other
                        // sub-indices are skipped. If several rewards map to one row, the last
                        // one's value is shown.
                        if (r.SubIndex == 1)
                        {
                            isGoldShow = true;
                            goldValue.text = r.Value.ToString();
                        }
                        else if(r.SubIndex == 0)
                        {
                            isSilverShow = true;
                            silverValue.text = r.Value.ToString();
                        }
                        break;
                    case GiftType.Fuel:
                        isFuelShow = true;
                        // Fuel shows a localized full-tank label rather than the reward's value.
                        fuelValue.text = Localizator.Get("fuel_full_tank");
                        break;
                    default:
                        break;
                }
            }

            goldContainer.SetActive(isGoldShow);
            silverContainer.SetActive(isSilverShow);
            fuelContainer.SetActive(isFuelShow);

            animator.SetTrigger("Go");
        }
    }

    public void hide()
    {
        Destroy(gameObject);
    }
}
