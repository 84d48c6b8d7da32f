/*
 * Decides when to open the daily reward panel and records claimed rewards in the player profile.
 * Start fetches network time on a worker thread and polls the dateChecked flag until it finishes.
 * It then waits for the profile, runs CheckBonus and schedules the panel check, which runs again
 * after every scene load. CheckBonus, ShowDailyIfNeeded and the Take methods share the static
 * DayCounter and NextBonus, and the Take methods advance them and save.
 */
using System.Collections;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DailyBonusChecker : MonoBehaviour
{
    /// <summary>
    /// Added in seconds to the value GetNextDay returns to form each bonus deadline.
    /// </summary>
    private const int TimeOffset = 18000;

    public static bool BonusChecked;
    public static bool AlreadyShown;
    private static bool dateChecked;

    public static int DayCounter;
    public static long CurrentTime;
    public static long NextBonus;

    private void Awake()
    {
        SceneManager.sceneLoaded += onSceneLoaded;
    }
    void OnDestroy()
    {
        SceneManager.sceneLoaded -= onSceneLoaded;
    }

    void onSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Each scene load starts a new check; AlreadyShown stops it from opening the panel twice.
        StartCoroutine(ShowDailyIfNeeded());
    }

    private IEnumerator Start()
    {
        // The worker thread sets dateChecked even if the fetch throws, so the loop below does not
        // wait forever on a network failure.
        var thread = new Thread(ExecuteInForeground);
        thread.Start();

        while (!dateChecked)
        {
            yield return null;
        }

        NetworkTime.SetUnityTime();

        while (!ProfileData.Initialized)
        {
            yield return null;
        }
        
        // This waits until both the time fetch and the profile are ready, because CheckBonus reads
        // both.
        CheckBonus();
        StartCoroutine(ShowDailyIfNeeded());
        BonusChecked = true;
    }

    public static bool CheckBonus()
    {
        Debug.Log("CheckBonus");
        CurrentTime = NetworkTime.NowCached;

        DayCounter = ProfileData.Instance.PlayerData.PlayerDayCounter;
        NextBonus = ProfileData.Instance.PlayerData.PlayerNextUnixTime;
        // A stored deadline of zero is treated as no deadline yet, and the counter restarts at
        // slot 0.
        if (NextBonus == 0)
        {
            int time = NetworkTime.GetNextDay();
            if (time == -1)
            {
                return false;
            }
            // This is one day earlier than the deadline Take sets from the same value: if
            // GetNextDay returns 100000, NextBonus is 100000 + 18000 - 86400 = 31600.
            NextBonus = (time + TimeOffset) - 24 * 3600;
            DayCounter = 0;
            ProfileData.Instance.PlayerData.PlayerDayCounter = DayCounter;
            ProfileData.Instance.PlayerData.PlayerNextUnixTime = NextBonus;
            JsonManager.Serialize(true);
            Debug.Log("Daily bonus: Set default values " + DayCounter + " " + NextBonus);
        }

        // An out-of-range counter returns false, so no slot is indexed and the panel stays closed.
        if (DayCounter < 0 || DayCounter >= ProfileData.Instance.PlayerData.DailyRewardGetted.Length)
        {
            return false;
        }
        // This skips slots that are already claimed once their deadline has passed. With seven
        // slots and slot 6 claimed, the counter reaches 7 and is clamped back to 6.
        while (ProfileData.Instance.PlayerData.DailyRewardGetted[DayCounter] && NextBonus <= CurrentTime)
        {
            DayCounter = ++ProfileData.Instance.PlayerData.PlayerDayCounter;
            if (DayCounter >= ProfileData.Instance.PlayerData.DailyRewardGetted.Length)
            {
                DayCounter = ProfileData.Instance.PlayerData.PlayerDayCounter = ProfileData.Instance.PlayerData.DailyRewardGetted.Length - 1;
                break;
            }
        }

        Debug.Log("Daily bonus checker: " + CurrentTime + " " + NextBonus + " " + DayCounter);
        // The result is true only when the current time is strictly past the deadline.
        return CurrentTime > NextBonus;
    }

    private static IEnumerator ShowDailyIfNeeded()
    {
        yield return new WaitForSeconds(0.25f);
        if (!AlreadyShown && ProfileData.Initialized)
        {
            // The panel opens only in this scene, and only for an unclaimed slot outside the
            // tutorial.
            if (SceneManager.GetActiveScene().name == "showroom_test")
            {
                if (!DailyGiftController.FirstLaunch)
                {
                    if (ProfileData.Instance.PlayerData.DailyRewardGetted.Length > DayCounter &&
                        DayCounter >= 0 && !ProfileData.Instance.PlayerData.DailyRewardGetted[DayCounter])
                    {
                        if (!GameManager.Instance.IsActiveTutorial && CheckBonus())
                        {
                            // The panel is opened by invoking the Daily button's click handler.
                            UIPanelController.Instance.Daily.onClick.Invoke();
                            AlreadyShown = true;
                        }
                    }
                }
                else
                {
                    // On first launch, the flag is cleared without showing the panel, so the panel
                    // is skipped once.
                    DailyGiftController.FirstLaunch = false;
                }
            }
        }
    }

    static void ExecuteInForeground()
    {
        try
        {
            NetworkTime.GetCurrent(false);
        }
        catch (System.Exception)
        {
        }
        dateChecked = true;
    }

    void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            // On resume, the time is fetched again on the main thread.
            NetworkTime.GetCurrent(true);
        }
    }

    public static void Take(Reward dailyreward)
    {
        // The slot marked as claimed is the reward's position in the list, which can differ from
        // DayCounter.
        int index = GameData.Instance.GameDataBase.DailyRewards.IndexOf(dailyreward);
        Debug.Log("Current time=" + NetworkTime.NowCached);

        int time = NetworkTime.GetNextDay();
        if (time == -1)
        {
            return;
        }

        Debug.Log(time + " " + (time + TimeOffset));
        NextBonus = (time + TimeOffset);
        // The counter is increased from the static value that CheckBonus last loaded.
        DayCounter++;
        ProfileData.Instance.PlayerData.PlayerNextUnixTime = NextBonus;
        ProfileData.Instance.PlayerData.PlayerDayCounter = DayCounter;
        ProfileData.Instance.PlayerData.DailyRewardGetted[index] = true;
        dailyreward.TakeReward(MoneySource.Daily);
        JsonManager.Serialize(true);
        AnalyticsManager.Send(new Analytics_Daily
        {
            playerLevel = ProfileData.Instance.PlayerData.PlayerLevel,
            installDate = ProfileData.Instance.PlayerData.GetInstallDate().ToShortDateString(),
            daysFromInstall = ProfileData.Instance.PlayerData.GetDaysFromInstall(),
            dailyIndex = index,
            doubleRewardIsTaken = false
        }
        );
    }
    public static void Take2X(Reward dailyreward)
    {
        int index = GameData.Instance.GameDataBase.DailyRewards.IndexOf(dailyreward);

        // This follows the same steps as Take, but the reward is granted twice.
        int time = NetworkTime.GetNextDay();
        if (time == -1)
        {
            return;
        }

        NextBonus = (time + TimeOffset);
        DayCounter++;
        ProfileData.Instance.PlayerData.PlayerNextUnixTime = NextBonus;
        ProfileData.Instance.PlayerData.PlayerDayCounter = DayCounter;
        ProfileData.Instance.PlayerData.DailyRewardGetted[index] = true;
        dailyreward.TakeReward(MoneySource.Daily);
        // The second grant is recorded under a separate money source, and the analytics event is
        // flagged as doubled.
        dailyreward.TakeReward(MoneySource.DailyDouble);
        JsonManager.Serialize(true);
        Debug.Log("Taked dailyreward : " + index);
        AnalyticsManager.Send(new Analytics_Daily
        {
            playerLevel = ProfileData.Instance.PlayerData.PlayerLevel,
            installDate = ProfileData.Instance.PlayerData.GetInstallDate().ToShortDateString(),
            daysFromInstall = ProfileData.Instance.PlayerData.GetDaysFromInstall(),
            dailyIndex = index,
            doubleRewardIsTaken = true
        }
        );
    }
}
