/*
 * Builds the daily gift window. On Start it makes one text row per configured daily reward from a
 * hidden template, marks each row as taken or, for today's slot, as available, and enables both
 * take buttons only when today's reward can be claimed. Take hands the reward to DailyBonusChecker
 * at once, while Take 2X first shows a rewarded ad and claims the doubled reward only after the ad
 * finishes. Both paths close the window through the shared panel Back button. IsShowing follows
 * whether the component is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyGiftController : MonoBehaviour
{
    public static bool FirstLaunch = true;
    public static bool IsShowing;

    [SerializeField] Transform content;
    [SerializeField] Text dayTemplate;
    [SerializeField] Button takeButton;
    [SerializeField] Button take2XButton;

    private Reward reward;

    void Awake()
    {
        dayTemplate.gameObject.SetActive(false);
        takeButton.onClick.AddListener(onClick_take);
        take2XButton.onClick.AddListener(onClick_take2X);
    }

    void OnEnable()
    {
        IsShowing = true;
    }

    void OnDisable()
    {
        IsShowing = false;
    }

    void Start()
    {
        List<Reward> rewards = GameData.Instance.GameDataBase.DailyRewards;
        bool[] taken = ProfileData.Instance.PlayerData.DailyRewardGetted;
        bool ready = DailyBonusChecker.CheckBonus();
        int day = DailyBonusChecker.DayCounter;
        // Short-circuit keeps taken[day] unread when the bonus isn't ready; reward stays null when
        // it isn't ready or today is already taken, e.g. day 2 with taken[2] true, so both buttons
        // end up disabled.
        reward = ready && !taken[day] ? rewards[day] : null;
        for (int i = 0; i < rewards.Count; i++)
        {
            Text item = Instantiate(dayTemplate, content);
            item.gameObject.SetActive(true);
            item.text = string.Format("{0} {1}: {2}{3}", Localizator.Get("daily_day"), i + 1, describe(rewards[i]),
                taken[i] ? " " + Localizator.Get("daily_pickuped") : i == day && reward != null ? " " + Localizator.Get("daily_pickup") : "");
        }
        takeButton.interactable = take2XButton.interactable = reward != null;
    }

    static string describe(Reward r)
    {
        switch (r.Type)
        {
            case GiftType.Fuel:
                return Localizator.Get("fuel_full_tank");
            case GiftType.Chest:
                return r.Value + " " + Localizator.Get(r.SubIndex == (int)ChestType.Premium ? "chest_premium" : "chest_classic");
            case GiftType.Premium:
                return r.Value + " " + Localizator.Get("hours") + " " + r.GetTranslation();
            default:
                return r.Value + " " + r.GetTranslation();
        }
    }

    public void onClick_take()
    {
        DailyBonusChecker.Take(reward);
        close();
    }

    public void onClick_take2X()
    {
        AdvController.ShowRewardedAd(onWatch);
    }

    void onWatch()
    {
        DailyBonusChecker.Take2X(reward);
        close();
    }

    void close()
    {
        UIPanelController.Instance.Back.onClick.Invoke();
    }
}
