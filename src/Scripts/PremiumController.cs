/*
 * Decides whether premium is active from the saved PremiumEndTime in UTC ticks, extends it on
 * purchase and saves the profile after each change. It also checks for a device clock set
 * backwards, on the first IsActive read of a run and on every pause or resume.
 */
using System;
using UnityEngine;

public class PremiumController : MonoBehaviour {

    private static PremiumController Instance = null;

    public static System.Action OnPurchase;

    /// <summary>
    /// False until ProfileData and its PlayerData exist; otherwise true while the end time lies in
    /// the future.
    /// </summary>
    public static bool IsActive {
        get {
            if (ProfileData.Instance == null) {
                return false;
            }

            if (ProfileData.Instance.PlayerData == null) {
                return false;
            }
            if (!timeChecked) {
                checkTimeChanging();
            }
            return ProfileData.Instance.PlayerData.PremiumEndTime - DateTime.UtcNow.Ticks > 0;
        }
    }

    void Awake() {
        DontDestroyOnLoad(gameObject);
        Instance = this;
    }

    /// <summary>
    /// Adds to the remaining time when premium is active, for example 3 hours left plus 24 gives
    /// 27. Otherwise it counts from now and fires OnPurchase.
    /// </summary>
    public static void AddPremiumTime(int hours) {
        Debug.Log("Add prem time: " + hours);
        if (IsActive) {
            ProfileData.Instance.PlayerData.PremiumEndTime += TimeSpan.FromHours(hours).Ticks;
        } else {
            ProfileData.Instance.PlayerData.PremiumEndTime = DateTime.UtcNow.AddHours(hours).Ticks;
            OnPurchase?.Invoke();
        }
        JsonManager.Serialize(true);
        PremiumTimer.Check();
    }

    void OnApplicationPause(bool pauseStatus) {
        checkTimeChanging();
    }

    static bool timeChecked;

    static void checkTimeChanging() {
        if (ProfileData.Instance == null) {
            return;
        }

        if (ProfileData.Instance.PlayerData == null) {
            return;
        }
        timeChecked = true;

        // A positive diff means the clock is behind the last recorded action. The first detection
        // only counts a warning. From the second on, the premium end moves back by twice the gap,
        // so a one-hour rollback removes two hours.
        long diff = ProfileData.Instance.PlayerData.LastActionTime - DateTime.UtcNow.Ticks;
        if (diff > 0) {
            ProfileData.Instance.PlayerData.TimeWarningsCount++;
            if (ProfileData.Instance.PlayerData.TimeWarningsCount > 1) {
                long last = ProfileData.Instance.PlayerData.LastActionTime;
                ProfileData.Instance.PlayerData.PremiumEndTime -= diff * 2;
                ProfileData.Instance.PlayerData.LastActionTime = DateTime.UtcNow.Ticks;
                Debug.Log("Time changing detected. Change premium time from " + last + " to " + ProfileData.Instance.PlayerData.LastActionTime + " (diff=" + diff*2 + ")");
            }
            JsonManager.Serialize(true);
        }
    }
}
