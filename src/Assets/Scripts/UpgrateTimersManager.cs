/*
 * Keeps a static, duplicate-free list of upgrade timers and polls it every frame through UniRx. On
 * any frame where a timer reports done, it updates the upgrade timers of every car in the player's
 * profile and raises onCarUpgraded.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class UpgrateTimersManager : MonoBehaviour
{
    public static event Action onCarUpgraded;

    private static List<UpgradeTimer> timers;

    private void Awake()
    {
        DontDestroyOnLoad(this);
        Observable.Where(Observable.EveryUpdate(), _ => checkTimers()).Subscribe(_ => updateTimers());
    }

    public static void AddTimer(UpgradeTimer timer)
    {
        if (timers == null)
        {
            timers = new List<UpgradeTimer>();
        }
        
        if (!timers.Contains(timer))
        {
            timers.Add(timer);
        }
    }

    public static void RemoveTimer(UpgradeTimer timer)
    {
        if (timer == null || timers == null)
        {
            return;
        }
        
        timers.Remove(timer);
    }

    private static bool checkTimers()
    {
        if (timers == null)
        {
            return false;
        }
        
        // Stops at the first timer whose checkTime returns true. Until the first AddTimer the list
        // is null, and the check returns false.
        foreach (var timer in timers)
        {
            if (timer.checkTime())
            {
                return true;
            }
        }
        
        return false;
    }

    private static void updateTimers()
    {
        foreach (var carData in ProfileData.Instance.PlayerData.CarsFixed)
        {
            carData.Value.UpdateUpgradeTimers();
        }

        if (onCarUpgraded != null)
        {
            onCarUpgraded();
        }
    }
}
