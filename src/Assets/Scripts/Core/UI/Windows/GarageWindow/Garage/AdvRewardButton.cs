/*
 * Shows a free rewarded-video button in the garage that cycles through the game's video rewards. A
 * reward is available only when the configured interval has passed since the last one and fewer
 * than five were granted on the current day. All timing comes from NetworkTime, and progress is
 * kept in PlayerPrefs. OnEnable runs check and then a once-per-second loop that draws the
 * countdown while the button is off and turns it back on when the wait ends. A click disables the
 * button and shows an ad; the ad callback grants the reward, records it and restarts the wait.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AdvRewardButton : MonoBehaviour
{
    [SerializeField]
    private Text timer;

    [SerializeField]
    private Button btn;

    [SerializeField]
    private Text free;

    [SerializeField]
    private Image goldIcon;

    /// <summary>
    /// The entry of VideoRewards picked by updateReward; onWatch grants it and then displays it.
    /// </summary>
    private Reward reward;

    [Serializable]
    private struct AdvRewardStats
    {
        /// <summary>
        /// Timestamp of every reward granted, appended by onWatch and never pruned here, so
        /// rewardsToday filters it by date.
        /// </summary>
        public List<long> all;
    }

    /// <summary>
    /// Also false while an ad is playing, since onClick clears interactable; updateTimeUI uses
    /// clicked to tell the two cases apart.
    /// </summary>
    private bool buttonEnabled {
        get {
            return btn.interactable;
        }
    }

    private long lastRewardTime
    {
        get
        {
            // Stored as a string because PlayerPrefs has no long setter; the default 0 makes the
            // interval check pass on the first run.
            return long.Parse(PlayerPrefs.GetString("lastFreeRewardTime", "0"));
        }

        set
        {
            PlayerPrefs.SetString("lastFreeRewardTime", value.ToString());
        }
    }

    private AdvRewardStats rewardsStats
    {
        get
        {
            // Each read parses the whole JSON list and each write replaces it, so onWatch must
            // read, append and write back in that order.
            return JsonUtility.FromJson<AdvRewardStats>(PlayerPrefs.GetString("allRewards", "{}"));
        }

        set
        {
            Debug.Log(JsonUtility.ToJson(value));
            PlayerPrefs.SetString("allRewards", JsonUtility.ToJson(value));
        }
    }

    private int rewardsToday
    {
        get
        {
            var stats = rewardsStats;

            int result = 0;

            // Counts entries whose year, month and day match today's; e.g. three stamps from today
            // and two from yesterday give 3.
            foreach (var time in stats.all)
            {
                var rewardsTime = NetworkTime.FromTimestamp(time);
                var now = NetworkTime.FromTimestamp(NetworkTime.NowCached);

                if (rewardsTime.Year == now.Year && rewardsTime.Month == now.Month && rewardsTime.Day == now.Day)
                {
                    result++;
                }
            }

            return result;
        }
    }

    private int lastRewardIndex
    {
        get
        {
            // Index into VideoRewards, advanced after each watched ad and wrapped back to zero by
            // updateReward.
            return PlayerPrefs.GetInt("lastRewardIndex", 0);
        }

        set
        {
            PlayerPrefs.SetInt("lastRewardIndex", value);
        }
    }

    private void Start()
    {
        Localizator.onLanguageUpdated += updateTranslations;
    }

    private void check()
    {
        Debug.Log("AdvRewardButton check");

        if (NetworkTime.Initialized)
        {
            Debug.Log("AdvRewardButton check 1");

            // The comparison is strictly greater, so a gap exactly equal to AdvRewardInterval
            // still keeps the button off.
            if (NetworkTime.NowCached - lastRewardTime > GameData.Instance.GameDataBase.AdvRewardInterval
                && rewardsToday < 5)
            {
                Debug.Log("AdvRewardButton check 2 1");

                updateReward();
                enableButton();
            }
            else
            {
                Debug.Log("AdvRewardButton check 2 2");

                disableButton();
            }

        } else {
            Debug.Log("AdvRewardButton check 1 1");

            // Without network time no countdown can be computed, so the whole button is hidden.
            gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        Localizator.onLanguageUpdated -= updateTranslations;
    }

    private void updateReward()
    {
        // Wraps once the index has run past the list, e.g. with three rewards an index of 3
        // becomes 0.
        if (lastRewardIndex >= GameData.Instance.GameDataBase.VideoRewards.Count)
        {
            lastRewardIndex = 0;
        }
        reward = GameData.Instance.GameDataBase.VideoRewards[lastRewardIndex];
        updateTranslations();
    }

    private void disableButton()
    {
        btn.interactable = false;
        goldIcon.color = new Color(1, 1, 1, 0.6f);

        timer.gameObject.SetActive(true);

        var col = free.color;
        col.a = 0.6f;
        free.color = col;

        Debug.Log("disable");
        Debug.Log(Environment.StackTrace);
    }

    private void enableButton()
    {
        btn.interactable = true;
        goldIcon.color = new Color(1, 1, 1, 1);

        timer.gameObject.SetActive(false);

        var col = free.color;
        col.a = 1f;
        free.color = col;

        Debug.Log("enable");
        Debug.Log(Environment.StackTrace);
    }

    public void onClick()
    {
        Debug.Log("on click");

        clicked = true;
        // Clearing interactable at once stops a second tap from requesting another ad before
        // onWatch runs.
        btn.interactable = false;
        AdvController.ShowRewardedAd(onWatch);
    }
    bool clicked;
    private void onWatch()
    {
        Debug.Log("on watch");
        Debug.Log(Environment.StackTrace);

        clicked = false;
        reward.TakeReward(MoneySource.AdvBonusGarage);
        lastRewardIndex++;
        // The timestamp written here is the same one appended to the list, so the interval and the
        // daily count start from one moment.
        lastRewardTime = NetworkTime.NowCached;

        var stats = rewardsStats;
        stats.all.Add(lastRewardTime);
        rewardsStats = stats;

        disableButton();
        // check now finds the interval not yet passed and keeps the button off; updateTimeUI then
        // draws the first countdown value right away.
        check();

        updateTimeUI();

        RewardPanel.Show(reward, 1);
    }

    private void updateTranslations()
    {
        if (reward != null)
        {
        }
    }

    private IEnumerator updateTime()
    {
        Debug.Log("updateTime");
        Debug.Log(Environment.StackTrace);

        while (true)
        {
            updateTimeUI();
            yield return new WaitForSeconds(1);
        }
    }
    long  timeToTheNextReward;

    private void updateTimeUI()
    {

        if (!buttonEnabled)
        {
            var timeLeft = lastRewardTime + GameData.Instance.GameDataBase.AdvRewardInterval - NetworkTime.NowCached;
            // Once five rewards are counted today, the wait becomes the time to the next midnight
            // of the NetworkTime date, replacing the interval.
            if (rewardsToday == 5)
            {
                var now = NetworkTime.FromTimestamp(NetworkTime.NowCached);
                var nextDay = NetworkTime.FromTimestamp(NetworkTime.NowCached).Date.AddDays(1);

                timeLeft = (long)(nextDay.Subtract(now).TotalSeconds);
            }
            if (timeLeft > 0)
            {
                // The text is rebuilt only when the remaining seconds change.
                if (timeToTheNextReward != timeLeft)
                {
                    // Splits seconds into hours, minutes and seconds, e.g. 3725 gives 1, 2 and 5.
                    timer.text = String.Format(Localizator.Get("adv_reward_time"), (int)(timeLeft / 60f / 60f), (int)((timeLeft / 60f) % 60), (int)(timeLeft % 60));
                    timeToTheNextReward = timeLeft;
                }
            }
            else
            {
                // While an ad is pending, an elapsed wait does not re-enable the button; onWatch
                // settles the state instead.
                if (!clicked)
                {
                    updateReward();
                    enableButton();
                }
            }
        }
    }

    private void OnEnable()
    {
        Debug.Log("OnEnable");
        check();
        // check may have deactivated the object, and a coroutine cannot be started on an inactive
        // one.
        if (gameObject.activeInHierarchy)
            StartCoroutine(updateTime());
    }
}
