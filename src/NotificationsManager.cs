/*
 * Schedules local Android notifications for a full fuel tank, a ready daily bonus and returns
 * after 3 and 7 days. The persistent instance reschedules everything when the showroom scene loads
 * and whenever the fuel count changes. UpdateNotifications first cancels all pending notifications
 * and then adds each kind again, so repeated calls replace the earlier schedule. The fuel and
 * daily times are shifted out of the night window by checkForNight.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

public class NotificationsManager : MonoBehaviour
{

    /// <summary>
    /// Allowed delivery window: from 09:00 to 21:00 local time.
    /// </summary>
    static TimeSpan minTime = new TimeSpan(9, 0, 0);
    static TimeSpan maxTime = new TimeSpan(21, 0, 0);
    static NotificationsManager Instance;
    static bool subscribed;

    private void Awake()
    {
        // Keeps this object across scene loads, so the sceneLoaded handler keeps firing in later
        // scenes.
        DontDestroyOnLoad(this);
        Instance = this;
        SceneManager.sceneLoaded += this.onSceneLoaded;
    }

    void onSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "showroom_test")
        {
            UpdateNotifications();
            if (!subscribed)
            {
                ProfileData.Instance.PlayerData.OnChangeFuelCount += onChangeFuelCount;
            }
        }
    }

    void onChangeFuelCount(int count)
    {
        UpdateNotifications();
    }

    /// <summary>
    /// Cancelling first ensures each reschedule starts from an empty set.
    /// </summary>
    public static void UpdateNotifications()
    {
        Debug.Log("NotificationsManager: Clear all notifications");
        Assets.SimpleAndroidNotifications.NotificationManager.CancelAll();
        updateFuelNotification();
        updateDailyBonusNotification();
        updateComebackNotifications();
    }


    static void updateFuelNotification()
    {
        if(GameData.Instance == null || ProfileData.Instance == null)
        {
            return;
        }

        Debug.Log("NotificationsManager: Update Fuel Notifications");

        int fuelCount = ProfileData.Instance.PlayerData.FuelCount;

        // Nothing is scheduled at ten or more units of fuel.
        if (fuelCount < 10)
        {
            // Time to a full tank is the missing units times the seconds per unit: with MaxCount
            // 10, a count of 4 and 300 s per unit, that is 1800 s, plus a 10 s margin.
            int lossCount = GameData.Instance.GameDataBase.FuelData.MaxCount - fuelCount;

            int fuelTime = (int)(lossCount * (GameData.Instance.GameDataBase.FuelData.SecondsToRestore1));

            DateTime futureTime = DateTime.Now.AddSeconds(fuelTime + 10);

            DateTime future = checkForNight(futureTime);

            TimeSpan span = future - DateTime.Now;

            Debug.Log("NotificationsManager: Set fuel notification to " + future.ToShortDateString() + " " + future.ToShortTimeString() + " " + span.TotalSeconds);
            Assets.SimpleAndroidNotifications.NotificationManager.SendWithAppIcon(span, Localizator.Get("notification_title"), Localizator.Get("notification_full_fuel_tank"), new Color(0, 0.6f, 1), Assets.SimpleAndroidNotifications.NotificationIcon.Bell);
        }
    }

    static void updateDailyBonusNotification()
    {
        if(GameData.Instance == null || ProfileData.Instance == null || NetworkTime.Initialized == false)
        {
            return;
        }

        Debug.Log("NotificationsManager: Update Daily Notifications");

        long now = NetworkTime.NowCached;
        long dailyTime = ProfileData.Instance.PlayerData.PlayerNextUnixTime;

        // Both values are Unix seconds on the network clock; the difference is added to local
        // DateTime.Now. No notification is sent once the bonus time has passed.
        long seconds = (dailyTime - now);

        if (seconds > 0)
        {
            DateTime futureTime = DateTime.Now.AddSeconds(seconds);

            DateTime future = checkForNight(futureTime);

            TimeSpan span = future - DateTime.Now;

            Debug.Log("NotificationsManager: Set daily notification to " + future.ToShortDateString() + " " + future.ToShortTimeString() + " " + span.TotalSeconds);
            Assets.SimpleAndroidNotifications.NotificationManager.SendWithAppIcon(span, Localizator.Get("notification_title"), Localizator.Get("notification_daily_bonus_is_ready"), new Color(0, 0.6f, 1), Assets.SimpleAndroidNotifications.NotificationIcon.Bell);      
        }
    }

    static void updateComebackNotifications()
    {
        Debug.Log("NotificationsManager: Update Comeback Notifications");

        // These two are not passed through checkForNight, so they fire at the current clock time 3
        // and 7 days from now.
        DateTime future3 = DateTime.Now.AddDays(3);
        DateTime future7 = DateTime.Now.AddDays(7);

        TimeSpan span3 = future3 - DateTime.Now;
        TimeSpan span7 = future7 - DateTime.Now;

        Debug.Log("NotificationsManager: Set comeback3 notification to " + future3.ToShortDateString() + " " + future3.ToShortTimeString() + " " + span3.TotalSeconds);
        Debug.Log("NotificationsManager: Set comeback7 notification to " + future7.ToShortDateString() + " " + future7.ToShortTimeString() + " " + span7.TotalSeconds);

        Assets.SimpleAndroidNotifications.NotificationManager.SendWithAppIcon(span3, Localizator.Get("notification_title"), Localizator.Get("notification_first_comeback"), new Color(0, 0.6f, 1), Assets.SimpleAndroidNotifications.NotificationIcon.Bell);
        Assets.SimpleAndroidNotifications.NotificationManager.SendWithAppIcon(span7, Localizator.Get("notification_title"), Localizator.Get("notification_second_comeback"), new Color(0, 0.6f, 1), Assets.SimpleAndroidNotifications.NotificationIcon.Bell);
    }

    /// <summary>
    /// Moves a time outside 09:00–21:00 to the next 09:00. For example, 07:30 becomes 09:00 the
    /// same day, and 22:00 is pushed 2 h plus 9 h to 09:00 the next day. Exactly 09:00 and 21:00
    /// pass unchanged.
    /// </summary>
    static DateTime checkForNight(DateTime date)
    {
        TimeSpan timeSpan = date.TimeOfDay;

        DateTime newDate = date;

        if (timeSpan < minTime)
        {
            newDate = newDate.Add(minTime - timeSpan);
        }

        if (timeSpan > maxTime)
        {
            TimeSpan dayTimeSpan = new TimeSpan(24, 0, 0);

            newDate = newDate.Add(dayTimeSpan - timeSpan + minTime);
        }

        return newDate;
    }
}
