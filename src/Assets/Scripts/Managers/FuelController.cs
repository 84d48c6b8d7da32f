/*
 * Refills fuel over time: a coroutine that survives scene loads checks once per second, while fuel
 * is below the maximum, how long ago the last restore happened. It then either restores whole
 * units or sends subscribers a countdown to the next unit. It reads ProfileData.Instance and
 * GameData.Instance, so both must be set before Start runs.
 */
using System;
using System.Collections;
using UnityEngine;

public class FuelController : MonoBehaviour
{
    private static FuelController Instance;

    public static event Action<string> OnChangedFuelTimer;

    void Awake()
    {
        DontDestroyOnLoad(this);

        Instance = this;
    }

    IEnumerator Start()
    {
        while (true)
        {
            if (ProfileData.Instance.PlayerData.FuelCount < GameData.Instance.GameDataBase.FuelData.MaxCount)
            {
                DateTime initialTime = new DateTime(ProfileData.Instance.PlayerData.LastFuelRestore, DateTimeKind.Utc);
                TimeSpan diff = DateTime.UtcNow - initialTime;

                if (diff.TotalSeconds >= GameData.Instance.GameDataBase.FuelData.SecondsToRestore1)
                {
                    // With SecondsToRestore1 = 300 and 700 seconds elapsed, this gives 2 units.
                    int fuelCount = Mathf.FloorToInt((int)diff.TotalSeconds / (float)GameData.Instance.GameDataBase.FuelData.SecondsToRestore1);

                    float timeOverflow = (int)(diff.TotalSeconds) % GameData.Instance.GameDataBase.FuelData.SecondsToRestore1;

                    // Backdating the stamp by the leftover 100 seconds keeps partial progress, so
                    // the next unit arrives 200 seconds later.
                    DateTime dateTime = DateTime.UtcNow.AddSeconds(-timeOverflow);

                    ProfileData.Instance.PlayerData.RestoreFuel(fuelCount, dateTime);
                }
                else if (OnChangedFuelTimer != null)
                {
                    DateTime nextFuel = initialTime.AddSeconds(GameData.Instance.GameDataBase.FuelData.SecondsToRestore1);

                    TimeSpan timerTotal = nextFuel - DateTime.UtcNow;

                    // TotalHours is used so that waits over a day still show all their hours.
                    string text = string.Format("{0}:{1}:{2}",
                                                 ((int)timerTotal.TotalHours).ToString("00"),
                                                 ((int)(timerTotal.TotalMinutes % 60)).ToString("00"),
                                                 ((int)(timerTotal.TotalSeconds % 60)).ToString("00"));

                    OnChangedFuelTimer.Invoke(text);
                }
            }

            yield return new WaitForSeconds(1f);
        }
    }
}
